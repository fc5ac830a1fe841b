/*
 * Reads two lookup tables through parameterless stored procedures and returns each row as its own
 * NationalInsurance object, so the class serves both as loader and as row record.
 * SetEarningLimitsList fills LEL through Status, and SetNicEarningBandList fills CategoryLetter
 * through NIToDt; each leaves the other group at default values. Both clear the error state first.
 * On any failure they set ErrorFlag and a prefixed ErrorLog and return null instead of a partial
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Payroll
{
    public class NationalInsurance
    {
        /// <summary>
        /// Passed to every row object, so each one gets its own helper for the same account.
        /// </summary>
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public NationalInsurance(int AccountId)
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

        public double LEL { get; set; }
        public double PT { get; set; }
        public double ST { get; set; }
        public double UEL { get; set; }
        public double UST { get; set; }
        public double AUST { get; set; }
        public DateTime Fromdate { get; set; }
        public DateTime ToDate { get; set; }
        public int Status { get; set; }
        public string CategoryLetter { get; set; }
        public string Band { get; set; }
        public double EmpPercent { get; set; }
        public double EmplyrPercent { get; set; }
        public DateTime NIFromDt { get; set; }
        public DateTime NIToDt { get; set; }

        /// <summary>
        /// Sends no parameters; the table comes from objSql for this instance's account.
        /// </summary>
        DataTable ReadTable(string vSqlStr)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, vSqlStr, null);
        }

        public List<NationalInsurance> SetEarningLimitsList()
        {
            try
            {
                ClearErrors();
                List<NationalInsurance> listNI = new List<NationalInsurance>();
                // An empty result gives an empty list, not null. A DBNull in any numeric or date
                // column makes Convert throw, which discards the whole list.
                foreach (DataRow dr in ReadTable("spGetNIEarningLimits").Rows)
                {
                    NationalInsurance ocNI = new NationalInsurance(vAccountId);
                    ocNI.LEL = Convert.ToDouble(dr["LEL"]);
                    ocNI.PT = Convert.ToDouble(dr["PT"]);
                    ocNI.ST = Convert.ToDouble(dr["ST"]);
                    ocNI.UEL = Convert.ToDouble(dr["UEL"]);
                    ocNI.UST = Convert.ToDouble(dr["UST"]);
                    ocNI.AUST = Convert.ToDouble(dr["AUST"]);
                    ocNI.Fromdate = Convert.ToDateTime(dr["FromDate"]);
                    ocNI.ToDate = Convert.ToDateTime(dr["ToDate"]);
                    ocNI.Status = Convert.ToInt32(dr["Status"]);
                    listNI.Add(ocNI);
                }
                return listNI;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetEarningLimitsList:- " + ex.Message;
                return null;
            }
        }

        public List<NationalInsurance> SetNicEarningBandList()
        {
            try
            {
                ClearErrors();
                List<NationalInsurance> listNI = new List<NationalInsurance>();
                foreach (DataRow dr in ReadTable("spGetNICEarningBands").Rows)
                {
                    NationalInsurance ocNI = new NationalInsurance(vAccountId);
                    // Convert.ToString turns a DBNull into an empty string, so the text columns
                    // never throw here, unlike the numeric and date columns below.
                    ocNI.CategoryLetter = Convert.ToString(dr["CategoryLetter"]);
                    ocNI.Band = Convert.ToString(dr["Band"]);
                    ocNI.EmpPercent = Convert.ToDouble(dr["EmpPercent"]);
                    ocNI.EmplyrPercent = Convert.ToDouble(dr["EmplyrPercent"]);
                    // The FromDate and ToDate columns land in NIFromDt and NIToDt here, not in
                    // Fromdate and ToDate, which belong to the limits list.
                    ocNI.NIFromDt = Convert.ToDateTime(dr["FromDate"]);
                    ocNI.NIToDt = Convert.ToDateTime(dr["ToDate"]);
                    listNI.Add(ocNI);
                }
                return listNI;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetNicEarningBandList:- " + ex.Message;
                return null;
            }
        }
    }
}
