/*
 * Builds the JSON strings that a scheduling screen reads: flat objects from availability,
 * night-hour and access rows, a common block of settings taken from class fields, and a nested
 * roster of employees, 7-day blocks, days and shifts. Most private helpers turn a DataTable or the
 * class's c-prefixed fields into dictionaries and pass them to giveJson. SetNightInOut stores its
 * JSON in cNightTimeJson, and GetCommonJson reads that field and many others, so those fields must
 * be filled before it runs or their current values are what go out. Every method except
 * Generate_EmpXml catches its own exceptions, writes a message prefixed with a method name into
 * ErrorFlag/ErrorLog or vErrorFlag/vErrorLog, and returns null, false, an empty string, a sentinel
 * or the error text, so callers must check both the result and the flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Web;
using Jayrock.Json.Conversion;
using KZShift;
using System.Xml;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        #region Private Function
        /// <summary>
        /// Reads FirstIn and LastOut from the availability table and returns them as AvailInTime
        /// and AvailOutTime, formatted as 24-hour HH:mm:ss with no date part. The parsed values
        /// also stay in cAvailInTime and cAvailOutTime, where SetEmpSchStructure callers can pass
        /// them on. An empty table gives JSON for an empty object. A second row would add the same
        /// keys again, which throws, so the method then returns null with ErrorFlag set.
        /// </summary>
        private string GetAvailInOutJson(DataTable tblAvail)
        {
            try
            {
                // Resets the error state so a flag left by an earlier call is not mistaken for a
                // failure here.
                ClearErrors();
                Dictionary<string, object> vAvail = new Dictionary<string, object>();
                if (tblAvail.Rows.Count > 0)
                {
                    foreach (DataRow Avail in tblAvail.Rows)
                    {
                        // Convert.ToDateTime throws on DBNull or unparsable text, and that lands
                        // in the catch below.
                        this.cAvailInTime = Convert.ToDateTime(Avail["FirstIn"]);
                        this.cAvailOutTime = Convert.ToDateTime(Avail["LastOut"]);
                        vAvail.Add("AvailInTime", this.cAvailInTime.ToString("HH:mm:ss"));
                        vAvail.Add("AvailOutTime", this.cAvailOutTime.ToString("HH:mm:ss"));
                    }
                }
                return giveJson(vAvail);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetAvailInOutJson :" + se.Message;
                return null;
            }
        }

        /// <summary>
        /// Loads the night-hour window from the data helper, turns it into JSON through
        /// GetNightHrInOutJson and keeps the text in cNightTimeJson, which GetCommonJson later
        /// emits as NightHours. It returns true on success and false with ErrorFlag and ErrorLog
        /// set on failure.
        /// </summary>
        private bool SetNightInOut()
        {
            try
            {
                ClearErrors();
                DataTable tblNightTime = this.objdatahelper.GetNightHrInOutTime();
                // A null table means the query failed. Any message the helper left in ErrorLog is
                // passed on; otherwise a generic message is used.
                if (tblNightTime == null)
                {
                    if (this.ErrorFlag)
                    {
                        throw new Exception(this.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetNightHrInOutTime");
                    }
                }

                string vNightTime = GetNightHrInOutJson(tblNightTime);
                // GetNightHrInOutJson clears the flags first and sets ErrorFlag only in its catch.
                // If it returns null with the flag clear, nothing is thrown, cNightTimeJson keeps
                // its earlier value and the method still returns true.
                if (vNightTime == null)
                {
                    if (this.ErrorFlag)
                    {
                        throw new Exception(this.ErrorLog);
                    }
                }
                else
                {
                    this.cNightTimeJson = vNightTime;
                }
                return true;
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "SetNightInOut :-" + se.Message;
                return false;
            }
        }

        /// <summary>
        /// Works like GetAvailInOutJson on the NightIn and NightOut columns, giving NightInTime and
        /// NightOutTime as HH:mm:ss. The parsed times are kept in cNightInTime and cNightOutTime
        /// for later use. More than one row throws on the duplicate key, which gives null and sets
        /// ErrorFlag.
        /// </summary>
        private string GetNightHrInOutJson(DataTable tblNightTime)
        {
            try
            {
                ClearErrors();
                Dictionary<string, object> vNightTime = new Dictionary<string, object>();
                if (tblNightTime.Rows.Count > 0)
                {
                    foreach (DataRow Time in tblNightTime.Rows)
                    {
                        this.cNightInTime = Convert.ToDateTime(Time["NightIn"]);
                        this.cNightOutTime = Convert.ToDateTime(Time["NightOut"]);
                        vNightTime.Add("NightInTime", this.cNightInTime.ToString("HH:mm:ss"));
                        vNightTime.Add("NightOutTime", this.cNightOutTime.ToString("HH:mm:ss"));
                    }
                }
                return giveJson(vNightTime);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetNightHrInOutJson :" + se.Message;
                return null;
            }
        }

        /// <summary>
        /// Collects the week bounds and the JSON and setting fields gathered earlier into one
        /// object, which LoadSchMonthlyForMySchedule nests as CommonJson when it is stored in
        /// cCommonJson. Unlike the other helpers it does not call ClearErrors, so a flag set before
        /// the call stays set even when this succeeds.
        /// </summary>
        private string GetCommonJson(DateTime pFromDate, DateTime pToDate)
        {
            try
            {
                Dictionary<string, object> vCommon = new Dictionary<string, object>();
                // Day names come from DayOfWeek.ToString(), so they are English names such as
                // Monday whatever the culture, while dates use yyyy-MM-dd.
                vCommon.Add("WeekStartDay", pFromDate.DayOfWeek.ToString());
                vCommon.Add("WeekStartDate", pFromDate.ToString("yyyy-MM-dd"));
                vCommon.Add("WeekEndDay", pToDate.DayOfWeek.ToString());
                vCommon.Add("WeekEndDate", pToDate.ToString("yyyy-MM-dd"));
                vCommon.Add("BudgetJson", this.cBudgetJson);
                vCommon.Add("BudGlobalSet", this.cBudgetSetting);
                vCommon.Add("UnpaidBreakJson", this.cUnpaidBreakJson);
                vCommon.Add("ScheduleJson", this.cScheduleJson);
                vCommon.Add("EarningLimits", this.cEarningLimits);
                vCommon.Add("EarningBands", this.cEarningBand);
                vCommon.Add("SystemParam", this.cSystemParamJson);
                vCommon.Add("BranchWorkingHr", this.cBranchWorkingHr);
                vCommon.Add("Access", this.cAccessJson);
                vCommon.Add("AvailTime", this.cAvailTimeJson);
                vCommon.Add("BranchNightFlag", this.cBranchNightFlag);
                vCommon.Add("NightHours", this.cNightTimeJson);
                vCommon.Add("SchedulerLock", this.cScheduleLockFlag);

                // The repeat range is worked out from today's date, not from pFromDate. The
                // account's system parameters find the start of the current week as a string, and
                // StoreDate turns that string back into a DateTime.
                SystemParameter.SystemParam objSys = new SystemParameter.SystemParam(this.cAccountId);
                string pWeekStartDate = objSys.GetStartDateOfSelectedWeek(DateTime.Now);
                Common.clsComman comm = new Common.clsComman(this.cAccountId);
                DateTime WeekStartDateDB = comm.StoreDate(pWeekStartDate);
                // The end is six days after the start's midnight, so a week starting on a Monday
                // ends on the Sunday of the same week.
                DateTime WeekEndDateDB = WeekStartDateDB.Date.AddDays(6);
                vCommon.Add("RepeatStartDay", WeekStartDateDB);
                vCommon.Add("RepeatEndDay", WeekEndDateDB);
                return giveJson(vCommon);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetCommonJson :" + se.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds one EmployeeSchedule per employee over the widened range from pFDateMinusOne to
        /// pEDatePlusOne, along with the availability start and the night-pay settings. The
        /// parameters named cAvailInTime, cNightPay, cNightInTime, cNightOutTime and
        /// cBranchNightFlag hide the class fields of the same names, so the values passed in are
        /// used here and not the fields. The new list is also stored in listEmpSchedule. A null
        /// employee list gives an empty list.
        /// </summary>
        private List<EmployeeSchedule> SetEmpSchStructure(List<Employees.EmployeeI> plistEmployeeNew, DateTime pFDateMinusOne,
           DateTime pEDatePlusOne, DateTime cAvailInTime, Double cNightPay, DateTime cNightInTime, DateTime cNightOutTime, int cBranchNightFlag)
        {
            try
            {
                ClearErrors();
                // listEmpSchedule is replaced on every call, even when the call then fails and
                // returns null.
                listEmpSchedule = new List<EmployeeSchedule>();
                if (plistEmployeeNew != null)
                {
                    foreach (Employees.EmployeeI objEmp in plistEmployeeNew)
                    {
                        EmployeeSchedule objEmpSch = new EmployeeSchedule(this.cAccountId);
                        bool Result = objEmpSch.SetEmpSchedule(objEmp, pFDateMinusOne, pEDatePlusOne, cAvailInTime, cNightPay,
                            cNightInTime, cNightOutTime, cBranchNightFlag);
                        // A schedule is kept even when SetEmpSchedule returns false, provided it
                        // did not raise its ErrorFlag. Only a flagged failure stops the whole
                        // build and makes this method return null.
                        if (!Result)
                        {
                            if (objEmpSch.ErrorFlag)
                            {
                                throw new Exception(objEmpSch.ErrorLog);
                            }
                        }
                        listEmpSchedule.Add(objEmpSch);
                    }
                }
                return listEmpSchedule;
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "SetEmpSchStructure : " + se.Message;
                return null;
            }
        }

        /// <summary>
        /// Produces the roster JSON for My Schedule. It carries header data (weekday names, lock
        /// flag, paging, common JSON, scheduled and budget totals, start and end day), then for
        /// each employee the days between pFromDate and pToDate grouped into 7-day blocks, then
        /// branch and global settings. pTBranchId and pWinWidth are not read. On failure it returns
        /// the error text rather than null, so a caller has to check ErrorFlag to tell the two
        /// apart.
        /// </summary>
        private string LoadSchMonthlyForMySchedule(List<EmployeeSchedule> pListEmpSchedule, DateTime pFromDate, DateTime pToDate,
               int pTBranchId, int pWinWidth, int pOffset)
        {
            try
            {
                Dictionary<string, object> WSRoot = new Dictionary<string, object>();
                Dictionary<string, object> sTotal = null;
                Dictionary<string, object> sBudget = null;
                Dictionary<string, object> sWeekStartDay = null;
                Dictionary<string, object> sWeekEndDay = null;

                Dictionary<string, object> sDayScheduled = null;
                Dictionary<string, object> Daythours = null;
                Dictionary<string, object> Weekdays = null;

                List<Dictionary<string, object>> Dayshifts = new List<Dictionary<string, object>>();
                Dictionary<string, object> Employee = null;
                List<Dictionary<string, object>> Employees = null;
                Dictionary<string, object> globalsettings = null;
                List<Dictionary<string, object>> weekDayName = new List<Dictionary<string, object>>();

                //get week day name for repeat template
                DateTime enddt = pFromDate.AddDays(6);
                DateTime dayDate = pFromDate;

                // The check against enddt always passes in these seven passes, so WeekDayName
                // always holds exactly seven names starting from pFromDate's weekday.
                for (int i = 0; i <= 6; i++)
                {
                    if (dayDate <= enddt)
                    {
                        Dictionary<string, object> weekDayDict = new Dictionary<string, object>();
                        weekDayDict.Add("WeekName", dayDate.DayOfWeek.ToString());

                        weekDayName.Add(weekDayDict);
                    }
                    dayDate = dayDate.AddDays(1);
                }
                WSRoot.Add("WeekDayName", weekDayName);

                //set scheduler Lock Flag
                WSRoot.Add("SchedulerLock", this.cScheduleLockFlag.ToString());

                //set offset
                WSRoot.Add("Offset", this.cOffset.ToString());
                WSRoot.Add("Limit", this.cLimit.ToString());

                // set Common Json string
                WSRoot.Add("CommonJson", this.cCommonJson);

                //Set Total Schedule Hours and Cost
                sTotal = new Dictionary<string, object>();
                // Minutes are rounded to whole numbers before being formatted as hours and
                // minutes. Math.Round rounds halves to the even number, so 90.5 becomes 90 and
                // 91.5 becomes 92.
                sTotal.Add("Hours", GetHHmmStringFromMin((Math.Round(this.cTotalScheduleMin, 0))));
                sTotal.Add("Cost", this.cTotalScheduleCost.ToString("0.00"));
                sTotal.Add("CostNI", this.cTotalScheduleNI.ToString("0.00"));
                WSRoot.Add("Scheduled", sTotal);

                //set Total Budged Hours and Cost
                sBudget = new Dictionary<string, object>();
                sBudget.Add("Hours", GetHHmmStringFromMin((Math.Round(this.cTotalBudgetMin, 0))));
                sBudget.Add("Cost", this.cTotalBudgetCost.ToString("0.00"));
                WSRoot.Add("Budgeted", sBudget);

                // Week start and end day
                sWeekStartDay = new Dictionary<string, object>();
                sWeekStartDay.Add("Name", pFromDate.DayOfWeek.ToString());
                // The header dates use dd-MM-yyyy, unlike the yyyy-MM-dd in the common JSON.
                sWeekStartDay.Add("Date", pFromDate.ToString("dd-MM-yyyy"));
                WSRoot.Add("StartDay", sWeekStartDay);

                DateTime vToDate = pToDate;
                sWeekEndDay = new Dictionary<string, object>();
                sWeekEndDay.Add("Name", vToDate.DayOfWeek.ToString());
                sWeekEndDay.Add("Date", vToDate.ToString("dd-MM-yyyy"));
                WSRoot.Add("EndDay", sWeekEndDay);

                //Set LastEmpId-
                int vEmpCount = pListEmpSchedule.Count;
                string vLastEmpId = string.Empty;
                if (vEmpCount == 0)
                {
                    vLastEmpId = pOffset.ToString();
                }

                Employees = new List<Dictionary<string, object>>();
                foreach (EmployeeSchedule eSch in pListEmpSchedule)
                {
                    Employee = new Dictionary<string, object>();

                    int vShiftCount = 0;
                    int vBranchId = eSch.BranchId;
                    string vEmpName = eSch.EmpName;
                    Employee.Add("EmployeeJson", eSch.EmployeeJson);
                    Employee.Add("EmpId", eSch.EmpId.ToString());
                    vLastEmpId = eSch.EmpId.ToString();
                    Employee.Add("EmpName", vEmpName);
                    Employee.Add("EmpCode", eSch.EmpCode.ToString());
                    Employee.Add("PayRate", eSch.PayRate.ToString());

                    Employee.Add("JobRole", eSch.JobroleName);
                    Employee.Add("JobRoleId", eSch.JobroleId.ToString());
                    Employee.Add("CostExcludeState", eSch.SchTotalAllow.ToString());
                    Employee.Add("isContractShow", eSch.IsContractShow.ToString());
                    Employee.Add("ContractHours", eSch.ContractHours.ToString());
                    Employee.Add("Photo", "");
                    Employee.Add("MultipleJobRoleStatus", eSch.MultiJRStatus.ToString());


                    // vShiftPayRate is never changed, so every ShiftPayRate entry below is the
                    // text of zero.
                    Double vShiftPayRate = 0;
                    DateTime lastdt = pFromDate.AddDays(6);
                    DateTime checkstartDate = pFromDate;
                    // Steps through whole 7-day blocks from pFromDate while a block's last day is
                    // still within pToDate. With pToDate thirteen days after pFromDate, the blocks
                    // are days 0–6 and 7–13. With pToDate ten days after, only days 0–6 are
                    // covered, so any days after the last full block are left out.
                    while (lastdt <= pToDate)// monthly weekdays
                    {
                        Weekdays = new Dictionary<string, object>();
                        Dayshifts = new List<Dictionary<string, object>>();
                        sWeekStartDay = new Dictionary<string, object>();
                        sWeekStartDay.Add("SDayName", checkstartDate.DayOfWeek.ToString());
                        sWeekStartDay.Add("SDayDate", checkstartDate.ToString("dd-MM-yyyy"));
                        sWeekStartDay.Add("SShortDate", checkstartDate.ToString("dd_MM"));
                        Weekdays.Add("WeekStartDay", sWeekStartDay);

                        // Only days whose date falls inside the current block are added, so days
                        // in the widened schedule range outside pFromDate to pToDate are skipped.
                        foreach (ScheduledDay sDay in eSch.ScheduledDay) // For each week day
                        {

                            if (sDay.Date <= lastdt && sDay.Date >= checkstartDate) // To show configured days 
                            {
                                Daythours = new Dictionary<string, object>();
                                Daythours.Add("DayFlag", sDay.DayFlag.ToString());
                                string vScheduleDate = sDay.Date.DayOfWeek.ToString();
                                Daythours.Add("DayName", vScheduleDate);
                                DateTime vDayDate = sDay.Date;
                                Daythours.Add("Date", vDayDate.ToString("dd-MM-yyyy"));
                                Daythours.Add("DisplayDate600", vDayDate.ToString("dd-MM-yyyy"));
                                int vStatus = sDay.Status;
                                Daythours.Add("EmpDayStatus", vStatus.ToString());

                                // Status decides the shift payload. 3 adds the transfer branch
                                // name and code, 5 adds a single WO entry, 4 adds a full leave
                                // entry, 11 adds a half-day leave entry without Days, LeaveCost or
                                // PlusDay, and 6 adds the actual shifts. Any other status gets no
                                // Shift key at all.
                                if (vStatus == 3)   // if Transferred shift
                                {
                                    Daythours.Add("TransferBranchName", sDay.TrBranchName);
                                    Daythours.Add("TransferBranchCode", sDay.TrBranchCode);
                                }
                                else if (vStatus == 5)   // if Weekeoff shift
                                {
                                    List<Dictionary<string, object>> DayShift = new List<Dictionary<string, object>>();

                                    Dictionary<string, object> ScJson = new Dictionary<string, object>();
                                    ScJson.Add("ShiftName", "WO");
                                    ScJson.Add("PlusDay", "0");
                                    ScJson.Add("OverrideStatus", "1");
                                    DayShift.Add(ScJson);
                                    Daythours.Add("Shift", DayShift);
                                }
                                else if (vStatus == 4) // if Onleave shift
                                {
                                    // Leave hours are rounded to two decimals before being written
                                    // out, so 7.456 is sent as 7.46.
                                    double vLeaveHours = Math.Round(Convert.ToDouble(sDay.LeaveHours), 2);
                                    List<Dictionary<string, object>> DayShift = new List<Dictionary<string, object>>();

                                    Dictionary<string, object> ScJson = new Dictionary<string, object>();
                                    ScJson.Add("ShiftName", "L");
                                    ScJson.Add("LeaveCode", sDay.LCode);
                                    ScJson.Add("ColorCode", sDay.LColorCode);
                                    ScJson.Add("FromDate", sDay.LFromDate.ToString("dd-MM-yyyy"));
                                    ScJson.Add("ToDate", sDay.LToDate.ToString("dd-MM-yyyy"));
                                    ScJson.Add("Days", sDay.LDays.ToString());
                                    ScJson.Add("LeaveId", sDay.LeaveId.ToString());
                                    ScJson.Add("LeaveIncludeStatus", sDay.LIncludeStatus.ToString());
                                    ScJson.Add("LeaveHours", vLeaveHours.ToString());
                                    ScJson.Add("LeaveMinutes", sDay.LeaveMinutes.ToString());
                                    ScJson.Add("LeaveCost", sDay.LeaveCost.ToString());
                                    ScJson.Add("LeaveReqId", sDay.LeaveReqId.ToString());
                                    ScJson.Add("LeaveJson", sDay.LeaveJSON);
                                    ScJson.Add("PlusDay", "0");
                                    DayShift.Add(ScJson);
                                    Daythours.Add("Shift", DayShift);
                                }
                                else if (vStatus == 11)   // if Onleave half day shift
                                {
                                    double vLeaveHours = Math.Round(Convert.ToDouble(sDay.LeaveHours), 2);
                                    List<Dictionary<string, object>> DayShift = new List<Dictionary<string, object>>();
                                    Dictionary<string, object> ScJson = new Dictionary<string, object>();
                                    ScJson.Add("ShiftName", "L");
                                    ScJson.Add("LeaveCode", sDay.LCode);
                                    ScJson.Add("ColorCode", sDay.LColorCode);
                                    ScJson.Add("FromDate", sDay.LFromDate.ToString("dd-MM-yyyy"));
                                    ScJson.Add("ToDate", sDay.LToDate.ToString("dd-MM-yyyy"));
                                    ScJson.Add("LeaveId", sDay.LeaveId.ToString());
                                    ScJson.Add("LeaveIncludeStatus", sDay.LIncludeStatus.ToString());
                                    ScJson.Add("LeaveHours", vLeaveHours.ToString());
                                    ScJson.Add("LeaveMinutes", sDay.LeaveMinutes.ToString());
                                    ScJson.Add("LeaveReqId", sDay.LeaveReqId.ToString());
                                    ScJson.Add("OnLeaveJson", sDay.OnLeaveJSON);
                                    DayShift.Add(ScJson);
                                    Daythours.Add("Shift", DayShift);
                                }
                                else if (vStatus == 6) // Scheduled shift
                                {
                                    // A status 6 day with no shifts gets no Shift key, just as the
                                    // unhandled statuses do.
                                    if (sDay.ScheduledShift.Count > 0)
                                    {
                                        //Set Shift Json
                                        List<Dictionary<string, object>> DayShift = new List<Dictionary<string, object>>();
                                        foreach (ScheduledShift sSch in sDay.ScheduledShift)
                                        {
                                            string vDayShiftName = sSch.Shift.ShiftName.ToString();

                                            Dictionary<string, object> ScJson = new Dictionary<string, object>();
                                            ScJson.Add("ShiftJson", sSch.ShiftJSON);
                                            ScJson.Add("ShiftName", sSch.Shift.ShiftName);
                                            ScJson.Add("ShiftId", sSch.Shift.ShiftId.ToString());
                                            ScJson.Add("PlusDay", sSch.PlusDay.ToString());
                                            ScJson.Add("OverrideStatus", sSch.OverrideStatus.ToString());
                                            ScJson.Add("JobRoleId", sSch.JobRoleId.ToString());
                                            ScJson.Add("JobRoleName", sSch.JobRoleName);
                                            ScJson.Add("ShiftPayRate", vShiftPayRate.ToString());
                                            ScJson.Add("In", sSch.Shift.StartTime.ToString("HH:mm"));
                                            ScJson.Add("Out", sSch.Shift.EndTime.ToString("HH:mm"));
                                            DayShift.Add(ScJson);
                                            // vShiftCount adds up the scheduled shifts over every
                                            // block for this employee and becomes the employee's
                                            // ShiftCount.
                                            vShiftCount = vShiftCount + 1;
                                        }
                                        Daythours.Add("Shift", DayShift);
                                    }
                                }
                                // Every included day gets DayScheduled, whatever its status, with
                                // its minutes rounded and its cost given to two decimals.
                                sDayScheduled = new Dictionary<string, object>();
                                sDayScheduled.Add("DayHours", GetHHmmStringFromMin((Math.Round(sDay.DailyHours, 0))));

                                sDayScheduled.Add("DayCost", sDay.DailyCost.ToString("0.00"));
                                Daythours.Add("DayScheduled", sDayScheduled);
                                Dayshifts.Add(Daythours);
                            }
                        }
                        Weekdays.Add("Dayshifts", Dayshifts);

                        sWeekEndDay = new Dictionary<string, object>();

                        sWeekEndDay.Add("SDayName", lastdt.DayOfWeek.ToString());
                        sWeekEndDay.Add("SDayDate", lastdt.ToString("dd-MM-yyyy"));
                        sWeekEndDay.Add("SShortDate", lastdt.ToString("dd-MM"));

                        Weekdays.Add("WeekEndDay", sWeekEndDay);

                        // The next block begins the day after this block's last day and ends six
                        // days later.
                        checkstartDate = lastdt.AddDays(1);
                        lastdt = checkstartDate.AddDays(6);
                    }
                    Employee.Add("Weekdays", Weekdays);
                    Employee.Add("TotalHours", GetHHmmStringFromMin((Math.Round(eSch.TotalWeekHours, 0))));
                    // LabourCost is the week cost plus the NI cost, so 100.5 and 12.25 give
                    // "112.75".
                    Employee.Add("LabourCost", (eSch.TotalWeekCost + eSch.TotalNICost).ToString("0.00"));
                    Employee.Add("ShiftCount", vShiftCount.ToString());
                    Employees.Add(Employee);
                }
                WSRoot.Add("Employees", Employees);
                WSRoot.Add("LastEmpId", vLastEmpId);

                Dictionary<string, object> sBranch;
                sBranch = new Dictionary<string, object>();
                sBranch.Add("BranchId", Convert.ToString(this.cBranchId));
                sBranch.Add("BranchName", this.cBranchName);
                sBranch.Add("BranchCode", this.cBranchCode);

                //Global Setting
                globalsettings = new Dictionary<string, object>();
                globalsettings.Add("BudgetAction", this.cBudgetAction);
                globalsettings.Add("BudgetType", this.cBudgetType);
                globalsettings.Add("BudgetDuration", this.cBudgetDuration);
                globalsettings.Add("Notification", this.cBudgetNotification.ToString());
                globalsettings.Add("CurrencyCode", this.cCurrency);
                WSRoot.Add("GlobalSettings", globalsettings);

                // Branch is added after GlobalSettings. Each key is added once, so the root
                // dictionary never sees a duplicate key.
                WSRoot.Add("Branch", sBranch);

                return giveJson(WSRoot);

            }
            catch (Exception se)
            {
                this.ErrorLog = "LoadSchXMLByEmployee :-" + se.Message;
                this.ErrorFlag = true;
                return this.ErrorLog;
            }
        }

        /// <summary>
        /// Works like SetEmpSchStructure for job roles. It creates a JobRoleSchedule per role over
        /// the widened range and stores the list in listJRSchedule. Only a failure that raises the
        /// schedule's own ErrorFlag aborts the build, which then returns null. A null input gives
        /// an empty list.
        /// </summary>
        private List<JobRoleSchedule> SetJobRoleSchStructure(List<Employees.EmpJobRole> plistJobRole, DateTime pFDateMinusOne,
           DateTime pEDatePlusOne)
        {
            try
            {
                ClearErrors();
                listJRSchedule = new List<JobRoleSchedule>();
                if (plistJobRole != null)
                {
                    foreach (Employees.EmpJobRole objEmp in plistJobRole)
                    {
                        JobRoleSchedule objEmpSch = new JobRoleSchedule(this.cAccountId);
                        bool Result = objEmpSch.SetJobRoleSchedule(objEmp, pFDateMinusOne, pEDatePlusOne);
                        if (!Result)
                        {
                            if (objEmpSch.ErrorFlag)
                            {
                                throw new Exception(objEmpSch.ErrorLog);
                            }
                        }
                        listJRSchedule.Add(objEmpSch);
                    }
                }
                return listJRSchedule;
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "SetJobRoleSchStructure : " + se.Message;
                return null;
            }
        }

        /// <summary>
        /// Turns each access row into an object holding FunctionName and the Access, Add, Edit,
        /// Delete and View integers, and returns them as a JSON array. An empty table gives an
        /// empty array. The per-row values are also written to the cFunctionName, cAccess and
        /// related fields, so after the loop those fields hold the last row.
        /// </summary>
        private string GetUserAccessJson(DataTable tblAccess)
        {
            try
            {
                List<Dictionary<string, object>> vAccessList = new List<Dictionary<string, object>>();
                if (tblAccess.Rows.Count > 0)
                {
                    Dictionary<string, object> vAccess;
                    foreach (DataRow Access in tblAccess.Rows)
                    {
                        vAccess = new Dictionary<string, object>();
                        this.cFunctionName = Access["FunctionName"].ToString();
                        // Convert.ToInt32 throws on DBNull or non-numeric text, which makes the
                        // whole method return null.
                        this.cAccess = Convert.ToInt32(Access["Access"]);
                        this.cAdd = Convert.ToInt32(Access["Add"]);
                        this.cEdit = Convert.ToInt32(Access["Edit"]);
                        this.cDelete = Convert.ToInt32(Access["Delete"]);
                        this.cView = Convert.ToInt32(Access["View"]);

                        vAccess.Add("FunctionName", this.cFunctionName);
                        vAccess.Add("Access", this.cAccess);
                        vAccess.Add("Add", this.cAdd);
                        vAccess.Add("Edit", this.cEdit);
                        vAccess.Add("Delete", this.cDelete);
                        vAccess.Add("View", this.cView);
                        vAccessList.Add(vAccess);
                    }
                }
                return giveJson(vAccessList);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetUserAccessJson :" + se.Message;
                return null;
            }
        }
        /// <summary>
        /// Outputs the weekly schedule totals held in the class fields. Cost and NI are fixed
        /// two-decimal strings, while the minutes and the night minutes and night cost go out as
        /// raw numbers.
        /// </summary>
        private string GetWeeklySchJson()
        {
            try
            {
                Dictionary<string, object> WeekSch = new Dictionary<string, object>();
                WeekSch.Add("WeekSchCost", this.cTotalScheduleCost.ToString("0.00"));
                WeekSch.Add("WeekSchMin", this.cTotalScheduleMin);
                WeekSch.Add("WeekSchNI", this.cTotalScheduleNI.ToString("0.00"));
                WeekSch.Add("WeeklySchNightMin", this.cTotalSchNightMin);
                WeekSch.Add("WeeklySchNightCost", this.cTotalSchNightCost);
                return giveJson(WeekSch);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetWeeklySchJson :" + se.Message;
                return null;
            }
        }

        /// <summary>
        /// Finds the date of the first day of the current week from the FirstDayOfWeek system
        /// parameter and returns it as yyyy/MM/dd. On any failure it returns "InvalidDay" and sets
        /// vErrorFlag and vErrorLog, not ErrorFlag and ErrorLog.
        /// </summary>
        public string GetStartDateOfWeek()
        {
            try
            {
                string vStartDayofWeek = GetStartDayOfWeek();
                // An empty start day means either no parameter row or a failure in
                // GetStartDayOfWeek. In both cases the exception carries whatever vErrorLog holds.
                if (vStartDayofWeek == "")
                {
                    throw new Exception(vErrorLog);
                }

                DateTime StartDate = DateTime.Now;
                string CurrentDay = StartDate.DayOfWeek.ToString();
                int currentdayNum = GetNumDate(CurrentDay);
                if (currentdayNum == -1)
                {
                    throw new Exception(vErrorLog);
                }
                int FirstDateofWeek = GetNumDate(vStartDayofWeek);
                if (FirstDateofWeek == -1)
                {
                    throw new Exception(vErrorLog);
                }

                // The branches step back by the difference taken modulo 7, so k and k−7 are
                // treated the same. A difference of 2 or −5 steps back two days, and −1 or 6 steps
                // back six. A difference of 0 matches no branch and leaves today as the start. The
                // time of day is kept until the date-only format drops it.
                int vResult = currentdayNum - FirstDateofWeek;
                if (vResult == -1 || vResult == 6)
                {
                    StartDate = StartDate.AddDays(-6);
                }
                else if (vResult == -2 || vResult == 5)
                {
                    StartDate = StartDate.AddDays(-5);
                }
                else if (vResult == -3 || vResult == 4)
                {
                    StartDate = StartDate.AddDays(-4);
                }
                else if (vResult == 1 || vResult == -6)
                {
                    StartDate = StartDate.AddDays(-1);
                }
                else if (vResult == 2 || vResult == -5)
                {
                    StartDate = StartDate.AddDays(-2);
                }
                else if (vResult == 3 || vResult == -4)
                {
                    StartDate = StartDate.AddDays(-3);
                }
                return StartDate.ToString("yyyy/MM/dd");
            }
            catch (Exception se)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetStartDateOfWeek:- " + se.Message;
                return "InvalidDay";
            }
        }

        /// <summary>
        /// Returns FirstDayOfWeek from the first system-parameter row as text. Both an empty table
        /// and a failure return an empty string, and only vErrorFlag tells them apart.
        /// </summary>
        public string GetStartDayOfWeek()
        {
            try
            {
                DataTable objData = this.objdatahelper.GetSysParameters();
                if (objData == null)
                {
                    throw new Exception(this.vErrorLog);
                }
                else
                {
                    if (objData.Rows.Count > 0)
                    {
                        string vStartDayofWeek = objData.Rows[0]["FirstDayOfWeek"].ToString();
                        return vStartDayofWeek;
                    }
                    return "";
                }
            }
            catch (Exception se)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetStartDayOfWeek:- " + se.Message;
                return "";
            }
        }

        /// <summary>
        /// Deletes a pending leave request for the given user and always answers with a JSON object
        /// whose Result is "True" or "False" and whose ErrorMessage holds the reason. It does not
        /// touch any error flags.
        /// </summary>
        public string DelPendingReq(int vAccountId, int vUserId, int LRID)
        {
            try
            {
                Leaves.Leave objLeave = new Leaves.Leave(vAccountId);
                Boolean bResult = objLeave.DeletePenndingHolidayReq(LRID, vUserId);
                if (bResult == false)
                {
                    throw new Exception(objLeave.ErrorLog);
                }
                Dictionary<string, string> sRoot = new Dictionary<string, string>();
                sRoot.Add("Result", "True");
                sRoot.Add("ErrorMessage", "");
                return giveJson(sRoot);
            }
            catch (Exception se)
            {
                Dictionary<string, string> sRoot = new Dictionary<string, string>();
                sRoot.Add("Result", "False");
                sRoot.Add("ErrorMessage", se.Message);
                return giveJson(sRoot);
            }
        }



        /// <summary>
        /// Wraps the comma-separated ids in an Emp element, one id element each, skipping empty
        /// pieces. "4,,7," becomes
        /// &lt;Emp&gt;&lt;id&gt;4&lt;/id&gt;&lt;id&gt;7&lt;/id&gt;&lt;/Emp&gt;, and an empty string
        /// gives &lt;Emp&gt;&lt;/Emp&gt;. There is no try block, so a null input throws to the
        /// caller.
        /// </summary>
        private string Generate_EmpXml(string vStrId)
        {
            //Set Xml
            string[] vEmpSplit = vStrId.Split(',');
            int vSplitLength = vEmpSplit.Length;
            string vStringBranch = "<Emp>";
            for (int Id = 0; Id <= vSplitLength - 1; Id++)
            {
                if (vEmpSplit[Id] != "")
                {
                    vStringBranch = vStringBranch + "<id>" + vEmpSplit[Id] + "</id>";
                }
            }
            vStringBranch += "</Emp>";
            return vStringBranch;
        }

        /// <summary>
        /// Builds XML of the branches and job roles the user is allowed, then runs the
        /// attendance-hours query with those limits and the given filters. A null table from the
        /// helper is turned into a vErrorFlag failure and a null return.
        /// </summary>
        public DataTable GetAttendanceHoursEmpMix(int sAccountid, string vBranchId, int vEmpId, int vlimit, string vMode, string vSearchString, string vOrderCol, int vStatus, int vUserId, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                ClearErrors();
                CommonXMLS.CommonXML xml = new CommonXMLS.CommonXML(sAccountid);
                string vBranchXML = xml.GetUserBranchXML(vUserId);
                string vJobRoleXML = xml.GetUserJobRoleXML(vUserId);
                DataTable tblData = objdatahelper.GetAttendanceHoursEmpMix(vBranchId, vEmpId, vlimit, vMode, vSearchString, vOrderCol, vStatus, vBranchXML, vJobRoleXML, vFromDate, vToDate);
                if (tblData == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                return tblData;
            }
            catch (Exception e)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetAttendanceHoursEmpMix :" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Lists employees as objects holding id, full name, code, branch id and branch name under
        /// an Employees key. On failure it returns the error text instead of JSON, with ErrorFlag
        /// set.
        /// </summary>
        public string GetEmployees(int vempid)
        {
            try
            {
                Dictionary<string, Object> sData = null;
                List<Dictionary<string, Object>> sEmployees = new List<Dictionary<string, Object>>();
                Dictionary<string, Object> sRoot = new Dictionary<string, Object>();
                DataTable dtData = ocDepartment.GetEmployees("100", 1000, "First", 0, vempid, 0, "");
                if (dtData == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }
                    else
                    {
                        throw (new Exception("Unknown Execption in Decrypt"));
                    }
                }
                else
                {
                    foreach (DataRow _row in dtData.Rows)
                    {
                        sData = new Dictionary<string, Object>();
                        sData.Add("EmpId", Convert.ToString(_row["EmpId"]));
                        // Convert.ToString turns DBNull into an empty string, so a missing name
                        // part leaves only the space.
                        sData.Add("EmpName", Convert.ToString(_row["FirstName"]) + " " + Convert.ToString(_row["LastName"]));
                        sData.Add("EmpCode", Convert.ToString(_row["EmpCode"]));
                        sData.Add("BranchId", Convert.ToString(_row["BranchId"]));
                        sData.Add("BranchName", Convert.ToString(_row["BranchName"]));
                        sEmployees.Add(sData);
                    }
                }
                sRoot.Add("Employees", sEmployees);
                return giveJson(sRoot);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetEmpPersonalDetails :" + se.Message;
                return this.ErrorLog;
            }
        }

        /// <summary>
        /// Returns the pay frequencies as a PayFreqJson array, with each column of the employee's
        /// payroll row added as a top-level key whose value is the column text. Only DOB is
        /// reformatted, as dd-MM-yyyy. If the query returns two rows, the second row's keys are
        /// duplicates, the Add throws and the method returns the error text.
        /// </summary>
        public string GetEmpPayrollDetails(int vEmpId)
        {
            try
            {
                // Set Pay Frequency in Json
                DataTable tblData1 = ocComm.GetPaymentFrequency();
                if (tblData1 == null)
                {
                    if (ocComm.ErrorFlag)
                    {
                        throw new Exception("GetPaymentFrequency :- " + ocComm.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetPaymentFrequency");
                    }
                }

                Dictionary<string, Object> sRoot = new Dictionary<string, Object>();
                Dictionary<string, Object> sData = new Dictionary<string, Object>();
                if (tblData1 == null)
                {
                    throw new Exception("Unknown Exception in SetWeekMonthJson");
                }
                else
                {
                    List<Dictionary<string, string>> PayFreqJson = new List<Dictionary<string, string>>();
                    Dictionary<string, string> SWeeks;
                    foreach (DataRow Row in tblData1.Rows)
                    {
                        SWeeks = new Dictionary<string, string>();
                        SWeeks.Add("Id", Convert.ToString(Row["PayFreqId"]));
                        SWeeks.Add("Name", Convert.ToString(Row["FreqName"]));
                        PayFreqJson.Add(SWeeks);
                    }
                    sRoot.Add("PayFreqJson", PayFreqJson);
                }

                DataTable tblData = this.objdatahelper.GetEmpPayrollDetails(vEmpId);
                if (tblData == null)
                {
                    if (this.objdatahelper.ErrorFlag)
                    {
                        throw (new Exception(this.objdatahelper.ErrorLog));
                    }
                    else
                    {
                        throw (new Exception("Unknown Execption in Decrypt"));
                    }
                }
                else
                {
                    foreach (DataRow _row in tblData.Rows)
                    {
                        foreach (DataColumn _value in tblData.Columns)
                        {
                            if (_value.ColumnName == "DOB")
                            {
                                // Convert.ToDateTime throws on a DBNull DOB, so a payroll row with
                                // no birth date ends in the error path.
                                sRoot.Add(_value.ToString(), Convert.ToDateTime(_row[_value]).ToString("dd-MM-yyyy"));
                            }
                            else
                            {
                                sRoot.Add(_value.ToString(), _row[_value].ToString());
                            }
                        }
                    }
                }
                return giveJson(sRoot);
            }
            catch (Exception se)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetEmpPersonalDetails :" + se.Message;
                return this.ErrorLog;
            }
        }

        /// <summary>
        /// Builds only the pay-frequency list, under the key PayFreq rather than the PayFreqJson
        /// used by GetEmpPayrollDetails. It calls ClearErrors first but reports failure through
        /// vErrorFlag and an empty-string return.
        /// </summary>
        public string GetPayFreqJson()
        {
            string strResult = "";
            try
            {
                ClearErrors();
                // Set Pay Frequency in Json
                DataTable tblData1 = ocComm.GetPaymentFrequency();
                if (tblData1 == null)
                {
                    if (ocComm.ErrorFlag)
                    {
                        throw new Exception("GetPaymentFrequency :- " + ocComm.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetPaymentFrequency");
                    }
                }

                Dictionary<string, Object> sRoot = new Dictionary<string, Object>();
                if (tblData1 == null)
                {
                    throw new Exception("Unknown Exception in SetWeekMonthJson");
                }
                else
                {
                    List<Dictionary<string, string>> PayFreqJson = new List<Dictionary<string, string>>();
                    Dictionary<string, string> SWeeks;
                    foreach (DataRow Row in tblData1.Rows)
                    {
                        SWeeks = new Dictionary<string, string>();
                        // Each frequency becomes an object with Id and Name as strings, and DBNull
                        // values become empty strings.
                        SWeeks.Add("Id", Convert.ToString(Row["PayFreqId"]));
                        SWeeks.Add("Name", Convert.ToString(Row["FreqName"]));
                        PayFreqJson.Add(SWeeks);
                    }
                    sRoot.Add("PayFreq", PayFreqJson);
                }
                return giveJson(sRoot);
            }
            catch (Exception se)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetTaxYearsJson :-" + se.Message;
                return (strResult);
            }
        }
        #endregion
    }
}
