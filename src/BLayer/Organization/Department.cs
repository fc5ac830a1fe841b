/*
 * Fetches employee lists for one account. Paged employee rows come from a stored procedure, and
 * period-wise employee details come from GaldaLia.Man_Att_Json. Both public methods clear the
 * error state first and catch every exception. On failure they return null, set ErrorFlag and
 * write the method name and message to ErrorLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Employees;
using static Core.ClsSQLHelper;

namespace Organization
{
    public class Department
    {
        /// <summary>
        /// Kept so the Man_Att_Json created in GetEmpPeriodWiseDetails is scoped to the same
        /// account as objSql.
        /// </summary>
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Department(int cAccountId)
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
        /// This helper has no catch of its own; the calling method's try block records any failure.
        /// </summary>
        DataTable LoadTable(string SPName, SqlParameter[] spars)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPName, spars);
        }

        public DataTable GetEmployees(string vFuncId, int vLimit, string vMode, int vLastEmpId, int vUserId, int vBranchId, string vSearch)
        {
            try
            {
                ClearErrors();
                return LoadTable("spDeptGetEmployees", new SqlParameter[] {
                    Param("@FuncId", SqlDbType.NVarChar, vFuncId), Param("@vLimit", SqlDbType.Int, vLimit),
                    Param("@Mode", SqlDbType.NVarChar, vMode), Param("@LastEmpId", SqlDbType.Int, vLastEmpId),
                    Param("@UserId", SqlDbType.Int, vUserId), Param("@BranchId", SqlDbType.Int, vBranchId),
                    Param("@Search", SqlDbType.NVarChar, vSearch) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployees:- " + ex.Message;
                return null;
            }
        }

        public List<EmployeeI> GetEmpPeriodWiseDetails(int pBranchId, int pLimit, string pMode, int pUserId, DateTime pStartDate, DateTime pEndDate, int pSort, int pPageNo, int pOffset, string pSearch)
        {
            try
            {
                ClearErrors();
                // A new Man_Att_Json is made for each call with this account's id.
                GaldaLia.Man_Att_Json ocManAtt = new GaldaLia.Man_Att_Json(vAccountId);
                List<EmployeeI> listEmployee = ocManAtt.GetEmpPeriodWiseDetails(pBranchId, pLimit, pMode, pUserId, pStartDate, pEndDate, pSort, pPageNo, pOffset, pSearch);
                // A null list is that helper's failure signal. Its own ErrorLog is rethrown, so
                // this class's log reads "GetEmpPeriodWiseDetails:- " followed by the inner
                // message.
                if (listEmployee == null)
                    throw new Exception(ocManAtt.ErrorLog);
                return listEmployee;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPeriodWiseDetails:- " + ex.Message;
                return null;
            }
        }
    }
}
