/*
 * Parses request JSON into a JsonObject and pulls typed fields from it as SQL parameter values. It
 * runs the expense and fuel item procedures and turns DataTable results back into dictionaries
 * ready for JSON export. Text gives DBNull.Value for a missing or null field, and Number and Date
 * also do so for an empty one, so absent request values reach the database as NULL. On the way
 * out, JsonValue maps NULL to "", dates to dd-MM-yyyy text and decimals to double. Grid wraps a
 * page of rows with its page number and a total read from the TotalRows column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Core;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace ObvoroExpense
{
    // Stored procedure calls, request fields and JSON shaping shared by the expense classes.
    internal class ExpData
    {
        /// <summary>
        /// A day or month written with one digit, or a time without seconds, matches none of these
        /// patterns and makes ParseExact throw.
        /// </summary>
        static readonly string[] DateFormats = { "dd-MM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "dd-MM-yyyy HH:mm:ss" };
        ClsSQLHelper objSql;

        public ExpData(ClsSQLHelper vSql)
        {
            objSql = vSql;
        }

        public static SqlParameter Param(string vName, SqlDbType vType, object vValue)
        {
            return ClsSQLHelper.Param(vName, vType, vValue);
        }

        public DataTable Table(string vSp, params SqlParameter[] vParams)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, vSp, vParams);
        }

        public int NonQuery(string vSp, params SqlParameter[] vParams)
        {
            return objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vSp, vParams);
        }

        // the first row of the procedure's answer, null when it has none
        public DataRow First(string vSp, params SqlParameter[] vParams)
        {
            DataTable dt = Table(vSp, vParams);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        public DataRow AddExpItem(long vExpId, JsonObject vItem, int vUserId)
        {
            // Every field comes from the item JSON, so a missing ItemName or Amount arrives as
            // NULL. An Amount or ItemDate that cannot be parsed throws before the procedure runs.
            return First("spAddExpItemDetails",
                Param("@ExpId", SqlDbType.BigInt, vExpId),
                Param("@ItemName", SqlDbType.NVarChar, Text(vItem, "ItemName")),
                Param("@ItemDate", SqlDbType.DateTime, Date(vItem, "ItemDate")),
                Param("@Amount", SqlDbType.Decimal, Number(vItem, "Amount")),
                Param("@Description", SqlDbType.NVarChar, Text(vItem, "Description")),
                Param("@UserId", SqlDbType.Int, vUserId));
        }

        public DataRow AddFuelItem(object vFuelId, int vEmpId, JsonObject vItem, int vUserId)
        {
            // Miles is parsed like Amount with the invariant culture, where a comma is taken as a
            // thousands separator, not as a decimal point.
            return First("spAddFuelItemsDetails",
                Param("@FuelId", SqlDbType.BigInt, vFuelId),
                Param("@EmpId", SqlDbType.Int, vEmpId),
                Param("@JourneyDate", SqlDbType.DateTime, Date(vItem, "JourneyDate")),
                Param("@FromPlace", SqlDbType.NVarChar, Text(vItem, "FromPlace")),
                Param("@ToPlace", SqlDbType.NVarChar, Text(vItem, "ToPlace")),
                Param("@Purpose", SqlDbType.NVarChar, Text(vItem, "Purpose")),
                Param("@Miles", SqlDbType.Decimal, Number(vItem, "Miles")),
                Param("@UserId", SqlDbType.Int, vUserId));
        }

        public static JsonObject Request(string CurrentJson)
        {
            return JsonConvert.Import<JsonObject>(CurrentJson);
        }

        public static object Text(JsonObject vJson, string vName)
        {
            // Numbers and booleans in the JSON are turned into text with the invariant culture, so
            // 12.5 stays "12.5" whatever the server culture is; Number and Date then parse that
            // text.
            return vJson.Contains(vName) && vJson[vName] != null ? (object)Convert.ToString(vJson[vName], CultureInfo.InvariantCulture) : DBNull.Value;
        }

        public static object Number(JsonObject vJson, string vName)
        {
            object vValue = Text(vJson, vName);
            // The string cast cannot fail because Text returns either DBNull.Value or a string. An
            // empty string is treated like a missing field, giving NULL rather than a parse error.
            return vValue == DBNull.Value || (string)vValue == "" ? DBNull.Value : (object)Convert.ToDecimal(vValue, CultureInfo.InvariantCulture);
        }

        public static object Date(JsonObject vJson, string vName)
        {
            object vValue = Text(vJson, vName);
            // DateTimeStyles.None applies no time-zone shift, so the value goes to the procedure
            // exactly as written.
            return vValue == DBNull.Value || (string)vValue == "" ? DBNull.Value
                : (object)DateTime.ParseExact((string)vValue, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static List<JsonObject> Items(JsonObject vJson, string vName)
        {
            List<JsonObject> vItems = new List<JsonObject>();
            // A missing field or a non-array value gives an empty list; an array element that is
            // not an object makes the cast throw.
            if (vJson.Contains(vName) && vJson[vName] is JsonArray)
                foreach (object vItem in (JsonArray)vJson[vName])
                    vItems.Add((JsonObject)vItem);
            return vItems;
        }

        public static object JsonValue(object vValue)
        {
            // null and DBNull both become "", so a NULL column and an empty string look the same
            // in the JSON.
            if (vValue == null || vValue == DBNull.Value)
                return "";
            if (vValue is DateTime)
            {
                DateTime vDate = (DateTime)vValue;
                // Midnight drops the time. A value at 00:00:00 prints as dd-MM-yyyy, while 09:30
                // on the same day prints as dd-MM-yyyy followed by " 09:30:00".
                return vDate.TimeOfDay == TimeSpan.Zero ? vDate.ToString("dd-MM-yyyy") : vDate.ToString("dd-MM-yyyy HH:mm:ss");
            }
            if (vValue is decimal)
                return Convert.ToDouble(vValue);
            return vValue;
        }

        public static Dictionary<string, object> Row(DataRow dr)
        {
            Dictionary<string, object> vRow = new Dictionary<string, object>();
            // A null row gives an empty dictionary, so a null from First becomes an empty object
            // rather than an error.
            if (dr != null)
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

        // a page of a grid: its rows, the page number and how many rows all pages hold
        public static Dictionary<string, object> Grid(DataTable dt, int PageNo)
        {
            Dictionary<string, object> vRoot = new Dictionary<string, object>();
            vRoot.Add("Rows", Rows(dt));
            vRoot.Add("PageNo", PageNo);
            // The total is read from the first row, so a page with rows but no TotalRows column
            // throws, and an empty page reports 0.
            vRoot.Add("TotalRows", dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["TotalRows"]) : 0);
            return vRoot;
        }

        public static string Json(object vValue)
        {
            return JsonConvert.ExportToString(vValue);
        }
    }
}
