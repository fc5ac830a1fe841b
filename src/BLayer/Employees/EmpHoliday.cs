/*
 * Loads a list of leave ids from a stored procedure that takes no parameters and wraps each id in
 * an stLeaveId. It returns null and sets the error state on failure, and it opens and closes its
 * own connection for each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Leaves;

namespace Employees
{
    public class EmpHoliday
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public EmpHoliday(int AccountId)
        {
            vAccountId = AccountId;
            objSql = new ClsSQLHelper(AccountId);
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
        /// Each row's LeaveId is converted to a string and stored in vValue. An empty result gives
        /// an empty list rather than null, so null always means the load failed.
        /// </summary>
        public List<stLeaveId> SetLeaveIncludeList()
        {
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, "spGetEmpHolidayLeaveInclude");
                List<stLeaveId> listLeaveId = new List<stLeaveId>();
                while (dr.Read())
                {
                    stLeaveId item = new stLeaveId();
                    item.vValue = Convert.ToString(dr["LeaveId"]);
                    listLeaveId.Add(item);
                }
                dr.Close();
                return listLeaveId;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetLeaveIncludeList:- " + ex.Message;
                return null;
            }
            finally
            {
                // Runs on both paths and releases the connection even when reading a row throws.
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }
    }
}
