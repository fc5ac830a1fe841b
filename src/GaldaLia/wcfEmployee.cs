/*
 * Provides one encrypted JSON entry point for employee, leave, attendance, schedule and payroll
 * data. MyRecord checks the web session, decrypts and validates the request, and dispatches on the
 * request's Func name to one private handler. The session's account, employee and role ids are
 * copied into instance fields, and handlers read those fields together with request values held by
 * the shared ocVerification instance, so a handler is only meaningful after MyRecord has filled
 * that state. Most handlers build an account-scoped helper, treat an empty reply as failure, log
 * through objWEL and return the error as text instead of throwing. Handlers that act on an
 * employee id taken from the request usually call CheckEmpAccess first, and every handler's string
 * is encrypted by MyRecord before it leaves.
 */
using Common;
using Jayrock.Json;
using Jayrock.Json.Conversion;
using MyPaySlipClass;

using System;
using System.Collections.Generic;
using ErrorHandler;
using System.Linq;
using Organization;
using SystemParameter;
using Employees;
using System.Web;
using System.Web.Security;
using System.Data;

using Attendance;
using System.Xml.XPath;
using EmpAuxBranch;

namespace GaldaLia
{
    /// <summary>
    /// Instance fields carry per-request state from MyRecord into the handlers, so values set by
    /// one MyRecord call stay in the fields until a later call overwrites them.
    /// </summary>
    public class wcfEmployee : IwcfEmployee
    {
        /// <summary>
        /// Built twice in MyRecord: first from the account id in the request body, and that
        /// instance is what encrypts an Invalid Session reply; then again from the session's
        /// account id, and that second instance decrypts the request and supplies values such as
        /// EmpId, FromDate, ModuleId and Limit to the handlers.
        /// </summary>
        Varification ocVerification;
        private readonly System.Web.HttpContext context;
        /// <summary>
        /// Shared error sink; every logging handler passes it a message prefixed with its own label
        /// plus the account id as text.
        /// </summary>
        ErrorHandlerClass objWEL = new ErrorHandlerClass();
        /// <summary>
        /// ocDataHelper, objProAtt, ocAtt and objMPS are assigned fresh helpers by FillDDEmpName,
        /// the two QR handlers, MyAttendance and the payslip generators on each use, so each keeps
        /// only the helper from the last call that set it.
        /// </summary>
        CreateJsonDataHelper ocDataHelper = null;
        ProcessAttendance objProAtt = null;
        Att ocAtt = null;
        MyPaySlip objMPS = null;
        /// <summary>
        /// Filled from the session by MyRecord after the session check passes; until then they hold
        /// 0 or the previous call's values, and MyRecord's catch uses SAccountId when no
        /// Varification exists.
        /// </summary>
        int SAccountId = 0;
        int SUserId = 0;
        int SRoleId = 0;

        /// <summary>
        /// Captures the request's HttpContext when the service object is created; MyRecord itself
        /// reads the session through HttpContext.Current on every call.
        /// </summary>
        public wcfEmployee()
        {
            context = System.Web.HttpContext.Current;
        }
        #region All Methods

        /// <summary>
        /// Runs the fixed order session check, session ids into fields, rebuild ocVerification,
        /// decrypt, validate, dispatch, encrypt. Every failure after the session check is thrown
        /// and handled by the one catch below, so a failure reaches the caller as encrypted text
        /// rather than as an exception, unless encryption inside the catch fails as well.
        /// </summary>
        public string MyRecord(EmployeeRecords objER)
        {
            try
            {
                string JsonString = string.Empty;
                // Convert.ToInt32 on the body's AccountId runs before the session check; a value
                // it cannot convert throws into the catch, where ocVerification is either null or
                // still the instance from an earlier call.
                ocVerification = new Varification(Convert.ToInt32(objER.AccountId));
                // All three session keys must be present; if any one is missing the reply is the
                // encrypted text Invalid Session and SAccountId, SUserId and SRoleId are left
                // untouched. That text is not passed through giveJson, so unlike other error
                // replies it is not a quoted JSON string.
                if (System.Web.HttpContext.Current.Session["AccountId"] == null || System.Web.HttpContext.Current.Session["Emp_Id"] == null || System.Web.HttpContext.Current.Session["Role_Id"] == null)
                {
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }

                // Convert.ToInt32 accepts a boxed int or numeric text, so a stored 12 or "12" both
                // become 12; non-numeric text throws FormatException into the catch.
                SAccountId = Convert.ToInt32(System.Web.HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Emp_Id"]);
                SRoleId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Role_Id"]);

                // Rebuilt from the session's account id, so decryption, validation and the final
                // encryption all use the logged-in account rather than the account id claimed in
                // the request body.
                ocVerification = new Varification(SAccountId);

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String pinfo = string.Empty;

                // A null result is DecryptCipherText's failure signal; ErrorFlag only decides
                // whether its ErrorLog is appended to the exception text or a generic message is
                // used.
                String StrDecryptedJson = ocVerification.DecryptCipherText(objER.encryptedjson);
                if (StrDecryptedJson == null)
                {

                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                    }
                }
                // Validation has to succeed before the switch reads Func and before any handler
                // reads request properties from ocVerification.
                bool bValidJson = ocVerification.CheckAndValidateJson(StrDecryptedJson);
                if (!bValidJson)
                {


                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in CheckAndValidateJson");
                    }
                }
                // Func picks one handler by exact, case-sensitive string match. A Func with no
                // matching case leaves JsonString empty, and that empty string is encrypted and
                // returned as if it were a result, so a misspelt Func produces no error message.
                switch (ocVerification.Func)
                {
                    #region SwitchCase
                    case "PersonalDetailsJson":
                        JsonString = PersonalDetailsJson(objER);

                        break;

                    case "WorkDetailsJson":
                        JsonString = WorkDetailsJson(objER);

                        break;

                    case "BranchesDetailsJson":
                        JsonString = BranchesDetailsJson(objER);
                        break;

                    case "EmpimmiDetailsGrp":
                        JsonString = EmpimmiDetailsGrp(objER);
                        break;

                    case "DeviceDetailsJson":
                        JsonString = DeviceDetailsJson(objER);
                        break;

                    case "TransferDetailsJson":
                        JsonString = TransferDetailsJson(objER);
                        break;

                    case "MyRequestJson":
                        JsonString = MyRequestJson(objER);
                        break;


                    case "AddLeaveRequest":
                        JsonString = AddLeaveRequest(objER);
                        break;

                    case "GetMyLeave":
                        JsonString = GetMyLeave(objER);
                        break;


                    case "getJRLeaveDayHourStatus":
                        JsonString = getJRLeaveDayHourStatus(objER);
                        break;

                    case "GetLeaveSpentAndBookSpent":
                        JsonString = GetLeaveSpentAndBookSpent(objER);
                        break;

                    case "GetMyHolidayHourDetails":
                        JsonString = GetMyHolidayHourDetails(objER);
                        break;


                    case "GetTotalHours":
                        JsonString = GetTotalHours(objER);
                        break;


                    case "MySchedule":
                        JsonString = MySchedule(objER);
                        break;
                    case "MyAttendance":
                        JsonString = MyAttendance(objER);
                        break;
                    case "GetEmployees":
                        JsonString = GetEmployees(objER);
                        break;

                    // Several wire names differ from handler names: GetEmpDetails maps to
                    // GetEmployeesPayrollDetailsJson, GetCompDetails to GetPayrollCompDetails,
                    // MyPayrollPaySlip to MyPaySlip_Payroll and SaveEmpDetails_Payroll to
                    // SaveEmpDetailsPayroll; changing either side breaks the mapping for existing
                    // clients.
                    case "GetEmpDetails":
                        JsonString = GetEmployeesPayrollDetailsJson(objER);
                        break;
                    case "GetCompDetails":
                        JsonString = GetPayrollCompDetails(objER);
                        break;


                    case "MyPaySlip":
                        JsonString = MyPaySlip(objER);
                        break;

                    case "MyPaySlipDownload":
                        JsonString = MyPaySlipDownload(objER);
                        break;

                    case "MyPayrollPaySlip":
                        JsonString = MyPaySlip_Payroll(objER);
                        break;
                    case "MyPayrollPaySlipDownload":
                        JsonString = MyPaySlipDownload_Payroll(objER);
                        break;

                    case "SaveEmpDetails_Payroll":
                        JsonString = SaveEmpDetailsPayroll(objER);
                        break;

                    case "EmpComplienceDetailsGrp":
                        JsonString = EmpComplienceDetailsGrp(objER);
                        break;

                    case "GetBranchAttendance":
                        JsonString = GetBranchAttendance(objER);
                        break;

                    case "GetEmpAttJson":
                        JsonString = GetEmpAttJson(objER);
                        break;
                    case "EmpDailyWeeklyAttendanceJson":
                        JsonString = EmpDailyWeeklyAttendanceJson(objER);
                        break;
                    case "GetSchForAtt":
                        JsonString = GetSchForAtt(objER);
                        break;
                    case "DailyAdjustmentToatlHours":
                        JsonString = DailyAdjustmentToatlHours(objER);
                        break;
                    case "SaveShiftForAtt":
                        JsonString = SaveShiftForAtt(objER);
                        break;
                    case "GetJsonBranchName":
                        JsonString = GetJsonBranchName(objER);
                        break;
                    case "GetJsonEmpName":
                        JsonString = GetJsonEmpName(objER);
                        break;





                    case "SaveEmployeeDetails":
                        JsonString = SaveEmployeeDetails(objER);
                        break;

                    case "DeletePenMyRequest":
                        JsonString = DeletePenMyRequest(objER);
                        break;
                    case "LateEarlyAttendance":
                        JsonString = LateEarlyAttendance(objER);
                        break;
                    // The QR, payslip-generation and payroll-save handlers can return plain text
                    // such as an error log line or the word Success rather than JSON, and MyRecord
                    // encrypts that text unchanged.
                    case "ProcessQrAttendanceData":
                        JsonString = ProcessQrAttendanceData(objER);
                        break;
                    case "EmpLastQrCodeScan":
                        JsonString = EmpLastQrCodeScan(objER);
                        break;                   

                    case "GeneratePayslipJson":
                        JsonString = GeneratePayslip(objER);
                        break;

                    case "GeneratePayslipReport":
                        JsonString = GeneratePayslipReport(objER);
                        break;

                        #endregion
                }










                // Every handler's string, success or error, passes through here; a null return is
                // the encryption failure signal and becomes an exception for the catch below.
                String Encryptedjson = ocVerification.GetEncryptedJson(JsonString);

                if (Encryptedjson == null)
                {

                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                    }
                }
                return Encryptedjson;
            }
            catch (Exception er)
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = String.Empty;
                // Any exception from the steps above ends here, including a failed final
                // encryption; giveJson turns the message into a JSON string literal, so a message
                // m reaches the client as the encrypted text "m" with its quotes.
                JsonString = giveJson(er.Message);

                // When no Varification exists yet, one is built from SAccountId, which may still
                // be 0 from field initialisation or hold the value left by a previous call.
                return (ocVerification ?? new Varification(SAccountId)).GetEncryptedJson(JsonString);
            }
        }
        /// <summary>
        /// Returns the logged-in employee's personal details as the helper's JSON text, unchanged;
        /// only SUserId is passed, so the reply always concerns the session employee.
        /// </summary>
        private string PersonalDetailsJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetEmpPersonalDetails(SUserId);
                // Helpers in this file signal failure with an empty string; ErrorFlag then chooses
                // between the helper's ErrorLog and a generic message. As a result an empty reply
                // is never passed on as an empty payload, it always becomes an error message. Most
                // handlers below repeat this pattern.
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpPersonalDetails" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpPersonalDetails");
                    }

                }
                JsonString = Json;

                return Json;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                // The error is logged under a handler label and the session account id, then
                // returned as a JSON string literal instead of the details object, so clients must
                // accept either shape; MyRecord still encrypts it.
                objWEL.GetErrorMessage("PersonalDetailsJson:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Designation data for the session employee; the account id is passed both to the helper's
        /// constructor and to the call itself.
        /// </summary>
        private string WorkDetailsJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                var ocCreateJsonClass = new CreateJsonClass(SAccountId);
                string JsonExport = ocCreateJsonClass.GetEmpDesignationJson(SAccountId, SUserId);
                if (JsonExport == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpDesignationJson" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpDesignationJson");
                    }

                }

                JsonString = JsonExport;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                // Failures here are returned to the caller without a call to objWEL, so they leave
                // no entry in the error log.
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Lists the branches linked to the session employee using MultiBranch from EmpAuxBranch
        /// instead of CreateJsonClass; empty text is still treated as failure.
        /// </summary>
        private string BranchesDetailsJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                EmpAuxBranch.MultiBranch MBJ = new MultiBranch(SAccountId);
                String Data = MBJ.GetEmployeeMultiBranchJson(SUserId);
                if (Data == string.Empty)
                {
                    if (MBJ.ErrorFlag)
                    {
                        throw new Exception("GetEmployeeMultiBranchJson" + MBJ.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmployeeMultiBranchJson");
                    }

                }

                JsonString = Data;
                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                // This and several later handlers log under ocVerification.AccountId, while their
                // helpers were built from SAccountId.
                objWEL.GetErrorMessage("BranchesDetailsJson:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Immigration details for the session employee; note the argument order is employee id
        /// then account id, the reverse of the designation call in WorkDetailsJson.
        /// </summary>
        private string EmpimmiDetailsGrp(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetEmpImmigrationDetails(SUserId, SAccountId);
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpImmigrationDetails" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpImmigrationDetails");
                    }

                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("EmpimmiDetailsGrp:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Device information recorded for the session employee, returned as the helper's text
        /// without wrapping.
        /// </summary>
        private string DeviceDetailsJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetDeviceInfoJson(SUserId);
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetDeviceInfoJson" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetDeviceInfoJson");
                    }

                }

                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("DeviceDetailsJson:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Uses Employee from the Employees namespace rather than CreateJsonClass, with the same
        /// empty-means-failure rule and the same JSON string error reply.
        /// </summary>
        private string TransferDetailsJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                Employee ocEmployee = new Employee(SAccountId);
                String TransferJson = ocEmployee.GetEmployeeTransferJson(SUserId);
                if (TransferJson == string.Empty)
                {
                    if (ocEmployee.ErrorFlag)
                    {
                        throw new Exception("GetEmployeeTransferJson" + ocEmployee.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmployeeTransferJson");
                    }

                }
                JsonString = TransferJson;
                return JsonString;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("TransferDetailsJson:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Paged and filtered list of the session employee's leave requests; ReqStatus, LRId,
        /// Limit, Mode, SearchString and OrderCol come from the decrypted request and are passed
        /// through unchanged.
        /// </summary>
        private string MyRequestJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                var ocCreateJsonClass = new CreateJsonClass(SAccountId);
                string JsonExport = ocCreateJsonClass.PopulateLeaveRequestGrid(SUserId, ocVerification.ReqStatus, ocVerification.LRId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol);
                if (JsonExport == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("PopulateLeaveRequestGrid" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in PopulateLeaveRequestGrid");
                    }
                }

                JsonString = JsonExport;
                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MyRequestJson:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Creates a leave request after reading the account's HolidayApproval flow setting, which
        /// is handed to AddLeaveRequest1 as its last argument. The employee comes from the
        /// request's EmpId and the session user is passed separately; FromDate, ToDate, Days,
        /// Remark and AdminStatus also come from the request.
        /// </summary>
        private string AddLeaveRequest(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = String.Empty;
                Common.clsComman ocClsComman;
                int iHolidaApproval = 0;

                ocClsComman = new Common.clsComman(SAccountId);

                iHolidaApproval = ocClsComman.GetApprovalFlowStatus("HolidayApproval");

                // -1 counts as an error only together with ErrorFlag; a -1 with the flag clear is
                // passed on to AddLeaveRequest1 as the approval value.
                if (iHolidaApproval == -1 && ocClsComman.ErrorFlag == true)
                {
                    throw new Exception(ocClsComman.ErrorLog);

                }
                Leaves.Leave ocLeave = new Leaves.Leave(SAccountId);
                String Result = ocLeave.AddLeaveRequest1(ocVerification.FromDate, ocVerification.LeaveId, ocVerification.EmpId, ocVerification.ToDate, ocVerification.Days, ocVerification.Remark, Convert.ToInt32(SUserId), ocVerification.AdminStatus, iHolidaApproval);
                if (Result == string.Empty)
                {
                    if (ocLeave.ErrorFlag)
                    {
                        throw new Exception("AddLeaveRequest1" + ocLeave.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in AddLeaveRequest1");
                    }

                }

                // giveJson on this dictionary yields a JSON object; a result text of 5 becomes
                // {"Result":"5"}.
                dictInfo.Add("Result", Result);
                JsonString = giveJson(dictInfo);


                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("AddLeaveRequest:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                // The error reply reuses the Result key, so success and failure can only be told
                // apart by the content of Result, not by its key.
                dictInfo.Add("Result", ex.Message);
                JsonString = giveJson(dictInfo);
                return JsonString;
            }
        }
        /// <summary>
        /// Leave data for the session employee; SUserId fills two argument positions and the last
        /// argument is the literal 1.
        /// </summary>
        private string GetMyLeave(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                LeaveJson ocLeaveJson = new LeaveJson(SAccountId);
                string Json = ocLeaveJson.GetEmpLeaveXMLNew(SAccountId, SUserId, SUserId, 1);
                if (Json == string.Empty)
                {
                    if (ocLeaveJson.ErrorFlag)
                    {
                        // The exception texts name GetEmpLeaveJson although the call is
                        // GetEmpLeaveXMLNew, so log searches have to use that label.
                        throw new Exception("GetEmpLeaveJson" + ocLeaveJson.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpLeaveJson");
                    }
                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetMyLeave:- " + ex.Message, Convert.ToString(ocVerification.AccountId));

                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Returns an integer status for the session employee as text inside Result. Zero is the
        /// failure value; any other number, negative ones included, counts as success, so 2 becomes
        /// {"Result":"2","ErrorMessage":""}.
        /// </summary>
        private string getJRLeaveDayHourStatus(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = String.Empty;
                Systems.System ocSystem = new Systems.System(SAccountId);
                int Result = ocSystem.getJRLeaveDayHourStatus(SUserId);
                if (Result == 0)
                {
                    if (ocSystem.ErrorFlag)
                    {
                        throw new Exception("getJRLeaveDayHourStatus" + ocSystem.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in getJRLeaveDayHourStatus");
                    }
                }
                Dictionary<string, object> dictResult = new Dictionary<string, object>();

                dictResult.Add("Result", Result.ToString());
                dictResult.Add("ErrorMessage", "");
                JsonString = giveJson(dictResult);


                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("getJRLeaveDayHourStatus:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                // On failure the reply is the bare message as a JSON string, not the
                // Result/ErrorMessage object of the success path, so clients must handle both
                // shapes; the other wrapping handlers below behave the same way.
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Leave taken and booked for the request's EmpId and LeaveId, with the session role and
        /// the request's ModuleId passed along; the account id goes to both constructor and call.
        /// </summary>
        private string GetLeaveSpentAndBookSpent(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocJsonClass.GetLeaveSpentAndBookSpent(SAccountId, ocVerification.EmpId, ocVerification.LeaveId, SRoleId, ocVerification.ModuleId);
                if (Json == "")
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetLeaveSpentAndBookSpent" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetLeaveSpentAndBookSpent");
                    }

                }

                Dictionary<string, object> dictResult = new Dictionary<string, object>();

                // The helper's text is stored as a string value, so JSON text such as {"a":1}
                // arrives escaped as {"Result":"{\"a\":1}","ErrorMessage":""} and the client has
                // to parse Result a second time.
                dictResult.Add("Result", Json);
                dictResult.Add("ErrorMessage", "");
                JsonString = giveJson(dictResult);


                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetLeaveSpentAndBookSpent:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Holiday hours for the session employee, wrapped like GetLeaveSpentAndBookSpent: helper
        /// text inside Result with an empty ErrorMessage.
        /// </summary>
        private string GetMyHolidayHourDetails(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocJsonClass.GetHolidayHoursJson(SUserId, SAccountId);
                if (Json == "")
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetHolidayHoursJson" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetHolidayHoursJson");
                    }

                }

                Dictionary<string, object> dictResult = new Dictionary<string, object>();

                dictResult.Add("Result", Json);
                dictResult.Add("ErrorMessage", "");
                JsonString = giveJson(dictResult);


                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetMyHolidayHourDetails:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Daily hour totals from Att instead of CreateJsonClass, filtered by the request's
        /// FromDate, BranchId and EmpId and paged by Limit and Mode; two empty strings and the
        /// literal 1 fill fixed positions, and SUserId is passed last.
        /// </summary>
        private string GetTotalHours(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                Att objAtt = new Att(SAccountId);
                string Json = objAtt.GetEmpDailyHourJson(ocVerification.FromDate, ocVerification.BranchId, ocVerification.EmpId, ocVerification.Limit, ocVerification.Mode, "", "", 1, SUserId);
                if (Json == "")
                {
                    if (objAtt.ErrorFlag)
                    {
                        throw new Exception("GetEmpDailyHourJson" + objAtt.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpDailyHourJson");
                    }

                }
                Dictionary<string, object> dictResult = new Dictionary<string, object>();
                dictResult.Add("Result", Json);
                dictResult.Add("ErrorMessage", "");
                JsonString = giveJson(dictResult);

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetTotalHours :- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);

                return JsonString;
            }
        }
        /// <summary>
        /// Builds the session employee's schedule view for the month of FromDate. The date is sent
        /// as yyyy-MM-dd text, a four-digit year with two-digit month and day; IsFirst, OffSet and
        /// ModuleId come from the request, and the rest are the session ids and fixed literals.
        /// </summary>
        private string MySchedule(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);
                string Json = ocCreateJsonClass.LoadSchMonthDataForMySch(ocVerification.IsFirst, SAccountId, SUserId, ocVerification.FromDate.ToString("yyyy-MM-dd"), ocVerification.OffSet, "SFirst", "", ocVerification.ModuleId, "0", SRoleId, "Function", SUserId, 1, 0, 1, 0, 1, 0, "");

                if (Json == "")
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        // Error texts say LoadMonthDataJson rather than LoadSchMonthDataForMySch,
                        // so that is the label to search for in logs.
                        throw new Exception("LoadMonthDataJson" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in LoadMonthDataJson");
                    }

                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MySchedule :- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Attendance for the session employee between the request's FromDate and ToDate. Unlike
        /// most handlers it throws with ErrorLog on any empty result without consulting ErrorFlag,
        /// and it keeps the Att helper in the ocAtt field.
        /// </summary>
        private string MyAttendance(EmployeeRecords objUser)
        {
            try
            {
                ocAtt = new Att(SAccountId);
                string JsonString = ocAtt.MyAttendanceJson(SUserId, ocVerification.FromDate, ocVerification.ToDate);
                if (JsonString == string.Empty)
                {
                    throw new Exception(ocAtt.ErrorLog);
                }

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MyAttendance :- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }

        /// <summary>
        /// The session employee's payslip list; the helper's text is returned unwrapped, so the
        /// success reply is whatever shape GetEmpPayslipGridDataXMLWithHeader produces.
        /// </summary>
        private string MyPaySlip(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocCreateJsonClass.GetEmpPayslipGridDataXMLWithHeader(SUserId);
                if (Json == "")
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpPayslipGridDataXMLWithHeader" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpPayslipGridDataXMLWithHeader");
                    }

                }

                Dictionary<string, object> dictResult = new Dictionary<string, object>();
                JsonString = Json;
                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MyPaySlip :- " + ex.Message, Convert.ToString(SAccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Payslip download for the session employee, passing the request's FromDate and EmpCode
        /// together with the session user and account ids.
        /// </summary>
        private string MyPaySlipDownload(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocCreateJsonClass.DownLoadPaySlip(SUserId, ocVerification.FromDate, SAccountId, ocVerification.EmpCode);
                if (Json == "")
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("DownLoadPaySlip" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in DownLoadPaySlip");
                    }

                }
                JsonString = Json;
                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MyPaySlipDownload :- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }

        /// <summary>
        /// Payroll documents for any employee the caller may view. CheckEmpAccess runs before any
        /// helper is built and throws on refusal, which the catch turns into a JSON string such as
        /// "Access Denied".
        /// </summary>
        private string MyPaySlip_Payroll(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                CheckEmpAccess(ocVerification.EmpId, "View");
                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);
                String Json = string.Empty;
                int flag = 0;

                flag = ocVerification.Flag;

                // Flag picks the document: 1 the payslip grid for TaxYear, 2 the P45 download, 3
                // the P60 download, which is the only one that also receives SUserId. Any other
                // value leaves Json empty and ends in the exception path below.
                if (flag == 1)
                {
                    Json = ocCreateJsonClass.GetEmpPayslipGridDataXMLWithHeader_Payroll(ocVerification.EmpId, ocVerification.TaxYear);
                }
                if (flag == 2)
                {
                    Json = ocCreateJsonClass.DownLoadP45(ocVerification.EmpId, SAccountId);
                }
                if (flag == 3)
                {
                    Json = ocCreateJsonClass.DownLoadP60(ocVerification.EmpId, SAccountId, SUserId);
                }


                // The exception texts always name the payslip grid method, even when the P45 or
                // P60 call produced the empty result.
                if (Json == "")
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpPayslipGridDataXMLWithHeader_Payroll" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpPayslipGridDataXMLWithHeader_Payroll");
                    }

                }

                Dictionary<string, object> dictResult = new Dictionary<string, object>();
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MyPaySlip_Payroll :- " + ex.Message, Convert.ToString(SAccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Downloads the payslip for the request's PeriodId and EmpId after the same View check;
        /// its log label reads MyPaySlipDownload, the same as the non-payroll download.
        /// </summary>
        private string MyPaySlipDownload_Payroll(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CheckEmpAccess(ocVerification.EmpId, "View");
                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocCreateJsonClass.DownLoadPayrollPaySlip(ocVerification.EmpId, ocVerification.PeriodId, SAccountId);
                if (Json == "")
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("DownLoadPayrollPaySlip" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in DownLoadPayrollPaySlip");
                    }

                }
                JsonString = Json;
                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("MyPaySlipDownload :- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Compliance data for the session employee; the error texts call it
        /// GetEmpComplianceDetails while the call is GetEmpComplianceJson.
        /// </summary>
        private string EmpComplienceDetailsGrp(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetEmpComplianceJson(SUserId, SAccountId);
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpComplianceDetails" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpComplianceDetails");
                    }

                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("EmpComplienceDetailsGrp:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Deletes the pending request identified by the request's LeaveReqId, passing the session
        /// employee id and account with it; the helper's reply text is returned unchanged.
        /// </summary>
        private string DeletePenMyRequest(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.DelPendingReq(SAccountId, SUserId, ocVerification.LeaveReqId);
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("DelPendingReq" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in DelPendingReq");
                    }

                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("DeletePenMyRequest:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Attendance totals by date for the request's BranchId between FromDate and ToDate, with
        /// paging, search and sort values from the request and IsFirst passed last; the result goes
        /// back unwrapped.
        /// </summary>
        private string GetBranchAttendance(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocJsonClass.GetBranchTHDateWiseXML(SAccountId, ocVerification.FromDate, ocVerification.ToDate, ocVerification.BranchId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, SUserId, ocVerification.IsFirst);
                if (Json == "")
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetBranchTHDateWiseXML" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetBranchTHDateWiseXML");
                    }

                }

                Dictionary<string, object> dictResult = new Dictionary<string, object>();

                JsonString = Json;


                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetBranchAttendance :- " + ex.Message, Convert.ToString(SAccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Week detail for one employee in a branch over FromDate to ToDate, with the same paging,
        /// search and sort values as GetBranchAttendance plus EmpId.
        /// </summary>
        private string GetEmpAttJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocJsonClass.GenerateWeekDetailXML(SAccountId, ocVerification.FromDate, ocVerification.ToDate, ocVerification.BranchId, ocVerification.EmpId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, Convert.ToInt32(SUserId), ocVerification.IsFirst);
                if (Json == "")
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("GenerateWeekDetailXML" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GenerateWeekDetailXML");
                    }

                }

                Dictionary<string, object> dictResult = new Dictionary<string, object>();

                JsonString = Json;


                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetEmpAttJson :- " + ex.Message, Convert.ToString(SAccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Attendance rows from GenerateDailyXMLMRUv2 for a branch and employee over FromDate to
        /// ToDate. LastRecId, ModuleId, FunctionId as text, the session role and AttMOde come
        /// through, while the empty strings and zeros fill fixed positions.
        /// </summary>
        private string EmpDailyWeeklyAttendanceJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                string Json = ocJsonClass.GenerateDailyXMLMRUv2(SAccountId, ocVerification.FromDate, ocVerification.BranchId, ocVerification.LastRecId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, Convert.ToInt32(SUserId), "", ocVerification.ModuleId, Convert.ToString(ocVerification.FunctionId), SRoleId, "", 0, 0, ocVerification.EmpId, ocVerification.ToDate, ocVerification.AttMOde);

                if (Json == string.Empty)
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("GenerateDailyXMLMRUv2" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GenerateDailyXMLMRUv2");
                    }

                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("EmpDailyWeeklyAttendanceJson:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// First week of schedule data for an employee from FromDate, sent as yyyy-MM-dd text, with
        /// the literals Sunday and 1 among the arguments plus EmpName and BranchId from the
        /// request.
        /// </summary>
        private string GetSchForAtt(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocJsonClass.AttendanceLoadFirstWeekData(SAccountId, ocVerification.FromDate.ToString("yyyy-MM-dd"), "Sunday", 1, ocVerification.EmpId, "", ocVerification.EmpName, "SFirst", ocVerification.BranchId, "Function", SUserId);
                if (Json == string.Empty)
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("AttendanceLoadFirstWeekData" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in AttendanceLoadFirstWeekData");
                    }

                }

                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetSchForAtt:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Same argument layout as EmpDailyWeeklyAttendanceJson except that the tenth argument is
        /// the literal Weekly Adjustment instead of an empty string, and the result comes from
        /// GetTotalHoursForAtt.
        /// </summary>
        private string DailyAdjustmentToatlHours(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                CreateJsonClass ocJsonClass = new CreateJsonClass(SAccountId);
                String Json = ocJsonClass.GetTotalHoursForAtt(SAccountId, ocVerification.FromDate, ocVerification.BranchId, ocVerification.LastRecId, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, ocVerification.OrderCol, SUserId, "Weekly Adjustment", ocVerification.ModuleId, ocVerification.FunctionId.ToString(), SRoleId, "", 0, 0, ocVerification.EmpId, ocVerification.ToDate, ocVerification.AttMOde);
                if (Json == string.Empty)
                {
                    if (ocJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetTotalHoursForAtt" + ocJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetTotalHoursForAtt");
                    }

                }
                JsonString = Json;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("DailyAdjustmentToatlHours:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        /// <summary>
        /// Saves attendance with the request's Shift value, acting as the session user and role.
        /// Success gives {"Result":&lt;text&gt;,"ErrorMessage":""}; failure puts the message in
        /// both keys, so ErrorMessage is what separates the two.
        /// </summary>
        private string SaveShiftForAtt(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                Att objAtt = new Att(SAccountId);
                string Result = objAtt.SaveAttendanceWithShiftJBForMobile(ocVerification.Shift,SUserId,SRoleId);

                if (Result == string.Empty)
                {
                    if (objAtt.ErrorFlag)
                    {
                        throw new Exception("SaveAttendanceWithShiftJBForMobile" + objAtt.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in SaveAttendanceWithShiftJBForMobile");
                    }

                }

                dictInfo.Add("Result", Result);
                dictInfo.Add("ErrorMessage", "");
                JsonString = giveJson(dictInfo);
                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("SaveShiftForAtt:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("Result", ex.Message);
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(dictInfo);
                return JsonString;
            }
        }
        private string giveJson(object convertme)
        {
            // Jayrock serialises a string as a quoted, escaped JSON string, a dictionary as a JSON
            // object and an object array as a JSON array; the text Access Denied becomes "Access
            // Denied".
            string strJSON = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);

            return strJSON;
        }
        // a user acts on their own records; on another employee's only with the session role's right (pType) on the
        // request's function and access to that employee's branch, as MySchedule and manual attendance check
        private void CheckEmpAccess(int pEmpId, string pType)
        {
            if (pEmpId == SUserId)
            {
                return;
            }
            CheckACL.ACLCheck objACLCheck = new CheckACL.ACLCheck(SAccountId);
            // The role check comes first, so a role without the right is refused without any
            // branch lookup. CheckRoleAcl returning false means refusal unless ErrorFlag is set,
            // in which case the error log is thrown instead of Access Denied; either exception is
            // turned into a reply by the calling handler's catch.
            if (!objACLCheck.CheckRoleAcl(SRoleId, ocVerification.ModuleId, pType, Convert.ToString(ocVerification.FunctionId)))
            {
                if (objACLCheck.ErrorFlag)
                {
                    throw new Exception("CheckRoleAcl" + objACLCheck.ErrorLog);
                }
                throw new Exception("Access Denied");
            }
            Employee ocEmployee = new Employee(SAccountId);
            int vBranchId = ocEmployee.GetBranchIdByEmpId(pEmpId);
            // A branch id of 0 is an error only with ErrorFlag set; with the flag clear, 0 is
            // passed on to the branch check.
            if (vBranchId == 0 && ocEmployee.ErrorFlag)
            {
                throw new Exception("GetBranchIdByEmpId" + ocEmployee.ErrorLog);
            }
            ACLI.Acl aclObj = new ACLI.Acl(SAccountId);
            int vUserBranchAccess = aclObj.CheckUserBranchAccess(SUserId, vBranchId);
            // -1 means the branch check failed and 0 means no access; any other value lets the
            // method return normally. For session user 10 asking for employee 25 in branch 3,
            // access needs both the role check and CheckUserBranchAccess(10, 3) returning neither
            // -1 nor 0.
            if (vUserBranchAccess == -1)
            {
                throw new Exception("CheckUserBranchAccess" + aclObj.ErrorLog);
            }
            if (vUserBranchAccess == 0)
            {
                throw new Exception("Access Denied");
            }
        }
        /// <summary>
        /// Branch list matching the request's SearchString, exported as a JSON array of value/label
        /// objects. There is no try block here, so an exception while building the objects goes to
        /// MyRecord's catch.
        /// </summary>
        private string GetJsonBranchName(EmployeeRecords objUser)
        {
            string JsonString = "";

            DataTable tblBranchName = FillDDBranchName(ocVerification.SearchString);

            object[] objstoreit = CreateObjforBranchName(tblBranchName);
            JsonString += giveJson(objstoreit);

            return JsonString;
        }
        /// <summary>
        /// Employees of the request's BranchId matching SearchString, exported as an array of
        /// EmpId/EmpCode/EmpName objects; an empty table gives the JSON text [].
        /// </summary>
        private string GetJsonEmpName(EmployeeRecords objUser)
        {
            string JsonString = "";

            DataTable tblEmpName = FillDDEmpName(ocVerification.SearchString, ocVerification.BranchId);

            object[] objstoreit = CreateObjforEmpName(tblEmpName);
            JsonString += giveJson(objstoreit);

            return JsonString;
        }
        /// <summary>
        /// If PopulateBranchLikewise throws, the message is logged without a handler label and the
        /// empty table created on the first line is returned, so the caller sends an empty list.
        /// </summary>
        private DataTable FillDDBranchName(String vBranchValue)
        {

            DataTable dtblBranchName = new DataTable();
            try
            {
                Branch ocBranch = new Branch(SAccountId);
                dtblBranchName = ocBranch.PopulateBranchLikewise(vBranchValue, SUserId);

                if (dtblBranchName == null)
                {
                    throw new Exception(ocBranch.ErrorLog);
                }
                return dtblBranchName;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage(ex.Message, Convert.ToString(SAccountId));
                return dtblBranchName;
            }
        }
        /// <summary>
        /// Same pattern as FillDDBranchName but through CreateJsonDataHelper, kept in the
        /// ocDataHelper field, with SUserId passed between the branch id and the name filter.
        /// </summary>
        private DataTable FillDDEmpName(String vEmpName, int pBranchId)
        {
            DataTable dtblEmpName = new DataTable();
            try
            {
                ocDataHelper = new CreateJsonDataHelper(SAccountId);
                dtblEmpName = ocDataHelper.GetSEmplManAtt(pBranchId, SUserId, vEmpName);


                if (dtblEmpName == null)
                {
                    throw new Exception(ocDataHelper.ErrorLog);
                }
                return dtblEmpName;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage(ex.Message, Convert.ToString(SAccountId));
                return dtblEmpName;
            }
        }
        /// <summary>
        /// Builds one dictionary per row in row order; value joins Id and BranchCode with an
        /// underscore, so Id 7 and code B1 give 7_B1, and label is BranchName. Each row must have
        /// all three columns, because DataRow's indexer throws ArgumentException for an unknown
        /// column name.
        /// </summary>
        private object[] CreateObjforBranchName(DataTable tblBranchName)
        {
            object[] objJsonTable = new object[tblBranchName.Rows.Count];



            // j tracks the array slot and ends equal to Rows.Count, so every slot of the array is
            // filled.
            int j = 0;
            foreach (DataRow dr in tblBranchName.Rows)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                dict.Add("value", dr["Id"].ToString() + "_" + dr["BranchCode"].ToString());
                dict.Add("label", dr["BranchName"].ToString());

                objJsonTable[j] = dict;
                j++;
            }

            return objJsonTable;
        }
        /// <summary>
        /// Same shape as CreateObjforBranchName but copies EmpId, EmpCode and EmpName under their
        /// own column names; DBNull values become empty strings through ToString.
        /// </summary>
        private object[] CreateObjforEmpName(DataTable tblEmpName)
        {
            object[] objJsonTable = new object[tblEmpName.Rows.Count];



            int j = 0;
            foreach (DataRow dr in tblEmpName.Rows)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                dict.Add("EmpId", dr["EmpId"].ToString());
                dict.Add("EmpCode", dr["EmpCode"].ToString());
                dict.Add("EmpName", dr["EmpName"].ToString());

                objJsonTable[j] = dict;
                j++;
            }

            return objJsonTable;
        }


        /// <summary>
        /// Saves employee details from the request's CurrentJson text, passing ModuleId with the
        /// session user and role; the helper's reply text is returned as it is.
        /// </summary>
        private string SaveEmployeeDetails(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                var ocCreateJsonClass = new CreateJsonClass(SAccountId);
                string JsonExport = ocCreateJsonClass.SaveEmpDetails(SAccountId, ocVerification.CurrentJson, ocVerification.ModuleId, SUserId, SRoleId);
                if (JsonExport == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("SaveEmpDetails" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in SaveEmpDetails");
                    }
                }

                JsonString = JsonExport;

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("SaveEmployeeDetails:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }

        /// <summary>
        /// Employee list for the session user; its exception texts reuse the GetEmpPersonalDetails
        /// label, so log entries from here carry that name.
        /// </summary>
        private string GetEmployees(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetEmployees(SUserId);
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmpPersonalDetails" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpPersonalDetails");
                    }

                }
                JsonString = Json;

                return Json;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetEmployees:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }

        /// <summary>
        /// Payroll details of the request's EmpId after the View check; error texts use this
        /// handler's name rather than GetEmpPayrollDetails.
        /// </summary>
        private string GetEmployeesPayrollDetailsJson(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CheckEmpAccess(ocVerification.EmpId, "View");
                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetEmpPayrollDetails(ocVerification.EmpId);
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetEmployeesPayrollDetailsJson" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmployeesPayrollDetailsJson");
                    }

                }
                JsonString = Json;

                return Json;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetEmployeesPayrollDetailsJson:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }
        #endregion


        /// <summary>
        /// Payroll company details for the session account; the helper call takes no arguments, so
        /// the account comes only from the constructor.
        /// </summary>
        private string GetPayrollCompDetails(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);

                String Json = ocCreateJsonClass.GetPayrollCompDetails();
                if (Json == string.Empty)
                {
                    if (ocCreateJsonClass.ErrorFlag)
                    {
                        throw new Exception("GetPayrollCompDetails" + ocCreateJsonClass.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetPayrollCompDetails");
                    }

                }
                JsonString = Json;

                return Json;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("GetPayrollCompDetails:- " + ex.Message, Convert.ToString(SAccountId));
                JsonString = giveJson(ex.Message);
                return JsonString;
            }
        }

        /// <summary>
        /// Passes the request's Status for the attendance record given by EmpId and AttRegId to the
        /// Att helper; SUserId fills two argument positions and the literal 1 another.
        /// </summary>
        private string LateEarlyAttendance(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;

                Att objAtt = new Att(SAccountId);
                string Result = objAtt.ActionLiveAttendanceApproveInManualAttendance(ocVerification.EmpId, SUserId, ocVerification.AttRegId, SUserId, 1, ocVerification.Status);

                // Only the text 1 counts as success and yields
                // {"Result":"True","ErrorMessage":""}. Any other result with ErrorFlag clear skips
                // both branches and returns the empty string, which MyRecord then encrypts.
                if (Result != "1")
                {
                    if (objAtt.ErrorFlag == true)
                    {
                        throw new Exception(objAtt.ErrorLog);
                    }
                }
                else
                {
                    dictInfo.Add("Result", "True");
                    dictInfo.Add("ErrorMessage", "");
                    JsonString = giveJson(dictInfo);
                }

                return JsonString;

            }
            catch (Exception ex)
            {

                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                objWEL.GetErrorMessage("LateEarlyAttendance:- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("Result", ex.Message);
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(dictInfo);
                return JsonString;
            }
        }


        /// <summary>
        /// Records a QR scan for the request's EmpId with its hash key, timestamp and coordinates.
        /// Unlike the JSON handlers, errors come back as raw text: the helper's ErrorLog, or the
        /// handler name followed by the message, as in ProcessQrAttendanceData :&lt;message&gt;.
        /// </summary>
        private string ProcessQrAttendanceData(EmployeeRecords objUser)
        {
            try
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;


                objProAtt = new ProcessAttendance(SAccountId);

                String Json = objProAtt.StoreProcessAttendance(ocVerification.EmpId, ocVerification.Hashkey, ocVerification.cTimeStamp, ocVerification.Logitude, ocVerification.Latitude);
                // An empty result with ErrorFlag clear falls through and returns the empty string.
                if (Json == string.Empty)
                {
                    if (objProAtt.ErrorFlag)
                    {
                        return objProAtt.ErrorLog;
                    }

                }

                return Json;

            }
            catch (Exception ex)
            {

                objWEL.GetErrorMessage("ProcessQrAttendanceData :" + ex.Message, Convert.ToString(ocVerification.AccountId));
                return "ProcessQrAttendanceData :" + ex.Message;
            }
        }

        /// <summary>
        /// Latest QR scan for the request's EmpId, with the same raw-text error handling as
        /// ProcessQrAttendanceData.
        /// </summary>
        private string EmpLastQrCodeScan(EmployeeRecords objUser)
        {
            try
            {
                objProAtt = new ProcessAttendance(SAccountId);

                String Json = objProAtt.GetLastEmpQrScan(ocVerification.EmpId);
                if (Json == string.Empty)
                {
                    if (objProAtt.ErrorFlag)
                    {
                        return objProAtt.ErrorLog;
                    }

                }

                return Json;

            }
            catch (Exception ex)
            {

                objWEL.GetErrorMessage("EmpLastQrCodeScan :" + ex.Message, Convert.ToString(ocVerification.AccountId));
                return "EmpLastQrCodeScan :" + ex.Message;
            }
        }       

        /// <summary>
        /// Runs the View check before generating; a refusal is caught below and returned as plain
        /// text, GeneratePayslip :Access Denied, not as a JSON string. The MyPaySlip helper is kept
        /// in objMPS.
        /// </summary>
        private string GeneratePayslip(EmployeeRecords objUser)
        {
            try
            {
                CheckEmpAccess(ocVerification.EmpId, "View");
                objMPS = new MyPaySlip(SAccountId);

                String Json = objMPS.GeneratePayslipJson(ocVerification.EmpId);
                if (Json == string.Empty)
                {
                    if (objMPS.ErrorFlag)
                    {
                        return objMPS.ErrorLog;
                    }

                }

                return Json;

            }
            catch (Exception ex)
            {

                objWEL.GetErrorMessage("GeneratePayslip :" + ex.Message, Convert.ToString(ocVerification.AccountId));
                return "GeneratePayslip :" + ex.Message;
            }
        }

        /// <summary>
        /// Same flow as GeneratePayslip, passing the request's FromDate, EmpId and DocName to build
        /// the report.
        /// </summary>
        private string GeneratePayslipReport(EmployeeRecords objUser)
        {
            try
            {
                CheckEmpAccess(ocVerification.EmpId, "View");
                objMPS = new MyPaySlip(SAccountId);

                String Json = objMPS.GeneratePayslipReport(ocVerification.FromDate, ocVerification.EmpId, ocVerification.DocName);
                if (Json == string.Empty)
                {
                    if (objMPS.ErrorFlag)
                    {
                        return objMPS.ErrorLog;
                    }

                }

                return Json;

            }
            catch (Exception ex)
            {

                objWEL.GetErrorMessage("GeneratePayslipReport :" + ex.Message, Convert.ToString(ocVerification.AccountId));
                return "GeneratePayslipReport :" + ex.Message;
            }
        }      

        /// <summary>
        /// Forwards the request's Json and EmpId with the session user; the reply is the plain word
        /// Success or UnSuccess, not JSON, because SaveEmpDetails_Payroll catches its own failures.
        /// The catch here only runs when something outside that inner try throws.
        /// </summary>
        private string SaveEmpDetailsPayroll(EmployeeRecords objUser)
        {
            try
            {
                string resultss = SaveEmpDetails_Payroll(ocVerification.Json, ocVerification.EmpId, SUserId);

                return resultss;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> dictInfo = new Dictionary<string, string>();
                String JsonString = string.Empty;
                // This catch logs under the label MyPaySlipDownload.
                objWEL.GetErrorMessage("MyPaySlipDownload :- " + ex.Message, Convert.ToString(ocVerification.AccountId));
                dictInfo.Add("ErrorMessage", ex.Message);
                JsonString = giveJson(ex.Message);
                return JsonString;
                
            }
        }

        /// <summary>
        /// Updates an employee's basic and bank details from a JSON object with BasicDetails,
        /// BankDetails and PayDetails sections, after the Edit access check. Every failure,
        /// including Access Denied and parse errors, is logged and reported only as UnSuccess, so
        /// the caller gets no reason text.
        /// </summary>
        private string SaveEmpDetails_Payroll(string pJSON, int empid, int pUserId)
        {
            try
            {
                CheckEmpAccess(empid, "Edit");
                
                CreateJsonClass ocCreateJsonClass = new CreateJsonClass(SAccountId);
                string resultss = string.Empty;
                string basicdetails = string.Empty;
                string bankdetails = string.Empty;
                string paydetails = string.Empty;
               

                // Each section is taken out as text and imported again as its own JsonObject; an
                // absent section leaves an empty string to import.
                JsonObject results = JsonConvert.Import<JsonObject>(pJSON.ToString());
                
                if (results.Contains("BasicDetails"))
                    basicdetails = results["BasicDetails"].ToString();

                if (results.Contains("BankDetails"))
                    bankdetails = results["BankDetails"].ToString();

                if (results.Contains("PayDetails"))
                    paydetails = results["PayDetails"].ToString();
                

                JsonObject objBasicDetails = JsonConvert.Import<JsonObject>(basicdetails);
                JsonObject objBankDetails = JsonConvert.Import<JsonObject>(bankdetails);
                JsonObject objPayDetails = JsonConvert.Import<JsonObject>(paydetails);


                string HomeAddress = string.Empty;
                string Email = string.Empty;
                string Mobile = string.Empty;
                // 1900-01-01 is the default used when Dob is absent or an empty string.
                DateTime Dob = new DateTime(1900, 01, 01);
                string SortCode = string.Empty;
                string AccNumber = string.Empty;
                string AccName = string.Empty;
                int PayFre = 0;


                if (objBasicDetails.Contains("HomeAddress"))
                    HomeAddress = Convert.ToString(objBasicDetails["HomeAddress"]);

                if (objBasicDetails.Contains("Email"))
                    Email = Convert.ToString(objBasicDetails["Email"]);

                if (objBasicDetails.Contains("Mobile"))
                    Mobile = Convert.ToString(objBasicDetails["Mobile"]);

                // A non-empty Dob is parsed by Convert.ToDateTime under the current culture, so
                // the same text can give different dates under different culture settings; text it
                // cannot parse throws and ends as UnSuccess.
                if (objBasicDetails.Contains("Dob"))
                    Dob = objBasicDetails["Dob"].ToString() == "" ? new DateTime(1900, 01, 01) : Convert.ToDateTime(objBasicDetails["Dob"].ToString());
              

                // Basic details are stored before bank details; if the bank step then fails, the
                // basic step has already returned true and the reply is still UnSuccess.
                bool basic = ocCreateJsonClass.StoreEmpBasicDetails(empid, Mobile, Dob, Email, HomeAddress);
                if (!basic)
                {
                    throw new Exception(ocCreateJsonClass.ErrorLog);
                }

                   
                // Bank fields default to empty strings when absent, and those empty values are
                // passed to StoreEmpBankDetails as they are.
                if (objBankDetails.Contains("AccNo"))
                    AccNumber = Convert.ToString(objBankDetails["AccNo"]);

                if (objBankDetails.Contains("AccName"))
                    AccName = Convert.ToString(objBankDetails["AccName"]);

                if (objBankDetails.Contains("SortCode"))
                    SortCode = Convert.ToString(objBankDetails["SortCode"]);

                bool bank = ocCreateJsonClass.StoreEmpBankDetails(empid, AccNumber, SortCode, AccName);
                if (!bank)
                {
                    throw new Exception(ocCreateJsonClass.ErrorLog);
                }
                

                if (objPayDetails.Contains("PayFrequency"))
                    PayFre = Convert.ToInt32(objPayDetails["PayFrequency"]);

                // Success is returned only after both store calls have reported true.
                return "Success";

            }
            catch (Exception ex)
            {

                objWEL.GetErrorMessage("SaveEmpDetails_Payroll :" + ex.Message, Convert.ToString(ocVerification.AccountId));
                return "UnSuccess";
            }

        }
    }
   
}
