/*
 * Serves leave and holiday requests through two kinds of entry point. Holiday is the encrypted
 * route: it checks the ASP.NET session, decrypts and validates the payload with Varification,
 * picks a handler by the payload's Func name, and encrypts whatever string that handler returns.
 * Those handlers take account, user and role from fields that Holiday fills, and request values
 * from ocVerification, so Holiday must run first on the same instance. They turn failures into
 * JSON error strings instead of throwing. The other public methods take plain MyLeaveRecords
 * values, call a leave helper for ObjMLR.AccountId, and on failure log the error, set
 * ObjMLR.ErrorLog and return an empty string or false.
 */
using Common;
using DashBoards;
using ErrorHandler;
using Jayrock.Json.Conversion;
using Leaves;
using System;
using System.Collections.Generic;
using System.Data;
using TimeManagerReport;
using ShowTime;
namespace GaldaLia
{
    /// <summary>
    /// Implements the IwcfLeave contract; instance fields carry session and request state from
    /// Holiday into the handlers it dispatches to.
    /// </summary>
    public class wcfLeave : IwcfLeave
    {
        /// <summary>
        /// Shared logger: the plain public methods send "Method :message" text with an empty second
        /// argument, while RequestAprroveOrDecline and FillEmployeeCode pass the session account id
        /// as a string.
        /// </summary>
        private ErrorHandlerClass objWEL = new ErrorHandlerClass();
        /// <summary>
        /// Only Holiday sets these, from the session keys AccountId, Emp_Id and Role_Id; they stay
        /// 0 until one valid session is seen and keep their last values between calls on the same
        /// instance.
        /// </summary>
        private int SAccountId = 0, SUserId = 0, SRoleId = 0;
        /// <summary>
        /// Holds the decrypted, validated request after Holiday runs; the dispatched handlers read
        /// Func, EmpId, LeaveId, dates and paging values from it rather than from ObjMLR.
        /// </summary>
        private Varification ocVerification;
        /// <summary>
        /// Encrypted dispatcher: returns an encrypted string in every path that reaches a return,
        /// whether the invalid-session message, the handler's result, or a JSON-encoded exception
        /// message.
        /// </summary>
        public string Holiday(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty;
                // Built first from the request's own AccountId so an encrypted "Invalid Session"
                // reply can be produced before any session value is known.
                ocVerification = new Varification(Convert.ToInt32(ObjMLR.AccountId));

                // All listed session keys must be present; if any is missing the request is
                // rejected before decryption, and the S* fields keep their earlier values.
                if (System.Web.HttpContext.Current.Session["AccountId"] != null && System.Web.HttpContext.Current.Session["Emp_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null)
                {
                    SAccountId = Convert.ToInt32(System.Web.HttpContext.Current.Session["AccountId"]);
                    SUserId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Emp_Id"]);
                    SRoleId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Role_Id"]);
                }
                else
                {
                    // This reply is encrypted with the Varification built from ObjMLR.AccountId,
                    // because there is no session account to use.
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }

                // Rebuilt with the session account, so decryption and the final encryption use
                // SAccountId and not the AccountId the caller sent.
                ocVerification = new Varification(SAccountId);
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                string ResultRetVal;
                // A null result is the failure signal; the thrown message reaches the catch below
                // and goes back encrypted as a JSON string.
                string decryptedJson = ocVerification.DecryptCipherText(ObjMLR.Encryptedjson);
                if (decryptedJson == null)
                {
                    if (ocVerification.ErrorFlag)
                    { throw new Exception("DecryptCipherText" + ocVerification.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetEncryptedJson"); }
                }
                // After this check, Func and the other request fields on ocVerification are what
                // the handlers read; a false result with no ErrorFlag still throws, with a generic
                // message.
                bool retval = ocVerification.CheckAndValidateJson(decryptedJson);
                if (!retval)
                {
                    if (ocVerification.ErrorFlag)
                    { throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in CheckAndValidateJson"); }
                }
                // A Func with no matching case leaves strResult empty, so an encrypted empty
                // string is returned rather than an error.
                switch (ocVerification.Func)
                {
                    case "FillLeaveSpiner":
                        strResult = FillLeaveSpiner(ObjMLR);
                        break;

                    case "GetEmployeeHolidayGrid":
                        strResult = GetEmployeeHolidayGrid(ObjMLR);
                        break;

                    case "GetAccessForFunctionArray":
                        strResult = GetAccessForFunctionArray(ObjMLR);
                        break;

                    case "GetEmployeeLeave":
                        strResult = GetEmployeeLeave(ObjMLR);
                        break;

                    case "GetHolidaySpinner":
                        strResult = GetHolidaySpinner(ObjMLR);
                        break;

                    case "getJRLeaveDayHourStatus":
                        strResult = getJRLeaveDayHourStatus(ObjMLR);
                        break;

                    case "ValidateLeaveHours":
                        strResult = ValidateLeaveHours(ObjMLR);
                        break;

                    case "ValidateLeaveDays":
                        strResult = ValidateLeaveDays(ObjMLR);
                        break;

                    case "AddLeaveRequest":
                        strResult = AddLeaveRequest(ObjMLR);
                        break;

                    case "GetSpentLeave":
                        strResult = GetSpentLeave(ObjMLR);
                        break;

                    case "DelAllocatedHoliday":
                        strResult = DelAllocatedHoliday(ObjMLR);
                        break;

                    case "GetAccruedHoliday":
                        strResult = GetAccruedHoliday(ObjMLR);
                        break;

                    case "CheckAdminOverRide":
                        strResult = CheckAdminOverRide(ObjMLR);
                        break;

                    case "GetCalenderForHoliday":
                        strResult = GetCalenderForHoliday(ObjMLR);
                        break;

                    case "GetHolidayHistory":
                        strResult = GetHolidayHistory(ObjMLR);
                        break;

                    case "GetLeaveRequest":
                        strResult = GetLeaveRequest(ObjMLR);
                        break;

                    case "GetLeaveRequestOfEmp":
                        strResult = GetLeaveRequestOfEmp(ObjMLR);
                        break;

                    case "RequestAprroveOrDecline":
                        strResult = RequestAprroveOrDecline(ObjMLR);
                        break;
                    case "GetJsonForEmployeeName":
                        strResult = GetJsonForEmployeeName(ObjMLR);
                        break;
                }
                // The handlers catch their own exceptions and return JSON error text, so that text
                // is encrypted here like a normal result; only GetJsonForEmployeeName can throw
                // into Holiday's catch.
                ResultRetVal = ocVerification.GetEncryptedJson(strResult);
                if (ResultRetVal == null)
                {
                    if (ocVerification.ErrorFlag)
                    { throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetEncryptedJson"); }
                }
                return ResultRetVal;
            }
            catch (Exception ex)
            {
                // giveJson turns ex.Message into a JSON string literal; for example, a failed
                // decryption yields the quoted text "DecryptCipherText…" that is then encrypted.
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                // If the first Varification constructor threw, ocVerification may never have been
                // set, so a new one is built from whatever SAccountId holds at that point (0 on a
                // fresh instance).
                return (ocVerification ?? new Varification(SAccountId)).GetEncryptedJson(result);
            }
        }

        /// <summary>
        /// Returns the employee leave JSON for vUserId. An empty result throws only when the helper
        /// set ErrorFlag; otherwise the empty string is returned as a normal "no data" answer.
        /// </summary>
        public string MyLeaveJson(MyLeaveRecords ObjMLR)
        {
            try {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                String strLeaveJson = ocLeave.GetEmpLeaveJson(Convert.ToInt32(ObjMLR.vUserId));

                // Callers cannot tell "no data" from failure by the return value alone; on failure
                // ObjMLR.ErrorLog is also set, for example to "MyLeaveJson :<message>".
                if (strLeaveJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strLeaveJson;
            } catch (Exception ex) {
                // The message is both logged and written back onto the request object so the
                // caller can read it after the empty return.
                objWEL.GetErrorMessage("MyLeaveJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "MyLeaveJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as MyLeaveJson, with ObjMLR.LeaveId added to narrow the spent-leave lookup
        /// for vUserId.
        /// </summary>
        public string GetEmpLeaveSpentDetails(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                String strLeaveJson = ocLeave.GetLeaveSpentJson(Convert.ToInt32(ObjMLR.vUserId), ObjMLR.LeaveId);

                if (strLeaveJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strLeaveJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetEmpLeaveSpentDetails :" + ex.Message, "");
                ObjMLR.ErrorLog = "GetEmpLeaveSpentDEtails :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the first page of the caller's leave-request grid using fixed arguments (1, 0,
        /// 20, "First" and two empty strings) instead of paging values from ObjMLR.
        /// </summary>
        public string MyRequestJson(MyLeaveRecords ObjMLR)
        {
            try {
                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(Convert.ToInt32(ObjMLR.AccountId));
                string strMyRequestJson = ocCreateJsonClass.PopulateLeaveRequestGrid(Convert.ToInt32(ObjMLR.vUserId), 1, 0, 20, "First", "", "");
                if (strMyRequestJson == string.Empty) { if (ocCreateJsonClass.ErrorFlag) { throw new Exception(ocCreateJsonClass.ErrorLog); } }
                return strMyRequestJson;
            } catch (Exception ex) {
                objWEL.GetErrorMessage("MyRequestJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "MyRequestJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates a leave request from the plain fields: FromDate and ToDate go through
        /// Convert.ToDateTime, which throws on unparsable text and lands in the catch.
        /// </summary>
        public string StoreLeaveRequest(MyLeaveRecords ObjMLR)
        {
            try {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                // The approval-flow status for "HolidayApproval" is looked up on each call and
                // passed straight into AddLeaveRequest1; the -1 check that AddLeaveRequest makes
                // is not done here.
                string strVal = ocLeave.AddLeaveRequest1(Convert.ToDateTime(ObjMLR.FromDate), ObjMLR.LeaveId, ObjMLR.EmpId, Convert.ToDateTime(ObjMLR.ToDate), ObjMLR.Days, ObjMLR.Remark, Convert.ToInt32(ObjMLR.vUserId), 0, new Common.clsComman(Convert.ToInt32(ObjMLR.AccountId)).GetApprovalFlowStatus("HolidayApproval"));
                if (strVal == "") { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strVal;
            } catch (Exception ex) {
                objWEL.GetErrorMessage("StoreLeaveRequest :" + ex.Message, "");
                ObjMLR.ErrorLog = "StoreLeaveRequest :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Holiday variant of StoreLeaveRequest: the leave type is fixed to 1 and ObjMLR.Hours is
        /// passed where StoreLeaveRequest passes Days.
        /// </summary>
        public string StoreHolidayRequest(MyLeaveRecords ObjMLR)
        {
            try {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                // Only the leave id (1) and the Hours amount differ from StoreLeaveRequest; the
                // admin argument is 0 here as well.
                string strVal = ocLeave.AddLeaveRequest1(Convert.ToDateTime(ObjMLR.FromDate), 1, ObjMLR.EmpId, Convert.ToDateTime(ObjMLR.ToDate), ObjMLR.Hours, ObjMLR.Remark, Convert.ToInt32(ObjMLR.vUserId), 0, new Common.clsComman(Convert.ToInt32(ObjMLR.AccountId)).GetApprovalFlowStatus("HolidayApproval"));
                if (strVal == "") { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }

                return strVal;
            } catch (Exception ex) {
                objWEL.GetErrorMessage("StoreHolidayRequest :" + ex.Message, "");
                ObjMLR.ErrorLog = "StoreHolidayRequest :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses HolidayHours rather than Leave; the variable name ocLeave is kept although the type
        /// differs.
        /// </summary>
        public string MyHolidayHoursJson(MyLeaveRecords ObjMLR)
        {
            try {
                HolidayHours ocLeave = new HolidayHours(Convert.ToInt32(ObjMLR.AccountId));
                string strHolidayHoursJson = ocLeave.GetHolidayHoursJson(Convert.ToInt32(ObjMLR.vUserId));
                if (strHolidayHoursJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strHolidayHoursJson;
            } catch (Exception ex) {
                objWEL.GetErrorMessage("MyHolidayHoursJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "MyHolidayHoursJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// BranchId goes through Convert.ToInt32, while EmpId, Limit, Mode, SearchString and
        /// OrderCol pass through as they arrive, with vUserId last.
        /// </summary>
        public string GetEmpLeaveReqCountJson(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strLeaveJson = ocLeave.GetEmpLeaveReqCountJson(Convert.ToInt32(ObjMLR.BranchId), ObjMLR.EmpId, ObjMLR.Limit, ObjMLR.Mode, ObjMLR.SearchString, ObjMLR.OrderCol, Convert.ToInt32(ObjMLR.vUserId));
                if (strLeaveJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }

                return strLeaveJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetEmpLeaveReqCountJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "GetEmpLeaveReqCountJson :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Looks up pending requests by ObjMLR.EmpId rather than by vUserId, so the caller chooses
        /// whose requests are returned.
        /// </summary>
        public string GetEmpPendingRequest(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strTeamLeaveRequestJson = ocLeave.GetEmpPenddingRequest(ObjMLR.EmpId);

                if (strTeamLeaveRequestJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strTeamLeaveRequestJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetEmpPendingRequest :" + ex.Message, "");
                ObjMLR.ErrorLog = "GetEmpPendingRequest :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Applies an approve or decline action through LeaveJson.ActLeaveReq; Status is converted
        /// to int, so a non-numeric value throws and ends in the catch.
        /// </summary>
        public string LeaveActionRequest(MyLeaveRecords ObjMLR)
        {
            try
            {
                LeaveJson ocLeave = new LeaveJson(Convert.ToInt32(ObjMLR.AccountId));
                // Dates are fixed to 1900-01-01 and days to 0, the same values
                // RequestAprroveOrDecline substitutes for unset dates; vUserId is passed in two
                // argument positions and the last two arguments are 0.
                string strVal = ocLeave.ActLeaveReq(Convert.ToInt32(ObjMLR.AccountId), Convert.ToInt32(ObjMLR.Status), ObjMLR.LRId, ObjMLR.EmpId, Convert.ToInt32(ObjMLR.vUserId), ObjMLR.Remark, new DateTime(1900, 01, 01), new DateTime(1900, 01, 01), 0, ObjMLR.LeaveId, Convert.ToInt32(ObjMLR.vUserId), 0, 0);
                if (strVal == "") { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strVal;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("LeaveActionRequest :" + ex.Message, "");
                ObjMLR.ErrorLog = "LeaveActionRequest :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Makes exactly the same ActLeaveReq call as LeaveActionRequest; only the log and ErrorLog
        /// prefix differ.
        /// </summary>
        public string HolidayActionRequest(MyLeaveRecords ObjMLR)
        {
            try
            {
                LeaveJson ocLeave = new LeaveJson(Convert.ToInt32(ObjMLR.AccountId));
                string strVal = ocLeave.ActLeaveReq(Convert.ToInt32(ObjMLR.AccountId), Convert.ToInt32(ObjMLR.Status), ObjMLR.LRId, ObjMLR.EmpId, Convert.ToInt32(ObjMLR.vUserId), ObjMLR.Remark, new DateTime(1900, 01, 01), new DateTime(1900, 01, 01), 0, ObjMLR.LeaveId, Convert.ToInt32(ObjMLR.vUserId), 0, 0);
                if (strVal == "") { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strVal;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("HolidayActionRequest :" + ex.Message, "");
                ObjMLR.ErrorLog = "HolidayActionRequest :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns every spent-leave record for ObjMLR.EmpId, with no leave-type filter.
        /// </summary>
        public string EmployeeSpentLeave(MyLeaveRecords ObjMLR)
        {
            try {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strEmployeeSpentLeave = ocLeave.GetAllSpentLeaveJson(ObjMLR.EmpId);

                if (strEmployeeSpentLeave == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strEmployeeSpentLeave;
            } catch (Exception ex) {
                objWEL.GetErrorMessage("EmployeeSpentLeave :" + ex.Message, "");
                ObjMLR.ErrorLog = "EmployeeSpentLeave :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Like EmployeeSpentLeave but narrowed to ObjMLR.LeaveId.
        /// </summary>
        public string EmployeeLeaveDetails(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strEmployeeSpentLeave = ocLeave.GetEmpSpentLeaveByLId(ObjMLR.EmpId, ObjMLR.LeaveId);

                if (strEmployeeSpentLeave == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strEmployeeSpentLeave;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("EmployeeLeaveDetails :" + ex.Message, "");
                ObjMLR.ErrorLog = "EmployeeLeaveDetails :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Same lookup as TeamLeaveReqStatusJson with the status pinned to "Pending", so
        /// ObjMLR.Status is ignored here.
        /// </summary>
        public string TeamLeaveRequestJson(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strTeamLeaveRequestJson = ocLeave.GetTeamLeaveReqStatusJson(Convert.ToInt32(ObjMLR.vUserId), ObjMLR.LRId, ObjMLR.Limit, ObjMLR.Mode, ObjMLR.SearchString, ObjMLR.OrderCol, "Pending");
                if (strTeamLeaveRequestJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strTeamLeaveRequestJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("TeamLeaveRequestJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "TeamLeaveRequestJson :" + ex.Message;
                return string.Empty;
            }
        }


        /// <summary>
        /// Passes ObjMLR.Status through, so the caller picks which status of team requests is
        /// listed.
        /// </summary>
        public string TeamLeaveReqStatusJson(MyLeaveRecords ObjMLR)
        {
            try {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strTeamLeaveReqStatusJson = ocLeave.GetTeamLeaveReqStatusJson(Convert.ToInt32(ObjMLR.vUserId), ObjMLR.LRId, ObjMLR.Limit, ObjMLR.Mode, ObjMLR.SearchString, ObjMLR.OrderCol, ObjMLR.Status);
                if (strTeamLeaveReqStatusJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strTeamLeaveReqStatusJson;
            } catch (Exception ex) {
                objWEL.GetErrorMessage("TeamLeaveReqStatusJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "TeamLeaveReqStatusJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches the detail of one leave request by ObjMLR.LRId alone.
        /// </summary>
        public string RequestDetailForLeaveJson(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));

                string strRequestDetailForLeaveJson = ocLeave.RequestDetailForLeaveJson(ObjMLR.LRId);
                if (strRequestDetailForLeaveJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strRequestDetailForLeaveJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("RequestDetailForLeaveJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "RequestDetailForLeaveJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Holiday-hours detail needs both LRId and EmpId, unlike the leave version.
        /// </summary>
        public string RequestDetailForHolidayJson(MyLeaveRecords ObjMLR)
        {
            try
            {
                HolidayHours ocLeave = new HolidayHours(Convert.ToInt32(ObjMLR.AccountId));

                string strRequestDetailForHolidayJson = ocLeave.RequestDetailForHolidayJson(ObjMLR.LRId, ObjMLR.EmpId);
                if (strRequestDetailForHolidayJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strRequestDetailForHolidayJson; ;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("RequestDetailForHolidayJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "RequestDetailForHolidayJson :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Calls GetTop1EmpLeaveJson on Leave for vUserId, with the same empty-result and error
        /// handling as MyLeaveJson.
        /// </summary>
        public string Top1EmpLeaveJson(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strTop1EmpLeaveJson = ocLeave.GetTop1EmpLeaveJson(Convert.ToInt32(ObjMLR.vUserId));

                if (strTop1EmpLeaveJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strTop1EmpLeaveJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("Top1EmpLeaveJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "Top1EmpLeaveJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Calls GetTop1EmpHHJson on HolidayHours for vUserId, with the same empty-result and error
        /// handling as MyLeaveJson.
        /// </summary>
        public string Top1EmpHHJson(MyLeaveRecords ObjMLR)
        {
            try
            {
                HolidayHours ocLeave = new HolidayHours(Convert.ToInt32(ObjMLR.AccountId));
                string strTop1EmpHHJson = ocLeave.GetTop1EmpHHJson(Convert.ToInt32(ObjMLR.vUserId));

                if (strTop1EmpHHJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strTop1EmpHHJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("Top1EmpHHJson :" + ex.Message, "");
                ObjMLR.ErrorLog = "Top1EmpHHJson :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps Leave.GetTop1BrEmpLeaveReqCount for vUserId, with the same empty-result and error
        /// handling as MyLeaveJson.
        /// </summary>
        public string GetTop1BrLeaveReqCount(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strLeaveJson = ocLeave.GetTop1BrEmpLeaveReqCount(Convert.ToInt32(ObjMLR.vUserId));

                if (strLeaveJson == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strLeaveJson;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetTop1BrLeaveReqCount :" + ex.Message, "");
                ObjMLR.ErrorLog = "GetTop1BrLeaveReqCount :" + ex.Message;
                return string.Empty;
            }
        }


        /// <summary>
        /// Returns the request detail for ObjMLR.LRId from Leave, under the same empty-or-error
        /// rule as the other plain methods.
        /// </summary>
        public string GetRequestDetailByIdJSon(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                string strRequestDetailByIdJSon = ocLeave.GetRequestDetailByIdJSon(ObjMLR.LRId);
                if (strRequestDetailByIdJSon == string.Empty) { if (ocLeave.ErrorFlag) { throw new Exception(ocLeave.ErrorLog); } }
                return strRequestDetailByIdJSon;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetRequestDetailByIdJSon :" + ex.Message, "");
                ObjMLR.ErrorLog = "GetRequestDetailByIdJSon :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Boolean form of the delete: true on success, false after logging and setting
        /// ObjMLR.ErrorLog.
        /// </summary>
        public bool DeleteAllocatedHoliday(MyLeaveRecords ObjMLR)
        {
            try
            {
                Leave ocLeave = new Leave(Convert.ToInt32(ObjMLR.AccountId));
                bool retval = ocLeave.DeleteAllocatedHoliday(ObjMLR.LeaveId, ObjMLR.LRId, ObjMLR.EmpId, Convert.ToInt32(ObjMLR.vUserId), ObjMLR.ModuleId, ObjMLR.RoleId, ObjMLR.Days);
                // Any false result throws, whether or not the helper set ErrorFlag, with its
                // ErrorLog as the message.
                if (!retval) { throw new Exception(ocLeave.ErrorLog); }
                return true;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("StoreMobileLog :" + ex.Message, "");
                ObjMLR.ErrorLog = "StoreMobileLog :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Dispatched handler: reads ids from the S* fields and filters from ocVerification, so it
        /// depends on Holiday having run; called on a fresh instance, ocVerification is null and
        /// the catch returns that exception's message.
        /// </summary>
        public string GetLeaveRequest(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.GetLeaveRequestXML(SAccountId, SUserId, ocVerification.LeaveId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, ocVerification.ReqStatus);
                // Here an empty result always counts as failure, unlike the plain public methods,
                // which return empty as a normal answer.
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetLeaveRequestXML" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetLeaveRequestXML"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                // Errors come back as a bare JSON string literal, not as an object, so the client
                // sees a quoted message in place of the expected data.
                result = giveJson(ex.Message);
                return result;
            }
        }
        /// <summary>
        /// Returns one request by ocVerification.LRId, scoped to the session account and user.
        /// </summary>
        public string GetLeaveRequestOfEmp(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.GetLeaveRequestForEmployee(SAccountId, ocVerification.LRId, SUserId);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetLeaveRequestForEmployee" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetLeaveRequestForEmployee"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }
        /// <summary>
        /// Applies an approve or decline action from the decrypted request, using the session user
        /// both as actor and in the second user position.
        /// </summary>
        public string RequestAprroveOrDecline(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                // If either date is unset, both are replaced with 1900-01-01 and Days with 0; for
                // example, a set ToDate with a missing FromDate still ends up as 1900-01-01 to
                // 1900-01-01 with 0 days.
                if (ocVerification.FromDate == DateTime.MinValue || ocVerification.ToDate == DateTime.MinValue)
                {
                    ocVerification.FromDate = new DateTime(1900, 01, 01);
                    ocVerification.ToDate = new DateTime(1900, 01, 01);
                    ocVerification.Days = 0;


                }
                // Unlike the plain action methods, Status, AdminStatus and the dates come from the
                // decrypted payload; the final argument is 0.
                strRetval = ocLeaveJson.ActLeaveReq(SAccountId, ocVerification.Status, ocVerification.LRId, ocVerification.EmpId, SUserId, ocVerification.Remark, ocVerification.FromDate, ocVerification.ToDate, ocVerification.Days, ocVerification.LeaveId, SUserId, ocVerification.AdminStatus, 0);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("ActLeaveReq" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in ActLeaveReq"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                // The only dispatched handler that also logs its error, tagged with the session
                // account id, before returning the JSON error string.
                objWEL.GetErrorMessage("GetLeaveRequest:- " + ex.Message, Convert.ToString(SAccountId));
                result = giveJson(ex.Message);
                return result;
            }
        }
        /// <summary>
        /// Needs only the session account; the result string from FillLeaveDDHeader is returned
        /// unchanged.
        /// </summary>
        private string FillLeaveSpiner(MyLeaveRecords ObjMLR)
        {
            try
            {

                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.FillLeaveDDHeader(SAccountId);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("FillLeaveDDHeader" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in FillLeaveDDHeader"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }




        /// <summary>
        /// Passes the session user, role and the payload's page number along with the status,
        /// search and order filters, so what the grid shows depends on who is logged in.
        /// </summary>
        private string GetEmployeeHolidayGrid(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);

                strRetval = ocLeaveJson.GetEmployeesLeaveXml(SAccountId, ocVerification.Status, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, SUserId, ocVerification.LeaveId, ocVerification.PageNo, SRoleId);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetEmployeesLeaveXml" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetEmployeesLeaveXml"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Requests one employee's leave with a fixed trailing 0 argument; the session user is
        /// passed as well as the target EmpId.
        /// </summary>
        private string GetEmployeeLeave(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.GetEmpLeaveXMLNew(SAccountId, ocVerification.EmpId, SUserId, 0);

                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetEmpLeaveXMLNew" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetEmpLeaveXMLNew"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Access is resolved from the session role, not from a role in the payload, combined with
        /// the payload's ModuleId and EmployeeHolidayTab.
        /// </summary>
        private string GetAccessForFunctionArray(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);

                strRetval = ocLeaveJson.GetAccesibleFunctionsByFuncNameMore(SRoleId, ocVerification.ModuleId, ocVerification.EmployeeHolidayTab);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetAccesibleFunctionsByFuncNameMore" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetAccesibleFunctionsByFuncNameMore"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// The payload's Flag is passed through to FillLeaveDD together with EmpId; its meaning is
        /// decided by that helper.
        /// </summary>
        private string GetHolidaySpinner(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;

                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.FillLeaveDD(SAccountId, ocVerification.EmpId, ocVerification.Flag);

                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("FillLeaveDD" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in FillLeaveDD"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Checks an hours amount for EmpId and LeaveId over the FromDate to ToDate range and
        /// returns the helper's verdict string unchanged.
        /// </summary>
        private string ValidateLeaveHours(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;

                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.validateEmpLeaveHours(SAccountId, ocVerification.EmpId, ocVerification.LeaveId, ocVerification.Hours, ocVerification.FromDate, ocVerification.ToDate);

                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("validateEmpLeaveHours" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in validateEmpLeaveHours"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Despite its name it passes ocVerification.Hours as the amount, and no dates, to
        /// validateEmpLeaveDays.
        /// </summary>
        private string ValidateLeaveDays(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.validateEmpLeaveDays(SAccountId, ocVerification.EmpId, ocVerification.LeaveId, ocVerification.Hours);

                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("validateEmpLeaveDays" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in validateEmpLeaveDays"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Creates a leave request from the decrypted payload and wraps the helper's reply as
        /// {"Result": value}, unlike most handlers, which return the helper's string as it is.
        /// </summary>
        private string AddLeaveRequest(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty;
                Common.clsComman ocComman = new Common.clsComman(SAccountId);
                // -1 with ErrorFlag set aborts; -1 without ErrorFlag is passed on to
                // AddLeaveRequest1 as the status.
                int ApplicationStatus = ocComman.GetApprovalFlowStatus("HolidayApproval");
                if (ApplicationStatus == -1)
                {
                    if (ocComman.ErrorFlag)
                    { throw new Exception(ocComman.ErrorLog); }
                }
                // Collects the single "Result" entry that giveJson serializes into the success or
                // date-rule reply.
                Dictionary<string, string> resultjson = new Dictionary<string, string>();
                Leave ocLeave = new Leave(SAccountId);
                DateTime vDate = new DateTime(1900, 01, 01);
                string strRetval = string.Empty;
                // Only account ids 239 and 2390 get the advance-notice rule below; all other
                // accounts go straight to the create call.
                if (SAccountId == 239 || SAccountId == 2390)
                {
                    // vDate is midnight today plus 20 days; if today is the 1st, a FromDate on the
                    // 20th is rejected with "Enter Valid Date" and one on the 21st (any time) is
                    // accepted.
                    DateTime Today = DateTime.Now; Today = Today.Date; vDate = Today.AddDays(20);
                    if (ocVerification.FromDate < vDate)
                    {
                        // The rejection is returned as a normal {"Result": "Enter Valid Date"}
                        // object, not thrown, so Holiday encrypts it like a success.
                        resultjson.Add("Result", "Enter Valid Date");
                        strResult = giveJson(resultjson);
                    }
                    else
                    {
                        // Convert.ToDateTime is applied to values that are already DateTime; the
                        // admin status comes from the payload and the user is the session user.
                        strRetval = ocLeave.AddLeaveRequest1(Convert.ToDateTime(ocVerification.FromDate), ocVerification.LeaveId, ocVerification.EmpId, Convert.ToDateTime(ocVerification.ToDate), ocVerification.Days, ocVerification.Remark, Convert.ToInt32(SUserId), ocVerification.AdminStatus, ApplicationStatus);
                        if (strRetval == string.Empty)
                        {
                            if (ocLeave.ErrorFlag)
                            { throw new Exception("AddLeaveRequest1" + ocLeave.ErrorLog); }
                            else
                            { throw new Exception("Unknown Exception in AddLeaveRequest1"); }
                        }
                        else
                        {
                            // The success string is wrapped under "Result" just like the date
                            // rejection, so the client has to check the text to tell the two
                            // apart.
                            resultjson.Add("Result", strRetval);
                            strResult = giveJson(resultjson);
                        }
                    }
                }
                else
                {
                    // Same create call as the restricted-account branch, made without the date
                    // check.
                    strRetval = ocLeave.AddLeaveRequest1(Convert.ToDateTime(ocVerification.FromDate), ocVerification.LeaveId, ocVerification.EmpId, Convert.ToDateTime(ocVerification.ToDate), ocVerification.Days, ocVerification.Remark, Convert.ToInt32(SUserId), ocVerification.AdminStatus, ApplicationStatus);
                    if (strRetval == string.Empty)
                    {
                        if (ocLeave.ErrorFlag)
                        { throw new Exception("AddLeaveRequest1" + ocLeave.ErrorLog); }
                        else
                        { throw new Exception("Unknown Exception in AddLeaveRequest1"); }
                    }
                    else
                    {
                        resultjson.Add("Result", strRetval);
                        strResult = giveJson(resultjson);
                    }
                }


                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Reads a numeric status for the payload's EmpId from Systems.System and reports it as
        /// text.
        /// </summary>
        private string getJRLeaveDayHourStatus(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty;
                Systems.System ocSystem = new Systems.System(SAccountId);
                int retval = ocSystem.getJRLeaveDayHourStatus(ocVerification.EmpId);
                // Zero is treated as failure, so a helper that legitimately returns 0 would be
                // reported as an error here.
                if (retval == 0)
                {
                    if (ocSystem.ErrorFlag)
                    { throw new Exception("getJRLeaveDayHourStatus" + ocSystem.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in getJRLeaveDayHourStatus"); }
                }
                // For a status of 2 the reply is {"Result":"2","ErrorMessage":""}; the number is
                // sent as a string.
                Dictionary<string, object> resultjson = new Dictionary<string, object>();
                resultjson.Add("Result", retval.ToString());
                resultjson.Add("ErrorMessage", "");
                strResult = giveJson(resultjson);
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Spent-leave lookup scoped by the session role and the payload's ModuleId as well as
        /// EmpId and LeaveId.
        /// </summary>
        private string GetSpentLeave(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);

                strRetval = ocLeaveJson.GetLeaveSpentJson(SAccountId, ocVerification.EmpId, ocVerification.LeaveId, SRoleId, ocVerification.ModuleId);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetLeaveSpentJson" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetLeaveSpentJson"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// String-returning counterpart of the public DeleteAllocatedHoliday: it goes through
        /// LeaveJson with session user and role, and hands back the helper's reply instead of a
        /// bool.
        /// </summary>
        private string DelAllocatedHoliday(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.DeleteAllocatedHoliday(SAccountId, ocVerification.LeaveId, ocVerification.LRId, ocVerification.EmpId, SUserId, ocVerification.ModuleId, SRoleId, ocVerification.Days);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("DeleteAllocatedHoliday" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in DeleteAllocatedHoliday"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Gets the entitled holiday hours for EmpId, passing the session role and the payload
        /// ModuleId.
        /// </summary>
        private string GetAccruedHoliday(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.GetEnTitleHolidayHours(SAccountId, ocVerification.EmpId, SRoleId, ocVerification.ModuleId);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetEnTitleHolidayHours" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetEnTitleHolidayHours"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Checks the payload's password for the session user; the account id is sent as a string,
        /// as CheckUserPass takes it.
        /// </summary>
        private string CheckAdminOverRide(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.CheckUserPass(SAccountId.ToString(), SUserId, ocVerification.Password);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("CheckUserPass" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in CheckUserPass"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Month, Year and Flag come from the payload and go to GetCalenderJson unchanged, with no
        /// range checks here.
        /// </summary>
        private string GetCalenderForHoliday(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.GetCalenderJson(SAccountId, ocVerification.EmpId, ocVerification.Month, ocVerification.Year, ocVerification.Flag);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetCalenderJson" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetCalenderJson"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Paged history for EmpId; HistoryId is passed with the usual Limit, Mode, SearchString
        /// and OrderCol filters.
        /// </summary>
        private string GetHolidayHistory(MyLeaveRecords ObjMLR)
        {
            try
            {
                string strResult = string.Empty; string strRetval;
                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                strRetval = ocLeaveJson.GetEmpLeaveHistoryJson(SAccountId, ocVerification.EmpId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, ocVerification.HistoryId);
                if (strRetval == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    { throw new Exception("GetEmpLeaveHistoryJson" + ocLeaveJson.ErrorLog); }
                    else
                    { throw new Exception("Unknown Exception in GetEmpLeaveHistoryJson"); }
                }
                else
                {
                    strResult = strRetval;
                }
                return strResult;
            }

            catch (Exception ex)
            {
                Dictionary<string, string> resultjson = new Dictionary<string, string>(); string result = string.Empty;
                result = giveJson(ex.Message);
                return result;
            }
        }
        /// <summary>
        /// Has no try block, so an exception here reaches Holiday's catch instead of becoming a
        /// handler-level error string.
        /// </summary>
        private string GetJsonForEmployeeName(MyLeaveRecords ObjMLR)
        {

            string strResult = "";

            // The payload's SearchString is the name fragment to match, limited by what the
            // session user may see.
            DataTable tblEmpName = FillEmployeeCode(ocVerification.SearchString); ;
            object[] objresult = CreateObjforEmployeeName(tblEmpName);
            strResult += giveJson(objresult);
            return strResult;
        }
        /// <summary>
        /// If the Employee constructor or GetEmpCodeFromName itself throws, dtblResult is still the
        /// empty table made above, so the caller gets zero rows after the error is logged.
        /// </summary>
        private DataTable FillEmployeeCode(string vLike)
        {
            DataTable dtblResult = new DataTable();
            try
            {
                Employees.Employee ocEmployee = new Employees.Employee(SAccountId);
                dtblResult = ocEmployee.GetEmpCodeFromName(vLike, SUserId);
                if (dtblResult == null)
                {
                    throw new Exception(ocEmployee.ErrorLog);
                }
                else
                {
                    return dtblResult;
                }
            }
            catch (System.Exception ex)
            {
                objWEL.GetErrorMessage(ex.Message, Convert.ToString(SAccountId));
                return dtblResult;
            }
        }
        /// <summary>
        /// Builds one dictionary per row, in row order, for an autocomplete-style list; an empty
        /// table gives an empty array, which serializes to [].
        /// </summary>
        private object[] CreateObjforEmployeeName(DataTable tblEmpName)
        {
            object[] objresult = new object[tblEmpName.Rows.Count];
            int count = 0;
            foreach (DataRow dr in tblEmpName.Rows)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // For EmpId 12, EmpCode E07 and EmpName Emp1 this gives value "12_E07_Emp1" and
                // label "Emp1"; a name that contains "_" adds extra parts when the value is split.
                dict.Add("value", dr["EmpId"].ToString() + "_" + dr["EmpCode"].ToString() + "_" + dr["EmpName"].ToString());
                dict.Add("label", dr["EmpName"].ToString());
                objresult[count] = dict;
                count++;
            }
            return objresult;
        }
        /// <summary>
        /// Jayrock exports a dictionary as a JSON object, an object[] as an array and a plain
        /// string as a quoted JSON string, which is how error messages reach clients.
        /// </summary>
        private string giveJson(object convertme)
        {
            string strResult;
            strResult = JsonConvert.ExportToString(convertme);
            return strResult;
        }
    }
}
