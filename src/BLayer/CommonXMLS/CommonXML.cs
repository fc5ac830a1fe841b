/*
 * Reads the branches or job roles a user may see and packs their ids into small XML texts, or
 * builds the same job-role form from a comma-separated list. LoadUserTable does the read and lets
 * exceptions pass up, and IdsXml turns one table column into an id list. The public methods catch
 * errors, set ErrorFlag and ErrorLog, and answer null or an empty string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Core;

namespace CommonXMLS
{
    public class CommonXML
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public CommonXML(int AccountId)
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
        /// Has no catch of its own: failures reach the public caller's catch, while finally still
        /// closes the connection. dt.Load reads every row before that close.
        /// </summary>
        DataTable LoadUserTable(string SPQry, int vUserId)
        {
            SqlConnection oConn = null;
            try
            {
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@UserId", SqlDbType.Int);
                spars[0].Value = vUserId;
                oConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                dt.Load(objSql.ExecuteReader(oConn, CommandType.StoredProcedure, SPQry, spars));
                return dt;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Each value passes through Convert.ToInt32, so only digits and a sign reach the markup,
        /// and a DBNull id throws. An empty table gives just the root pair, such as
        /// "&lt;Branch&gt;&lt;/Branch&gt;".
        /// </summary>
        static string IdsXml(string vRoot, DataTable dt, string vColumn)
        {
            StringBuilder sb = new StringBuilder("<" + vRoot + ">");
            foreach (DataRow dr in dt.Rows)
                sb.Append("<id>").Append(Convert.ToInt32(dr[vColumn])).Append("</id>");
            return sb.Append("</" + vRoot + ">").ToString();
        }

        // columns BranchId, BranchName, BranchCode of the branches the user may see
        public DataTable GetUserBranchTB(int vUserId)
        {
            try
            {
                ClearErrors();
                // The table is handed out as loaded; it is null only on error.
                return LoadUserTable("spGetUserBranch", vUserId);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserBranchTB:- " + ex.Message;
                return null;
            }
        }

        // <Branch><id>1</id>...</Branch>
        public string GetUserBranchXML(int vUserId)
        {
            try
            {
                ClearErrors();
                return IdsXml("Branch", LoadUserTable("spGetUserBranch", vUserId), "BranchId");
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserBranchXML:- " + ex.Message;
                return string.Empty;
            }
        }

        // <JobRole><id>1</id>...</JobRole>
        public string GetUserJobRoleXML(int vUserId)
        {
            try
            {
                ClearErrors();
                // Same pattern as branches, keyed on the JobRoleId column.
                return IdsXml("JobRole", LoadUserTable("spGetUserJobRole", vUserId), "JobRoleId");
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserJobRoleXML:- " + ex.Message;
                return string.Empty;
            }
        }

        // "1,2,3" -> <JobRole><id>1</id><id>2</id><id>3</id></JobRole>
        public string Generate_JobRoleXML(string vResultJRId)
        {
            try
            {
                ClearErrors();
                StringBuilder sb = new StringBuilder("<JobRole>");
                // Null reads as empty and blank pieces are skipped, so " 1,,2 " gives ids 1 and 2.
                // Any piece that is not an integer, such as "a", throws and the whole answer is
                // "".
                foreach (string vId in (vResultJRId ?? string.Empty).Split(','))
                    if (vId.Trim() != string.Empty)
                        sb.Append("<id>").Append(Convert.ToInt32(vId.Trim())).Append("</id>");
                return sb.Append("</JobRole>").ToString();
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "Generate_JobRoleXML:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
