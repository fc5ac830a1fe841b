/*
 * Wraps two stored procedures that answer access questions for a user, each run through this
 * object's ClsSQLHelper. Every public method first clears the error fields. On an exception it
 * sets ErrorFlag and an ErrorLog prefixed with the method name, then returns a sentinel instead of
 * throwing, so callers must read ErrorFlag after each call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace ACLI
{
    public class Acl
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Acl(int AccountId)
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

        // 1 = access, 0 = no access, -1 = error
        public int CheckUserBranchAccess(int UserId, int BranchId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@UserId", SqlDbType.Int);
                spars[0].Value = UserId;
                spars[1] = new SqlParameter("@BranchId", SqlDbType.Int);
                spars[1].Value = BranchId;
                // Any positive scalar counts as access. A null scalar (no rows) converts to 0 and
                // gives 0. A DBNull scalar throws in Convert.ToInt32 and ends in the catch as -1.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckUserBranchAccess", spars)) > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckUserBranchAccess:- " + ex.Message;
                return -1;
            }
        }

        // columns FunctionId, FunctionName, Access, Add, Edit, Delete, View of the user's role for the listed functions
        public DataTable GetUserAccessDetails(int pUserId, string pFunctionIds)
        {
            // Starts as null so the finally block, whose close call accepts null, still runs when
            // opening the connection fails.
            SqlConnection oConn = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@UserId", SqlDbType.Int);
                spars[0].Value = pUserId;
                spars[1] = new SqlParameter("@FunctionIds", SqlDbType.NVarChar, 1000);
                spars[1].Value = pFunctionIds;
                // The connection is opened here and closed in finally; dt.Load reads every row
                // first, so the table is complete before the connection closes.
                oConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                dt.Load(objSql.ExecuteReader(oConn, CommandType.StoredProcedure, "spGetUserAccessDetails", spars));
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserAccessDetails:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }
    }
}
