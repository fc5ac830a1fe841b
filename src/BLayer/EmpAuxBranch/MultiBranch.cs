/*
 * Reads one employee's branch assignments through a data reader and returns them as JSON, as an
 * object whose Branches key holds one entry per row. On failure it returns an empty string and
 * sets ErrorFlag and ErrorLog. The connection is opened inside the try block and closed in the
 * finally block, so it is released on both the success and the failure path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace EmpAuxBranch
{
    public class MultiBranch
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public MultiBranch(int SAccountId)
        {
            vAccountId = SAccountId;
            objSql = new ClsSQLHelper(SAccountId);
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
        /// The rows are copied field by field into dictionaries while the reader is open, and the
        /// dictionaries are exported only after the reader is closed. No rows still produce a
        /// Branches key with an empty list.
        /// </summary>
        public string GetEmployeeMultiBranchJson(int SUserId)
        {
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = SUserId;
                // The connection must be open before ExecuteReader can use it. It stays null if
                // opening throws, and that null is what the finally block then passes to
                // CloseDatabaseConncetion.
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, "spGetEmployeeMultiBranch", spars);
                List<Dictionary<string, object>> BranchList = new List<Dictionary<string, object>>();
                while (dr.Read())
                {
                    Dictionary<string, object> dicBranch = new Dictionary<string, object>();
                    dicBranch.Add("BranchId", Convert.ToString(dr["BranchId"]));
                    dicBranch.Add("BranchCode", Convert.ToString(dr["BranchCode"]));
                    dicBranch.Add("BranchName", Convert.ToString(dr["BranchName"]));
                    // A null date becomes an empty string; any other date is written as
                    // day-month-year, so 5 March 2021 becomes "05-03-2021".
                    dicBranch.Add("FromDate", dr["FromDate"] == DBNull.Value ? "" : Convert.ToDateTime(dr["FromDate"]).ToString("dd-MM-yyyy"));
                    dicBranch.Add("ToDate", dr["ToDate"] == DBNull.Value ? "" : Convert.ToDateTime(dr["ToDate"]).ToString("dd-MM-yyyy"));
                    dicBranch.Add("MainBranch", Convert.ToString(dr["MainBranch"]));
                    BranchList.Add(dicBranch);
                }
                // The reader is closed here only on the success path; when an exception is thrown,
                // only the connection is closed, by the finally block.
                dr.Close();
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                retValue.Add("Branches", BranchList);
                return Jayrock.Json.Conversion.JsonConvert.ExportToString(retValue);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeeMultiBranchJson:- " + ex.Message;
                return string.Empty;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }
    }
}
