/*
 * Serves dashboard requests by checking the ASP.NET session, decrypting and validating an
 * encrypted JSON payload with a Varification object, and then dispatching on the function name
 * that object reports to one of several dashboard operations. The result of that operation is
 * encrypted again before it is returned. DashBoard copies the session's account, user and role ids
 * into instance fields. It also leaves ocVerification holding the validated request values such as
 * FromDate, ToDate, BranchId, WGId and BranchCSV. The public operation methods read both, so they
 * give meaningful results only after DashBoard has set them up on the same instance. Each
 * operation catches its own exceptions and returns JSON text in place of throwing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Jayrock.Json.Conversion;
using System.Web;
using Attendance;
using DashBoards;
using Common;
namespace GaldaLia
{
    public class wcfDashBoard : IwcfDashBoard
    {
        ErrorHandler.ErrorHandlerClass objWEL = new ErrorHandler.ErrorHandlerClass();
        /// <summary>
        /// Session-derived ids, 0 until DashBoard reads the session. Every operation passes
        /// SAccountId to the data classes, and most also pass SUserId.
        /// </summary>
        int SAccountId = 0;
        int SUserId = 0;
        int SRoleId = 0;
        /// <summary>
        /// Set by DashBoard and then read by the operation methods for the decrypted request
        /// values, so calling an operation directly without DashBoard finds it null or stale.
        /// </summary>
        private Varification ocVerification;
        #region Dashboard
        /// <summary>
        /// Single entry point: session check, decrypt, validate, dispatch, encrypt. Any failure on
        /// this path becomes an encrypted JSON string holding the exception message.
        /// </summary>
        public string DashBoard(EmpLiveAttendence objEmpLiveAttendance)
        {
            /// This Function inputs Current User, Account Id, Role 
            try
            {
                string JsonString = string.Empty;
                ///Generate Verification Class and Decrypt Cipher Text                
                ocVerification = new Varification(Convert.ToInt32(objEmpLiveAttendance.AccountId));
                ///Session Check
                if ((HttpContext.Current.Session["AccountId"] != null) && (HttpContext.Current.Session["Emp_Id"] != null) && (HttpContext.Current.Session["Role_Id"] != null))
                {
                    if (HttpContext.Current.Session["Role_Id"] == null)
                    {
                        return ocVerification.GetEncryptedJson("Invalid Session");
                    }
                    else
                    {
                        // Get Updated Data
                        SAccountId = Convert.ToInt32(HttpContext.Current.Session["AccountId"]);
                        SUserId = Convert.ToInt32(HttpContext.Current.Session["Emp_Id"]);
                        SRoleId = Convert.ToInt32(HttpContext.Current.Session["Role_Id"]);
                    }
                }
                else
                {
                    // Any of the three session keys missing ends the request here, before the
                    // payload is decrypted.
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }
                // Rebuilt with the session's account id, so decryption and the reply use the
                // session account rather than the one sent in the request.
                ocVerification = new Varification(SAccountId);
                Dictionary<string, string> DashBoardData = new Dictionary<string, string>();
                string JsonData = string.Empty;
                // A null result means decryption failed. ErrorFlag tells whether ErrorLog has
                // details to put in the exception.
                string DecryptedJSON = ocVerification.DecryptCipherText(objEmpLiveAttendance.Encryptedjson);
                if (DecryptedJSON == null)
                {
                    if (ocVerification.ErrorFlag) { throw new Exception("DecryptCipherText" + ocVerification.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEncryptedJson"); }
                }
                // Validation must succeed before Func and the other request values on
                // ocVerification are read by the switch and the operations.
                bool FlagStatus = ocVerification.CheckAndValidateJson(DecryptedJSON);
                if (FlagStatus == false)
                {
                    if (ocVerification.ErrorFlag) { throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog); }
                    else { throw new Exception("Unknown Exception in CheckAndValidateJson"); }
                }
                // A Func value matching no case leaves JsonString empty, and that empty string is
                // still encrypted and returned.
                switch (ocVerification.Func)
                {
                    case "GetDashBoard":
                        JsonString = GetDashBoard(objEmpLiveAttendance);
                        break;
                    case "GenerateWeeklyAttendance":
                        JsonString = GenerateWeeklyAttendance(objEmpLiveAttendance);
                        break;
                    case "GenerateEmpPieChart":
                        JsonString = GenerateEmpPieChart(objEmpLiveAttendance);
                        break;
                    case "GetLABranchJson":
                        JsonString = GetLABranchJson(objEmpLiveAttendance);
                        break;
                    case "DeleteEmpWidget":
                        JsonString = DeleteEmpWidget(objEmpLiveAttendance);
                        break;
                    case "AddLASettingsFromJson":
                        JsonString = AddLASettingsFromJson(objEmpLiveAttendance);
                        break;
                    // The request name "StartDateOFWeek" differs from the method name it maps to.
                    case "StartDateOFWeek":
                        JsonString = GetStartDateOfWeek(objEmpLiveAttendance);
                        break;

                }
                // Operation results, including their own JSON error text, are encrypted here; only
                // a failure of the encryption itself throws.
                string EncryptedJson = ocVerification.GetEncryptedJson(JsonString);
                if (EncryptedJson == null)
                {
                    if (ocVerification.ErrorFlag) { throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEncryptedJson"); }
                }
                return EncryptedJson;


            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                // The message is serialized as a JSON string value, so a message Bad becomes "Bad"
                // with the quotes included.
                errorJsonString = giveJson(g_Exception.Message);

                // ocVerification is null if the first Varification could not be built. In that
                // case the reply is encrypted with a fresh instance for SAccountId, which is 0
                // unless this instance read a session earlier.
                return (ocVerification ?? new Varification(SAccountId)).GetEncryptedJson(errorJsonString);
            }
        }
        #endregion

        /// <summary>
        /// Serializes any object to JSON with Jayrock. Dictionaries become JSON objects and strings
        /// become quoted JSON strings.
        /// </summary>
        private string giveJson(object convertme)
        {
            string Jsonized = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return Jsonized;
        }


        /// <summary>
        /// Returns the stored dashboard settings for the session user as JSON text. It is used
        /// as-is in the reply that DashBoard encrypts.
        /// </summary>
        public string GetDashBoard(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                string JsonData = string.Empty;
                /// Get Dashbaord Settings
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string DashBoardSettings = oDashBoard.GetEmpDashBoardInfo(SAccountId, SUserId);
                // An empty string is the failure signal from GetEmpDashBoardInfo. ErrorFlag
                // decides whether ErrorLog is added to the thrown message.
                if (DashBoardSettings == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GetEmpDashBoardInfo" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpDashBoardInfo"); }
                }
                JsonData = DashBoardSettings;

                return JsonData;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                // Errors are returned as a JSON string of the message, not thrown, so DashBoard
                // encrypts them like a normal result.
                return errorJsonString;
            }
        }



        /// <summary>
        /// Builds weekly attendance chart JSON for the account. It uses FromDate, BranchId and WGId
        /// taken from the validated request.
        /// </summary>
        public string GenerateWeeklyAttendance(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                string JsonString = string.Empty;
                /// Get Dashbaord Settings
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string WeeklyAttendanceJson = oDashBoard.GenerateWeeklyAttendanceChart(SAccountId,
                    ocVerification.FromDate, ocVerification.BranchId, ocVerification.WGId);
                // As elsewhere, an empty result is treated as failure and reported through
                // ErrorFlag and ErrorLog.
                if (WeeklyAttendanceJson == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GenerateWeeklyAttendanceChart" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GenerateWeeklyAttendanceChart"); }
                }
                JsonString = WeeklyAttendanceJson;

                return JsonString;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }

        /// <summary>
        /// Builds the session user's attendance pie chart JSON for the FromDate to ToDate range and
        /// the WGId from the request.
        /// </summary>
        public string GenerateEmpPieChart(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                string JsonString = string.Empty;
                /// Get Dashbaord Settings
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string PieChartJson = oDashBoard.GenerateEmpAttPieChart(SAccountId, SUserId,
                    ocVerification.FromDate, ocVerification.ToDate, ocVerification.WGId);
                if (PieChartJson == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GenerateEmpAttPieChart" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GenerateEmpAttPieChart"); }
                }
                JsonString = PieChartJson;

                return JsonString;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }

        /// <summary>
        /// Uses the DashBoard type rather than DashboardClass. It returns the session user's branch
        /// JSON.
        /// </summary>
        public string GetLABranchJson(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                string JsonString = string.Empty;
                /// Get Dashbaord Settings
                DashBoard oDashBoard = new DashBoard(SAccountId);
                string LABranchJson = oDashBoard.GetEmpLABranchJson(SUserId);
                // An empty branch JSON is reported as an error, so an empty list must come back
                // from GetEmpLABranchJson as non-empty JSON text.
                if (LABranchJson == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GetEmpLABranchJson" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpLABranchJson"); }
                }
                JsonString = LABranchJson;

                return JsonString;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }


        /// <summary>
        /// Deletes the user's dashboard entries for the request's WGId. It replies
        /// {"Result":"True","Error":""} on success, or "False" with the message on failure.
        /// </summary>
        public string DeleteEmpWidget(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                DashBoard oDashBoard = new DashBoard(SAccountId);
                bool oRes = oDashBoard.DeleteEmployeeDashBoards(SUserId, ocVerification.WGId);
                if (oRes == false)
                {
                    // ErrorLog becomes the exception message and so ends up in the Error field of
                    // the reply.
                    throw new Exception(oDashBoard.ErrorLog);
                }

                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                DashBoardResult.Add("Result", "True");
                DashBoardResult.Add("Error", "");

                return giveJson(DashBoardResult);

            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                DashBoardResult.Add("Result", "False");
                DashBoardResult.Add("Error", g_Exception.Message);

                return giveJson(DashBoardResult);
            }

        }



        /// <summary>
        /// Saves settings for the session user from the request's BranchCSV. It uses the same
        /// Result/Error reply shape as DeleteEmpWidget.
        /// </summary>
        public string AddLASettingsFromJson(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                DashBoard oDashBoard = new DashBoard(SAccountId);
                bool oRes = oDashBoard.AddLASettingsFromJson(SUserId, ocVerification.BranchCSV);
                if (oRes == false)
                {
                    throw new Exception(oDashBoard.ErrorLog);
                }

                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                DashBoardResult.Add("Result", "True");
                DashBoardResult.Add("Error", "");

                return giveJson(DashBoardResult);

            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                DashBoardResult.Add("Result", "False");
                DashBoardResult.Add("Error", g_Exception.Message);

                return giveJson(DashBoardResult);
            }

        }

        /// <summary>
        /// Returns the account's configured week start in Data and the matching date in StData.
        /// Result is "1" or "0" here, unlike the "True"/"False" of the other operations.
        /// </summary>
        public string GetStartDateOfWeek(EmpLiveAttendence objEmpLiveAttendance)
        {
            try
            {
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string oRes = oDashBoard.GetStartDateOfWeek(SAccountId);
                // "InvalidDay" only throws when ErrorFlag is set. Otherwise that value goes on as
                // Data and into StoreDate.
                if (oRes == "InvalidDay")
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception(oDashBoard.ErrorLog); }
                }

                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                DashBoardResult.Add("Result", "1");
                DashBoardResult.Add("Data", oRes);
                clsComman ocomman = new clsComman(SAccountId);
                // StoreDate turns the week-start value into a DateTime. The date is then written
                // as four-digit year, month and day separated by hyphens.
                DateTime stdate = ocomman.StoreDate(oRes);
                DashBoardResult.Add("StData", stdate.ToString("yyyy-MM-dd"));
                return giveJson(DashBoardResult);

            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardResult = new Dictionary<string, string>();
                DashBoardResult.Add("Result", "0");
                // The failure reply keeps all three keys, with the message prefixed in Data and an
                // empty StData, so readers of the reply always find the same fields.
                DashBoardResult.Add("Data", "GetStartDateOfWeek :" + g_Exception.Message);
                DashBoardResult.Add("StData", "");

                return giveJson(DashBoardResult);
            }

        }


    }

}
