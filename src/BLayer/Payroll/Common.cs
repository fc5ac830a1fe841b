/*
 * Serves payroll lookups and actions for one account. Some methods run stored procedures directly
 * through the account's ClsSQLHelper, as tables via ReadTable or as scalars and non-queries. Many
 * employee, period and element lookups instead create a new GaldaLia.CreateJsonDataHelper for the
 * call and pass its result through. Each public data method clears the shared error state first,
 * and on any exception sets ErrorFlag and logs its own name with the message. Failures come back
 * as null for tables and strings, -1 from the int methods and false from PayrollCorrection, so
 * those values must be read together with ErrorFlag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;
using static Core.ClsSQLHelper;

namespace Payroll
{
    public class Common
    {
        /// <summary>
        /// Kept so every CreateJsonDataHelper created below is scoped to the same account as
        /// objSql.
        /// </summary>
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Common(int AccountId)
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
        /// This helper has no try block; the public method calling it records any exception.
        /// </summary>
        DataTable ReadTable(string vSqlStr, SqlParameter[] vSqlParams)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, vSqlStr, vSqlParams);
        }

        public DataTable GetPaymentFrequency()
        {
            try
            {
                ClearErrors();
                return ReadTable("spGetPaymentFrequency", null);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetPaymentFrequency:- " + ex.Message;
                return null;
            }
        }

        public int AddMasterSubMissions(int pPeriodId, int pEmpId, int userid, int IsAdjust)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = {
                    Param("@pPeriodId", SqlDbType.Int, pPeriodId),
                    Param("@pEmpId", SqlDbType.BigInt, pEmpId),
                    Param("@pUserId", SqlDbType.BigInt, userid),
                    Param("@pIsAdjust", SqlDbType.Int, IsAdjust) };
                // The scalar is converted with Convert.ToInt32, which turns null into 0. A value
                // it cannot convert throws, and the method then answers -1. Employee and user ids
                // are sent as BigInt.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spAddMasterSubmission", vSqlParams));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddMasterSubMissions:- " + ex.Message;
                return -1;
            }
        }

        public int CheckPeriodIsValid(int pPeriodId, DateTime cFromDate, DateTime cToDate)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = {
                    Param("@pPeriodId", SqlDbType.Int, pPeriodId),
                    Param("@pFromDate", SqlDbType.DateTime, cFromDate),
                    Param("@pToDate", SqlDbType.DateTime, cToDate) };
                int vCount = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckPeriodIsValid", vSqlParams));
                // Collapses the count to a flag: 3 gives 1, while 0 or a negative count gives 0.
                // Together with -1 for a failure, callers get a three-way answer.
                return vCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckPeriodIsValid:- " + ex.Message;
                return -1;
            }
        }

        public int CheckPreviousPeriod(int pPeriodId, int userid)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = {
                    Param("@pPeriodId", SqlDbType.Int, pPeriodId),
                    Param("@pUserId", SqlDbType.BigInt, userid) };
                int vCount = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckPreviousPeriod", vSqlParams));
                // Same three-way result as CheckPeriodIsValid: 1 for a positive count, 0
                // otherwise, -1 on failure.
                return vCount > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckPreviousPeriod:- " + ex.Message;
                return -1;
            }
        }

        public bool PayrollCorrection(int pEmpId, int pPeriodId, int pFlag)
        {
            try
            {
                ClearErrors();
                SqlParameter[] vSqlParams = {
                    Param("@pEmpId", SqlDbType.BigInt, pEmpId),
                    Param("@pPeriodId", SqlDbType.Int, pPeriodId),
                    Param("@pFlag", SqlDbType.Int, pFlag) };
                // The affected-row count isn't examined; true only means the procedure ran without
                // throwing.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spPayrollCorrection", vSqlParams);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "PayrollCorrection:- " + ex.Message;
                return false;
            }
        }

        public string SetCurrency()
        {
            try
            {
                ClearErrors();
                DataTable tblc = ReadTable("spGetPayrollCurrency", null);
                // The stored currency is used only when exactly one row comes back and its
                // Currency isn't empty. Convert.ToString turns DBNull into an empty string, so a
                // null column also falls through to the default.
                if (tblc.Rows.Count == 1 && Convert.ToString(tblc.Rows[0]["Currency"]) != string.Empty)
                    return Convert.ToString(tblc.Rows[0]["Currency"]);
                // Default symbol for no rows, several rows or a blank Currency value.
                return "£";
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetCurrency:- " + ex.Message;
                return null;
            }
        }

        public int GetPayHourAmtFlag()
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                // An int result can't signal failure by being null, so the helper's ErrorFlag is
                // checked instead.
                int vFlag = objDataHelper.GetPayHourAmtFlag();
                // The helper's ErrorLog is rethrown, so the log then reads "GetPayHourAmtFlag:- "
                // followed by the helper's message.
                if (objDataHelper.ErrorFlag)
                    throw new Exception(objDataHelper.ErrorLog);
                return vFlag;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetPayHourAmtFlag:- " + ex.Message;
                return -1;
            }
        }

        public DataTable GetEmpDetails(int pEmpId)
        {
            try
            {
                ClearErrors();
                // Each helper lookup uses a fresh CreateJsonDataHelper for this account. The same
                // pattern repeats in the helper lookups below.
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpDetails(pEmpId);
                // A null table is treated as the helper's failure, and its ErrorLog becomes the
                // message recorded under this method's name.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpDetails:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetPaymentsElements(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetPaymentsElements(pEmpId, pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetPaymentsElements:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetWeekMonthNo(int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetWeekMonthNo(pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetWeekMonthNo:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetWeeklyPayDate(int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetWeeklyPayDate(pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetWeeklyPayDate:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetBasicTabs()
        {
            try
            {
                ClearErrors();
                return ReadTable("spGetBasicTabs", null);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBasicTabs:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetInfoByBranchId(int vBranchId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetInfoByBranchId(vBranchId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetInfoByBranchId:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpSalaryElement(int pEmpId, int PayFreq, int PPayPattern, double pPayRate, double CtHrs, double HrRate, int pperiodid, int pperiodno, int pUserId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                // The pay figures and period numbers are handed to the helper unchanged and in the
                // order received.
                DataTable dt = objDataHelper.GetEmpSalaryElement(pEmpId, PayFreq, PPayPattern, pPayRate, CtHrs, HrRate, pperiodid, pperiodno, pUserId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpSalaryElement:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpDeductions(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpDeductions(pEmpId, pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpDeductions:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetDeductionElements()
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetDeductionElements();
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetDeductionElements:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEleGroups(int eId)
        {
            try
            {
                ClearErrors();
                // The element id is sent as the BigInt @pElementId, the only parameter passed to
                // spGetEleGroups.
                return ReadTable("spGetEleGroups", new[] { Param("@pElementId", SqlDbType.BigInt, eId) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEleGroups:- " + ex.Message;
                return null;
            }
        }

        public string GetOldEmpCodeFromEmpDeActiveChangeLog(int pEmpId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                string vCode = objDataHelper.GetOldEmpCodeFromEmpDeActiveChangeLog(pEmpId);
                // Only null counts as the helper's failure. An empty code is returned as a normal
                // answer.
                if (vCode == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return vCode;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetOldEmpCodeFromEmpDeActiveChangeLog:- " + ex.Message;
                return null;
            }
        }
    }
}
