/*
 * Builds JSON strings for an employee's profile tabs (personal, work, immigration, device and
 * transfer details). Each method reads DataTables from CreateJsonDataHelper or EmpImmigration,
 * copies columns into string-keyed dictionaries and hands the result to giveJson. A null table is
 * treated as a failure, and the helper's ErrorLog is rethrown. Exceptions do not escape these
 * methods: the catch sets ErrorFlag and ErrorLog and returns the error text in place of JSON, so
 * callers must check ErrorFlag rather than the returned string. The constructor builds the helpers
 * once for one account, and this partial class shares them, and its error state, with the
 * attendance builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ShowTime;
using Systems;
using Common;
using Leaves;
using Payroll;
using Employees;
using Organization;
using KZShift;
using SystemParameter;
using ACLI;
using Attendance;
using CheckACL;
namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        int cAccess;
        int cAdd;
        int cEdit;
        int cDelete;
        int cView;
        string cFunctionName;
        string cAccessJson;
        double cNightPay;
        List<EmpJobRole> listJobRole;
        List<JobRoleSchedule> listJRSchedule;
        List<EmployeeSchedule> listEmpSchedule;
        List<EmployeeI> listEmployeeNew;
        string cCommonJson;
        int cScheduleLockFlag;
        DateTime cNightInTime;
        DateTime cNightOutTime;
        string cNightTimeJson;
        DateTime cAvailInTime;
        DateTime cAvailOutTime;
        string cAvailTimeJson;
        List<NationalInsurance> listNationalIns;
        double cFromAge;
        double cToAge;
        double cFromMin;
        double cToMin;
        double cPaid;
        double cUnpaid;
        DateTime cAgeFDate;
        DateTime cAgeTDate;
        DateTime cBreakFDate;
        DateTime cBreakTDate;
        string cUnpaidBreakJson;
        /// <summary>
        /// Holds instances of this same class; the FromAge, ToAge, FromMin, ToMin, Paid, Unpaid and
        /// date properties below give each instance its own per-entry values.
        /// </summary>
        List<CreateJsonClass> listBreakRule;
        List<stLeaveId> listLeaveId;
        string cLeaveIncludeJson;
        string cBudgetSetting;
        string cCurrency;
        double cBranchWorkingHr;
        string cBudgetType;
        string cBudgetAction;
        string cBudgetDuration;
        int cBudgetNotification;
        double cTotalScheduleMin;
        double cTotalScheduleCost;
        double cTotalScheduleNI;
        double cTotalSchNightMin;
        double cTotalSchNightCost;
        string vLastEmpIDOffset;
        string cSystemParamJson;
        int cBranchNightFlag;
        double cDailySchDayMin;
        double cDefaultBudDayMin;
        double cDefaultBudDayCost;
        double cDefaultBudDayTO;
        double cDailyBudDayMin;
        double cDailyBudDayCost;
        double cDailyBudDayTO;
        double cTotalBudgetMin;
        double cTotalBudgetCost;
        double cTotalBudgetTO;
        string cBudgetJson;
        string cScheduleJson;
        string cSchDailyJson;
        string cEarningLimits;
        string cEmployeeNIP;
        string cEmployerNIP;
        string cEarningBand;
        double cDailySchDayCost;
        double cDailySchDayNI;
        double cDailySchNightMin;
        double cDailySchNightCost;
        double cDefaultSchDayMin;
        double cDefaultSchDayCost;
        double cDefaultSchDayNI;

        /// <summary>
        /// Error state shared by every method of the partial class. Methods set it on failure, and
        /// it is reset by ClearErrors or through the ErrorFlag and ErrorLog setters.
        /// </summary>
        bool vErrorFlag;
        string vErrorLog;
        /// <summary>
        /// Account passed to the constructor. GetEmpPersonalDetails also puts it into the image URL
        /// path.
        /// </summary>
        int cAccountId;

        /// <summary>
        /// Plain wrappers over the c-prefixed fields, with no validation; any value, including
        /// negatives or reversed ranges, is stored as given.
        /// </summary>
        public double FromAge { get { return cFromAge; } set { cFromAge = value; } }
        public double ToAge { get { return cToAge; } set { cToAge = value; } }
        public double FromMin { get { return cFromMin; } set { cFromMin = value; } }
        public double ToMin { get { return cToMin; } set { cToMin = value; } }
        public double Paid { get { return cPaid; } set { cPaid = value; } }
        public double Unpaid { get { return cUnpaid; } set { cUnpaid = value; } }
        public DateTime AgeFDate { get { return cAgeFDate; } set { cAgeFDate = value; } }
        public DateTime AgeTDate { get { return cAgeTDate; } set { cAgeTDate = value; } }
        public DateTime BreakFDate { get { return cBreakFDate; } set { cBreakFDate = value; } }
        public DateTime BreakTDate { get { return cBreakTDate; } set { cBreakTDate = value; } }
        #region "Objects"
        /// <summary>
        /// Helpers are bound to one account. Most are built in the constructor, but objImm,
        /// objBranch and objACLclass are built inside the methods that use them, with the account
        /// id passed to those methods.
        /// </summary>
        EmpHoliday ocEmpHol;
        NationalInsurance ocNI = null;
        clsComman objCommon;
       
        PayrollDBHelper ocpayroll = null;
        Payroll.Common ocComm = null;
        CreateJsonDataHelper objdatahelper;
        Systems.System ocSys;
        private ShowTime.cShowTime objShowTime;
        Leave objLeave;
        Employee objEmp; HolidayHours objHolHour; Branch objBranch;
        ACLI.Acl ocACL = null;
        ACLCheck objACLclass;
        Department ocDepartment = null;
        int cBranchId;
        string cBranchCode;
        string cBranchName;
        EmployeeI objEmpI = null;
        SystemParam ObjSys = null;
        Company objCompany = null;
        HolidayHours ocHoliday = null;
        SystemParam ocSysP = null;
        Company ocCompany = null;
        EmpImmigration objImm;
        Att ocAtt = null;
        #endregion "Objects"


        int cOffset;

        int cLimit;

        int vLocaleId;

        /// <summary>
        /// 1 January 1900 at midnight is the "no date" value. GetEmployeeTransferJson compares a
        /// status date against it to decide whether to show "Pending".
        /// </summary>
        DateTime vDefaultDate = new DateTime(1900, 1, 1, 0, 0, 0);

        /// <summary>
        /// Builds every shared helper for AccountId up front. The Get methods read objdatahelper
        /// and objCommon without creating them, so an instance must come from this constructor.
        /// </summary>
        public CreateJsonClass(int AccountId)
        {
            cAccountId = AccountId;
            objdatahelper = new CreateJsonDataHelper(AccountId);
            objCommon = new clsComman(AccountId);
            ocComm = new Payroll.Common(AccountId);
            ocHoliday = new HolidayHours(AccountId);
            ocSysP = new SystemParam(AccountId);
            ocCompany = new Company(AccountId);
            ocEmpHol = new EmpHoliday(AccountId);
            ocNI = new NationalInsurance(AccountId);
            ocACL = new ACLI.Acl(AccountId);
            ocDepartment = new Department(AccountId);
            objEmpI = new EmployeeI(AccountId);
            ObjSys = new SystemParam(AccountId);
            objCompany = new Company(AccountId);
            ocAtt = new Att(AccountId);
        }

        /// <summary>
        /// GenerateAttHoursJson calls this at its start; the profile methods here only set the flag
        /// and never clear it, so a stale failure stays visible until this is called.
        /// </summary>
        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        public int LocaleId { get { return vLocaleId; } set { vLocaleId = value; } }
        public bool ErrorFlag { get { return vErrorFlag; } set { vErrorFlag = value; } }
        public string ErrorLog { get { return vErrorLog; } set { vErrorLog = value; } }
        
        /// <summary>
        /// Returns The EmpPersonalDetails Json
        /// </summary>
        /// <param name="vEmpId"></param>
        /// <returns>Json of Employee Information</returns>
        public string GetEmpPersonalDetails(int vEmpId)
        {
            try
            {
                // Outer object whose single "Personal" key holds the card built below.
                Dictionary<string, object> Emp = new Dictionary<string, object>();

                // A null table means the helper failed. Its ErrorLog is used when the helper
                // flagged an error; otherwise a generic message is thrown so the catch still has
                // text to report.
                DataTable PersonalData =objdatahelper.GetPersonalData(vEmpId);
                if (PersonalData == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    throw new Exception("Unknown Execption in Decrypt");
                }
                DataTable RelationTable =objdatahelper.GetRelationShipStatus(vEmpId);
                // Tab permissions for this method are looked up under the fixed tab name
                // "Personal".
                DataTable AccessDT =objdatahelper.GetTabAccessDetails("Personal", vEmpId);
                if (AccessDT == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in Db_GetTabAccessDetails");
                }
             // Unlike the two checks above, a null settings table rethrows the helper's ErrorLog
             // directly, with no fallback message.
             DataTable settingTb =objdatahelper.GetEmployeeSettings();
                if(settingTb==null)
                {
             throw new Exception(objdatahelper.ErrorLog);

                }
                int SaveActive = 0;
                // Permission values start at 0, so if AccessDT has no rows the card reports all
                // five as "0".
                int vIsAccess = 0, vcIsAdd = 0, vcIsEdit = 0, vcIsDelete = 0, vcIsView = 0;
                #region "Get Personal Details"
                List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                Dictionary<string, object> RelationDic = null;
                List<Dictionary<string, object>> EmpCard = new List<Dictionary<string, object>>();
                // One card dictionary serves every row, and keys are added with Add, so
                // PersonalData is expected to hold at most one row. A second row throws on the
                // duplicate "EmpId" key and ends in the catch. With no rows, Emp stays empty and
                // the result is an empty JSON object.
                Dictionary<string, object> card = new Dictionary<string, object>();
                foreach (DataRow dr in PersonalData.Rows)
                {
                    // The URL is the base URL, then "/UserFiles//", account id, "//", employee id,
                    // "//" and the stored file name. For example, account 12, employee 34 and file
                    // a.jpg give base + "/UserFiles//12//34//a.jpg".
                    string ImageUrl = objCommon.GetURL() + "/UserFiles//" + cAccountId + "//" + vEmpId + "//" + Convert.ToString(dr["Image"]);
                    card.Add("EmpId", Convert.ToString(dr["EmpId"]));
                    card.Add("EmpFName", Convert.ToString(dr["EmpFName"]));
                    card.Add("EmpLName", Convert.ToString(dr["EmpLName"]));
                    card.Add("Gender", Convert.ToString(dr["Gender"]));
                    card.Add("EmpCode", Convert.ToString(dr["EmpCode"]));
                    card.Add("PerAddress", Convert.ToString(dr["PerAddress"]));
                    card.Add("DOB", Convert.ToString(dr["DOB"]));
                    card.Add("Email", Convert.ToString(dr["Email"]));
                    card.Add("PostCode", Convert.ToString(dr["PostCode"]));
                    card.Add("EmpPhone", Convert.ToString(dr["EmpPhone"]));
                    card.Add("EmpMob", Convert.ToString(dr["EmpMob"]));
                    card.Add("Nationality", Convert.ToString(dr["Nationality"]));
                    card.Add("DriverLicenseNo", Convert.ToString(dr["DriverLicenseNo"]));
                    card.Add("BloodGrp", Convert.ToString(dr["BloodGrp"]));
                    card.Add("ContactName", Convert.ToString(dr["ContactName"]));
                    card.Add("Relation", Convert.ToString(dr["Relation"]));
                    card.Add("MobileNum", Convert.ToString(dr["MobileNum"]));
                    card.Add("TeleNo", Convert.ToString(dr["TeleNo"]));
                    card.Add("EMAddress", Convert.ToString(dr["EMAddress"]));
                    card.Add("EMPostcode", Convert.ToString(dr["EMPostcode"]));
                    card.Add("Status", Convert.ToString(dr["Status"]));
                    card.Add("Branch_Id", Convert.ToString(dr["Branch_Id"]));
                    card.Add("Branch_Name", Convert.ToString(dr["Branch_Name"]));
                    card.Add("Image", ImageUrl);
                    // The relation list starts with a placeholder entry, id "0" and name "Select",
                    // ahead of the real rows. When there are no relation rows the list stays
                    // empty, with no placeholder.
                    if (RelationTable.Rows.Count > 0)
                    {
                        RelationDic = new Dictionary<string, object>();
                        RelationDic.Add("RelationId", "0");
                        RelationDic.Add("RelationName", "Select");
                        EmpCard.Add(RelationDic);
                        foreach (DataRow dr2 in RelationTable.Rows)
                        {
                            RelationDic = new Dictionary<string, object>();
                            RelationDic.Add("RelationId", Convert.ToString(dr2["Id"]));
                            RelationDic.Add("RelationName", Convert.ToString(dr2["Name"]));
                            EmpCard.Add(RelationDic);
                        }
                    }
                    else
                    {
                        EmpCard = new List<Dictionary<string, object>>();
                    }
                    // If AccessDT holds several rows, only the last row's values survive this
                    // loop.
                    foreach (DataRow dr1 in AccessDT.Rows)
                    {
                        vIsAccess = Convert.ToInt32(dr1["Access"].ToString());
                        vcIsAdd = Convert.ToInt32(dr1["IsAdd"].ToString());
                        vcIsEdit = Convert.ToInt32(dr1["IsEdit"].ToString());
                        vcIsDelete = Convert.ToInt32(dr1["IsDelete"].ToString());
                        vcIsView = Convert.ToInt32(dr1["IsView"].ToString());
                    }
                    card.Add("IsAccess", vIsAccess.ToString());
                    card.Add("IsAdd", vcIsAdd.ToString());
                    card.Add("IsEdit", vcIsEdit.ToString());
                    card.Add("IsDelete", vcIsDelete.ToString());
                    card.Add("IsView", vcIsView.ToString());
                    // MyDetails is added inside the loop, so more than one settings row would
                    // throw on the duplicate key. With no rows, the key is absent from the card.
                    if (settingTb.Rows.Count > 0)
                    {
                        foreach (DataRow dr3 in settingTb.Rows)
                        {
                            SaveActive = Convert.ToInt32(dr3["MyDetails"].ToString());
                            card.Add("MyDetails", SaveActive.ToString());
                        }
                    }
                    // Only Status "1" or "7" sets IsShowBtn to "1"; any other value, including an
                    // empty one, gives "0".
                    if (Convert.ToString(dr["Status"]) == "1" || Convert.ToString(dr["Status"]) == "7")
                    {
                        card.Add("IsShowBtn", "1");
                    }
                    else
                    {
                        card.Add("IsShowBtn", "0");
                    }
                    // The relation list is nested inside the card, so the client reads the choices
                    // from the same object as the employee fields.
                    card.Add("SPRelation", EmpCard);
                    Emp.Add("Personal", card);
                }
                return giveJson(Emp);
                #endregion
            }
            catch (Exception ex)
            {
                // The error text is prefixed with the method name and returned in place of JSON.
                ErrorFlag = true;
                ErrorLog = "GetEmpPersonalDetails :" + ex.Message;
                return ErrorLog;
            }
        }

        /// <summary>
        /// Return Viewing Detail Of Particular Employee Json
        /// </summary>
        /// <param name="vACcountId"></param>
        /// <param name="vEmpId"></param>
        /// <returns>Json Viewing Detail</returns>
        public string GetEmpDesignationJson(int vACcountId, int vEmpId)
        {
            try
            {
                // These start at 0 and are overwritten from the tables below. When a table has no
                // rows, the output uses empty strings rather than these zeros.
                int SaveActive = 0, vIsAccess = 0, vcIsAdd = 0, vcIsEdit = 0, vcIsDelete = 0, vcIsView = 0;
                // All work, HR, permission and status keys land in this one flat dictionary, which
                // is wrapped under "Work" at the end.
                Dictionary<string, object> DesignationJson = new Dictionary<string, object>();
                #region "Get Work Detail"
                // If EmpWorkDT has no rows, every work key is left out, but the later sections
                // still add their keys.
                DataTable EmpWorkDT = objdatahelper.GetEmpWorkDetails(vEmpId);
                if (EmpWorkDT == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // Each column is added with Add, so EmpWorkDT must hold at most one row or the
                // second row throws on a duplicate key.
                foreach (DataRow dr in EmpWorkDT.Rows)
                {
                    DesignationJson.Add("EmpId", Convert.ToString(dr["EmpId"]));
                    DesignationJson.Add("Emp_Name", Convert.ToString(dr["EmpName"]));
                    DesignationJson.Add("Emp_Code", Convert.ToString(dr["Emp_Code"]));
                    DesignationJson.Add("Branch_Id", Convert.ToString(dr["Branch_Id"]));
                    DesignationJson.Add("Branch_Code", Convert.ToString(dr["Branch_Code"]));
                    DesignationJson.Add("Branch_Name", Convert.ToString(dr["Branch_Name"]));
                    DesignationJson.Add("DeptId", Convert.ToString(dr["DeptId"]));
                    DesignationJson.Add("DeptName", Convert.ToString(dr["Department"]));
                    DesignationJson.Add("DesName", Convert.ToString(dr["JobRole"]));
                    DesignationJson.Add("EmpImage", "");
                    // DOJ and FromDate are converted without a DBNull check, so both must be
                    // present; only DOL is allowed to be null. Dates are written day-month-year
                    // with dashes.
                    DesignationJson.Add("DOJ", Convert.ToDateTime(dr["DOJ"]).ToString("dd-MM-yyyy"));
                    DesignationJson.Add("PayRate", Convert.ToString(dr["Pay_Rate"]));
                    DesignationJson.Add("PayPattern", Convert.ToString(dr["Pay_Pattern"]));
                    // A missing leaving date is written as an empty string instead of a formatted
                    // date.
                    if (dr["DOL"] != DBNull.Value)
                    {
                        DesignationJson.Add("DOL", Convert.ToDateTime(dr["DOL"]).ToString("dd-MM-yyyy"));
                    }
                    else
                    {
                        DesignationJson.Add("DOL", "");
                    }
                    DesignationJson.Add("Department", Convert.ToString(dr["Department"]));
                    DesignationJson.Add("PayId", Convert.ToString(dr["PayId"]));
                    DesignationJson.Add("NINo", Convert.ToString(dr["NINO"]));
                    DesignationJson.Add("OTStatus", Convert.ToString(dr["OTStatus"]));
                    // An OTPayRate, WeekEnd_PayRate or Holiday_PayRate that reads exactly "-1.00"
                    // is reported as "0". This is a string match, so only that exact formatting is
                    // mapped.
                    if (Convert.ToString(dr["OTPayRate"]) == "-1.00")
                    {
                        DesignationJson.Add("OTPayRate", "0");
                    }
                    else
                    {
                        DesignationJson.Add("OTPayRate", Convert.ToString(dr["OTPayRate"]));
                    }
                    if (Convert.ToString(dr["WeekEnd_PayRate"]) == "-1.00")
                    {
                        DesignationJson.Add("WeekEndPayRate", "0");
                    }
                    else
                    {
                        DesignationJson.Add("WeekEndPayRate", Convert.ToString(dr["WeekEnd_PayRate"]));
                    }
                    if (Convert.ToString(dr["Holiday_PayRate"]) == "-1.00")
                    {
                        DesignationJson.Add("HolidayPayRate", "0");
                    }
                    else
                    {
                        DesignationJson.Add("HolidayPayRate", Convert.ToString(dr["Holiday_PayRate"]));
                    }
                    DesignationJson.Add("PayrollNo", Convert.ToString(dr["PayrollNo"]));
                    DesignationJson.Add("TypeId", Convert.ToString(dr["TypeId"]));
                    DesignationJson.Add("Type", Convert.ToString(dr["Type"]));
                    DesignationJson.Add("ContractId", Convert.ToString(dr["ContractId"]));
                    DesignationJson.Add("ContractType", Convert.ToString(dr["Contract"]));
                    DesignationJson.Add("ContractStartDate", Convert.ToDateTime(dr["FromDate"]).ToString("dd-MM-yyyy"));
                    DesignationJson.Add("BankAddress", Convert.ToString(dr["BankAddress"]));
                    DesignationJson.Add("BankName", Convert.ToString(dr["BankName"]));
                    DesignationJson.Add("AccName", Convert.ToString(dr["AccountName"]));
                    DesignationJson.Add("AccNo", Convert.ToString(dr["AccountNo"]));
                    DesignationJson.Add("SortCode", Convert.ToString(dr["SortCode"]));
                }
                string VGroupTabName = string.Empty;
                // Accounts 2500 and 250 read permissions for the "Salary" tab, and all other
                // accounts read "Work". The output key stays "Work" in both cases.
                if (vACcountId.ToString() == "2500" || vACcountId.ToString() == "250")
                {
                    VGroupTabName = "Salary";
                }
                else
                {
                    VGroupTabName = "Work";
                }
                // If there are no HR rows, the three HR keys are still written as empty strings,
                // so the JSON shape does not change.
                DataTable EmpHrInfo = objdatahelper.GetEmpHrInfo(vEmpId);
                if (EmpHrInfo == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEmpHrInfo");
                }
                if (EmpHrInfo.Rows.Count > 0)
                {
                    foreach (DataRow dr in EmpHrInfo.Rows)
                    {
                        DesignationJson.Add("HrId", Convert.ToString(dr["HrId"]));
                        DesignationJson.Add("Manager", Convert.ToString(dr["Manager"]));
                        DesignationJson.Add("ManagerName", Convert.ToString(dr["ManagerName"]));
                    }
                }
                else
                {
                    DesignationJson.Add("HrId", "");
                    DesignationJson.Add("Manager", "");
                    DesignationJson.Add("ManagerName", "");
                }
                DataTable AccessDT = objdatahelper.GetTabAccessDetails(VGroupTabName, vEmpId);
                if (AccessDT == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in Db_GetTabAccessDetails");
                }
                // Permission keys are added inside the loop, so more than one access row throws on
                // a duplicate key. No rows gives empty strings here, not the "0" that
                // GetEmpPersonalDetails reports.
                if (AccessDT.Rows.Count > 0)
                {
                    foreach (DataRow dr in AccessDT.Rows)
                    {
                        vIsAccess = Convert.ToInt32(dr["Access"].ToString());
                        vcIsAdd = Convert.ToInt32(dr["IsAdd"].ToString());
                        vcIsEdit = Convert.ToInt32(dr["IsEdit"].ToString());
                        vcIsDelete = Convert.ToInt32(dr["IsDelete"].ToString());
                        vcIsView = Convert.ToInt32(dr["IsView"].ToString());
                        DesignationJson.Add("IsAccess", vIsAccess.ToString());
                        DesignationJson.Add("IsAdd", vcIsAdd.ToString());
                        DesignationJson.Add("IsEdit", vcIsEdit.ToString());
                        DesignationJson.Add("IsDelete", vcIsDelete.ToString());
                        DesignationJson.Add("IsView", vcIsView.ToString());
                    }
                }
                else
                {
                    DesignationJson.Add("IsAccess", "");
                    DesignationJson.Add("IsAdd", "");
                    DesignationJson.Add("IsEdit", "");
                    DesignationJson.Add("IsDelete", "");
                    DesignationJson.Add("IsView", "");
                }
                // Settings give MyDetails. As above, more than one row throws on the duplicate
                // key, and no rows gives an empty string.
                DataTable settingTb = objdatahelper.GetEmployeeSettings();
                if (settingTb == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                if (settingTb.Rows.Count > 0)
                {
                    foreach (DataRow dr in settingTb.Rows)
                    {
                        SaveActive = Convert.ToInt32(dr["MyDetails"].ToString());
                        DesignationJson.Add("MyDetails", SaveActive.ToString());
                    }
                }
                else
                {
                    DesignationJson.Add("MyDetails", "");
                }
                // Personal data is read again only to set IsShowBtn, using the same Status rule
                // ("1" or "7") as GetEmpPersonalDetails. With no rows, IsShowBtn is left out.
                DataTable PersonalData = objdatahelper.GetPersonalData(vEmpId);
                if (PersonalData == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                if (PersonalData.Rows.Count > 0)
                {
                    foreach (DataRow dr3 in PersonalData.Rows)
                    {
                        if (Convert.ToString(dr3["Status"]) == "1" || Convert.ToString(dr3["Status"]) == "7")
                        {
                            DesignationJson.Add("IsShowBtn", "1");
                        }
                        else
                        {
                            DesignationJson.Add("IsShowBtn", "0");
                        }
                    }
                }
                // Wraps the flat dictionary under "Work", the key the client reads whichever tab
                // name was used for permissions.
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                    retValue.Add("Work", DesignationJson);
                    return giveJson(retValue);
                    #endregion
            }
            catch (Exception ex)
            {
                // Failure text is prefixed with "GetEmpDesignationJson :" and returned in place of
                // JSON.
                vErrorFlag = true;
                vErrorLog = "GetEmpDesignationJson :" + ex.Message;
                return vErrorLog;
            }
        }
        /// <summary>
        /// Returns Viewing Details Immigration Json
        /// </summary>
        /// <param name="vEmpId"></param>
        /// <param name="vaccountId"></param>
        /// <returns>Json Employee Immigration Details</returns>
        public string GetEmpImmigrationDetails(int vEmpId, int vaccountId)
        {
            try
            {
                // Details holds only strings and is nested under "Details"; Comp holds the
                // top-level fields.
                Dictionary<string, string> Details = new Dictionary<string, string>();
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                Dictionary<string, object> Comp = new Dictionary<string, object>();
                // objImm is built with the account id passed to this method, not cAccountId.
                // GetImmigrationDetails must succeed first so that the value properties read below
                // are filled.
                objImm = new EmpImmigration(vaccountId);
                bool stus = objImm.GetImmigrationDetails(vEmpId);
                if (!stus)
                {
                    throw new Exception(objImm.ErrorLog);
                }
                // VPassType is "1" when any work-permit row has DetailsType '1', and "2"
                // otherwise. For CitizenshipStatus 2 it chooses between the passport fields and
                // the ID card fields.
                DataTable Passcombodt = objImm.GetEmpworkPermitDetailsDt(vEmpId);
                string VPassType = string.Empty;
                if (Passcombodt.Select("DetailsType = '1'").Length > 0)
                {
                    VPassType = "1";
                }
                else
                {
                    VPassType = "2";
                }
                Comp.Add("WorkPermit", objImm.WorkPermit.vValue.ToString());
                // A CitizenshipStatus of 0 is written as an empty string rather than "0".
                if (objImm.CitizenshipStatus.vValue == 0)
                {
                    Comp.Add("CitizenshipStatus", "");
                }
                else
                {
                    Comp.Add("CitizenshipStatus", objImm.CitizenshipStatus.vValue.ToString());
                }
                // EEAPassId carries the derived VPassType, not the stored id. An empty stored
                // value gives "".
                if (objImm.EEAPassId.vValue.ToString() == "")
                {
                    Comp.Add("EEAPassId", "");
                }
                else
                {
                    Comp.Add("EEAPassId", VPassType);
                }
                Comp.Add("RequiredDoc", objImm.RequiredDoc.vValue.ToString());
                Comp.Add("OtherDoc", objImm.OtherDoc.vValue.ToString());
                // WorkPermit 1 emits the full passport and visa block. WorkPermit 2 branches on
                // CitizenshipStatus. Any other value leaves Details empty.
                if (objImm.WorkPermit.vValue == 1)
                {
                    Details.Add("PassIssueDate", objImm.PassIssueDate.vValue.ToString("dd-MM-yyyy"));
                    Details.Add("PassNumber", objImm.PassNo.vValue.ToString());
                    Details.Add("PassExpireDate", objImm.PassExpireDate.vValue.ToString("dd-MM-yyyy"));
                    Details.Add("PassIssueCountry", objImm.IssueCountry.vValue.ToString());
                    Details.Add("VisaType", objImm.VisaType.vValue.ToString());
                    Details.Add("VisaIssueDate", objImm.VisaIssueDate.vValue.ToString("dd-MM-yyyy"));
                    Details.Add("VisaExpireDate", objImm.VisaExpireDate.vValue.ToString("dd-MM-yyyy"));
                    Details.Add("VisaNum", objImm.VisaNum.vValue.ToString());
                    Details.Add("VisaDoc", objImm.VisaDoc.vValue.ToString());
                }
                else if (objImm.WorkPermit.vValue == 2)
                {
                    // Citizenship status 1 emits only the passport number and its two dates.
                    if (objImm.CitizenshipStatus.vValue == 1)
                    {
                        Details.Add("PassNumber", objImm.PassNo.vValue.ToString());
                        Details.Add("PassIssueDate", objImm.PassIssueDate.vValue.ToString("dd-MM-yyyy"));
                        Details.Add("PassExpireDate", objImm.PassExpireDate.vValue.ToString("dd-MM-yyyy"));

                    }
                    else if (objImm.CitizenshipStatus.vValue == 2)
                    {
                        // For status 2, a type-1 row gives passport fields, and otherwise the ID
                        // card document and value are emitted.
                        if (VPassType == "1")
                        {
                            Details.Add("PassNumber", objImm.PassNo.vValue.ToString());
                            Details.Add("PassIssueDate", objImm.PassIssueDate.vValue.ToString("dd-MM-yyyy"));
                            Details.Add("PassExpireDate", objImm.PassExpireDate.vValue.ToString("dd-MM-yyyy"));

                        }
                        else if (VPassType == "2")
                        {
                            Details.Add("IdCardDoc", objImm.IdCardDoc.vValue.ToString());
                            Details.Add("IdCardVal", objImm.IdCardVal.vValue.ToString());
                        }
                    }
                    else if (objImm.CitizenshipStatus.vValue == 3)
                    {
                        // For status 3, the RequiredDoc check for 5 or 10 and the later chain
                        // (OtherDoc 3, then RequiredDoc 9 or 1) run independently, so both can add
                        // keys for one employee. For example, RequiredDoc 1 with OtherDoc 0 adds
                        // only the passport and visa block.
                        if (objImm.RequiredDoc.vValue == 5)
                        {
                            Details.Add("NICardDoc", objImm.NICardDoc.vValue.ToString());
                            Details.Add("NIcardVal", objImm.NIcardVal.vValue.ToString());
                        }
                        else if(objImm.RequiredDoc.vValue == 10)
                        {
                            Details.Add("OtherDocument", objImm.OtherDocument.vValue.ToString());
                            Details.Add("OtherVal", objImm.OtherVal.vValue.ToString());
                        }
                        if (objImm.OtherDoc.vValue == 3)
                        {
                            // BirthCertificate and Nuturalization both carry the OtherDoc value
                            // itself, not a separate document field.
                            Details.Add("BirthCertificate", objImm.OtherDoc.vValue.ToString());
                        }
                        else if (objImm.RequiredDoc.vValue == 9)
                        {
                            Details.Add("Nuturalization", objImm.OtherDoc.vValue.ToString());
                        }
                        else if(objImm.RequiredDoc.vValue == 1)
                        {
                            Details.Add("PassNumber", objImm.PassNo.vValue.ToString());
                            Details.Add("PassExpireDate", objImm.PassExpireDate.vValue.ToString("dd-MM-yyyy"));
                            Details.Add("PassIssueDate", objImm.PassIssueDate.vValue.ToString("dd-MM-yyyy"));
                            Details.Add("PassIssueCountry", objImm.IssueCountry.vValue.ToString());
                            Details.Add("VisaType", objImm.VisaType.vValue.ToString());
                            Details.Add("VisaIssueDate", objImm.VisaIssueDate.vValue.ToString("dd-MM-yyyy"));
                            Details.Add("VisaExpireDate", objImm.VisaExpireDate.vValue.ToString("dd-MM-yyyy"));
                            Details.Add("VisaNum", objImm.VisaNum.vValue.ToString());
                            Details.Add("VisaDoc", objImm.VisaDoc.vValue.ToString());
                        }
                    }
                }
                // Details is nested even when empty, so the client always finds the key on
                // success.
                Comp.Add("Details", Details);
                return giveJson(Comp);
            }
            catch (Exception ex)
            {
                // Failures are logged under the prefix "GetEmpComplianceDetails:" and returned in
                // place of JSON.
                vErrorFlag = true;
                vErrorLog = "GetEmpComplianceDetails:" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Returns DeviceInfo Json Of Viewing Details
        /// </summary>
        /// <param name="vEmpId"></param>
        /// <returns>Employee Device Details Json</returns>
        public string GetDeviceInfoJson(int vEmpId)
        {
            try
            {
                Dictionary<string, string> Device = new Dictionary<string, string>();
                // A null table aborts with the helper's ErrorLog, with no generic fallback.
                DataTable DevDT = objdatahelper.GetEmpBioDetailsInfo(vEmpId);
                if (DevDT == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // With no device rows, the same six keys are written with empty values, so the
                // shape does not depend on a record existing. More than one row throws on the
                // duplicate keys.
                if (DevDT.Rows.Count > 0)
                {
                    foreach (DataRow dr4 in DevDT.Rows)
                    {
                        Device.Add("BioDetailId", Convert.ToString(dr4["BioDetailId"]));
                        Device.Add("EmpId", Convert.ToString(dr4["EmpId"]));
                        Device.Add("DuId", Convert.ToString(dr4["DuId"]));
                        Device.Add("RFId", Convert.ToString(dr4["RFId"]));
                        Device.Add("Password", Convert.ToString(dr4["Password"]));
                        Device.Add("DisplayName", Convert.ToString(dr4["DisplayName"]));
                    }
                }
                else
                {
                    Device.Add("BioDetailId", "");
                    Device.Add("EmpId", "");
                    Device.Add("DuId", "");
                    Device.Add("RFId", "");
                    Device.Add("Password", "");
                    Device.Add("DisplayName", "");
                }
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                // The flat device dictionary is nested under "Device".
                retValue.Add("Device", Device);
                return giveJson(retValue);
            }
            catch (Exception ex)
            {
                // Failures are logged under the prefix "GetDeviceInfoGroup :".
                vErrorFlag = true;
                vErrorLog = "GetDeviceInfoGroup :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Returns Transfer Details Json Of Viewing Details
        /// </summary>
        /// <param name="EmpId"></param>
        /// <returns>Employee Transfer Details Json</returns>
        public string GetEmployeeTransferJson(int EmpId)
        {
            try
            {
                DataTable EmpTransferTB = objdatahelper.GetEmployeeTransferDetails(EmpId);
                if (EmpTransferTB == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                Dictionary<string, object> TransferDic;
                List<Dictionary<string, object>> TransferList = new List<Dictionary<string, object>>();
                // Created up front so the empty-table branch has a dictionary to fill; the loop
                // replaces it for each row.
                TransferDic = new Dictionary<string, object>();
                if (EmpTransferTB.Rows.Count > 0)
                {
                    // Columns are read by position: 1 transfer date, 2 from branch, 3 to branch, 4
                    // old DUID, 5 new DUID, 6 transferred by, 7 status date. Column 0 is not read,
                    // and reordering the query's columns would shift every field.
                    for (int i = 0; i <= EmpTransferTB.Rows.Count - 1; i++)
                    {
                        TransferDic = new Dictionary<string, object>();
                        string vTransferDate = EmpTransferTB.Rows[i][1].ToString();
                        // Date text is converted through objCommon.StoreDate and then reformatted
                        // as dd-MM-yyyy.
                        DateTime vTransDate = objCommon.StoreDate(vTransferDate);
                        string vFromBranch = EmpTransferTB.Rows[i][2].ToString();
                        string vToBranch = EmpTransferTB.Rows[i][3].ToString();
                        string vOldDUID = EmpTransferTB.Rows[i][4].ToString();
                        string vNewDUID = EmpTransferTB.Rows[i][5].ToString();
                        string vTransferBy = EmpTransferTB.Rows[i][6].ToString();
                        DateTime vStatus = objCommon.StoreDate(EmpTransferTB.Rows[i][7].ToString());
                        TransferDic.Add("TransferDate", vTransDate.ToString("dd-MM-yyyy"));
                        TransferDic.Add("FromBranch", vFromBranch);
                        TransferDic.Add("ToBranch", vToBranch);
                        TransferDic.Add("OldDUID", vOldDUID);
                        TransferDic.Add("NewDUID", vNewDUID);
                        TransferDic.Add("TransferBy", vTransferBy);
                        // A status date equal to vDefaultDate shows as "Pending". Any other date
                        // shows as dd/MM/yyyy, with slashes, unlike the dashes used for
                        // TransferDate.
                        if (vStatus == vDefaultDate)
                        {
                            TransferDic.Add("Status", "Pending");
                        }
                        else
                        {
                            TransferDic.Add("Status", vStatus.ToString("dd/MM/yyyy"));
                        }
                        TransferList.Add(TransferDic);
                    }
                }
                else
                {
                    // With no transfers the list still holds one entry of empty strings, so a
                    // successful call returns at least one row.
                    TransferDic.Add("TransferDate", "");
                    TransferDic.Add("FromBranch", "");
                    TransferDic.Add("ToBranch", "");
                    TransferDic.Add("OldDUID", "");
                    TransferDic.Add("NewDUID", "");
                    TransferDic.Add("TransferBy", "");
                    TransferDic.Add("Status", "");
                    TransferList.Add(TransferDic);
                }
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                retValue.Add("Transfer", TransferList);
                return giveJson(retValue);
            }
            catch (Exception ex)
            {
                // Failures are logged under the prefix "GetEmployeeTransferJson :" and returned in
                // place of JSON.
                vErrorFlag = true;
                vErrorLog = "GetEmployeeTransferJson :" + ex.Message;
                return vErrorLog;
            }
        }
    }
}
