/*
 * Serves notification requests in two styles. GetNotification follows the encrypted pattern. It
 * checks the session for account, employee and role ids, then has Varification decrypt and
 * validate the payload. Func then dispatches to one of four private handlers, and the handler's
 * JSON reply is encrypted on the way out. The other public methods take a plain MyNotificationRec
 * and build a Notification for the account named in it. They report failure by logging through
 * ErrorHandlerClass and writing to the record's ErrorLog. The private handlers depend on
 * session-id fields that GetNotification fills before it dispatches.
 */
using System;
using System.Collections.Generic;
using ErrorHandler;
using Notifications;
using System.Security.Cryptography;
using Common;
using System.Data;
using DashBoards;

namespace GaldaLia
{
    public class wcfNotification : IwcfNotification
    {
        private Varification ocVerification;
        /// <summary>
        /// The first Varification is built from the account id sent in the request, not a fixed
        /// number. The "Invalid Session" reply is therefore encrypted for that account. If that
        /// conversion throws, ocVerification may still be null when the catch runs, and the catch
        /// handles that.
        /// </summary>
        public string GetNotification(MyNotificationRec objMNR)
        {
            try
            {
                string vResult = string.Empty;
                ocVerification = new Varification(Convert.ToInt32(objMNR.AccountId));
                // All session keys must be present. If any is missing, no handler runs and only an
                // encrypted "Invalid Session" is returned.
                if (!(System.Web.HttpContext.Current.Session["AccountId"] != null && System.Web.HttpContext.Current.Session["Emp_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null))
                {
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }
                SAccountId = Convert.ToInt32(System.Web.HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Emp_Id"]);
                SRoleId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Role_Id"]);
                // Rebuilt with the session's account, so decryption of the request and encryption
                // of the reply both use the logged-in account rather than the one the client
                // claimed.
                ocVerification = new Varification(SAccountId);

                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vKey = string.Empty;
                // A null result means decryption failed. ErrorLog is appended only when ErrorFlag
                // is set.
                string decryptedJson = ocVerification.DecryptCipherText(objMNR.Encryptedjson);
                if (decryptedJson == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                // Validation must succeed before Func, NotificationId and WGId are read by the
                // code below.
                bool isValidJson = ocVerification.CheckAndValidateJson(decryptedJson);
                if (!isValidJson)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in CheckAndValidateJson");
                }
                // Each handler returns its own JSON object, success or failure, so exceptions
                // rarely reach the catch from here. A Func value that matches no case leaves
                // vResult empty, and an encrypted empty string is returned.
                switch (ocVerification.Func)
                {
                    case "GetEmployeeNotificationJson":
                        vResult = GetEmployeeNotificationJson(objMNR);
                        break;
                    case "GetNotificationCount":
                        vResult = GetNotificationCount(objMNR);
                        break;
                    case "DismissNotification":
                        vResult = DismissNotification(objMNR);
                        break;
                    case "ClearAll":
                        vResult = ClearAll(objMNR);
                        break;

                }
                string encryptedJsonResult = ocVerification.GetEncryptedJson(vResult);
                if (encryptedJsonResult == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                return encryptedJsonResult;
            }
            catch (Exception e)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vResult = string.Empty;
                vResult = giveJson(e.Message);
                // ocVerification is null when the failure happened before it was first assigned,
                // for example when Convert.ToInt32 rejects the request's AccountId. The fallback
                // is built from SAccountId, which is still 0 if the session was never read.
                if (ocVerification == null)
                {
                    ocVerification = new Varification(SAccountId);
                }
                return ocVerification.GetEncryptedJson(vResult);
            }
        }
        private string giveJson(object convertme)
        {
            string result = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return result;
        }

        /// <summary>
        /// Set only by GetNotification from the session. The private handlers use them as account,
        /// user and role. The public methods that take a record ignore them and use the record's
        /// own ids.
        /// </summary>
        private int SAccountId = 0;
        private int SUserId = 0;
        private int SRoleId = 0;
        /// <summary>
        /// Shared logger. Every catch below that logs goes through it.
        /// </summary>
        private ErrorHandlerClass objWEL = new ErrorHandlerClass();
        public string PopulateNotification(MyNotificationRec objMNR)
        {
            try
            {
                Notification objDb = new Notification(Convert.ToInt32(objMNR.AccountId));
                string Info = "";
                if (Info == string.Empty)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }
                return Info;
            }

            catch (Exception ex)
            {
                // The failure is logged and copied, prefixed with the method name, into the
                // record's ErrorLog for the caller to read. The return value itself is just an
                // empty string.
                objWEL.GetErrorMessage("PopulateNotification :" + ex.Message, "");
                objMNR.ErrorLog = "PopulateNotification :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Counts the notifications of the record's user within the record's account. A zero count
        /// is ambiguous, so ErrorFlag settles it. If the flag is set, the count is treated as a
        /// failure: the catch returns 0 and fills ErrorLog. If it is clear, the user really has
        /// none.
        /// </summary>
        public int NotificationCount(MyNotificationRec objMNR)
        {
            try
            {
                Notification objDb = new Notification(Convert.ToInt32(objMNR.AccountId));
                int notyCount = objDb.GetNotiCount(Convert.ToInt32(objMNR.vUserId));
                if (notyCount == 0)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }
                return notyCount;
            }

            catch (Exception ex)
            {
                objWEL.GetErrorMessage("NotificationCount :" + ex.Message, "");
                objMNR.ErrorLog = "NotificationCount :" + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns the fixed success text when DismissNoty succeeds, and also when it returns false
        /// with ErrorFlag clear. Only a flagged error or a conversion failure gives an empty string
        /// and fills objMNR.ErrorLog.
        /// </summary>
        public string NotificationDismiss(MyNotificationRec objMNR)
        {
            try
            {
                Notification objDb = new Notification(Convert.ToInt32(objMNR.AccountId));
                bool toDis = objDb.DismissNoty(Convert.ToInt32(objMNR.NotificationId));
                if (!toDis)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }
                return "Sucess";
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("NotificationDismiss :" + ex.Message, "");
                objMNR.ErrorLog = "NotificationDismiss :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true unless the read-flag update fails with ErrorFlag set or an id conversion
        /// throws. In those cases the cause is logged, copied to objMNR.ErrorLog, and false is
        /// returned.
        /// </summary>
        public Boolean SetNotificationReadFlag(MyNotificationRec objMNR)
        {
            try
            {
                Notification objDb = new Notification(Convert.ToInt32(objMNR.AccountId));

                bool flag = objDb.SetNotificationReadFlag(Convert.ToInt32(objMNR.NotificationId));
                if (!flag)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("SetNotificationReadFlag :" + ex.Message, "");
                objMNR.ErrorLog = "SetNotificationReadFlag :" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Builds the notification widget payload for the session user and role as one JSON object.
        /// It has three parts: WGHeader with the title and icon URLs, NotificationNode with one
        /// dictionary per notification row, and WidgetSetting with the widget's stored settings.
        /// Any failure replaces the whole payload with an object whose vResult is UnSuccess and
        /// whose vPath holds the message.
        /// </summary>
        private string GetEmployeeNotificationJson(MyNotificationRec objMNR)
        {
            string vResult = "";

      
            try
            {
                #region Variables

                clsComman objCom = new clsComman(SAccountId);
              
                Notification objNotification = new Notification(SAccountId);
               

                Dictionary<string, object> ResultDict = new Dictionary<string, object>();

                Dictionary<string, object> widgetSetting= new Dictionary<string, object>();
                // Settings are read for widget 2. GetWidgetSettings returns null instead of
                // throwing when the lookup fails, and that null is checked only when a title is
                // needed below.
                widgetSetting = GetWidgetSettings(SAccountId, 2);


                #endregion

                #region code
                // A null table means the query failed, and the Notification's ErrorLog becomes the
                // exception message.
                DataTable dtNotification = objNotification.GetNotificationDetails(SUserId, SRoleId);

                if (dtNotification == null)
                {
                    throw new Exception(objNotification.ErrorLog);
                }

                Dictionary<string, object> vhash1;
                List<Dictionary<string, object>> NotificationlistNodeHeader = new List<Dictionary<string, object>>();
                int iEmpId = 0;
                String sEmpCode = string.Empty, sEmpName = string.Empty;
                // Each row's columns are copied by name. A missing column, or a DBNull in the Id,
                // RequestBy, RequestFor or RequestedOn column, makes Convert throw. The whole
                // reply then becomes the UnSuccess object rather than skipping that row.
                foreach (DataRow dr in dtNotification.Rows)
                {
                    vhash1 = new Dictionary<string, object>();
                    int NotificationId = Convert.ToInt32(dr["Id"]);
                    string ActionUrl = dr["ActionUrl"].ToString();
                    int RequstedBy = Convert.ToInt32(dr["RequestBy"]);
                    string RequestedByName = dr["RequestedByName"].ToString();
                    int RequestedFor = Convert.ToInt32(dr["RequestFor"]);
                    string RequestedForName = dr["RequestedForName"].ToString();
                    string Status = dr["Status"].ToString();
                    string Message = dr["Message"].ToString();
                    DateTime RequestedOn = Convert.ToDateTime(dr["RequestedOn"]);
                    string sNotificationtype = dr["NotificationType"].ToString();

                    string Remark = dr["Remark"].ToString();
                  
                    vhash1.Add("NotificationId", NotificationId);
                    vhash1.Add("ActionUrl", ActionUrl);
                    vhash1.Add("Message", Message);
                    vhash1.Add("RequstedBy", RequstedBy);
                    vhash1.Add("RequestedByName", RequestedByName);
                    vhash1.Add("RequestedFor", RequestedFor);
                    vhash1.Add("RequestedForName", RequestedForName);
                    vhash1.Add("Status", Status);
                    // Formatted as two-digit day, month, four-digit year, then 24-hour time with
                    // seconds, separated by dashes and colons.
                    vhash1.Add("RequestedOn", RequestedOn.ToString("dd-MM-yyyy HH:mm:ss"));
                    vhash1.Add("NotificationType", sNotificationtype);
                    vhash1.Add("Remark", Remark);

                    NotificationlistNodeHeader.Add(vhash1);
                }

                Dictionary<string, object> vHash2Header = new Dictionary<string, object>();
                vHash2Header.Add("EmpId", Convert.ToString(iEmpId));
                vHash2Header.Add("EmpName", sEmpName);
                vHash2Header.Add("EmpCode", sEmpCode);

                // The per-row list is nested under this header, so clients find it at
                // NotificationNode.Notification.
                vHash2Header.Add("Notification", NotificationlistNodeHeader);

                //widget header..

                Dictionary<string, object> WidjetHeader = new Dictionary<string, object>();
                // A title is added only when the request carried a non-zero WGId. In that case
                // missing settings are raised as an error, not read as a null dictionary.
                if (ocVerification.WGId!=0)
                {
                    if (widgetSetting == null)
                    {
                        throw new Exception("GetWidgetSettings: no settings for widget 2");
                    }
                    WidjetHeader.Add("Title", widgetSetting["Title"]);
                }
                // Both icon URLs are the base returned by GetURL followed by fixed image paths.
                WidjetHeader.Add("ImgSetting", objCom.GetURL() + "/images//dashboard//settings_icon.png");
                WidjetHeader.Add("ImgClose", objCom.GetURL() + "/images//dashboard//close_icon.png");


                ResultDict.Add("WGHeader", WidjetHeader);



                ResultDict.Add("NotificationNode", vHash2Header);
                // When WGId is 0 and the settings lookup failed, this entry is added as null
                // rather than causing an error.
                ResultDict.Add("WidgetSetting", widgetSetting);

                vResult = giveJson(ResultDict);
                #endregion


            }
            catch (Exception en)
            {
                objWEL.GetErrorMessage("Employee Notification Error :- " + en.Message, SAccountId.ToString());
                System.Collections.Generic.Dictionary<string, string> vUSDict = new System.Collections.Generic.Dictionary<string, string>();
                vUSDict.Add("vResult", "UnSuccess");
                vUSDict.Add("vPath", en.Message);
                return giveJson(vUSDict);
            }

            return vResult;
        }
        #region function
        /// <summary>
        /// Reads only the first row of the widget master table for the given widget. It returns
        /// that row's Name, No_Of_Tiles and Type under the keys Title, NoOfTiles and Type. A null
        /// or empty table is logged with the account id and yields null, which callers must check
        /// before indexing.
        /// </summary>
        private Dictionary<string, object> GetWidgetSettings(int vAccountId, int vWidgetId)
        {
            try
            {
                DashBoard objDb = new DashBoard(vAccountId);
                DataTable dt = objDb.GetWidgetMasterInfo(vWidgetId);
                if (dt == null || dt.Rows.Count == 0)
                {
                    throw new Exception(objDb.ErrorLog);
                }
                Dictionary<string, object> widget = new Dictionary<string, object>();
                
                widget.Add("Title", dt.Rows[0]["Name"]);
                widget.Add("NoOfTiles", dt.Rows[0]["No_Of_Tiles"]);
                widget.Add("Type", dt.Rows[0]["Type"]);
                return widget;
            }
            catch (Exception en)
            {
               
                objWEL.GetErrorMessage("objWEL :- " + en.Message, SAccountId.ToString());
                return null;
            }
        }
        /// <summary>
        /// Reports the session user's count as text in an object with Result, Count and
        /// ErrorMessage keys. A zero count becomes an error only when ErrorFlag is set. An error
        /// gives Result "False", an empty Count and the message.
        /// </summary>
        private string GetNotificationCount(MyNotificationRec objMNR)
        {
            try
            {
                Notification objDb = new Notification(SAccountId);
                int notyCount = objDb.GetNotiCount(SUserId);
                if (notyCount == 0)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }
                Dictionary<string, object> Result = new Dictionary<string, object>();
                Result.Add("Result", "True");
                Result.Add("Count", notyCount.ToString());
                Result.Add("ErrorMessage", "");
                return giveJson(Result);
             
            }

            catch (Exception ex)
            {
                Dictionary<string, object> Result = new Dictionary<string, object>();
                Result.Add("Result", "False");
                Result.Add("Count", "");
                Result.Add("ErrorMessage", ex.Message);
               return giveJson(Result);
            }
        }

        /// <summary>
        /// Dismisses the notification whose id came in the decrypted payload. A false return with
        /// ErrorFlag clear is still reported as Result "True". Flagged failures are logged with the
        /// account id and returned as Result "False" with the message.
        /// </summary>
        private string DismissNotification(MyNotificationRec objMNR)
        {
            try
            {
                Notification objDb = new Notification(SAccountId);
                bool toDis = objDb.DismissNoty(ocVerification.NotificationId);
                if (!toDis)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }

                Dictionary<string, object> Result = new Dictionary<string, object>();
                Result.Add("Result", "True");
             
                Result.Add("ErrorMessage", "");
                return giveJson(Result);
             
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("DismissNotification: " + ex.Message, SAccountId.ToString());
                Dictionary<string, object> Result = new Dictionary<string, object>();
                Result.Add("Result", "False");
              
                Result.Add("ErrorMessage", ex.Message);
                 return giveJson(Result);
               
             
            }
        }

        /// <summary>
        /// Dismisses every notification of the session user through DismissAllNotifications. The
        /// reply has the same True/False shape as DismissNotification, and failures are logged
        /// under the account id before the message is returned.
        /// </summary>
        private string ClearAll(MyNotificationRec objMNR)
        { 
            try
            {
                Notification objDb = new Notification(SAccountId);
                bool toDis = objDb.DismissAllNotifications(SUserId);
                if(!toDis)
                {
                    if (objDb.ErrorFlag)
                    {
                        throw new Exception(objDb.ErrorLog);
                    }
                }
                Dictionary<string, object> Result = new Dictionary<string, object>();
                Result.Add("Result", "True");
               
                Result.Add("ErrorMessage", "");
                return giveJson(Result);

            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage(ex.Message, SAccountId.ToString());
                Dictionary<string, object> Result = new Dictionary<string, object>();
                Result.Add("Result", "False");
               
                Result.Add("ErrorMessage", ex.Message);
                return giveJson(Result);

            }

        }
        #endregion function
    }
}
