/*
 * Wraps dashboard stored procedures for one account, and each public method makes a single stored
 * procedure call through one of two private helpers. Reads go through LoadTable, which returns a
 * DataTable or null. Writes go through NonQuery, which returns true or false. Both helpers reset
 * and then set the shared ErrorFlag and ErrorLog, so a caller must read those right after the call
 * it cares about, before the next call on the same instance clears them. Two methods reshape the
 * returned table, one into a comma-joined count string and one into a JSON object of branches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using static Core.ClsSQLHelper;

namespace DashBoards
{
    public class DashBoard
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        /// <summary>
        /// Built once in the constructor from the account id and reused by every call on this
        /// instance.
        /// </summary>
        ClsSQLHelper objSql;

        public DashBoard(int vAccountId)
        {
            this.vAccountId = vAccountId;
            objSql = new ClsSQLHelper(vAccountId);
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
        /// Clears the previous error, runs the named procedure and returns its table. On any
        /// exception it records "vName:- message" and returns null instead of throwing, so a
        /// failure in GetWidgetMasterInfo leaves an ErrorLog that starts with
        /// "GetWidgetMasterInfo:- ".
        /// </summary>
        DataTable LoadTable(string SPName, SqlParameter[] spars, string vName)
        {
            try
            {
                ClearErrors();
                return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPName, spars);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Follows the same error pattern as LoadTable but passes the helper's connection string
        /// explicitly, and returns true only when the procedure ran without an exception.
        /// </summary>
        bool NonQuery(string SPName, SqlParameter[] spars, string vName)
        {
            try
            {
                ClearErrors();
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPName, spars);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return false;
            }
        }

        public DataTable GetEmployeeDashBoardInfo(int vUserId)
        {
            return LoadTable("spGetEmployeeDashBoardInfo", new SqlParameter[] { Param("@UserId", SqlDbType.Int, vUserId) }, "GetEmployeeDashBoardInfo");
        }

        public DataTable GetWidgetMasterInfo(int vWidgetId)
        {
            return LoadTable("spGetWidgetMasterInfo", new SqlParameter[] { Param("@WidgetId", SqlDbType.Int, vWidgetId) }, "GetWidgetMasterInfo");
        }

        public DataTable GetLASettingsByDate(int vBranchId, DateTime vFromDate)
        {
            return LoadTable("spGetLASettingsByDate", new SqlParameter[] {
                Param("@BranchId", SqlDbType.Int, vBranchId), Param("@FromDate", SqlDbType.DateTime, vFromDate) }, "GetLASettingsByDate");
        }

        // "Present,Absent,Holiday" day counts of the employee between the dates
        public string GetEmpAttendDetailsCount(int vuserId, DateTime vFromDate, DateTime vToDate)
        {
            DataTable dt = LoadTable("spGetEmpAttendDetailsCount", new SqlParameter[] {
                Param("@EmpId", SqlDbType.Int, vuserId), Param("@FromDate", SqlDbType.DateTime, vFromDate),
                Param("@ToDate", SqlDbType.DateTime, vToDate) }, "GetEmpAttendDetailsCount");
            // A failed load (null) and an empty result both give an empty string, so only
            // ErrorFlag tells them apart.
            if (dt == null || dt.Rows.Count == 0)
                return string.Empty;
            // Only the first row is used: Present 20, Absent 2 and Holiday 1 give "20,2,1". A
            // DBNull column turns into an empty piece through Convert.ToString, giving for example
            // "20,,1".
            return Convert.ToString(dt.Rows[0]["Present"]) + "," + Convert.ToString(dt.Rows[0]["Absent"]) + "," + Convert.ToString(dt.Rows[0]["Holiday"]);
        }

        public string GetEmpLABranchJson(int SUserId)
        {
            DataTable dt = LoadTable("spGetEmpLABranch", new SqlParameter[] { Param("@UserId", SqlDbType.Int, SUserId) }, "GetEmpLABranchJson");
            // A null table means the load failed and gives an empty string, while an empty table
            // still yields a Branches key holding an empty list.
            if (dt == null)
                return string.Empty;
            List<Dictionary<string, object>> BranchList = new List<Dictionary<string, object>>();
            foreach (DataRow dr in dt.Rows)
            {
                Dictionary<string, object> dicBranch = new Dictionary<string, object>();
                // Each value is converted to a string, so numeric ids come out as JSON strings.
                dicBranch.Add("BranchId", Convert.ToString(dr["BranchId"]));
                dicBranch.Add("BranchCode", Convert.ToString(dr["BranchCode"]));
                dicBranch.Add("BranchName", Convert.ToString(dr["BranchName"]));
                BranchList.Add(dicBranch);
            }
            Dictionary<string, object> retValue = new Dictionary<string, object>();
            retValue.Add("Branches", BranchList);
            return Jayrock.Json.Conversion.JsonConvert.ExportToString(retValue);
        }

        /// <summary>
        /// BranchCSV is passed to the procedure unparsed as NVarChar; nothing in this method reads
        /// or checks its content.
        /// </summary>
        public bool AddLASettingsFromJson(int SUserId, string BranchCSV)
        {
            return NonQuery("spAddLASettings", new SqlParameter[] {
                Param("@UserId", SqlDbType.Int, SUserId), Param("@BranchCSV", SqlDbType.NVarChar, BranchCSV) }, "AddLASettingsFromJson");
        }

        /// <summary>
        /// Returns false and fills ErrorLog when the procedure throws.
        /// </summary>
        public bool DeleteEmployeeDashBoards(int SUserId, int WGId)
        {
            return NonQuery("spDeleteEmployeeDashBoard", new SqlParameter[] {
                Param("@UserId", SqlDbType.Int, SUserId), Param("@WGId", SqlDbType.Int, WGId) }, "DeleteEmployeeDashBoards");
        }
    }
}
