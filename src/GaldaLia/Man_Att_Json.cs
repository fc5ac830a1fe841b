/*
 * Serves a weekly manual-attendance screen: it reads employees and their payroll hours for one
 * branch week, turns them into JSON text with Jayrock, and saves weekly hour edits sent back as
 * JSON. The Get...ManAtt methods check the user's branch access, work out the week's start date,
 * set the shared cFromDate/cToDate and create the DailyEmpHours helper. They then hand off to a
 * view method, which loads employee rows, builds EmployeePayroll structures and calls one of the
 * Create...Json builders. SaveManualAtt picks a save path by flag: ProcessForSave and ProcessHours
 * split an MAData payload into Delete and Add arrays written through CreateJsonDataHelper, while
 * SaveSameAsPrev copies the previous week's daily hours forward. Failures come back through
 * ErrorFlag and ErrorLog rather than as exceptions, and most methods call ClearErrors on entry, so
 * callers must read them right after the call that failed.
 */
using Common;
using Employees;
using ErrorHandler;
using Jayrock.Json;
using Jayrock.Json.Conversion;
using ACLI;
using Organization;
using Payroll;
using Systems;
using SystemParameter;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace GaldaLia
{
    /// <summary>
    /// Per-call state lives in instance fields (week bounds, employee lists, job role id, pay rate,
    /// save mode), so a method's result can depend on which earlier calls ran on the same instance.
    /// </summary>
    public class Man_Att_Json
    {
        #region Global Variables
        //Error Handeling
        private bool vErrorFlag;
        private string vErrorLog;
        private int cAccountId;
        clsComman objCommon;
        /// <summary>
        /// Rebuilt by each GetEmpPeriodWiseDetails overload and reassigned by the view methods;
        /// SaveSameAsPrev overwrites it once per added item.
        /// </summary>
        private List<EmployeeI> listEmployeeNew;
        /// <summary>
        /// Current-week payroll structures from the view methods, one EmployeePayroll per employee.
        /// </summary>
        private List<EmployeePayroll> listEmpPayroll;
        /// <summary>
        /// Previous-week structures (the seven days before the week start), built by
        /// EmployeeViewManAtt and SaveSameAsPrev.
        /// </summary>
        private List<EmployeePayroll> listEmpPayrollPrev;
        int cLocaleId = 0;
        string cDateFormate;
        /// <summary>
        /// Week bounds written by each Get...ManAtt method (week start and start plus six days).
        /// The JSON builders read them for their FromDate/ToDate header and do not use their own
        /// date parameters for it.
        /// </summary>
        public DateTime cFromDate, cToDate;
        public int cTrBranchId;
        /// <summary>
        /// Set by the four-argument GetEmpPeriodWiseDetails for each row, so after its loop it
        /// holds the last row's job role id. CreateEmpForManAttJsonNew and
        /// CreateEmpDayForManAttJsonNew print this one value for every employee.
        /// </summary>
        public int cJRId;
        public string cTrBranchName;
        public string cTrBranchCode;
        private int cStatus;
        private DateTime cDate;
        /// <summary>
        /// Set beside cJRId from the same rows, so it keeps the last row's pay rate and is printed
        /// as PayRate in the single-employee JSON.
        /// </summary>
        public double cPayRate;

        List<PayrollHours> listPayrollHours;
        private List<PayrollHours> listDelHours;
        #region Leaves Variables

        /// <summary>
        /// These leave fields use the same names as the per-day leave data on EmpPayrollDay; the
        /// day JSON builder reads those values from each EmpPayrollDay, not from here.
        /// </summary>
        public int cLeaveReqId;
        public int cLeaveId;
        public string cLeaveName;
        public string cLeaveCode;
        public string cLColorCode;
        public double cLDays;
        public DateTime cLFromDate;
        public DateTime cLToDate;
        public int cLIncludeStatus;
        public double cLeaveHours;
        public double cLeaveMinutes;
        public double cLeaveCost;
        public string cLeaveJSON;
        public string cOnLeaveJSON;
        public int cLJobRoleId;
        public int cLExcludeSchedule;
        public int cLIgnoreBreak;
        public int cLCostExclude;
        public string cLeaveRemarks;
        #endregion

        public double cDailyHours;
        public double cDailyAmt;
        public double cWeeklyHours;
        public double cWeeklyAmt;
        private Dictionary<string, object> vData;
        #endregion

        /// <summary>
        /// Day status codes compared with EmpPayrollDay.Status in CreateEmpDayForManAttJsonNew.
        /// Only Transfer, WO, Leave and cEmpOnLeave get extra fields there; any other code gives a
        /// day row with hours and amount only. Values are explicit and skip 9 and 10, so codes must
        /// match the stored numbers, not the member order.
        /// </summary>
        public enum EmpDayStatus
        {
            Default = 1,
            DOL = 2,
            Transfer = 3,
            Leave = 4,
            WO = 5,
            Shift = 6,
            ShiftOverride = 7,
            cDOJ = 8,
            cEmpOnLeave = 11,
            
        }


        /// <summary>
        /// Outcome codes kept in vFlag. ProcessHours sets DeleteHours, AddHours or NoChanges and
        /// returns the number as text, and ProcessForSave maps the code to its reply string.
        /// Default (0) is what vFlag holds on a new instance.
        /// </summary>
        public enum ProcessMode
        {
            Default = 0,
            AddHours = 1,
            DeleteHours = 2,
            LeaveAdd = 3,
            LeaveDelete = 4,
            NoChanges = 5,
        }


        public bool ErrorFlag { get { return vErrorFlag; } set { vErrorFlag = value; } }
        public string ErrorLog { get { return vErrorLog; } set { vErrorLog = value; } }
        /// <summary>
        /// Most methods call this on entry, so calling any of them wipes the message of an earlier
        /// failure; read ErrorLog before the next call.
        /// </summary>
        public void ClearErrors() { vErrorFlag = false; vErrorLog = string.Empty; }

        SystemParam ObjSysPara = null;
        Employee ObjEmp = null;
        ErrorHandlerClass ObjError = new ErrorHandlerClass();
        UserManagement ocUserManage = null;
        CreateJsonDataHelper objdatahelper = null;
        private DailyEmpHours ocDailyEmpHours = null;
        private Payroll.Payroll ocPayroll = null;
        Acl ocACLclass = null;
        Department ocDepartment = null;
        private EmpBranch ocEmpBranch = null;
        private EmpHoliday ocEmpHol = null;
        DateTime cDefaultDate = new DateTime(1900, 1, 1, 0, 0, 0);
        private Availability ocAvailable = null;
        /// <summary>
        /// Last ProcessMode code set by ProcessHours. It is an instance field that keeps its value
        /// between calls and ProcessForSave never resets it.
        /// </summary>
        private int vFlag = 0;


        /// <summary>
        /// Creates the account-scoped helpers used by reads and saves. DailyEmpHours,
        /// UserManagement and Acl are created later by the Get...ManAtt methods or the save paths.
        /// The JSON builders that read ocDailyEmpHours therefore need one of those to have run
        /// first on this instance; otherwise they hit a null reference, which their catch turns
        /// into an empty string.
        /// </summary>
        public Man_Att_Json(Int32 AccountId)
        {
            cAccountId = AccountId;
            objdatahelper = new CreateJsonDataHelper(AccountId);
            ocEmpBranch = new EmpBranch(AccountId);
            ocEmpHol = new EmpHoliday(AccountId);
            ocAvailable = new Availability(AccountId);
            ocPayroll = new Payroll.Payroll(AccountId);
        }

        #region Public Properties

        public DateTime Date
        {
            get { return cDate; }
            set { cDate = value; }
        }

        public Int32 Status
        {
            get { return cStatus; }
            set { cStatus = value; }
        }

        public int LocaleId { get { return cLocaleId; } set { cLocaleId = value; } }

        public List<PayrollHours> clistPayrollHours
        {
            set { listPayrollHours = value; }
            get { return listPayrollHours; }
        }

        #endregion

        #region Employee View Functions
        /// <summary>
        /// Entry point for the branch week list. It checks access, fixes the week, loads common
        /// week data and returns the JSON built by EmployeeView, or an empty string with ErrorFlag
        /// and ErrorLog set. Limit, Mode, PageNo and Search pass through to the paged employee
        /// query.
        /// </summary>
        public string GetEmpsForManAtt(DateTime FromDate, string Mode, Int32 BranchId, Int32 ModuleId, Int32 FuncId, Int32 Limit, Int32 PageNo, String Search, string UserId)
        {
            try
            {
                ClearErrors();
                DateTime pPeriodStart = new DateTime(1900, 1, 1);
                DateTime pPeriodEnd = new DateTime(1900, 1, 1);
                DateTime WeekStartDate = new DateTime(1900, 1, 1);
                DateTime OldShiftDate = new DateTime(1900, 1, 1);

                // Helpers are created once per instance and reused by later calls. ocDailyEmpHours
                // must exist before EmployeeView, because CreateEmpsForManAttJsonNew reads the
                // branch week data from it.
                if (ocDailyEmpHours == null) { ocDailyEmpHours = new DailyEmpHours(cAccountId); }
                if (ocUserManage == null) { ocUserManage = new UserManagement(cAccountId); }
                if (ocACLclass == null) { ocACLclass = new Acl(cAccountId); }
                int vACLFlag = 1;
                if (vACLFlag == 1)
                {
                    //Validate User-Branch Relation for Security
                    if (BranchId == -100 || BranchId == 100)
                    {
                        int vTopBranch = ocUserManage.GetUserTopFirstBranch(Convert.ToInt32(UserId));
                        if (vTopBranch == -1)
                        {
                            if (ocUserManage.ErrorFlag) { throw new Exception(ocUserManage.ErrorLog); }
                            else { throw new Exception("Unknown Exception in GetUserTopBranch"); }
                        }
                        else
                        {
                            BranchId = vTopBranch;
                        }
                    }
                    // A result of -1 means the check itself failed and 0 means the user has no
                    // access to this branch; any other value lets the call go on.
                    int vUserBranchRelationStatus = ocACLclass.CheckUserBranchAccess(Convert.ToInt32(UserId), BranchId);
                    if (vUserBranchRelationStatus == (-1))
                    {
                        if (ocACLclass.ErrorFlag) { throw new Exception(ocACLclass.ErrorLog); }
                        else { throw new Exception("Unknown Exception in CheckUserBranchAccess"); }
                    }
                    else if (vUserBranchRelationStatus == 0)
                    {
                        throw new Exception("Access Denied");
                    }

                    SystemParam ocSystemParam = new SystemParam(cAccountId);
                    // GetStartDateOfSelectedWeek returns the week's first day as text, or the
                    // string "InvalidDay" on failure; StoreDate turns the text back into a
                    // DateTime.
                    string vTempStartDay = ocSystemParam.GetStartDateOfSelectedWeek(FromDate);
                    if (vTempStartDay == "InvalidDay")
                    {
                        if (ocSystemParam.ErrorFlag) { throw new Exception(ocSystemParam.ErrorLog); }
                        else { throw new Exception("Unknown Exception in GetStartDateOfSelectedWeek"); }
                    }
                    else
                    {
                        bool chkflg;
                        double daydifference = 6;
                        clsComman clcomman = new clsComman(cAccountId);
                        pPeriodStart = clcomman.StoreDate(vTempStartDay);
                        OldShiftDate = clcomman.StoreDate(FromDate.ToString("dd/MM/yyyy"));
                        cFromDate = pPeriodStart;
                        // The week is always seven days, start plus 6. A start on day D gives
                        // cFromDate = D and cToDate = D + 6, and these fields, not FromDate, bound
                        // every later query in this call.
                        pPeriodEnd = pPeriodStart.Date.AddDays(daydifference);
                        cToDate = pPeriodEnd;

                        // Loads the branch week settings into ocDailyEmpHours for this user before
                        // any employee data is read.
                        chkflg = ocDailyEmpHours.SetPayrollWeekCommonData(cFromDate, cToDate, BranchId, Convert.ToInt32(UserId));
                        if (chkflg == false)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in SetSchWeekCommonData"); }
                        }

                        // Sort is fixed at 1 for this list. A null from EmployeeView means
                        // failure, and its message is already in ErrorLog.
                        string vEmpJson = EmployeeView(BranchId, Limit, Mode, UserId, cFromDate, cToDate, 1, PageNo, Search);
                        if (vEmpJson == null)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in EmployeeView"); }
                        }
                        else
                        {
                            return vEmpJson;
                        }

                    }
                }
                else
                {
                    throw new Exception("Access Denied");
                }

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                // The method name is put in front of the inner message, so a failure deep in the
                // chain reads as "GetEmpsForManAtt :EmployeeView  : ...".
                vErrorLog = "GetEmpsForManAtt :" + exc.Message;
                return "";
            }
        }

        /// <summary>
        /// Three-step pipeline for the week list: employee rows, then one EmployeePayroll per
        /// employee, then JSON. Each step returns null on failure and leaves its message in
        /// ErrorLog; that message is rethrown here and the method returns null.
        /// </summary>
        private string EmployeeView(int pBranchId, Int32 pLimit, string pMode, string pUserId, DateTime pStartDate, DateTime pEndDate, Int32 pSort, Int32 pPageNo, String pSearch = "")
        {

            try
            {
                ClearErrors();
                ocDepartment = new Department(cAccountId);
                int vOffset = 0;
                // A numeric search text also becomes the offset: "20" gives vOffset 20, while text
                // such as "ann" fails TryParse and leaves 0. The raw text is passed on in both
                // cases.
                if (pSearch != "")
                {
                    int.TryParse(pSearch, out vOffset);
                }


                listEmployeeNew = GetEmpPeriodWiseDetails(pBranchId, pLimit, pMode, Convert.ToInt32(pUserId), pStartDate, pEndDate, pSort, pPageNo, vOffset, pSearch);
                if (listEmployeeNew == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpPeriodWiseDetails"); }
                }

                // Uses this class's SetEmpPayStructure, which reads the job role id, pay rate and
                // pay pattern that the ten-argument GetEmpPeriodWiseDetails stored on each
                // EmployeeI.
                listEmpPayroll = SetEmpPayStructure(listEmployeeNew, pStartDate, pEndDate);
                if (listEmpPayroll == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in SetEmpSchStructure"); }
                }

                string vEmpPayrollJson = CreateEmpsForManAttJsonNew(listEmpPayroll, pStartDate, pEndDate, pBranchId, pLimit);
                if (vEmpPayrollJson == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in LoadSchXML"); }
                }
                return vEmpPayrollJson;
            }
            catch (Exception exc)
            {
                ErrorFlag = true;
                ErrorLog = "EmployeeView  : " + exc.Message;
                return null;
            }

        }

        /// <summary>
        /// Turns the paged query rows into EmployeeI objects, one per row in row order. The five
        /// Set...On calls run on each new object before any of its properties is written.
        /// </summary>
        public List<EmployeeI> GetEmpPeriodWiseDetails(Int32 pBranchId, Int32 pLimit, string pMode, Int32 pUserId, DateTime pStartDate, DateTime pEndDate, Int32 pSort, Int32 pPageNo, Int32 pOffset, String pSearchString = "")
        {
            try
            {
                ClearErrors();
                listEmployeeNew = new List<EmployeeI>();
                DataTable dt;
                dt = GetEmployeesPeriodWise(pBranchId, pLimit, pMode, pUserId, pStartDate, pEndDate, pSort, pPageNo, pOffset, pSearchString);
                // A null table means the query failed. Once rows are read, a missing column or a
                // DBNull in DOB, DOJ, Age, BranchId or EmpId makes Convert throw, and the whole
                // list ends in the catch as null.
                if (dt == null)
                {
                    if (vErrorFlag) { throw new Exception(vErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmployeesPeriodWise"); }
                }

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        EmployeeI ocEmployee = new EmployeeI(cAccountId);
                        ocEmployee.SetWorkOn();
                        ocEmployee.SetPersonalOn();
                        ocEmployee.SetJobRoleOn();
                        ocEmployee.SetLeaverOn();
                        ocEmployee.SetEmpImageOn();
                        ocEmployee.EmpId = Convert.ToInt32(dr["EmpId"]);
                        ocEmployee.EmpWork.EmpCode.vValue = dr["EmpCode"].ToString();
                        ocEmployee.Personal.FirstName.vValue = dr["FirstName"].ToString();
                        ocEmployee.Personal.LastName.vValue = dr["LastName"].ToString();
                        ocEmployee.BranchId = Convert.ToInt32(dr["BranchId"]);
                        ocEmployee.BranchName = dr["BranchName"].ToString();
                        ocEmployee.Personal.DOB.vValue = Convert.ToDateTime(dr["DOB"]);
                        ocEmployee.EmpWork.DOJ.vValue = Convert.ToDateTime(dr["DOJ"]);
                        ocEmployee.EmployeeImage.EmpImage.vValue = dr["Photo"].ToString();

                        ocEmployee.Personal.Age.vValue = Convert.ToInt32(dr["Age"]);
                        ocEmployee.CategoryLetter = dr["CategoryLetter"].ToString();
                        // Contract hours are kept in two units: a ContractHours of 37.5 gives
                        // ContractMinutes 2250 and ContractHours 37.5.
                        ocEmployee.ContractMinutes = Convert.ToDouble(dr["ContractHours"]) * 60;
                        ocEmployee.ContractHours = Convert.ToDouble(dr["ContractHours"]);

                        ocEmployee.EndTime = dr["JobRoleName"].ToString();
                        // Pay rate and pay pattern are parsed from their text form, so a DBNull
                        // (empty text) throws FormatException here.
                        ocEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayRate.vValue = Convert.ToDouble(dr["PayRate"].ToString());
                        ocEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayPatternId.vValue = Convert.ToInt32(dr["PayFreq"].ToString());

                        // Two values are stored under other members' names: JobRoleName goes into
                        // EndTime above, and JobroleId goes into Personal.MiddleName, where
                        // SetEmpPayStructure reads it back with Convert.ToInt32.
                        ocEmployee.Personal.MiddleName.vValue = dr["JobroleId"].ToString();

                        listEmployeeNew.Add(ocEmployee);
                    }
                }
                return listEmployeeNew;
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeesDetails :" + exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the comma-separated status filter from EmployeeStatus and runs the paged period
        /// query through CreateJsonDataHelper. Returns the table, or null with ErrorFlag set.
        /// </summary>
        public DataTable GetEmployeesPeriodWise(Int32 pBranchId, Int32 pLimit, string pMode, Int32 pUserId, DateTime pStartDate, DateTime pEndDate, Int32 pSort, Int32 pPageNo, int pOffset, String pSearchString = "")
        {
            try
            {
                ClearErrors();
                string vPinnedEmps = string.Empty;

                // Enum.GetValues yields members sorted by value, so the four chosen statuses
                // (Default, OnProbation, OnNotice, OnLeave) land in the list in numeric order.
                // They are joined with commas and no spaces, and the first one is added without a
                // leading comma.
                foreach (EmployeeI.EmployeeStatus item in Enum.GetValues(typeof(EmployeeI.EmployeeStatus)))
                {
                    if (Convert.ToInt32(item) == Convert.ToInt32(EmployeeI.EmployeeStatus.Default) || Convert.ToInt32(item) == Convert.ToInt32(EmployeeI.EmployeeStatus.OnProbation) || Convert.ToInt32(item) == Convert.ToInt32(EmployeeI.EmployeeStatus.OnNotice) || Convert.ToInt32(item) == Convert.ToInt32(EmployeeI.EmployeeStatus.OnLeave))
                    {
                        if (vPinnedEmps == string.Empty)
                        {
                            vPinnedEmps = vPinnedEmps + Convert.ToInt32(item);
                        }
                        else { vPinnedEmps = vPinnedEmps + "," + Convert.ToInt32(item); }
                    }
                }
                DataTable vEmpDataTable;
                // vPinnedEmps carries the status codes built above, not employee ids.
                vEmpDataTable = objdatahelper.GetEmployeesPeriodWise(pBranchId, pMode, pStartDate, pEndDate, pLimit, vPinnedEmps, pSort, pPageNo, pUserId, pOffset, pSearchString);
                if (vEmpDataTable == null)
                {
                    if (objdatahelper.ErrorFlag) { throw new Exception(objdatahelper.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmployeesPeriodWise"); }
                }
                return vEmpDataTable;
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeesPeriodWise :" + exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the week list JSON: a header with the branch week hours, week bounds and branch
        /// details, plus an Employee array with one object per employee who is not on hold. Every
        /// value is written as a string. pFromDate and pToDate pick the on-hold and weekly data;
        /// the header dates come from cFromDate and cToDate.
        /// </summary>
        public string CreateEmpsForManAttJsonNew(List<EmployeePayroll> pListEmpSchedule, DateTime pFromDate, DateTime pToDate, int pTBranchId, int pLimit)
        {
            try
            {
                ClearErrors();
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                Dictionary<string, object> row = null;
                DateTime ineachWeek = pFromDate;
                Dictionary<string, object> Row = new Dictionary<string, object>();

                // Employees that GetOnHoldEmps returns for this period are left out of the
                // Employee array below.
                DataTable vdt = ocPayroll.GetOnHoldEmps(pFromDate, pToDate);
                if (vdt == null)
                {
                    if (ocPayroll.ErrorFlag) { throw new Exception("GetOnHoldEmps:-" + ocPayroll.ErrorLog); }
                    else { throw new Exception("Unknown EXception in GetOnHoldEmps"); }
                }
                // SetPayrollMinWeekly fills cBranchWeeklyHr, cBranchId, cBranchName and
                // cBranchCode on ocDailyEmpHours. A false return throws only when the helper set
                // its ErrorFlag; otherwise the header is built from whatever those fields hold.
                bool ChkFlg = ocDailyEmpHours.SetPayrollMinWeekly(pTBranchId, pFromDate, pToDate);
                if (ChkFlg == false)
                {
                    if (ocDailyEmpHours.ErrorFlag) { throw new Exception(ocDailyEmpHours.ErrorLog); }
                }
                Row.Add("WeekPayHrs", ocDailyEmpHours.cBranchWeeklyHr.ToString());
                Row.Add("FromDate", cFromDate.ToString("dd/MM/yyyy"));
                Row.Add("ToDate", cToDate.ToString("dd/MM/yyyy"));
                Row.Add("BranchId", Convert.ToString(ocDailyEmpHours.cBranchId));
                Row.Add("BranchName", ocDailyEmpHours.cBranchName);
                Row.Add("BranchCode", ocDailyEmpHours.cBranchCode);

                Dictionary<string, object> countRow = new Dictionary<string, object>();
                int vCount = 0;
                countRow.Add("TotalEmployeeCount", Convert.ToString(vCount));

                foreach (EmployeePayroll item in pListEmpSchedule)
                {
                    // Looks the employee up in the on-hold table by EmpId; an empty match keeps
                    // the employee, any match skips them.
                    DataRow[] dr = vdt.Select("EmpId='" + item.cEmpId + "'");
                    if (dr.Length == 0)
                    {
                        vCount = vCount + 1;
                        row = new Dictionary<string, object>();
                        int vBranchId = item.cBranchId;
                        string vEmpName = item.cEmpName;
                        int vIsDisable = 0;
                        // Pay pattern 4 marks the row with IsDisable = 1; every other pattern
                        // gives 0.
                        if (item.cPayPattern_Id == 4)
                        {
                            vIsDisable = 1;
                        }

                        row.Add("EmpId", item.cEmpId.ToString());
                        string vEmpId = item.cEmpId.ToString();

                        row.Add("EmpName", vEmpName);
                        row.Add("EmpCode", item.cEmpCode.ToString());
                        row.Add("Age", item.cAge.ToString());
                        row.Add("ContractMinutes", item.cContractMinutes.ToString());
                        row.Add("HolDayHoursStatus", item.cJRWiseLeaveStatus.ToString());
                        row.Add("JobRole", item.cJobroleName);
                        // ContractHrs is worked out from the minutes field rather than read from a
                        // separate hours value.
                        row.Add("ContractHrs", (item.cContractMinutes / 60).ToString());
                        row.Add("WeeklyHrs", item.cWeeklyTotalMinutes.ToString());
                        row.Add("WeeklyAmt", item.cWeeklyTotalAmt.ToString());
                        row.Add("PayRate", item.cPayRate.ToString());

                        row.Add("PayFreq", item.cPayPattern_Id.ToString());
                        row.Add("IsDisable", vIsDisable.ToString());
                        row.Add("JobRoleoId", item.cJobroleId.ToString());
                        row.Add("JobRoleName", item.cJobroleName.ToString());

                        Rows.Add(row);
                    }
                }
                if (Rows != null) { Row.Add("Employee", Rows); }
                return giveJson(Row);

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "CreateEmpsForManAttJsonNew :" + exc.Message;
                return "";
            }
        }

        /// <summary>
        /// Builds the single-employee week JSON, with the same header as the week list. Each
        /// employee row gets the current week's totals plus PrevWeeklyHrs and PrevWeeklyAmt from
        /// pListEmpSchedule1. JobRoleId and PayRate come from the cJRId and cPayRate fields, so
        /// they carry the last row the four-argument GetEmpPeriodWiseDetails read, the same for
        /// every employee.
        /// </summary>
        public string CreateEmpForManAttJsonNew(List<EmployeePayroll> pListEmpSchedule, List<EmployeePayroll> pListEmpSchedule1, DateTime pFromDate, DateTime pToDate, int pTBranchId)
        {
            try
            {
                ClearErrors();
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                Dictionary<string, object> row = null;
                DateTime ineachWeek = pFromDate;
                Dictionary<string, object> Row = new Dictionary<string, object>();
                bool ChkFlg = ocDailyEmpHours.SetPayrollMinWeekly(pTBranchId, pFromDate, pToDate);
                if (ChkFlg == false)
                {
                    if (ocDailyEmpHours.ErrorFlag) { throw new Exception(ocDailyEmpHours.ErrorLog); }
                }
                Row.Add("WeekPayHrs", ocDailyEmpHours.cBranchWeeklyHr.ToString());
                Row.Add("FromDate", cFromDate.ToString("dd/MM/yyyy"));
                Row.Add("ToDate", cToDate.ToString("dd/MM/yyyy"));
                Row.Add("BranchId", Convert.ToString(ocDailyEmpHours.cBranchId));
                Row.Add("BranchName", ocDailyEmpHours.cBranchName);
                Row.Add("BranchCode", ocDailyEmpHours.cBranchCode);

                Dictionary<string, object> countRow = new Dictionary<string, object>();
                int vCount = pListEmpSchedule.Count;
                countRow.Add("TotalEmployeeCount", Convert.ToString(vCount));

                foreach (EmployeePayroll item in pListEmpSchedule)
                {
                    row = new Dictionary<string, object>();
                    int vBranchId = item.cBranchId;
                    string vEmpName = item.cEmpName;

                    row.Add("EmpId", item.cEmpId.ToString());
                    string vEmpId = item.cEmpId.ToString();

                    row.Add("EmpName", vEmpName);
                    row.Add("EmpCode", item.cEmpCode.ToString());
                    row.Add("Age", item.cAge.ToString());
                    row.Add("ContractMinutes", item.cContractMinutes.ToString());
                    row.Add("HolDayHoursStatus", item.cJRWiseLeaveStatus.ToString());
                    row.Add("JobRole", item.cJobroleName);
                    row.Add("JobRoleId", cJRId.ToString());
                    row.Add("ContractHrs", (item.cContractMinutes / 60).ToString());
                    row.Add("WeeklyHrs", item.cWeeklyTotalMinutes.ToString());
                    row.Add("WeeklyAmt", item.cWeeklyTotalAmt.ToString());
                    row.Add("PayRate", cPayRate.ToString());

                    // Every item of the previous list adds its totals to this row. Dictionary.Add
                    // throws on a repeated key, so the method expects a previous list with one
                    // item, as EmployeeViewManAtt builds from the same one-employee query; more
                    // items end in the catch with an empty string.
                    foreach (EmployeePayroll itemprev in pListEmpSchedule1)
                    {
                        row.Add("PrevWeeklyHrs", itemprev.cWeeklyTotalMinutes.ToString());
                        row.Add("PrevWeeklyAmt", itemprev.cWeeklyTotalAmt.ToString());
                    }

                    Rows.Add(row);

                }

                Row.Add("Employee", Rows);

                return giveJson(Row);

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "CreateEmpsForManAttJsonNew :" + exc.Message;
                return "";
            }
        }

        /// <summary>
        /// Builds the day-level JSON for one employee. It has a header with week bounds and the
        /// start and end day names, then an Employee object whose DayHrs array holds one entry per
        /// EmpPayrollDay. Each entry has status, hours and amount, and transfer, weekly-off and
        /// leave days add the fields set below.
        /// </summary>
        public string CreateEmpDayForManAttJsonNew(List<EmployeePayroll> pListEmpSchedule, DateTime pFromDate, DateTime pToDate, int pTBranchId)
        {
            try
            {
                ClearErrors();
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                Dictionary<string, object> row = null;
                DateTime ineachWeek = pFromDate;
                Dictionary<string, object> Row = new Dictionary<string, object>();
                bool ChkFlg = ocDailyEmpHours.SetPayrollMinWeekly(pTBranchId, pFromDate, pToDate);
                if (ChkFlg == false)
                {
                    if (ocDailyEmpHours.ErrorFlag) { throw new Exception(ocDailyEmpHours.ErrorLog); }
                }
                Row.Add("WeekPayHrs", ocDailyEmpHours.cBranchWeeklyHr.ToString());
                Row.Add("FromDate", cFromDate.ToString("dd/MM/yyyy"));
                Row.Add("ToDate", cToDate.ToString("dd/MM/yyyy"));
                Row.Add("BranchId", Convert.ToString(ocDailyEmpHours.cBranchId));
                Row.Add("BranchName", ocDailyEmpHours.cBranchName);
                Row.Add("BranchCode", ocDailyEmpHours.cBranchCode);

                // StartDayDate and EndDayDate use DateTime.ToString() with no format, so their
                // text follows the server's current culture, unlike the fixed formats in the day
                // rows.
                Row.Add("StartDayName", pFromDate.DayOfWeek.ToString());
                Row.Add("StartDayDate", pFromDate.ToString());
                Row.Add("EndDayName", pToDate.DayOfWeek.ToString());
                Row.Add("EndDayDate", pToDate.ToString());

                DateTime ineachDay = pToDate;
                Dictionary<string, object> rowdDays = null;
                Dictionary<string, object> dayRows = new Dictionary<string, object>();

                List<Dictionary<string, object>> Rows2 = new List<Dictionary<string, object>>();

                Dictionary<string, object> countRow = new Dictionary<string, object>();
                int vCount = pListEmpSchedule.Count;
                countRow.Add("TotalEmployeeCount", Convert.ToString(vCount));
                foreach (EmployeePayroll item in pListEmpSchedule)
                {

                    row = new Dictionary<string, object>();
                    int vBranchId = item.cBranchId;
                    string vEmpName = item.cEmpName;

                    row.Add("EmpId", item.cEmpId.ToString());
                    string vEmpId = item.cEmpId.ToString();

                    row.Add("EmpName", vEmpName);
                    row.Add("EmpCode", item.cEmpCode.ToString());
                    row.Add("Age", item.cAge.ToString());
                    row.Add("ContractMinutes", item.cContractMinutes.ToString());
                    row.Add("HolDayHoursStatus", item.cJRWiseLeaveStatus.ToString());
                    row.Add("JobRole", item.cJobroleName);
                    row.Add("JobRoleId", cJRId.ToString());
                    row.Add("ContractHrs", (item.cContractMinutes / 60).ToString());
                    row.Add("WeeklyHrs", item.cWeeklyTotalMinutes.ToString());
                    row.Add("WeeklyAmt", item.cWeeklyTotalAmt.ToString());
                    row.Add("PayRate", cPayRate.ToString());

                    Dictionary<string, object> rowd = null;
                    List<Dictionary<string, object>> Rowsd = new List<Dictionary<string, object>>();

                    // PayDay is walked in stored order. Each day gives a row with the date in two
                    // formats: Date as "yyyy-MM-dd" and DisplayDate600 as "dd-MM-yyyy".
                    foreach (EmpPayrollDay payday in item.PayDay)
                    {
                        rowd = new Dictionary<string, object>();
                        string vDay = payday.Date.DayOfWeek.ToString();
                        rowd.Add("DayName", vDay);

                        DateTime vPayDate = payday.Date;
                        rowd.Add("Date", vPayDate.ToString("yyyy-MM-dd"));
                        rowd.Add("DisplayDate600", vPayDate.ToString("dd-MM-yyyy"));

                        // This local vFlag hides the instance field of the same name, so building
                        // day rows never changes the save state that ProcessForSave reads.
                        int vFlag = payday.Status;
                        rowd.Add("EmpDayStatus", vFlag.ToString());

                        // Transfer days add the branch the employee was moved to, taken from the
                        // day record.
                        if (vFlag == (int)EmpDayStatus.Transfer)
                        {
                            rowd.Add("TransferBranchName", payday.cTrBranchName);
                            rowd.Add("TransferBranchCode", payday.cTrBranchCode);
                        }
                        else if (vFlag == (int)EmpDayStatus.WO)
                        {

                            Dictionary<string, object> rowshift = new Dictionary<string, object>();
                            rowshift.Add("ShiftName", "WO");
                            rowshift.Add("PlusDay", "0");
                            rowshift.Add("OverrideStatus", "1");
                            rowd.Add("Shift", rowshift);
                        }
                        else if (vFlag == (int)EmpDayStatus.Leave)
                        {
                            double vLeaveHr = Math.Round(payday.cLeaveHours, 2);
                            Dictionary<string, object> rowshift = new Dictionary<string, object>();
                            rowshift.Add("ShiftName", "L");
                            rowshift.Add("LeaveCode", payday.cLeaveCode);
                            rowshift.Add("ColorCode", payday.cLColorCode);
                            rowshift.Add("FromDate", payday.cLFromDate.ToString("yyyy-MM-dd"));
                            rowshift.Add("ToDate", payday.cLToDate.ToString("yyyy-MM-dd"));
                            rowshift.Add("Days", payday.cLDays.ToString());
                            rowshift.Add("LeaveId", payday.cLeaveId.ToString());
                            rowshift.Add("LeaveIncludeStatus", payday.cLIncludeStatus.ToString());
                            rowshift.Add("LeaveHours", vLeaveHr.ToString());
                            rowshift.Add("LeaveMinutes", payday.cLeaveMinutes.ToString());
                            rowshift.Add("LeaveCost", payday.cLeaveCost.ToString());
                            rowshift.Add("LeaveReqId", payday.cLeaveReqId.ToString());
                            rowshift.Add("LeaveJson", payday.cLeaveJSON);
                            rowshift.Add("PlusDay", "0");
                            rowd.Add("Shift", rowshift);
                        }
                        else if (vFlag == (int)EmpDayStatus.cEmpOnLeave)
                        {
                            double vLeaveHr = Math.Round(payday.cLeaveHours, 2);
                            Dictionary<string, object> rowshift = new Dictionary<string, object>();
                            rowshift.Add("ShiftName", "L");
                            rowshift.Add("LeaveCode", payday.cLeaveCode);
                            rowshift.Add("ColorCode", payday.cLColorCode);
                            rowshift.Add("FromDate", payday.cLFromDate.ToString("yyyy-MM-dd"));
                            rowshift.Add("ToDate", payday.cLToDate.ToString("yyyy-MM-dd"));
                            rowshift.Add("LeaveId", payday.cLeaveId.ToString());
                            rowshift.Add("LeaveIncludeStatus", payday.cLIncludeStatus.ToString());
                            rowshift.Add("LeaveHours", vLeaveHr.ToString());
                            rowshift.Add("LeaveMinutes", payday.cLeaveMinutes.ToString());
                            rowshift.Add("LeaveReqId", payday.cLeaveReqId.ToString());
                            rowshift.Add("OnLeaveJson", payday.cOnLeaveJSON);
                            rowd.Add("Shift", rowshift);
                        }

                        // Hours, amount and pay rate are added for every status, after any shift
                        // object. PayRate is the cPayRate field, not a per-day value.
                        rowd.Add("Hours", payday.cDailyHours.ToString());
                        rowd.Add("Amt", payday.cDailyAmt.ToString());
                        rowd.Add("PayRate", cPayRate.ToString());
                        Rowsd.Add(rowd);
                    }

                    row.Add("DayHrs", Rowsd);


                    // Each employee is stored under the single key Employee. Dictionary.Add throws
                    // on a repeated key, so the method expects the one-employee list that
                    // EmployeeViewManAttDay builds; a longer list ends in the catch with an empty
                    // string.
                    Row.Add("Employee", row);
                }
                



                return giveJson(Row);

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "CreateEmpsForManAttJsonNew :" + exc.Message;
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Save entry point that always returns JSON {Result, ErrorMessage} instead of throwing.
        /// FlagHrs picks the path: 2 applies MAData adds and deletes through ProcessForSave, 1
        /// copies the previous week through SaveSameAsPrev, and 3 hands the whole payload to a new
        /// DailyEmpHours.ProcessForSave. SRoleId goes into each path's pJRId argument.
        /// </summary>
        public string SaveManualAtt(int FlagHrs, int BranchId, int ModuleId, int FunctionId, int SUserId, int SRoleId, string MAData)
        {
            try
            {
                
                string ChkFlg = string.Empty;
                if (FlagHrs == 2)
                {
                    ChkFlg = ProcessForSave(MAData, SUserId, SRoleId, ModuleId, FunctionId.ToString(), BranchId);
                }
                else if (FlagHrs == 1)  //################### Same as Prev #####################
                {
                    ChkFlg = SaveSameAsPrev(MAData, SUserId, SRoleId, ModuleId, FunctionId.ToString(), BranchId);
                }
                else if (FlagHrs == 3) //Clear Week
                {
                    ocDailyEmpHours = new DailyEmpHours(cAccountId);
                    ChkFlg = ocDailyEmpHours.ProcessForSave(MAData, SUserId, SRoleId, ModuleId, FunctionId.ToString(), BranchId);
                }

                // Any non-empty reply counts as success and gives Result True, including "No
                // changes has been made" and the locked-schedule text. An empty or null reply
                // becomes an exception carrying the error log of the path that ran. So does any
                // FlagHrs other than 1, 2 or 3, which leaves ChkFlg empty.
                if (string.IsNullOrEmpty(ChkFlg))
                {
                    throw new Exception(FlagHrs == 3 ? ocDailyEmpHours.ErrorLog : ErrorLog);
                }
                else
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    row.Add("Result", "True");
                    row.Add("ErrorMessage", "");
                    return giveJson(row);
                }
            }
            catch (Exception exc)
            {
                // The failure goes to ErrorHandlerClass with the account id before the reply is
                // built, and the raw message is returned to the caller in ErrorMessage.
                ObjError.GetErrorMessage("SaveManualAtt:- " + exc.Message, cAccountId.ToString());
                Dictionary<string, object> row = new Dictionary<string, object>();
                row.Add("Result", "False");
                row.Add("ErrorMessage", exc.Message);
                return giveJson(row);
            }
        }

        /// <summary>
        /// Single-employee variant of GetEmpsForManAtt with the same access and week checks.
        /// cFromDate and cToDate are still set and become the JSON header dates.
        /// </summary>
        public string GetEmpDetManAtt(int pEmpId, DateTime FromDate, DateTime ToDate, Int32 BranchId, string UserId, int pFlag)
        {
            try
            {
                ClearErrors();
                DateTime pPeriodStart = new DateTime(1900, 1, 1);
                DateTime pPeriodEnd = new DateTime(1900, 1, 1);
                DateTime WeekStartDate = new DateTime(1900, 1, 1);
                DateTime OldShiftDate = new DateTime(1900, 1, 1);

                if (ocDailyEmpHours == null) { ocDailyEmpHours = new DailyEmpHours(cAccountId); }
                if (ocUserManage == null) { ocUserManage = new UserManagement(cAccountId); }
                if (ocACLclass == null) { ocACLclass = new Acl(cAccountId); }
                int vACLFlag = 1;
                if (vACLFlag == 1)
                {
                    //Validate User-Branch Relation for Security
                    if (BranchId == -100)
                    {
                        int vTopBranch = ocUserManage.GetUserTopFirstBranch(Convert.ToInt32(UserId));
                        if (vTopBranch == -1)
                        {
                            if (ocUserManage.ErrorFlag) { throw new Exception(ocUserManage.ErrorLog); }
                            else { throw new Exception("Unknown Exception in GetUserTopBranch"); }
                        }
                        else
                        {
                            BranchId = vTopBranch;
                        }
                    }
                    int vUserBranchRelationStatus = ocACLclass.CheckUserBranchAccess(Convert.ToInt32(UserId), BranchId);
                    if (vUserBranchRelationStatus == (-1))
                    {
                        if (ocACLclass.ErrorFlag) { throw new Exception(ocACLclass.ErrorLog); }
                        else { throw new Exception("Unknown Exception in CheckUserBranchAccess"); }
                    }
                    else if (vUserBranchRelationStatus == 0)
                    {
                        throw new Exception("Access Denied");
                    }

                    SystemParam ocSystemParam = new SystemParam(cAccountId);
                    string vTempStartDay = ocSystemParam.GetStartDateOfSelectedWeek(FromDate);
                    if (vTempStartDay == "InvalidDay")
                    {
                        if (ocSystemParam.ErrorFlag) { throw new Exception(ocSystemParam.ErrorLog); }
                        else { throw new Exception("Unknown Exception in GetStartDateOfSelectedWeek"); }
                    }
                    else
                    {
                        bool chkflg;
                        double daydifference = 6;
                        clsComman clcomman = new clsComman(cAccountId);
                        pPeriodStart = clcomman.StoreDate(vTempStartDay);
                        OldShiftDate = clcomman.StoreDate(FromDate.ToString("dd/MM/yyyy"));
                        cFromDate = pPeriodStart;
                        pPeriodEnd = pPeriodStart.Date.AddDays(daydifference);
                        cToDate = pPeriodEnd;

                        // Unlike the list call, the caller's FromDate and ToDate, not the computed
                        // week bounds, go to SetPayrollWeekCommonData and EmployeeViewManAtt.
                        chkflg = ocDailyEmpHours.SetPayrollWeekCommonData(FromDate, ToDate, BranchId, Convert.ToInt32(UserId));
                        if (chkflg == false)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in SetSchWeekCommonData"); }
                        }

                        string vEmpJson = EmployeeViewManAtt(pEmpId, BranchId, UserId, FromDate, ToDate);
                        if (vEmpJson == null)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in EmployeeView"); }
                        }
                        else
                        {
                            return vEmpJson;
                        }

                    }
                }
                else
                {
                    throw new Exception("Access Denied");
                }

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpsForManAtt :" + exc.Message;
                return "";
            }
        }

        /// <summary>
        /// Day-level variant with the same access and week checks. SetPayrollWeekCommonData gets
        /// the caller's dates, but EmployeeViewManAttDay gets the computed week cFromDate to
        /// cToDate, so day data is requested for the whole week containing FromDate.
        /// </summary>
        public string GetEmpDayDetManAtt(int pEmpId, DateTime FromDate, DateTime ToDate, Int32 BranchId, string UserId)
        {
            try
            {
                ClearErrors();
                DateTime pPeriodStart = new DateTime(1900, 1, 1);
                DateTime pPeriodEnd = new DateTime(1900, 1, 1);
                DateTime WeekStartDate = new DateTime(1900, 1, 1);
                DateTime OldShiftDate = new DateTime(1900, 1, 1);

                if (ocDailyEmpHours == null) { ocDailyEmpHours = new DailyEmpHours(cAccountId); }
                if (ocUserManage == null) { ocUserManage = new UserManagement(cAccountId); }
                if (ocACLclass == null) { ocACLclass = new Acl(cAccountId); }
                int vACLFlag = 1;
                if (vACLFlag == 1)
                {
                    //Validate User-Branch Relation for Security
                    if (BranchId == -100)
                    {
                        int vTopBranch = ocUserManage.GetUserTopFirstBranch(Convert.ToInt32(UserId));
                        if (vTopBranch == -1)
                        {
                            if (ocUserManage.ErrorFlag) { throw new Exception(ocUserManage.ErrorLog); }
                            else { throw new Exception("Unknown Exception in GetUserTopBranch"); }
                        }
                        else
                        {
                            BranchId = vTopBranch;
                        }
                    }
                    int vUserBranchRelationStatus = ocACLclass.CheckUserBranchAccess(Convert.ToInt32(UserId), BranchId);
                    if (vUserBranchRelationStatus == (-1))
                    {
                        if (ocACLclass.ErrorFlag) { throw new Exception(ocACLclass.ErrorLog); }
                        else { throw new Exception("Unknown Exception in CheckUserBranchAccess"); }
                    }
                    else if (vUserBranchRelationStatus == 0)
                    {
                        throw new Exception("Access Denied");
                    }

                    SystemParam ocSystemParam = new SystemParam(cAccountId);
                    string vTempStartDay = ocSystemParam.GetStartDateOfSelectedWeek(FromDate);
                    if (vTempStartDay == "InvalidDay")
                    {
                        if (ocSystemParam.ErrorFlag) { throw new Exception(ocSystemParam.ErrorLog); }
                        else { throw new Exception("Unknown Exception in GetStartDateOfSelectedWeek"); }
                    }
                    else
                    {
                        bool chkflg;
                        double daydifference = 6;
                        clsComman clcomman = new clsComman(cAccountId);
                        pPeriodStart = clcomman.StoreDate(vTempStartDay);
                        OldShiftDate = clcomman.StoreDate(FromDate.ToString("dd/MM/yyyy"));
                        cFromDate = pPeriodStart;
                        pPeriodEnd = pPeriodStart.Date.AddDays(daydifference);
                        cToDate = pPeriodEnd;

                        chkflg = ocDailyEmpHours.SetPayrollWeekCommonData(FromDate, ToDate, BranchId, Convert.ToInt32(UserId));
                        if (chkflg == false)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in SetSchWeekCommonData"); }
                        }

                        string vEmpJson = EmployeeViewManAttDay(pEmpId, BranchId, UserId, cFromDate, cToDate);
                        if (vEmpJson == null)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in EmployeeView"); }
                        }
                        else
                        {
                            return vEmpJson;
                        }

                    }
                }
                else
                {
                    throw new Exception("Access Denied");
                }

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpsForManAtt :" + exc.Message;
                return "";
            }
        }

        /// <summary>
        /// Serialises with Jayrock: a Dictionary becomes a JSON object and a List an array, so a
        /// dictionary with Result "True" becomes {"Result":"True"}. Callers store values as
        /// strings, so numbers appear quoted.
        /// </summary>
        private string giveJson(Object convertme)
        {
            string str = JsonConvert.ExportToString(convertme);
            return str;
        }

        /// <summary>
        /// Wraps weekly hours and amount as {"WeekEmpHrs": ..., "WeekEmpAmt": ...}; returns null
        /// with ErrorFlag set if serialisation fails.
        /// </summary>
        private string GetWeeklyEmpHourJson(string pHours, string pAmt)
        {
            try
            {
                Dictionary<string, object> row = new Dictionary<string, object>();
                row.Add("WeekEmpHrs", pHours);
                row.Add("WeekEmpAmt", pAmt);

                return giveJson(row);
            }
            catch (Exception Ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetWeeklyEmpHourJson :" + Ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds the day count to the nearest whole number, with halves going to
        /// even. Start to start plus 6 days gives 6; 6.5 days gives 6 and 7.5 gives 8. Returns 0
        /// with ErrorFlag set on failure.
        /// </summary>
        private int GetDateDifference(DateTime pFromDate, DateTime pToDate)
        {
            try
            {
                TimeSpan dateDiff = pToDate.Subtract(pFromDate);
                int vDateDif = Convert.ToInt32(dateDiff.TotalDays);
                return vDateDif;
            }
            catch (Exception exc)
            {
                ErrorFlag = true;
                ErrorLog = "GetDateDifference  : " + exc.Message;
                return 0;
            }
        }

        public List<Dictionary<string, object>> PayDay
        {
            get { return listPayDay; }
            set { listPayDay = value; }
        }

        public List<Dictionary<string, object>> PayDay1
        {
            get { return listPayDay1; }
            set { listPayDay1 = value; }
        }

        List<Dictionary<string, object>> listPayDay;

        List<Dictionary<string, object>> listPayDay1;

        public double cWeeklyTotalMinutes;

        public double cWeeklyTotalAmt;

        /// <summary>
        /// Copies hours forward from the week before each requested week. For each Add item it
        /// loads the employee, builds the previous week's pay structure, writes each day's hours
        /// seven days later through AddDayHours, then commits with ocDailyEmpHours.AddHours.
        /// Returns "1" on success, the no-changes text when MAData is absent or empty, or null with
        /// ErrorLog set.
        /// </summary>
        private string SaveSameAsPrev(string pScheduleJSON, Int32 pUserId, Int32 pJRId, Int32 pModeId, string pFuncId, Int32 pBranchId)
        {
            try
            {
                ClearErrors();
                string vMAData = string.Empty;
                // Expected payload: an object whose MAData property holds the change set. MAData
                // is read with ToString and parsed again below as its own object with Add and
                // Delete arrays.
                JsonObject importManAtt = JsonConvert.Import<JsonObject>(pScheduleJSON.ToString());
                bool exists = importManAtt.Contains("MAData");
                if (exists)
                {
                    vMAData = importManAtt["MAData"].ToString();
                }
                if (vMAData == string.Empty)
                {
                    return "No changes has been made";
                }
                else
                {
                    JsonObject importchng = JsonConvert.Import<JsonObject>(vMAData);
                    string cdel = string.Empty;
                    string cadd = string.Empty;
                    if (importchng.Contains("Delete"))
                    {
                        cdel = importchng["Delete"].ToString();
                    }
                    if (importchng.Contains("Add"))
                    {
                        cadd = importchng["Add"].ToString();
                    }
                    JsonArray addshiftlist = JsonConvert.Import<JsonArray>(cadd);

                    if (addshiftlist.Length > 0)
                    {
                        double pHours = 0;
                        double pRate = 0;
                        int pEmpId = 0;
                        int pFlag = 0;
                        DateTime pFromDate = new DateTime(1900, 1, 1);
                        DateTime pToDate = new DateTime(1900, 1, 1);
                        // Item values live in variables declared outside the loop, so an item that
                        // lacks a key reuses the previous item's value. Empty text gives 0 or the
                        // default date above, and non-numeric text makes Convert throw, which ends
                        // the call with null.
                        foreach (JsonObject jsondata in addshiftlist)
                        {
                            bool exists1 = jsondata.Contains("EmpId");
                            if (exists1)
                            {
                                pEmpId = (jsondata["EmpId"].ToString()) == "" ? 0 : Convert.ToInt32(jsondata["EmpId"].ToString());
                            }
                            bool exists2 = jsondata.Contains("Hours");
                            if (exists2)
                            {
                                pHours = (jsondata["Hours"].ToString()) == "" ? 0 : Convert.ToDouble(jsondata["Hours"].ToString());
                            }
                            bool exists3 = jsondata.Contains("Rate");
                            if (exists3)
                            {
                                pRate = (jsondata["Rate"].ToString()) == "" ? 0 : Convert.ToDouble(jsondata["Rate"].ToString());
                            }
                            bool exists4 = jsondata.Contains("FromDate");
                            if (exists4)
                            {
                                pFromDate = (jsondata["FromDate"].ToString()) == "" ? new DateTime(1900, 1, 1) : Convert.ToDateTime(jsondata["FromDate"].ToString());
                            }
                            bool exists5 = jsondata.Contains("ToDate");
                            if (exists5)
                            {
                                pToDate = (jsondata["ToDate"].ToString()) == "" ? new DateTime(1900, 1, 1) : Convert.ToDateTime(jsondata["ToDate"].ToString());
                            }
                            bool exists6 = jsondata.Contains("Flag");
                            if (exists6)
                            {
                                pFlag = (jsondata["Flag"].ToString()) == "" ? 0 : Convert.ToInt32(jsondata["Flag"].ToString());
                            }
                        ocDepartment = new Department(cAccountId);
                        // The employee query runs once per Add item, using that item's EmpId and
                        // FromDate/ToDate.
                        listEmployeeNew = GetEmpPeriodWiseDetails(pEmpId, pUserId, pFromDate, pToDate);
                        if (listEmployeeNew == null)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in GetEmpPeriodWiseDetails"); }
                        }

                        // The previous week is the seven days before FromDate: for FromDate on day
                        // D it runs from D - 7 to D - 1.
                        DateTime vPrevWeekStart = pFromDate.AddDays(-7);
                        DateTime vPrevWeekEnd = vPrevWeekStart.AddDays(6);

                        // Each item gets a new DailyEmpHours, which replaces the one on this
                        // instance. Its SetEmpPayStructure builds the previous-week days, and
                        // AddHours below is called on that same object.
                        ocDailyEmpHours = new DailyEmpHours(cAccountId);
                        listEmpPayrollPrev = ocDailyEmpHours.SetEmpPayStructure(listEmployeeNew, vPrevWeekStart, vPrevWeekEnd);
                        if (listEmpPayrollPrev == null)
                        {
                            if (ErrorFlag) { throw new Exception(ErrorLog); }
                            else { throw new Exception("Unknown Exception in SetEmpSchStructure"); }
                        }

                        foreach (EmployeePayroll pItemEmpPayRoll in listEmpPayrollPrev)
                        {
                            foreach (EmpPayrollDay pItemPayDay in pItemEmpPayRoll.PayDay)
                            {

                                // The test uses the previous-week date before it is moved. With
                                // FromDate D and ToDate D + 6, every previous day from D - 7 to D
                                // - 1 is earlier than D + 6, so all seven pass. Each is then moved
                                // forward seven days (D - 7 becomes D) and written with that day's
                                // cDailyHours.
                                if(pItemPayDay.Date<pToDate)
                                {

                                    // Date is changed on the EmpPayrollDay object itself, so
                                    // listEmpPayrollPrev holds the shifted dates afterwards.
                                    pItemPayDay.Date = pItemPayDay.Date.AddDays(7);

                                    // Written for the item's EmpId and the pBranchId argument,
                                    // with a trailing 1. The first failing day throws and ends the
                                    // whole call with null, after earlier days have already been
                                    // sent.
                                    bool result = objdatahelper.AddDayHours(pEmpId, pBranchId, pItemPayDay.Date, pItemPayDay.cDailyHours, pUserId, 1);
                                    if (result == false)
                                    {
                                        if (objdatahelper.ErrorFlag) { throw new Exception(objdatahelper.ErrorLog); }
                                        else { throw new Exception("Unknown Exception in AddDayHours"); }
                                    }
                                }



                            }
                        }
                        
                        // AddHours runs once per Add item, after all of that item's days have gone
                        // through AddDayHours.
                        bool Addhrs = ocDailyEmpHours.AddHours(pUserId);
                        if (Addhrs == false)
                        {
                            if (ocDailyEmpHours.ErrorFlag) { throw new Exception(ocDailyEmpHours.ErrorLog); }
                            else { throw new Exception("Unknown Exception in AddHours"); }
                        }
                        }
                    }

                    return "1";
                }
            }
            catch (Exception exc)
            {
                ErrorFlag = true;
                ErrorLog = "SaveSameAsPrev  : " + exc.Message;
                return null;
            }
        }

        #region Array Functions


        /// <summary>
        /// Builds the single-employee week view: the employee query, the current-week structure,
        /// the previous-week structure from the same employees, then CreateEmpForManAttJsonNew.
        /// Returns null with ErrorLog set on failure.
        /// </summary>
        private string EmployeeViewManAtt(int pEmpId, int pBranchId, string pUserId, DateTime pStartDate, DateTime pEndDate)
        {

            try
            {
                ClearErrors();
                ocDepartment = new Department(cAccountId);


                listEmployeeNew = GetEmpPeriodWiseDetails(pEmpId, Convert.ToInt32(pUserId), pStartDate, pEndDate);
                if (listEmployeeNew == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpPeriodWiseDetails"); }
                }

                // Uses the DailyEmpHours SetEmpPayStructure, so ocDailyEmpHours must already
                // exist; GetEmpDetManAtt creates it before calling here.
                listEmpPayroll = ocDailyEmpHours.SetEmpPayStructure(listEmployeeNew, pStartDate, pEndDate);
                if (listEmpPayroll == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in SetEmpSchStructure"); }
                }

                // The comparison week is pStartDate - 7 to pStartDate - 1: a week starting on day
                // D is compared with D - 7 to D - 1.
                DateTime vPrevWeekStart = pStartDate.AddDays(-7);
                DateTime vPrevWeekEnd = vPrevWeekStart.AddDays(6);
                listEmpPayrollPrev = ocDailyEmpHours.SetEmpPayStructure(listEmployeeNew, vPrevWeekStart, vPrevWeekEnd);
                if (listEmpPayrollPrev == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in SetEmpSchStructure"); }
                }

                string vEmpPayrollJson = CreateEmpForManAttJsonNew(listEmpPayroll,listEmpPayrollPrev, pStartDate, pEndDate, pBranchId);
                if (vEmpPayrollJson == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in LoadSchXML"); }
                }
                return vEmpPayrollJson;
            }
            catch (Exception exc)
            {
                ErrorFlag = true;
                ErrorLog = "EmployeeViewManAtt  : " + exc.Message;
                return null;
            }

        }

        /// <summary>
        /// Builds the day-level view for one employee: the employee query, the pay structure for
        /// pStartDate to pEndDate, then CreateEmpDayForManAttJsonNew. Returns null with ErrorLog
        /// set on failure.
        /// </summary>
        private string EmployeeViewManAttDay(int pEmpId, int pBranchId, string pUserId, DateTime pStartDate, DateTime pEndDate)
        {

            try
            {
                ClearErrors();
                ocDepartment = new Department(cAccountId);
                listEmployeeNew = GetEmpPeriodWiseDetails(pEmpId, Convert.ToInt32(pUserId), pStartDate, pEndDate);
                if (listEmployeeNew == null)
                {
                    if (ocDepartment.ErrorFlag) { throw new Exception(ocDepartment.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpPeriodWiseDetails"); }
                }

                listEmpPayroll = ocDailyEmpHours.SetEmpPayStructure(listEmployeeNew, pStartDate, pEndDate);
                if (listEmpPayroll == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in SetEmpSchStructure"); }
                }
                string vEmpPayrollJson = CreateEmpDayForManAttJsonNew(listEmpPayroll, pStartDate, pEndDate, pBranchId);
                if (vEmpPayrollJson == null)
                {
                    if (ErrorFlag) { throw new Exception(ErrorLog); }
                    else { throw new Exception("Unknown Exception in LoadSchXML"); }
                }
                return vEmpPayrollJson;
            }
            catch (Exception exc)
            {
                ErrorFlag = true;
                ErrorLog = "EmployeeViewManAttDay  : " + exc.Message;
                return null;
            }

        }

        /// <summary>
        /// Single-employee variant that reads GetEmpManAttHrs for pEmpId over the period; an empty
        /// table gives an empty list, not null. Besides building EmployeeI objects it writes cJRId
        /// and cPayRate for each row, so they end up with the last row's values. It leaves
        /// Personal.MiddleName and the Pay fields unset, and its callers pass its results to
        /// ocDailyEmpHours.SetEmpPayStructure.
        /// </summary>
        public List<EmployeeI> GetEmpPeriodWiseDetails(int pEmpId, Int32 pUserId, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                ClearErrors();
                listEmployeeNew = new List<EmployeeI>();
                DataTable dt;
                dt = objdatahelper.GetEmpManAttHrs(pEmpId, pStartDate, pEndDate, pUserId);
                if (dt == null)
                {
                    if (objdatahelper.ErrorFlag) { throw new Exception(objdatahelper.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmployeesPeriodWise"); }
                }

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        EmployeeI ocEmployee = new EmployeeI(cAccountId);
                        ocEmployee.SetWorkOn();
                        ocEmployee.SetPersonalOn();
                        ocEmployee.SetJobRoleOn();
                        ocEmployee.SetLeaverOn();
                        ocEmployee.SetEmpImageOn();
                        ocEmployee.EmpId = Convert.ToInt32(dr["EmpId"]);
                        ocEmployee.EmpWork.EmpCode.vValue = dr["EmpCode"].ToString();
                        ocEmployee.Personal.FirstName.vValue = dr["FirstName"].ToString();
                        ocEmployee.Personal.LastName.vValue = dr["LastName"].ToString();
                        ocEmployee.BranchId = Convert.ToInt32(dr["BranchId"]);
                        ocEmployee.BranchName = dr["BranchName"].ToString();
                        ocEmployee.Personal.DOB.vValue = Convert.ToDateTime(dr["DOB"]);
                        ocEmployee.EmpWork.DOJ.vValue = Convert.ToDateTime(dr["DOJ"]);
                        ocEmployee.EmployeeImage.EmpImage.vValue = dr["Photo"].ToString();
                        cJRId = Convert.ToInt32(dr["JobRoleId"]);
                        cPayRate = Convert.ToDouble(dr["PayRate"]);

                        ocEmployee.Personal.Age.vValue = Convert.ToInt32(dr["Age"]);
                        ocEmployee.CategoryLetter = dr["CategoryLetter"].ToString();
                        ocEmployee.ContractMinutes = Convert.ToDouble(dr["ContractHours"]) * 60;
                        ocEmployee.ContractHours = Convert.ToDouble(dr["ContractHours"]);
                        ocEmployee.EndTime = dr["JobRoleName"].ToString();


                        listEmployeeNew.Add(ocEmployee);
                    }
                }
                return listEmployeeNew;
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPeriodWiseDetails :" + exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Applies MAData hour changes and returns a reply string: "1" for applied changes, the
        /// no-changes text, the locked text for vFlag 6, or an empty string with ErrorFlag set.
        /// LeaveData is read only to tell whether anything was sent.
        /// </summary>
        public string ProcessForSave(string pScheduleJSON, Int32 pUserId, Int32 pJRId, Int32 pModeId, string pFuncId, Int32 pBranchId)
        {
            try
            {

                bool vRetVal = true;
                if (vRetVal == true)
                {
                    string vResult = string.Empty;
                    string vWeekAmtHr = string.Empty;
                    string vLeaveData = string.Empty;
                    string vMAData = string.Empty;

                    JsonObject importManAtt = JsonConvert.Import<JsonObject>(pScheduleJSON.ToString());
                    if (importManAtt.Contains("MAData"))
                    {
                        vMAData = importManAtt["MAData"].ToString();
                    }
                    if (importManAtt.Contains("LeaveData"))
                    {
                        vLeaveData = importManAtt["LeaveData"].ToString();
                    }

                    // When both parts are empty or absent, the no-changes reply is returned before
                    // anything is written.
                    if (vMAData == string.Empty && vLeaveData == string.Empty)
                    {
                        return "No changes has been made";
                    }
                    else
                    {

                        // When only LeaveData is present, ProcessHours is skipped and vFlag keeps
                        // its value from an earlier call on this instance. On a new instance that
                        // value is 0, which falls through to the final "1".
                        if (vMAData != string.Empty)
                        {
                            vResult = ProcessHours(vMAData, pUserId, pJRId, pModeId, pFuncId, pBranchId);
                            if (vResult == string.Empty)
                            {
                                // ProcessHours returns an empty string only on failure; the
                                // message it set is rethrown so the catch below reports it with
                                // this method's prefix.
                                if (vErrorFlag) { throw new Exception(vErrorLog); }
                            }
                        }

                        //Successfully added / deleted / changed Work Hours
                        if (vFlag == Convert.ToInt32(ProcessMode.AddHours) || vFlag == Convert.ToInt32(ProcessMode.DeleteHours) || vFlag == Convert.ToInt32(ProcessMode.LeaveAdd) || vFlag == Convert.ToInt32(ProcessMode.LeaveDelete))
                        {
                            return "1";
                        }
                        else if (vFlag == Convert.ToInt32(ProcessMode.NoChanges))
                        {
                            return "No changes has been made";
                        }
                        else if (vFlag == 6)
                        {
                            return "Schedule is locked for this time period";
                        }
                        else
                        {
                            if (vErrorFlag)
                            {
                                throw new Exception(vErrorLog);
                            }
                            else
                            {
                                if (vFlag == Convert.ToInt32(ProcessMode.Default))
                                {
                                    // In Default mode, a reply that is not empty and not "1", "2"
                                    // or "5" is passed back to the caller as is.
                                    if (vResult != string.Empty && vResult != "5" && vResult != "1" && vResult != "2")
                                    {
                                        return vResult;
                                    }

                                    if (vWeekAmtHr != string.Empty && vWeekAmtHr != "5")
                                    {
                                        return vWeekAmtHr;
                                    }
                                }
                            }
                        }
                        return "1";
                    }
                }

                else
                {
                    return "Access Denided";
                }

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "ProcessForSave  : " + exc.Message;
                return "";
            }

        }

        /// <summary>
        /// Splits the change set into Delete and Add arrays, applies the deletes first and then the
        /// adds, both through AddUpdateWeeklyManualHours. Returns the resulting ProcessMode code as
        /// text, or an empty string with ErrorFlag set. When a step fails, the raw payload is
        /// appended to the daily log file by StoreJson before the exception is raised.
        /// </summary>
        public string ProcessHours(string pShiftJSON, Int32 pUserId, Int32 pJRId, Int32 pModeId, string pFuncId, Int32 pBranchId)
        {


            #region Process

            try
            {
                ClearErrors();
                JsonObject importchng = JsonConvert.Import<JsonObject>(pShiftJSON.ToString());
                string cdel = string.Empty;
                string cadd = string.Empty;
                if (importchng.Contains("Delete"))
                {
                    cdel = importchng["Delete"].ToString();
                }
                if (importchng.Contains("Add"))
                {
                    cadd = importchng["Add"].ToString();
                }

                // Both arrays are parsed before any write, so malformed JSON in either one stops
                // the call with nothing written.
                JsonArray deleteshiftlist = JsonConvert.Import<JsonArray>(cdel);
                JsonArray addshiftlist = JsonConvert.Import<JsonArray>(cadd);


                if (deleteshiftlist.Length > 0)
                {
                    bool retvalue = SetDeletePayJSON(deleteshiftlist, pUserId, pBranchId, pJRId);

                    if (retvalue == false)
                    {
                        if (vErrorFlag)
                        {
                            // StoreJson runs before ErrorLog is read. If the log write itself
                            // fails it replaces vErrorLog, and the thrown message is then the
                            // StoreJson error.
                            StoreJson(pShiftJSON);
                            throw new Exception(ErrorLog);
                        }
                        else
                        {
                            StoreJson(pShiftJSON);
                            throw new Exception("Unknown Exception in SetDeleteShiftJSON");
                        }

                    }
                    vFlag = Convert.ToInt32(ProcessMode.DeleteHours);
                }

                if (addshiftlist.Length > 0)
                {
                    bool retvalue = SetSavePayJSON(addshiftlist, pBranchId, pJRId, pUserId);
                    if (retvalue == false)
                    {
                        if (vErrorFlag)
                        {
                            StoreJson(pShiftJSON);
                            throw new Exception(ErrorLog);
                        }
                        else
                        {
                            StoreJson(pShiftJSON);
                            throw new Exception("Unknown Exception in SetSaveShiftJSON");
                        }

                    }
                    vFlag = Convert.ToInt32(ProcessMode.AddHours);
                }
                // Only a payload with both arrays empty is marked NoChanges; any processed array
                // has already set vFlag above.
                if (addshiftlist.Length == 0 && deleteshiftlist.Length == 0)
                {
                    vFlag = Convert.ToInt32(ProcessMode.NoChanges);
                }

                return vFlag.ToString();
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "ProcessShift  : " + exc.Message;
                return string.Empty;
            }
            #endregion



        }


        /// <summary>
        /// Appends one line per call to a text file named with the current day as yyyyMMdd. The
        /// line holds the account id, the payload and the local time as yyyy-MM-dd HH:mm:ss,
        /// separated by "  _  ", so account 12 gives "12  _  {payload}  _  " followed by the time.
        /// Returns "True", or an empty string with the error flag and log set.
        /// </summary>
        private string StoreJson(string pShiftJson)
        {
            try
            {
                string filepath = "C:\\Error_Log\\PayrollHoursJson" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

                // An existing file is appended to and a missing one is created, so each day's
                // calls go to a new file.
                if (File.Exists(filepath))
                {
                    StreamWriter sw = File.AppendText(filepath);
                    sw.WriteLine(cAccountId + "  _  " + pShiftJson + "  _  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sw.Close();
                    return "True";
                }
                else
                {
                    StreamWriter sw = File.CreateText(filepath);
                    sw.WriteLine(cAccountId + "  _  " + pShiftJson + "  _  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sw.Close();
                    return "True";
                }

            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "StoreJson : " + exc.Message;
                return string.Empty;
            }

        }

        #endregion

        #region Private Functions


        /// <summary>
        /// Sends each item of the Delete array to AddUpdateWeeklyManualHours with the employee,
        /// hours, rate, flag and period it carries, plus the job role, branch and user passed in.
        /// SetSavePayJSON makes the same helper call for the Add array. Returns true after all
        /// items, or false with vErrorLog set at the first failure, by which point earlier items
        /// have already been sent.
        /// </summary>
        private bool SetDeletePayJSON(JsonArray pShiftData, Int32 pUpdatedBy, Int32 pBranchId, int pJRId)
        {
            try
            {
                ClearErrors();
                double pHours = 0;
                double pRate = 0;
                int pEmpId = 0;
                int pFlag = 0;
                DateTime pFromDate = new DateTime(1900, 1, 1);
                DateTime pToDate = new DateTime(1900, 1, 1);

                // Item values are declared outside the loop, so an item missing a key keeps the
                // previous item's value. Empty text gives 0 or the default date above, text such
                // as "7.5" in EmpId or Flag makes Convert.ToInt32 throw, and dates are parsed with
                // the server's current culture.
                foreach (JsonObject jsondata in pShiftData)
                {

                    bool exists1 = jsondata.Contains("EmpId");
                    if (exists1)
                    {
                        pEmpId = (jsondata["EmpId"].ToString()) == "" ? 0 : Convert.ToInt32(jsondata["EmpId"].ToString());
                    }
                    bool exists2 = jsondata.Contains("Hours");
                    if (exists2)
                    {
                        pHours = (jsondata["Hours"].ToString()) == "" ? 0 : Convert.ToDouble(jsondata["Hours"].ToString());
                    }
                    bool exists3 = jsondata.Contains("Rate");
                    if (exists3)
                    {
                        pRate = (jsondata["Rate"].ToString()) == "" ? 0 : Convert.ToDouble(jsondata["Rate"].ToString());
                    }
                    bool exists4 = jsondata.Contains("FromDate");
                    if (exists4)
                    {
                        pFromDate = (jsondata["FromDate"].ToString()) == "" ? new DateTime(1900, 1, 1) : Convert.ToDateTime(jsondata["FromDate"].ToString());
                    }
                    bool exists5 = jsondata.Contains("ToDate");
                    if (exists5)
                    {
                        pToDate = (jsondata["ToDate"].ToString()) == "" ? new DateTime(1900, 1, 1) : Convert.ToDateTime(jsondata["ToDate"].ToString());
                    }
                    bool exists6 = jsondata.Contains("Flag");
                    if (exists6)
                    {
                        pFlag = (jsondata["Flag"].ToString()) == "" ? 0 : Convert.ToInt32(jsondata["Flag"].ToString());
                    }

                bool result = objdatahelper.AddUpdateWeeklyManualHours(pEmpId, pHours, pRate, pFlag, pJRId, pBranchId, pFromDate, pToDate, pUpdatedBy);
                if (result == false)
                {
                    if (objdatahelper.ErrorFlag) { throw new Exception(objdatahelper.ErrorLog); }
                    else { throw new Exception("Unknown Exception in AddUpdateWeeklyManualHours"); }
                }
                }

                return true;
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "SetDeleteShiftJSON : " + exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Same item reading and helper call as SetDeletePayJSON, for the Add array. The parameters
        /// come in a different order (branch, job role, user), but the same values reach
        /// AddUpdateWeeklyManualHours.
        /// </summary>
        private bool SetSavePayJSON(JsonArray pAddShift, int pBranchId, int pJRId, Int32 pUserId)
        {
            try
            {
                ClearErrors();

                double pHours = 0;
                double pRate = 0;
                int pEmpId = 0;
                int pFlag = 0;
                DateTime pFromDate = new DateTime(1900, 1, 1);
                DateTime pToDate = new DateTime(1900, 1, 1);

                foreach (JsonObject jsondata in pAddShift)
                {

                    bool exists1 = jsondata.Contains("EmpId");
                    if (exists1)
                    {
                        pEmpId = (jsondata["EmpId"].ToString()) == "" ? 0 : Convert.ToInt32(jsondata["EmpId"].ToString());
                    }
                    bool exists2 = jsondata.Contains("Hours");
                    if (exists2)
                    {
                        pHours = (jsondata["Hours"].ToString()) == "" ? 0 : Convert.ToDouble(jsondata["Hours"].ToString());
                    }
                    bool exists3 = jsondata.Contains("Rate");
                    if (exists3)
                    {
                        pRate = (jsondata["Rate"].ToString()) == "" ? 0 : Convert.ToDouble(jsondata["Rate"].ToString());
                    }
                    bool exists4 = jsondata.Contains("FromDate");
                    if (exists4)
                    {
                        pFromDate = (jsondata["FromDate"].ToString()) == "" ? new DateTime(1900, 1, 1) : Convert.ToDateTime(jsondata["FromDate"].ToString());
                    }
                    bool exists5 = jsondata.Contains("ToDate");
                    if (exists5)
                    {
                        pToDate = (jsondata["ToDate"].ToString()) == "" ? new DateTime(1900, 1, 1) : Convert.ToDateTime(jsondata["ToDate"].ToString());
                    }
                    bool exists6 = jsondata.Contains("Flag");
                    if (exists6)
                    {
                        pFlag = (jsondata["Flag"].ToString()) == "" ? 0 : Convert.ToInt32(jsondata["Flag"].ToString());
                    }
                bool result = objdatahelper.AddUpdateWeeklyManualHours(pEmpId, pHours, pRate, pFlag, pJRId, pBranchId, pFromDate, pToDate, pUserId);
                if (result == false)
                {
                    if (objdatahelper.ErrorFlag) { throw new Exception(objdatahelper.ErrorLog); }
                    else { throw new Exception("Unknown Exception in AddUpdateWeeklyManualHours"); }
                }
                }

                return true;
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "SetSavePayJSON : " + exc.Message;
                return false;
            }
        }


        /// <summary>
        /// Builds one EmployeePayroll per EmployeeI for the period, in list order; a null list
        /// gives an empty list. It reads the job role id back from Personal.MiddleName, so it
        /// expects employees from the ten-argument GetEmpPeriodWiseDetails, which stores the id
        /// there.
        /// </summary>
        public List<EmployeePayroll> SetEmpPayStructure(List<EmployeeI> plistEmployeeNew, DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                ClearErrors();
                listEmpPayroll = new List<EmployeePayroll>();

                if (plistEmployeeNew != null)
                {
                    foreach (EmployeeI pItemEmployee in plistEmployeeNew)
                    {

                        EmployeePayroll pItemEmpPayRoll = new EmployeePayroll(cAccountId);
                        pItemEmpPayRoll.cJobroleId = Convert.ToInt32(pItemEmployee.Personal.MiddleName.vValue);
                        bool result = pItemEmpPayRoll.SetEmpPayroll(pItemEmployee, pStartDate, pEndDate);
                        // Pay rate and pay pattern are assigned after SetEmpPayroll, so these
                        // values from the employee are the ones later read for PayRate, PayFreq
                        // and IsDisable.
                        pItemEmpPayRoll.cPayRate = pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayRate.vValue;
                        pItemEmpPayRoll.cPayPattern_Id = pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayPatternId.vValue;
                        // A false result throws only if the payroll object set its ErrorFlag;
                        // otherwise the item is still added to the list.
                        if (result == false)
                        {
                            if (pItemEmpPayRoll.ErrorFlag) { throw new Exception(pItemEmpPayRoll.ErrorLog); }
                        }
                        listEmpPayroll.Add(pItemEmpPayRoll);

                    }
                }
                return listEmpPayroll;
            }
            catch (Exception exc)
            {
                vErrorFlag = true;
                vErrorLog = "SetEmpPayStructure : " + exc.Message;
                return null;
            }
        }

        #endregion

    }




}
