/*
 * Declares the dashboard endpoints of a WCF web-HTTP service. Each operation is a POST at its own
 * path, its body is one bare EmpLiveAttendence JSON object, and its string result goes out as a
 * JSON string. Bare style means the body is the object's members directly, not wrapped in a
 * property named objEmpLiveAttendance.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfDashBoard
    {
        /// <summary>
        /// The UriTemplate, not the method name, fixes the URL. Renaming a method keeps its path,
        /// while editing a template changes what clients must call.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/DashBoard")]
        string DashBoard(EmpLiveAttendence objEmpLiveAttendance);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetDashBoard")]
        string GetDashBoard(EmpLiveAttendence objEmpLiveAttendance);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GenerateWeeklyAttendance")]
        string GenerateWeeklyAttendance(EmpLiveAttendence objEmpLiveAttendance);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GenerateEmpPieChart")]
        string GenerateEmpPieChart(EmpLiveAttendence objEmpLiveAttendance);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetLABranchJson")]
        string GetLABranchJson(EmpLiveAttendence objEmpLiveAttendance);

        /// <summary>
        /// This delete is still a POST, so a request with another HTTP verb to this path does not
        /// reach it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/DeleteEmpWidget")]
        string DeleteEmpWidget(EmpLiveAttendence objEmpLiveAttendance);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/AddLASettingsFromJson")]
        string AddLASettingsFromJson(EmpLiveAttendence objEmpLiveAttendance);

        /// <summary>
        /// Like every operation here, it reads nothing from the URL, and all its input comes from
        /// the posted object.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetStartDateOfWeek")]
        string GetStartDateOfWeek(EmpLiveAttendence objEmpLiveAttendance);
    }
}
