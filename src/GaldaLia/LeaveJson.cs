/*
 * Turns leave and holiday data into JSON strings for screens that list, approve, decline and
 * delete leave requests and that show entitlements, calendars and history. Most public methods
 * fetch DataTables from the CreateJsonDataHelper built in the constructor, or from Leave,
 * Employee, LeaveRule and cShowTime objects made per call. They copy the row values into nested
 * dictionaries and lists and serialize them through giveJson. Errors travel through the shared
 * vErrorFlag and vErrorLog pair, which many methods reset first through ClearErrors. Approval runs
 * ActLeaveReq, then ActLeaveReqAppOrDec, then ValidateActLeaveReq and then ActionEmpLeaveReq, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;
using Jayrock.Json.Conversion;
using System.Data;
using SystemParameter;
using Employees;
using Logins;
using ErrorHandler;
using Leaves;
using Validations;
using LeaveRules;
using CommonXMLS;
using ShowTime;
using Systems;
using MyPaySlipClass;
using System.Web;
using CheckACL;
using ACLI;

namespace GaldaLia
{
    /// <summary>
    /// One instance is tied to one account through objdatahelper. Each call overwrites the error
    /// fields and the ObjEmp, ObjLeave and ObjSysPara fields. A caller should therefore read
    /// ErrorFlag and ErrorLog right after the call whose outcome it needs, before it makes another
    /// call on the same instance.
    /// </summary>
    public class LeaveJson
    {
        /// <summary>
        /// Catch blocks and some failure branches set this to true. Several methods signal failure
        /// only through an empty or sentinel return, so callers such as ActLeaveReqAppOrDec read
        /// this flag to tell a real error from an empty result.
        /// </summary>
        private bool vErrorFlag;
        /// <summary>
        /// Holds the text of the latest error. It is usually the method name and a separator
        /// followed by the exception message, for example "GetLeaveSpentJson :" plus the message.
        /// Some methods return this text directly as their result.
        /// </summary>
        private string vErrorLog;

        public bool ErrorFlag
        {
            get { return this.vErrorFlag; }
            set { this.vErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return this.vErrorLog; }
            set { this.vErrorLog = value; }
        }
        /// <summary>
        /// Resets the error pair before a method does its own work. Helpers such as GetLeaveRule,
        /// GetShowTimeFunctions and CreateEmpLeaveJson also call this, so when one of them runs it
        /// erases any error recorded earlier in the same outer call.
        /// </summary>
        public void ClearErrors()
        {
            this.vErrorFlag = false;
            this.vErrorLog = string.Empty;
        }
        
        /// <summary>
        /// Each method that uses these three replaces them with a new instance built from that
        /// method's vAccountId argument. Their state therefore means nothing from one call to the
        /// next.
        /// </summary>
        private SystemParameter.SystemParam ObjSysPara = null;
        private Employees.Employee ObjEmp = null;
        /// <summary>
        /// Logs a message together with the account id as text. It records errors and also the
        /// progress entries written in ActionEmpLeaveReq.
        /// </summary>
        private ErrorHandler.ErrorHandlerClass ObjError = new ErrorHandlerClass();
        private Leaves.Leave ObjLeave = null;


        private int cAccountId;
        /// <summary>
        /// Assigned from the account passed to the method that needs it: ActionEmpLeaveReq,
        /// GetEnTitleHolidayHours and SaveHolidayHourEntitlement.
        /// </summary>
        clsComman objCommon;
        /// <summary>
        /// Built once in the constructor from its AccountId. Every query made through it uses that
        /// account, even when a method is called with a different vAccountId.
        /// </summary>
        CreateJsonDataHelper objdatahelper = null;
        /// <summary>
        /// Creates the data helper for the account. Every method that reads through objdatahelper
        /// depends on this step.
        /// </summary>
        public LeaveJson(int AccountId)
        {
            cAccountId = AccountId;
            objdatahelper = new CreateJsonDataHelper(AccountId);
        }

        /// <summary>
        /// Returns a JSON object with TotalRec, AccountId, an optional GridStatus and a Leave array
        /// that holds one object for each request whose Status equals RStatus. On failure it
        /// returns the text "GetLeaveRequestXML:- " plus the message. The request table comes from
        /// one of two queries. The plain query runs when the employee's job role is not found in
        /// the default rule setup. The other query, filtered by a list of job role ids, runs when
        /// it is found.
        /// </summary>
        public string GetLeaveRequestXML(int vAccountId, int vLEmpId, int vLRId, int vlimit, string vMode, string vSearchString, string vOrderCol,int RStatus)
        {
            try
            {
                DataTable tblLeaveRequest = new DataTable();
                //Chek JR Setup in DefaultRuleJR Table
                bool vFlag = objdatahelper.CheckJRInDefaulRule(vLEmpId);
                // A false result also comes back when the check itself failed, so the helper's
                // ErrorFlag is checked before false is taken to mean "not set up".
                if (vFlag == false)
                {
                    if (objdatahelper.ErrorFlag == true)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    tblLeaveRequest = objdatahelper.PopulateLeaveRequest(vLRId,vlimit,vMode,vSearchString,vOrderCol,vLEmpId, RStatus);
                    if (tblLeaveRequest == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }

                }
                else
                {
                    DataTable tblDefNotApprove = objdatahelper.GetJRNotApprove();
                    if (tblDefNotApprove == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    DataTable tblDefApprUser = objdatahelper.GetJRApprUser(vLEmpId);
                    if (tblDefApprUser == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    // Joins the job role ids from both tables into one comma-separated list, with
                    // the not-approve rows first and the approver rows after. For rows with JRId 3
                    // and 5 followed by 7, the text becomes "3,5,7". Ids are not de-duplicated,
                    // and when both tables are empty the list stays empty.
                    string vResultJRId = string.Empty;
                    if (tblDefNotApprove.Rows.Count > 0)
                    {
                        foreach (DataRow dr in tblDefNotApprove.Rows)
                        {
                            int vJrId = Convert.ToInt32(dr["JRId"]);
                            if (vResultJRId == string.Empty)
                            {
                                vResultJRId = Convert.ToString(vJrId);
                            }
                            else
                            {
                                vResultJRId = vResultJRId + "," + Convert.ToString(vJrId);
                            }
                        }
                    }
                    if (tblDefApprUser.Rows.Count > 0)
                    {
                        foreach (DataRow dr in tblDefApprUser.Rows)
                        {
                            int vJrId = Convert.ToInt32(dr["JRId"]);
                            if (vResultJRId == string.Empty)
                            {
                                vResultJRId = Convert.ToString(vJrId);
                            }
                            else
                            {
                                vResultJRId = vResultJRId + "," + Convert.ToString(vJrId);
                            }
                        }
                    }
                    // The comma list goes through Generate_JobRoleXML, and its output is passed to
                    // PopulateLeaveRequestWithDefault as the last argument.
                    CommonXML obj = new CommonXML(vAccountId);
                    string xml = obj.Generate_JobRoleXML(vResultJRId);
                    tblLeaveRequest = objdatahelper.PopulateLeaveRequestWithDefault(vLRId, vlimit, vMode, vSearchString, vOrderCol, vLEmpId, RStatus, xml);
                    if (tblLeaveRequest == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }

                // GetLeaveRule clears the error fields and returns null on failure, leaving the
                // cause in this class's ErrorLog.
                DataTable LRRule = GetLeaveRule();
                if(LRRule == null)
                {
                    throw new Exception(this.ErrorLog);
                }
                // If the rule table has several rows, the last row's values win; with no rows both
                // flags stay 0. They are copied unchanged onto every leave object below.
                int accruedholiday = 0;
                int actualholiday = 0;
                foreach (DataRow dr in LRRule.Rows)
                {
                    accruedholiday = Convert.ToInt32(dr["AccruedHoliday"]);
                    actualholiday = Convert.ToInt32(dr["ActualHoliday"]);
                }
                int totRec = 0;
                // Rows are filtered in memory with DataTable.Select. For RStatus 2 the filter
                // expression is "Status = 2", so rows with any other status are left out.
                DataRow[] result = null;
                if (RStatus == 1)
                {
                    result = tblLeaveRequest.Select("Status = " + RStatus);
                }
                else
                {
                    result = tblLeaveRequest.Select("Status = " + RStatus);
                }
                Dictionary<string, object> employee = new Dictionary<string, object>();
                Dictionary<string, object> Data = null;
                List<Dictionary<string, object>> LeaveStatus = new List<Dictionary<string, object>>();

                employee.Add("TotalRec", Convert.ToString(totRec));
                employee.Add("AccountId", vAccountId.ToString());
               
                // 0 maps to Pending, 1 and 3 map to Approved, and 2 maps to Declined. Any other
                // RStatus adds no GridStatus key.
                if(RStatus == 0)
                {
                    employee.Add("GridStatus", "Pending");
                }
                else if (RStatus == 1 || RStatus == 3)
                {
                    employee.Add("GridStatus", "Approved");
                }
                else if (RStatus == 2) 
                {
                    employee.Add("GridStatus", "Declined");
                }

                if (result.Length > 0)
                {
                    foreach (var row in result)
                    {
                        Data = new Dictionary<string, object>();
                        int LRId = Convert.ToInt32(row["LRID"]);
                        int LeaveId = Convert.ToInt32(row["LeaveId"]);
                        string Code = row["LeaveCode"].ToString();
                        string LeaveName = row["LeaveName"].ToString();
                        int EmpId = Convert.ToInt32(row["EmpId"]);
                        string EmpCode = row["EmpCode"].ToString();
                        string EmpName = row["EmpName"].ToString();
                        DateTime FromDate = Convert.ToDateTime(row["FromDate"]);
                        DateTime ToDate = Convert.ToDateTime(row["Todate"]);
                        double Days = Convert.ToDouble(row["Days"]);
                        // Status is sent as the label from GetLeaveStatusString, and a code it
                        // does not map yields an empty string. LeaveStatusId keeps the numeric
                        // code locally.
                        string Status = GetLeaveStatusString(row["Status"].ToString());
                        int LeaveStatusId = Convert.ToInt32(row["Status"]);
                        string RequestOn = Convert.ToString(row["RequestOn"]);
                        string Photo = Convert.ToString(row["Photo"]);
                        DateTime DOJ = Convert.ToDateTime(row["DOJ"]);
                        int AdminStatus = Convert.ToInt32(row["AdminStatus"]);
                        string Des = Convert.ToString(row["Designation"]);
                        string Branch = Convert.ToString(row["Branch"]);
                        string Dept = Convert.ToString(row["Department"]);

                        Data.Add("LRId", Convert.ToString(LRId));
                        Data.Add("LeaveId", LeaveId.ToString());
                        Data.Add("LeaveCode", Code);
                        Data.Add("LeaveName", LeaveName);
                        Data.Add("EmpId", Convert.ToString(EmpId));
                        Data.Add("EmpName", EmpName);
                        if(EmpCode == "")
                        {
                            Data.Add("EmpCode", "");
                        }
                        else
                        {
                            Data.Add("EmpCode", EmpCode);
                        }
                        // Dates go out as dd-MM-yyyy text. DisplayOn uses a two-digit day and the
                        // culture's abbreviated month name, and RequestOn and RequestDate carry
                        // the same value.
                        Data.Add("FromDate", FromDate.ToString("dd-MM-yyyy"));
                        Data.Add("ToDate", ToDate.ToString("dd-MM-yyyy"));
                        Data.Add("Days", Days.ToString());
                        Data.Add("Status", Status);
                        Data.Add("DisplayOn", Convert.ToDateTime(RequestOn).ToString("dd MMM"));
                        Data.Add("RequestOn", Convert.ToDateTime(RequestOn).ToString("dd-MM-yyyy"));
                        Data.Add("RequestDate", Convert.ToDateTime(RequestOn).ToString("dd-MM-yyyy"));
                        if (Photo == "")
                        {
                            Data.Add("Photo", "");
                        }
                        else
                        {
                            Data.Add("Photo", "");
                        }
                        Data.Add("DOJ", DOJ.ToString("dd-MM-yyyy"));
                        Data.Add("AdminStatus", AdminStatus.ToString());
                        Data.Add("Designation", Des);
                        Data.Add("BranchName", Branch);
                        Data.Add("Department", Dept);
                        Data.Add("AccruedHolStatus", Convert.ToString(accruedholiday));
                        Data.Add("ActualHolStatus", Convert.ToString(actualholiday));
                        LeaveStatus.Add(Data);
                    }
                }
                employee.Add("Leave", LeaveStatus);
                string vLeaveJson = "";
                vLeaveJson = giveJson(employee);
                return vLeaveJson;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveRequestXML:- " + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Returns the leave rule table, or null with ErrorFlag set on failure. If the helper
        /// returns null without raising its own flag, null comes back with ErrorFlag still false.
        /// </summary>
        public DataTable GetLeaveRule()
        {
            DataTable vLRdetails = null;
            try
            {
                ClearErrors();
                vLRdetails = objdatahelper.GetLeaveRules();
                if (vLRdetails == null)
                {
                    if (objdatahelper.ErrorFlag == true)
                    {
                        this.vErrorFlag = true;
                        this.vErrorLog = objdatahelper.ErrorLog;
                    }
                    return null;
                }
                return vLRdetails;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Maps stored status codes to labels: "0" is Pending, "1" is Approved, "2" is Declined and
        /// "8" is Deleted. Any other value, including "3" and a null string, gives an empty string.
        /// </summary>
        private string GetLeaveStatusString(string vStatus)
        {
            try
            {
                string vresult = string.Empty;

                switch (vStatus)
                {
                    case "1":
                        vresult = "Approved";
                        break;
                    case "2":
                        vresult = "Declined";
                        break;
                    case "8":
                        vresult = "Deleted";
                        break;
                    case "0":
                        vresult = "Pending";
                        break;
                }
                return vresult;
            }
            catch (Exception)
            {
                return "Err";
            }
        }

        /// <summary>
        /// Returns one leave request as a flat JSON object. It includes pay rate, working hours,
        /// all remarks, and the LeaveDayHourStatus of vEmpID's job role, which may differ from the
        /// request's own employee. Each row adds the same keys, so the table is expected to hold at
        /// most one row. A second row makes Dictionary.Add throw, and the call then returns the
        /// exception message. An empty table gives "{}".
        /// </summary>
        public string GetLeaveRequestForEmployee(int vAccountId, int LReqtId,int vEmpID)
        {
            try
            {
                ClearErrors();
                Leaves.Leave ObjLeave1 = new Leaves.Leave(vAccountId);

                DataTable tblLeaveRequest = objdatahelper.RequestDetailById(LReqtId);

                ObjEmp = new Employees.Employee(vAccountId);

                if (tblLeaveRequest == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                int vfLeaveStatus = 0;
                DataTable tblEmpLaveStatus1 = objdatahelper.GetJRLeaveStatus(vEmpID);
                if (tblEmpLaveStatus1 == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // The last row's LeaveDayHourStatus wins; with no rows the value sent is "0".
                foreach (DataRow dr in tblEmpLaveStatus1.Rows)
                {
                    vfLeaveStatus = Convert.ToInt32(dr["LeaveDayHourStatus"]);
                }
                Dictionary<string, object> employee = new Dictionary<string, object>();

                foreach (DataRow dr in tblLeaveRequest.Rows)
                {
                    int vLReqId = Convert.ToInt32(dr["LReqId"]);
                    int vEmpId = Convert.ToInt32(dr["EmpId"]);
                    string vEmpCode = Convert.ToString(dr["EmpCode"]);
                    string vEmpName = Convert.ToString(dr["EmpName"]);
                    int vLeaveId = Convert.ToInt32(dr["LeaveId"]);
                    string vLeaveCode = Convert.ToString(dr["LeaveCode"]);
                    string vLeaveName = Convert.ToString(dr["LeaveName"]);
                    string vFromDate = Convert.ToString(dr["FromDate"]);
                    string vToDate = Convert.ToString(dr["ToDate"]);
                    double vDays = Convert.ToDouble(dr["Days"]);
                    string vRequestOn = Convert.ToString(dr["RequestOn"]);
                    int vStatus = Convert.ToInt32(dr["Status"]);
                    int vCreatedBy = Convert.ToInt32(dr["CreatedBy"]);
                    string vCRName = Convert.ToString(dr["CrName"]);
                    // Notes is " - " followed by the employee name, a space, and the request date
                    // text exactly as the row holds it.
                    string vNotes = " - " + vEmpName + " " + vRequestOn;
                    double vPayRate = ObjEmp.GetPayRateByEmpId(vEmpId);
                    // A pay rate of 0 is accepted as a real value unless the Employee object
                    // reports an error. The branch id check below follows the same rule.
                    if (vPayRate == 0)
                    {
                        if (ObjEmp.ErrorFlag == true)
                        {
                            throw new Exception(ObjEmp.ErrorLog);
                        }
                    }
                    int vBranchId = ObjEmp.GetBranchIdByEmpId(vEmpId);
                    if (vBranchId == 0)
                    {
                        if (ObjEmp.ErrorFlag == true)
                        {
                            throw new Exception(ObjEmp.ErrorLog);
                        }
                    }

                    DataTable vRegELPPer = ObjLeave1.GetRegionELPByBranch(vBranchId);
                    if (vRegELPPer == null)
                    {
                        throw new Exception(this.ErrorLog);
                    }
                    double vEarnLeavePerce = 0;
                    double vWorkingHour = 0;
                    // Only the last region row counts; with no rows WorkingHours goes out as 0.
                    foreach (DataRow dRow1 in vRegELPPer.Rows)
                    {
                        vEarnLeavePerce = Convert.ToDouble(dRow1["EarnLeavePersentage"]);
                        vWorkingHour = Convert.ToDouble(dRow1["WorkingHours"]);
                    }

                    string vRemarks = string.Empty;
                    vRemarks = ObjLeave1.GetAllRemarks(vLReqId);


                    employee.Add("LReqId", Convert.ToString(vLReqId));
                    employee.Add("EmpId", Convert.ToString(vEmpId));
                    employee.Add("EmpName", vEmpName);
                    employee.Add("EmpCode", vEmpCode);
                    employee.Add("LeaveId", Convert.ToString(vLeaveId));
                    employee.Add("LeaveName", vLeaveName);
                    employee.Add("LeaveCode", vLeaveCode);

                    employee.Add("FromDate", Convert.ToDateTime(vFromDate).ToString("dd-MM-yyyy"));
                    employee.Add("ToDate", Convert.ToDateTime(vToDate).ToString("dd-MM-yyyy"));
                    // Days are formatted with two decimals, so 1.5 becomes "1.50". Status,
                    // PayRate, WorkHours and CreatedBy are added as numbers rather than strings,
                    // so they appear unquoted in the JSON.
                    employee.Add("Day", vDays.ToString("0.00")); 
                    employee.Add("Status", vStatus);
                    employee.Add("Notes", vNotes);
                    employee.Add("Remark", vRemarks);
                    employee.Add("PayRate", vPayRate);
                    employee.Add("WorkHours", vWorkingHour);
                    employee.Add("CreatedBy", vCreatedBy);
                    employee.Add("CRName", vCRName);
                    employee.Add("LeaveDayHourStatus", Convert.ToString(vfLeaveStatus));
                }

                string vLeaveJson = "";
                vLeaveJson = giveJson(employee);


                return vLeaveJson;
            }
            catch (Exception ex)
            {
                // Logs the error with the account id and returns the bare message rather than a
                // JSON object.
                ObjError.GetErrorMessage("GetLeaveRequestForEmployee:- " + ex.Message, vAccountId.ToString());
                return ex.Message;
            }
        }


        /// <summary>
        /// Public entry point for approving or declining a request. It runs ActLeaveReqAppOrDec and
        /// wraps the returned text as {"Result": ...}. "Success" and every refusal or error message
        /// end up in the same Result key, so the caller tells them apart by value. An exception
        /// also produces a Result object that carries its message.
        /// </summary>
        public string ActLeaveReq(int vAccountId, int vStatus, int vLeaveReqId, int vEmpId, int vUserId, string vRemarks, DateTime vNewFromDate, DateTime vNewToDate, double vNewDays, int vNewLeaveId,int vCreatedBy,int vAdminStatus, int vApprovalStatus)
        {
            try
            {
                ObjLeave = new Leaves.Leave(vAccountId);

                var data = new Dictionary<string, string>();

                string vResult = ActLeaveReqAppOrDec(vAccountId, vStatus, vLeaveReqId, vEmpId, vUserId, vRemarks, vNewFromDate, vNewToDate, vNewDays, vNewLeaveId, vCreatedBy, vAdminStatus, vApprovalStatus);
                // An empty result raises only when the Leave object reports an error; otherwise an
                // empty object "{}" is returned.
                if (vResult == "")
                {
                    if (ObjLeave.ErrorFlag == true)
                    {
                        throw new Exception(ObjLeave.ErrorLog);
                    }
                }
                else
                {
                    if (vResult != "Success")
                    {
                        data.Add("Result", vResult);
                    }
                    else
                    {
                        data.Add("Result", vResult);
                    }
                    
                }
                var json = giveJson(data);

                return json;
            }
            catch (Exception ex)
            {
                var data = new Dictionary<string, string>();
                data.Add("Result", ex.Message);
                ObjError.GetErrorMessage("ActLeaveReq:- " + ex.Message, vAccountId.ToString());
                var json = giveJson(data);

                return json;
            }
        }

        /// <summary>
        /// Checks an action on a leave request and applies it. It returns "Success", a refusal
        /// text, or "ActLeaveReqAppOrDec :- " plus the message on error. The order is: validate the
        /// arguments, load the request, and, when no new dates were given, check the requested
        /// hours against the allocation. It then finds the employee's branch, checks the holiday
        /// lock for the period, runs ActionEmpLeaveReq, and finally re-reads the request status. A
        /// refusal found before ActionEmpLeaveReq returns without calling it.
        /// </summary>
        public string ActLeaveReqAppOrDec(int vAccountId, int vStatus, int vLeaveReqId, int vEmpId, int vUserId, string vRemarks, DateTime vNewFromDate, DateTime vNewToDate, double vNewDays, int vNewLeaveId,int vCreatedBy,int vAdminStatus, int vApprovalStatus)
        {
            try
            {
                ClearErrors();
                string bCheckValid = ValidateActLeaveReq(vStatus, vLeaveReqId, vEmpId, vUserId, vRemarks, vNewFromDate, vNewToDate, vNewDays, vNewLeaveId);
                // ValidateActLeaveReq returns "" only when it caught an exception and "Valid" when
                // all checks pass. Otherwise it returns a message naming the first bad field,
                // which is passed back as is.
                if (bCheckValid == "")
                {
                    if (ErrorFlag == true)
                    {
                        throw new Exception(ErrorLog);
                    }
                }
                else
                {
                    if (bCheckValid == "Valid")
                    {
                        DataTable tblLeaveReq = objdatahelper.GetLeaveReqData(vLeaveReqId);
                        if (tblLeaveReq == null)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }
                        Leaves.Leave objLeave = new Leaves.Leave(vAccountId);

                        // When both new dates are 1900-01-01, the stored request is acted on
                        // unchanged, so its own leave id, dates and days are checked against the
                        // allocation.
                        if (vNewFromDate.ToString("yyyy-MM-dd") == "1900-01-01" && vNewToDate.ToString("yyyy-MM-dd") == "1900-01-01")
                        {
                            if (tblLeaveReq.Rows.Count > 0)
                            {
                                int vLeaveId = Convert.ToInt32(tblLeaveReq.Rows[0]["LeaveId"]);
                                DateTime dFromDate = Convert.ToDateTime(tblLeaveReq.Rows[0]["FromDate"]);
                                DateTime dToDate = Convert.ToDateTime(tblLeaveReq.Rows[0]["ToDate"]);
                                double dDays = Convert.ToDouble(tblLeaveReq.Rows[0]["Days"]);

                                // CompareAllocateLeaveHours answers as text. "0" stops the action
                                // with the exceed message, and "-1" is checked for an error; any
                                // other value lets the action continue.
                                string vResultCom = objLeave.CompareAllocateLeaveHours(vEmpId, vLeaveId, dDays, dFromDate, dToDate, vLeaveReqId);
                                if (vResultCom == "-1")
                                {
                                    if (vErrorFlag == true)
                                    {
                                        throw new Exception(vErrorLog);
                                    }
                                }
                                if (vResultCom == "0")
                                {
                                    return "Requested Leave Hours exceed available Leave Hours.";
                                }
                            }
                        }
                        // A branch id of 0 counts as a failure here whatever the error flag says.
                        int vBranchId = objdatahelper.GetBranchOfEmployee(vEmpId);
                        if (vBranchId == 0)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }

                        // The lock period uses the stored request's dates when no new dates were
                        // given, and the new dates otherwise. CheckHolidayLockStatus returns -1
                        // for an error and 1 for a locked period; any other value lets the action
                        // proceed. With no stored row and no new dates, the method stops with "No
                        // Leave Found".
                        int vLockStatus = 0;
                        if (vNewFromDate.Date == Convert.ToDateTime("1900-01-01") && vNewToDate.Date == Convert.ToDateTime("1900-01-01"))
                        {
                            if (tblLeaveReq.Rows.Count > 0)
                            {
                                DateTime vCFromDate = Convert.ToDateTime(tblLeaveReq.Rows[0]["FromDate"]);
                                DateTime vCToDate = Convert.ToDateTime(tblLeaveReq.Rows[0]["ToDate"]);
                                vLockStatus = objdatahelper.CheckHolidayLockStatus(vBranchId, vCFromDate, vCToDate, 1);
                            }
                            else
                            {
                                return "No Leave Found";
                            }
                        }
                        else
                        {
                            vLockStatus = objdatahelper.CheckHolidayLockStatus(vBranchId, vNewFromDate, vNewToDate, 1);
                    }
                        if (vLockStatus == -1)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }

                        if (vLockStatus == 1)
                        {
                            // The two account ids checked here get the "Leave locked" wording;
                            // every other account gets the "Holiday locked" wording for the same
                            // lock.
                            if(vAccountId == 253 || vAccountId == 2530)
                            {
                                return "Leave locked for this period";
                            }
                            return "Holiday locked for this period";
                        }
                        else
                        {
                            // ActionEmpLeaveReq returns "" after an exception, leaving its error
                            // in ErrorFlag and ErrorLog. It returns "Success" when it finished, or
                            // a message that is passed back unchanged.
                            string ActionEmpCL = ActionEmpLeaveReq(vAccountId, vLeaveReqId, vEmpId, vUserId, vStatus, vRemarks, vNewFromDate, vNewToDate, vNewDays, vNewLeaveId, vCreatedBy, vAdminStatus, vApprovalStatus);
                            if (ActionEmpCL == "")
                            {
                                if (ErrorFlag == true)
                                {
                                    throw new Exception(ErrorLog);
                                }
                            }
                            else
                            {
                                if (ActionEmpCL == "Success")
                                {
                                    // After a successful action the request status is read again,
                                    // and only the value 101 is treated as a failure.
                                    int vReqStatus = objdatahelper.GetLeaveReqStatus(vLeaveReqId, vEmpId);
                                    if (vReqStatus == 101)
                                    {
                                        throw new Exception(objdatahelper.ErrorLog);
                                    }
                                }
                                else
                                {
                                    return ActionEmpCL;
                                }
                            }


                        }
                    }
                    else
                    {
                        return bCheckValid;
                    }
                }
                return "Success";


            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ActLeaveReqAppOrDec :- " + ex.Message;
                ObjError.GetErrorMessage("ActLeaveReqAppOrDec:- " + ex.Message, vAccountId.ToString());
                return vErrorLog;
            }
        }
        /// <summary>
        /// Records an approve or decline on a pending request and, when the action is final, sends
        /// the notification message and mail. vActStatus 2 declines, and 1 and 3 approve. With
        /// vApprovalStatus 1, approvals go through the job-role priority table. With 0, any
        /// approval is final. A request whose stored Status is not 0 is refused. An empty request
        /// table returns "Success" with nothing done. Exceptions return "" with ErrorFlag and
        /// ErrorLog set.
        /// </summary>
        public string ActionEmpLeaveReq(int vAccountId, int vLeaveReqId, int vEmpId, int vUserId, int vActStatus, string vRemarks, DateTime vNewFromDate, DateTime vNewToDate, double vNewDays, int vNewLeaveId, int vCreatedBy,int vAdminStatus, int vApprovalStatus)
        {
            try
            {
                ClearErrors();
                int vLeaveId = 0;
                DateTime vFromDate;
                DateTime vToDate;
                double vDays = 0;
                string vReason = string.Empty; DateTime vApprovedOn;
                DateTime vRequestOn; int vStatus = 0; int vIsApproveAll = 0;
                objCommon = new Common.clsComman(vAccountId);
                // Progress entries are written through the error logger before and after the
                // request and rule objects are built, and again around the lookup of the
                // approver's job role.
                ObjError.GetErrorMessage("Before Object:- ", vAccountId.ToString());
                LeaveRequest objLRequest = new LeaveRequest(vAccountId);
                LeaveRule objLRule = new LeaveRule(vAccountId);
                ObjError.GetErrorMessage("After Object:- ", vAccountId.ToString());


                DataTable tblLeaveReq = objdatahelper.GetLeaveReqData(vLeaveReqId);
                if (tblLeaveReq == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // Only the first row of the request table is used.
                if (tblLeaveReq.Rows.Count > 0)
                {
                    vLeaveId = Convert.ToInt32(tblLeaveReq.Rows[0]["LeaveId"]);
                    vFromDate = Convert.ToDateTime(tblLeaveReq.Rows[0]["FromDate"]);
                    vToDate = Convert.ToDateTime(tblLeaveReq.Rows[0]["ToDate"]);
                    vDays = Convert.ToDouble(tblLeaveReq.Rows[0]["Days"]);
                    vReason = tblLeaveReq.Rows[0]["Remarks"].ToString();
                    vApprovedOn = Convert.ToDateTime(tblLeaveReq.Rows[0]["ApprovedOn"]);
                    vRequestOn = Convert.ToDateTime(tblLeaveReq.Rows[0]["RequestOn"]);
                    vStatus = Convert.ToInt32(tblLeaveReq.Rows[0]["Status"]);

                    // Status 0 is the only state in which an action is taken. Any other stored
                    // status gives the already-processed message.
                    if (vStatus == 0)
                    {
                        if (vApprovalStatus == 1)
                        {
                            if (vActStatus == 2)
                            {
                                // A decline is final at once (vIsApproveAll 1), whichever approver
                                // makes it.
                                vIsApproveAll = 1;
                                bool bAddCr = objLRequest.AddActLeaveReq(vLeaveReqId, vUserId, vActStatus,
                                    vRemarks, vIsApproveAll, vStatus, vDays, vEmpId, vLeaveId, vNewLeaveId,
                                    vNewFromDate, vNewToDate, vNewDays, vRequestOn, vCreatedBy,vAdminStatus,vApprovalStatus);
                                if (bAddCr == false)
                                {
                                    throw new Exception("Cant Add Leave Request...");
                                }
                            }
                            else if (vActStatus == 1 || vActStatus == 3)
                            {
                                int vJobRoleId = objLRule.GetJobRoleId(vEmpId);
                                if (vJobRoleId == 0)
                                {
                                    throw new Exception(objLRule.ErrorLog);
                                }

                                // The employee's job role supplies the approver table; when that
                                // table has no rows, the default table is used instead. Sorting a
                                // DataView by Priority ascending puts the lowest priority number
                                // first.
                                DataTable JrApporvePriority = objLRule.GetAllTypeAndPriority(vJobRoleId);

                                if (JrApporvePriority == null)
                                {
                                    throw new Exception(objLRule.ErrorLog);
                                }
                                if (JrApporvePriority.Rows.Count == 0)
                                {
                                    JrApporvePriority = objLRule.GetDefAllTypeAndPriority();

                                    if (JrApporvePriority == null)
                                    {
                                        throw new Exception(objLRule.ErrorLog);
                                    }
                                }

                                DataView dView = new DataView(JrApporvePriority);
                                dView.Sort = "Priority ASC";
                                ObjError.GetErrorMessage("After GetJobRoleId:- ", vAccountId.ToString());
                                // The acting user's own job role is looked up and matched against
                                // the ApprovedBy column. If no row matches, or the table is empty,
                                // indexing [0] throws and the method returns "" with the error
                                // recorded.
                                int vApporveByjrid = objLRule.GetJobRoleId(vUserId);
                                if (vApporveByjrid == 0)
                                {
                                    ObjError.GetErrorMessage("In GetJobRoleId:- ", vAccountId.ToString());
                                    throw new Exception(objLRule.ErrorLog);
                                }
                                DataRow[] dRApporve = JrApporvePriority.Select("ApprovedBy = " + vApporveByjrid);
                                int vpriority = Convert.ToInt32(dView[0]["Priority"]);
                                int vapppiority = Convert.ToInt32(dRApporve[0]["Priority"]);
                                // Approval is final only when the approver's priority equals the
                                // lowest one in the table. Take rows ApprovedBy 10 at priority 1
                                // and ApprovedBy 20 at priority 2. A user whose job role is 10
                                // gives 1 == 1, so vIsApproveAll is 1. Job role 20 gives 2 against
                                // 1, so vIsApproveAll is 2, a partial approval that sends no
                                // notification.
                                if (vpriority == vapppiority)
                                {
                                    vIsApproveAll = 1;
                                    bool bAddCr = objLRequest.AddActLeaveReq(vLeaveReqId, vUserId, vActStatus,
                                       vRemarks, vIsApproveAll, vStatus, vDays, vEmpId, vLeaveId, vNewLeaveId,
                                       vNewFromDate, vNewToDate, vNewDays, vRequestOn, vCreatedBy, vAdminStatus, vApprovalStatus);
                                    if (bAddCr == false)
                                    {
                                        throw new Exception(this.ErrorLog);
                                    }
                                }
                                else
                                {
                                    vIsApproveAll = 2;
                                    bool bAddCr = objLRequest.AddActLeaveReq(vLeaveReqId, vUserId, vActStatus,
                                       vRemarks, vIsApproveAll, vStatus, vDays, vEmpId, vLeaveId, vNewLeaveId,
                                       vNewFromDate, vNewToDate, vNewDays, vRequestOn, vCreatedBy,vAdminStatus,vApprovalStatus);
                                    if (bAddCr == false)
                                    {
                                        throw new Exception(this.ErrorLog);
                                    }
                                }
                            }

                            // Notifications follow only when vIsApproveAll is 1. A partial
                            // approval skips all of them, as does a vActStatus outside 1 to 3,
                            // which records nothing.
                            string vUrl = string.Empty;

                            int vMessageType = 0;
                            
                                // Each notification first fetches the action URL and aborts if it
                                // is empty. It then builds the action message, type 4 for a
                                // decline and 3 for an approval, and sends the mail.
                                // AddActLeaveReq has already succeeded at this point, so an error
                                // here makes the call return "" after the action was stored.
                                if (vActStatus == 2 && vIsApproveAll == 1)
                                {
                                    vUrl = objCommon.GetActionURL("DeclineMyReq");
                                    vMessageType = 5;
                                    if (vUrl == "")
                                    {
                                        throw new Exception(objCommon.ErrorLog);
                                    }

                                    string bActionStatus = objLRule.getActionMessange(vLeaveId, vUserId, vEmpId, vFromDate, vToDate, 4, vEmpId);
                                    if (bActionStatus == "")
                                    {
                                        throw new Exception(objLRule.ErrorLog);
                                    }

                                    // A false mail result is ignored; the method goes on to return
                                    // "Success".
                                    bool bMailSentStatus = objLRule.SendNotifyMail(vLeaveReqId, vLeaveId, vEmpId, vFromDate.Date, vToDate.Date, vDays, vRemarks, 4, vEmpId);

                                if (bMailSentStatus == false)
                                    {
                                    }
                                }
                                else if (vActStatus == 1 && vIsApproveAll == 1)
                                {
                                    vUrl = objCommon.GetActionURL("ApproveMyReq");
                                    vMessageType = 3;
                                    if (vUrl == "")
                                    {
                                        throw new Exception(objCommon.ErrorLog);
                                    }
                                    string bActionStatus = objLRule.getActionMessange(vLeaveId, vUserId, vEmpId, vFromDate, vToDate, 3, vEmpId);
                                    if (bActionStatus == "")
                                    {
                                        throw new Exception(objLRule.ErrorLog);
                                    }
                                    bool bMailSentStatus = objLRule.SendNotifyMail(vLeaveReqId, vLeaveId, vEmpId, vFromDate.Date, vToDate.Date, vDays, vRemarks, 3, vEmpId);

                                if (bMailSentStatus == false)
                                    {
                                    }
                                }
                                else if (vActStatus == 3 && vIsApproveAll == 1)
                                {
                                    if (vIsApproveAll == 1)
                                    {
                                        vUrl = objCommon.GetActionURL("ApproveMyReq");
                                        vMessageType = 3;
                                        if (vUrl == "")
                                        {
                                            throw new Exception(objCommon.ErrorLog);
                                        }
                                        string bActionStatus = objLRule.getActionMessange(vLeaveId, vUserId, vEmpId, vFromDate, vToDate, 3, vEmpId);
                                        if (bActionStatus == "")
                                        {
                                            throw new Exception(objLRule.ErrorLog);
                                        }

                                        bool bMailSentStatus = objLRule.SendNotifyMail(vLeaveReqId, vLeaveId, vEmpId, vFromDate.Date, vToDate.Date, vDays, vRemarks, 3, vEmpId);

                                    if (bMailSentStatus == false)
                                        {
                                        }
                                    }
                                }
                        }
                        else if(vApprovalStatus == 0)
                        {
                            if (vActStatus == 2)
                            {
                                vIsApproveAll = 1;
                                bool bAddCr = objLRequest.AddActLeaveReq(vLeaveReqId, vUserId, vActStatus,
                                    vRemarks, vIsApproveAll, vStatus, vDays, vEmpId, vLeaveId, vNewLeaveId,
                                    vNewFromDate, vNewToDate, vNewDays, vRequestOn, vCreatedBy, vAdminStatus, vApprovalStatus);
                                if (bAddCr == false)
                                {
                                    return "Cant Add Leave Request...";
                                }
                            }
                            else if (vActStatus == 1 || vActStatus == 3)
                            {
                                vIsApproveAll = 1;
                                bool bAddCr = objLRequest.AddActLeaveReq(vLeaveReqId, vUserId, vActStatus,
                                   vRemarks, vIsApproveAll, vStatus, vDays, vEmpId, vLeaveId, vNewLeaveId,
                                   vNewFromDate, vNewToDate, vNewDays, vRequestOn, vCreatedBy, vAdminStatus, vApprovalStatus);
                                if (bAddCr == false)
                                {
                                    throw new Exception(this.ErrorLog);
                                }
                            }
                        // The notification steps repeat those of the priority mode: the URL check,
                        // message type 4 or 3, then the mail, with a false mail result ignored.
                        string vUrl = string.Empty;

                        int vMessageType = 0;

                            if (vActStatus == 2 && vIsApproveAll == 1)
                            {
                                vUrl = objCommon.GetActionURL("DeclineMyReq");
                                vMessageType = 5;
                                if (vUrl == "")
                                {
                                    throw new Exception(objCommon.ErrorLog);
                                }

                                string bActionStatus = objLRule.getActionMessange(vLeaveId, vUserId, vEmpId, vFromDate, vToDate, 4, vEmpId);
                                if (bActionStatus == "")
                                {
                                    throw new Exception(objLRule.ErrorLog);
                                }

                                bool bMailSentStatus = objLRule.SendNotifyMail(vLeaveReqId, vLeaveId, vEmpId, vFromDate.Date, vToDate.Date, vDays, vRemarks, 4, vEmpId);

                                if (bMailSentStatus == false)
                                {
                                }
                            }
                            else if (vActStatus == 1 && vIsApproveAll == 1)
                            {
                                vUrl = objCommon.GetActionURL("ApproveMyReq");
                                vMessageType = 3;
                                if (vUrl == "")
                                {
                                    throw new Exception(objCommon.ErrorLog);
                                }
                                string bActionStatus = objLRule.getActionMessange(vLeaveId, vUserId, vEmpId, vFromDate, vToDate, 3, vEmpId);
                                if (bActionStatus == "")
                                {
                                    throw new Exception(objLRule.ErrorLog);
                                }
                                bool bMailSentStatus = objLRule.SendNotifyMail(vLeaveReqId, vLeaveId, vEmpId, vFromDate.Date, vToDate.Date, vDays, vRemarks, 3, vEmpId);
                                if (bMailSentStatus == false)
                                {
                                }
                            }
                            else if (vActStatus == 3 && vIsApproveAll == 1)
                            {
                                if (vIsApproveAll == 1)
                                {
                                    vUrl = objCommon.GetActionURL("ApproveMyReq");
                                    vMessageType = 3;
                                    if (vUrl == "")
                                    {
                                        throw new Exception(objCommon.ErrorLog);
                                    }
                                    string bActionStatus = objLRule.getActionMessange(vLeaveId, vUserId, vEmpId, vFromDate, vToDate, 3, vEmpId);
                                    if (bActionStatus == "")
                                    {
                                        throw new Exception(objLRule.ErrorLog);
                                    }

                                    bool bMailSentStatus = objLRule.SendNotifyMail(vLeaveReqId, vLeaveId, vEmpId, vFromDate.Date, vToDate.Date, vDays, vRemarks, 3, vEmpId);

                                    if (bMailSentStatus == false)
                                    {
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        return "Holiday request has already been processed";
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ActionEmpLeaveReq : " + ex.Message;
                ObjError.GetErrorMessage("ActionEmpLeaveReq:- " + ex.Message, vAccountId.ToString());
                return "";
            }
        }
        /// <summary>
        /// Checks the arguments in a fixed order and returns the first failure as "Invalid
        /// &lt;field&gt; :" followed by the value. It returns "Valid" when all checks pass, or ""
        /// with the error fields set on an exception. Only the status, request id, employee id,
        /// remarks and new leave id are checked.
        /// </summary>
        public string ValidateActLeaveReq(int vStatus, int vLeaveReqId, int vEmpId, int vUserId, string vRemarks, DateTime vNewFromDate, DateTime vNewToDate, double vNewDays, int vNewLeaveId)
        {
            try
            {


                CommonValidate objValidate = new CommonValidate();
                if (objValidate.ValidateId(vStatus) == false)
                {
                    return "Invalid Status :" + vStatus;
                }
                if (objValidate.ValidateId(vLeaveReqId) == false)
                {
                    return "Invalid Leave Request Id :" + vLeaveReqId;
                }
                if (objValidate.ValidateId(vEmpId) == false)
                {
                    return "Invalid Employee Id :" + vEmpId;
                }
                if (objValidate.ValidateString(vRemarks) == false)
                {
                    return "Invalid Remarks :" + vRemarks;
                }
                if (objValidate.ValidateId(vNewLeaveId) == false)
                {
                    return "Invalid Leave Id :" + vNewLeaveId;
                }

                return "Valid";

            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ValidateActLeaveReq :- " + ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Serializes with Jayrock's JsonConvert.ExportToString. Nested dictionaries become JSON
        /// objects and lists become arrays.
        /// </summary>
        private string giveJson(object convertme)
        {
            string json = JsonConvert.ExportToString(convertme);
            return json;
        }

        /// <summary>
        /// Lists every leave type as {"HolidayLeave": [{LeaveId, LeaveName}]}. Columns are read by
        /// position 0 and 1, so the column order returned by PopulateAllLeave decides which values
        /// land in each key. Errors are logged and the bare message is returned.
        /// </summary>
        public string FillLeaveDDHeader(int vAccountId)
        {
            DataTable vLeave = new DataTable();
            try
            {
                ObjLeave = new Leaves.Leave(vAccountId);
                vLeave = ObjLeave.PopulateAllLeave();
                if (vLeave == null)
                {
                    throw new Exception(ObjLeave.ErrorLog);
                }

                List<Dictionary<string, string>> vLeaveList = new List<Dictionary<string, string>>();
                Dictionary<string, string> data;
                for (int i = 0; i < vLeave.Rows.Count; i++)
                {
                    data = new Dictionary<string, string>();
                    data.Add("LeaveId", vLeave.Rows[i][0].ToString());
                    data.Add("LeaveName", vLeave.Rows[i][1].ToString());

                    vLeaveList.Add(data);
                }
                var info = new Dictionary<string, object>();
                info.Add("HolidayLeave", vLeaveList);
                return giveJson(info);
            }
            catch (Exception ex)
            {
                ObjError.GetErrorMessage("FillLeaveDDHeader:- " + ex.Message, vAccountId.ToString());
                return ex.Message;
            }
        }

        /// <summary>
        /// Fetches one page of employees with their leave balances for a status, leave type and
        /// search, then hands the table to CreateEmpLeaveJson. Returns "" with the error fields set
        /// on failure. A failure inside CreateEmpLeaveJson also returns "", with that method's own
        /// error text.
        /// </summary>
        public string GetEmployeesLeaveXml(int vAccountId, int vStatus, int vlimit, string vMode, string vSearchString, string vOrderCol, int vUserId, int vLeaveId, int vPageNo,int vRoleId)
        {
            try
            {
                ClearErrors();

              

                DataTable tblEmpLeave = objdatahelper.GetEmployeesLeave(vStatus, vlimit, vMode, vSearchString, vOrderCol,vLeaveId,vPageNo,vUserId);
                if (tblEmpLeave == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }


                string json = CreateEmpLeaveJson(vAccountId, tblEmpLeave, vLeaveId,vRoleId);
                return json;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmployeesLeaveXml :" + ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Wraps employee leave rows in a header object. AdminOverride is "1" when the role has at
        /// least one function in ShowTime module 30 and "0" otherwise. AddLeaveRequest carries the
        /// value from GetAdminStatus, where -1 means an error. Each row becomes an Employee entry
        /// with branch, designation, and allocated, spent and available days as text.
        /// </summary>
        public string CreateEmpLeaveJson(int vAccountId, DataTable tblEmpLeave, int vLeaveId ,int vRoleId)
        {
            try
            {
                ClearErrors();
                List<Dictionary<string, object>> employee = new List<Dictionary<string, object>>();
                Dictionary<string, object> info = new Dictionary<string, object>();
                Dictionary<string, object> data = null;
                string vLeveAdmin = string.Empty;
                string vAdminOverride = string.Empty;
                Leaves.Leave ObjLeave1 = new Leaves.Leave(vAccountId);

                int LeaveAdmin = ObjLeave1.GetAdminStatus();
                if (LeaveAdmin == -1)
                {
                    throw new Exception(ObjLeave1.ErrorLog);
                }
                vLeveAdmin = LeaveAdmin.ToString();

                // Role permissions come from ShowTime; only whether any row exists matters here.
                ShowTime.cShowTime clsShowtime = new ShowTime.cShowTime(vAccountId);
                DataTable tblHlvAdmin = clsShowtime.GetShowTimeFunctions(vRoleId, 30);
                if (tblHlvAdmin == null)
                {
                    throw new Exception(clsShowtime.ErrorLog);
                }
                if(tblHlvAdmin.Rows.Count > 0)
                {
                    vAdminOverride = "1";
                }
                else
                {
                    vAdminOverride = "0";
                }

                info.Add("AccountId", vAccountId.ToString());
                info.Add("AdminOverride", vAdminOverride);
                info.Add("AddLeaveRequest", Convert.ToString(LeaveAdmin));
                info.Add("LeaveId", Convert.ToString(vLeaveId));
                foreach (DataRow dr in tblEmpLeave.Rows)
                {
                    data = new Dictionary<string, object>();
                    data.Add("EmpId", dr["EmpId"].ToString());
                    if (dr["EmpCode"].ToString() == "")
                    {
                        data.Add("EmpCode", "");
                    }
                    else
                    {
                        data.Add("EmpCode", dr["EmpCode"].ToString());
                    }
                    data.Add("EmpName", dr["Name"].ToString());
                    if (dr["Photo"].ToString() != "")
                    {
                        data.Add("Photo", dr["EmpCode"].ToString());
                    }
                    else
                    {
                        data.Add("Photo", "");
                    }

                    data.Add("BranchName", dr["BranchName"].ToString());
                    data.Add("BranchId", dr["BranchId"].ToString());
                    data.Add("Designation", dr["Designation"].ToString());
                    data.Add("DesgId", dr["DesgId"].ToString());
                    data.Add("AllocatedDays", dr["Allocated_Days"].ToString());
                    data.Add("SpentDays", dr["Spent_Days"].ToString());
                    data.Add("AvailableDays", dr["Available_Days"].ToString());
                    employee.Add(data);
                }
                info.Add("Employee", employee);

                string json = giveJson(info);
                return json;
            }

            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmployeesLeaveJson :" + ex.Message;
                return "";
            }

        }

        /// <summary>
        /// Builds {"Employee": {...}, "Holiday": [...]} for one employee. Profile fields come from
        /// GetEmpDetailsNew, the id and name from GetEmployeeDetails, and one entitlement entry per
        /// leave type from GetLeaveAllocationDetails, with vFlag passed through. On failure it
        /// returns the error text prefixed with "GetEmpLeaveXMLNew :" instead of JSON.
        /// </summary>
        public string GetEmpLeaveXMLNew(int vAccountId, int vEmpId, int vUserId, int vFlag = 0)
        {
            try
            {
                ClearErrors();
                Dictionary<string, object> employee = new Dictionary<string, object>();
                List<Dictionary<string, object>> Leave = new List<Dictionary<string, object>>();
                Dictionary<string, object> Data = new Dictionary<string, object>();

                List<Dictionary<string, object>> EntitleLeave = new List<Dictionary<string, object>>();
                Dictionary<string, object> EnLeave = null;

                // This class's wrapper clears the error fields and leaves the helper's error in
                // vErrorLog, which the throw carries on.
                DataTable tblAllocate = GetLeaveAllocationDetails(vEmpId, vFlag);
                if (tblAllocate == null)
                {
                    throw new Exception(this.vErrorLog);
                }

                ObjEmp = new Employee(vAccountId);
                DataTable tblData = ObjEmp.GetEmployeeDetails(vEmpId);
                if (tblData == null)
                {
                    throw new Exception(ObjEmp.ErrorLog);
                }

                int vEmployeeId = 0;
                string vEmpCode = string.Empty;
                string vEmpName = string.Empty;
                // The last row supplies the id, code and name, where the name is the first and
                // last name joined by a space. With no rows the id stays 0 and the name stays
                // empty.
                foreach (DataRow dr in tblData.Rows)
                {
                    vEmployeeId = Convert.ToInt32(dr["EmpId"]);
                    vEmpCode = Convert.ToString(dr["EmpCode"]);
                    vEmpName = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                }

                ObjSysPara = new SystemParam(vAccountId);

                int vReqStatus = 0;
                DataTable tblStatus = ObjSysPara.GetSysParameters();
                if (tblStatus == null)
                {
                    throw new Exception(ObjSysPara.ErrorLog);
                }
                foreach (DataRow dr2 in tblStatus.Rows)
                {
                    vReqStatus = Convert.ToInt32(dr2["RequestStatus"].ToString());
                }

                DataTable tblPayRate = ObjEmp.GetEmpDetailsNew(vEmpId);
                if (tblPayRate == null)
                {
                    throw new Exception(ObjEmp.ErrorLog);
                }
                // Data is recreated for each row, so with several rows only the last row's fields
                // survive. With no rows, Data is the empty dictionary made above, and only EmpId
                // and EmpName are added to it.
                foreach (DataRow dr in tblPayRate.Rows)
                {
                    Data = new Dictionary<string, object>();
                    int vBranchId = Convert.ToInt32(dr["BranchId"]);
                    string vBranchCode = Convert.ToString(dr["BranchCode"]);
                    string vBranchName = Convert.ToString(dr["BranchName"]);
                    int vDepartmentId = Convert.ToInt32(dr["DeptId"]);
                    string vdepartName = Convert.ToString(dr["DeptName"]);
                    int vDesignationId = Convert.ToInt32(dr["DesId"]);
                    string vDesgName = Convert.ToString(dr["DesName"]);
                    string vDOJ = Convert.ToString(dr["DOJ"]);
                    string vPhoto = Convert.ToString(dr["EmpImg"]);
                    int Empstatus = Convert.ToInt32(dr["EmpStatus"]);

                    if (vPhoto is null)
                    {
                        Data.Add("EmpImg", "");
                    }
                    else
                    {
                        Data.Add("EmpImg", "");
                    }
                    Data.Add("BranchId", vBranchId.ToString());
                    Data.Add("BranchCode", vBranchCode);
                    Data.Add("BranchName", vBranchName);
                    Data.Add("DesName", vDesgName);
                    Data.Add("DesId", vDesignationId.ToString());
                    Data.Add("DeptId", Convert.ToString(vDepartmentId));
                    Data.Add("DeptName", vdepartName);
                    Data.Add("DOJ", vDOJ);
                    Data.Add("EmpStatus", Empstatus);
                    // For EmpStatus 0 the code comes from GetOldEmpCode, and an empty or null
                    // answer becomes "0" unless the Employee object reports an error. Other
                    // statuses use the code read from GetEmployeeDetails.
                    if (Empstatus == 0)
                    {
                        string EmpCode = ObjEmp.GetOldEmpCode(vEmpId);
                        if (EmpCode == string.Empty || EmpCode == null)
                        {
                            if (ObjEmp.ErrorFlag) throw new Exception(this.ObjEmp.ErrorLog);
                            EmpCode = "0";
                        }
                        Data.Add("EmpCode", EmpCode);
                    }
                    else
                    {
                        Data.Add("EmpCode", vEmpCode);
                    }
                }
                Data.Add("EmpId", Convert.ToString(vEmployeeId));
                Data.Add("EmpName", vEmpName);
                foreach (DataRow dr1 in tblAllocate.Rows)
                {
                    int vLeaveId = Convert.ToInt32(dr1["Leave_Id"]);
                    string LeaveCode = Convert.ToString(dr1["Code"]);
                    string LeaveName = Convert.ToString(dr1["Name"]);
                    double AHday = Convert.ToDouble(dr1["Allocated_Days"]);
                    double SpentDays = Convert.ToDouble(dr1["Spent_Days"]);
                    double AvailableDays = Convert.ToDouble(dr1["AvailableDays"]);
                    int MyHolidayFlag = Convert.ToInt32(dr1["MyHoliday_Flag"]);
                    int ShowAllocate = Convert.ToInt32(dr1["Show_Allocated"]);
                    // Leave id 2 is listed only when some days are spent, and then with allocated
                    // and available days forced to "0". Every other leave type is always listed
                    // with its figures. MyHoliday_Flag is added as a number and the rest as text.
                    if (vLeaveId == 2)
                    {
                        if (SpentDays > 0)
                        {
                            EnLeave = new Dictionary<string, object>();
                            EnLeave.Add("LeaveId", vLeaveId.ToString());
                            EnLeave.Add("LeaveName", LeaveName);
                            EnLeave.Add("LeaveCode", LeaveCode);
                            EnLeave.Add("AllocDay", "0");
                            EnLeave.Add("SpentDays", Convert.ToString(SpentDays));
                            EnLeave.Add("Available", "0");
                            EnLeave.Add("MyHoliday_Flag", MyHolidayFlag);
                            EnLeave.Add("Show_Allocated", Convert.ToString(ShowAllocate));
                            EntitleLeave.Add(EnLeave);
                        }
                    }
                    else
                    {
                        EnLeave = new Dictionary<string, object>();
                        EnLeave.Add("LeaveId", vLeaveId.ToString());
                        EnLeave.Add("LeaveName", LeaveName);
                        EnLeave.Add("LeaveCode", LeaveCode);
                        EnLeave.Add("AllocDay", Convert.ToString(AHday));
                        EnLeave.Add("SpentDays", Convert.ToString(SpentDays));
                        EnLeave.Add("Available", Convert.ToString(AvailableDays));
                        EnLeave.Add("MyHoliday_Flag", MyHolidayFlag);
                        EnLeave.Add("Show_Allocated", Convert.ToString(ShowAllocate));
                        EntitleLeave.Add(EnLeave);
                    }
                }

                Dictionary<string, object> employeeInfo = new Dictionary<string, object>();
                employeeInfo.Add("Employee", Data);
                employeeInfo.Add("Holiday", EntitleLeave);
                var json = giveJson(employeeInfo);
                return json;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpLeaveXMLNew :" + ex.Message;
                return vErrorLog;
            }
        }
        /// <summary>
        /// Returns the allocation table, or null. Null comes with ErrorFlag set when the helper
        /// reported an error, and with both error fields cleared when it did not.
        /// </summary>
        public DataTable GetLeaveAllocationDetails(int vEmpId,int vFlag = 0)
        {
            DataTable tblRegName = new DataTable();
            try
            {
                ClearErrors();
                tblRegName = objdatahelper.GetLeaveAllocationDetails(vEmpId,vFlag);
                if (tblRegName == null)
                {
                    if (objdatahelper.ErrorFlag == true)
                    {
                        this.vErrorFlag = true;
                        this.vErrorLog = objdatahelper.ErrorLog;
                    }
                    return null;
                }
                return tblRegName;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetLeaveAllocationDetails : - " + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Parses a bracketed list of function names, such as ["Add","Edit"]. It returns {"Result":
        /// "True", "Module": [...]} holding the role's functions in the module whose FunctionName
        /// matches one of them. Result is "True" even when nothing matches. On failure it returns
        /// "" with the error fields set.
        /// </summary>
        public string GetAccesibleFunctionsByFuncNameMore(int vRoleId, int vModuleId, string vFucntionsArr)
        {
            try
            {
                ClearErrors();
                // The array is sized by splitting on commas and closing brackets. That gives one
                // slot more than the number of separators, so every name stored below fits.
                string[] vStrArr = new String[vFucntionsArr.Split(',', ']').Length];
                string currentString = vFucntionsArr;
                int vIdx = 0;
                string currentStr = string.Empty;
                // Walks the text one character at a time. Opening brackets are skipped, other
                // characters build the current name, and a comma or closing bracket stores it. For
                // ["Add","Edit"] this stores "Add" and "Edit", quotes included, in slots 0 and 1
                // and leaves slot 2 null. A name after the last comma is stored only if a closing
                // bracket follows it, so "A,B" keeps just "A". Commas inside quotes also split
                // names.
                for (int i = 0; i <= currentString.Length - 1; i++)
                {
                    if (currentString[i].ToString() != "[")
                    {
                        if (currentString[i].ToString() != "]")
                        {
                            if (currentString[i].ToString() != ",")
                            {
                                string cData = currentString[i].ToString();
                                currentStr = currentStr + cData;
                            }
                            else
                            {
                                vStrArr[vIdx] = currentStr;
                                currentStr = string.Empty;
                                vIdx++;
                            }
                        }
                        else
                        {
                            vStrArr[vIdx] = currentStr;
                            currentStr = string.Empty;
                            vIdx++;
                        }
                    }
                }
                string vFunctionStr = string.Empty;
                string vData = string.Empty;
                // Strips double quotes and surrounding spaces from each stored name. Null slots
                // are left as they are and never match below.
                for (int i = 0; i < vStrArr.Length; i++)
                {
                    if (vStrArr[i] != null)
                    {
                        vData = vStrArr[i];
                        string vFunctionName = vData.Replace("\"", string.Empty).Trim();
                        vStrArr[i] = vFunctionName;
                    }
                }
                // GetShowTimeFunctions clears the error fields and, on failure, leaves its
                // prefixed message in vErrorLog for the throw.
                DataTable tblModule = GetShowTimeFunctions(vRoleId, vModuleId);
                if (tblModule == null)
                {
                    throw new Exception(this.vErrorLog);
                }

                List<Dictionary<string, object>> moduleInfo = new List<Dictionary<string, object>>();
                Dictionary<string, object> Data = null;
                Dictionary<string, object> vResult = new Dictionary<string, object>();
                string vModuleName = tblModule.Rows.Count > 0 ? Convert.ToString(tblModule.Rows[0]["ModuleName"]) : string.Empty;
                foreach (DataRow dr in tblModule.Rows)
                {
                    Data = new Dictionary<string, object>();
                    string vFuncName = Convert.ToString(dr["FunctionName"]);
                    // Matching uses string equality, so it is exact and case-sensitive.
                    bool vdata = Array.Exists(vStrArr, element => element == vFuncName);
                    if (vdata)
                    {
                        Data.Add("RoleId", dr["RoleId"].ToString());
                        Data.Add("ModuleId", dr["ModuleId"].ToString());
                        Data.Add("ModuleName", dr["ModuleName"].ToString());
                        Data.Add("FunctionId", dr["FunctionId"].ToString());
                        Data.Add("FunctionName", dr["FunctionName"].ToString());
                        moduleInfo.Add(Data);
                    }
                }
                vResult.Add("Result", "True");
                vResult.Add("Module", moduleInfo);
                string json = giveJson(vResult);

                return json;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetAccesibleFunctionsByFuncNameMore :-" + ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Returns the role's functions for a module, or null with ErrorFlag set and the message
        /// prefixed "GetShowTimeFunctions:-".
        /// </summary>
        public DataTable GetShowTimeFunctions(int vRoleID, int vModuleId)
        {
            try
            {
                ClearErrors();
                DataTable tblShowTime = objdatahelper.GetShowTimeFunctions(vRoleID, vModuleId);
                if (tblShowTime == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                return tblShowTime;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetShowTimeFunctions:-" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Lists the leave types for a team member as {"ProcessLeave": [...]}. Columns are read by
        /// position: 0 is the id, 1 the name, 5 the code, 6 the colour and 4 the available days. A
        /// change in the column order of Leave.GetLeaveAllocationDetails therefore changes the
        /// output. Errors are logged and the bare message is returned.
        /// </summary>
        public string FillLeaveDD(int vAccountId, int vTeamEmpId, int Flag)
        {
            DataTable vProcess = new DataTable();
            try
            {
                ObjLeave = new Leaves.Leave(vAccountId);
                vProcess = ObjLeave.GetLeaveAllocationDetails(vTeamEmpId, Flag);
                if (vProcess == null)
                {
                    throw new Exception(ObjLeave.ErrorLog);
                }

                var Process = new Dictionary<string, object>();
                List<Dictionary<string, string>> vLeaveList = new List<Dictionary<string, string>>();
                Dictionary<string, string> data;
                for (int i = 0; i < vProcess.Rows.Count; i++)
                {
                    data = new Dictionary<string, string>();
                    data.Add("LeaveId", vProcess.Rows[i][0].ToString());
                    data.Add("LeaveName", vProcess.Rows[i][1].ToString());
                    data.Add("LeaveCode", vProcess.Rows[i][5].ToString());
                    data.Add("ColorCode", vProcess.Rows[i][6].ToString());
                    data.Add("AvailableDays", vProcess.Rows[i][4].ToString());
                    vLeaveList.Add(data);
                }
                Process.Add("ProcessLeave", vLeaveList);
                return giveJson(Process);
            }
            catch (Exception ex)
            {
                ObjError.GetErrorMessage("FillLeaveDD:- " + ex.Message, vAccountId.ToString());
                return ex.Message;
            }
        }
        /// <summary>
        /// For leave id 1 no check is made and "{}" is returned. For any other id, the text from
        /// CompareAllocateLeaveHours, called with 0 as the request id, is returned as Result. A
        /// "-1" answer is raised as an error, logged, and the bare message is returned.
        /// </summary>
        public string validateEmpLeaveHours(int vAccountId, int vLHEmpId, int vLHLeaveId, double vReqHours, DateTime vLHFromDate, DateTime vLHToDate)
        {
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                ObjLeave = new Leaves.Leave(vAccountId);
                string vResult = string.Empty;
                if (vLHLeaveId != 1)
                {
                    vResult = ObjLeave.CompareAllocateLeaveHours(vLHEmpId, vLHLeaveId, vReqHours, vLHFromDate, vLHToDate, 0);
                    if (vResult == "-1")
                    {
                        throw new Exception(ObjLeave.ErrorLog);
                    }
                    data.Add("Result", vResult);
                }
                string json = giveJson(data);
                return json;
            }
            catch (Exception ex)
            {
                ObjError.GetErrorMessage("validateEmpLeaveHours:- " + ex.Message, vAccountId.ToString());
                return ex.Message;
            }
        }
        /// <summary>
        /// Checks the requested days against the available balance through a second LeaveJson for
        /// the account. It returns {"Result": "1"} when enough is available or no allocation record
        /// exists, and {"Result": "0"} when not. A "-1" answer raises the error. Failures are
        /// logged under the "CheckManager:- " prefix and the bare message is returned.
        /// </summary>
        public string validateEmpLeaveDays(int vAccountId, int vVEmpId, int vLeaveId, double vReqLeave)
        {
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                LeaveJson ObjLeaveJson = new LeaveJson(vAccountId);
                string CompAvailable = ObjLeaveJson.GetAvailLeaveDetails(vVEmpId, vLeaveId, vReqLeave);
                if (CompAvailable == "-1")
                {
                    throw new Exception(ObjLeaveJson.ErrorLog);
                }
                data.Add("Result", CompAvailable);
                string json = giveJson(data);
                return json;
            }
            catch (Exception ex)
            {
                ObjError.GetErrorMessage("CheckManager:- " + ex.Message, vAccountId.ToString());
                return ex.Message;
            }
        }


        /// <summary>
        /// Returns one employee's requests of one leave type split into BookedHoliday (from date
        /// today or later) and SpentHoliday (earlier). It adds the leave id, name and code taken
        /// from the last row, the delete access flag, and the employee's job-role hour switch. Rows
        /// ending before the year start are left out unless vLeaveId is 12. With no rows, LeaveId
        /// is "0" and the name and code are empty. Errors return "" with the error fields set.
        /// </summary>
        public string GetLeaveSpentJson(int vAccountId, int vEmpId, int vLeaveId, int vRoleId, int vModuleId)
        {
            try
            {
                Dictionary<string, object> EAdata = null;
                Dictionary<string, object> SpTdata = null;
                
                List<Dictionary<string, object>> EADatalist = new List<Dictionary<string, object>>();
                ClearErrors();
                string vRemarks = "";
                Leaves.Leave ObjLeaveT = new Leaves.Leave(vAccountId);
                DataTable tblEALeaveDetails = ObjLeaveT.GetLeaveSpentDetails(vEmpId, vLeaveId);
                if (tblEALeaveDetails == null)
                {
                    throw new Exception(this.vErrorLog);
                }
                ShowTime.cShowTime ObjShowTime = new ShowTime.cShowTime(vAccountId);
                // CheckDeleteAccess returns "0" both for no access and for an error, so ErrorFlag
                // decides which. The value is sent as ChkAccess either way.
                string vflag = ObjShowTime.CheckDeleteAccess(vRoleId, vModuleId);
                if (vflag == "0")
                {
                    if (ObjShowTime.ErrorFlag == true)
                    {
                        throw new Exception(ObjShowTime.ErrorLog);
                    }
                }
                DateTime dYsDate = ObjLeaveT.GetYearStartDetails();
                if (dYsDate.ToString("yyyy-MM-dd") == "1900-01-01")
                {
                    if (this.vErrorFlag == true)
                    {
                        throw new Exception(this.vErrorLog);
                    }
                }

                int ELeaveId = 0;
                string ELCode = string.Empty;
                string EHLeaveName = string.Empty;
                Systems.System sys = new Systems.System(vAccountId);
                int vSwitchStatus = 0;
                // getJRLeaveDayHourStatus gives the hour switch for the employee's job role, which
                // is sent as HolidaySwitch.
                int vHlstatus = sys.getJRLeaveDayHourStatus(vEmpId);
                Dictionary<string, object> dEHstatus = new Dictionary<string, object>();
                vSwitchStatus = vHlstatus;
                EAdata = new Dictionary<string, object>();
                
                Dictionary<string, object> vBookedHolidayJson = null;
                Dictionary<string, object> vSpentHolidayJson = null;
                List<Dictionary<string, object>> vBkDatalist = new List<Dictionary<string, object>>();
                Dictionary<string, object> vBookedDetails = null;
                Dictionary<string, object> vSpDetails = null;
                List<Dictionary<string, object>> vSpDatalist = new List<Dictionary<string, object>>();
                foreach (DataRow dr in tblEALeaveDetails.Rows)
                {
                    vBookedDetails = new Dictionary<string, object>();
                    vSpDetails = new Dictionary<string, object>();
                    ELeaveId = Convert.ToInt32(dr["LeaveId"]);
                    ELCode = Convert.ToString(dr["Code"]);
                    EHLeaveName = Convert.ToString(dr["LeaveName"]);
                    string vELreqId = Convert.ToString(dr["LeaveReqId"]);
                    DateTime vEFromDate = Convert.ToDateTime(dr["FromDate"]);
                    DateTime vEToDate = Convert.ToDateTime(dr["ToDate"]);
                    double vEdays = Convert.ToDouble(dr["Days"]);
                    string vEAllocatedby = Convert.ToString(dr["AllocatedBy"]);
                    string vErequestOn = Convert.ToString(dr["RequestOn"]);
                    int vCreatedByID = Convert.ToInt32(dr["CreatedById"]);
                    string vCreatedByName = Convert.ToString(dr["CreatedByName"]);
                    int vLeaveReqId = Convert.ToInt32(vELreqId);
                    vRemarks = ObjLeaveT.GetAllRemarks(vLeaveReqId);
                    // The year-start filter compares the request's end date, so a request that
                    // starts before the year start but ends on or after it is kept. The leave id
                    // 12 exception tests the argument, not the row, so it keeps every row of that
                    // call.
                    if (vEToDate.Date >= dYsDate.Date || vLeaveId == 12)
                    {
                        // Booked entries start today or later, and spent entries start before
                        // today. Spent Days use two decimals ("1.50"), while booked Days use the
                        // plain number text ("1.5").
                        if (vEFromDate.Date >= System.DateTime.Now.Date)
                        {
                            vBookedDetails.Add("FromDate", vEFromDate.ToString("dd-MM-yyyy"));
                            vBookedDetails.Add("ToDate", vEToDate.ToString("dd-MM-yyyy"));
                            vBookedDetails.Add("LeaveReqId", Convert.ToString(vLeaveReqId));
                            vBookedDetails.Add("Days", Convert.ToString(vEdays));
                            vBookedDetails.Add("Notes", vRemarks);
                            vBkDatalist.Add(vBookedDetails);
                        }
                        else
                        {
                            vSpDetails.Add("FromDate", vEFromDate.ToString("dd-MM-yyyy"));
                            vSpDetails.Add("ToDate", vEToDate.ToString("dd-MM-yyyy"));
                            vSpDetails.Add("Days", vEdays.ToString("0.00"));
                            vSpDetails.Add("LeaveReqId", Convert.ToString(vLeaveReqId));
                            vSpDetails.Add("Notes", vRemarks);
                            vSpDatalist.Add(vSpDetails);
                        }

                    }
                }
                vBookedHolidayJson = new Dictionary<string, object>();
                vSpentHolidayJson = new Dictionary<string, object>();
                vBookedHolidayJson.Add("Holiday", vBkDatalist);
                vSpentHolidayJson.Add("Holiday", vSpDatalist);
                EAdata.Add("BookedHoliday", vBookedHolidayJson);
                EAdata.Add("SpentHoliday", vSpentHolidayJson);
               EAdata.Add("AccountId", Convert.ToString(vAccountId));
                EAdata.Add("LeaveId", Convert.ToString(ELeaveId));
                EAdata.Add("LeaveName", EHLeaveName);
                EAdata.Add("LeaveCode", ELCode);
                EAdata.Add("ChkAccess", vflag);
                EAdata.Add("HolidaySwitch", Convert.ToString(vSwitchStatus));

                string EAjson = giveJson(EAdata);
                return EAjson;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetLeaveSpentJson :" + ex.Message;
                return "";
            }
        }


        /// <summary>
        /// Deletes an allocated holiday request when the caller has delete access and no attendance
        /// or holiday lock covers its dates. It sets the request status to 4, records an approval
        /// with action 4, updates the spent leave through Leave, and for some leave types
        /// reprocesses attendance. Results are {"Result": "True", "ErrorMessage": ""} or {"Result":
        /// "False", "ErrorMessage": ...}. Leave id 1 instead returns the plain text "True". A
        /// denied access check returns the error text, which is empty when the check reported no
        /// error.
        /// </summary>
        public string DeleteAllocatedHoliday(int vAccountId, int vLeaveId, int vLRId, int vEmpId, int vUserId, int vModuleId, int vRoleId, double vDays)
        {
            try
            {
                ClearErrors();
                ObjLeave = new Leaves.Leave(vAccountId);
                ShowTime.cShowTime ObjShow = new ShowTime.cShowTime(vAccountId);
                string vflag = ObjShow.CheckDeleteAccess(vRoleId, vModuleId);
                if (vflag == "0")
                {
                    if (ObjShow.ErrorFlag == true)
                    {
                        this.vErrorFlag = true;
                        this.vErrorLog = ObjShow.ErrorLog;
                    }
                    return this.vErrorLog;
                }

                Dictionary<string, object> vResult;

                DataTable vtblLeaveRequest = objdatahelper.RequestDetailById(vLRId);

                if (vtblLeaveRequest == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                // The dates default to 1900-01-01 when the request is not found; with several rows
                // the last one wins.
                DateTime FromDate = new DateTime(1900, 1, 1); DateTime ToDate = new DateTime(1900, 1, 1);
                if (vtblLeaveRequest.Rows.Count > 0)
                {
                    foreach (DataRow vRows in vtblLeaveRequest.Rows)
                    {
                        FromDate = Convert.ToDateTime(vRows["FromDate"]);
                        ToDate = Convert.ToDateTime(vRows["ToDate"]);
                    }
                }
                DataTable vAtt = objdatahelper.CheckAttHoliLockBetPeriod(vEmpId, FromDate.Date, ToDate.Date);
                if (vAtt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // An empty lock table means nothing blocks the period. Any row refuses the
                // deletion with the locked message, which the catch returns as ErrorMessage.
                if (vAtt.Rows.Count == 0)
                {
                    LeaveRules.LeaveRule leavestatus = new LeaveRules.LeaveRule(vAccountId);
                    bool vLStatus = leavestatus.UpdateLeaveRequestStatus(vLRId, 4);
                    if (!vLStatus)
                    {
                        throw new Exception(leavestatus.ErrorLog);
                    }
                    bool AddleaveApproval = leavestatus.AddLeaveApproval(vLRId, vUserId, 4);
                    if (!AddleaveApproval)
                    {
                        throw new Exception(leavestatus.ErrorLog);
                    }

                    // Leave id 1 updates spent earn leave by vDays and returns "True" straight
                    // away. It skips attendance reprocessing and the JSON wrapper.
                    if (vLeaveId == 1)
                    {
                        bool vUpdateSpenLeave = ObjLeave.UpdateEmpSpentEarnLeave(vEmpId, vDays);
                        if (!vUpdateSpenLeave)
                        {
                            throw new Exception(this.ErrorLog);
                        }
                        return "True";
                    }
                    else
                    {
                        bool vUpdateSpenLeave = ObjLeave.UpdateEmpSpentLeave(vEmpId, vLeaveId, vDays, vLRId);
                        if (!vUpdateSpenLeave)
                        {
                            throw new Exception(this.ErrorLog);
                        }
                        // GetHolidayShowFlag returns 0 both as a value and on error, so ErrorFlag
                        // decides which. Only the value 1 triggers attendance reprocessing.
                        int vShowHoliday = objdatahelper.GetHolidayShowFlag();
                        if (vShowHoliday == 0)
                        {
                            if (objdatahelper.ErrorFlag == true)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                        }
                        if(vShowHoliday == 1)
                        {
                            // Steps one day at a time from FromDate through ToDate inclusive,
                            // reprocessing attendance with "Delete" only for days up to today. For
                            // a request from day 10 to day 12 when today is day 11, days 10 and 11
                            // are reprocessed and day 12 is skipped.
                            for (DateTime idate = FromDate.Date; idate.Date != ToDate.AddDays(1).Date; idate = idate.Date.AddDays(1))
                            {
                                if (idate.Date <= DateTime.Now.Date)
                                {
                                    bool bResult = leavestatus.ReprocessEmployeeAtt(vEmpId, idate.Date, "Delete");
                                    if (bResult == false)
                                    {
                                        throw new Exception(this.vErrorLog);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.vErrorFlag = true;
                    this.vErrorLog = "Holiday is locked for the selected period.";
                    throw new Exception(this.vErrorLog);
                }
                    vResult = new Dictionary<string, object>();
                    vResult.Add("Result", "True");
                    vResult.Add("ErrorMessage", "");
                    return giveJson(vResult);
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DeleteAllocatedHoliday :- " + ex.Message;
                var vResult = new Dictionary<string, object>();
                vResult.Add("Result", "False");
                vResult.Add("ErrorMessage", ex.Message);
                return giveJson(vResult);
            }
        }


        /// <summary>
        /// Returns an employee's holiday hour figures: profile fields, annual entitlement, and
        /// actual, accrued, spent and available hours. It adds the rule flags, and the employee's
        /// requests of leave id 1 split into SpentHoliday and BookedHoliday. Errors return "" with
        /// the error fields set.
        /// </summary>
        public string GetEnTitleHolidayHours(int vAccountId, int vEmpId, int vRoleId, int vModuleId)
        {
            try
            {
                ClearErrors();
                Dictionary<string, object> Data = new Dictionary<string, object>();

                double vActualHour = 0;
                double vAccHour = 0;
                double vSpentHour = 0;
                Employees.Employee ObjEmp = new Employees.Employee(vAccountId);
                
                int vEmpBranchId = ObjEmp.GetBranchIdByEmpId(vEmpId);
                if (vEmpBranchId == 0)
                {
                    if (ObjEmp.ErrorFlag == true)
                    {
                        throw new Exception(ObjEmp.ErrorLog);
                    }
                }
                // Region settings are looked up by the employee's branch. The last row's earn
                // percentage and working hours are used, and both stay 0 if there are no rows.
                Leaves.HolidayHours ObjLeave1 = new Leaves.HolidayHours(vAccountId);

                DataTable vRegELPPer = ObjLeave1.GetRegionELPByBranch(vEmpBranchId);
                if (vRegELPPer == null)
                {
                    throw new Exception(this.ErrorLog);
                }
                double vEarnLeavePerce = 0;
                double vWorkingHour = 0;
                foreach (DataRow dRow1 in vRegELPPer.Rows)
                {
                    vEarnLeavePerce = Convert.ToDouble(dRow1["EarnLeavePersentage"]);
                    vWorkingHour = Convert.ToDouble(dRow1["WorkingHours"]);
                }
                
                // Week
                DateTime WeekStartDate = new DateTime(1900, 1, 1, 0, 0, 0);
                DateTime WeekEndDate = new DateTime(1900, 1, 1, 0, 0, 0);
                // The configured first day of the week comes back as a day name. When today has
                // that name, the week starts today. Otherwise the start comes from
                // ObjLeave1.GetEndDateOfWeek with the index from GetDayIndex. The week ends six
                // days after the start.
                string vSysStWeek = ObjLeave1.GetDayOfWeek();
                if (vSysStWeek == "")
                {
                    if (this.ErrorFlag == true)
                    {
                        throw new Exception(this.ErrorLog);
                    }
                }
                if (DateTime.Now.ToString("dddd") == vSysStWeek)
                {
                    WeekStartDate = DateTime.Now.Date;
                    WeekEndDate = DateTime.Now.Date.AddDays(6);
                }
                else
                {
                    int IsDaysIdx = GetDayIndex(vSysStWeek);
                    WeekStartDate = ObjLeave1.GetEndDateOfWeek(IsDaysIdx, DateTime.Now.Date);
                    WeekEndDate = WeekStartDate.AddDays(6);
                }
                double vPayRate = ObjEmp.GetPayRateByEmpId(vEmpId);
                if (vPayRate == 0)
                {
                    if (ObjEmp.ErrorFlag == true)
                    {
                        throw new Exception(ObjEmp.ErrorLog);
                    }
                }
                objCommon = new Common.clsComman(vAccountId);
                DateTime YearStartDate = objCommon.GetStartDateOfYear();
                if (YearStartDate.ToString("yyyy-MM-dd") == "1900-01-01")
                {
                    if (this.ErrorFlag == true)
                    {
                        throw new Exception(this.ErrorLog);
                    }
                }
                ShowTime.cShowTime ObjShow = new ShowTime.cShowTime(vAccountId);
                string vflag = ObjShow.CheckDeleteAccess(vRoleId, vModuleId);
                if (vflag == "0")
                {
                    if (ObjShow.ErrorFlag == true)
                    {
                        throw new Exception(ObjShow.ErrorLog);
                    }
                }

                // Work time is the contracted hours by type when that is not 0, and the branch's
                // contracted hours otherwise. A 0 from either raises only when the object reports
                // an error.
                double vContractHour = 0;
                double vHolidayHours = ObjLeave1.GetContractedHoursByType(vEmpId);
                if(vHolidayHours == 0)
                {
                    if (ObjLeave1.ErrorFlag == true)
                    {
                        throw new Exception(ObjLeave1.ErrorLog);
                    }
                }
                if (vHolidayHours == 0)
                {
                    vContractHour = ObjLeave1.GetBranchContractHour(vEmpBranchId);
                    if (vContractHour == 0)
                    {
                        if (ObjLeave1.ErrorFlag == true)
                        {
                            throw new Exception(ObjLeave1.ErrorLog);
                        }
                    }
                }
                double vWorkTime = 0;
                if (vHolidayHours == 0)
                {
                    vWorkTime = vContractHour;
                }
                else
                {
                    vWorkTime = vHolidayHours;
                }

                DataTable tblEntitleSpent = ObjLeave1.GetEmpTotalEarnHoursByEmp(vEmpId);
                if (tblEntitleSpent == null)
                {
                    throw new Exception(ObjLeave1.ErrorLog);
                }
                // The totals come from the last row; with no rows, actual, spent and accrued hours
                // stay 0.
                foreach (DataRow dr in tblEntitleSpent.Rows)
                {
                    vActualHour = Convert.ToDouble(dr["TotalEarnHour"].ToString());
                    vSpentHour = Convert.ToDouble(dr["SpentEarnHour"].ToString());
                    vAccHour = Convert.ToDouble(dr["TotalConEarnHours"].ToString());
                }
                // Entitlement is derived from work time in four steps. Daily value = work time ×
                // percentage / 100, rounded to 3 decimals. Weekly daily = daily / 7, rounded to 3
                // decimals. Annual = weekly daily × 329, rounded to 2 decimals. Available = annual
                // − spent. With 35 hours and 10 percent this gives 3.5, 0.5 and 164.5, leaving
                // 144.5 available after 20 spent hours. ActualAvailableHours is actual minus
                // spent, for example 100 − 20 = 80. Math.Round rounds midpoints to even by
                // default.
                int vBaseHour = 329;
                double vDailyValue = Math.Round(((vWorkTime * vEarnLeavePerce) / 100), 3);
                double vWeekDaily = Math.Round(vDailyValue/7,3);
                double vAnnualEntitle = Math.Round((vWeekDaily * vBaseHour),2);
                double vAvailHours =Math.Round((vAnnualEntitle - vSpentHour),2);
                double vActualAvailHours = Math.Round((vActualHour - vSpentHour),2);

                // Rule flags come from Leave.GetLeaveRule; the last row wins, and both default to
                // 0.
                Leaves.Leave ObjLeave = new Leaves.Leave(vAccountId);
                DataTable vRuleDetails = ObjLeave.GetLeaveRule();
                if (vRuleDetails == null)
                {
                    throw new Exception(ObjLeave.ErrorLog);
                }
                int accruedholiday = 0;
                int actualholiday = 0;
                foreach (DataRow dr in vRuleDetails.Rows)
                {
                    accruedholiday = Convert.ToInt32(dr["AccruedHoliday"]);
                    actualholiday = Convert.ToInt32(dr["ActualHoliday"]);
                }
                DataTable tblEmpDetails = ObjEmp.GetEmployeeDetails(vEmpId);
                if(tblEmpDetails == null)
                {
                    throw new Exception(ObjEmp.ErrorLog);
                }
                int vEmployeeId = 0;
                string vEmpCode = string.Empty;
                string vEmpName = string.Empty;
                string vRemarks = string.Empty;
                foreach (DataRow dr in tblEmpDetails.Rows)
                {
                    vEmployeeId = Convert.ToInt32(dr["EmpId"]);
                    vEmpCode = Convert.ToString(dr["EmpCode"]);
                    vEmpName = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                }
                Dictionary<string, object> employee = new Dictionary<string, object>();
                Dictionary<string, object> info = new Dictionary<string, object>();
                Dictionary<string, object> data = new Dictionary<string, object>();
                List<Dictionary<string, object>> DataDetails = new List<Dictionary<string, object>>();
                info.Add("AccountId", Convert.ToString(vAccountId));
                info.Add("EmpId", Convert.ToString(vEmployeeId));
                info.Add("EmpName", vEmpName);
                info.Add("EmpCode", vEmpCode);
                info.Add("PayRate", Convert.ToString(vPayRate));
                info.Add("WorkHour", Convert.ToString(vWorkingHour));
                info.Add("chkAccess", vflag);
                employee.Add("Employee", info);
                data.Add("AccruedHolStatus", Convert.ToString(accruedholiday));
                data.Add("ActualHolStatus", Convert.ToString(actualholiday));
                data.Add("AnnualEntitle", Convert.ToString(vAnnualEntitle));
                data.Add("ActualHours", Convert.ToString(vActualHour));
                data.Add("ActualAvailableHours", Convert.ToString(vActualAvailHours));
                data.Add("AccruedHours", Convert.ToString(vAccHour));
                data.Add("SpentHours", Convert.ToString(vSpentHour));
                data.Add("AvailableHours", Convert.ToString(vAvailHours));
                
                employee.Add("HolidayHours", data);

                Dictionary<string, object> BookedHolidayJson = null;
                Dictionary<string, object> SpentHolidayJson = null;
                DataTable vEntitleSpent = ObjLeave.GetLeaveSpentDetails(vEmpId, 1);
                if (vEntitleSpent == null)
                {
                    throw new Exception(this.vErrorLog);
                }
                List<Dictionary<string, object>> BookedDatalist = new List<Dictionary<string, object>>();
                foreach (DataRow dr in vEntitleSpent.Rows)
                {
                    string vLeaveReqId = Convert.ToString(dr["LeaveReqId"]);
                    DateTime vFromDate = Convert.ToDateTime(dr["FromDate"]);
                    DateTime vToDate = Convert.ToDateTime(dr["ToDate"]);
                    double vDays = Convert.ToDouble(dr["Days"]);
                    // The stored Days column is treated as hours here: it goes out as Hours, and
                    // Days is that figure divided by the region's working hours. With 15 stored
                    // and 7.5 working hours, Days is "2" and Hours is "15". Working hours of 0
                    // give an infinite or NaN Days value rather than an exception.
                    double vHour = Math.Round((vDays / vWorkingHour), 2);
                    string vAllocatedby = Convert.ToString(dr["AllocatedBy"]);
                    string vRequestOn = Convert.ToString(dr["RequestOn"]);
                    vRemarks = ObjLeave.GetAllRemarks(Convert.ToInt32(vLeaveReqId));
                    DataTable tblApproveRemarks = ObjLeave.GetApprovalRemarks(Convert.ToInt32(vLeaveReqId));
                    if(tblApproveRemarks == null)
                    {
                        throw new Exception(ObjLeave.ErrorLog);
                    }
                    DataTable tblRequestRemarks = ObjLeave.GetRequestRemarks(Convert.ToInt32(vLeaveReqId));
                    if (tblRequestRemarks == null)
                    {
                        throw new Exception(ObjLeave.ErrorLog);
                    }

                    // Booked entries start strictly after today, so a request starting today
                    // counts as spent here, unlike in GetLeaveSpentJson. Dates use dd/MM/yyyy here
                    // instead of the dashed form used elsewhere.
                    if (vFromDate.Date > DateTime.Now.Date)
                    {
                        BookedHolidayJson = new Dictionary<string, object>();
                        BookedHolidayJson.Add("FromDate", vFromDate.ToString("dd/MM/yyyy"));
                        BookedHolidayJson.Add("ToDate", vToDate.ToString("dd/MM/yyyy"));
                        BookedHolidayJson.Add("Days", Convert.ToString(vHour));
                        BookedHolidayJson.Add("Hours", Convert.ToString(vDays));
                        BookedHolidayJson.Add("LRID", vLeaveReqId);
                        BookedHolidayJson.Add("Notes", vRemarks);
                        BookedDatalist.Add(BookedHolidayJson);
                    }
                    else
                    {
                        SpentHolidayJson = new Dictionary<string, object>();
                        SpentHolidayJson.Add("FromDate", vFromDate.ToString("dd/MM/yyyy"));
                        SpentHolidayJson.Add("ToDate", vToDate.ToString("dd/MM/yyyy"));
                        SpentHolidayJson.Add("Days", Convert.ToString(vHour));
                        SpentHolidayJson.Add("Hours", Convert.ToString(vDays));
                        SpentHolidayJson.Add("LRID", vLeaveReqId);
                        SpentHolidayJson.Add("Notes", vRemarks);
                        DataDetails.Add(SpentHolidayJson);
                    }
                }
                employee.Add("SpentHoliday", DataDetails);
                employee.Add("BookedHoliday", BookedDatalist);
                return giveJson(employee);
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEnTitleHolidayHours :" + ex.Message;
                return "";
            }

        }
        /// <summary>
        /// Maps English day names to the same numbers as DayOfWeek, from Sunday 0 to Saturday 6.
        /// Matching is exact and case-sensitive, and any unknown name also returns 0, the same as
        /// Sunday.
        /// </summary>
        private int GetDayIndex(string vDayName)
        {
            switch (vDayName)
            {
                case "Monday":
                    return 1;
                case "Tuesday":
                    return 2;
                case "Wednesday":
                    return 3;
                case "Thursday":
                    return 4;
                case "Friday":
                    return 5;
                case "Saturday":
                    return 6;
                case "Sunday":
                    return 0;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Checks a password for an employee code in an account that is passed as text. The
        /// password is hashed with clsComman.CreateHash, and the hash is looked up with
        /// CheckUserPass. Any matching row gives {"Result": "True"}, and none gives "False". A
        /// non-numeric vAC throws inside the try, so the call logs it and returns the bare message,
        /// as it does for any other failure.
        /// </summary>
        public string CheckUserPass(string vAC, int vEmpC, string vPw)
        {
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                Login ObjLogin = new Login(Convert.ToInt32(vAC));
                Common.clsComman objcommon = new Common.clsComman(Convert.ToInt32(vAC));
                string vHashKey = objcommon.CreateHash(vPw);
                DataTable GetUser = ObjLogin.CheckUserPass(vEmpC, vHashKey);
                if (GetUser == null)
                {
                    throw new Exception(ObjLogin.ErrorLog);
                }
                if (GetUser.Rows.Count > 0)
                {
                    data.Add("Result", "True");
                }
                else
                {
                    data.Add("Result", "False");
                }
                var json = giveJson(data);

                return json;
            }
            catch (Exception ex)
            {
                ObjError.GetErrorMessage("CheckUserPass:- " + ex.Message, vAC.ToString());
                return ex.Message;
            }


        }
        /// <summary>
        /// Parses the effective date with clsComman.StoreDate and stores the current and new hours
        /// for the employee. Returns {"Result": "True", "ErrorMessage": ""}, or "False" with the
        /// exception message after logging it.
        /// </summary>
        public string SaveHolidayHourEntitlement(int vAccountId, int vEmpId, double CurrentHours, double NewHours, string vEffectiveFrom, int vCreatedBy)
        {
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                objCommon = new clsComman(vAccountId);
                Leaves.HolidayHours ObjOLeave = new Leaves.HolidayHours(vAccountId);
                DateTime EffFrom = objCommon.StoreDate(vEffectiveFrom);
                bool vResult = ObjOLeave.StoreHolidaysEntitle(vEmpId, CurrentHours, NewHours, EffFrom.Date, vCreatedBy);
                if (vResult == false)
                {
                    throw new Exception(ObjOLeave.ErrorLog);
                }
                data.Add("Result", "True");
                data.Add("ErrorMessage", "");
                return giveJson(data);
            }
            catch (Exception ex)
            {
                var data = new Dictionary<string, object>();
                data.Add("Result", "False");
                data.Add("ErrorMessage", ex.Message);
                ObjError.GetErrorMessage("SaveHolidayHourEntitlement:- " + ex.Message, vAccountId.ToString());
                return giveJson(data);
            }
        }

        /// <summary>
        /// Builds a Sunday-first month grid of an employee's leave as {"Holiday": {"Headers":
        /// {...}, "Month": {...}}}. vFlag picks the month: 1 the next month, -1 the previous one, 2
        /// the same month next year, -2 the same month last year, and any other value the given
        /// month. Leave rows are fetched for that month and the one after it. An invalid vYear or
        /// vMonth makes the DateTime constructor throw, and the call returns "" with the error
        /// fields set.
        /// </summary>
        public string GetCalenderJson(int vAccountId, int vEmpId, int vMonth, int vYear, int vFlag)
        {
            try
            {
                Dictionary<string, object> Day = null;
                List<Dictionary<string, object>> DayList = new List<Dictionary<string, object>>();
                Dictionary<string, object> Week = null;
                List<Dictionary<string, object>> WeeklList = new List<Dictionary<string, object>>();
                Dictionary<string, object> Month = null;
                List<Dictionary<string, string>> DaysList = null;

                Dictionary<string, object> Days = new Dictionary<string, object>();
                List<Dictionary<string, object>> Weeks = new List<Dictionary<string, object>>();
                Dictionary<string, object> MonthName = new Dictionary<string, object>();
                Dictionary<string, object> TheMonth = new Dictionary<string, object>();
                Dictionary<string, object> HeadInfo = new Dictionary<string, object>();

                DateTime DateRange = new DateTime(vYear, vMonth, 1);
                DateTime vFromDate = new DateTime(1900, 01, 01);
                DateTime vToDate = new DateTime(1900, 01, 01);

                DateTime ProcDate = new DateTime(1900, 01, 01);
                DateTime EndProc = new DateTime(1900, 01, 01);

                // Each branch sets four dates from the chosen month: vFromDate is its first day,
                // EndProc its last day, ProcDate the first day of the next month, and vToDate the
                // last day of that next month. For a chosen month of 31 days followed by one of
                // 30, the query range covers 61 days.
                if (vFlag == 1) //Down
                {
                    DateTime nFirstday = DateRange.AddMonths(1);
                    vFromDate = nFirstday.AddDays(-(nFirstday.Day - 1));

                    nFirstday = nFirstday.AddMonths(1);
                    EndProc = nFirstday.AddDays(-nFirstday.Day);

                    DateTime nFirstday1 = EndProc.AddDays(1);

                    ProcDate= nFirstday1.AddDays(-(nFirstday1.Day - 1));

                    nFirstday1 = nFirstday1.AddMonths(1);
                    vToDate = nFirstday1.AddDays(-nFirstday1.Day);


                }
                else if (vFlag == -1) //Up
                {
                    DateTime nFirstday = DateRange.AddMonths(-1);
                    vFromDate = nFirstday.AddDays(-(nFirstday.Day - 1));

                    nFirstday = nFirstday.AddMonths(1);
                    EndProc = nFirstday.AddDays(-nFirstday.Day);

                    DateTime nFirstday1 = EndProc.AddDays(1);
                    ProcDate= nFirstday1.AddDays(-(nFirstday1.Day - 1));

                    nFirstday1 = nFirstday1.AddMonths(1);
                    vToDate = nFirstday1.AddDays(-nFirstday1.Day);
                }
                else if (vFlag == 2)   //Next Year
                {

                    DateTime nFirstday = DateRange.AddYears(1);
                    vFromDate = nFirstday.AddDays(-(nFirstday.Day - 1));

                    nFirstday = nFirstday.AddMonths(1);
                    EndProc = nFirstday.AddDays(-nFirstday.Day);

                    DateTime nFirstday1 = EndProc.AddDays(1);

                    ProcDate= nFirstday1.AddDays(-(nFirstday1.Day - 1));

                    nFirstday1 = nFirstday1.AddMonths(1);
                    vToDate = nFirstday1.AddDays(-nFirstday1.Day);

                }
                else if (vFlag == -2) //Last year
                {

                    DateTime nFirstday = DateRange.AddYears(-1);
                    vFromDate = nFirstday.AddDays(-(nFirstday.Day - 1));

                    nFirstday = nFirstday.AddMonths(1);
                    EndProc = nFirstday.AddDays(-nFirstday.Day);

                    DateTime nFirstday1 = EndProc.AddDays(1); 
                    ProcDate= nFirstday1.AddDays(-(nFirstday1.Day - 1));

                    nFirstday1 = nFirstday1.AddMonths(1);
                    vToDate = nFirstday1.AddDays(-nFirstday1.Day);
                }
                else
                {
                    // Subtracting Day − 1 days gives the first of the month. Adding a month and
                    // then subtracting the new Day gives the last day of the original month,
                    // whatever its length.
                    vFromDate = DateRange.AddDays(-(DateRange.Day - 1));

                    DateTime nFirstday = DateRange.AddMonths(1);
                    EndProc = nFirstday.AddDays(-nFirstday.Day);

                    DateTime nFirstday1 = EndProc.AddDays(1);  
                    ProcDate= nFirstday1.AddDays(-(nFirstday1.Day - 1));

                    nFirstday1 = nFirstday1.AddMonths(1);
                    vToDate = nFirstday1.AddDays(-nFirstday1.Day);

                }

                
                ClearErrors();
                DataTable tblCalender = objdatahelper.GetLeaveRequest(vEmpId, vFromDate, vToDate);
                if (tblCalender == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                bool EndInNextMonth = false;

                DataRow[] result;
                // TSTweek is the first date of the next week to draw. Each pass sets it to the day
                // after that week's end, and the loop stops once it passes vToDate.
                DateTime TSTweek = vFromDate.Date;
                DateTime EndWeek;

                Dictionary<string, string> data2;

                // The headers carry the chosen month's name and year, formatted with the current
                // culture.
                data2 = new Dictionary<string, string>();
                data2.Add("MonthName", vFromDate.ToString("MMMM"));
                data2.Add("Year1", vFromDate.ToString("yyyy"));

                HeadInfo.Add("Headers", data2);

                // The day header runs from Sunday to Saturday, matching the week start used below.
                Day = new Dictionary<string, object>();
                Day.Add("Day1", "Sun");
                Day.Add("Day2", "Mon");
                Day.Add("Day3", "Tue");
                Day.Add("Day4", "Wed");
                Day.Add("Day5", "Thu");
                Day.Add("Day6", "Fri");
                Day.Add("Day7", "Sat");
                DayList.Add(Day);

                MonthName.Add("MonthName", vFromDate.ToString("MMMM yyyy"));
                MonthName.Add("Order", "1");
                MonthName.Add("Days", DayList);

                for (DateTime itrDate = TSTweek; itrDate.Date <= vToDate; itrDate = TSTweek.Date)
                {
                    DateTime dInitial = new DateTime(1900, 1, 1, 0, 0, 0);
                    DateTime dEnd = new DateTime(1900, 1, 1, 0, 0, 0);

                    // Weeks start on Sunday. When a date is not Sunday, GetEndDateOfWeek moves
                    // back to the Sunday before it, and the week ends six days later.
                    string vSysStWeek = "Sunday";
                    string vStDy = itrDate.ToString("dddd");

                    if (itrDate.Date > vToDate.Date && !EndInNextMonth)
                    {
                        itrDate = itrDate.AddDays(-1);
                        string vStDy1 = itrDate.ToString("dddd");

                        if (itrDate.Date == vToDate.Date)
                        {
                            dInitial = itrDate.AddDays(1);
                            dEnd = itrDate.Date.AddDays(7);
                        }
                        else
                        {
                            if (vStDy1 == vSysStWeek)
                            {
                                dInitial = itrDate.Date;
                                dEnd = itrDate.Date.AddDays(6);
                            }
                            else
                            {
                                int IsDaysIdx = GetDayIndex(vSysStWeek);
                                dInitial = GetEndDateOfWeek(IsDaysIdx, itrDate.Date);
                                dEnd = dInitial.AddDays(6);
                            }
                        }

                        EndInNextMonth = true;
                    }
                    else
                    {
                        if (vStDy == vSysStWeek)
                        {
                            dInitial = itrDate.Date;
                            dEnd = itrDate.Date.AddDays(6);
                        }
                        else
                        {
                            int IsDaysIdx = GetDayIndex(vSysStWeek);
                            dInitial = GetEndDateOfWeek(IsDaysIdx, itrDate.Date);
                            dEnd = dInitial.AddDays(6);
                        }
                    }

                    Week = new Dictionary<string, object>();
                    Month = new Dictionary<string, object>();
                    int vCountR = 0;
                    DaysList = new List<Dictionary<string, string>>();
                    // Each day of the week adds exactly one entry to DaysList. Days outside the
                    // fetched range are blank cells. While EndInNextMonth is false, days from
                    // ProcDate onward are also blank, so only days of the chosen month show a
                    // date.
                    for (DateTime ititrDate = dInitial; ititrDate.Date <= dEnd; ititrDate = ititrDate.AddDays(1))
                    {
                        if ((ititrDate.Date < vFromDate.Date) || (ititrDate.Date > vToDate.Date))
                        {
                            data2 = new Dictionary<string, string>();
                            data2.Add("Date", "");
                            data2.Add("DateVal", "");
                            data2.Add("LeaveId", "");
                            data2.Add("LeaveName", "");
                            data2.Add("LeaveCode", "");
                            data2.Add("ColorCode", "");

                        }
                        else
                        {
                            // For well-formed rows, the filter selects rows whose FromDate is on
                            // or before the day and whose ToDate is on or after it. A request from
                            // day 3 to day 5 matches days 3, 4 and 5.
                            string vStqry = "((ToDate <= '" + ititrDate.ToString("yyyy-MM-dd") + "' AND ToDate >= '" + ititrDate.ToString("yyyy-MM-dd") + "')" +
                                    " OR (ToDate >= '" + ititrDate.ToString("yyyy-MM-dd") + "' AND FromDate <= '" + ititrDate.ToString("yyyy-MM-dd") + "')" +
                                    " OR (FromDate <= '" + ititrDate.ToString("yyyy-MM-dd") + "' AND ToDate >='" + ititrDate.ToString("yyyy-MM-dd") + "')" +
                                    " OR (FromDate >= '" + ititrDate.ToString("yyyy-MM-dd") + "' AND FromDate <='" + ititrDate.ToString("yyyy-MM-dd") + "')" +
                                    ")";

                            result = tblCalender.Select(vStqry);

                            if ((ititrDate.Date >= ProcDate.Date) && !EndInNextMonth)
                            {
                                data2 = new Dictionary<string, string>();
                                data2.Add("Date", "");
                                data2.Add("DateVal", "");
                                data2.Add("LeaveId", "");
                                data2.Add("LeaveName", "");
                                data2.Add("LeaveCode", "");
                                data2.Add("ColorCode", "");
                            }
                            else if ((ititrDate.Date < ProcDate.Date) && EndInNextMonth)
                            {
                                data2 = new Dictionary<string, string>();
                                data2.Add("Date", "");
                                data2.Add("DateVal", "");
                                data2.Add("LeaveId", "");
                                data2.Add("LeaveName", "");
                                data2.Add("LeaveCode", "");
                                data2.Add("ColorCode", "");
                            }
                            else if (result.Length > 0)
                            {
                                // When several requests cover the same day, data2 is replaced on
                                // each pass, so only the last matching row is added for that day.
                                foreach (var row in result)
                                {
                                    data2 = new Dictionary<string, string>();
                                    DateTime dHourstypeFrom = Convert.ToDateTime(row["FromDate"]);
                                    DateTime dHourstypeTo = Convert.ToDateTime(row["ToDate"]);

                                    data2.Add("Date", ititrDate.ToString("dd-MM-yyyy"));
                                    data2.Add("DateVal", ititrDate.ToString("dd"));
                                    data2.Add("LeaveId", row["LeaveId"].ToString());
                                    data2.Add("LeaveName", row["LeaveName"].ToString());
                                    data2.Add("LeaveCode", row["LeaveCode"].ToString());
                                    data2.Add("ColorCode", row["ColorCode"].ToString());
                                }

                            }
                            else
                            {
                                data2 = new Dictionary<string, string>();
                                data2.Add("Date", ititrDate.ToString("dd-MM-yyyy"));
                                data2.Add("DateVal", ititrDate.ToString("dd"));
                                data2.Add("LeaveId", "");
                                data2.Add("LeaveName", "");
                                data2.Add("LeaveCode", "");
                                data2.Add("ColorCode", "");
                            }

                        }
                        DaysList.Add(data2);

                    }
                    TSTweek = dEnd.AddDays(1);

                    Week.Add("Day", DaysList);
                    WeeklList.Add(Week);

                    // Month is rebuilt each week, but it points to the shared WeeklList, which
                    // keeps growing. The last Month built, the one stored in HeadInfo, therefore
                    // holds every week.
                    Month.Add("MonthName", vFromDate.ToString("MMMM yyyy"));
                    Month.Add("Order", "1");
                    Month.Add("Days", DayList);
                    Month.Add("Week", WeeklList);
                }

                HeadInfo.Add("Month", Month);
                TheMonth.Add("Holiday", HeadInfo);

                string vOuputJson = giveJson(TheMonth);

                return vOuputJson;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetCalenderJson :-" + ex.Message;
                return "";
            }

        }

        /// <summary>
        /// Returns the latest date on or before ProcDate whose weekday index equals vDayIndex. The
        /// DayOfWeek text is the English enum name, so GetDayIndex maps it regardless of culture.
        /// Wednesday (3) with index 0 steps back 3 days to Sunday. Monday (1) with index 5 becomes
        /// 8 and steps back 3 days to the previous Friday.
        /// </summary>
        private DateTime GetEndDateOfWeek(int vDayIndex, DateTime ProcDate)
        {
            int vIs = GetDayIndex(Convert.ToString(ProcDate.DayOfWeek));
            if (vIs < vDayIndex)
            {
                vIs = vIs + 7;
            }
            int cDevision = vIs - vDayIndex;
            DateTime dEnd = ProcDate.AddDays(-cDevision);
            return dEnd;
        }

        /// <summary>
        /// Returns {"Employee": {...}, "HolidayHistory": [...], "LastHistoryId": ...} for one page
        /// of an employee's leave actions. LastHistoryId is the Id of the last row on the page, or
        /// pLastLeaveId echoed back when the page is empty, so the next request can continue from
        /// it. Errors return "" with the error fields set.
        /// </summary>
        public string GetEmpLeaveHistoryJson(int vAccountId, int pEmpId, int pLimit, string pMode, string pSearchString, string pOrderCol, int pLastLeaveId)
        {
            try
            {
                ClearErrors();
                Dictionary<string, object> Employee1 = new Dictionary<string, object>();
                Dictionary<string, object> Data = null;
                List<Dictionary<string, object>> Leave = new List<Dictionary<string, object>>();

                ObjEmp = new Employee(vAccountId);
                DataTable tblData = ObjEmp.GetEmpDetailsNew(pEmpId);
                if (tblData == null)
                {
                    throw new Exception(ObjEmp.ErrorLog);
                }
                // Every column of the employee row is copied by name. EmpImg is always sent empty,
                // and columns whose text is empty or "01-01-1900" are left out. For EmpStatus 0,
                // EmpCode is replaced by GetOldEmpCode, or "0" when none is found. With several
                // rows only the last row's dictionary is kept, and with none Employee is null.
                foreach (DataRow dr in tblData.Rows)
                {
                    Data = new Dictionary<string, object>();
                    int Empstatus = Convert.ToInt32(dr["EmpStatus"]);
                    foreach (DataColumn dc in tblData.Columns)
                    {
                        if (dc.ColumnName == "EmpImg")
                        {
                            Data.Add(dc.ToString(), "");
                        }
                        else
                        {
                            if (!(dr[dc].ToString() == "" || dr[dc].ToString() == "01-01-1900"))
                            {
                                if (dc.ColumnName == "EmpCode")
                                {
                                    if (Empstatus == 0)
                                    {
                                        string EmpCode = ObjEmp.GetOldEmpCode(pEmpId);
                                        if (EmpCode == string.Empty || EmpCode == null)
                                        {
                                            if (ObjEmp.ErrorFlag) throw new Exception(this.ObjEmp.ErrorLog);
                                            EmpCode = "0";
                                        }
                                        Data.Add(dc.ToString(), EmpCode);
                                    }
                                    else
                                    {
                                        Data.Add(dc.ToString(), dr[dc].ToString());
                                    }

                                }
                                else
                                {
                                    Data.Add(dc.ToString(), dr[dc].ToString());
                                }
                            }
                        }
                    }
                }
                string LastHistoryId = string.Empty;
                Dictionary<string, object> data = null;
                List<Dictionary<string, object>> HlLeave = new List<Dictionary<string, object>>();
                DataTable tblEmpHlHistory = GetEmpLeaveHistory(pEmpId, pLimit, pMode, pSearchString, pOrderCol, pLastLeaveId);
                // A null table without an error gives an empty history and an empty LastHistoryId.
                if (tblEmpHlHistory == null)
                {
                    if (this.vErrorFlag == true)
                    {
                        throw new Exception(this.vErrorLog);
                    }
                }
                else
                {
                    int vCount = tblEmpHlHistory.Rows.Count;
                    if (vCount == 0)
                    {
                        LastHistoryId = pLastLeaveId.ToString();
                    }
                    if (tblEmpHlHistory.Rows.Count > 0)
                    {
                        foreach (DataRow dr in tblEmpHlHistory.Rows)
                        {
                            data = new Dictionary<string, object>();
                            data.Add("HistoryId", dr["Id"].ToString());
                            data.Add("LeaveName", dr["LeaveName"].ToString());
                            data.Add("LeaveCode", dr["LeaveCode"].ToString());
                            data.Add("LeaveId", dr["LeaveId"].ToString());
                            data.Add("FromDate", dr["FromDate"].ToString());
                            data.Add("ToDate", dr["ToDate"].ToString());
                            data.Add("Days", dr["Days"].ToString());
                            data.Add("ActionBy", dr["ActionBy"].ToString());
                            data.Add("ActionDate", dr["ActionDate"].ToString());
                            data.Add("ActionStatus", dr["ActionStatus"].ToString());
                            data.Add("ActionByName", dr["ActionByName"].ToString());
                            data.Add("ActionEmpCode", dr["ActionEmpCode"].ToString());

                            // Action 1 is labelled Approved and 4 is labelled Deleted. Other codes
                            // leave the Action key out, while ActionStatus still carries the raw
                            // code.
                            int vStatus = Convert.ToInt32(dr["ActionStatus"]);
                            if (vStatus == 1)
                            {
                                data.Add("Action", "Approved");
                            }
                            else if (vStatus == 4)
                            {
                                data.Add("Action", "Deleted");
                            }

                            LastHistoryId = dr["Id"].ToString();
                            HlLeave.Add(data);
                        }
                    }
                }

                Dictionary<string, object> EmployeeInfo = new Dictionary<string, object>();
                EmployeeInfo.Add("Employee", Data);
                EmployeeInfo.Add("HolidayHistory", HlLeave);
                EmployeeInfo.Add("LastHistoryId", LastHistoryId);


                var json = giveJson(EmployeeInfo);
                return json;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpLeaveHistoryjSON :" + ex.Message;
                return "";
            }
        }
        /// <summary>
        /// Returns the history page. It returns null when the helper returns null without an error,
        /// and null with the error fields set and the message prefixed "GetEmpLeaveHistory :" on
        /// failure.
        /// </summary>
        private DataTable GetEmpLeaveHistory(int pEmpId, int pLimit, string pMode, string pSearchString, string pOrderCol, int pLastLeaveId)
        {
            try
            {
                ClearErrors();
                DataTable tblHLResult = objdatahelper.GetEmpLeaveHistory(pEmpId, pLimit, pMode, pSearchString, pOrderCol, pLastLeaveId);
                if (tblHLResult == null)
                {
                    if (objdatahelper.ErrorFlag == true)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    return null;
                }
                return tblHLResult;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpLeaveHistory :" + ex.Message;
                return null;
            }

        }
        /// <summary>
        /// Answers "1" when the allocation's AvailableDays covers the request or no allocation row
        /// exists for the leave type, and "0" when it does not. On failure it answers "-1" with the
        /// error fields set. With 3 available days, a request of 2.5 gives "1" and one of 3.5 gives
        /// "0". Only the first row is read.
        /// </summary>
        public string GetAvailLeaveDetails(int vEmpId, int vLeaveId, double vReqLeave)
        {
            try
            {
                ClearErrors();
                string vResult = "0";
                DataTable tblRecord = objdatahelper.GetEmpLeaveByLId(vEmpId, vLeaveId);
                if (tblRecord == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                if (tblRecord.Rows.Count > 0)
                {
                    double vAvailable = Convert.ToDouble(tblRecord.Rows[0]["AvailableDays"]);
                    if (vAvailable >= vReqLeave)
                    {
                        vResult = "1";
                    }
                    else
                    {
                        vResult = "0";
                    }
                }
                else
                {
                    vResult = "1";
                }

                return vResult;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetAvailLeaveDetails :" + ex.Message;
                return "-1";
            }
        }
        /// <summary>
        /// Returns one request as a flat JSON object, like GetLeaveRequestForEmployee, with four
        /// differences. FromDate and ToDate are added as DateTime values and left to the
        /// serializer's own format. Day is the raw text of Days. There is no LeaveDayHourStatus,
        /// and region settings come from objdatahelper. As there, a second row makes Dictionary.Add
        /// throw. Errors return string.Empty with the error fields set.
        /// </summary>
        public string RequestDetailById(int vAccountId, int LReqId, int vUserId)
        {
            try
            {
                ClearErrors();

                DataTable tblLeaveRequest = objdatahelper.RequestDetailById(LReqId);
                if (tblLeaveRequest == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                ObjEmp = new Employees.Employee(vAccountId);
                Leaves.Leave ObjLeave1 = new Leaves.Leave(vAccountId);

                Dictionary<string, object> employee = new Dictionary<string, object>();

                foreach (DataRow dr in tblLeaveRequest.Rows)
                {
                    int vLReqId = Convert.ToInt32(dr["LReqId"]);
                    int vEmpId = Convert.ToInt32(dr["EmpId"]);
                    string vEmpCode = Convert.ToString(dr["EmpCode"]);
                    string vEmpName = Convert.ToString(dr["EmpName"]);
                    int vLeaveId = Convert.ToInt32(dr["LeaveId"]);
                    string vLeaveCode = Convert.ToString(dr["LeaveCode"]);
                    string vLeaveName = Convert.ToString(dr["LeaveName"]);
                    string vFromDate = Convert.ToString(dr["FromDate"]);
                    string vToDate = Convert.ToString(dr["ToDate"]);
                    string vDays = Convert.ToString(dr["Days"]);
                    string vRequestOn = Convert.ToString(dr["RequestOn"]);
                    int vStatus = Convert.ToInt32(dr["Status"]);
                    int vCreatedBy = Convert.ToInt32(dr["CreatedBy"]);
                    string vCRName = Convert.ToString(dr["CrName"]);
                    string vNotes = " - " + vEmpName + " " + vRequestOn;
                    double vPayRate = ObjEmp.GetPayRateByEmpId(vEmpId);
                    if (vPayRate == 0)
                    {
                        if (ObjEmp.ErrorFlag == true)
                        {
                            throw new Exception(ObjEmp.ErrorLog);
                        }
                    }
                    int vBranchId = ObjEmp.GetBranchIdByEmpId(vEmpId);
                    if (vBranchId == 0)
                    {
                        if (ObjEmp.ErrorFlag == true)
                        {
                            throw new Exception(ObjEmp.ErrorLog);
                        }
                    }

                    DataTable vRegELPPer = objdatahelper.GetRegionELPByBranch(vBranchId);
                    if (vRegELPPer == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    double vEarnLeavePerce = 0;
                    double vWorkingHour = 0;
                    foreach (DataRow dRow1 in vRegELPPer.Rows)
                    {
                        vEarnLeavePerce = Convert.ToDouble(dRow1["EarnLeavePersentage"]);
                        vWorkingHour = Convert.ToDouble(dRow1["WorkingHours"]);
                    }

                    string vRemarks = string.Empty;
                    vRemarks = ObjLeave1.GetAllRemarks(vLReqId);
                    employee.Add("LReqId", Convert.ToString(vLReqId));
                    employee.Add("EmpId", Convert.ToString(vEmpId));
                    employee.Add("EmpName", vEmpName);
                    employee.Add("EmpCode", vEmpCode);
                    employee.Add("LeaveId", Convert.ToString(vLeaveId));
                    employee.Add("LeaveName", vLeaveName);
                    employee.Add("LeaveCode", vLeaveCode);
                    employee.Add("FromDate", Convert.ToDateTime(vFromDate));
                    employee.Add("ToDate", Convert.ToDateTime(vToDate));
                    employee.Add("Day", vDays);
                    employee.Add("Status", vStatus);
                    employee.Add("Notes", vNotes);
                    employee.Add("Remark", vRemarks);
                    employee.Add("PayRate", vPayRate);
                    employee.Add("WorkHours", vWorkingHour);
                    employee.Add("CreatedBy", vCreatedBy);
                    employee.Add("CRName", vCRName);
                }
                return giveJson(employee);
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "RequestDetailById :" + ex.Message;
                return string.Empty;
            }
        }

    }
}
