/*
 * WCF contract of thirteen operations. Each is a JSON POST whose bare body is one UserInfo and
 * whose URI template repeats the operation name. Six return a string and seven a bool. Because
 * every caller sends the same body shape, the service tells the calls apart only by path.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfLogin
    {
        /// <summary>
        /// Bare body style allows exactly one body parameter; an operation taking a second
        /// parameter would need the Wrapped style, or WCF rejects the contract when the service
        /// opens.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/Login")]
        string Login(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/CheckUserPass")]
        string CheckUserPass(UserInfo objUser);

        /// <summary>
        /// Two operations with the same method and URI template would conflict at startup, so a new
        /// operation needs a template of its own.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetModuleJson")]
        string GetModuleJson(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetFunctionJson")]
        string GetFunctionJson(UserInfo objUser);

        /// <summary>
        /// A string result is itself serialized as a JSON string, so JSON text returned here
        /// reaches the client quoted and escaped and must be parsed a second time.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetUserBranchJson")]
        string GetUserBranchJson(UserInfo objUser);

        /// <summary>
        /// Bool results travel as the JSON literals true or false.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/ForgetPasswordReset")]
        bool ForgetPasswordReset(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/CheckAccId")]
        bool CheckAccId(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/AddLoginLogs")]
        bool AddLoginLogs(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetUserRoleAndIDFromCode")]
        string GetUserRoleAndIDFromCode(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/CheckPinGenerated")]
        bool CheckPinGenerated(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/CheckUserPinValid")]
        bool CheckUserPinValid(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/AddUserPin")]
        bool AddUserPin(UserInfo objUser);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/UpdatePin")]
        bool UpdatePin(UserInfo objUser);
    }
}
