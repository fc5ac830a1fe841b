using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfImageUpload
    {
        [WebInvoke(Method = "POST", UriTemplate = "/UploadExpDoc?UserId={UserId}&EmpId={EmpId}&AccountId={AccountId}&ExpItemDetId={ExpItemDetId}")]
        string UploadExpDoc(Stream stream, int UserId, int EmpId, int AccountId, int ExpItemDetId);
    }
}
