/*
 * Builds JSON for attendance screens. AttendanceChangeWeek takes employee and shift tables for one
 * date and adds each employee's details to one shared dictionary: job roles with pay rates, the
 * day's shifts, hours and cost. It then adds job-role flags, branch details and currency, and
 * serialises the dictionary with giveJson. GetTotalHoursForAtt first replaces the 1900-01-01 "no
 * date" value with a computed day or week. It then calls GenerateJsonForAttHours, which loads the
 * row, register and time-record tables and hands them to GenerateAttHoursJson. Each method catches
 * its own exceptions, sets vErrorFlag/vErrorLog or ErrorFlag/ErrorLog, and returns an error string
 * or null instead of throwing.
 */
using Common;
using DashBoards;
using ErrorHandler;
using Leaves;
using Organization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        /// <summary>
        /// Builds the attendance JSON for the date vDate. It loads the schedule lock flag, system
        /// parameters and age-based break rules, then walks tblEmployees. Each employee's shifts
        /// for vDate come from tblEmpShifts, where rows with OverrideStatus = 1 take priority over
        /// ordinary shifts. Footer job-role flags, branch details and currency are added last. On
        /// any failure it returns the error text rather than JSON, with vErrorFlag set, so callers
        /// must check the flag to tell the two apart.
        /// </summary>
        public string AttendanceChangeWeek(int vAccountId, DateTime vDate, string vWeekDay, DataTable tblEmployees, DataTable tblEmpShifts, int vTotalRecord, DateTime vFromDate, DateTime vToDate, int vTBranchId)
        {
            try
            {
                #region Header
                // DayOfWeek.ToString() always yields the English enum name, so GetNumDate maps it
                // to 0–6 and returns -1 only from its catch block.
                string vDate_Day = vDate.DayOfWeek.ToString();
                int vDate_NumDay = GetNumDate(vDate_Day);
                if (vDate_NumDay == -1)
                {
                    throw new Exception(this.vErrorLog);
                }
                Dictionary<string, object> vDataResult = new Dictionary<string, object>();
                Dictionary<string, object> Data_Shift = null;
                List<Dictionary<string, object>> Data_MultipleJobRoles = new List<Dictionary<string, object>>();
                Dictionary<string, object> Data_MultipleJobRolesInfo = null;
                List<Dictionary<string, object>> Data_Week = new List<Dictionary<string, object>>();

                // StartDate is written as day-month-year, for example 05-03-2024 style, not the
                // ISO order used in the shift filters below.
                vDataResult.Add("StartDate", vDate.ToString("dd-MM-yyyy"));

                // The lock status is checked over the whole vFromDate..vToDate range for the
                // branch, not just vDate; -1 means the lookup failed.
                int SL_Flag = objdatahelper.CheckScheduleLockStatus(vTBranchId, vFromDate.Date, vToDate.Date);
                if (SL_Flag == -1)
                {
                    // The message comes from this class's ErrorLog when ErrorFlag is set,
                    // otherwise a fixed text is thrown so the catch still has something to report.
                    if (ErrorFlag)
                    {
                        throw new Exception(ErrorLog);
                    }
                    else
                        throw new Exception("Unknown Exception in GetScheduleLockStatus");
                }
                // SLock is stored as text, for example "1", like every other value in the result.
                vDataResult.Add("SLock", Convert.ToString(SL_Flag));

                SystemParameter.SystemParam systemParam = new SystemParameter.SystemParam(vAccountId);
                DataTable tbl_SysPara = systemParam.GetSysParameters();
                if (tbl_SysPara == null)
                {
                    throw new Exception(systemParam.ErrorLog);
                }

                // Both flags are read from the first row only, so the parameter table must have at
                // least one row or indexing throws into the catch.
                int vHoliday_Calc_Status = Convert.ToInt32(tbl_SysPara.Rows[0]["NI_Calc_Status"]);
                int vHolDayHoursStatus = Convert.ToInt32(tbl_SysPara.Rows[0]["HolDayHoursStatus"]);

                //Taking BreakRules with Age
                DataTable BreakRules_Table = objdatahelper.GetBreakRulesWithAgeGroup();
                // Null signals a failed query, while an empty table is accepted; each shift later
                // filters this table by the employee's age and shift length.
                if (BreakRules_Table == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                // These hold the branch header values and are only filled when vTBranchId is
                // non-zero.
                int Header_BranchId = 0;
                string Header_BranchName = string.Empty;
                string Header_BranchCode = string.Empty;

                // Running totals across employees; Total_Cost only ever receives cost from the
                // ordinary-shift branch, and both are skipped for employees whose custom job role
                // flag is "1".
                double Total_Hours = 0, Total_Cost = 0;

                //header Info
                int total_Emps = tblEmployees.Rows.Count;
                // Replaced for every employee inside the loop, so the footer flags below come from
                // the last employee processed, or from this empty table when tblEmployees has no
                // rows.
                DataTable tbl_JobRoles = new DataTable();
                #endregion

                //Employee For Each
                if (tblEmployees != null)
                {
                    // Each header key is added to the single vDataResult with Add, which throws on
                    // a repeated key. A usable result therefore comes only from a tblEmployees
                    // with one row; with more rows the catch returns the duplicate-key error text.
                    foreach (DataRow dr in tblEmployees.Rows)
                    {
                        #region header

                        int vCurrentLoopNum_ShiftCount = 0;
                        // The row is read partly by column position: index 8 is the work branch
                        // and index 13 the stored pay rate. The query behind tblEmployees must
                        // keep this column order.
                        int vWrkBranchId = Convert.ToInt32(dr[8]);
                        double vCurrentPayRate = Convert.ToDouble(dr[13].ToString());
                        string PayerTitle = dr["Pay_Pattern"].ToString();

                        // The display name joins columns 1 and 2 with a single space.
                        string vEmpName = dr[1].ToString() + " " + dr[2].ToString();

                        vDataResult.Add("EmpId", dr[0].ToString());
                        vDataResult.Add("EmpName", vEmpName);
                        vDataResult.Add("EmpCode", dr[3].ToString());
                        vDataResult.Add("DeptName", dr["DeptName"].ToString());
                        vDataResult.Add("JobRole", dr[18].ToString());
                        vDataResult.Add("JobRoleId", dr[19].ToString());

                        string vEmpId = dr[0].ToString();
                        string vEmpJobRole = dr[19].ToString();

                        string vCustomJobRole = dr[20].ToString();

                        // to calculate age
                        DateTime vDate_Ob = Convert.ToDateTime((Convert.ToDateTime(dr[23]).ToString("yyyy/MM/dd")));
                        DateTime date = System.DateTime.Now;
                        int Year_ob = vDate_Ob.Year;
                        int Year_yt = date.Year;
                        // Age is the difference of calendar years only. Someone born in December
                        // and checked in January twenty-one years later gets 21 here, although
                        // they are still 20.
                        int Year_Age = Year_yt - Year_ob;

                        // Hourly and Fixed pay patterns are converted to an hourly rate by
                        // getHourlyFromFix. Any other pattern replaces the stored rate with the
                        // branch minimum wage for this employee.
                        if (PayerTitle == "Hourly" || PayerTitle == "Fixed")
                        { vCurrentPayRate = getHourlyFromFix(vAccountId, Convert.ToInt32(vEmpId), vCurrentPayRate, PayerTitle, vWrkBranchId, vDate_Ob); }
                        else { vCurrentPayRate = objdatahelper.GetMinimumWageByBranch(Convert.ToInt32(vEmpId), vWrkBranchId); }


                        // GetJobRoles returns null after setting ErrorLog, which is rethrown here.
                        tbl_JobRoles = GetJobRoles(Convert.ToInt32(vEmpId), vFromDate, vToDate);
                        if (tbl_JobRoles == null)
                        {
                            throw new Exception(ErrorLog);
                        }

                        //multiple job role info for paycost calcuation
                        DataTable tbl_MultipleJobRolesInfo = objdatahelper.GetMultipleJobRoleInfoForAttendance(Convert.ToInt32(vEmpId), vDate_Ob, vFromDate, vToDate, vWrkBranchId);
                        // Both branches add the same entry, so MultipleJobRoles always starts with
                        // the employee's main job role at the rate worked out above, whatever the
                        // extra-role count.
                        int vRecCountMultipleJR = tbl_MultipleJobRolesInfo.Rows.Count;
                        if (vRecCountMultipleJR > 0)
                        {
                            Data_MultipleJobRolesInfo = new Dictionary<string, object>();
                            Data_MultipleJobRolesInfo.Add("JobRoleId", dr[19].ToString());
                            Data_MultipleJobRolesInfo.Add("JobRoleName", dr[18].ToString());
                            Data_MultipleJobRolesInfo.Add("PayRate", vCurrentPayRate.ToString());
                            Data_MultipleJobRoles.Add(Data_MultipleJobRolesInfo);
                        }
                        else
                        {
                            Data_MultipleJobRolesInfo = new Dictionary<string, object>();
                            Data_MultipleJobRolesInfo.Add("JobRoleId", dr[19].ToString());
                            Data_MultipleJobRolesInfo.Add("JobRoleName", dr[18].ToString());
                            Data_MultipleJobRolesInfo.Add("PayRate", vCurrentPayRate.ToString());
                            Data_MultipleJobRoles.Add(Data_MultipleJobRolesInfo);
                        }

                        // Each extra job role from the query is appended after the main one with
                        // its own PayRate. The shift loop below reads the same table to price
                        // shifts worked in those roles.
                        if (tbl_MultipleJobRolesInfo.Rows.Count > 0)
                        {
                            foreach (DataRow item2 in tbl_MultipleJobRolesInfo.Rows)
                            {
                                Data_MultipleJobRolesInfo = new Dictionary<string, object>();
                                Data_MultipleJobRolesInfo.Add("JobRoleId", item2["JobRoleId"].ToString());
                                Data_MultipleJobRolesInfo.Add("JobRoleName", item2["JobRoleName"].ToString());
                                Data_MultipleJobRolesInfo.Add("PayRate", item2["PayRate"].ToString());
                                Data_MultipleJobRoles.Add(Data_MultipleJobRolesInfo);
                            }
                        }
                        // The list object is shared; entries added later are still visible when
                        // the dictionary is serialised.
                        vDataResult.Add("MultipleJobRoles", Data_MultipleJobRoles);

                        string vEmpShiftDetail = string.Empty;

                        if (tbl_MultipleJobRolesInfo == null)
                        {
                            throw new Exception(ErrorLog);
                        }

                        #endregion

                        #region Header Loops

                        // Only one day is processed per employee: the date advanced at the end of
                        // the loop body is reset here for the next row.
                        DateTime vCurrentLoopDate = vDate;

                        // Minute and cost accumulators for the single day. Day_TotalHours_Min and
                        // Day_TotalHours_WO_OT_MIN receive identical additions in both shift
                        // branches.
                        double Day_TotalHours_Min = 0;
                        double TotalCost = 0;
                        double Shift_TotalHours_Min = 0;
                        double vShiftPayRate = 0;
                        double Day_TotalHours_WO_OT_MIN = 0;
                        double DayCostWithOT = 0;
                        double DOTCost = 0;
                        double DOThours = 0;

                        //check the employee had a shift on the week day or not
                        DataTable dtLeave = new DataTable();

                        Boolean EmpAvailable = false;

                        #region

                        //check the employee have shift
                        DateTime vShiftDate = vCurrentLoopDate;

                        // DataTable.Select filter: shifts for this employee whose
                        // FromDate..EndDate range covers the day, with dates given as yyyy-MM-dd
                        // strings, sorted by InTime so shifts are listed in start order.
                        string sshift_Filter = "EmpId='" + vEmpId + "' and FromDate <= '" + vShiftDate.ToString("yyyy-MM-dd") + "' and EndDate >='" + vShiftDate.ToString("yyyy-MM-dd") + "' ";
                        DataRow[] result_Shift_Filter = tblEmpShifts.Select(sshift_Filter, "InTime ASC");

                        // A matching shift row is enough to count the employee as available; the
                        // weekday and leave checks run only when no row matches.
                        if (result_Shift_Filter.Length > 0)
                        {
                            EmpAvailable = true;
                        }
                        else
                        {

                            //check the employee has shift or not
                            EmpAvailable = objdatahelper.CheckEmpAvailable(Convert.ToInt32(vEmpId), vShiftDate.ToString("dddd"));

                            if (!EmpAvailable)
                            {
                                if (objdatahelper.ErrorFlag)
                                {
                                    throw new Exception(objdatahelper.ErrorLog);
                                }
                            }

                            //check the employee has a leave or not
                            Leaves.Leave leave = new Leaves.Leave(vAccountId);

                            // The leave lookup is for this exact date. A null result without
                            // ErrorFlag leaves dtLeave null instead of the empty table created
                            // above.
                            dtLeave = leave.CheckEmpLeaveDataTable(vShiftDate.Date, Convert.ToInt32(vEmpId));

                            if (dtLeave == null)
                            {
                                if (leave.ErrorFlag == true)
                                {
                                    throw new Exception(leave.ErrorLog);
                                }
                            }
                        }

                        int vCheckShiftLoops = 0;


                        #endregion

                        // Same date filter as above, limited to override rows (OverrideStatus =
                        // 1). These rows take precedence, and then no ordinary shift is processed
                        // for the day.
                        string sshiftNights_Filter = "EmpId='" + vEmpId + "' and FromDate <= '" + vShiftDate.ToString("yyyy-MM-dd") + "' and EndDate >='" + vShiftDate.ToString("yyyy-MM-dd") + "' and OverrideStatus = 1 ";
                        DataRow[] result_ShiftNights_Filter = tblEmpShifts.Select(sshiftNights_Filter, "InTime ASC");

                        // An unavailable employee gets only a placeholder shift marked PlusDay 0
                        // and OverrideStatus 1. The Shift, DayHours and DayCost keys are written
                        // only in the two branches below.
                        if (!EmpAvailable)
                        {
                            Data_Shift = new Dictionary<string, object>();
                            Data_Shift.Add("PlusDay", "0");
                            Data_Shift.Add("OverrideStatus", "1");

                        }
                        else if (EmpAvailable && result_ShiftNights_Filter.Length > 0)
                        {
                            DataTable dtKPI;
                            double vKPI_Cost, vKPI_Hour;
                            #region Employee has a shift on the week day
                            if (result_ShiftNights_Filter.Length > 0)
                            {
                                //if the employee has more than one shift
                                foreach (DataRow shift in result_ShiftNights_Filter)
                                {
                                    #region

                                    // Shift count for the employee, compared into vCheckShiftLoops
                                    // after the loop.
                                    vCurrentLoopNum_ShiftCount = vCurrentLoopNum_ShiftCount + 1; // count no of shift for the Employee for check who has most shift

                                    Data_Shift = new Dictionary<string, object>();
                                    Data_Shift.Add("PlusDay", shift["PlusDate"].ToString());
                                    Data_Shift.Add("OverrideStatus", shift["OverrideStatus"].ToString());

                                    DateTime vShift_InTime = Convert.ToDateTime(shift["InTime"].ToString());
                                    DateTime vShift_OutTime = Convert.ToDateTime(shift["OutTime"].ToString());
                                    int vShiftPlus = Convert.ToInt32(shift["PlusDate"].ToString());

                                    // In and out times are rebuilt on the loop date from the
                                    // stored hour and minute only; seconds and the stored date
                                    // part are dropped.
                                    DateTime InTime = new DateTime(vCurrentLoopDate.Year, vCurrentLoopDate.Month, vCurrentLoopDate.Day, vShift_InTime.Hour, vShift_InTime.Minute, 0);
                                    DateTime OutTime;

                                    // PlusDate 1 means the shift ends the next day. For example,
                                    // 22:00 in and 06:00 out with PlusDate 1 gives an out time one
                                    // day later, and CalulateHours returns 480.
                                    if (vShiftPlus == 1)
                                    {
                                        OutTime = new DateTime(vCurrentLoopDate.Year, vCurrentLoopDate.Month, vCurrentLoopDate.Day, vShift_OutTime.Hour, vShift_OutTime.Minute, 0).AddDays(1);
                                    }
                                    else
                                    {
                                        OutTime = new DateTime(vCurrentLoopDate.Year, vCurrentLoopDate.Month, vCurrentLoopDate.Day, vShift_OutTime.Hour, vShift_OutTime.Minute, 0);
                                    }

                                    // Only HH:mm is written, so the next-day out time shows as
                                    // 06:00 and PlusDay tells the reader it crossed midnight.
                                    Data_Shift.Add("In", InTime.ToString("HH:mm"));
                                    Data_Shift.Add("Out", OutTime.ToString("HH:mm"));

                                    Day_TotalHours_Min = Day_TotalHours_Min + CalulateHours(InTime, OutTime);
                                    Day_TotalHours_WO_OT_MIN = Day_TotalHours_WO_OT_MIN + CalulateHours(InTime, OutTime);
                                    // Minutes are turned into hours rounded to two places before
                                    // multiplying: 450 minutes gives 7.5 hours, which at a rate of
                                    // 10 costs 75.
                                    DayCostWithOT = DayCostWithOT + (Math.Round((CalulateHours(InTime, OutTime) / 60.0), 2)) * vCurrentPayRate;
                                    Data_Week.Add(Data_Shift);

                                    #endregion
                                }

                                if (vCheckShiftLoops < vCurrentLoopNum_ShiftCount)
                                {
                                    vCheckShiftLoops = vCurrentLoopNum_ShiftCount;
                                }

                            }
                            #endregion

                            #region header (cost/hour)
                            // Data_Week was created before the loop, so the shift list is added
                            // here even if empty.
                            vDataResult.Add("Shift", Data_Week);  // shift of the day
                            // DayHours is the minute total turned into an hours string by
                            // GetHHmmStringFromMin; DayCost has two decimals.
                            vDataResult.Add("DayHours", GetHHmmStringFromMin(Day_TotalHours_WO_OT_MIN));
                            vDataResult.Add("DayCost", DayCostWithOT.ToString("0.00"));
                            #endregion

                            #region kpi


                            //MGR KPI
                            dtKPI = objdatahelper.GetKPIDataDaily(vTBranchId, vCurrentLoopDate.Date);
                            if (dtKPI == null)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                            vKPI_Cost = 0;
                            vKPI_Hour = 0;
                            foreach (DataRow dr1 in dtKPI.Rows)
                            {
                                string vData_BranchId = Convert.ToString(dr1["BranchId"]);
                                string vData_KPI_Hour = Convert.ToString(dr1["KPIHour"]);
                                string vData_KPI_Cost = Convert.ToString(dr1["KPICost"]);
                                string vData_formdate = Convert.ToString(dr1["FromDate"]);
                                double vData_KPI_HourDBL = Convert.ToDouble(vData_KPI_Hour);
                                vKPI_Hour = vKPI_Hour + vData_KPI_HourDBL;
                                vKPI_Cost = vKPI_Cost + Convert.ToDouble(vData_KPI_Cost);
                            }

                            #endregion
                        }
                        else // Employee has no shift on the week day  => checking has a leave or not
                        {
                            // An employee on leave for the day gets no shift, hours or cost keys.
                            if (dtLeave.Rows.Count > 0)
                            {

                            }
                            else
                            {
                                //shift if normal shift, atl shift data jobrole wise

                                string shift_filter = "EmpId='" + vEmpId + "' and FromDate <= '" + vShiftDate.ToString("yyyy-MM-dd") + "' and EndDate >='" + vShiftDate.ToString("yyyy-MM-dd") + "' ";
                                DataRow[] result_shift_Filter = tblEmpShifts.Select(shift_filter, "InTime ASC");
                                int CoutShift = 0;
                                DataTable dtKPI;

                                if (result_shift_Filter.Length > 0)
                                {
                                    foreach (DataRow shift in result_shift_Filter)
                                    {
                                        Data_Shift = new Dictionary<string, object>();
                                        CoutShift = CoutShift + 1;
                                        vCurrentLoopNum_ShiftCount = vCurrentLoopNum_ShiftCount + 1; // count no of shift for the Employee for check who has most shift


                                        Data_Shift.Add("PlusDay", shift["PlusDate"].ToString());


                                        string vShiftJobRoleId = shift["JobRoleId"].ToString();
                                        // The job role of each shift may differ from the
                                        // employee's main role, so its name is looked up per
                                        // shift.
                                        string vShiftJobRoleName = objdatahelper.GetJobRoleNameFromId(Convert.ToInt32(vShiftJobRoleId));
                                        Data_Shift.Add("OverrideStatus", shift["OverrideStatus"].ToString());
                                        Data_Shift.Add("ShiftJobRoleId", shift["JobRoleId"].ToString());
                                        Data_Shift.Add("ShiftJobRoleName", vShiftJobRoleName);

                                        // A shift in the main job role uses the current rate.
                                        // Otherwise the rate comes from the extra-role table row
                                        // with the same JobRoleId, where the last match wins. With
                                        // no match the rate stays 0 and the shift costs nothing.
                                        if (Convert.ToInt32(vEmpJobRole) == Convert.ToInt32(vShiftJobRoleId))
                                        {
                                            vShiftPayRate = vCurrentPayRate;
                                        }
                                        else
                                        {
                                            vShiftPayRate = 0;
                                            foreach (DataRow item2 in tbl_MultipleJobRolesInfo.Rows)
                                            {
                                                if (item2["JobRoleId"].ToString() == vShiftJobRoleId)
                                                {
                                                    vShiftPayRate = Convert.ToDouble(item2["PayRate"]);
                                                }
                                            }
                                        }

                                        // The pay rate used is written per shift so the client can
                                        // show how each shift was priced.
                                        Data_Shift.Add("ShiftPayRate", vShiftPayRate.ToString());


                                        DateTime vShift_InTime = Convert.ToDateTime(shift["InTime"].ToString());
                                        DateTime vShift_OutTime = Convert.ToDateTime(shift["OutTime"].ToString());
                                        int vShiftPlus = Convert.ToInt32(shift["PlusDate"].ToString());

                                        DateTime InTime = new DateTime(vCurrentLoopDate.Year, vCurrentLoopDate.Month, vCurrentLoopDate.Day, vShift_InTime.Hour, vShift_InTime.Minute, 0);
                                        DateTime OutTime;

                                        if (vShiftPlus == 1)
                                        {
                                            OutTime = new DateTime(vCurrentLoopDate.Year, vCurrentLoopDate.Month, vCurrentLoopDate.Day, vShift_OutTime.Hour, vShift_OutTime.Minute, 0).AddDays(1);
                                        }
                                        else
                                        {
                                            OutTime = new DateTime(vCurrentLoopDate.Year, vCurrentLoopDate.Month, vCurrentLoopDate.Day, vShift_OutTime.Hour, vShift_OutTime.Minute, 0);
                                        }

                                        Data_Shift.Add("In", InTime.ToString("HH:mm"));
                                        Data_Shift.Add("Out", OutTime.ToString("HH:mm"));

                                        // Total minutes for this shift before any unpaid-break
                                        // deduction; used both as the break-rule key and as the
                                        // base for the cost.
                                        Shift_TotalHours_Min = CalulateHours(InTime, OutTime);


                                        //checking ignore  or not
                                        string filter_Break_With_Age = "FromAge <= " + Year_Age + " and ToAge >=" + Year_Age + " and FromEmpHours <=" + Shift_TotalHours_Min + " and ToEmpHours >=" + Shift_TotalHours_Min + "";
                                        DataRow[] result_filter_Break_withAge = BreakRules_Table.Select(filter_Break_With_Age);

                                        int ExclBrkF_DB = 0;
                                        if (result_filter_Break_withAge.Length > 0)
                                        {
                                            // With several matching rules, the last row's UnPaid
                                            // value is the one kept.
                                            foreach (DataRow item in result_filter_Break_withAge)
                                            {
                                                ExclBrkF_DB = Convert.ToInt32(item["UnPaid"].ToString());
                                            }
                                        }

                                        if (ExclBrkF_DB != 0)
                                        {
                                            // Unpaid break minutes are removed before hours and
                                            // cost are summed. For example, a 09:00–17:30 shift is
                                            // 510 minutes, a rule with UnPaid 30 leaves 480, and
                                            // at a rate of 12 that is 8.00 hours and 96.00.
                                            Shift_TotalHours_Min = Shift_TotalHours_Min - ExclBrkF_DB;
                                        }

                                        Day_TotalHours_Min = Day_TotalHours_Min + Shift_TotalHours_Min;
                                        Day_TotalHours_WO_OT_MIN = Day_TotalHours_WO_OT_MIN + Shift_TotalHours_Min;

                                        // Shift_TotalHours_Min is a double, so this is real
                                        // division and 480 minutes becomes 8.00 hours.
                                        DOThours = (Math.Round((Shift_TotalHours_Min / 60), 2));
                                        DOTCost = DOThours * vShiftPayRate;
                                        DayCostWithOT = DayCostWithOT + DOTCost;
                                        // TotalCost is filled only here, so Total_Cost at the end
                                        // of the loop includes ordinary shifts but not override
                                        // shifts.
                                        TotalCost = TotalCost + DOTCost;

                                        if (Data_Shift != null)
                                        {
                                            Data_Week.Add(Data_Shift);
                                        }
                                    }
                                    CoutShift = CoutShift + 1;

                                    if (vCheckShiftLoops < vCurrentLoopNum_ShiftCount)
                                    {
                                        vCheckShiftLoops = vCurrentLoopNum_ShiftCount;
                                    }
                                }
                                // Data_Week is never null at this point, so the shift list,
                                // possibly empty, is always what gets written.
                                if (Data_Week != null)
                                {
                                    vDataResult.Add("Shift", Data_Week);  // shift of the day
                                }
                                else
                                {
                                    vDataResult.Add("Shift", "");  // shift of the day
                                }

                                #region header (cost/hour)
                                // The custom job role flag decides the day totals: "1" forces
                                // 00:00 and 0.00, "0" writes the computed values, and any other
                                // value writes neither key.
                                if (vCustomJobRole == "1")
                                {
                                    vDataResult.Add("DayHours", "00:00");
                                    vDataResult.Add("DayCost", "0.00");
                                }
                                else if (vCustomJobRole == "0")
                                {
                                    vDataResult.Add("DayHours", GetHHmmStringFromMin(Day_TotalHours_WO_OT_MIN));
                                    vDataResult.Add("DayCost", DayCostWithOT.ToString("0.00"));
                                }

                                #endregion

                                #region kpi


                                //MGR KPI
                                dtKPI = objdatahelper.GetKPIDataDaily(vTBranchId, vCurrentLoopDate.Date);
                                if (dtKPI == null)
                                {
                                    throw new Exception(objdatahelper.ErrorLog);
                                }
                                #endregion

                            }
                        }

                        // Advances the working date, but the next employee starts again from
                        // vDate.
                        vCurrentLoopDate = vCurrentLoopDate.AddDays(1);

                        // The totals follow the same custom job role rule as DayHours/DayCost:
                        // flag "1" adds nothing, flag "0" adds the day's minutes and
                        // ordinary-shift cost.
                        if (vCustomJobRole == "1")
                        {

                        }
                        else if (vCustomJobRole == "0")
                        {
                            Total_Hours = Total_Hours + Day_TotalHours_Min;
                            Total_Cost = Total_Cost + TotalCost;
                        }

                        #endregion
                    }
                }



                #region footer info

                // The footer flags come from the job-role table of the last employee; if it has
                // several rows, the values of the final row are kept.
                if (tbl_JobRoles.Rows.Count > 0)
                {
                    string vCostExclude = string.Empty;
                    string vIgnoreBreak = string.Empty;
                    string vIgnoreSchedule = string.Empty;
                    string vNightHrExclude = string.Empty;
                    foreach (DataRow dr_JobRoles in tbl_JobRoles.Rows)
                    {
                        vCostExclude = dr_JobRoles["CostExclude"].ToString();
                        vIgnoreBreak = dr_JobRoles["IgnoreBreak"].ToString();
                        vIgnoreSchedule = dr_JobRoles["ExcludeSchedule"].ToString();
                        vNightHrExclude = dr_JobRoles["NightHrExclude"].ToString();
                    }

                    vDataResult.Add("CostExcludeState", vCostExclude);
                    vDataResult.Add("IgnoreBreak", vIgnoreBreak);
                    vDataResult.Add("ExcludeSchedule", vIgnoreSchedule);
                    vDataResult.Add("NightHrExclude", vNightHrExclude);
                }
                else
                {
                    // With no job-role rows the four flag keys are still written as empty strings,
                    // so the JSON always carries them.
                    vDataResult.Add("CostExcludeState", "");
                    vDataResult.Add("IgnoreBreak", "");
                    vDataResult.Add("ExcludeSchedule", "");
                    vDataResult.Add("NightHrExclude", "");
                }

                #endregion
                // Branch info is fetched even for branch 0. A null table means failure, while for
                // a non-zero id the first row must exist.
                DataTable tbl_BranchInfo = objdatahelper.GetInfoByBranchId(vTBranchId);
                if (tbl_BranchInfo == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }


                // Branch 0 is treated as no particular branch, and the three branch fields are
                // sent empty.
                if(vTBranchId == 0)
                {
                    vDataResult.Add("BranchId", "");
                    vDataResult.Add("BranchName", "");
                    vDataResult.Add("BranchCode", "");
                }
                else
                {
                    Header_BranchId = Convert.ToInt32(tbl_BranchInfo.Rows[0]["BranchId"]);
                    Header_BranchName = Convert.ToString(tbl_BranchInfo.Rows[0]["BranchName"]);
                    Header_BranchCode = Convert.ToString(tbl_BranchInfo.Rows[0]["BranchCode"]);
                    vDataResult.Add("BranchId", Convert.ToString(Header_BranchId));
                    vDataResult.Add("BranchName", Header_BranchName);
                    vDataResult.Add("BranchCode", Header_BranchCode);
                }
               

                #region Currency
                DataTable tbl_Currency = objCompany.PopulateCurrency();
                if (tbl_Currency == null)
                {
                    throw new Exception(objCompany.ErrorLog);
                }
                string userCurrency = "";
                // A currency is taken from the table only when there is exactly one row; zero or
                // several rows fall back to the pound sign.
                if (tbl_Currency.Rows.Count == 1)
                {
                    userCurrency = tbl_Currency.Rows[0]["Currency"].ToString();
                }
                else
                {
                    userCurrency = "£";
                }
                vDataResult.Add("CurrencyCode", userCurrency);
                #endregion



                // The dictionary, including the nested shift and job-role lists, is serialised by
                // giveJson into the returned string.
                return giveJson(vDataResult);
            }
            catch(Exception ex)
            {
                // The message is prefixed with the method name in vErrorLog, and that same text is
                // returned in place of JSON.
                vErrorLog = "AttendanceChangeWeek :-" + ex.Message;
                vErrorFlag = true;
                return vErrorLog;
            }
        }


        /// <summary>
        /// Returns the whole minutes between two times. Only the Hours and Minutes parts of the
        /// difference are kept: 09:00 to 17:30 gives 8 h 30 m, so 480 + 30 = 510. Whole days in the
        /// difference are dropped, and seconds are ignored.
        /// </summary>
        private int CalulateHours(DateTime InTime, DateTime OutTime)
        {
            // The difference is added onto a fixed base at midnight, and the TimeSpan built from
            // its ticks is read back only for its Hours and Minutes parts.
            DateTime checking_date = new DateTime(1900, 1, 1, 0, 0, 0);
            TimeSpan checking_diff1 = OutTime.Subtract(InTime);
            checking_date = checking_date.AddHours(checking_diff1.Hours);
            checking_date = checking_date.AddMinutes(checking_diff1.Minutes);
            TimeSpan checking_diff = new TimeSpan(checking_date.Ticks);

            int hrMin = 0;
            int checking_totalHrs = checking_diff.Hours;
            if (checking_totalHrs > 0)
            {
                hrMin = 60 * checking_totalHrs;//get mintus of hrs
            }

            hrMin = hrMin + checking_diff.Minutes;
            return hrMin;
        }

        /// <summary>
        /// Maps an English day name to 0–6 with Sunday as 0. Any other string also maps to 0; -1 is
        /// returned only from the catch, after setting vErrorFlag.
        /// </summary>
        private int GetNumDate(string day)
        {
            try
            {
                switch (day)
                {
                    case "Sunday":
                        return 0;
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
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetNumDate :-" + ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Returns the employee's job roles for the date range. On failure it returns null and sets
        /// ErrorFlag with an ErrorLog prefixed "GetJobRoles# ", which callers rethrow.
        /// </summary>
        public DataTable GetJobRoles(int EmpId, DateTime FrmDate, DateTime EndDate)
        {
            try
            {
                this.ClearErrors();
                DataTable dt = objdatahelper.GetEmployeeJobRoles(EmpId, FrmDate, EndDate);
                if (dt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                return dt;
            }
            catch (Exception ex)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "GetJobRoles# " + ex.Message;
                return null;
            }

        }

        #region Attendance Hours

        /// <summary>
        /// Entry point for the attendance hours view. A vFromDate of 1900-01-01 that also equals
        /// vToDate means no date was chosen, and the range is then derived from the account's start
        /// day of the week: a single day in DMA mode, seven days in WMA mode. The rest is delegated
        /// to GenerateJsonForAttHours.
        /// </summary>
        public string GetTotalHoursForAtt(int vAccountId, DateTime vFromDate,
            int vBranchId, int vLastRecId, int vLimit, string vMode,
            string vSearchString, string vOrderCol, int vUserId, string vDetails,
            int vModeId, string vFuncId, int vRoleId, string vType, int vDefaulter,
            int vViewSts, int vEmpId, DateTime vToDate, string vAttMode)
        {
            try
            {
                this.ClearErrors();
                bool vFlagCanVIew = true;
                DateTime standardDateTime = new DateTime(1900, 1, 1);
                int DtResult = DateTime.Compare(vFromDate, standardDateTime);
                int ModeTypeResult = DateTime.Compare(vFromDate, vToDate);
                // Both conditions must hold, so an explicit date, or a range whose ends differ, is
                // passed through unchanged.
                if (DtResult == 0 && ModeTypeResult == 0)
                {
                    if (vAttMode == "DMA")
                    {
                        SystemParameter.SystemParam systemParam = new SystemParameter.SystemParam(vAccountId);
                        string vStartDayOfWeek = systemParam.GetStartDateOfWeek();
                        // "InvalidDay" without ErrorFlag leaves both dates at the 1900 value, and
                        // they are passed on as they are.
                        if (vStartDayOfWeek == "InvalidDay")
                        {
                            if (systemParam.ErrorFlag)
                            {
                                throw new Exception(systemParam.ErrorLog);
                            }
                        }
                        else
                        {
                            clsComman clsmaster = new clsComman(vAccountId);
                            // Both ends come from the same StoreDate call, so day mode covers
                            // exactly one date.
                            vFromDate = clsmaster.StoreDate(vStartDayOfWeek);
                            vToDate = clsmaster.StoreDate(vStartDayOfWeek);
                        }
                    }

                    if (vAttMode == "WMA")
                    {
                        SystemParameter.SystemParam systemParam = new SystemParameter.SystemParam(vAccountId);
                        string vStartDayOfWeek = systemParam.GetStartDateOfWeek();
                        if (vStartDayOfWeek == "InvalidDay")
                        {
                            if (systemParam.ErrorFlag)
                            {
                                throw new Exception(systemParam.ErrorLog);
                            }
                        }
                        else
                        {
                            clsComman clsmaster = new clsComman(vAccountId);
                            vFromDate = clsmaster.StoreDate(vStartDayOfWeek);
                            // Week mode ends six days after the start, so the range covers seven
                            // days including both ends.
                            vToDate = vFromDate.Date.AddDays(6);
                        }
                    }
                }
                if (vFlagCanVIew)
                {
                    //last record rec id is the emp database valu
                    string jsonStr = this.GenerateJsonForAttHours(vAccountId, vFromDate, vBranchId, vLastRecId, vLimit,
                        vMode, vSearchString, vOrderCol, vUserId, vDefaulter, vRoleId, vFuncId, vViewSts, vEmpId, vToDate, vAttMode);
                    // An empty string is treated as failure only when ErrorFlag is set; otherwise
                    // the empty result is returned as it is.
                    if (jsonStr == "")
                    {
                        if (this.ErrorFlag)
                        {
                            throw new Exception(vErrorLog);
                        }
                    }
                    else
                    {
                        objCommon = new Common.clsComman(vAccountId);
                        bool InsertLog = true;
                        if (InsertLog == false)
                        {
                            if (objCommon.ErrorFlag)
                            {
                                throw new Exception(objCommon.ErrorLog);
                            }
                        }
                        else
                        {
                            return jsonStr;
                        }
                    }
                    return jsonStr;
                }
                else
                {
                    throw new Exception("Access Denied");
                }
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetTotalHoursForAtt :- " + ex.Message;
                // Unlike vErrorLog, the returned text is the bare exception message without the
                // method-name prefix.
                return ex.Message;
            }
        }

        /// <summary>
        /// Gathers the tables for the attendance hours JSON. It loads role function access,
        /// regions, the user's branches and attendance comments, then the employee rows for day
        /// (DMA) or week (WMA) mode. Next come attendance register, time record and shift time
        /// record data for those employees. It sets the paging offset vLastEmpIDOffset and passes
        /// everything to GenerateAttHoursJson.
        /// </summary>
        public string GenerateJsonForAttHours(int vAccountId, DateTime vFromDate,
            int vBranchId, int vLastRecId, int vLimit, string vMode,
            string vSearchString, string vOrderCol, int vUserId, int vDefaulter,
            int vRoleId, string vFuncId, int vViewSts, int vEmpId, DateTime vToDate,string vAttMode)
        {
            try
            {
                this.ClearErrors();

                //menuaccess 1- view ,2-edit
                DataTable tbl_FunctionAccess = objdatahelper.GetRoleFunctionAccess(vRoleId, Convert.ToInt32(vFuncId));
                if (tbl_FunctionAccess == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                Company objHR = new Company(vAccountId);

                DataTable dtRegion = objHR.PopulateRegion();
                if (dtRegion == null)
                {
                    throw new Exception(objHR.ErrorLog);
                }
                CommonXMLS.CommonXML objCommonXML = new CommonXMLS.CommonXML(vAccountId);
                DataTable dtUserBranch = objCommonXML.GetUserBranchTB(vUserId);
                if (dtUserBranch == null)
                {
                    throw new Exception(objCommonXML.ErrorLog);
                }
                // Branch 0 defaults to the user's first branch when the user has any; otherwise it
                // stays 0 and day mode tries again below.
                if (vBranchId == 0 && dtUserBranch.Rows.Count > 0)
                {
                    vBranchId = Convert.ToInt32(dtUserBranch.Rows[0]["BranchId"]);
                }

                #region Attendance Header info

                DataTable dtAttCmt = objdatahelper.AttendanceComment();
                if (dtAttCmt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                #endregion

                string sumbranchhours = "0";

                #region branchtotalhr

                DataTable dt_month = new DataTable();
                // In day mode the branch total for the single date is read from the first row of
                // the result, so that table must have a row; TotalHours is treated as minutes and
                // formatted as hours.
                if (vAttMode == "DMA")
                {
                    dt_month = GetBranchHourDateWiseTable(vFromDate, vFromDate, vBranchId, vUserId);
                    sumbranchhours = GetHHmmStringFromMin(Convert.ToDouble(dt_month.Rows[0]["TotalHours"]));
                }
                else
                {
                    sumbranchhours = "0";
                }


                #endregion

                #region RowData

                //rowinfo
                DataTable tbl_RowInfo = new DataTable();
                DataTable tbl_EmpRows = new DataTable();
                switch (vAttMode)
                {
                    //Day Mode
                    case "DMA":
                        {
                            // If the branch is still unset, the branch list is looked up for
                            // vEmpId instead of the user, and a missing branch stops the request
                            // with "No Branch Found".
                            if (vBranchId == 0)
                            {
                                dtUserBranch = objCommonXML.GetUserBranchTB(vEmpId);
                                if (dtUserBranch == null)
                                {
                                    throw new Exception(objCommonXML.ErrorLog);
                                }
                                if (dtUserBranch.Rows.Count > 0)
                                {
                                    DataRow dr = dtUserBranch.Rows[0];
                                    vBranchId = Convert.ToInt32(dr["BranchId"]);
                                }
                                else
                                {
                                    throw new Exception("No Branch Found");
                                }
                            }
                            string vXMLString = objCommonXML.GetUserJobRoleXML(vUserId);
                            // Day mode loads one page of employee rows, starting after vLastRecId
                            // and limited to vLimit, filtered by the user's job roles, search
                            // text, order column and view status.
                            tbl_RowInfo = objdatahelper.GetAttDAEmpsJobRoleWiseMix(vLastRecId, vFromDate, vBranchId, vLimit, vMode, vSearchString, vOrderCol, vViewSts, vUserId, vXMLString, vEmpId);
                            if (tbl_RowInfo == null)
                            {
                                if (objdatahelper.ErrorFlag)
                                {
                                    throw new Exception(objdatahelper.ErrorLog);
                                }
                            }
                            //noofRow
                            if (tbl_RowInfo.Rows.Count > 0)
                            {
                                DataView view = new DataView(tbl_RowInfo);
                                // Distinct EmpId values from the rows become the employee list for
                                // the XML-based queries below.
                                tbl_EmpRows = view.ToTable(true, "EmpId");
                            }
                        }
                        break;
                    //week mode
                    case "WMA":
                        {
                            // With no employee chosen, week mode fetches the list from the start
                            // (offset 0) and uses the first row's EmpId, so a single employee's
                            // week is shown.
                            if (vEmpId == 0)
                            {
                                string vXMLString = objCommonXML.GetUserJobRoleXML(vUserId);
                                tbl_RowInfo = objdatahelper.GetAttDAEmpsJobRoleWiseMix(0, vFromDate, vBranchId, vLimit, vMode, vSearchString, vOrderCol, vViewSts, vUserId, vXMLString, vEmpId);
                                if (tbl_RowInfo == null)
                                {
                                    throw new Exception(objdatahelper.ErrorLog);
                                }
                                if (tbl_RowInfo.Rows.Count > 0)
                                {
                                    DataRow dr = tbl_RowInfo.Rows[0];
                                    vEmpId = Convert.ToInt32(dr["EmpId"]);
                                }
                            }

                            //week sorting
                            tbl_RowInfo = GetEmpWeeklyAttDetail(vEmpId, vFromDate, vToDate);
                            if (tbl_RowInfo == null)
                            {
                                if (this.ErrorFlag)
                                {
                                    throw new Exception(ErrorLog);
                                }
                            }
                            //noofRow
                            if (tbl_RowInfo.Rows.Count > 0)
                            {
                                DataView view = new DataView(tbl_RowInfo);
                                tbl_EmpRows = view.ToTable(true, "Emp_Id");
                            }
                        }
                        break;
                    default:
                        break;
                }

                #endregion

                #region MyRegion

                //From side- mgr kpi 
                DataTable tbl_AttRegData = new DataTable();
                DataTable tbl_AttTimeRec = new DataTable();
                DataTable tbl_ShiftTR = new DataTable();

                // The normal path queries the full vFromDate..vToDate range with an XML built from
                // the distinct employee ids.
                if (vDefaulter == 0)
                {
                    tbl_AttRegData = objdatahelper.AttendanceRegisterDataEmpXML(vFromDate, vToDate, GenerateEMP_Xmlv3(tbl_EmpRows, vAttMode));
                    if (tbl_AttRegData == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    tbl_AttTimeRec = objdatahelper.GetEmpTRData(vFromDate, vToDate, GenerateEMP_Xmlv3(tbl_EmpRows, vAttMode));
                    if (tbl_AttTimeRec == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    tbl_ShiftTR = objdatahelper.GetShiftTimeRecordData(vFromDate, vToDate, GenerateEMP_Xmlv3(tbl_EmpRows, vAttMode));
                    if (tbl_ShiftTR == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }
                else
                {
                    //defaulters need to be get the table order proper
                    tbl_AttRegData = objdatahelper.AttendanceRegisteDefaulterEmpXML(vFromDate, vFromDate, GenerateEMP_Xmlv2(tbl_RowInfo));
                    if (tbl_AttRegData == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    tbl_AttTimeRec = objdatahelper.GetEmpTRAttData(vFromDate, vFromDate, GenerateAttReg_Xml(tbl_AttRegData));
                    if (tbl_AttTimeRec == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    tbl_ShiftTR = objdatahelper.GetShiftTimeRecordData(vFromDate, vFromDate, GenerateEMP_Xmlv2(tbl_RowInfo));
                    if (tbl_ShiftTR == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }
                // The offset is reset first. In day mode it becomes the last row's RecId so the
                // next page continues from there; in week mode with rows it stays cleared; with no
                // rows it stays at the incoming vLastRecId.
                ClearLastEmpId();
                if (tbl_RowInfo.Rows.Count > 0)
                {
                    DataRow drLastOffset = tbl_RowInfo.Rows[tbl_RowInfo.Rows.Count - 1];
                    if (vAttMode == "DMA")
                    {
                        vLastEmpIDOffset = Convert.ToString(drLastOffset["RecId"]);
                    }
                }
                else
                {
                    vLastEmpIDOffset = vLastRecId.ToString();
                }

                #endregion

                #region Json

                // All loaded tables, the branch hour total and the month table go to
                // GenerateAttHoursJson; an empty result is treated as failure and reported through
                // vErrorLog.
                string returnJson = GenerateAttHoursJson(vAccountId, vFromDate, vToDate, dtAttCmt, tbl_RowInfo, tbl_AttRegData, tbl_AttTimeRec, tbl_FunctionAccess, 992, vUserId, tbl_ShiftTR, vAttMode, sumbranchhours, vRoleId, dt_month);
                if (returnJson == "")
                {
                    throw new Exception(this.vErrorLog);
                }
                return returnJson;
                #endregion
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GenerateJsonForAttHours :- " + ex.Message;
                // The bare exception message is returned, while vErrorLog keeps the prefixed text
                // for callers that check vErrorFlag.
                return ex.Message;
            }
        }

        #endregion

    }
}
