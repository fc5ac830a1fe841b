/*
 * Looks up a user's pension access value through a stored procedure scalar and returns it as an
 * int, reporting failures through ErrorFlag and ErrorLog.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Payroll
{
    public class PayrollDBHelper
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public PayrollDBHelper(int cAccountId)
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

        public int GetPensionAccess(int pUserId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = new SqlParameter[1];
                vSqlParams[0] = new SqlParameter("@pUserId", SqlDbType.BigInt);
                vSqlParams[0].Value = pUserId;
                // A query that returns no value gives null, which Convert.ToInt32 turns into 0. A
                // DBNull or non-numeric value throws and leads to -1.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetPensionAccess", vSqlParams));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetPensionAccess:- " + ex.Message;
                // -1 marks failure and is kept apart from the 0 that a missing value yields.
                return -1;
            }
        }
    }
}
