/*
 * Looks up the branches a user may access through spGetUserBranch and returns them either as a
 * JSON array or as the first branch id. The private loader lets exceptions through. Each public
 * method clears the error state, catches, logs under its own name and returns a sentinel: an empty
 * string or -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Jayrock.Json.Conversion;

namespace Systems
{
    public class UserManagement
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public UserManagement(int AccountId)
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
        /// Opens its own connection and closes it in finally, so the connection is released even
        /// when the reader or Load throws.
        /// </summary>
        DataTable GetUserBranch(int UserId)
        {
            SqlConnection oConn = null;
            try
            {
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@UserId", SqlDbType.Int);
                spars[0].Value = UserId;
                oConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                dt.Load(objSql.ExecuteReader(oConn, CommandType.StoredProcedure, "spGetUserBranch", spars));
                return dt;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        public string GetUserBranchJson(int UserId)
        {
            try
            {
                ClearErrors();
                // Each row becomes a three-key object, e.g.
                // [{"BranchId":3,"BranchName":"North","BranchCode":"N1"}]. A user with no branches
                // gets "[]", which differs from the empty string returned on failure.
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                foreach (DataRow dr in GetUserBranch(UserId).Rows)
                {
                    Dictionary<string, object> Dr = new Dictionary<string, object>();
                    // A DBNull BranchId makes Convert.ToInt32 throw, which fails the whole call
                    // rather than skipping the row.
                    Dr.Add("BranchId", Convert.ToInt32(dr["BranchId"]));
                    Dr.Add("BranchName", Convert.ToString(dr["BranchName"]));
                    Dr.Add("BranchCode", Convert.ToString(dr["BranchCode"]));
                    Rows.Add(Dr);
                }
                return JsonConvert.ExportToString(Rows);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserBranchJson:- " + ex.Message;
                return string.Empty;
            }
        }

        // first branch the user has access to, 0 if none, -1 on error
        public int GetUserTopFirstBranch(int UserId)
        {
            try
            {
                ClearErrors();
                DataTable dt = GetUserBranch(UserId);
                // "First" is the first row in the order the procedure returns them; 0 for no rows
                // is kept apart from -1 for a failure.
                return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["BranchId"]) : 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserTopFirstBranch:- " + ex.Message;
                return -1;
            }
        }
    }
}
