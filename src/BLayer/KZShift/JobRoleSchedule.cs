/*
 * Builds a day-by-day list of scheduled shifts for every job role in a date range, with
 * head-count-weighted minutes but no pay or leave. SetJobRoleSchedule runs one query for the whole
 * range and sorts its rows into ScheduledDay entries held in cScheduledDay. It reports failure
 * through ErrorFlag and ErrorLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Core;
using Leaves;
using EmpDayStatus = GaldaLia.Man_Att_Json.EmpDayStatus;

namespace KZShift
{
    public class JobRoleSchedule
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        LeaveData objData;
        /// <summary>
        /// Replaced with a new list on each SetJobRoleSchedule call.
        /// </summary>
        List<ScheduledDay> cScheduledDay;

        public JobRoleSchedule(int cAccountId)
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

        // Loads the shifts scheduled by job role, day by day (Employees.EmpJobRole exposes no member to narrow it to one job role).
        public bool SetJobRoleSchedule(Employees.EmpJobRole objEmp, DateTime pFDateMinusOne, DateTime pEDatePlusOne)
        {
            try
            {
                ClearErrors();
                DataTable dt = objData.Table("spGetJobRoleSchedule",
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, pFDateMinusOne.Date),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, pEDatePlusOne.Date));
                cScheduledDay = new List<ScheduledDay>();
                for (DateTime vDate = pFDateMinusOne.Date; vDate <= pEDatePlusOne.Date; vDate = vDate.AddDays(1))
                {
                    ScheduledDay sDay = new ScheduledDay();
                    sDay.Date = vDate;
                    // DayFlag is 1 only for dates strictly between the two bounds, the same rule
                    // EmployeeSchedule uses.
                    sDay.DayFlag = (vDate > pFDateMinusOne.Date && vDate < pEDatePlusOne.Date) ? 1 : 0;
                    sDay.ScheduledShift = new List<ScheduledShift>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (Convert.ToDateTime(dr["ShiftDate"]).Date != vDate)
                            continue;
                        Shift objShift = new Shift(vAccountId);
                        objShift.ShiftId = Convert.ToInt32(dr["ShiftId"]);
                        objShift.ShiftName = Convert.ToString(dr["ShiftName"]);
                        objShift.StartTime = vDate + Convert.ToDateTime(dr["StartTime"]).TimeOfDay;
                        objShift.EndTime = vDate + Convert.ToDateTime(dr["EndTime"]).TimeOfDay;
                        // An end at or before the start, or PlusDay 1, moves the end to the next
                        // day, so 22:00 to 06:00 lasts 480 minutes.
                        if (objShift.EndTime <= objShift.StartTime || Convert.ToInt32(dr["PlusDay"]) == 1)
                            objShift.EndTime = objShift.EndTime.AddDays(1);
                        ScheduledShift sShift = new ScheduledShift();
                        sShift.Shift = objShift;
                        // ShiftJSON here is the whole database row, not a shaped subset as in
                        // EmployeeSchedule.
                        sShift.ShiftJSON = LeaveData.Json(LeaveData.Row(dr));
                        sShift.PlusDay = objShift.EndTime.Date > vDate ? 1 : 0;
                        sShift.OverrideStatus = Convert.ToInt32(dr["OverrideStatus"]);
                        sShift.JobRoleId = Convert.ToInt32(dr["JobRoleId"]);
                        sShift.JobRoleName = Convert.ToString(dr["JobRoleName"]);
                        sDay.ScheduledShift.Add(sShift);
                        // Minutes are the full shift length times EmpCount, with no break taken
                        // off: a 09:00 to 17:00 shift for three employees adds 1440.
                        sDay.DailyHours += (objShift.EndTime - objShift.StartTime).TotalMinutes * Convert.ToInt32(dr["EmpCount"]);
                    }
                    // Status is Shift when the date has any row and 0 otherwise; no week-off,
                    // transfer or leave status is set here.
                    sDay.Status = sDay.ScheduledShift.Count > 0 ? (int)EmpDayStatus.Shift : 0;
                    cScheduledDay.Add(sDay);
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure cScheduledDay may still hold the days built before the exception.
                vErrorFlag = true;
                vErrorLog = "SetJobRoleSchedule:- " + ex.Message;
                return false;
            }
        }
    }
}
