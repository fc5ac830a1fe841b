/*
 * Fetches one page of employee payroll hours for a period from a stored procedure, over a
 * connection it opens itself and closes in finally whether or not the read succeeds. Failures set
 * ErrorFlag and a prefixed ErrorLog and return null, so callers must check for null before reading
 * rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Payroll
{
    public class QuickProcess
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public QuickProcess(int AccountId)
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

        public DataTable GetEmpPayrollHours(int vlimit, string vMode, string vSearchString, int vUserId, int vBranchId, int pPeriodId, int vPageNo)
        {
            // Declared outside the try so the finally can hand it to CloseDatabaseConncetion even
            // when opening or reading fails; in that case it may still be null.
            SqlConnection objConn = null;
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = new SqlParameter[7];
                vSqlParams[0] = new SqlParameter("@vLimit", SqlDbType.Int);
                vSqlParams[0].Value = vlimit;
                // The size given caps the text sent for vMode at 50 characters and for
                // vSearchString at 100.
                vSqlParams[1] = new SqlParameter("@vMode", SqlDbType.NVarChar, 50);
                vSqlParams[1].Value = vMode;
                vSqlParams[2] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 100);
                vSqlParams[2].Value = vSearchString;
                vSqlParams[3] = new SqlParameter("@vUserId", SqlDbType.Int);
                vSqlParams[3].Value = vUserId;
                // Declared BigInt although the argument is an int; every int fits, so nothing is
                // lost.
                vSqlParams[4] = new SqlParameter("@vBranchId", SqlDbType.BigInt);
                vSqlParams[4].Value = vBranchId;
                vSqlParams[5] = new SqlParameter("@PeriodId", SqlDbType.Int);
                vSqlParams[5].Value = pPeriodId;
                vSqlParams[6] = new SqlParameter("@vPageNo", SqlDbType.Int);
                vSqlParams[6].Value = vPageNo;
                objConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                // The reader is disposed as soon as the table has loaded, before the finally
                // closes the connection it runs on.
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, "spGetQuickEmpPayrollHours", vSqlParams))
                    dt.Load(objRead);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayrollHours:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
    }
}
