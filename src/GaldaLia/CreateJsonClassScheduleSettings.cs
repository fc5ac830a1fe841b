/*
 * Builds the shared scheduler data for a branch and period. It reads rows through objdatahelper,
 * ocHoliday, ocSysP, ocCompany, ocEmpHol, ocNI and ocACL, copies values into c-prefixed instance
 * fields and turns each group into a JSON string with giveJson. SetSchWeekCommonData is the entry
 * point: it runs the loaders in a fixed order, and several of them write to the same fields, so
 * later steps overwrite earlier ones. Every helper reports failure the same way, by setting
 * ErrorFlag and ErrorLog and returning false, null or -1, never by letting an exception escape.
 */
using Leaves;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Jayrock.Json;
using Systems;
using TimeManagerReport;
using Employees;
using Organization;
using Payroll;
using ShowTime;
using CheckACL;

using System.Collections.Concurrent;



namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        #region Schedule Main Week

        /// <summary>
        /// Runs each loader in turn and stops at the first one that fails. A failing loader has
        /// already put its own prefixed message in ErrorLog, so that message is rethrown and the
        /// catch adds this method's prefix, giving for example "SetSchWeekCommonData
        /// :-SetBranchData :-…". The order matters: SetScheduleCostMinWeekly runs after
        /// SetScheduleCostMinDaily and replaces cDefaultSchDayMin and cDefaultSchDayCost, and
        /// SetEarningBand runs after SetEarningLimits and replaces listNationalIns.
        /// </summary>
        private bool SetSchWeekCommonData(DateTime pFromDate, DateTime pToDate, int pBranchId, int pUserId)
        {
            try
            {
                ClearErrors();

                // GetBranchNightHrFlag and CheckScheduleLockStatus both use -1 to report failure,
                // and that is the only value tested here. Any other value lets the sequence go on.
                int mNHFlag = objdatahelper.GetBranchNightHrFlag(pBranchId);
                if (mNHFlag == -1)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetBranchNightHrFlag"); }
                }

                int mLockStatus = objdatahelper.CheckScheduleLockStatus(pBranchId, pFromDate, pToDate);
                if (mLockStatus == -1)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetScheduleLockStatus"); }
                }

                // GetEmpBranchWorkingHr always sets ErrorFlag before it returns false, so this
                // branch never needs a fallback message.
                bool staus = GetEmpBranchWorkingHr(pBranchId);
                if (staus == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }

                bool sysParam = SetSystemParam();
                if (sysParam == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetSystemParam"); }
                }

                bool pSetBranchData = SetBranchData(pBranchId);
                if (pSetBranchData == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetBranchData"); }
                }

                // cBranchNightFlag is an instance field here, not a local value from the flag
                // lookup above. Whatever value it holds when this runs is what the daily and
                // weekly cost queries receive.
                bool pSetScheduleCostMinDaily = SetScheduleCostMinDaily(pBranchId, pFromDate, pToDate, cBranchNightFlag);
                if (pSetScheduleCostMinDaily == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetScheduleCostMinDaily"); }
                }
                // This sets cDefaultSchDayMin and cDefaultSchDayCost again, so once the sequence
                // is done they hold the weekly totals rather than the daily ones.
                bool pSetScheduleCostMin = SetScheduleCostMinWeekly(pBranchId, pFromDate, pToDate, cBranchNightFlag);
                if (pSetScheduleCostMin == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetScheduleCostMinWeekly"); }
                }

                bool pSetBudgetCostMin = SetBudgetCostMin(pBranchId, pFromDate, pToDate);
                if (pSetBudgetCostMin == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetBudgetCostMin"); }
                }

                bool pSetBudSetting = SetBudgetGlobalSetting();
                if (pSetBudSetting == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetBudgetGlobalSetting"); }
                }

                bool pSetCurrency = SetCurrency();
                if (pSetCurrency == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetCurrency"); }
                }

                bool pSetLeave = SetLeaveInclude();
                if (pSetLeave == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetLeaveInclude"); }
                }

                bool pSetBreakRule = SetBreakRule();
                if (pSetBreakRule == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetBreakRule"); }
                }

                bool pSetEarningLimits = SetEarningLimits();
                if (pSetEarningLimits == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetEarningLimits"); }
                }

                bool pSetEarningBand = SetEarningBand();
                if (pSetEarningBand == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetEarningBand"); }
                }

                bool pSetUserAccess = SetUserAccessForScheduler(pUserId);
                if (pSetUserAccess == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetUserAccessForScheduler"); }
                }

                bool pSetAvailInOut = SetInOutAvail();
                if (pSetAvailInOut == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetInOutAvail"); }
                }

                bool pSetNightInOut = SetNightInOut();
                if (pSetNightInOut == false)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetNightInOut"); }
                }

                // A null result throws only when ErrorFlag is set. A null without a flag leaves
                // cCommonJson as it was and the method still returns true.
                string pGetCommonJson = GetCommonJson(pFromDate, pToDate);
                if (pGetCommonJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    cCommonJson = pGetCommonJson;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Everything above funnels into this single catch, so any failure, including a
                // failure inside a loader, makes the method return false with ErrorFlag set.
                ErrorFlag = true;
                ErrorLog = "SetSchWeekCommonData :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds the My Schedule view for a single page of employees in three steps: fetch the
        /// employees for the period, arrange them into a schedule structure over a window that is
        /// one day wider on each side, then render the monthly layout. The c-prefixed parameters
        /// take precedence inside this method over any members with the same names.
        /// </summary>
        private string EmployeeViewForMySch(int pBranchId, int pLimit, string pMode, int pOffset, int pUserId, DateTime pStartDate, DateTime pEndDate,
           DateTime pSDateMinusOne, DateTime pEDatePlusOne, int pWinWidth, int pSort, DateTime cAvailInTime, double cNightPay,
           DateTime cNightInTime, DateTime cNightOutTime, int cBranchNightFlag, int pPageNo, string pSearch = "")
        {
            try
            {

                // ocDepartment keeps its own error state, so on a null result the message comes
                // from ocDepartment.ErrorLog and not from this object's log.
                listEmployeeNew = ocDepartment.GetEmpPeriodWiseDetails(pBranchId, pLimit, pMode, pUserId, pStartDate, pEndDate, pSort, pPageNo, pOffset, pSearch);
                if (listEmployeeNew == null)
                {
                    if (ocDepartment.ErrorFlag)
                    { throw new System.Exception(ocDepartment.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetEmpPeriodWiseDetails"); }
                }

                // SetEmpSchStructure receives pSDateMinusOne and pEDatePlusOne, not pStartDate and
                // pEndDate. Those extra edge days are needed for shifts that cross midnight.
                listEmpSchedule = SetEmpSchStructure(listEmployeeNew, pSDateMinusOne, pEDatePlusOne, cAvailInTime, cNightPay, cNightInTime, cNightOutTime, cBranchNightFlag);
                if (listEmpSchedule == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetEmpSchStructure"); }
                }

                // LoadSchMonthlyForMySchedule reports failure with an empty string instead of
                // null, so the check tests for "".
                string pLoadSchMonthly = LoadSchMonthlyForMySchedule(listEmpSchedule, pStartDate, pEndDate, pBranchId, pWinWidth, pOffset);
                if (pLoadSchMonthly == "")
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in LoadSchMonthlyForMySchedule"); }
                }
                return pLoadSchMonthly;
            }
            catch (Exception ex)
            {
                // On failure the method returns the error text itself in place of markup, so
                // callers get both outcomes through the same string. They must check ErrorFlag to
                // tell them apart.
                ErrorFlag = true;
                ErrorLog = "EmployeeView  : " + ex.Message;
                return ErrorLog;
            }
        }

        /// <summary>
        /// Sets cBranchWorkingHr from the region settings that apply to the branch. If no table
        /// comes back and ocHoliday has no error, the method returns true and the field keeps its
        /// previous value.
        /// </summary>
        private bool GetEmpBranchWorkingHr(int pBranchId)
        {
            try
            {
                ClearErrors();

                DataTable mDataTable = ocHoliday.GetRegionELPByBranch(pBranchId);
                if (mDataTable == null)
                {
                    if (ocHoliday.ErrorFlag)
                    { throw new System.Exception(ocHoliday.ErrorLog); }
                }
                else
                {
                    foreach (DataRow mDr in mDataTable.Rows)
                    {
                        cBranchWorkingHr = Convert.ToDouble(mDr["WorkingHours"]);
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetEmpBranchWorkingHr :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Fills cSystemParamJson from the schedule system parameters. If the table comes back null
        /// and ocSysP reports no error, the field is set to an empty string.
        /// </summary>
        private bool SetSystemParam()
        {
            try
            {
                ClearErrors();

                string pSystemParamJson = string.Empty;

                    DataTable pSysParam = ocSysP.GetSysParamForSchedule();
                    if (pSysParam == null)
                    {
                        if (ocSysP.ErrorFlag)
                        { throw new System.Exception(ocSysP.ErrorLog); }
                    }
                    else if (pSysParam != null)
                    {
                        // GetSystemParamJSON returns null when it fails. That null is stored as it
                        // is, while its message stays in ErrorFlag and ErrorLog.
                        pSystemParamJson = GetSystemParamJSON(pSysParam);
                    }

                cSystemParamJson = pSystemParamJson;

                return true;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetSystemParam : " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Flattens the parameter table into one JSON object with four keys. Zero rows give an
        /// empty dictionary.
        /// </summary>
        private string GetSystemParamJSON(DataTable tblSysParam)
        {
            try
            {
                Dictionary<string, object> mDictionary = new Dictionary<string, object>();
                if (tblSysParam == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    // Each row adds the same four keys to the same dictionary. A second row
                    // therefore throws ArgumentException for a duplicate key, and the method
                    // returns null. In practice the table must have at most one row.
                    foreach (DataRow tmpDr in tblSysParam.Rows)
                    {
                        mDictionary.Add("RequestStatus", tmpDr["RequestStatus"]);
                        // The JSON key NiStatus comes from the column NI_Calc_Status.
                        mDictionary.Add("NiStatus", tmpDr["NI_Calc_Status"]);
                        mDictionary.Add("HolidayShowFlag", tmpDr["HolidayShowFlag"]);
                        mDictionary.Add("isBudCostShow", tmpDr["isBudCostShow"]);
                    }
                }
                return giveJson(mDictionary);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetAgeBreakRulesJSON :" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Loads the branch id, name and code from the first row of the branch lookup.
        /// </summary>
        private bool SetBranchData(int vTBranchId)
        {
            try
            {
                ClearErrors();
                DataTable mDataTable = objdatahelper.GetInfoByBranchId(vTBranchId);
                if (mDataTable == null)
                {
                    if (objdatahelper.ErrorFlag)
                    { throw new System.Exception(objdatahelper.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in SetBranchData"); }
                }

                // An empty table makes Rows[0] throw. The catch turns that into a false return
                // with the message in ErrorLog.
                cBranchId = Convert.ToInt32(mDataTable.Rows[0]["BranchId"]);
                cBranchName = Convert.ToString(mDataTable.Rows[0]["BranchName"]);
                cBranchCode = Convert.ToString(mDataTable.Rows[0]["BranchCode"]);

                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetBranchData :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Loads the daily scheduled minutes and cost, both for day hours and for night hours, for
        /// the period and night-hour flag. It stores them in the daily fields and the default
        /// fields, then serialises them into cSchDailyJson.
        /// </summary>
        private bool SetScheduleCostMinDaily(int vBranchId, DateTime vFromDate, DateTime vToDate, int pBranchNHFlag)
        {
            try
            {
                ClearErrors();

                DataTable mObjectTable = objdatahelper.CalculateSchedulerForAllEmpDaily(vBranchId, vFromDate, vToDate, pBranchNHFlag);
                if (mObjectTable == null)
                {
                    if (objdatahelper.ErrorFlag)
                    { throw new System.Exception(objdatahelper.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetScheduleTotal"); }
                }

                double cTotalCost = 0;
                double cTotalMin = 0;

                double cTotalNightMin = 0;
                double cTotalNightMinCost = 0;

                System.String mDailySchJson;

                // The guard on Rows.Count inside the loop is always true, because the loop only
                // runs when rows exist.
                for (int j = 0; j < mObjectTable.Rows.Count; j++)
                {
                    if (mObjectTable.Rows.Count > 0)
                    {
                        // DBNull.ToString() returns "", so a row that has a null in any of the
                        // four columns is skipped. Values are assigned, not added, so the last
                        // complete row wins. For example, if row 0 has 480/60/120/20 and row 1 has
                        // a null cost, the totals are 480, 60, 120 and 20.
                        if (mObjectTable.Rows[j]["DailyBranchSchMin"].ToString() != "" && mObjectTable.Rows[j]["DailyBranchSchCost"].ToString() != "" &&
                            mObjectTable.Rows[j]["DailyBranchSchNightMin"].ToString() != "" && mObjectTable.Rows[j]["DailyBranchSchNightCost"].ToString() != "")
                        {
                            cTotalMin = System.Convert.ToDouble(mObjectTable.Rows[j]["DailyBranchSchMin"]);
                            cTotalCost = System.Convert.ToDouble(mObjectTable.Rows[j]["DailyBranchSchCost"]);
                            cTotalNightMin = System.Convert.ToDouble(mObjectTable.Rows[j]["DailyBranchSchNightMin"]);
                            cTotalNightMinCost = System.Convert.ToDouble(mObjectTable.Rows[j]["DailyBranchSchNightCost"]);
                        }
                    }
                }

                // The daily values are also copied into cDefaultSchDayMin and cDefaultSchDayCost.
                // SetScheduleCostMinWeekly overwrites these later in SetSchWeekCommonData.
                cDefaultSchDayMin = cDailySchDayMin = cTotalMin;
                cDefaultSchDayCost = cDailySchDayCost = cTotalCost;
                cDailySchNightMin = cTotalNightMin;
                cDailySchNightCost = cTotalNightMinCost;


                // GetDailySchJson sets ErrorFlag whenever it returns null, so a null here always
                // ends in the catch.
                mDailySchJson = GetDailySchJson();
                if (mDailySchJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    cSchDailyJson = mDailySchJson;
                    return true;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetScheduleCostMinDaily :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Serialises the four daily schedule fields that SetScheduleCostMinDaily has just set.
        /// </summary>
        private string GetDailySchJson()
        {
            try
            {
                Dictionary<string, object> mDictionary = new Dictionary<string, object>();
                // Only the cost is formatted, rounded to two decimals as a string, so 123.456
                // becomes "123.46" with the current culture's decimal separator. The minute and
                // night values are passed as doubles.
                mDictionary.Add("DailySchCost", cDailySchDayCost.ToString("0.00"));
                mDictionary.Add("DailySchMin", cDailySchDayMin);
                mDictionary.Add("DailySchNightMin", cDailySchNightMin);
                mDictionary.Add("DailySchNightCost", cDailySchNightCost);

                return giveJson(mDictionary);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetDailySchJson :" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// This is the weekly counterpart of SetScheduleCostMinDaily. It reads five period totals,
        /// including the cost with NI, into the total and default fields and serialises them into
        /// cScheduleJson through GetWeeklySchJson.
        /// </summary>
        private bool SetScheduleCostMinWeekly(int vBranchId, DateTime vFromDate, DateTime vToDate, int pBranchNHFlag)
        {
            try
            {
                ClearErrors();

                // When the table is null, this checks this object's ErrorFlag rather than
                // objdatahelper's, just after ClearErrors has run.
                DataTable mObjectTable = objdatahelper.CalculateSchedulerForAllEmpWeekly(vBranchId, vFromDate, vToDate, pBranchNHFlag);
                if (mObjectTable == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetScheduleTotal"); }
                }

                double cTotalCost = 0;
                double cTotalMin = 0;

                double cTotalCostNI = 0;
                double cTotalNightMin = 0;
                double cTotalNightMinCost = 0;

                System.String mScheduleJson;

                // As in the daily version, a row is used only when all five columns are non-null.
                // Assignment means the last such row sets the totals.
                for (int j = 0; j < mObjectTable.Rows.Count; j++)
                {
                    if (mObjectTable.Rows.Count > 0)
                    {
                        if (mObjectTable.Rows[j]["BranchSchTotalMin"].ToString() != "" && mObjectTable.Rows[j]["BranchSchTotalCost"].ToString() != "" &&
                            mObjectTable.Rows[j]["BranchSchTotalCostWithNI"].ToString() != "" && mObjectTable.Rows[j]["BranchSchTotalNightMin"].ToString() != "" && mObjectTable.Rows[j]["BranchSchTotalNightCost"].ToString() != "")
                        {
                            cTotalMin = System.Convert.ToDouble(mObjectTable.Rows[j]["BranchSchTotalMin"]);
                            cTotalCost = System.Convert.ToDouble(mObjectTable.Rows[j]["BranchSchTotalCost"]);
                            cTotalCostNI = System.Convert.ToDouble(mObjectTable.Rows[j]["BranchSchTotalCostWithNI"]);
                            cTotalNightMin = System.Convert.ToDouble(mObjectTable.Rows[j]["BranchSchTotalNightMin"]);
                            cTotalNightMinCost = System.Convert.ToDouble(mObjectTable.Rows[j]["BranchSchTotalNightCost"]);
                        }
                    }
                }

                // This overwrites the default day minutes and cost that SetScheduleCostMinDaily
                // wrote, and it also sets cDefaultSchDayNI.
                cDefaultSchDayMin = cTotalScheduleMin = cTotalMin;
                cDefaultSchDayCost = cTotalScheduleCost = cTotalCost;
                cDefaultSchDayNI = cTotalScheduleNI = cTotalCostNI;
                cTotalSchNightMin = cTotalNightMin;
                cTotalSchNightCost = cTotalNightMinCost;

                mScheduleJson = GetWeeklySchJson();
                if (mScheduleJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    cScheduleJson = mScheduleJson;
                    return true;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetScheduleCostMinWeekly :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Loads the budget minutes, cost and turnover for the period and copies each value into
        /// its daily, total and default budget fields. It then stores the weekly budget JSON in
        /// cBudgetJson.
        /// </summary>
        private bool SetBudgetCostMin(int vBranchId, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                ClearErrors();

                DataTable mObjectTable = objdatahelper.GetTotalBranchBudget(vBranchId, vFromDate, vToDate);
                if (mObjectTable == null)
                {
                    if (objdatahelper.ErrorFlag)
                    { throw new System.Exception(objdatahelper.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetTotalBranchBudget"); }
                }

                double cTotalCost = 0;
                double cTotalMin = 0;
                double cTotalTO = 0;
                System.String mBudgetJson;

                for (int j = 0; j < mObjectTable.Rows.Count; j++)
                {
                    if (mObjectTable.Rows.Count > 0)
                    {
                        // A row counts only when KPICost, TurnOver and KPIMins are all non-null.
                        // The last complete row wins, and an empty table leaves every value at 0.
                        if (mObjectTable.Rows[j]["KPICost"].ToString() != "" && mObjectTable.Rows[j]["TurnOver"].ToString() != ""
                            && mObjectTable.Rows[j]["KPIMins"].ToString() != "")
                        {
                            cTotalMin = Convert.ToDouble(mObjectTable.Rows[j]["KPIMins"]);
                            cTotalCost = Convert.ToDouble(mObjectTable.Rows[j]["KPICost"]);
                            cTotalTO = Convert.ToDouble(mObjectTable.Rows[j]["TurnOver"]);
                        }
                    }
                }

                // All three fields in each chain get the same value. The daily and default budget
                // fields start out equal to the period total until other code changes them.
                cDefaultBudDayCost = cDailyBudDayCost = cTotalBudgetCost = cTotalCost;
                cDefaultBudDayMin = cDailyBudDayMin = cTotalBudgetMin = cTotalMin;
                cDefaultBudDayTO = cDailyBudDayTO = cTotalBudgetTO = cTotalTO;

                mBudgetJson = GetWeeklyBudJson();
                if (mBudgetJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    cBudgetJson = mBudgetJson;
                    return true;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetBudgetCostMin :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Serialises only the weekly budget cost and minutes. The turnover loaded alongside them
        /// is not included.
        /// </summary>
        private string GetWeeklyBudJson()
        {
            try
            {
                Dictionary<string, object> mDictionary = new Dictionary<string, object>();
                mDictionary.Add("WeekBudCost", cTotalBudgetCost);
                mDictionary.Add("WeekBudMin", cTotalBudgetMin);

                return giveJson(mDictionary);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetWeeklyBudJson :" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Reads the global budget rules from the first row and stores them in cBudgetSetting as
        /// JSON. This method does not call ClearErrors before it starts.
        /// </summary>
        private bool SetBudgetGlobalSetting()
        {
            try
            {
                DataTable mTable = objdatahelper.GetBudgetGlobalSettings();
                if (mTable == null)
                {
                    if (objdatahelper.ErrorFlag)
                    { throw new System.Exception(objdatahelper.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetBudgetGlobalSettings"); }
                }

                // An empty settings table makes Rows[0] throw, and the method returns false. A
                // DBNull in Notification makes Convert.ToInt32 throw as well.
                cBudgetAction = Convert.ToString(mTable.Rows[0]["BudgetAction"]);
                cBudgetType = Convert.ToString(mTable.Rows[0]["BudgetType"]);
                // cBudgetAction is set here but is not one of the keys that GetBudSettingJson
                // writes.
                cBudgetDuration = Convert.ToString(mTable.Rows[0]["BudgetDuration"]);
                cBudgetNotification = Convert.ToInt32(mTable.Rows[0]["Notification"]);

                System.String mBudSetJson;
                mBudSetJson = GetBudSettingJson();

                if (mBudSetJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    cBudgetSetting = mBudSetJson;
                    return true;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetBudgetGlobalSetting :-" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sets cCurrency from the company currency table. It returns false only when the lookup
        /// fails or the read throws.
        /// </summary>
        private bool SetCurrency()
        {
            try
            {
                DataTable dtcurrency = ocCompany.PopulateCurrency();
                if (dtcurrency == null)
                {
                    if (ocCompany.ErrorFlag)
                    { throw new System.Exception(ocCompany.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in PopulateCurrency - SetCurrency"); }
                }

                string currency = "";

                // Only a table with exactly one row supplies the symbol. Zero rows, or more than
                // one, fall through to the default.
                if (dtcurrency.Rows.Count == 1)
                {
                    currency = dtcurrency.Rows[0]["Currency"].ToString();
                    cCurrency = currency;
                    return true;
                }
                else
                {
                    // "£" is the fallback symbol whenever the table does not have exactly one row.
                    currency = "£";
                    cCurrency = currency;
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetCurrency :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Serialises the budget type, duration and notification flag that SetBudgetGlobalSetting
        /// read.
        /// </summary>
        private string GetBudSettingJson()
        {
            try
            {
                Dictionary<string, object> mDictionary = new Dictionary<string, object>();
                mDictionary.Add("BudgetType", cBudgetType);
                mDictionary.Add("BudgetDuration", cBudgetDuration);
                mDictionary.Add("Notify", cBudgetNotification);

                return giveJson(mDictionary);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetBudSettingJson :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Stores the leave ids that count as included time in cLeaveIncludeJson, as a JSON array.
        /// </summary>
        private bool SetLeaveInclude()
        {
            try
            {
                ClearErrors();

                // The list is stored in the listLeaveId field and is not checked for errors. A
                // null list simply leaves the JSON as an empty string.
                listLeaveId = ocEmpHol.SetLeaveIncludeList();

                string pLeaveIncludeJSON = string.Empty;

                if (listLeaveId != null)
                {
                    pLeaveIncludeJSON = GetLeaveInclusionJSON(listLeaveId);
                }

                cLeaveIncludeJson = pLeaveIncludeJSON;
                return true;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetLeaveInclude : " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Turns the leave id list into an array of objects of the form {"LeaveId": value}. An
        /// empty list gives an empty array.
        /// </summary>
        private string GetLeaveInclusionJSON(List<stLeaveId> pIdList)
        {
            try
            {
                List<Dictionary<string, object>> mList = new List<Dictionary<string, object>>();
                if (pIdList == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    Dictionary<string, object> mDictionary;
                    foreach (stLeaveId str in pIdList)
                    {
                        mDictionary = new Dictionary<string, object>();
                        mDictionary.Add("LeaveId", str.vValue);
                        mList.Add(mDictionary);
                    }
                }
                return giveJson(mList);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetLeaveInclusionJSON :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Loads the age-based break rules through SetAgeBreakRuleList and stores their JSON in
        /// cUnpaidBreakJson.
        /// </summary>
        private bool SetBreakRule()
        {
            try
            {
                ClearErrors();
                string pAgeBreakJson = string.Empty;

                // SetAgeBreakRuleList sets ErrorFlag whenever it returns null, so a null here
                // always ends in the catch.
                listBreakRule = SetAgeBreakRuleList();
                    if (listBreakRule == null)
                    {
                        if (ErrorFlag)
                        { throw new System.Exception(ErrorLog); }
                    }
                    else if (listBreakRule != null)
                    {
                        pAgeBreakJson = GetAgeBreakRulesJSON(listBreakRule);
                    }

                cUnpaidBreakJson = pAgeBreakJson;
                return true;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetBreakRule : " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Writes one JSON object per rule, with the ages, the minute range and the paid and unpaid
        /// values. The four validity dates are formatted as yyyy-MM-dd.
        /// </summary>
        private string GetAgeBreakRulesJSON(List<CreateJsonClass> listBreakRule)
        {
            try
            {
                List<Dictionary<string, object>> mList = new List<Dictionary<string, object>>();
                if (listBreakRule == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    Dictionary<string, object> mDictionary;
                    foreach (CreateJsonClass pLList in listBreakRule)
                    {
                        mDictionary = new Dictionary<string, object>();
                        mDictionary.Add("FromAge", pLList.FromAge);
                        mDictionary.Add("ToAge", pLList.ToAge);
                        mDictionary.Add("FromMin", pLList.FromMin);
                        mDictionary.Add("ToMin", pLList.ToMin);
                        mDictionary.Add("Paid", pLList.Paid);
                        mDictionary.Add("Unpaid", pLList.Unpaid);
                        mDictionary.Add("AgeFDate", pLList.AgeFDate.ToString("yyyy-MM-dd"));
                        mDictionary.Add("AgeTDate", pLList.AgeTDate.ToString("yyyy-MM-dd"));
                        mDictionary.Add("BreakFDate", pLList.BreakFDate.ToString("yyyy-MM-dd"));
                        mDictionary.Add("BreakTDate", pLList.BreakTDate.ToString("yyyy-MM-dd"));
                        mList.Add(mDictionary);
                    }
                }
                return giveJson(mList);
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetAgeBreakRulesJSON :" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// This is the public loader behind SetBreakRule. Each row becomes a new CreateJsonClass
        /// that carries cAccountId and serves only as a holder for one rule. An empty table gives
        /// an empty list, not null.
        /// </summary>
        public List<CreateJsonClass> SetAgeBreakRuleList()
        {
            try
            {
                ClearErrors();

                List<CreateJsonClass> mList = new List<CreateJsonClass>();

                DataTable pDataTable = objdatahelper.GetBreakRulesWithAgeGroup();
                // On a null table this checks this object's ErrorFlag, which ClearErrors reset
                // just above, rather than objdatahelper's.
                if (pDataTable == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetAgeBreakRules"); }
                }

                if (pDataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in pDataTable.Rows)
                    {
                        CreateJsonClass pCreateJsonClass = new CreateJsonClass(cAccountId);

                        pCreateJsonClass.cFromAge = Convert.ToDouble(row["FromAge"]);
                        pCreateJsonClass.cToAge = Convert.ToDouble(row["ToAge"]);
                        // The columns FromEmpHours and ToEmpHours are stored in cFromMin and
                        // cToMin.
                        pCreateJsonClass.cFromMin = Convert.ToDouble(row["FromEmpHours"]);
                        pCreateJsonClass.cToMin = Convert.ToDouble(row["ToEmpHours"]);
                        pCreateJsonClass.cPaid = Convert.ToDouble(row["Paid"]);
                        pCreateJsonClass.cUnpaid = Convert.ToDouble(row["UnPaid"]);
                        // A DBNull in any column makes Convert throw. The whole list is then
                        // dropped, and the method returns null with ErrorFlag set.
                        pCreateJsonClass.cAgeFDate = Convert.ToDateTime(row["AgeFDate"]);
                        pCreateJsonClass.cAgeTDate = Convert.ToDateTime(row["AgeTDate"]);
                        pCreateJsonClass.cBreakFDate = Convert.ToDateTime(row["BreakFDate"]);
                        pCreateJsonClass.cBreakTDate = Convert.ToDateTime(row["BreakTDate"]);

                        mList.Add(pCreateJsonClass);
                    }
                }
                return mList;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetAgeBreakRuleList :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Loads the NI earning limits into listNationalIns and stores their JSON in
        /// cEarningLimits. A null list with no error flag leaves an empty string.
        /// </summary>
        private bool SetEarningLimits()
        {
            try
            {
                ClearErrors();
                
                string pEarningLimits = string.Empty;

                    listNationalIns = ocNI.SetEarningLimitsList();
                    if (listNationalIns == null)
                    {
                        if (ErrorFlag)
                        { throw new System.Exception(ErrorLog); }
                    }
                    else if (listNationalIns != null)
                    {
                        // GetEarningLimitsJSON sets ErrorLog before it returns null, so the
                        // rethrow here carries its message.
                        pEarningLimits = GetEarningLimitsJSON(listNationalIns);
                        if (pEarningLimits == null)
                        { throw new System.Exception(ErrorLog); }
                    }

                cEarningLimits = pEarningLimits;

                return true;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetEarningLimits : " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds a single JSON object from the limits rather than an array.
        /// </summary>
        private string GetEarningLimitsJSON(List<NationalInsurance> listNationalIns)
        {
            try
            {
                List<Dictionary<string, object>> mList = new List<Dictionary<string, object>>();
                // One dictionary is shared across the whole loop. A second NationalInsurance entry
                // therefore throws a duplicate-key ArgumentException, and the method returns null.
                // The list must hold at most one entry.
                Dictionary<string, object> mDictionary = new Dictionary<string, object>();
                if (listNationalIns == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    foreach (NationalInsurance str in listNationalIns)
                    {
                        mDictionary.Add("LEL", str.LEL);
                        mDictionary.Add("PT", str.PT);
                        mDictionary.Add("ST", str.ST);
                        mDictionary.Add("UEL", str.UEL);
                        mDictionary.Add("UST", str.UST);
                        mDictionary.Add("AUST", str.AUST);
                        mDictionary.Add("Fromdate", str.Fromdate.ToString("yyyy-MM-dd"));
                        mDictionary.Add("ToDate", str.ToDate.ToString("yyyy-MM-dd"));
                        mDictionary.Add("Status", str.Status);
                    }
                }
                return giveJson(mDictionary);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetEarningLimitsJSON :" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Loads the NI bands for each category and stores them as a JSON array in cEarningBand.
        /// </summary>
        private bool SetEarningBand()
        {
            try
            {
                ClearErrors();
                
                string pEarningBand = string.Empty;

                    // This reuses listNationalIns, so the limits list that SetEarningLimits loaded
                    // is replaced by the band list.
                    listNationalIns = ocNI.SetNicEarningBandList();
                    if (listNationalIns == null)
                    {
                        if (ErrorFlag)
                        { throw new System.Exception(ErrorLog); }
                    }
                    else if (listNationalIns != null)
                    {
                        // A null result from GetEarningBandJson is stored as it is, and the method
                        // still returns true.
                        pEarningBand = GetEarningBandJson(listNationalIns);
                    }
                
                cEarningBand = pEarningBand;

                return true;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetEarningBand : " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Writes one object per band entry, with the category letter, the band, the employee and
        /// employer percentages, and the dates formatted as yyyy-MM-dd.
        /// </summary>
        private string GetEarningBandJson(List<NationalInsurance> listNationalIns)
        {
            try
            {
                List<Dictionary<string, object>> mList = new List<Dictionary<string, object>>();
                if (listNationalIns == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    Dictionary<string, object> mDictionary;
                    foreach (NationalInsurance str in listNationalIns)
                    {
                        mDictionary = new Dictionary<string, object>();
                        mDictionary.Add("CategoryLetter", str.CategoryLetter);
                        mDictionary.Add("Band", str.Band);
                        mDictionary.Add("EmployeePercent", str.EmpPercent);
                        mDictionary.Add("EmployerPercent", str.EmplyrPercent);
                        mDictionary.Add("FromDate", str.NIFromDt.ToString("yyyy-MM-dd"));
                        mDictionary.Add("ToDate", str.NIToDt.ToString("yyyy-MM-dd"));
                        mList.Add(mDictionary);
                    }
                }
                return giveJson(mList);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetEarningBandJson :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Fetches this user's access rows for the scheduler functions and stores the JSON that
        /// GetUserAccessJson produces from them in cAccessJson.
        /// </summary>
        private bool SetUserAccessForScheduler(int pUserId)
        {
            try
            {
                ClearErrors();

                DataTable pUserAccess = GetUserAccessDetails(pUserId);
                if (pUserAccess == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetUserAccessDetails"); }
                }

                System.String mAccessJson;
                mAccessJson = GetUserAccessJson(pUserAccess);

                if (mAccessJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    // When the JSON is null and ErrorFlag is clear, cAccessJson keeps its previous
                    // value.
                    cAccessJson = mAccessJson;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetUserAccessForScheduler :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Builds a comma-separated list of Functions ids and asks ocACL for the user's access to
        /// them.
        /// </summary>
        private DataTable GetUserAccessDetails(int pUserId)
        {
            try
            {
                ClearErrors();
                System.String pFunctionIds = string.Empty;

                // Enum.GetValues returns members in order of their underlying values, so the ids
                // appear in ascending order. Hypothetical values 4, 7 and 9 would give "4,7,9".
                foreach (Functions fun in Enum.GetValues(typeof(Functions)))
                {
                    // By De Morgan's law, this condition is true exactly when fun is
                    // ScheduleOverride, Holiday or AccruedHoliday. Only those three functions are
                    // requested.
                    if (!(Convert.ToInt32(fun) != Convert.ToInt32(Functions.ScheduleOverride) && Convert.ToInt32(fun) != Convert.ToInt32(Functions.Holiday)) ||
                        Convert.ToInt32(fun) == Convert.ToInt32(Functions.AccruedHoliday))
                    {
                        // The first id is added without a leading comma, and each later id adds ",
                        // id".
                        if (pFunctionIds == string.Empty)
                        {
                            pFunctionIds = pFunctionIds + Convert.ToInt32(fun);
                        }
                        else
                        {
                            pFunctionIds = pFunctionIds + "," + Convert.ToInt32(fun);
                        }
                    }
                }

                DataTable mDataTable = ocACL.GetUserAccessDetails(pUserId, pFunctionIds);
                if (mDataTable == null)
                {
                    if (ocACL.ErrorFlag)
                    { throw new System.Exception(ocACL.ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetUserAccessDetails"); }
                }
                return mDataTable;

            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetUserAccessDetails:- " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Loads the first-in and last-out availability times and stores their JSON in
        /// cAvailTimeJson.
        /// </summary>
        private bool SetInOutAvail()
        {
            try
            {
                ClearErrors();

                DataTable pAvailInOut = objdatahelper.GetFirstInLastOutAvail();
                if (pAvailInOut == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                    else { throw new System.Exception("Unknown Exception in GetFirstInLastOutAvail"); }
                }

                System.String pAvailTimeJson;

                // GetAvailInOutJson builds the JSON from the whole table. When it returns null
                // with no error set, the method still returns true and cAvailTimeJson is left
                // unchanged.
                pAvailTimeJson = GetAvailInOutJson(pAvailInOut);

                if (pAvailTimeJson == null)
                {
                    if (ErrorFlag)
                    { throw new System.Exception(ErrorLog); }
                }
                else
                {
                    cAvailTimeJson = pAvailTimeJson;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "SetInOutAvail :-" + ex.Message;
                return false;
            }
        }
        #endregion

    }// Create Json end
}
