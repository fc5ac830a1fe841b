/*
 * Builds JSON strings from an employee's payslips. One method gives a list of payslip summaries;
 * the other gives a single payslip's report with its header, payment and deduction lines and
 * totals. Both run a stored procedure through the account's SQL helper into a DataTable. They copy
 * the needed columns into dictionaries, with dates as dd-MM-yyyy and money as two-decimal text,
 * and export the result with Jayrock. On any exception they set ErrorFlag, put the method name and
 * message in ErrorLog and return an empty string, so callers check ErrorFlag instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Jayrock.Json.Conversion;

namespace MyPaySlipClass
{
    public class MyPaySlip
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public MyPaySlip(int SAccountId)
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

        DataTable ReadTable(string vSqlStr, SqlParameter[] vSqlParams)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, vSqlStr, vSqlParams);
        }

        /// <summary>
        /// DBNull becomes an empty string; any other value is converted to double and printed with
        /// two decimals, e.g. 1234.5 gives "1234.50". A C# null gives "0.00", and the current
        /// culture supplies the decimal separator.
        /// </summary>
        static string Amount(object vValue)
        {
            return vValue == DBNull.Value ? string.Empty : Convert.ToDouble(vValue).ToString("0.00");
        }

        public string GeneratePayslipJson(int EmpId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = new SqlParameter[1];
                // The int employee id is sent as BigInt; widening an int to a 64-bit value loses
                // nothing.
                vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = EmpId;
                List<Dictionary<string, object>> lstPayslip = new List<Dictionary<string, object>>();
                // A result with no rows yields an empty JSON array rather than an error.
                foreach (DataRow dr in ReadTable("spGetEmpPayslips", vSqlParams).Rows)
                {
                    Dictionary<string, object> dictPayslip = new Dictionary<string, object>();
                    dictPayslip.Add("Id", Convert.ToString(dr["Id"]));
                    dictPayslip.Add("EmpId", Convert.ToString(dr["EmpId"]));
                    dictPayslip.Add("PeriodId", Convert.ToString(dr["PeriodId"]));
                    // Convert.ToDateTime throws on a DBNull PayslipDate. That aborts the whole
                    // list, and the caller gets an empty string.
                    dictPayslip.Add("PayslipDate", Convert.ToDateTime(dr["PayslipDate"]).ToString("dd-MM-yyyy"));
                    dictPayslip.Add("GrossPay", Amount(dr["GrossPay"]));
                    dictPayslip.Add("TotalDeduction", Amount(dr["TotalDeduction"]));
                    dictPayslip.Add("NetPay", Amount(dr["NetPay"]));
                    lstPayslip.Add(dictPayslip);
                }
                return JsonConvert.ExportToString(lstPayslip);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GeneratePayslipJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GeneratePayslipReport(DateTime FromDate, int EmpId, object DocName)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = EmpId;
                vSqlParams[1] = new SqlParameter("@pPayslipDate", SqlDbType.DateTime);
                vSqlParams[1].Value = FromDate;
                DataTable dt = ReadTable("spGetPayslipDetails", vSqlParams);
                // No rows is treated as a failure, so the caller gets ErrorFlag and a message
                // naming the date instead of an empty report.
                if (dt.Rows.Count == 0)
                    throw new Exception("No payslip for " + FromDate.ToString("dd-MM-yyyy"));
                // Header fields and totals are read from the first row only, even though every row
                // carries those columns.
                DataRow drHead = dt.Rows[0];
                Dictionary<string, object> dictReport = new Dictionary<string, object>();
                // Convert.ToString turns a null DocName into an empty string.
                dictReport.Add("DocName", Convert.ToString(DocName));
                dictReport.Add("EmpId", Convert.ToString(drHead["EmpId"]));
                dictReport.Add("EmpCode", Convert.ToString(drHead["EmpCode"]));
                dictReport.Add("EmpName", Convert.ToString(drHead["EmpName"]));
                dictReport.Add("PayslipDate", Convert.ToDateTime(drHead["PayslipDate"]).ToString("dd-MM-yyyy"));
                dictReport.Add("TaxCode", Convert.ToString(drHead["TaxCode"]));
                dictReport.Add("NINumber", Convert.ToString(drHead["NINumber"]));
                List<Dictionary<string, object>> lstPayments = new List<Dictionary<string, object>>();
                List<Dictionary<string, object>> lstDeductions = new List<Dictionary<string, object>>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows whose LineType is NULL are left out of both line lists.
                    if (dr["LineType"] == DBNull.Value)
                        continue;
                    Dictionary<string, object> dictLine = new Dictionary<string, object>();
                    dictLine.Add("Description", Convert.ToString(dr["Description"]));
                    dictLine.Add("Hours", Amount(dr["Hours"]));
                    dictLine.Add("Rate", Amount(dr["Rate"]));
                    dictLine.Add("Amount", Amount(dr["Amount"]));
                    // Only the exact text "D" marks a deduction. Any other non-null LineType is
                    // filed as a payment, including "d" or a padded "D ".
                    if (Convert.ToString(dr["LineType"]) == "D")
                        lstDeductions.Add(dictLine);
                    else
                        lstPayments.Add(dictLine);
                }
                // Both lists are added even when empty, so the report always has Payments and
                // Deductions arrays.
                dictReport.Add("Payments", lstPayments);
                dictReport.Add("Deductions", lstDeductions);
                dictReport.Add("GrossPay", Amount(drHead["GrossPay"]));
                dictReport.Add("TotalDeduction", Amount(drHead["TotalDeduction"]));
                dictReport.Add("NetPay", Amount(drHead["NetPay"]));
                return JsonConvert.ExportToString(dictReport);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GeneratePayslipReport:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
