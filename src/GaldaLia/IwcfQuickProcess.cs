/*
 * Exposes one WCF web-HTTP endpoint, a POST to /QuickProcess1 with a bare cQuickProcess JSON body
 * and a JSON string reply.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfQuickProcess
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/QuickProcess1")]
        string QuickProcess1(cQuickProcess objER);
    }
}
