/*
 * Loads the currency and region lookup lists for one account, each through LoadTable. LoadTable
 * runs a stored procedure with no parameters. On an exception it returns null, sets ErrorFlag and
 * writes the caller's name and message to ErrorLog.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Organization
{
    public class Company
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Company(int AccountId)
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

        public DataTable PopulateCurrency()
        {
            return LoadTable("spPopulateCurrency", "PopulateCurrency");
        }

        public DataTable PopulateRegion()
        {
            return LoadTable("spPopulateRegion", "PopulateRegion");
        }

        DataTable LoadTable(string SPName, string vName)
        {
            try
            {
                ClearErrors();
                // null is passed as the parameter array, so both lookups run unfiltered.
                return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPName, null);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return null;
            }
        }
    }
}
