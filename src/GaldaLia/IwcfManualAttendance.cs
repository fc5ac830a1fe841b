/*
 * Declares a WCF service contract with one JSON POST operation at /ManualAttendance. It takes the
 * request body bare and returns a string reply.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using ErrorHandler;
using Common;
namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfManualAttendance
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/ManualAttendance")]
        string ManualAttendance(cManualAttendance objER);
    }
}
