/*
 * Builds one employee's day-by-day schedule for a date range and totals its minutes, pay cost and
 * NI cost. SetEmpSchedule reads the employee's details, shifts and leave through three stored
 * procedures. It then walks each date, turning matching shift rows into ScheduledShift entries and
 * the first covering leave row into leave fields on the ScheduledDay. NightMinutes supplies the
 * night-pay share of each shift's cost. SetEmpSchedule fills the public properties, and on failure
 * ErrorFlag and ErrorLog say why.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Core;
using Leaves;
using EmpDayStatus = GaldaLia.Man_Att_Json.EmpDayStatus;

namespace KZShift
{
    public class EmployeeSchedule
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        LeaveData objData;
        /// <summary>
        /// Leave id compared with each leave row's LeaveId to choose the hour-based holiday
        /// calculation instead of the contract-day one.
        /// </summary>
        const int HolidayLeaveId = 1;

        public EmployeeSchedule(int cAccountId)
        {
            vAccountId = cAccountId;
            objSql = new ClsSQLHelper(cAccountId);
            objData = new LeaveData(objSql);
        }

        public bool ErrorFlag
        {
            get { return vErrorFlag; }
            set { vErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return vErrorLog; }
            set { vErrorLog = value; }
        }

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        public object EmpId { get; set; }
        public object EmpCode { get; set; }
        public string EmpName { get; set; }
        public int BranchId { get; set; }
        public object EmployeeJson { get; set; }
        public object PayRate { get; set; }
        public object JobroleId { get; set; }
        public object JobroleName { get; set; }
        public object SchTotalAllow { get; set; }
        public object IsContractShow { get; set; }
        public object ContractHours { get; set; }
        public object MultiJRStatus { get; set; }
        public List<ScheduledDay> ScheduledDay { get; set; }
        // minutes, as ScheduledDay.DailyHours
        public double TotalWeekHours { get; set; }
        public double TotalWeekCost { get; set; }
        public double TotalNICost { get; set; }

        // Builds the employee's days from pFDateMinusOne to pEDatePlusOne; the totals cover the days in between.
        public bool SetEmpSchedule(Employees.EmployeeI objEmp, DateTime pFDateMinusOne, DateTime pEDatePlusOne, DateTime cAvailInTime,
            double cNightPay, DateTime cNightInTime, DateTime cNightOutTime, int cBranchNightFlag)
        {
            try
            {
                // Errors from an earlier call are cleared first, so ErrorFlag and ErrorLog
                // describe only this run.
                ClearErrors();
                DataTable dtInfo = objData.Table("spGetEmpScheduleInfo", LeaveData.Param("@EmpId", SqlDbType.Int, objEmp.EmpId));
                // An unknown employee is turned into an exception so it reaches the catch below,
                // which returns false with the id in ErrorLog.
                if (dtInfo.Rows.Count == 0)
                    throw new Exception("Employee " + objEmp.EmpId + " not found");
                DataRow drInfo = dtInfo.Rows[0];
                EmpId = Convert.ToInt32(drInfo["EmpId"]);
                EmpCode = Convert.ToString(drInfo["EmpCode"]);
                EmpName = Convert.ToString(drInfo["EmpName"]).Trim();
                // A positive BranchId on the passed employee takes precedence over the stored one;
                // 0 or a negative value falls back to the database value.
                BranchId = objEmp.BranchId > 0 ? objEmp.BranchId : Convert.ToInt32(drInfo["BranchId"]);
                double vPayRate = Convert.ToDouble(drInfo["PayRate"]);
                PayRate = vPayRate;
                JobroleId = Convert.ToInt32(drInfo["JobRoleId"]);
                JobroleName = Convert.ToString(drInfo["JobRoleName"]);
                SchTotalAllow = Convert.ToInt32(drInfo["SchTotalAllow"]);
                IsContractShow = Convert.ToInt32(drInfo["IsContractShow"]);
                double vContractHours = Convert.ToDouble(drInfo["ContractHours"]);
                ContractHours = vContractHours;
                MultiJRStatus = Convert.ToInt32(drInfo["MultiJRStatus"]);
                // NIPercent is a percentage applied once to the week's cost at the end, e.g. 13.8
                // turns 500 of cost into 69.00 of NI.
                double vNIPercent = Convert.ToDouble(drInfo["NIPercent"]);
                EmployeeJson = LeaveData.Json(LeaveData.Row(drInfo));

                // Both queries span the full range including the two bounding days, so the outer
                // days can still show shifts and leave although they stay out of the totals.
                DataTable dtShifts = objData.Table("spGetEmpScheduledShifts",
                    LeaveData.Param("@EmpId", SqlDbType.Int, EmpId),
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, pFDateMinusOne.Date),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, pEDatePlusOne.Date));
                DataTable dtLeaves = objData.Table("spGetEmpLeaveForSchedule",
                    LeaveData.Param("@EmpId", SqlDbType.Int, EmpId),
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, pFDateMinusOne.Date),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, pEDatePlusOne.Date));

                // Contract hours are split evenly over five days for non-holiday leave: 37.5
                // contract hours give 7.5 hours per leave day.
                double vDayContractHours = vContractHours / 5;
                ScheduledDay = new List<ScheduledDay>();
                // The totals are reset because the same object can be filled again for another
                // employee or range.
                TotalWeekHours = 0;
                TotalWeekCost = 0;
                for (DateTime vDate = pFDateMinusOne.Date; vDate <= pEDatePlusOne.Date; vDate = vDate.AddDays(1))
                {
                    ScheduledDay sDay = new ScheduledDay();
                    sDay.Date = vDate;
                    // Only dates strictly between the bounds get DayFlag 1: in a range of nine
                    // dates the first and last get 0 and the seven between get 1.
                    sDay.DayFlag = (vDate > pFDateMinusOne.Date && vDate < pEDatePlusOne.Date) ? 1 : 0;
                    sDay.ScheduledShift = new List<ScheduledShift>();
                    // Status 0 means nothing on the day; the shift loop and then the leave block
                    // may overwrite it.
                    sDay.Status = 0;
                    sDay.LeaveHours = 0;
                    sDay.LeaveMinutes = 0;
                    sDay.LeaveCost = 0;

                    DataRow drLeave = null;
                    // Only the first leave row covering this date is used; any later overlapping
                    // leave rows are ignored for this day.
                    foreach (DataRow dr in dtLeaves.Rows)
                        if (Convert.ToDateTime(dr["FromDate"]).Date <= vDate && Convert.ToDateTime(dr["ToDate"]).Date >= vDate)
                        {
                            drLeave = dr;
                            break;
                        }

                    // Every shift row is scanned for every date and rows for other dates are
                    // skipped, so the work grows with days times rows.
                    foreach (DataRow dr in dtShifts.Rows)
                    {
                        if (Convert.ToDateTime(dr["ShiftDate"]).Date != vDate)
                            continue;
                        // A week-off row only sets the status; it adds no shift, minutes or cost.
                        if (Convert.ToInt32(dr["WeekOff"]) == 1)
                        {
                            sDay.Status = (int)EmpDayStatus.WO;
                            continue;
                        }
                        // Only the time of day is taken from StartTime and EndTime, and it is
                        // placed on the loop date.
                        DateTime vIn = vDate + Convert.ToDateTime(dr["StartTime"]).TimeOfDay;
                        DateTime vOut = vDate + Convert.ToDateTime(dr["EndTime"]).TimeOfDay;
                        int vPlusDay = Convert.ToInt32(dr["PlusDay"]);
                        // An end at or before the start, or PlusDay 1, moves the end to the next
                        // day, so 22:00 to 06:00 lasts 480 minutes.
                        if (vOut <= vIn || vPlusDay == 1)
                            vOut = vOut.AddDays(1);
                        // Break minutes are subtracted and the result is floored at zero: 480
                        // minutes with a 30-minute break gives 450, and a break longer than the
                        // shift gives 0.
                        double vMinutes = Math.Max(0, (vOut - vIn).TotalMinutes - Convert.ToDouble(dr["BreakMinutes"]));
                        // A shift-level PayRate above zero overrides the employee's rate; cost is
                        // paid minutes converted to hours times the rate, e.g. 450 minutes at 10
                        // gives 75.
                        double vRate = Convert.ToDouble(dr["PayRate"]) > 0 ? Convert.ToDouble(dr["PayRate"]) : vPayRate;
                        double vCost = vMinutes / 60 * vRate;
                        // Night pay is added only when the branch flag is 1 and the night rate is
                        // positive; it is measured on the full in-to-out span, with no break taken
                        // off.
                        if (cBranchNightFlag == 1 && cNightPay > 0)
                            vCost += NightMinutes(vIn, vOut, cNightInTime, cNightOutTime) / 60 * cNightPay;

                        Shift objShift = new Shift(vAccountId);
                        objShift.ShiftId = Convert.ToInt32(dr["ShiftId"]);
                        objShift.ShiftName = Convert.ToString(dr["ShiftName"]);
                        objShift.StartTime = vIn;
                        objShift.EndTime = vOut;

                        Dictionary<string, object> vShiftJson = new Dictionary<string, object>();
                        vShiftJson.Add("ShiftId", objShift.ShiftId);
                        vShiftJson.Add("ShiftName", objShift.ShiftName);
                        // In and Out carry only HH:mm, so for a shift that ends the next day only
                        // PlusDay shows the crossing.
                        vShiftJson.Add("In", vIn.ToString("HH:mm"));
                        vShiftJson.Add("Out", vOut.ToString("HH:mm"));
                        vShiftJson.Add("Break", Convert.ToInt32(dr["BreakMinutes"]));
                        vShiftJson.Add("Minutes", Math.Round(vMinutes, 0));
                        vShiftJson.Add("Cost", vCost.ToString("0.00"));
                        vShiftJson.Add("BranchId", Convert.ToString(dr["BranchId"]));

                        ScheduledShift sShift = new ScheduledShift();
                        sShift.Shift = objShift;
                        sShift.ShiftJSON = LeaveData.Json(vShiftJson);
                        // PlusDay is taken from the adjusted end time, so it is 1 whenever the
                        // shift crosses midnight, including when the row's end time was simply
                        // earlier than its start.
                        sShift.PlusDay = vOut.Date > vDate ? 1 : 0;
                        sShift.OverrideStatus = Convert.ToInt32(dr["OverrideStatus"]);
                        sShift.JobRoleId = Convert.ToInt32(dr["JobRoleId"]);
                        sShift.JobRoleName = Convert.ToString(dr["JobRoleName"]);
                        sDay.ScheduledShift.Add(sShift);

                        // Several shifts on one date add up here, e.g. two 240-minute shifts give
                        // 480.
                        sDay.DailyHours += vMinutes;
                        sDay.DailyCost += vCost;
                        // Once a row for the date is a transfer, a later non-transferred shift row
                        // does not replace that status, but a later week-off row still does, so
                        // the row order matters.
                        if (Convert.ToInt32(dr["Transferred"]) == 1)
                        {
                            sDay.Status = (int)EmpDayStatus.Transfer;
                            sDay.TrBranchName = Convert.ToString(dr["BranchName"]);
                            sDay.TrBranchCode = Convert.ToString(dr["BranchCode"]);
                        }
                        else if (sDay.Status != (int)EmpDayStatus.Transfer)
                        {
                            sDay.Status = (int)EmpDayStatus.Shift;
                        }
                    }

                    // Leave is applied after the shifts, so its status replaces whatever the
                    // shifts set, while the shifts' minutes and cost stay in the day's totals.
                    if (drLeave != null)
                    {
                        int vLeaveId = Convert.ToInt32(drLeave["LeaveId"]);
                        double vLDays = Convert.ToDouble(drLeave["Days"]);
                        DateTime vLFrom = Convert.ToDateTime(drLeave["FromDate"]).Date;
                        DateTime vLTo = Convert.ToDateTime(drLeave["ToDate"]).Date;
                        // The span counts both end dates, so a leave starting and ending on the
                        // same date spans 1 day.
                        int vSpanDays = (int)(vLTo - vLFrom).TotalDays + 1;
                        // holiday (LeaveId 1) requests are in hours, the others in days
                        bool vHalfDay = vLeaveId != HolidayLeaveId && vLDays < vSpanDays && vLDays % 1 != 0 && vDate == vLTo;
                        // Holiday hours are spread evenly over the span, e.g. 15 hours over two
                        // dates gives 7.5 per date. Other leave uses the five-day contract share,
                        // halved on the half day, so 7.5 becomes 3.75.
                        double vLeaveHours = vLeaveId == HolidayLeaveId ? vLDays / vSpanDays : (vHalfDay ? vDayContractHours / 2 : vDayContractHours);
                        int vInclude = Convert.ToInt32(drLeave["LIncludeStatus"]);
                        // Leave is costed at the employee's base rate only when LIncludeStatus is
                        // 1; otherwise it is shown on the day but costs nothing.
                        double vLeaveCost = vInclude == 1 ? vLeaveHours * vPayRate : 0;
                        string vLeaveJson = LeaveData.Json(LeaveData.Row(drLeave));

                        sDay.Status = vHalfDay ? (int)EmpDayStatus.cEmpOnLeave : (int)EmpDayStatus.Leave;
                        sDay.LCode = Convert.ToString(drLeave["LCode"]);
                        sDay.LColorCode = Convert.ToString(drLeave["LColorCode"]);
                        sDay.LFromDate = vLFrom;
                        sDay.LToDate = vLTo;
                        sDay.LDays = vLDays;
                        sDay.LeaveId = vLeaveId;
                        sDay.LIncludeStatus = vInclude;
                        sDay.LeaveHours = vLeaveHours;
                        sDay.LeaveMinutes = Math.Round(vLeaveHours * 60, 0);
                        sDay.LeaveCost = Math.Round(vLeaveCost, 2);
                        sDay.LeaveReqId = Convert.ToInt32(drLeave["LeaveReqId"]);
                        sDay.LeaveJSON = vLeaveJson;
                        sDay.OnLeaveJSON = vLeaveJson;
                        if (vInclude == 1)
                        {
                            // Leave hours are converted to minutes before joining DailyHours,
                            // which holds minutes.
                            sDay.DailyHours += vLeaveHours * 60;
                            sDay.DailyCost += vLeaveCost;
                        }
                    }

                    // DayFlag is stored as object, so it is converted back to int for the
                    // comparison.
                    if (Convert.ToInt32(sDay.DayFlag) == 1)
                    {
                        TotalWeekHours += sDay.DailyHours;
                        TotalWeekCost += sDay.DailyCost;
                    }
                    ScheduledDay.Add(sDay);
                }
                // NI is taken from the unrounded week cost and then rounded to two places.
                TotalNICost = Math.Round(TotalWeekCost * vNIPercent / 100, 2);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including the missing employee, leaves the properties and
                // ScheduledDay holding whatever was assigned before the exception.
                vErrorFlag = true;
                vErrorLog = "SetEmpSchedule:- " + ex.Message;
                return false;
            }
        }

        // Minutes of [vIn, vOut) inside the night window (cNightInTime to cNightOutTime, possibly over midnight).
        static double NightMinutes(DateTime vIn, DateTime vOut, DateTime cNightInTime, DateTime cNightOutTime)
        {
            double vMinutes = 0;
            // Windows are built for every date from the day before the shift starts to the date it
            // ends, so a window that opened the previous evening still counts for a shift starting
            // after midnight.
            for (DateTime vDay = vIn.Date.AddDays(-1); vDay <= vOut.Date; vDay = vDay.AddDays(1))
            {
                DateTime vNightIn = vDay + cNightInTime.TimeOfDay;
                DateTime vNightOut = vDay + cNightOutTime.TimeOfDay;
                // A window whose end is at or before its start runs over midnight, so its end
                // moves to the next day.
                if (vNightOut <= vNightIn)
                    vNightOut = vNightOut.AddDays(1);
                // Each window contributes its overlap with the shift, from the later start to the
                // earlier end. With a night of 22:00 to 06:00 and a 20:00 to 04:00 shift, only
                // that day's window overlaps, from 22:00 to 04:00, giving 360 minutes.
                DateTime vFrom = vIn > vNightIn ? vIn : vNightIn;
                DateTime vTo = vOut < vNightOut ? vOut : vNightOut;
                if (vTo > vFrom)
                    vMinutes += (vTo - vFrom).TotalMinutes;
            }
            return vMinutes;
        }
    }
}
