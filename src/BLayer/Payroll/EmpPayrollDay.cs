/*
 * Holds one day of an employee's payroll as plain settable properties with no logic of its own.
 * DailyEmpHours.AddHours reads Date from each day in an EmployeePayroll's PayDay list to find the
 * range it sends to the database.
 */
using System;

namespace Payroll
{
    public class EmpPayrollDay
    {
        /// <summary>
        /// No member of this class sets these; only code that uses the object can write them.
        /// </summary>
        bool vErrorFlag;
        string vErrorLog = string.Empty;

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

        /// <summary>
        /// AddHours compares whole DateTime values with &lt; and &gt;, so time of day counts when
        /// it picks the earliest and latest day.
        /// </summary>
        public DateTime Date { get; set; }
        public int Status { get; set; }
        public double cDailyHours { get; set; }
        public double cDailyAmt { get; set; }
        public string cTrBranchName { get; set; } = string.Empty;
        public string cTrBranchCode { get; set; } = string.Empty;
        public double cLeaveHours { get; set; }
        public string cLeaveCode { get; set; } = string.Empty;
        public string cLColorCode { get; set; } = string.Empty;
        public DateTime cLFromDate { get; set; }
        public DateTime cLToDate { get; set; }
        public double cLDays { get; set; }
        public int cLeaveId { get; set; }
        public int cLIncludeStatus { get; set; }
        public double cLeaveMinutes { get; set; }
        public double cLeaveCost { get; set; }
        public int cLeaveReqId { get; set; }
        public string cLeaveJSON { get; set; } = string.Empty;
        public string cOnLeaveJSON { get; set; } = string.Empty;
    }
}
