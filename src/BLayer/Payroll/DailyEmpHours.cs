/*
 * Loads a branch's name, code and paid weekly hours for a date range, builds payroll objects for a
 * list of employees, and turns their daily hours into weekly hours through stored procedures.
 * SetEmpPayStructure keeps its list in a field that AddHours later walks, so AddHours does nothing
 * until SetEmpPayStructure has run. Branch results are not returned; they land in the cBranch
 * properties. Each operation clears the error state first. On an exception it sets ErrorFlag and
 * an ErrorLog prefixed with its own name, and returns false, null or an empty string instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Employees;

namespace Payroll
{
    public class DailyEmpHours
    {
        /// <summary>
        /// The account is passed on to every EmployeePayroll built in SetEmpPayStructure, and
        /// objSql is bound to the same account in the constructor.
        /// </summary>
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        /// <summary>
        /// Holds the list from the latest SetEmpPayStructure call for AddHours to walk. It is null
        /// until that first call, and after a failed call it holds only the employees processed
        /// before the failure.
        /// </summary>
        List<EmployeePayroll> listEmpPayroll;

        public DailyEmpHours(int cAccountId)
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

        /// <summary>
        /// Filled through SetPayrollWeekCommonData or SetPayrollMinWeekly. If the stored procedure
        /// call fails, all four keep their previous values.
        /// </summary>
        public int cBranchId { get; set; }
        public string cBranchName { get; set; } = string.Empty;
        public string cBranchCode { get; set; } = string.Empty;
        public double cBranchWeeklyHr { get; set; }

        // branch of the week with its paid hours
        void LoadBranchWeek(int pBranchId, DateTime pFromDate, DateTime pToDate)
        {
            // There is no catch here, so exceptions reach the public caller, which turns them into
            // ErrorFlag and ErrorLog; the finally still closes the connection.
            SqlConnection objConn = null;
            try
            {
                SqlParameter[] vSqlParams = new SqlParameter[3];
                vSqlParams[0] = new SqlParameter("@pBranchId", SqlDbType.BigInt);
                vSqlParams[0].Value = pBranchId;
                vSqlParams[1] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                // Only the date part is sent, so any time of day on either bound is dropped.
                vSqlParams[1].Value = pFromDate.Date;
                vSqlParams[2] = new SqlParameter("@pToDate", SqlDbType.DateTime);
                vSqlParams[2].Value = pToDate.Date;
                objConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, "spGetBranchWeekPayMinutes", vSqlParams))
                    dt.Load(objRead);
                // The properties are reset only after the reader has loaded. An empty result
                // leaves name and code empty and hours at 0, while several rows leave the values
                // of the last row.
                cBranchId = pBranchId;
                cBranchName = string.Empty;
                cBranchCode = string.Empty;
                cBranchWeeklyHr = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    cBranchName = Convert.ToString(dr["BranchName"]);
                    cBranchCode = Convert.ToString(dr["BranchCode"]);
                    // Minutes become hours rounded to two places: 2250 minutes gives 37.5, and
                    // 2000 gives 33.33.
                    cBranchWeeklyHr = Math.Round(Convert.ToDouble(dr["WeeklyMinutes"]) / 60, 2);
                }
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        public bool SetPayrollWeekCommonData(DateTime FromDate, DateTime ToDate, int BranchId, int UserId)
        {
            try
            {
                ClearErrors();
                LoadBranchWeek(BranchId, FromDate, ToDate);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetPayrollWeekCommonData:- " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Performs the same load as SetPayrollWeekCommonData and differs only in the prefix
        /// written to ErrorLog on failure.
        /// </summary>
        public bool SetPayrollMinWeekly(int pTBranchId, DateTime pFromDate, DateTime pToDate)
        {
            try
            {
                ClearErrors();
                LoadBranchWeek(pTBranchId, pFromDate, pToDate);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetPayrollMinWeekly:- " + ex.Message;
                return false;
            }
        }

        public List<EmployeePayroll> SetEmpPayStructure(List<EmployeeI> listEmployeeNew, DateTime vPrevWeekStart, DateTime vPrevWeekEnd)
        {
            try
            {
                ClearErrors();
                // Each call replaces the field with a new list, so AddHours only sees employees
                // from the latest call; a null input returns this empty list.
                listEmpPayroll = new List<EmployeePayroll>();
                if (listEmployeeNew != null)
                {
                    foreach (EmployeeI pItemEmployee in listEmployeeNew)
                    {
                        EmployeePayroll pItemEmpPayRoll = new EmployeePayroll(vAccountId);
                        // An empty MiddleName value gives job role 0. Any other value must parse
                        // as an integer, or the conversion throws and the whole call returns null.
                        pItemEmpPayRoll.cJobroleId = Convert.ToInt32(pItemEmployee.Personal.MiddleName.vValue == string.Empty ? "0" : pItemEmployee.Personal.MiddleName.vValue);
                        bool result = pItemEmpPayRoll.SetEmpPayroll(pItemEmployee, vPrevWeekStart, vPrevWeekEnd);
                        if (pItemEmployee.EmpWork.ocMultiJobRole != null)
                        {
                            // These are assigned after SetEmpPayroll, so when a multi job role
                            // exists, its pay rate and pattern overwrite whatever SetEmpPayroll
                            // assigned.
                            pItemEmpPayRoll.cPayRate = pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayRate.vValue;
                            pItemEmpPayRoll.cPayPattern_Id = pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayPatternId.vValue;
                        }
                        // A failed employee stops the loop: the list is not returned, and ErrorLog
                        // carries that employee's ErrorLog behind this method's prefix.
                        if (result == false)
                            throw new Exception(pItemEmpPayRoll.ErrorLog);
                        listEmpPayroll.Add(pItemEmpPayRoll);
                    }
                }
                return listEmpPayroll;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetEmpPayStructure:- " + ex.Message;
                return null;
            }
        }

        // weekly hours of the employees of the last SetEmpPayStructure from their daily hours, over the days
        // of their PayDay lists (the caller moves those days on to the week it copies the hours to)
        public bool AddHours(int pUserId)
        {
            try
            {
                ClearErrors();
                // Before any SetEmpPayStructure call there is nothing to add, and this counts as
                // success.
                if (listEmpPayroll == null)
                    return true;
                foreach (EmployeePayroll ocEmpPayroll in listEmpPayroll)
                {
                    // Employees with no days are skipped. Otherwise the earliest and latest Date
                    // over the list form the range, whatever the order of the days: days 3, 1 and
                    // 5 of a month give 1 to 5.
                    if (ocEmpPayroll.PayDay.Count == 0)
                        continue;
                    DateTime vFromDate = ocEmpPayroll.PayDay[0].Date;
                    DateTime vToDate = ocEmpPayroll.PayDay[0].Date;
                    foreach (EmpPayrollDay ocDay in ocEmpPayroll.PayDay)
                    {
                        if (ocDay.Date < vFromDate) vFromDate = ocDay.Date;
                        if (ocDay.Date > vToDate) vToDate = ocDay.Date;
                    }
                    SqlParameter[] vSqlParams = new SqlParameter[4];
                    vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                    vSqlParams[0].Value = ocEmpPayroll.cEmpId;
                    vSqlParams[1] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                    vSqlParams[1].Value = vFromDate;
                    vSqlParams[2] = new SqlParameter("@pToDate", SqlDbType.DateTime);
                    vSqlParams[2].Value = vToDate;
                    vSqlParams[3] = new SqlParameter("@pUserId", SqlDbType.BigInt);
                    vSqlParams[3].Value = pUserId;
                    // Each employee gets a separate call and nothing here wraps them together. A
                    // failure partway leaves the earlier employees' calls already run while the
                    // method returns false.
                    objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spAddWeeklyHoursFromDaily", vSqlParams);
                }
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddHours:- " + ex.Message;
                return false;
            }
        }

        public string ProcessForSave(string MAData, int SUserId, int SRoleId, int ModuleId, string FunctionId, int BranchId)
        {
            try
            {
                ClearErrors();
                GaldaLia.Man_Att_Json ocManAtt = new GaldaLia.Man_Att_Json(vAccountId);
                string vResult = ocManAtt.ProcessForSave(MAData, SUserId, SRoleId, ModuleId, FunctionId, BranchId);
                // An empty result from Man_Att_Json counts as failure, and its ErrorLog becomes
                // this method's message.
                if (vResult == string.Empty)
                    throw new Exception(ocManAtt.ErrorLog);
                return vResult;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ProcessForSave:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
