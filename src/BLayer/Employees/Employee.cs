/*
 * Runs employee queries for one account. Most public methods call a single stored procedure
 * through LoadTable for a table or Scalar for one value. They clear the error state first and, on
 * any exception, set ErrorFlag and an ErrorLog of "MethodName:- message", then return a fallback
 * of null, 0 or an empty string. Three methods delegate to GaldaLia helper classes and turn those
 * helpers' error state into an exception, so it ends up in this class's ErrorLog. The schedule
 * lookups and branch counts each share a private worker and differ only in the arguments they
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using static Core.ClsSQLHelper;

namespace Employees
{
    public class Employee
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Employee(int vAccountId)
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
        /// Has no try/catch, so exceptions reach the public caller, which owns the error handling;
        /// any new caller must wrap this in its own try/catch.
        /// </summary>
        DataTable LoadTable(string SPName, SqlParameter[] spars)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPName, spars);
        }

        /// <summary>
        /// Returns the raw scalar object, and each caller maps null or DBNull to its own fallback.
        /// </summary>
        object Scalar(string SPName, SqlParameter[] spars)
        {
            return objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, SPName, spars);
        }

        public int GetBranchIdByEmpId(int vEmpId)
        {
            try
            {
                ClearErrors();
                object vResult = Scalar("spEmpGetBranchIdByEmpId", new SqlParameter[] { Param("@EmpId", SqlDbType.Int, vEmpId) });
                // No value and DBNull both map to 0, the same value returned on failure, so only
                // ErrorFlag separates "no branch" from an error.
                return (vResult == null || vResult == DBNull.Value) ? 0 : Convert.ToInt32(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBranchIdByEmpId:- " + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Calls the same procedure with the same parameter as GetEmpDetailsNew; the two methods
        /// differ only in their ErrorLog prefix.
        /// </summary>
        public DataTable GetEmployeeDetails(int vEmpId)
        {
            try
            {
                ClearErrors();
                return LoadTable("spEmpGetEmployeeDetails", new SqlParameter[] { Param("@EmpId", SqlDbType.Int, vEmpId) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeeDetails:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpDetailsNew(int vEmpId)
        {
            try
            {
                ClearErrors();
                return LoadTable("spEmpGetEmployeeDetails", new SqlParameter[] { Param("@EmpId", SqlDbType.Int, vEmpId) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpDetailsNew:- " + ex.Message;
                return null;
            }
        }

        public string GetEmpDetails(int vuserId)
        {
            try
            {
                ClearErrors();
                DataTable dt = LoadTable("spEmpGetEmployeeDetails", new SqlParameter[] { Param("@EmpId", SqlDbType.Int, vuserId) });
                Dictionary<string, object> dicEmp = new Dictionary<string, object>();
                // Each row overwrites the same keys, so the last row wins, and no rows export an
                // empty JSON object. EmpName joins first and last name with a space: "Ann" and
                // "Lee" give "Ann Lee", and a null last name gives "Ann " with a trailing space.
                foreach (DataRow dr in dt.Rows)
                {
                    dicEmp["EmpId"] = Convert.ToString(dr["EmpId"]);
                    dicEmp["EmpCode"] = Convert.ToString(dr["EmpCode"]);
                    dicEmp["EmpName"] = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                    dicEmp["DesId"] = Convert.ToString(dr["DesId"]);
                    dicEmp["DesName"] = Convert.ToString(dr["DesName"]);
                    dicEmp["EmpImg"] = Convert.ToString(dr["EmpImg"]);
                }
                return Jayrock.Json.Conversion.JsonConvert.ExportToString(dicEmp);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpDetails:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetEmpCodeFromName(string vLike, int SUserId)
        {
            try
            {
                ClearErrors();
                // vLike is passed to the procedure unchanged, together with the user id.
                return LoadTable("spEmpGetEmpCodeFromName", new SqlParameter[] {
                    Param("@vLike", SqlDbType.NVarChar, vLike), Param("@UserId", SqlDbType.Int, SUserId) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpCodeFromName:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpTransferDetails(int vEmpId)
        {
            try
            {
                ClearErrors();
                // A new helper is created on each call with this instance's account id.
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpTransferDetails(vEmpId);
                // A null table from the helper counts as failure and its ErrorLog becomes the
                // message, so this class's ErrorLog reads "GetEmpTransferDetails:- " followed by
                // the helper's log.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpTransferDetails:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmployeeForBranchHours(string xml, DateTime vFromDate, DateTime vToDate, int vUserId)
        {
            try
            {
                ClearErrors();
                return LoadTable("spEmpGetEmployeeForBranchHours", new SqlParameter[] {
                    Param("@BranchXml", SqlDbType.NVarChar, xml), Param("@FromDate", SqlDbType.DateTime, vFromDate),
                    Param("@ToDate", SqlDbType.DateTime, vToDate), Param("@UserId", SqlDbType.Int, vUserId) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeeForBranchHours:- " + ex.Message;
                return null;
            }
        }

        public double GetEmployeePayRate(int vEmpId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                double vPayRate = objDataHelper.GetEmployeePayRate(vEmpId);
                // Failure is detected through the helper's ErrorFlag rather than the return value,
                // because 0 could be a real pay rate.
                if (objDataHelper.ErrorFlag)
                    throw new Exception(objDataHelper.ErrorLog);
                return vPayRate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeePayRate:- " + ex.Message;
                return 0;
            }
        }

        public double GetPayRateByEmpId(int vEmpId)
        {
            try
            {
                ClearErrors();
                // The id is sent as BigInt under the name @vEmpId, unlike the Int @EmpId used
                // elsewhere. The loop keeps the last row's Pay_Rate, no rows give 0, and a DBNull
                // Pay_Rate throws, so the method returns 0 with ErrorFlag set.
                DataTable dt = LoadTable("spGetEmployeePayRate", new SqlParameter[] { Param("@vEmpId", SqlDbType.BigInt, vEmpId) });
                double vPayRate = 0;
                foreach (DataRow dr in dt.Rows)
                    vPayRate = Convert.ToDouble(dr["Pay_Rate"]);
                return vPayRate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetPayRateByEmpId:- " + ex.Message;
                return 0;
            }
        }

        public double GetMinimumWageRate(int vEmpBranchId, int vEmpId, int vWageType, DateTime vDOB)
        {
            try
            {
                ClearErrors();
                object vResult = Scalar("spEmpGetMinimumWageRate", new SqlParameter[] {
                    Param("@BranchId", SqlDbType.Int, vEmpBranchId), Param("@EmpId", SqlDbType.Int, vEmpId),
                    Param("@WageType", SqlDbType.Int, vWageType), Param("@DOB", SqlDbType.DateTime, vDOB) });
                // A null or DBNull result gives 0, which is also the value returned on failure.
                return (vResult == null || vResult == DBNull.Value) ? 0 : Convert.ToDouble(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetMinimumWageRate:- " + ex.Message;
                return 0;
            }
        }

        public string GetOldEmpCode(int vEmpId)
        {
            try
            {
                ClearErrors();
                object vResult = Scalar("spEmpGetOldEmpCode", new SqlParameter[] { Param("@EmpId", SqlDbType.Int, vEmpId) });
                // Convert.ToString turns both null and DBNull into an empty string, so a missing
                // code and a failure both return empty and only ErrorFlag differs.
                return Convert.ToString(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetOldEmpCode:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetEmployeeTransferJson(int SUserId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonClass ocJson = new GaldaLia.CreateJsonClass(vAccountId);
                string vJson = ocJson.GetEmployeeTransferJson(SUserId);
                // The JSON string is returned only when the helper reports no error; otherwise the
                // helper's ErrorLog is carried into this class's ErrorLog.
                if (ocJson.ErrorFlag)
                    throw new Exception(ocJson.ErrorLog);
                return vJson;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeeTransferJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetAllEmployeesForSchedule(int Status, int vTEmpId, string vTMode, string vTSearch, string vTSortCol, int vUserId)
        {
            try
            {
                ClearErrors();
                // Status is the first parameter of this method but goes into the vStatus slot of
                // the worker. Branch ids are fixed to "0" and both dates are null, which the
                // worker sends as SQL NULL.
                return GetScheduleEmployees("0", vTEmpId, vTMode, vTSearch, vTSortCol, Status, vUserId, null, null);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAllEmployeesForSchedule:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetSchBranchForAllEmployees(string vTBranchId, int vTEmpId, string vTMode, string vTSearch, string vTSortCol, int Status, int vUserId, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                ClearErrors();
                // Passes every argument through, with the dates wrapped as non-null values.
                return GetScheduleEmployees(vTBranchId, vTEmpId, vTMode, vTSearch, vTSortCol, Status, vUserId, vFromDate, vToDate);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetSchBranchForAllEmployees:- " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the nine parameters of the schedule procedure. An absent date is sent as
        /// DBNull.Value, so the procedure receives SQL NULL for it; a date that has a value is
        /// boxed as a DateTime.
        /// </summary>
        DataTable GetScheduleEmployees(string vBranchIds, int vEmpId, string vMode, string vSearch, string vSortCol, int vStatus, int vUserId, DateTime? vFromDate, DateTime? vToDate)
        {
            return LoadTable("spEmpGetScheduleEmployees", new SqlParameter[] {
                Param("@BranchIds", SqlDbType.NVarChar, vBranchIds), Param("@EmpId", SqlDbType.Int, vEmpId),
                Param("@Mode", SqlDbType.NVarChar, vMode), Param("@Search", SqlDbType.NVarChar, vSearch),
                Param("@SortCol", SqlDbType.NVarChar, vSortCol), Param("@Status", SqlDbType.Int, vStatus),
                Param("@UserId", SqlDbType.Int, vUserId),
                Param("@FromDate", SqlDbType.DateTime, vFromDate.HasValue ? (object)vFromDate.Value : DBNull.Value),
                Param("@ToDate", SqlDbType.DateTime, vToDate.HasValue ? (object)vToDate.Value : DBNull.Value) });
        }

        /// <summary>
        /// Sends an empty search string rather than null, so the procedure counts without a search
        /// filter value.
        /// </summary>
        public int TotalBEmployeesCount(string vTBranchId, int Status, int vUserId)
        {
            return TotalBranchEmployees("TotalBEmployeesCount", vTBranchId, "", Status, vUserId);
        }

        public int TotalBSearchedEmployees(string vTBranchId, string vTSearch, int Status, int vUserId)
        {
            return TotalBranchEmployees("TotalBSearchedEmployees", vTBranchId, vTSearch, Status, vUserId);
        }

        /// <summary>
        /// Both count methods hit the same procedure. vName is used only to prefix ErrorLog with
        /// the public method's name, and a null or DBNull result, like a failure, returns 0.
        /// </summary>
        int TotalBranchEmployees(string vName, string vTBranchId, string vTSearch, int Status, int vUserId)
        {
            try
            {
                ClearErrors();
                object vResult = Scalar("spEmpTotalBranchEmployees", new SqlParameter[] {
                    Param("@BranchIds", SqlDbType.NVarChar, vTBranchId), Param("@Search", SqlDbType.NVarChar, vTSearch),
                    Param("@Status", SqlDbType.Int, Status), Param("@UserId", SqlDbType.Int, vUserId) });
                return (vResult == null || vResult == DBNull.Value) ? 0 : Convert.ToInt32(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return 0;
            }
        }
    }
}
