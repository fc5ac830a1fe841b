using System;
using System.Collections.Generic;

namespace KZShift
{
    // Status: a GaldaLia.Man_Att_Json.EmpDayStatus value: 3 transferred to another branch, 4 on leave, 5 week off, 6 scheduled shift(s),
    // 11 on leave half a day; 0 nothing.
    public class ScheduledDay
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// 1 for days strictly inside the requested range and 0 for the two edge days. Only flagged
        /// days count in the week totals.
        /// </summary>
        public object DayFlag { get; set; }
        public int Status { get; set; }
        public object TrBranchName { get; set; }
        public object TrBranchCode { get; set; }
        /// <summary>
        /// In hours. LeaveMinutes holds the same value as rounded minutes.
        /// </summary>
        public object LeaveHours { get; set; }
        public object LCode { get; set; }
        public object LColorCode { get; set; }
        public DateTime LFromDate { get; set; }
        public DateTime LToDate { get; set; }
        public object LDays { get; set; }
        public object LeaveId { get; set; }
        public object LIncludeStatus { get; set; }
        public object LeaveMinutes { get; set; }
        public object LeaveCost { get; set; }
        public object LeaveReqId { get; set; }
        public object LeaveJSON { get; set; }
        public object OnLeaveJSON { get; set; }
        public List<ScheduledShift> ScheduledShift { get; set; }
        // minutes: the callers format it with GetHHmmStringFromMin
        public double DailyHours { get; set; }
        public double DailyCost { get; set; }
    }
}
