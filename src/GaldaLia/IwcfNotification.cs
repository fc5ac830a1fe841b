/*
 * Declares the notification endpoints of a WCF web-HTTP service. Each is a POST at a path equal to
 * its method name and takes one bare MyNotificationRec JSON body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfNotification
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/GetNotification")]
        string GetNotification(MyNotificationRec objMNR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/PopulateNotification")]
        string PopulateNotification(MyNotificationRec objMNR);

        /// <summary>
        /// An int result is sent as a bare JSON number, such as 3, not as a quoted string like the
        /// string operations.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/NotificationCount")]
        int NotificationCount(MyNotificationRec objMNR);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/NotificationDismiss")]
        string NotificationDismiss(MyNotificationRec objMNR);

        /// <summary>
        /// Like NotificationCount, this does not return a string; the result is sent as JSON true
        /// or false.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/SetNotificationReadFlag")]
        bool SetNotificationReadFlag(MyNotificationRec objMNR);
    }
}
