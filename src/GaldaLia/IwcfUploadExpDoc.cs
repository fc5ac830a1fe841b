/*
 * Declares three upload endpoints. Each takes the raw POST body as a Stream, so the file bytes are
 * not deserialized, and reads its ids from the query string. UserId, EmpId, AccountId and the last
 * id bind by name to the template variables and must parse as int.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfUploadExpDoc
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UploadExpDoc?UserId={UserId}&EmpId={EmpId}&AccountId={AccountId}&ExpItemDetId={ExpItemDetId}")]
        string UploadExpDoc(Stream stream, int UserId, int EmpId, int AccountId, int ExpItemDetId);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UploadFuelDoc?UserId={UserId}&EmpId={EmpId}&AccountId={AccountId}&FuelId={FuelId}")]
        string UploadFuelDoc(Stream stream, int UserId, int EmpId, int AccountId, int FuelId);
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UploadCrediCardDoc?UserId={UserId}&EmpId={EmpId}&AccountId={AccountId}&CreditCard={CreditCard}")]
        string UploadCrediCardDoc(Stream stream, int UserId, int EmpId, int AccountId, int CreditCard);
    }
}
