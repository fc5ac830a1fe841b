/*
 * Turns one account's payroll data into JSON strings for a quick-process payroll screen: period
 * headers, employee hours grids, per-employee payment and deduction breakdowns, pay calendar lists
 * and tax years. It also has a save call that forwards edited pay lines. Helper objects built in
 * the constructor return DataTables. Their rows are copied into nested Dictionary and List
 * structures and exported through Jayrock's JsonConvert in giveJson. Failures follow a
 * flag-and-log pattern: methods catch their own exceptions, set ErrorFlag and a prefixed ErrorLog,
 * and return null, an empty string or false. Callers therefore test the return value first and
 * then the flag.
 */
namespace GaldaLia {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Jayrock.Json.Conversion;
    
    public class QuickProcess_Json {
        
        /// <summary>
        /// Status codes compared as integers. GetEmpPayrollHours turns the first three values (0,
        /// 1, 2) into a comma list for its employee filter. An EmpStatus of 0 makes the payment
        /// builders replace EmpCode with the value returned by
        /// GetOldEmpCodeFromEmpDeActiveChangeLog.
        /// </summary>
        public enum EmployeeStatus {
            
            Deactive = 0,
            
            Active = 1,
            
            Suspend = 2,
            
            Pending = 3,
            
            Decline = 4,
            
            Incomplete = 5,
            
            Delete = 6,
            
            OnLeave = 7,
        }
        
        /// <summary>
        /// Set true by most catch blocks in this class. Several methods read it right after calling
        /// a sibling method, to tell a real failure apart from an empty result.
        /// </summary>
        private bool vErrorFlag;
        
        /// <summary>
        /// Holds the message of the most recent failure as a chain of method prefixes, for example
        /// GetWeekMonthNoJson :-GetWeekMonthNo :-GetWeekMonthNoFromPayCal :- followed by the
        /// helper's own log text.
        /// </summary>
        private string vErrorLog;
        
        /// <summary>
        /// The public setter lets callers force or reset the flag between calls. ClearErrors resets
        /// the flag and the log together.
        /// </summary>
        public bool ErrorFlag {
            get {
                return this.vErrorFlag;
            }
            set {
                this.vErrorFlag = value;
            }
        }
        
        public string ErrorLog {
            get {
                return this.vErrorLog;
            }
            set {
                this.vErrorLog = value;
            }
        }
        
        /// <summary>
        /// Most public entry points call this first, so a flag left over from an earlier failed
        /// call on the same instance is not read as a failure of the current call. Nested members
        /// such as GetWeekMonthNoFromPayCal clear it again on entry, so a caller should read the
        /// flag right after the call it is checking.
        /// </summary>
        public void ClearErrors() {
            this.vErrorFlag = false;
            this.vErrorLog = string.Empty;
        }
        
        /// <summary>
        /// Account key passed to every helper constructor and sent with each ObjError log entry.
        /// </summary>
        private int cAccountId;
        
        private SystemParameter.SystemParam ObjSysPara = null;
        
        private Employees.Employee ObjEmp = null;
        
        private DateTime cpFromDate;
        
        private DateTime cpToDate;
        
        private Common.clsComman objCommon;
        
        /// <summary>
        /// Records messages tagged with the account id. It is used in several catch blocks and, in
        /// GetEmpPayrollHoursJson, to trace the period id, dates and period number on every call.
        /// </summary>
        private ErrorHandler.ErrorHandlerClass ObjError = new ErrorHandler.ErrorHandlerClass();
        
        private Systems.UserManagement ocUserManage = null;
        
        /// <summary>
        /// Data source for the older method family (SetPayRollHrAmtData, GetEmpPaymentsXML,
        /// SetPayrollHeaderData). The methods whose names end in New read from ocComm, ocPayDed and
        /// ocPayDedDb instead.
        /// </summary>
        private CreateJsonDataHelper objdatahelper = null;
        
        /// <summary>
        /// Period start and end, filled by GetEmpPayrollHoursJson from the last row of the period
        /// table. When that table has no rows, they stay at DateTime.MinValue or keep the values
        /// from a previous call on this instance.
        /// </summary>
        public DateTime cFromDate;
        
        public DateTime cToDate;
        
        private Payroll.DailyEmpHours ocDailyEmpHours = null;
        
        private Payroll.Payroll ocPayroll = null;
        
        private Payroll.PayrollDBHelper ocPayrolldb = null;
        
        /// <summary>
        /// Shared helper for the newer methods. Header data, element groups, currency, the
        /// previous-period check, salary elements and the earlier employee code all come from it.
        /// </summary>
        private Payroll.Common ocComm = null;
        
        private Payroll.PaymentDeduction ocPayDed = null;
        
        private Payroll.PayDedDBHelper ocPayDedDb = null;
        
        private Payroll.QuickProcess ocQuick = null;
        
        private ACLI.Acl ocACLclass = null;
        
        private Organization.Department ocDepartment = null;
        
        private Organization.Company ocCompany = null;
        
        private Systems.System ocSystem = null;
        
        /// <summary>
        /// Creates the helpers, each given the same account id, and keeps them for the life of the
        /// instance. Each helper has its own ErrorFlag and ErrorLog, which the methods below
        /// inspect after a failed call to build their own message.
        /// </summary>
        public QuickProcess_Json(int AccountId) {
            this.cAccountId = AccountId;
            this.objdatahelper = new CreateJsonDataHelper(AccountId);
            this.ocPayroll = new Payroll.Payroll(AccountId);
            this.ocPayrolldb = new Payroll.PayrollDBHelper(AccountId);
            this.ocQuick = new Payroll.QuickProcess(AccountId);
            this.ocCompany = new Organization.Company(AccountId);
            this.ocSystem = new Systems.System(AccountId);
            this.ocComm = new Payroll.Common(AccountId);
            this.ocPayDed = new Payroll.PaymentDeduction(AccountId);
            this.ocPayDedDb = new Payroll.PayDedDBHelper(AccountId);
        }
        
        /// <summary>
        /// Cached result of GetWeekMonthJsonFromPaycal; no other method in this class writes it.
        /// </summary>
        private string vJsonData;
        
        public string JsonData {
            get {
                return this.vJsonData;
            }
            set {
                this.vJsonData = value;
            }
        }
        
        /// <summary>
        /// Adds hour and amount keys for Basic, OT, Holiday and Premium from one employee row to
        /// EmpDic. When cHrAmt is 2, it also saves each element that has hours through
        /// AddUpdatePayDeduction with record id 0. Each section maps the element name to an id,
        /// picks the week or month number with SetWMNoByPayPattern, and overwrites the cAmt
        /// argument with the row's amount. EmpDic must not already hold any of these keys, since
        /// Add throws on duplicates. On failure, keys already added and elements already saved stay
        /// in place, and false is returned.
        /// </summary>
        public bool SetPayRollHrAmtData(ref System.Collections.Generic.Dictionary<string, object> EmpDic, System.Data.DataRow dr, int cWeekNo, int cMonthNo, int vvWeekNo, int vvMonthNo, int vPayPatternId, int vvPeriodId, double cAmt, int cHrAmt, int vMW, int vIEmpId, double cRate, int cInUse, int vUserId, double vOTPR, double vHolPR, string ptaxyear) {
            try {
                this.ClearErrors();
                // An empty Basic_Hr is copied as an empty string, whereas the other hour columns
                // below fall back to "0". An empty cell here also skips the Basic save.
                if ((dr["Basic_Hr"].ToString() == "")) {
                    EmpDic.Add("Basic_Hr", dr["Basic_Hr"].ToString());
                }
                else {
                    // Hours are formatted with two decimals in the current culture, so 37.5
                    // becomes "37.50". The week/month call below rewrites cWeekNo and cMonthNo:
                    // with vvWeekNo 12 and vvMonthNo 3, pattern 4 yields week 0 and month 3, and
                    // patterns 1 to 3 yield week 12 and month 0.
                    double vBasicHrs = System.Convert.ToDouble(dr["Basic_Hr"]);
                    EmpDic.Add("Basic_Hr", vBasicHrs.ToString("0.00"));
                    int vPayElementId = this.objdatahelper.GetIdFromElement("Basic");
                    bool retval = this.SetWMNoByPayPattern(vPayPatternId, ref cWeekNo, ref cMonthNo, vvWeekNo, vvMonthNo);
                    cAmt = System.Convert.ToDouble(dr["Basic_Amt"]);
                    // Only flag value 2 writes to the database; any other value just fills the
                    // dictionary. Basic is saved with cRate as its rate and hours from the row.
                    if ((cHrAmt == 2)) {
                        bool vOK = this.objdatahelper.AddUpdatePayDeduction(vIEmpId, vvPeriodId, vPayElementId, vBasicHrs, cRate, cInUse, vUserId, 0, cWeekNo, cMonthNo, cAmt, vMW, ptaxyear);
                        // Uses the helper's own error text, and falls back to a generic message
                        // only when the helper did not flag an error.
                        if ((vOK == false)) {
                            if ((this.objdatahelper.ErrorFlag == true)) {
                                throw new Exception(this.objdatahelper.ErrorLog);
                            }
                            else {
                                throw new Exception("Unknown Exception in AddUpdatePayDeduction");
                            }
                        }
                    }
                }
                // Basic_Amt uses the default number format, so 125.5 is sent as "125.5". The OT,
                // Holiday and Premium amounts use "0.00" and would give "125.50".
                if ((dr["Basic_Amt"].ToString() == "")) {
                    EmpDic.Add("Basic_Amt", "0");
                }
                else {
                    EmpDic.Add("Basic_Amt", System.Convert.ToDouble(dr["Basic_Amt"]).ToString());
                }
                if ((dr["OT_Hr"].ToString() == "")) {
                    EmpDic.Add("OT_Hr", "0");
                }
                else {
                    // Overtime follows the same steps as Basic but saves with vOTPR as the rate.
                    // An OT_Hr value without an OT_Amt value throws in the amount conversion.
                    double vOTHrs = System.Convert.ToDouble(dr["OT_Hr"]);
                    EmpDic.Add("OT_Hr", vOTHrs.ToString("0.00"));
                    int vPayElementId = this.objdatahelper.GetIdFromElement("Over Time");
                    bool retval = this.SetWMNoByPayPattern(vPayPatternId, ref cWeekNo, ref cMonthNo, vvWeekNo, vvMonthNo);
                    cAmt = System.Convert.ToDouble(dr["OT_Amt"]);
                    if ((cHrAmt == 2)) {
                        bool vOK = this.objdatahelper.AddUpdatePayDeduction(vIEmpId, vvPeriodId, vPayElementId, vOTHrs, vOTPR, cInUse, vUserId, 0, cWeekNo, cMonthNo, cAmt, vMW, ptaxyear);
                        if ((vOK == false)) {
                            if ((this.objdatahelper.ErrorFlag == true)) {
                                throw new Exception(this.objdatahelper.ErrorLog);
                            }
                            else {
                                throw new Exception("Unknown Exception in AddUpdatePayDeduction");
                            }
                        }
                    }
                }
                // An empty OT_Amt only reaches this branch when OT_Hr was empty as well, because a
                // filled OT_Hr with an empty amount has already thrown above.
                if ((dr["OT_Amt"].ToString() == "")) {
                    EmpDic.Add("OT_Amt", "0");
                }
                else {
                    EmpDic.Add("OT_Amt", System.Convert.ToDouble(dr["OT_Amt"]).ToString("0.00"));
                }
                if ((dr["Holiday_Hr"].ToString() == "")) {
                    EmpDic.Add("Holiday_Hr", "0");
                }
                else {
                    // Holiday hours are saved with vHolPR as the rate, otherwise following the
                    // same steps and amount rule as Basic.
                    double vHolHrs = System.Convert.ToDouble(dr["Holiday_Hr"]);
                    EmpDic.Add("Holiday_Hr", vHolHrs.ToString("0.00"));
                    int vPayElementId = this.objdatahelper.GetIdFromElement("Holiday");
                    bool retval = this.SetWMNoByPayPattern(vPayPatternId, ref cWeekNo, ref cMonthNo, vvWeekNo, vvMonthNo);
                    cAmt = System.Convert.ToDouble(dr["Holiday_Amt"]);
                    if ((cHrAmt == 2)) {
                        bool vOK = this.objdatahelper.AddUpdatePayDeduction(vIEmpId, vvPeriodId, vPayElementId, vHolHrs, vHolPR, cInUse, vUserId, 0, cWeekNo, cMonthNo, cAmt, vMW, ptaxyear);
                        if ((vOK == false)) {
                            if ((this.objdatahelper.ErrorFlag == true)) {
                                throw new Exception(this.objdatahelper.ErrorLog);
                            }
                            else {
                                throw new Exception("Unknown Exception in AddUpdatePayDeduction");
                            }
                        }
                    }
                }
                if ((dr["Holiday_Amt"].ToString() == "")) {
                    EmpDic.Add("Holiday_Amt", "0");
                }
                else {
                    EmpDic.Add("Holiday_Amt", System.Convert.ToDouble(dr["Holiday_Amt"]).ToString("0.00"));
                }
                if ((dr["Premium_Hr"].ToString() == "")) {
                    EmpDic.Add("Premium_Hr", "0");
                }
                else {
                    // Premium hours are saved with cRate, the same rate passed in for Basic.
                    double vPremHrs = System.Convert.ToDouble(dr["Premium_Hr"]);
                    EmpDic.Add("Premium_Hr", vPremHrs.ToString("0.00"));
                    int vPayElementId = this.objdatahelper.GetIdFromElement("Premium hour");
                    bool retval = this.SetWMNoByPayPattern(vPayPatternId, ref cWeekNo, ref cMonthNo, vvWeekNo, vvMonthNo);
                    cAmt = System.Convert.ToDouble(dr["Premium_Amt"]);
                    if ((cHrAmt == 2)) {
                        bool vOK = this.objdatahelper.AddUpdatePayDeduction(vIEmpId, vvPeriodId, vPayElementId, vPremHrs, cRate, cInUse, vUserId, 0, cWeekNo, cMonthNo, cAmt, vMW, ptaxyear);
                        if ((vOK == false)) {
                            if ((this.objdatahelper.ErrorFlag == true)) {
                                throw new Exception(this.objdatahelper.ErrorLog);
                            }
                            else {
                                throw new Exception("Unknown Exception in AddUpdatePayDeduction");
                            }
                        }
                    }
                }
                if ((dr["Premium_Amt"].ToString() == "")) {
                    EmpDic.Add("Premium_Amt", "0");
                }
                else {
                    EmpDic.Add("Premium_Amt", System.Convert.ToDouble(dr["Premium_Amt"]).ToString("0.00"));
                }
                return true;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetPayrollHeaderData :-" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Derives an hourly rate. For fixed pay (isFixed 1), vPayRate is copied to cWeekly and
        /// vContractHours is scaled by pattern: 1 keeps it, 2 doubles it, 3 multiplies it by 4, 4
        /// by 4.3, and any other id leaves it. The rate is cWeekly divided by the scaled hours.
        /// Example: 2580 with 40 hours and pattern 4 gives 172 hours and a rate of 15. For any
        /// other isFixed, cRate is vPayRate and cWeekly and the hours are untouched.
        /// </summary>
        public bool SetRateByPayType(int isFixed, int vPayPatternId, ref double vContractHours, ref double cWeekly, ref double cRate, double vPayRate) {
            try {
                if ((isFixed == 1)) {
                    cWeekly = vPayRate;
                    // Pattern 1 leaves hours as given. Because vContractHours is passed by ref,
                    // the caller receives the scaled value, so calling this twice on the same
                    // variable scales it twice.
                    if ((vPayPatternId == 1)) {
                    }
                    else {
                        if ((vPayPatternId == 2)) {
                            vContractHours = (vContractHours * 2);
                        }
                        else {
                            if ((vPayPatternId == 3)) {
                                vContractHours = (vContractHours * 4);
                            }
                            else {
                                if ((vPayPatternId == 4)) {
                                    vContractHours = (vContractHours * 4.3);
                                }
                            }
                        }
                    }
                    // Dividing by zero hours would produce infinity or NaN rather than throwing,
                    // so the rate falls back to the full amount instead.
                    if ((vContractHours == 0)) {
                        cRate = cWeekly;
                    }
                    else {
                        cRate = (cWeekly / vContractHours);
                    }
                }
                else {
                    cRate = vPayRate;
                }
                return true;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetRateByPayType :-" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Returns through its ref parameters the contracted hours scaled to the pay period and the
        /// counter to use. Patterns 1 to 3 multiply by 1, 2 and 4, use vvWeekNo, and set the month
        /// to 0. Pattern 4 multiplies by 4.3, uses vvMonthNo, and sets the week to 0. For any other
        /// id, vHours, vWeekNo and vMonthNo keep their incoming values. Example: 37.5 contracted
        /// hours with pattern 2 give vHours 75. The error prefix reads SetRateByPayType.
        /// </summary>
        public bool SetCTHoursAndWNo(int vPayPatternId, ref double vHours, double vContractHours, ref int vMonthNo, ref int vWeekNo, int vvWeekNo, int vvMonthNo) {
            try {
                if ((vPayPatternId == 1)) {
                    vHours = vContractHours;
                    vMonthNo = 0;
                    vWeekNo = vvWeekNo;
                }
                else {
                    if ((vPayPatternId == 2)) {
                        vHours = (vContractHours * 2);
                        vMonthNo = 0;
                        vWeekNo = vvWeekNo;
                    }
                    else {
                        if ((vPayPatternId == 3)) {
                            vHours = (vContractHours * 4);
                            vMonthNo = 0;
                            vWeekNo = vvWeekNo;
                        }
                        else {
                            if ((vPayPatternId == 4)) {
                                vHours = (vContractHours * 4.3);
                                vWeekNo = 0;
                                vMonthNo = vvMonthNo;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetRateByPayType :-" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Builds the status filter and asks objdatahelper for the employee hour rows for the given
        /// page, search, branch and period arguments. A null table becomes an error and null is
        /// returned; an empty table is returned as it is.
        /// </summary>
        private DataTable GetEmpPayrollHours(int vlimit, string vMode, string vSearchString, int vUserId, int vBranchId, int vPeriodId, int vPageNo, DateTime vFromDate, int vMW, DateTime vToDate, int ptaxyear) {
            try {
                this.ClearErrors();
                string vwhere = string.Empty;
                // Enum.GetValues returns the members in ascending value order, so the filter
                // string becomes "0,1,2" (Deactive, Active, Suspend). The first code is appended
                // without a leading comma.
                foreach (EmployeeStatus i in System.Enum.GetValues(typeof(EmployeeStatus))) {
                    if (((System.Convert.ToInt32(i) == System.Convert.ToInt32(EmployeeStatus.Deactive)) || (System.Convert.ToInt32(i) == System.Convert.ToInt32(EmployeeStatus.Active)) 
                                || (System.Convert.ToInt32(i) == System.Convert.ToInt32(EmployeeStatus.Suspend)))) {
                        if ((vwhere == string.Empty)) {
                            vwhere = (vwhere + System.Convert.ToInt32(i));
                        }
                        else {
                            vwhere = (vwhere + ("," + System.Convert.ToInt32(i)));
                        }
                    }
                }
                DataTable tblEmp = this.objdatahelper.GetEmpPayrollHours(vwhere, vlimit, vMode, vSearchString, vUserId, vBranchId, vFromDate, vPeriodId, vMW, vPageNo, vToDate, ptaxyear);
                if ((tblEmp == null)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(("DB_GetEmpPayrollHours :-" + this.objdatahelper.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpPayrollHours");
                    }
                }
                return tblEmp;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPayrollHours :- " + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Produces the pay calendar JSON for a duration flag and tax year and stores it in
        /// JsonData. Both steps are members of this class, so their failures are read from this
        /// instance's own flag and log. The final ErrorLog therefore nests three prefixes ahead of
        /// the helper's message.
        /// </summary>
        public string GetWeekMonthJsonFromPaycal(int pDurFlag, int pTaxYear) {
            try {
                this.ClearErrors();
                DataTable tblPeriod = this.GetWeekMonthNoFromPayCal(pDurFlag, pTaxYear);
                if ((tblPeriod == null)) {
                    if ((this.vErrorFlag == true)) {
                        throw new Exception(("GetWeekMonthNo :-" + this.vErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetWeekMonthNo");
                    }
                }
                string json = SetWeekMonthJson(tblPeriod);
                if ((json == null)) {
                    if ((this.vErrorFlag == true)) {
                        throw new Exception(("SetWeekMonthJson :-" + this.vErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in SetWeekMonthJson");
                    }
                }
                this.vJsonData = json;
                return this.vJsonData;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetWeekMonthNoJson :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Wrapper that turns a null calendar table from objdatahelper into an error carrying this
        /// method's prefix. An empty table passes through unchanged.
        /// </summary>
        private DataTable GetWeekMonthNoFromPayCal(int pDurFlag, int pTaxYear) {
            try {
                this.ClearErrors();
                DataTable tblPeriod = this.objdatahelper.GetPayCalenderDetails(pDurFlag, pTaxYear);
                if ((tblPeriod == null)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(this.objdatahelper.ErrorLog);
                    }
                    else {
                        throw new Exception("Unknown Exception in GetPayCalenderDetails");
                    }
                }
                return tblPeriod;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetWeekMonthNoFromPayCal :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Maps each calendar row to the strings PeriodId, FromDate, ToDate, WMNo, TaxYear and
        /// PayDate, and wraps the list as {"Data":[...]}; an empty table gives {"Data":[]}. Dates
        /// use the dd/MM/yyyy pattern, where the slash is the current culture's date separator. A
        /// DBNull date cell throws in Convert.ToDateTime, and the method returns null.
        /// </summary>
        private string SetWeekMonthJson(DataTable vtblPerioddata) {
            try {
                Dictionary<string, object> SortedList = new Dictionary<string, object>();
                if ((vtblPerioddata == null)) {
                    throw new Exception("Unknown Exception in SetWeekMonthJson");
                }
                List<Dictionary<string, string>> lst = new List<Dictionary<string, string>>();
                Dictionary<string, string> dictionarry = null;
                foreach (DataRow dr in vtblPerioddata.Rows) {
                    dictionarry = new Dictionary<string, string>();
                    dictionarry.Add("PeriodId", System.Convert.ToString(dr["PeriodId"]));
                    dictionarry.Add("FromDate", System.Convert.ToDateTime(dr["FromDate"]).ToString("dd/MM/yyyy"));
                    dictionarry.Add("ToDate", System.Convert.ToDateTime(dr["ToDate"]).ToString("dd/MM/yyyy"));
                    dictionarry.Add("WMNo", System.Convert.ToString(dr["WMNo"]));
                    dictionarry.Add("TaxYear", System.Convert.ToString(dr["TaxYear"]));
                    dictionarry.Add("PayDate", System.Convert.ToDateTime(dr["PayDate"]).ToString("dd/MM/yyyy"));
                    lst.Add(dictionarry);
                }
                SortedList.Add("Data", lst);
                return giveJson(SortedList);
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetWeekMonthJson :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Adds period header keys to PeriodDetail and returns the same dictionary, or null on
        /// failure with the keys added so far left in it. WeekNo and MonthNo are stored as
        /// integers, so they serialise as JSON numbers, unlike the strings used by
        /// SetPayrollHeaderDataNew. Branch -100 means all branches and adds no BranchCode. Any
        /// other id adds name, id and code from the first branch row, or nothing if no row comes
        /// back.
        /// </summary>
        public Dictionary<string, object> SetPayrollHeaderData(ref System.Collections.Generic.Dictionary<string, object> PeriodDetail, int vPeriodId, int vBranchId, int cHrAmt, int vMW, DateTime vFromDate, int ptaxyear) {
            try {
                // The pay date table is only checked for null; a null table aborts the header with
                // the helper's log as the message.
                DataTable tblWeeklyPayDate = this.objdatahelper.GetWeeklyPayDate(vPeriodId);
                if ((tblWeeklyPayDate == null)) {
                    throw new Exception(this.objdatahelper.ErrorLog);
                }
                int cWeekNo = 0;
                int cMonthNo = 0;
                DataTable tblwm = this.objdatahelper.GetWeekMonthNo(vPeriodId);
                if ((tblwm == null)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(this.objdatahelper.ErrorLog);
                    }
                }
                int vvWeekNo = 0;
                int vvMonthNo = 0;
                // Only the first week/month row is used. When no row comes back, the WeekNo,
                // MonthNo and TaxYear keys are left out.
                if ((tblwm.Rows.Count > 0)) {
                    vvWeekNo = System.Convert.ToInt32(tblwm.Rows[0]["WeekNo"]);
                    vvMonthNo = System.Convert.ToInt32(tblwm.Rows[0]["MonthNo"]);
                    PeriodDetail.Add("WeekNo", vvWeekNo);
                    PeriodDetail.Add("MonthNo", vvMonthNo);
                    PeriodDetail.Add("TaxYear", System.Convert.ToString(tblwm.Rows[0]["TaxYear"]));
                }
                if ((vBranchId == -100)) {
                    PeriodDetail.Add("BranchName", "AllBranch");
                    PeriodDetail.Add("BranchId", vBranchId.ToString());
                }
                else {
                    DataTable tblinfo = this.objdatahelper.GetInfoByBranchId(vBranchId);
                    if ((tblinfo == null)) {
                        if ((this.objdatahelper.ErrorFlag == true)) {
                            throw new Exception(this.objdatahelper.ErrorLog);
                        }
                        else {
                            throw new Exception("Unknown Exception in GetInfoByBranchId");
                        }
                    }
                    if ((tblinfo.Rows.Count > 0)) {
                        PeriodDetail.Add("BranchName", System.Convert.ToString(tblinfo.Rows[0]["BranchName"]));
                        PeriodDetail.Add("BranchId", vBranchId.ToString());
                        PeriodDetail.Add("BranchCode", System.Convert.ToString(tblinfo.Rows[0]["BranchCode"]));
                    }
                }
                // The cHrAmt argument is replaced by the flag read here, so the header always
                // records the stored setting rather than the caller's value.
                cHrAmt = this.objdatahelper.GetPayHourAmtFlag();
                string cCurCode = this.SetCurrency();
                if ((cCurCode == null)) {
                    throw new Exception(this.ErrorLog);
                }
                PeriodDetail.Add("PayHrAmtFlag", cHrAmt.ToString());
                PeriodDetail.Add("CurrCode", cCurCode);
                return PeriodDetail;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetPayrollHeaderData :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Chooses which period counter a pay line is stored against. Patterns 1, 2 and 3 use
        /// vvWeekNo and set the month to 0; pattern 4 uses vvMonthNo and sets the week to 0. Other
        /// ids leave both ref values unchanged, so the caller's previous values carry over.
        /// SetPayRollHrAmtData calls this before each AddUpdatePayDeduction.
        /// </summary>
        public bool SetWMNoByPayPattern(int vPayPatternId, ref int cWeekNo, ref int cMonthNo, int vvWeekNo, int vvMonthNo) {
            try {
                if ((vPayPatternId == 1)) {
                    cMonthNo = 0;
                    cWeekNo = vvWeekNo;
                }
                else {
                    if ((vPayPatternId == 2)) {
                        cMonthNo = 0;
                        cWeekNo = vvWeekNo;
                    }
                    else {
                        if ((vPayPatternId == 3)) {
                            cMonthNo = 0;
                            cWeekNo = vvWeekNo;
                        }
                        else {
                            if ((vPayPatternId == 4)) {
                                cWeekNo = 0;
                                cMonthNo = vvMonthNo;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetRateByPayType :-" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Builds one employee's period data from objdatahelper as a single JSON object. It holds
        /// the employee's columns plus PayHrAmtFlag, PaymentRate, CurrCode, LeaveDayHrFlag,
        /// TotalPayment, Payment, TotalDeduction and Deduction. PaymentMaster and DeductionMaster
        /// are added when those tables have rows. Any failure returns null, with the reason in
        /// ErrorLog under the GetEmpPaymentsXML prefix.
        /// </summary>
        public string GetEmpPaymentsXML(int pEmpId, int pPeriodId, int pWeekNo, int pMonthNo, int pFlag, string pTaxYear) {
            try {
                this.ClearErrors();
                List<Dictionary<string, object>> SortedListPayDeduction = new List<Dictionary<string, object>>();
                double cPayRate = 0;
                int cHrAmt = this.objdatahelper.GetPayHourAmtFlag();
                // A pay hour/amount flag of 0 is treated as failure and ends the call, using the
                // helper's log when it flagged an error.
                if ((cHrAmt == 0)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(("GetPayHourAmtFlag :- " + this.objdatahelper.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetPayHourAmtFlag");
                    }
                }
                // A status of 0 only counts as a failure when ocSystem raised its flag; otherwise
                // 0 is passed on as LeaveDayHrFlag.
                int isDb = this.ocSystem.getJRLeaveDayHourStatus(pEmpId);
                if ((isDb == 0)) {
                    if ((this.ocSystem.ErrorFlag == true)) {
                        throw new Exception(this.ocSystem.ErrorLog);
                    }
                }
                DataTable tblEmpRate = this.objdatahelper.GetEmployeeRate(pEmpId, pPeriodId, pFlag, pTaxYear);
                if ((tblEmpRate == null)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(this.objdatahelper.ErrorLog);
                    }
                }
                else {
                    if ((tblEmpRate.Rows.Count > 0)) {
                        int FixHour = 0;
                        double vPayRate = 0;
                        double vHour = 0;
                        // Derives PaymentRate with the same scaling as SetRateByPayType, using
                        // pFlag as the pattern; with several rate rows the last row wins. Example:
                        // FixHour 1, PayRate 600, ContractedHours 37.5 and pFlag 2 give 75 hours
                        // and a rate of 8. With FixHour 0, PayRate is used directly. With no rows,
                        // or a null table without a helper error, PaymentRate stays 0.
                        foreach (DataRow dr in tblEmpRate.Rows) {
                            FixHour = System.Convert.ToInt32(dr["FixHour"]);
                            vPayRate = System.Convert.ToDouble(dr["PayRate"]);
                            vHour = System.Convert.ToDouble(dr["ContractedHours"]);
                            if ((FixHour == 1)) {
                                double vWeekly = vPayRate;
                                if ((pFlag == 1)) {
                                }
                                else {
                                    if ((pFlag == 2)) {
                                        vHour = (vHour * 2);
                                    }
                                    else {
                                        if ((pFlag == 3)) {
                                            vHour = (vHour * 4);
                                        }
                                        else {
                                            if ((pFlag == 4)) {
                                                vHour = (vHour * 4.3);
                                            }
                                        }
                                    }
                                }
                                if ((vHour == 0)) {
                                    cPayRate = vWeekly;
                                }
                                else {
                                    cPayRate = (vWeekly / vHour);
                                }
                            }
                            else {
                                cPayRate = vPayRate;
                            }
                        }
                    }
                }
                DataTable tblPayrollPayment = this.objdatahelper.GetEmpPayments(pEmpId, pPeriodId, pMonthNo, pWeekNo, pFlag, pTaxYear);
                if ((tblPayrollPayment == null)) {
                    if ((this.vErrorFlag == true)) {
                        throw new Exception(("GetEmpPayments :- " + this.vErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpPayments");
                    }
                }
                System.Int32 vEmpStatus = -1;
                Dictionary<string, object> SortedList = new Dictionary<string, object>();
                DataTable tblEmp = this.objdatahelper.GetEmpDetails(pEmpId);
                if ((tblEmp == null)) {
                    throw new Exception(this.objdatahelper.ErrorLog);
                }
                // Copies each employee column as a string, skipping empty cells and the literal
                // text "01-01-1900". EmpStatus is read before the column loop, so the EmpCode
                // check works whatever the column order. For status 0, EmpCode is replaced by the
                // earlier code, or "0" when none is found. More than one employee row would repeat
                // keys and make Add throw.
                if ((tblEmp.Rows.Count > 0)) {
                    foreach (DataRow r in tblEmp.Rows) {
                        vEmpStatus = System.Convert.ToInt32(r["EmpStatus"]);
                        foreach (DataColumn d in tblEmp.Columns) {
                            if (r[d].ToString() != "" && r[d].ToString() != "01-01-1900") {
                                if (d.ColumnName == "EmpCode" && vEmpStatus == 0) {
                                    string vOldEmpCode = this.objdatahelper.GetOldEmpCodeFromEmpDeActiveChangeLog(pEmpId);
                                    if (vOldEmpCode == string.Empty || vOldEmpCode == null) {
                                        if (objdatahelper.ErrorFlag) throw new Exception(objdatahelper.ErrorLog);
                                        vOldEmpCode = "0";
                                    }
                                    SortedList.Add(d.ToString(), vOldEmpCode);
                                }
                                else {
                                    SortedList.Add(d.ToString(), r[d].ToString());
                                }
                            }
                        }
                    }
                }
                else {
                    // Without an employee row only EmpId is sent, so the client receives no other
                    // employee keys.
                    SortedList.Add("EmpId", pEmpId.ToString());
                }
                SortedList.Add("PayHrAmtFlag", cHrAmt.ToString());
                SortedList.Add("PaymentRate", cPayRate.ToString());
                string cCurCode = this.SetCurrency();
                if ((cCurCode == null)) {
                    if ((this.ErrorFlag == true)) {
                        throw new Exception(this.ErrorLog);
                    }
                }
                SortedList.Add("CurrCode", cCurCode);
                SortedList.Add("LeaveDayHrFlag", isDb.ToString());
                double vTotalPayment = 0;
                List<Dictionary<string, object>> SortedListPayrollPayment = new List<Dictionary<string, object>>();
                Dictionary<string, object> SortedListPayrollPayments = null;
                // Rows with a zero Amount are dropped. Amounts, hours and rates are sent with four
                // decimals. A Salary row counts towards TotalPayment and stays in the list only
                // when FixHour is "1"; other Salary rows are added and then removed, so they
                // neither show nor count. Every other element is summed. Example: Salary 500 with
                // FixHour 0 plus another element of 80 gives TotalPayment 80.
                if ((tblPayrollPayment.Rows.Count > 0)) {
                    foreach (DataRow dr in tblPayrollPayment.Rows) {
                        SortedListPayrollPayments = new Dictionary<string, object>();
                        if ((System.Convert.ToDouble(dr["Amount"]) != 0)) {
                            SortedListPayrollPayments.Add("RecId", dr["Id"].ToString());
                            if ((dr["Isholidayon"].ToString() == "1")) {
                                SortedListPayrollPayments.Add("JRLeaveDayHr", isDb.ToString());
                            }
                            SortedListPayrollPayments.Add("ElementId", dr["ElementId"].ToString());
                            double vAmount = System.Convert.ToDouble(dr["Amount"]);
                            SortedListPayrollPayments.Add("Amount", vAmount.ToString("0.0000"));
                            if ((dr["Element"].ToString() == "Salary")) {
                                if ((dr["FixHour"].ToString() == "1")) {
                                    vTotalPayment = (vTotalPayment + vAmount);
                                }
                            }
                            else {
                                vTotalPayment = (vTotalPayment + vAmount);
                            }
                            double vHours = System.Convert.ToDouble(dr["Hours"]);
                            SortedListPayrollPayments.Add("Hours", vHours.ToString("0.0000"));
                            double vPayRate = System.Convert.ToDouble(dr["PayRate"]);
                            SortedListPayrollPayments.Add("PayRate", vPayRate.ToString("0.0000"));
                            SortedListPayrollPayments.Add("InUse", dr["InUse"].ToString());
                            SortedListPayrollPayments.Add("Element", dr["Element"].ToString());
                            SortedListPayrollPayments.Add("ElementType", dr["ElementType"].ToString());
                            SortedListPayrollPayments.Add("ExpenseType", dr["ExpenseType"].ToString());
                            SortedListPayrollPayments.Add("NIType", dr["NIType"].ToString());
                            int isDisable = 0;
                            int issalary = 0;
                            // isDisable marks amount-only lines: hours 0, rate 0 and amount 50
                            // give "1", and any non-zero hours or rate gives "0".
                            if ((((vHours == 0) 
                                        && (vPayRate == 0)) 
                                        && (vAmount != 0))) {
                                isDisable = 1;
                            }
                            if ((dr["Element"].ToString() == "Salary")) {
                                issalary = 1;
                            }
                            SortedListPayrollPayments.Add("isDisable", isDisable.ToString());
                            SortedListPayrollPayments.Add("isSalary", issalary.ToString());
                            SortedListPayrollPayment.Add(SortedListPayrollPayments);
                            if ((dr["Element"].ToString() == "Salary")) {
                                if ((dr["FixHour"].ToString() != "1")) {
                                    SortedListPayrollPayment.Remove(SortedListPayrollPayments);
                                }
                            }
                        }
                    }
                }
                else {
                    // With no payment rows, a single placeholder with RecId "0" is sent. It
                    // carries the employee's pay rate as Rate unless GetEmpPayRate returned -1.
                    SortedListPayrollPayments = new Dictionary<string, object>();
                    SortedListPayrollPayments.Add("RecId", "0");
                    double Rate = this.objdatahelper.GetEmpPayRate(pEmpId, pPeriodId, pFlag, pTaxYear);
                    if ((Rate == -1)) {
                        if ((this.vErrorFlag == true)) {
                            throw new Exception(this.vErrorLog);
                        }
                    }
                    else {
                        SortedListPayrollPayments.Add("Rate", Rate.ToString());
                    }
                    SortedListPayrollPayment.Add(SortedListPayrollPayments);
                }
                SortedList.Add("TotalPayment", vTotalPayment.ToString());
                SortedList.Add("Payment", SortedListPayrollPayment);
                SortedListPayDeduction.Add(SortedList);
                DataTable tblPayrollDeduction = this.objdatahelper.GetEmpDeductions(pEmpId, pPeriodId, pMonthNo, pWeekNo, pFlag, pTaxYear);
                if ((tblPayrollDeduction == null)) {
                    if ((this.vErrorFlag == true)) {
                        throw new Exception(("GetEmpDeductions :- " + this.vErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpDeductions");
                    }
                }
                DataTable tblPayDeduction = this.objdatahelper.GetEmpPayrollDeductions(pEmpId, pPeriodId, pFlag, pTaxYear);
                if ((tblPayDeduction == null)) {
                    if ((this.vErrorFlag == true)) {
                        throw new Exception(("GetEmpDeductions :- " + this.vErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpDeductions");
                    }
                }
                double vTotalDeduction = 0;
                List<Dictionary<string, object>> lst = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry = null;
                // Unlike payments, every deduction row is kept and summed, zero amounts included.
                // Amount is sent as its cell text. Hours and Rate use two decimals, or stay empty
                // strings when the cell is empty. Each row with isholidayon "1" queries the leave
                // day/hour status again.
                if ((tblPayrollDeduction.Rows.Count > 0)) {
                    foreach (DataRow dr in tblPayrollDeduction.Rows) {
                        dictionarry = new Dictionary<string, object>();
                        dictionarry.Add("RecId", dr["Id"].ToString());
                        if ((dr["isholidayon"].ToString() == "1")) {
                            int JRDB = this.ocSystem.getJRLeaveDayHourStatus(pEmpId);
                            dictionarry.Add("JRLeaveDayHr", JRDB.ToString());
                        }
                        dictionarry.Add("ElementId", dr["ElementId"].ToString());
                        dictionarry.Add("Amount", dr["Amount"].ToString());
                        double Amount = System.Convert.ToDouble(dr["Amount"]);
                        vTotalDeduction = (vTotalDeduction + Amount);
                        if ((dr["Hours"].ToString() == "")) {
                            dictionarry.Add("Hours", dr["Hours"].ToString());
                        }
                        else {
                            double Hours = System.Convert.ToDouble(dr["Hours"]);
                            dictionarry.Add("Hours", Hours.ToString("0.00"));
                        }
                        if ((dr["PayRate"].ToString() == "")) {
                            dictionarry.Add("Rate", dr["PayRate"].ToString());
                        }
                        else {
                            double PayRate = System.Convert.ToDouble(dr["PayRate"]);
                            dictionarry.Add("Rate", PayRate.ToString("0.00"));
                        }
                        dictionarry.Add("InUse", dr["InUse"].ToString());
                        dictionarry.Add("Element", dr["Element"].ToString());
                        dictionarry.Add("ElementType", dr["ElementType"].ToString());
                        dictionarry.Add("ExpenseType", dr["ExpenseType"].ToString());
                        dictionarry.Add("NIType", dr["NIType"].ToString());
                        lst.Add(dictionarry);
                    }
                }
                else {
                    // An empty deduction table still yields one placeholder entry with RecId "0",
                    // so Deduction is never an empty array.
                    dictionarry = new Dictionary<string, object>();
                    dictionarry.Add("RecId", "0");
                    lst.Add(dictionarry);
                }
                SortedList.Add("TotalDeduction", vTotalDeduction.ToString());
                SortedList.Add("Deduction", lst);
                // Element master lists copy every column as text. The PaymentMaster and
                // DeductionMaster keys are left out when the table is empty, or when it is null
                // without a helper error.
                DataTable tblPaymentMaster = this.objdatahelper.GetPaymentsElements();
                if ((tblPaymentMaster == null)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(this.objdatahelper.ErrorLog);
                    }
                }
                else {
                    List<Dictionary<string, object>> PayrollPayment = new List<Dictionary<string, object>>();
                    Dictionary<string, object> dictionarry1 = null;
                    if ((tblPaymentMaster.Rows.Count > 0)) {
                        foreach (DataRow dr in tblPaymentMaster.Rows) {
                            dictionarry1 = new Dictionary<string, object>();
                            foreach (DataColumn dc in tblPaymentMaster.Columns) {
                                dictionarry1.Add(dc.ToString(), dr[dc].ToString());
                            }
                            PayrollPayment.Add(dictionarry1);
                        }
                        SortedList.Add("PaymentMaster", PayrollPayment);
                    }
                }
                DataTable tblDeductionMaster = this.objdatahelper.GetDeductionElements();
                if ((tblDeductionMaster == null)) {
                    if ((this.objdatahelper.ErrorFlag == true)) {
                        throw new Exception(this.objdatahelper.ErrorLog);
                    }
                }
                else {
                    List<Dictionary<string, object>> PayrollDeduction = new List<Dictionary<string, object>>();
                    Dictionary<string, object> dictionarry1 = null;
                    if ((tblDeductionMaster.Rows.Count > 0)) {
                        foreach (DataRow dr in tblDeductionMaster.Rows) {
                            dictionarry1 = new Dictionary<string, object>();
                            foreach (DataColumn dc in tblDeductionMaster.Columns) {
                                dictionarry1.Add(dc.ToString(), dr[dc].ToString());
                            }
                            PayrollDeduction.Add(dictionarry1);
                        }
                        SortedList.Add("DeductionMaster", PayrollDeduction);
                    }
                }
                return giveJson(SortedList);
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPaymentsXML :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Returns the Currency value when PopulateCurrency yields exactly one row; zero or several
        /// rows fall back to the pound sign. On failure it logs through ObjError, sets the flag and
        /// returns an empty string rather than null.
        /// </summary>
        public string SetCurrency() {
            try {
                DataTable tblc = this.ocCompany.PopulateCurrency();
                if ((tblc == null)) {
                    if ((this.ocCompany.ErrorFlag == true)) {
                        throw new Exception(this.ocCompany.ErrorLog);
                    }
                    else {
                        throw new Exception("Unknown Exception in PopulateCurrency - SetCurrency");
                    }
                }
                string Currency = "";
                if ((tblc.Rows.Count == 1)) {
                    Currency = tblc.Rows[0]["Currency"].ToString();
                    return Currency;
                }
                Currency = "£";
                return Currency;
            }
            catch (Exception ex) {
                this.ObjError.GetErrorMessage(("In SetCurrency: " + ex.Message), this.cAccountId.ToString());
                this.vErrorFlag = true;
                this.vErrorLog = "SetCurrency :-" + ex.Message;
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Copies the week start and end from the period table into cpFromDate and cpToDate. With
        /// several rows the last one wins, and a null table is reported as an error.
        /// </summary>
        private bool SetPeriodDates(DataTable vtblPeriod) {
            try {
                if ((vtblPeriod == null)) {
                    throw new Exception("Unknown Exception in SetPeriodDates");
                }
                System.Collections.Generic.Dictionary<string, string> dictionarry = new Dictionary<string, string>();
                foreach (DataRow dr in vtblPeriod.Rows) {
                    this.cpFromDate = System.Convert.ToDateTime(dr["WeekStartDate"]);
                    this.cpToDate = System.Convert.ToDateTime(dr["WeekEndDate"]);
                }
                return true;
            }
            catch (Exception ex) {
                this.ObjError.GetErrorMessage(("In SetPeriodDates: " + ex.Message), this.cAccountId.ToString());
                this.vErrorFlag = true;
                this.vErrorLog = "SetPeriodDates :-" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Forwards the edited pay lines JSON to ocPayroll.SavePayDeduction, together with cProcess
        /// and fixed empty and zero trailing arguments. Both paths return a JSON object:
        /// {"Result":"True","ErrorMessage":""} on success, or Result "False" with the message on
        /// failure. This method does not set ErrorFlag, so callers must read the Result field. An
        /// empty input string is rejected before any save.
        /// </summary>
        public string SavePayDeduction(string pPayDeductionJson, int pEmpId, int pPeriodId, int pUserId, int pHrAmt, int pFlag, int ptaxyear, string cProcess) {
            try {
                this.ClearErrors();
                if (pPayDeductionJson != "") {
                    bool retVal = this.ocPayroll.SavePayDeduction(pPayDeductionJson, pEmpId, pPeriodId, pUserId, pHrAmt, cProcess, "","","", 0);
                    if ((retVal == false)) {
                        throw new Exception(this.ocPayroll.ErrorLog);
                    }
                }
                else {
                    throw new Exception("Json should not be blank");
                }
                System.Collections.Generic.Dictionary<string, object> dictionarry = new Dictionary<string, object>();
                dictionarry.Add("Result", "True");
                dictionarry.Add("ErrorMessage", "");
                return giveJson(dictionarry);
            }
            catch (Exception ex) {
                this.ObjError.GetErrorMessage(("SavePayDeduction:- " + ex.Message), this.cAccountId.ToString());
                System.Collections.Generic.Dictionary<string, object> dictionarry = new Dictionary<string, object>();
                dictionarry.Add("Result", "False");
                dictionarry.Add("ErrorMessage", ex.Message);
                return giveJson(dictionarry);
            }
        }
        
        /// <summary>
        /// Passes each object in the array to AddUpdatePayDeduction. Missing keys and empty values
        /// fall back to defaults: InUse 1, everything else 0. Numbers are parsed from the value
        /// text, so "7.5" for Hours becomes 7.5, and a non-numeric value throws. Processing stops
        /// at the first failure, and objects already saved stay saved. An array element that is not
        /// a JsonObject fails the foreach cast.
        /// </summary>
        private bool SetPayDeductionJSON(Jayrock.Json.JsonArray vData, int pEmpId, int pPeriodId, int pUserId, int pHrAmt, string ptaxyear) {
            try {
                this.ClearErrors();
                foreach (Jayrock.Json.JsonObject objJSONData in vData) {
                    double vHours = 0, vRate = 0, vAmt = 0;
                    int vInUse = 1, vElementId = 0, vRecId = 0, vWeekNo = 0, vMonthNo = 0, vMW = 0, vIsDisable = 0;
                    bool blnHasRecId = objJSONData.Contains("RecId");
                    if ((blnHasRecId == true)) {
                        vRecId = (objJSONData["RecId"].ToString() == "") ? (0) : (System.Convert.ToInt32(objJSONData["RecId"].ToString()));
                    }
                    bool blnHasHrs = objJSONData.Contains("Hours");
                    if ((blnHasHrs == true)) {
                        vHours = (objJSONData["Hours"].ToString() == "") ? (0) : (System.Convert.ToDouble(objJSONData["Hours"].ToString()));
                    }
                    bool blnHasRate = objJSONData.Contains("Rate");
                    if ((blnHasRate == true)) {
                        vRate = (objJSONData["Rate"].ToString() == "") ? (0) : (System.Convert.ToDouble(objJSONData["Rate"].ToString()));
                    }
                    bool blnHasInUse = objJSONData.Contains("InUse");
                    if ((blnHasInUse == true)) {
                        vInUse = (objJSONData["InUse"].ToString() == "") ? (1) : (System.Convert.ToInt32(objJSONData["InUse"].ToString()));
                    }
                    bool blnHasElementId = objJSONData.Contains("ElementId");
                    if ((blnHasElementId == true)) {
                        vElementId = (objJSONData["ElementId"].ToString() == "") ? (0) : (System.Convert.ToInt32(objJSONData["ElementId"].ToString()));
                    }
                    bool blnHasWeekNo = objJSONData.Contains("WeekNo");
                    if ((blnHasWeekNo == true)) {
                        vWeekNo = (objJSONData["WeekNo"].ToString() == "") ? (0) : (System.Convert.ToInt32(objJSONData["WeekNo"].ToString()));
                    }
                    bool blnHasMonthNo = objJSONData.Contains("MonthNo");
                    if ((blnHasMonthNo == true)) {
                        vMonthNo = (objJSONData["MonthNo"].ToString() == "") ? (0) : (System.Convert.ToInt32(objJSONData["MonthNo"].ToString()));
                    }
                    bool blnHasAmt = objJSONData.Contains("Amt");
                    if ((blnHasAmt == true)) {
                        vAmt = (objJSONData["Amt"].ToString() == "") ? (0) : (System.Convert.ToDouble(objJSONData["Amt"].ToString()));
                    }
                    bool blnHasIsDisable = objJSONData.Contains("IsDisable");
                    if ((blnHasIsDisable == true)) {
                        vIsDisable = (objJSONData["IsDisable"].ToString() == "") ? (0) : (System.Convert.ToInt32(objJSONData["IsDisable"].ToString()));
                    }
                    bool blnHasMW = objJSONData.Contains("MW");
                    if ((blnHasMW == true)) {
                        vMW = (objJSONData["MW"].ToString() == "") ? (0) : (System.Convert.ToInt32(objJSONData["MW"].ToString()));
                    }
                    bool vOK = this.objdatahelper.AddUpdatePayDeduction(pEmpId, pPeriodId, vElementId, vHours, vRate, vInUse, pUserId, vRecId, vWeekNo, vMonthNo, vAmt, vMW, ptaxyear);
                    if ((vOK == false)) {
                        if ((this.objdatahelper.ErrorFlag == true)) {
                            throw new Exception(this.objdatahelper.ErrorLog);
                        }
                        else {
                            throw new Exception("Unknown Exception in AddUpdatePayDeduction");
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetPayDeductionJSON : " + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Serialises dictionaries as JSON objects and lists as arrays through Jayrock. There is no
        /// catch here, so export errors surface in the calling method's handler.
        /// </summary>
        private string giveJson(object convertme) {
            string jsonOut = JsonConvert.ExportToString(convertme);
            return jsonOut;
        }
        
        /// <summary>
        /// Passes the tax year JSON from ocPayroll through unchanged. An empty string without an
        /// ocPayroll error is returned as empty; a flagged error returns null.
        /// </summary>
        public string GetTaxYearJson() {
            try {
                this.ClearErrors();
                string taxyear = this.ocPayroll.GetTaxYearsJson();
                if ((taxyear == "")) {
                    if ((this.ocPayroll.ErrorFlag == true)) {
                        throw new Exception(this.ocPayroll.ErrorLog);
                    }
                }
                return taxyear;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetTaxYearJson :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Builds the hours grid JSON. Header keys from SetPayrollHeaderDataNew are written
        /// straight into SortedList2. Each employee not listed in tblOnHold then becomes an object
        /// holding all its columns as strings, BasicTabs split into a list, and the salary element
        /// columns from GetEmpSalaryElement. The output is one object holding the header keys and
        /// an Employee array; failure returns an empty string.
        /// </summary>
        public string GetEmpPayrollHoursJsonNew(int pUserId, DataTable tblEmppayrollHours, int pPeriodId, int ptaxyear, int vBranchId, DataTable tblOnHold) {
            try {
                this.ClearErrors();
                List<Dictionary<string, object>> lstEmpPRHours = new List<Dictionary<string, object>>();
                List<Dictionary<string, object>> lstHeader = new List<Dictionary<string, object>>();
                Dictionary<string, object> SortedList = new Dictionary<string, object>();
                Dictionary<string, object> dictionarry = null;
                Dictionary<string, object> SortedList2 = new Dictionary<string, object>();
                Dictionary<string, object> vPeriodDetail = SetPayrollHeaderDataNew(ref SortedList2, pPeriodId, vBranchId, ptaxyear, pUserId);
                if ((tblEmppayrollHours.Rows.Count > 0)) {
                    foreach (DataRow dr in tblEmppayrollHours.Rows) {
                        int vEmpId = System.Convert.ToInt32(dr["Id"]);
                        // Employees with any matching on-hold row are left out of the grid
                        // entirely. The id is written as a quoted literal in the Select filter
                        // expression.
                        DataRow[] drArray = tblOnHold.Select("EmpId='" + vEmpId + "'");
                        if ((drArray.Length == 0)) {
                            dictionarry = new Dictionary<string, object>();
                            foreach (DataColumn dc in tblEmppayrollHours.Columns) {
                                if ((dc.ColumnName == "BasicTabs")) {
                                    List<Dictionary<string, object>> lstBasicTabs = new List<Dictionary<string, object>>();
                                    Dictionary<string, object> dictBasicTabs = null;
                                    string[] arrBTabs = dr["BasicTabs"].ToString().Split(',');
                                    if (arrBTabs != null) {
                                        foreach (string BT in arrBTabs) {
                                            if (BT != "") {
                                                dictBasicTabs = new Dictionary<string, object>();
                                                string[] arBTabs = BT.Split('@');
                                                for (int tr = arBTabs.Length, i = 0; i < tr; i++) {
                                                    string key = "";
                                                    if (i == 0) {
                                                        key = "Id";
                                                    }
                                                    else if (i == 1) {
                                                        key = "Element";
                                                    }
                                                    else if (i == 2) {
                                                        key = "Hours";
                                                    }
                                                    else if (i == 3) {
                                                        key = "Rate";
                                                    }
                                                    else if (i == 4) {
                                                        key = "Amt";
                                                    }
                                                    else if (i == 5) {
                                                        key = "IsDisable";
                                                    }
                                                    // A seventh field is stored under an empty key; an
                                                    // eighth would repeat that key and throw, failing
                                                    // the whole grid.
                                                    dictBasicTabs.Add(key, arBTabs[i]);
                                                }
                                                lstBasicTabs.Add(dictBasicTabs);
                                            }
                                        }
                                    }
                                    dictionarry.Add("BasicTabs", lstBasicTabs);
                                }
                                else {
                                    dictionarry.Add(dc.ToString(), dr[dc].ToString());
                                }
                            }
                            // Salary element values are merged into the same employee object. A
                            // column name already present from the hours row, or a second result
                            // row, repeats a key and makes Add throw. The arguments are converted
                            // from row columns, so a DBNull in any of them also throws.
                            DataTable tblBT = this.ocComm.GetEmpSalaryElement(System.Convert.ToInt32(dr["Id"]), System.Convert.ToInt32(dr["PayFreq"]), System.Convert.ToInt32(dr["PayPatternId"]), System.Convert.ToDouble(dr["PayRate"]), System.Convert.ToDouble(dr["ContractHours"]), System.Convert.ToDouble(dr["HrlyRate"]), System.Convert.ToInt32(dr["PeriodId"]), System.Convert.ToInt32(dr["PeriodNo"]), pUserId);
                            if ((tblBT.Rows.Count > 0)) {
                                foreach (DataRow dr1 in tblBT.Rows) {
                                    foreach (DataColumn dc in tblBT.Columns) {
                                        dictionarry.Add(dc.ToString(), dr1[dc].ToString());
                                    }
                                }
                            }
                            lstEmpPRHours.Add(dictionarry);
                        }
                    }
                }
                SortedList2.Add("Employee", lstEmpPRHours);
                return giveJson(SortedList2);
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPayrollHoursXML :-" + ex.Message;
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Entry point for the hours grid. It reads the period's start, end and number and logs
        /// them through ObjError. It rejects the period when CheckPeriodIsValid returns 0 or -1,
        /// loads the employees on hold within those dates and the hour rows from ocQuick, then
        /// hands both tables to GetEmpPayrollHoursJsonNew. The dates must be set before validation
        /// and the on-hold lookup, which both use them. Failures return an empty string.
        /// </summary>
        public string GetEmpPayrollHoursJson(int vStatus, int vlimit, string vMode, string vSearchString, int vUserId, int vBranchId, int pPeriodId, int vPageNo, int ptaxyear) {
            try {
                this.ClearErrors();
                DataTable tblPeriod = this.ocPayroll.GetStartEndDate(pPeriodId);
                if ((tblPeriod == null)) {
                    if ((this.ocPayroll.ErrorFlag == true)) {
                        throw new Exception(("GetStartEndDate:-" + this.ocPayroll.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown EXception in GetStartEndDate");
                    }
                }
                int vperiodNo = 0;
                if ((tblPeriod.Rows.Count > 0)) {
                    // With several period rows the last one wins. With none, cFromDate and cToDate
                    // keep their earlier values and vperiodNo stays 0.
                    foreach (DataRow dr in tblPeriod.Rows) {
                        this.cFromDate = System.Convert.ToDateTime(dr["WeekStartDate"]);
                        this.cToDate = System.Convert.ToDateTime(dr["WeekEndDate"]);
                        vperiodNo = System.Convert.ToInt32(dr["WMNo"]);
                    }
                }
                // These four entries go through the error logger on every call, successful or not,
                // recording the period being processed.
                this.ObjError.GetErrorMessage(("In pPeriodId : " + pPeriodId.ToString()), this.cAccountId.ToString());
                this.ObjError.GetErrorMessage(("In cFromDate : " + this.cFromDate.ToString()), this.cAccountId.ToString());
                this.ObjError.GetErrorMessage(("In cToDate : " + this.cToDate.ToString()), this.cAccountId.ToString());
                this.ObjError.GetErrorMessage(("In periodno : " + vperiodNo.ToString()), this.cAccountId.ToString());
                int isValid = this.ocComm.CheckPeriodIsValid(pPeriodId, this.cFromDate, this.cToDate);
                if ((isValid == 0)) {
                    throw new Exception("Invalid Period");
                }
                else {
                    if ((isValid == -1)) {
                        throw new Exception(this.ocComm.ErrorLog);
                    }
                }
                // On-hold employees are looked up for the same date range just stored in cFromDate
                // and cToDate, and are excluded later in GetEmpPayrollHoursJsonNew.
                DataTable tblonhold = this.ocPayroll.GetOnHoldEmps(this.cFromDate, this.cToDate);
                if ((tblonhold == null)) {
                    if ((this.ocPayroll.ErrorFlag == true)) {
                        throw new Exception(("GetOnHoldEmps:-" + this.ocPayroll.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown EXception in GetOnHoldEmps");
                    }
                }
                DataTable tblPRhrs = this.ocQuick.GetEmpPayrollHours(vlimit, vMode, vSearchString, vUserId, vBranchId, pPeriodId, vPageNo);
                if ((tblPRhrs == null)) {
                    if ((this.ocQuick.ErrorFlag == true)) {
                        throw new Exception(("GetEmpPayrollHours :-" + this.ocQuick.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpPayrollHours");
                    }
                }
                string json = this.GetEmpPayrollHoursJsonNew(vUserId, tblPRhrs, pPeriodId, ptaxyear, vBranchId, tblonhold);
                if ((json == null)) {
                    if ((this.ErrorFlag == true)) {
                        throw new Exception(this.ErrorLog);
                    }
                    else {
                        throw new Exception("Unknown Exception In GetEmpPayrollHoursJsonNew");
                    }
                }
                return json;
            }
            catch (Exception ex) {
                this.ObjError.GetErrorMessage(("Payroll_GetEmpPayrollHoursXML:" + ex.Message), this.cAccountId.ToString());
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPayrollHoursXML :-" + ex.Message;
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Adds header keys in this order: SelectedPeriod, PensionAccess, BasicTabs (only when tab
        /// definitions exist), WeekNo, MonthNo and TaxYear as strings from the first row, branch
        /// keys, PayHrAmtFlag and CurrCode. Branch -100 gives BranchName AllBranch and an empty
        /// BranchCode. A -1 from GetPensionAccess or GetPayHourAmtFlag is an error only when the
        /// helper flagged one; otherwise "-1" is sent. Returns the same dictionary, or null on
        /// failure with earlier keys kept.
        /// </summary>
        public Dictionary<string, object> SetPayrollHeaderDataNew(ref System.Collections.Generic.Dictionary<string, object> PeriodDetail, int pPeriodId, int vBranchId, int ptaxyear, int pUserId) {
            try {
                PeriodDetail.Add("SelectedPeriod", pPeriodId.ToString());
                int IsPensionAccess = this.ocPayrolldb.GetPensionAccess(pUserId);
                if ((IsPensionAccess == -1)) {
                    if ((this.ocPayrolldb.ErrorFlag == true)) throw new Exception(this.ocPayrolldb.ErrorLog);
                }
                PeriodDetail.Add("PensionAccess", IsPensionAccess.ToString());
                // The weekly pay date table is fetched only to surface a helper error; its rows
                // are not read.
                DataTable tblWeeklyPayDate = this.ocComm.GetWeeklyPayDate(pPeriodId);
                if ((object.ReferenceEquals(tblWeeklyPayDate, null) == true)) {
                    if ((this.ocComm.ErrorFlag == true)) throw new Exception(this.ocComm.ErrorLog);
                }
                DataTable tblWMNo = this.ocComm.GetWeekMonthNo(pPeriodId);
                if ((object.ReferenceEquals(tblWMNo, null) == true)) {
                    if ((this.ocComm.ErrorFlag == true)) throw new Exception(this.ocComm.ErrorLog);
                }
                DataTable tblBT = this.ocComm.GetBasicTabs();
                if ((object.ReferenceEquals(tblBT, null) == true)) {
                    if ((this.ocComm.ErrorFlag == true)) throw new Exception(this.ocComm.ErrorLog);
                }
                if ((tblBT.Rows.Count > 0)) {
                    List<Dictionary<string, object>> lstBT = new List<Dictionary<string, object>>();
                    Dictionary<string, object> dictBT = null;
                    foreach (DataRow dr in tblBT.Rows) {
                        dictBT = new Dictionary<string, object>();
                        foreach (DataColumn dc in tblBT.Columns) {
                            dictBT.Add(dc.ToString(), dr[dc].ToString());
                        }
                        lstBT.Add(dictBT);
                    }
                    PeriodDetail.Add("BasicTabs", lstBT);
                }
                if ((tblWMNo.Rows.Count > 0)) {
                    int vvWeekNo = 0;
                    int vvMonthNo = 0;
                    vvWeekNo = System.Convert.ToInt32(tblWMNo.Rows[0]["WeekNo"]);
                    vvMonthNo = System.Convert.ToInt32(tblWMNo.Rows[0]["MonthNo"]);
                    PeriodDetail.Add("WeekNo", vvWeekNo.ToString());
                    PeriodDetail.Add("MonthNo", vvMonthNo.ToString());
                    PeriodDetail.Add("TaxYear", System.Convert.ToString(tblWMNo.Rows[0]["TaxYear"]));
                }
                if ((vBranchId == -100)) {
                    PeriodDetail.Add("BranchName", "AllBranch");
                    PeriodDetail.Add("BranchId", vBranchId.ToString());
                    PeriodDetail.Add("BranchCode", "");
                }
                else {
                    DataTable tblinfo = this.ocComm.GetInfoByBranchId(vBranchId);
                    if ((tblinfo == null)) {
                        if ((this.ocComm.ErrorFlag == true)) {
                            throw new Exception(this.ocComm.ErrorLog);
                        }
                        else {
                            throw new Exception("Unknown Exception in GetInfoByBranchId");
                        }
                    }
                    if ((tblinfo.Rows.Count > 0)) {
                        PeriodDetail.Add("BranchName", System.Convert.ToString(tblinfo.Rows[0]["BranchName"]));
                        PeriodDetail.Add("BranchId", vBranchId.ToString());
                        PeriodDetail.Add("BranchCode", System.Convert.ToString(tblinfo.Rows[0]["BranchCode"]));
                    }
                }
                int cHrAmt = this.ocComm.GetPayHourAmtFlag();
                if ((cHrAmt == -1)) {
                    if ((this.ocComm.ErrorFlag == true)) {
                        throw new Exception(this.ocComm.ErrorLog);
                    }
                }
                PeriodDetail.Add("PayHrAmtFlag", cHrAmt.ToString());
                // Currency here comes from ocComm, not from this class's SetCurrency, so its
                // fallback and error rules are those of ocComm.
                string cCurCode = this.ocComm.SetCurrency();
                if ((cCurCode == null)) {
                    throw new Exception(this.ocComm.ErrorLog);
                }
                PeriodDetail.Add("CurrCode", cCurCode);
                return PeriodDetail;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "SetPayrollHeaderData :-" + ex.Message;
                return null;
            }
        }
        
        /// <summary>
        /// Prepares one employee's payment/deduction JSON through the newer helpers.
        /// CheckPreviousPeriod can refuse the request; AddMasterSubMissions and then, unless it
        /// returns -100, PayrollCorrection run before any table is read, so any changes they make
        /// are visible to the reads. It then loads the common data, payments, employee, element,
        /// week/month, deduction and attachment tables, builds the attachment JSON, and passes
        /// everything to GetEmpPaymentsXMLNew. Failures are logged through ObjError and return an
        /// empty string.
        /// </summary>
        public string GetEmpPaymentsJsonNew(int pEmpId, int pPeriodId, int IsAdjust, int userid) {
            try {
                this.ClearErrors();
                int isCheck = this.ocComm.CheckPreviousPeriod(pPeriodId, userid);
                // A result of 1 stops the call with a message asking for the previous period to be
                // submitted. A result of -1 is an error only when ocComm flagged one; any other
                // value continues.
                if ((isCheck == 1)) {
                    throw new Exception("Please Submit Previous Period Process...");
                }
                else {
                    if ((isCheck == -1)) {
                        if ((this.ocComm.ErrorFlag == true)) {
                            throw new Exception(this.ocComm.ErrorLog);
                        }
                    }
                }
                int retVal = 0;
                retVal = this.ocComm.AddMasterSubMissions(pPeriodId, pEmpId, userid, IsAdjust);
                // A result of -100 from AddMasterSubMissions skips PayrollCorrection; any other
                // value runs it with a last argument of 0, and a false result aborts.
                if ((retVal != -100)) {
                    bool isDivide = this.ocComm.PayrollCorrection(pEmpId, pPeriodId, 0);
                    if ((isDivide == false)) {
                        throw new Exception(("PayrollCorrection:-" + this.ocComm.ErrorLog));
                    }
                }
                string cCurCode = this.ocComm.SetCurrency();
                if ((cCurCode == null)) {
                    if ((this.ErrorFlag == true)) throw new Exception(this.ErrorLog);
                }
                DataTable PayCommon = this.ocPayDedDb.GetEmpPayDeducsCommonData(pEmpId, pPeriodId);
                if ((object.ReferenceEquals(PayCommon, null) == true)) {
                    if ((this.ocPayDedDb.ErrorFlag == true)) {
                        throw new Exception(("GetEmpPayDeducsCommonData :- " + this.ocPayDedDb.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpPayDeducsCommonData");
                    }
                }
                DataTable tblwm = null;
                DataTable tblEmp = null;
                DataTable tblPayments = null;
                DataTable tblPayDeduction = null;
                DataTable tblPayDeduct = null;
                DataTable tblAttachment = null;
                DataTable tblDeduction = null;
                string cAttJson = "";
                DataTable Payments = this.ocPayDed.GetEmpPayments(pEmpId, pPeriodId);
                if ((Payments == null)) {
                    if ((this.ocPayDed.ErrorFlag == true)) {
                        throw new Exception(("GetEmpPayments :- " + this.ocPayDed.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpPayments");
                    }
                }
                // Unlike most lookups here, a null employee table always throws, using ocComm's
                // log as the message.
                tblEmp = this.ocComm.GetEmpDetails(pEmpId);
                if ((tblEmp == null)) {
                    throw new Exception(this.ocComm.ErrorLog);
                }
                tblPayments = this.ocComm.GetPaymentsElements(pEmpId, pPeriodId);
                if ((tblPayments == null)) {
                    if ((this.ocComm.ErrorFlag == true)) {
                        throw new Exception(this.ocComm.ErrorLog);
                    }
                }
                tblwm = this.ocComm.GetWeekMonthNo(pPeriodId);
                if ((tblwm == null)) {
                    if ((this.ocComm.ErrorFlag == true)) {
                        throw new Exception(this.ocComm.ErrorLog);
                    }
                }
                tblPayDeduction = this.ocComm.GetEmpDeductions(pEmpId, pPeriodId);
                if ((tblPayDeduction == null)) {
                    if ((this.ocComm.ErrorFlag == true)) {
                        throw new Exception(("GetEmpDeductions :- " + this.ocComm.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpDeductions");
                    }
                }
                tblPayDeduct = this.ocPayDed.GetEmpPayrollDeductions(pEmpId, pPeriodId);
                if ((tblPayDeduct == null)) {
                    if ((this.ocPayDed.ErrorFlag == true)) {
                        throw new Exception(("GetEmpDeductions :- " + this.ocPayDed.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpDeductions");
                    }
                }
                DataTable tblAttach = this.ocPayDedDb.GetEmpAttachmentMaster(pEmpId, pPeriodId);
                if ((tblAttach == null)) {
                    if ((this.ocPayDedDb.ErrorFlag == true)) {
                        throw new Exception(("GetEmpAttachmentMaster :- " + this.ocPayDedDb.ErrorLog));
                    }
                    else {
                        throw new Exception("Unknown Exception in GetEmpAttachmentMaster");
                    }
                }
                tblDeduction = this.ocComm.GetDeductionElements();
                if ((tblDeduction == null)) {
                    if ((this.ocComm.ErrorFlag == true)) {
                        throw new Exception(this.ocComm.ErrorLog);
                    }
                }
                DataTable tblPayattachDeduct = this.ocPayDedDb.GetAttachmentDeductions(pEmpId, pPeriodId);
                if ((tblPayattachDeduct == null)) {
                    if ((this.ocPayDedDb.ErrorFlag == true)) {
                        throw new Exception(this.ocPayDedDb.ErrorLog);
                    }
                }
                // The attachment rows are serialised here into {"Attachments":[...]} with Id,
                // AttachmentId, From_Range, To_Range and Rate. The same table is also passed on
                // raw, so the client receives these rows twice: as AttachmentDeductions, and
                // inside the AttachmentJson string, which holds JSON text and must be parsed
                // again.
                System.Collections.Generic.Dictionary<string, object> dictionarry = new Dictionary<string, object>();
                if ((tblPayattachDeduct == null)) {
                    throw new Exception("Unknown Exception in GetAttachmentDeductions");
                }
                List<Dictionary<string, string>> lst = new List<Dictionary<string, string>>();
                Dictionary<string, string> dictionarry1 = null;
                foreach (DataRow dr in tblPayattachDeduct.Rows) {
                    dictionarry1 = new Dictionary<string, string>();
                    dictionarry1.Add("Id", System.Convert.ToString(dr["Id"]));
                    dictionarry1.Add("AttachmentId", System.Convert.ToString(dr["AttachmentId"]));
                    dictionarry1.Add("From_Range", System.Convert.ToString(dr["From_Range"]));
                    dictionarry1.Add("To_Range", System.Convert.ToString(dr["To_Range"]));
                    dictionarry1.Add("Rate", System.Convert.ToString(dr["Rate"]));
                    lst.Add(dictionarry1);
                }
                dictionarry.Add("Attachments", lst);
                cAttJson = giveJson(dictionarry);
                string json = this.GetEmpPaymentsXMLNew(pEmpId, PayCommon, cCurCode, tblwm, tblEmp, tblPayments, tblPayDeduction, tblPayDeduct, tblPayattachDeduct, tblDeduction, cAttJson, Payments);
                // GetEmpPaymentsXMLNew signals failure with an empty string, so emptiness rather
                // than null is tested here.
                if ((json == string.Empty)) {
                    if ((this.ErrorFlag == true)) {
                        throw new Exception(this.ErrorLog);
                    }
                    else {
                        throw new Exception("Unknown Exception In GetEmpPaymentsXML");
                    }
                }
                return json;
            }
            catch (Exception ex) {
                this.ObjError.GetErrorMessage(("PayDeduction_GetEmpPaymentDeductionXML: " + ex.Message), this.cAccountId.ToString());
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPaymentDeductionXML :-" + ex.Message;
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Assembles the final JSON from tables already loaded by GetEmpPaymentsJsonNew, querying
        /// only element groups and, for status 0 employees, the earlier employee code. The result
        /// is an array with one object whose PaymentDeduction array holds one object. That object
        /// carries the common and week/month columns, CurrCode, Payments, TotalPayment, Deductions,
        /// TotalDeductions and AttachmentJson. A repeated key anywhere makes Add throw, and the
        /// method returns an empty string.
        /// </summary>
        public string GetEmpPaymentsXMLNew(int pEmpId, DataTable PayCommon, string cCurCode, DataTable tblwm, DataTable tblEmp, DataTable tblPayments, DataTable Deductions, DataTable PayDeductions, DataTable AttachDeductions, DataTable tblDeduction, string cAttJson, DataTable Payments) {
            try {
                this.ClearErrors();
                List<Dictionary<string, object>> lstPD = new List<Dictionary<string, object>>();
                Dictionary<string, object> SortedListPD = new Dictionary<string, object>();
                Dictionary<string, object> SortedList = new Dictionary<string, object>();
                List<Dictionary<string, object>> SortedList1 = new List<Dictionary<string, object>>();
                // Non-empty PayCommon and week/month columns share one dictionary. The two tables
                // must not share a column name, and each should hold a single row.
                if ((PayCommon.Rows.Count > 0)) {
                    foreach (DataRow dr in PayCommon.Rows) {
                        foreach (DataColumn dc in PayCommon.Columns) {
                            if ((dr[dc].ToString() != "")) {
                                SortedListPD.Add(dc.ToString(), dr[dc].ToString());
                            }
                        }
                    }
                }
                if ((tblwm.Rows.Count > 0)) {
                    foreach (DataRow dr in tblwm.Rows) {
                        foreach (DataColumn dc in tblwm.Columns) {
                            if ((dr[dc].ToString() != "")) {
                                SortedListPD.Add(dc.ToString(), dr[dc].ToString());
                            }
                        }
                    }
                }
                SortedListPD.Add("CurrCode", cCurCode);
                System.Int32 vEmpStatus = -1;
                List<Dictionary<string, object>> lst = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry = null;
                dictionarry = new Dictionary<string, object>();
                // The employee copy works as in GetEmpPaymentsXML: empty cells and "01-01-1900"
                // are skipped, and status 0 swaps EmpCode for the earlier code or "0". This
                // dictionary later also carries PayrollPayments and PayrollMasters.
                if ((tblEmp.Rows.Count > 0)) {
                    foreach (DataRow dr in tblEmp.Rows) {
                        vEmpStatus = System.Convert.ToInt32(dr["EmpStatus"]);
                        foreach (DataColumn dc in tblEmp.Columns) {
                            if ((((dr[dc].ToString() != "") 
                                        && (dr[dc].ToString() != "01-01-1900")))) {
                                if ((dc.ColumnName == "EmpCode" 
                                                && (vEmpStatus == 0))) {
                                    string vOldEmpcode = this.ocComm.GetOldEmpCodeFromEmpDeActiveChangeLog(pEmpId);
                                    if (((vOldEmpcode == string.Empty) 
                                                || (vOldEmpcode == null))) {
                                        if ((this.ocComm.ErrorFlag == true)) throw new Exception(this.ocComm.ErrorLog);
                                        vOldEmpcode = "0";
                                    }
                                    dictionarry.Add(dc.ColumnName, vOldEmpcode);
                                }
                                else {
                                    dictionarry.Add(dc.ColumnName, dr[dc].ToString());
                                }
                            }
                        }
                    }
                }
                else {
                    dictionarry.Add("EmpId", pEmpId.ToString());
                }
                double vTotalPayment = 0;
                List<Dictionary<string, object>> PayrollPayments = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry1 = null;
                // Payment row columns are read in table order. eId is taken when ElementId is
                // reached, so ElementId must come before GroupId, or GetEleGroups is called with
                // 0. Every Amount adds to TotalPayment, zero rows included. GroupId itself is not
                // copied; each group row adds its Name as key and Value as value instead. Other
                // non-empty columns are copied as text.
                if ((Payments.Rows.Count > 0)) {
                    foreach (DataRow dr in Payments.Rows) {
                        dictionarry1 = new Dictionary<string, object>();
                        int eId = 0;
                        foreach (DataColumn dc in Payments.Columns) {
                            if ((dc.ToString() == "ElementId")) {
                                eId = System.Convert.ToInt32(dr[dc].ToString());
                            }
                            if ((dc.ToString() == "Amount")) {
                                vTotalPayment = (vTotalPayment + System.Convert.ToDouble(dr["Amount"]));
                            }
                            if ((dc.ToString() == "GroupId")) {
                                DataTable tblGroup = this.ocComm.GetEleGroups(eId);
                                if ((tblGroup == null)) {
                                    throw new Exception(this.ocComm.ErrorLog);
                                }
                                if ((tblGroup.Rows.Count > 0)) {
                                    foreach (DataRow dr1 in tblGroup.Rows) {
                                        string name = "";
                                        // Within a group row the Name column must precede Value,
                                        // or the value is stored under an empty key. Two group
                                        // rows with the same Name throw on the duplicate key.
                                        foreach (DataColumn dc1 in tblGroup.Columns) {
                                            if ((dc1.ToString() == "Name")) {
                                                name = dr1[dc1].ToString();
                                            }
                                            if ((dc1.ToString() == "Value")) {
                                                dictionarry1.Add(name, dr1[dc1].ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                if ((dr[dc].ToString() != "")) {
                                    dictionarry1.Add(dc.ToString(), dr[dc].ToString());
                                }
                            }
                        }
                        PayrollPayments.Add(dictionarry1);
                    }
                    dictionarry.Add("PayrollPayments", PayrollPayments);
                }
                else {
                    // No payments still gives one placeholder entry with Id "0", so
                    // PayrollPayments is never empty.
                    dictionarry1 = new Dictionary<string, object>();
                    dictionarry1.Add("Id", "0");
                    PayrollPayments.Add(dictionarry1);
                    dictionarry.Add("PayrollPayments", PayrollPayments);
                }
                List<Dictionary<string, object>> PayrollMasters = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry2 = null;
                // Payment masters follow the payment-row rules but take the element id from the Id
                // column and copy every other column, empty ones included. No PayrollMasters key
                // is added when the table is empty.
                if ((tblPayments.Rows.Count > 0)) {
                    foreach (DataRow dr in tblPayments.Rows) {
                        dictionarry2 = new Dictionary<string, object>();
                        int eId = 0;
                        foreach (DataColumn dc in tblPayments.Columns) {
                            if ((dc.ToString() == "Id")) {
                                eId = System.Convert.ToInt32(dr[dc].ToString());
                            }
                            if ((dc.ToString() == "GroupId")) {
                                DataTable tblGroup = this.ocComm.GetEleGroups(eId);
                                if ((tblGroup == null)) {
                                    throw new Exception(this.ocComm.ErrorLog);
                                }
                                if ((tblGroup.Rows.Count > 0)) {
                                    foreach (DataRow dr1 in tblGroup.Rows) {
                                        string name = "";
                                        foreach (DataColumn dc1 in tblGroup.Columns) {
                                            if ((dc1.ToString() == "Name")) {
                                                name = dr1[dc1].ToString();
                                            }
                                            if ((dc1.ToString() == "Value")) {
                                                dictionarry2.Add(name, dr1[dc1].ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                dictionarry2.Add(dc.ToString(), dr[dc].ToString());
                            }
                        }
                        PayrollMasters.Add(dictionarry2);
                    }
                    dictionarry.Add("PayrollMasters", PayrollMasters);
                }
                lst.Add(dictionarry);
                SortedListPD.Add("Payments", lst);
                SortedListPD.Add("TotalPayment", vTotalPayment.ToString("0.00"));
                List<Dictionary<string, object>> Deductions1 = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry3 = null;
                dictionarry3 = new Dictionary<string, object>();
                List<Dictionary<string, object>> PayrollDeductions = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry4 = null;
                double dTotalDeduction = 0;
                // Deduction rows copy every non-empty column, GroupId included, and then add the
                // group Name/Value pairs, so a group name equal to a column name throws. Each
                // Amount adds to the deduction total, and an empty Amount cell throws in the
                // conversion.
                if ((Deductions.Rows.Count > 0)) {
                    foreach (DataRow dr in Deductions.Rows) {
                        dictionarry4 = new Dictionary<string, object>();
                        int eId = 0;
                        foreach (DataColumn dc in Deductions.Columns) {
                            if ((dr[dc].ToString() != "")) {
                                dictionarry4.Add(dc.ToString(), dr[dc].ToString());
                            }
                            if ((dc.ToString() == "Amount")) {
                                dTotalDeduction = (dTotalDeduction + System.Convert.ToDouble(dr["Amount"]));
                            }
                            if ((dc.ToString() == "ElementId")) {
                                eId = System.Convert.ToInt32(dr[dc].ToString());
                            }
                            if ((dc.ToString() == "GroupId")) {
                                DataTable tblGroup = this.ocComm.GetEleGroups(eId);
                                if ((tblGroup == null)) {
                                    throw new Exception(this.ocComm.ErrorLog);
                                }
                                if ((tblGroup.Rows.Count > 0)) {
                                    foreach (DataRow dr1 in tblGroup.Rows) {
                                        string name = "";
                                        foreach (DataColumn dc1 in tblGroup.Columns) {
                                            if ((dc1.ToString() == "Name")) {
                                                name = dr1[dc1].ToString();
                                            }
                                            if ((dc1.ToString() == "Value")) {
                                                dictionarry4.Add(name, dr1[dc1].ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        PayrollDeductions.Add(dictionarry4);
                    }
                }
                else {
                    dictionarry4 = new Dictionary<string, object>();
                    dictionarry4.Add("Id", "0");
                    PayrollDeductions.Add(dictionarry4);
                }
                dictionarry3.Add("PayrollDeductions", PayrollDeductions);
                System.Collections.Generic.Dictionary<string, object> PayDeductions1 = new Dictionary<string, object>();
                // Every non-empty column of the pay deduction row is added to the total except
                // Period_Employer_NI and Employer_Pension, so all other columns must hold numbers.
                // Example: two columns of 120 and 45 plus Period_Employer_NI 50 add 165. A second
                // row would repeat keys and throw.
                if ((PayDeductions.Rows.Count > 0)) {
                    foreach (DataRow dr in PayDeductions.Rows) {
                        foreach (DataColumn dc in PayDeductions.Columns) {
                            if ((dr[dc].ToString() != "")) {
                                if (((dc.ToString() != "Period_Employer_NI") 
                                            && (dc.ToString() != "Employer_Pension"))) {
                                    dTotalDeduction = (dTotalDeduction + System.Convert.ToDouble(dr[dc].ToString()));
                                }
                                PayDeductions1.Add(dc.ToString(), dr[dc].ToString());
                            }
                        }
                    }
                }
                dictionarry3.Add("PayDeduction", PayDeductions1);
                List<Dictionary<string, object>> AttachDeductions1 = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry5 = null;
                // Only the Deduction column of each attachment row adds to the total; the other
                // non-empty columns are copied as text.
                if ((AttachDeductions.Rows.Count > 0)) {
                    foreach (DataRow dr in AttachDeductions.Rows) {
                        dictionarry5 = new Dictionary<string, object>();
                        foreach (DataColumn dc in AttachDeductions.Columns) {
                            if ((dr[dc].ToString() != "")) {
                                if ((dc.ToString() == "Deduction")) {
                                    dTotalDeduction = (dTotalDeduction + System.Convert.ToDouble(dr[dc].ToString()));
                                }
                                dictionarry5.Add(dc.ToString(), dr[dc].ToString());
                            }
                        }
                        AttachDeductions1.Add(dictionarry5);
                    }
                }
                dictionarry3.Add("AttachmentDeductions", AttachDeductions1);
                List<Dictionary<string, object>> PayrollMasterDs = new List<Dictionary<string, object>>();
                Dictionary<string, object> dictionarry6 = null;
                // Deduction masters follow the same rules as payment masters. However, the
                // DeductionMasters key is always present, holding an empty list when there are
                // none.
                if ((tblDeduction.Rows.Count > 0)) {
                    foreach (DataRow dr in tblDeduction.Rows) {
                        dictionarry6 = new Dictionary<string, object>();
                        int eId = 0;
                        foreach (DataColumn dc in tblDeduction.Columns) {
                            if ((dc.ToString() == "Id")) {
                                eId = System.Convert.ToInt32(dr[dc].ToString());
                            }
                            if ((dc.ToString() == "GroupId")) {
                                DataTable tblGroup = this.ocComm.GetEleGroups(eId);
                                if ((tblGroup == null)) {
                                    throw new Exception(this.ocComm.ErrorLog);
                                }
                                if ((tblGroup.Rows.Count > 0)) {
                                    foreach (DataRow dr1 in tblGroup.Rows) {
                                        string name = "";
                                        foreach (DataColumn dc1 in tblGroup.Columns) {
                                            if ((dc1.ToString() == "Name")) {
                                                name = dr1[dc1].ToString();
                                            }
                                            if ((dc1.ToString() == "Value")) {
                                                dictionarry6.Add(name, dr1[dc1].ToString());
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                dictionarry6.Add(dc.ToString(), dr[dc].ToString());
                            }
                        }
                        PayrollMasterDs.Add(dictionarry6);
                    }
                }
                dictionarry3.Add("DeductionMasters", PayrollMasterDs);
                Deductions1.Add(dictionarry3);
                SortedListPD.Add("Deductions", Deductions1);
                // Totals use two decimals in the current culture, so 1234.5 becomes "1234.50".
                // TotalPayment counts only payment rows. TotalDeductions adds deduction rows, pay
                // deduction columns and attachment deductions.
                SortedListPD.Add("TotalDeductions", dTotalDeduction.ToString("0.00"));
                SortedListPD.Add("AttachmentJson", cAttJson);
                lstPD.Add(SortedListPD);
                SortedList.Add("PaymentDeduction", lstPD);
                SortedList1.Add(SortedList);
                string json = giveJson(SortedList1);
                return json;
            }
            catch (Exception ex) {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPaymentsXML :-" + ex.Message;
                return string.Empty;
            }
        }
    }
}
