/*
 * Payroll reads and writes for one account through ClsSQLHelper stored procedures. It covers
 * employees on hold in a date range, the week dates of a payroll period, the tax years as JSON,
 * and saving pay and deduction lines. Reads go through ReadTable. SavePayDeduction opens its own
 * connection so that every line runs inside one transaction. Each public method clears the error
 * state first; on an exception it sets ErrorFlag and an ErrorLog of the form "Method:- message",
 * then returns null, an empty string or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace Payroll
{
    public class Payroll
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Payroll(int AccountId)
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
        /// Runs a stored procedure with the given parameters, which may be null for procedures
        /// without arguments, and returns its result as a DataTable.
        /// </summary>
        DataTable ReadTable(string vSqlStr, SqlParameter[] vSqlParams)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, vSqlStr, vSqlParams);
        }

        public DataTable GetOnHoldEmps(DateTime pFromDate, DateTime pToDate)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                vSqlParams[0].Value = pFromDate;
                vSqlParams[1] = new SqlParameter("@pToDate", SqlDbType.DateTime);
                vSqlParams[1].Value = pToDate;
                return ReadTable("spGetOnHoldEmps", vSqlParams);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetOnHoldEmps:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetStartEndDate(int pPeriodId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = new SqlParameter[1];
                vSqlParams[0] = new SqlParameter("@PeriodId", SqlDbType.BigInt);
                vSqlParams[0].Value = pPeriodId;
                // The procedure's FromDate and ToDate columns are copied into a new table with
                // fixed, typed names. Callers always read WeekStartDate, WeekEndDate and WMNo, one
                // row per period row.
                DataTable tblRead = ReadTable("spGetStartEndDate", vSqlParams);
                DataTable dt = new DataTable();
                dt.Columns.Add("WeekStartDate", typeof(DateTime));
                dt.Columns.Add("WeekEndDate", typeof(DateTime));
                dt.Columns.Add("WMNo", typeof(int));
                // A DBNull date or number makes Convert throw InvalidCastException, so the method
                // returns null rather than a partial table.
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(Convert.ToDateTime(dr["FromDate"]), Convert.ToDateTime(dr["ToDate"]), Convert.ToInt32(dr["WMNo"]));
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetStartEndDate:- " + ex.Message;
                return null;
            }
        }

        public string GetTaxYearsJson()
        {
            try
            {
                ClearErrors();
                List<Dictionary<string, object>> lstTaxYear = new List<Dictionary<string, object>>();
                // Ids and names are sent as strings, so the JSON carries no numeric types for
                // them.
                foreach (DataRow dr in ReadTable("spGetTaxYears", null).Rows)
                {
                    Dictionary<string, object> dictTaxYear = new Dictionary<string, object>();
                    dictTaxYear.Add("Id", Convert.ToString(dr["Id"]));
                    dictTaxYear.Add("TaxYear", Convert.ToString(dr["TaxYear"]));
                    dictTaxYear.Add("TaxYearName", Convert.ToString(dr["TaxYearName"]));
                    // Dates are formatted as day-month-year with two-digit day and month, e.g.
                    // "06-04-" followed by the four-digit year.
                    dictTaxYear.Add("FromDate", Convert.ToDateTime(dr["FromDate"]).ToString("dd-MM-yyyy"));
                    dictTaxYear.Add("ToDate", Convert.ToDateTime(dr["ToDate"]).ToString("dd-MM-yyyy"));
                    lstTaxYear.Add(dictTaxYear);
                }
                return JsonConvert.ExportToString(lstTaxYear);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTaxYearsJson:- " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads a JSON member as a double using invariant culture, so "12.5" parses the same on
        /// any server culture. A missing member, a null value or empty text gives 0; non-numeric
        /// text throws FormatException, which aborts the whole save.
        /// </summary>
        static double JsonDouble(JsonObject objJSONData, string vName)
        {
            string vText = objJSONData.Contains(vName) ? Convert.ToString(objJSONData[vName], System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
            return vText == string.Empty ? 0 : Convert.ToDouble(vText, System.Globalization.CultureInfo.InvariantCulture);
        }

        // pPayDeductionJson: array of {RecId, ElementId, Hours, Rate, Amt, InUse, WeekNo, MonthNo, MW, IsDisable};
        // the lines are saved in one transaction: all of them or none
        public bool SavePayDeduction(string pPayDeductionJson, int pEmpId, int pPeriodId, int pUserId, int pHrAmt, string cProcess, string p6, string p7, string p8, int p9)
        {
            SqlConnection objSqlCon = null;
            SqlTransaction objTran = null;
            try
            {
                ClearErrors();
                // Input that is not a JSON array throws here, before any connection is opened, so
                // no rollback is needed.
                JsonArray vData = JsonConvert.Import<JsonArray>(pPayDeductionJson);
                objSqlCon = objSql.OpenDatabaseConnection();
                // Every command below must carry this transaction, because SqlClient refuses a
                // command on a connection with a pending transaction unless the command is
                // enlisted in it.
                objTran = objSqlCon.BeginTransaction();
                foreach (JsonObject objJSONData in vData)
                {
                    SqlParameter[] vSqlParams = new SqlParameter[15];
                    vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt) { Value = pEmpId };
                    vSqlParams[1] = new SqlParameter("@pPeriodId", SqlDbType.Int) { Value = pPeriodId };
                    // The casts truncate toward zero: an ElementId of 7.9 is sent as 7.
                    vSqlParams[2] = new SqlParameter("@pElementId", SqlDbType.Int) { Value = (int)JsonDouble(objJSONData, "ElementId") };
                    vSqlParams[3] = new SqlParameter("@pHours", SqlDbType.Decimal) { Value = JsonDouble(objJSONData, "Hours") };
                    vSqlParams[4] = new SqlParameter("@pRate", SqlDbType.Decimal) { Value = JsonDouble(objJSONData, "Rate") };
                    vSqlParams[5] = new SqlParameter("@pAmount", SqlDbType.Decimal) { Value = JsonDouble(objJSONData, "Amt") };
                    // InUse defaults to 1 when it is missing or empty text; a plain JsonDouble
                    // read would have given 0 in those cases.
                    vSqlParams[6] = new SqlParameter("@pInUse", SqlDbType.Int) { Value = objJSONData.Contains("InUse") && Convert.ToString(objJSONData["InUse"]) != string.Empty ? (int)JsonDouble(objJSONData, "InUse") : 1 };
                    vSqlParams[7] = new SqlParameter("@pRecId", SqlDbType.BigInt) { Value = (int)JsonDouble(objJSONData, "RecId") };
                    vSqlParams[8] = new SqlParameter("@pWeekNo", SqlDbType.Int) { Value = (int)JsonDouble(objJSONData, "WeekNo") };
                    vSqlParams[9] = new SqlParameter("@pMonthNo", SqlDbType.Int) { Value = (int)JsonDouble(objJSONData, "MonthNo") };
                    vSqlParams[10] = new SqlParameter("@pMW", SqlDbType.Int) { Value = (int)JsonDouble(objJSONData, "MW") };
                    vSqlParams[11] = new SqlParameter("@pIsDisable", SqlDbType.Int) { Value = (int)JsonDouble(objJSONData, "IsDisable") };
                    // pHrAmt, cProcess and pUserId are sent unchanged with every line.
                    vSqlParams[12] = new SqlParameter("@pHrAmt", SqlDbType.Int) { Value = pHrAmt };
                    vSqlParams[13] = new SqlParameter("@pProcess", SqlDbType.NVarChar, 50) { Value = cProcess };
                    vSqlParams[14] = new SqlParameter("@pUserId", SqlDbType.BigInt) { Value = pUserId };
                    SqlCommand objCmd = new SqlCommand("spSavePayDeduction", objSqlCon, objTran);
                    objCmd.CommandType = CommandType.StoredProcedure;
                    objCmd.Parameters.AddRange(vSqlParams);
                    objCmd.ExecuteNonQuery();
                }
                // An empty array commits nothing and still returns true.
                objTran.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Rollback is attempted only while the transaction is still attached to its
                // connection. SqlTransaction.Connection becomes null once the transaction has
                // completed or the server has ended it, and rolling back then would throw inside
                // the catch.
                if (objTran != null && objTran.Connection != null)
                    objTran.Rollback();
                vErrorFlag = true;
                vErrorLog = "SavePayDeduction:- " + ex.Message;
                return false;
            }
            finally
            {
                // Runs on success and failure alike, after the commit or rollback, so the
                // connection opened for the transaction is released.
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }
    }
}
