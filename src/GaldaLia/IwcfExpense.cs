/*
 * Exposes one WCF web-HTTP endpoint, a POST to /ExpenseProcess that takes a bare cExpenseProcess
 * JSON body and returns a JSON string.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfExpense
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/ExpenseProcess")]
        string ExpenseProcess(cExpenseProcess objER);
    }
}
