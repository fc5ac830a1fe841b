/*
 * Builds one employee's pay for a date range into this object's public properties. SetEmpPayroll
 * copies identity and contract fields from the EmployeeI and asks Systems.System for the job-role
 * leave status. It then reads daily hours over one connection and makes an EmpPayrollDay for each
 * calendar day, with hours times rate and running weekly totals. A second read on the same
 * connection can then replace those totals with manually entered weekly hours. The connection is
 * closed in finally, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Employees;
using EmpDayStatus = GaldaLia.Man_Att_Json.EmpDayStatus;

namespace Payroll
{
    public class EmployeePayroll
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public EmployeePayroll(int cAccountId)
        {
            vAccountId = cAccountId;
            objSql = new ClsSQLHelper(cAccountId);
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

        public int cEmpId { get; set; }
        public string cEmpName { get; set; } = string.Empty;
        public string cEmpCode { get; set; } = string.Empty;
        public int cAge { get; set; }
        public int cBranchId { get; set; }
        public int cContractMinutes { get; set; }
        public int cJRWiseLeaveStatus { get; set; }
        public int cJobroleId { get; set; }
        public string cJobroleName { get; set; } = string.Empty;
        public int cPayPattern_Id { get; set; }
        public double cPayRate { get; set; }
        public double cWeeklyTotalMinutes { get; set; }
        public double cWeeklyTotalAmt { get; set; }
        public List<EmpPayrollDay> PayDay { get; set; } = new List<EmpPayrollDay>();

        public bool SetEmpPayroll(EmployeeI pItemEmployee, DateTime pStartDate, DateTime pEndDate)
        {
            SqlConnection objConn = null;
            try
            {
                ClearErrors();
                cEmpId = pItemEmployee.EmpId;
                cEmpName = (pItemEmployee.Personal.FirstName.vValue + " " + pItemEmployee.Personal.LastName.vValue).Trim();
                cEmpCode = pItemEmployee.EmpWork.EmpCode.vValue;
                cAge = pItemEmployee.Personal.Age.vValue;
                cBranchId = pItemEmployee.BranchId;
                cContractMinutes = Convert.ToInt32(pItemEmployee.ContractMinutes);
                // Man_Att_Json stores the job role name of the employee in EndTime
                cJobroleName = pItemEmployee.EndTime ?? string.Empty;

                Systems.System ocSystem = new Systems.System(vAccountId);
                cJRWiseLeaveStatus = ocSystem.getJRLeaveDayHourStatus(cEmpId);
                // Systems.System reports failure through its own flag rather than by throwing, so
                // its log is rethrown here to reach this method's catch.
                if (ocSystem.ErrorFlag)
                    throw new Exception(ocSystem.ErrorLog);

                // Without a multi-job-role record the rate is 0, which makes each daily row's
                // HrlyRate apply instead.
                double vPayRate = pItemEmployee.EmpWork.ocMultiJobRole != null ? pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayRate.vValue : 0;

                SqlParameter[] vSqlParams = new SqlParameter[3];
                vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = cEmpId;
                vSqlParams[1] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                vSqlParams[1].Value = pStartDate.Date;
                vSqlParams[2] = new SqlParameter("@pToDate", SqlDbType.DateTime);
                vSqlParams[2].Value = pEndDate.Date;
                objConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                // Reads all daily rows for the range once, so the day loop below matches them in
                // memory.
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, "spGetEmpDailyHours", vSqlParams))
                    dt.Load(objRead);

                PayDay = new List<EmpPayrollDay>();
                cWeeklyTotalMinutes = 0;
                cWeeklyTotalAmt = 0;
                // Both bounds are cut to midnight, so the range is inclusive by calendar day: a
                // 7-day week gives 7 entries even when the start carries a time.
                for (DateTime vDay = pStartDate.Date; vDay <= pEndDate.Date; vDay = vDay.AddDays(1))
                {
                    EmpPayrollDay ocDay = new EmpPayrollDay();
                    ocDay.Date = vDay;
                    // Days before the date of joining are marked cDOJ; they still take hours if a
                    // row exists for that date.
                    ocDay.Status = vDay < pItemEmployee.EmpWork.DOJ.vValue.Date ? (int)EmpDayStatus.cDOJ : (int)EmpDayStatus.Default;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (Convert.ToDateTime(dr["WorkDate"]).Date != vDay)
                            continue;
                        // 7.5 hours at a rate of 12.40 give cDailyAmt 93.00 and add 450 to
                        // cWeeklyTotalMinutes.
                        double vRate = vPayRate > 0 ? vPayRate : Convert.ToDouble(dr["HrlyRate"]);
                        ocDay.cDailyHours = Convert.ToDouble(dr["Hours"]);
                        ocDay.cDailyAmt = Math.Round(ocDay.cDailyHours * vRate, 2);
                    }
                    cWeeklyTotalMinutes += ocDay.cDailyHours * 60;
                    cWeeklyTotalAmt += ocDay.cDailyAmt;
                    PayDay.Add(ocDay);
                }

                // weekly hours entered through manual attendance stand for the week's total
                vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = cEmpId;
                vSqlParams[1] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                vSqlParams[1].Value = pStartDate.Date;
                DataTable dtWeek = new DataTable();
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, "spGetEmpWeeklyManualHours", vSqlParams))
                    dtWeek.Load(objRead);
                foreach (DataRow dr in dtWeek.Rows)
                {
                    // A positive BasicRate wins; otherwise the job-role rate applies, e.g. BasicHr
                    // 37.5 at 11 gives 2250 minutes and 412.50.
                    double vRate = Convert.ToDouble(dr["BasicRate"]) > 0 ? Convert.ToDouble(dr["BasicRate"]) : vPayRate;
                    // The totals are assigned, not added to, so the daily sums are replaced while
                    // the PayDay entries stay as computed.
                    cWeeklyTotalMinutes = Convert.ToDouble(dr["BasicHr"]) * 60;
                    cWeeklyTotalAmt = Math.Round(Convert.ToDouble(dr["BasicHr"]) * vRate, 2);
                }
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetEmpPayroll:- " + ex.Message;
                return false;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
    }
}
