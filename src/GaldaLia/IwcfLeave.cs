/*
 * Declares the leave and holiday endpoints of a WCF web-HTTP service. Every operation is a POST at
 * a path equal to its method name, reads one bare MyLeaveRecords JSON object from the body and
 * takes nothing from the URL. The host dispatches a request by matching its verb and path against
 * these templates, so the path a client posts to is what selects the implementing method.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfLeave
    {
        /// <summary>
        /// In bare style, a client posts the MyLeaveRecords members directly as the body, not
        /// nested inside {"ObjMLR": ...}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/Holiday")]
        string Holiday(MyLeaveRecords ObjMLR);

        /// <summary>
        /// A string result is serialized again as JSON. If the service builds JSON text such as
        /// {"a":1}, the wire carries "{\"a\":1}" and the client must parse it twice.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/MyLeaveJson")]
        string MyLeaveJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetEmpLeaveSpentDetails")]
        string GetEmpLeaveSpentDetails(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/MyRequestJson")]
        string MyRequestJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/StoreLeaveRequest")]
        string StoreLeaveRequest(MyLeaveRecords ObjMLR);

        /// <summary>
        /// Bare style allows only one body parameter. A second parameter with no template variable
        /// would need Wrapped style, or the service fails to open.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/StoreHolidayRequest")]
        string StoreHolidayRequest(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/MyHolidayHoursJson")]
        string MyHolidayHoursJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetEmpLeaveReqCountJson")]
        string GetEmpLeaveReqCountJson(MyLeaveRecords ObjMLR);

        /// <summary>
        /// Each template is bound to POST, so a GET to this path, or to any other path here, finds
        /// no operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetEmpPendingRequest")]
        string GetEmpPendingRequest(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/LeaveActionRequest")]
        string LeaveActionRequest(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/HolidayActionRequest")]
        string HolidayActionRequest(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/EmployeeSpentLeave")]
        string EmployeeSpentLeave(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/EmployeeLeaveDetails")]
        string EmployeeLeaveDetails(MyLeaveRecords ObjMLR);

        /// <summary>
        /// A method added to this interface needs [OperationContract] to be exposed at all. Without
        /// WebInvoke, it would default to a POST at a path named after the method.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/TeamLeaveRequestJson")]
        string TeamLeaveRequestJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/TeamLeaveReqStatusJson")]
        string TeamLeaveReqStatusJson(MyLeaveRecords ObjMLR);

        /// <summary>
        /// This and RequestDetailForHolidayJson take the same body type, and only the path decides
        /// which of the two runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/RequestDetailForLeaveJson")]
        string RequestDetailForLeaveJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/RequestDetailForHolidayJson")]
        string RequestDetailForHolidayJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/Top1EmpLeaveJson")]
        string Top1EmpLeaveJson(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/Top1EmpHHJson")]
        string Top1EmpHHJson(MyLeaveRecords ObjMLR);

        /// <summary>
        /// Paths must stay unique within the contract, because two operations with the same method
        /// and equivalent template stop the service from opening.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetTop1BrLeaveReqCount")]
        string GetTop1BrLeaveReqCount(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetRequestDetailByIdJSon")]
        string GetRequestDetailByIdJSon(MyLeaveRecords ObjMLR);

        /// <summary>
        /// Its bool goes out as a bare JSON true or false, not as a quoted string, so clients read
        /// it differently from the other operations.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/DeleteAllocatedHoliday")]
        bool DeleteAllocatedHoliday(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetLeaveRequest")]
        string GetLeaveRequest(MyLeaveRecords ObjMLR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetLeaveRequestOfEmp")]
        string GetLeaveRequestOfEmp(MyLeaveRecords ObjMLR);

        /// <summary>
        /// Clients call this exact path, so editing the UriTemplate moves the endpoint even when
        /// the method name stays.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/RequestAprroveOrDecline")]
        string RequestAprroveOrDecline(MyLeaveRecords ObjMLR);
    }
}
