/*
 * Reads account-level system parameters and works out the first day of the current week or of a
 * given week. Failures are reported through ErrorFlag and ErrorLog rather than thrown: on failure
 * a method puts its own name before the message and returns null or "InvalidDay". The three query
 * methods clear both fields first, so the fields describe only the most recent call.
 * GetSysParameters goes through the JSON data helper, and the others call stored procedures
 * through the account's ClsSQLHelper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Core;

namespace SystemParameter
{
    public class SystemParam
    {
        int vAccountId;
        int vLocaleId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public SystemParam(int AccountId)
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

        public int LocaleId
        {
            get { return vLocaleId; }
            set { vLocaleId = value; }
        }

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        DataTable LoadTable(string SPQry)
        {
            // Runs a stored procedure with no parameters; exceptions are not caught here but by
            // the calling method, which records them.
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPQry, null);
        }

        public DataTable GetSysParameters()
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetSysParameters();
                // The helper signals failure with a null table; throwing its ErrorLog lets the
                // catch below record that message under this method's name.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetSysParameters:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetSysParamForSchedule()
        {
            try
            {
                ClearErrors();
                return LoadTable("spGetSysParamForSchedule");
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetSysParamForSchedule:- " + ex.Message;
                return null;
            }
        }

        // first day (yyyy-MM-dd: read by Convert.ToDateTime and StoreDate alike) of the week holding FromDate, by the FirstDayOfWeek parameter; "InvalidDay" on error
        public string GetStartDateOfSelectedWeek(DateTime FromDate)
        {
            try
            {
                ClearErrors();
                // A null or DBNull result becomes an empty string, which Enum.Parse rejects, so
                // the call ends in "InvalidDay" with ErrorFlag set.
                string vDay = Convert.ToString(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetFirstDayOfWeek", null));
                DayOfWeek vFirstDay = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), vDay.Trim(), true);
                // Days to step back: FromDate on a Wednesday (3) with weeks starting Monday (1)
                // gives (3-1+7)%7 = 2, landing on Monday; a Sunday (0) gives 6, the Monday before.
                // The +7 keeps the left operand non-negative.
                int vDiff = ((int)FromDate.DayOfWeek - (int)vFirstDay + 7) % 7;
                return FromDate.Date.AddDays(-vDiff).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetStartDateOfSelectedWeek:- " + ex.Message;
                return "InvalidDay";
            }
        }

        public string GetStartDateOfWeek()
        {
            return GetStartDateOfSelectedWeek(DateTime.Now);
        }
    }
}
