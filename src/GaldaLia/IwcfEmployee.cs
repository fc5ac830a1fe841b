/*
 * WCF contract with one JSON POST endpoint, /MyRecord, whose bare body is an EmployeeRecords
 * object.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfEmployee
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/MyRecord")]
        string MyRecord(EmployeeRecords objER);
    }
}
