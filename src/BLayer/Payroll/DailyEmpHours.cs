using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Employees;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace Payroll
{
    public class DailyEmpHours
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        List<EmployeePayroll> listEmpPayroll;

        public DailyEmpHours(int cAccountId)
        {
            vAccountId = cAccountId;
            objSql = new ClsSQLHelper(cAccountId);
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

        public int cBranchId { get; set; }
        public string cBranchName { get; set; } = string.Empty;
        public string cBranchCode { get; set; } = string.Empty;
        public double cBranchWeeklyHr { get; set; }

        // branch of the week with its paid hours
        void LoadBranchWeek(int pBranchId, DateTime pFromDate, DateTime pToDate)
        {
            SqlConnection objConn = null;
            try
            {
                SqlParameter[] vSqlParams = new SqlParameter[3];
                vSqlParams[0] = new SqlParameter("@pBranchId", SqlDbType.BigInt);
                vSqlParams[0].Value = pBranchId;
                vSqlParams[1] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                vSqlParams[1].Value = pFromDate.Date;
                vSqlParams[2] = new SqlParameter("@pToDate", SqlDbType.DateTime);
                vSqlParams[2].Value = pToDate.Date;
                objConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, "spGetBranchWeekPayMinutes", vSqlParams))
                    dt.Load(objRead);
                cBranchId = pBranchId;
                cBranchName = string.Empty;
                cBranchCode = string.Empty;
                cBranchWeeklyHr = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    cBranchName = Convert.ToString(dr["BranchName"]);
                    cBranchCode = Convert.ToString(dr["BranchCode"]);
                    cBranchWeeklyHr = Math.Round(Convert.ToDouble(dr["WeeklyMinutes"]) / 60, 2);
                }
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        public bool SetPayrollWeekCommonData(DateTime FromDate, DateTime ToDate, int BranchId, int UserId)
        {
            try
            {
                ClearErrors();
                LoadBranchWeek(BranchId, FromDate, ToDate);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetPayrollWeekCommonData:- " + ex.Message;
                return false;
            }
        }

        public bool SetPayrollMinWeekly(int pTBranchId, DateTime pFromDate, DateTime pToDate)
        {
            try
            {
                ClearErrors();
                LoadBranchWeek(pTBranchId, pFromDate, pToDate);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetPayrollMinWeekly:- " + ex.Message;
                return false;
            }
        }

        public List<EmployeePayroll> SetEmpPayStructure(List<EmployeeI> listEmployeeNew, DateTime vPrevWeekStart, DateTime vPrevWeekEnd)
        {
            try
            {
                ClearErrors();
                listEmpPayroll = new List<EmployeePayroll>();
                if (listEmployeeNew != null)
                {
                    foreach (EmployeeI pItemEmployee in listEmployeeNew)
                    {
                        EmployeePayroll pItemEmpPayRoll = new EmployeePayroll(vAccountId);
                        pItemEmpPayRoll.cJobroleId = Convert.ToInt32(pItemEmployee.Personal.MiddleName.vValue == string.Empty ? "0" : pItemEmployee.Personal.MiddleName.vValue);
                        bool result = pItemEmpPayRoll.SetEmpPayroll(pItemEmployee, vPrevWeekStart, vPrevWeekEnd);
                        if (pItemEmployee.EmpWork.ocMultiJobRole != null)
                        {
                            pItemEmpPayRoll.cPayRate = pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayRate.vValue;
                            pItemEmpPayRoll.cPayPattern_Id = pItemEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayPatternId.vValue;
                        }
                        if (result == false)
                            throw new Exception(pItemEmpPayRoll.ErrorLog);
                        listEmpPayroll.Add(pItemEmpPayRoll);
                    }
                }
                return listEmpPayroll;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SetEmpPayStructure:- " + ex.Message;
                return null;
            }
        }

        // weekly hours of the employees of the last SetEmpPayStructure from their daily hours, over the days
        // of their PayDay lists (the caller moves those days on to the week it copies the hours to)
        public bool AddHours(int pUserId)
        {
            try
            {
                ClearErrors();
                if (listEmpPayroll == null)
                    return true;
                foreach (EmployeePayroll ocEmpPayroll in listEmpPayroll)
                {
                    if (ocEmpPayroll.PayDay.Count == 0)
                        continue;
                    DateTime vFromDate = ocEmpPayroll.PayDay[0].Date;
                    DateTime vToDate = ocEmpPayroll.PayDay[0].Date;
                    foreach (EmpPayrollDay ocDay in ocEmpPayroll.PayDay)
                    {
                        if (ocDay.Date < vFromDate) vFromDate = ocDay.Date;
                        if (ocDay.Date > vToDate) vToDate = ocDay.Date;
                    }
                    SqlParameter[] vSqlParams = new SqlParameter[4];
                    vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                    vSqlParams[0].Value = ocEmpPayroll.cEmpId;
                    vSqlParams[1] = new SqlParameter("@pFromDate", SqlDbType.DateTime);
                    vSqlParams[1].Value = vFromDate;
                    vSqlParams[2] = new SqlParameter("@pToDate", SqlDbType.DateTime);
                    vSqlParams[2].Value = vToDate;
                    vSqlParams[3] = new SqlParameter("@pUserId", SqlDbType.BigInt);
                    vSqlParams[3].Value = pUserId;
                    objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spAddWeeklyHoursFromDaily", vSqlParams);
                }
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddHours:- " + ex.Message;
                return false;
            }
        }

        static string JsonText(JsonObject objJson, string vName)
        {
            return objJson.Contains(vName) ? Convert.ToString(objJson[vName], System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
        }

        // one weekly hours entry of MAData's Add / Delete list: {EmpId, Hours, Rate, FromDate, ToDate, Flag}
        void SaveWeeklyHours(JsonObject objJson, int pUserId, int pJRId, int pBranchId)
        {
            DateTime vNoDate = new DateTime(1900, 1, 1);
            string vText;
            SqlParameter[] vSqlParams = new SqlParameter[9];
            vText = JsonText(objJson, "EmpId");
            vSqlParams[0] = new SqlParameter("@EmpId", SqlDbType.BigInt) { Value = vText == string.Empty ? 0 : Convert.ToInt32(vText) };
            vText = JsonText(objJson, "Hours");
            vSqlParams[1] = new SqlParameter("@BasicHr", SqlDbType.Decimal) { Value = vText == string.Empty ? 0 : Convert.ToDouble(vText, System.Globalization.CultureInfo.InvariantCulture) };
            vText = JsonText(objJson, "Rate");
            vSqlParams[2] = new SqlParameter("@BasicRate", SqlDbType.Decimal) { Value = vText == string.Empty ? 0 : Convert.ToDouble(vText, System.Globalization.CultureInfo.InvariantCulture) };
            vText = JsonText(objJson, "Flag");
            vSqlParams[3] = new SqlParameter("@Status", SqlDbType.Int) { Value = vText == string.Empty ? 0 : Convert.ToInt32(vText) };
            vSqlParams[4] = new SqlParameter("@JobRoleId", SqlDbType.BigInt) { Value = pJRId };
            vSqlParams[5] = new SqlParameter("@BranchId", SqlDbType.BigInt) { Value = pBranchId };
            vText = JsonText(objJson, "FromDate");
            vSqlParams[6] = new SqlParameter("@FromDate", SqlDbType.DateTime) { Value = vText == string.Empty ? vNoDate : Convert.ToDateTime(vText) };
            vText = JsonText(objJson, "ToDate");
            vSqlParams[7] = new SqlParameter("@ToDate", SqlDbType.DateTime) { Value = vText == string.Empty ? vNoDate : Convert.ToDateTime(vText) };
            vSqlParams[8] = new SqlParameter("@CreatedBy", SqlDbType.BigInt) { Value = pUserId };
            objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spAddUpdateEmpManualHours", vSqlParams);
        }

        // MAData: {"MAData": {"Delete": [...], "Add": [...]}, "LeaveData": ...}
        public string ProcessForSave(string MAData, int SUserId, int SRoleId, int ModuleId, string FunctionId, int BranchId)
        {
            try
            {
                ClearErrors();
                JsonObject importlogin = JsonConvert.Import<JsonObject>(MAData);
                string vMAData = JsonText(importlogin, "MAData");
                if (vMAData == string.Empty)
                    return "No changes has been made";
                JsonObject importchng = JsonConvert.Import<JsonObject>(vMAData);
                int vCount = 0;
                foreach (string vList in new[] { "Delete", "Add" })
                {
                    string vText = JsonText(importchng, vList);
                    if (vText == string.Empty)
                        continue;
                    foreach (JsonObject objJson in JsonConvert.Import<JsonArray>(vText))
                    {
                        SaveWeeklyHours(objJson, SUserId, SRoleId, BranchId);
                        vCount++;
                    }
                }
                return vCount == 0 ? "No changes has been made" : "1";
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ProcessForSave:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
