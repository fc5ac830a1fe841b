/*
 * Wraps a ClsSQLHelper so callers run stored procedures by name and get back a DataTable, a single
 * value or an affected-row count. It also turns result tables into lists of column-name
 * dictionaries ready for JSON export. Each value passes through JsonValue first, so nulls become
 * empty strings, dates become day-month-year text and decimals become doubles before Json
 * serialises them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Leaves
{
    // Stored procedure calls and JSON shaping shared by the leave, leave rule and schedule classes.
    internal class LeaveData
    {
        ClsSQLHelper objSql;

        public LeaveData(ClsSQLHelper vSql)
        {
            objSql = vSql;
        }

        public static SqlParameter Param(string vName, SqlDbType vType, object vValue)
        {
            return ClsSQLHelper.Param(vName, vType, vValue);
        }

        public DataTable Table(string vSp, params SqlParameter[] vParams)
        {
            // Table passes no connection string, unlike Scalar and NonQuery, which supply
            // objSql.connString() on every call.
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, vSp, vParams);
        }

        public object Scalar(string vSp, params SqlParameter[] vParams)
        {
            return objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vSp, vParams);
        }

        public int NonQuery(string vSp, params SqlParameter[] vParams)
        {
            return objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vSp, vParams);
        }

        public static object JsonValue(object vValue)
        {
            if (vValue == null || vValue == DBNull.Value)
                return "";
            if (vValue is DateTime)
            {
                DateTime vDate = (DateTime)vValue;
                // A value at exactly midnight is treated as a date only and loses its time part.
                // Any other time keeps hours, minutes and seconds in 24-hour form.
                return vDate.TimeOfDay == TimeSpan.Zero ? vDate.ToString("dd-MM-yyyy") : vDate.ToString("dd-MM-yyyy HH:mm:ss");
            }
            if (vValue is decimal)
                return Convert.ToDouble(vValue);
            return vValue;
        }

        public static Dictionary<string, object> Row(DataRow dr)
        {
            Dictionary<string, object> vRow = new Dictionary<string, object>();
            // Column names in a DataTable are unique, so Add never meets a duplicate key.
            foreach (DataColumn dc in dr.Table.Columns)
                vRow.Add(dc.ColumnName, JsonValue(dr[dc]));
            return vRow;
        }

        public static List<Dictionary<string, object>> Rows(DataTable dt)
        {
            List<Dictionary<string, object>> vRows = new List<Dictionary<string, object>>();
            foreach (DataRow dr in dt.Rows)
                vRows.Add(Row(dr));
            return vRows;
        }

        public static DataTable Sorted(DataTable dt, string vOrderCol)
        {
            // Only a bare column name passes this check. A value such as "Name DESC" is not a
            // column, so the table comes back unsorted and is the same instance.
            if (string.IsNullOrEmpty(vOrderCol) || !dt.Columns.Contains(vOrderCol.Trim()))
                return dt;
            DataView dv = new DataView(dt);
            dv.Sort = vOrderCol.Trim();
            // ToTable copies the rows in view order, ascending unless Sort says otherwise, into a
            // new table and leaves the input table's order unchanged.
            return dv.ToTable();
        }

        public static string Json(object vValue)
        {
            return Jayrock.Json.Conversion.JsonConvert.ExportToString(vValue);
        }
    }
}
