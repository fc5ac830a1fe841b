/*
 * Gathers small helpers used across the layer: password hashing, date parsing and formatting,
 * month-name lookup, and single-value lookups from stored procedures such as site and action URLs,
 * approval flow status and branch time zone. Each public method clears the error fields. On an
 * exception it sets ErrorFlag and ErrorLog with the method name and returns a fallback that
 * differs by method: null, an empty string, 0, -1 or the year-1900 date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Core;

namespace Common
{
    public class clsComman
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        /// <summary>
        /// Every slash and dash pattern puts the day before the month. The single-letter d and M
        /// patterns accept one-digit parts, and MMM reads English month abbreviations under the
        /// invariant culture.
        /// </summary>
        static readonly string[] vDateFormats = { "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy", "yyyy-MM-dd", "yyyy/MM/dd",
            "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy H:mm:ss", "d/M/yyyy H:mm:ss", "dd-MM-yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss",
            "dd MMM yyyy", "d MMM yyyy" };

        public clsComman(int AccountId)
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

        public string CreateHash(string Password)
        {
            try
            {
                ClearErrors();
                using (SHA256 sha = SHA256.Create())
                {
                    // base64 (44 characters): the procedures take the password as NVarChar(50)
                    return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Password ?? string.Empty)));
                }
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CreateHash:- " + ex.Message;
                return null;
            }
        }

        public DateTime StoreDate(string vDate)
        {
            try
            {
                ClearErrors();
                // A null input throws at Trim and, like any text matching no pattern, returns the
                // year-1900 fallback with ErrorFlag set.
                return DateTime.ParseExact(vDate.Trim(), vDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "StoreDate:- " + ex.Message;
                return new DateTime(1900, 1, 1);
            }
        }

        public string GetDateFormate(int vLocaleId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@LocaleId", SqlDbType.Int);
                spars[0].Value = vLocaleId;
                // A null or DBNull result converts to "", while an error gives null, so the two
                // cases stay apart.
                return Convert.ToString(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetDateFormate", spars));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetDateFormate:- " + ex.Message;
                return null;
            }
        }

        public string DisplayDateFormate(int vLocaleId, string vDateFormate, DateTime Fromdate)
        {
            try
            {
                ClearErrors();
                // The pattern is applied with the invariant culture, so month and day names come
                // out in English; an invalid pattern throws and gives "".
                return Fromdate.ToString(vDateFormate, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DisplayDateFormate:- " + ex.Message;
                return string.Empty;
            }
        }

        public int FindMonthNum(string vMonth)
        {
            try
            {
                ClearErrors();
                string vName = vMonth.Trim();
                // Text longer than three characters must be a full month name, shorter text an
                // abbreviation. "Sep" and "September" both give 9, but "Sept" is read as a full
                // name, fails, and gives 0.
                return DateTime.ParseExact(vName, vName.Length > 3 ? "MMMM" : "MMM", CultureInfo.InvariantCulture).Month;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "FindMonthNum:- " + ex.Message;
                return 0;
            }
        }

        public DateTime GetStartDateOfYear()
        {
            try
            {
                ClearErrors();
                // A null scalar converts to DateTime.MinValue, not to the year-1900 fallback that
                // marks an error.
                return Convert.ToDateTime(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetStartDateOfYear", null));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetStartDateOfYear:- " + ex.Message;
                return new DateTime(1900, 1, 1);
            }
        }

        public string GetURL()
        {
            try
            {
                ClearErrors();
                return Convert.ToString(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetSiteURL", null));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetURL:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetActionURL(string vActionName)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@ActionName", SqlDbType.NVarChar, 100);
                spars[0].Value = vActionName;
                string vUrl = Convert.ToString(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetActionURL", spars));
                // An empty answer, including a null or DBNull scalar, is raised as an exception so
                // it takes the error path and names the action in ErrorLog.
                if (vUrl == string.Empty)
                    throw new Exception("No URL for action " + vActionName);
                return vUrl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetActionURL:- " + ex.Message;
                return string.Empty;
            }
        }

        public int GetApprovalFlowStatus(string vFlowName)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@FlowName", SqlDbType.NVarChar, 100);
                spars[0].Value = vFlowName;
                // A null scalar converts to 0, so only -1 marks an error.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetApprovalFlowStatus", spars));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetApprovalFlowStatus:- " + ex.Message;
                return -1;
            }
        }

        public string GetTimeZoneUsingBranchId(int vBranchId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@BranchId", SqlDbType.Int);
                spars[0].Value = vBranchId;
                // The text comes back as stored; no time zone conversion is done here.
                return Convert.ToString(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetTimeZoneUsingBranchId", spars));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTimeZoneUsingBranchId:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
