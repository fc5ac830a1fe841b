using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Core;

namespace Payroll
{
    public class Common
    {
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

        static SqlParameter Param(string vName, SqlDbType vType, object vValue)
        {
            SqlParameter objPara = new SqlParameter(vName, vType);
            objPara.Value = vValue;
            return objPara;
        }

        DataTable ReadTable(string vSqlStr, SqlParameter[] vSqlParams)
        {
            SqlConnection objConn = null;
            try
            {
                objConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams))
                    dt.Load(objRead);
                return dt;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        static string FormatDate(object vValue, string vFormat)
        {
            return vValue == DBNull.Value ? string.Empty : Convert.ToDateTime(vValue).ToString(vFormat, CultureInfo.InvariantCulture);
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
                if (tblc.Rows.Count == 1 && Convert.ToString(tblc.Rows[0]["Currency"]) != string.Empty)
                    return Convert.ToString(tblc.Rows[0]["Currency"]);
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
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetPayHourAmtFlag", null));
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
                DataTable tblRead = ReadTable("spGetPayrollEmpDetails", new[] { Param("@EmpId", SqlDbType.BigInt, pEmpId) });
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "EmpId", "EmpCode", "EmpName", "BranchId", "BranchCode", "BranchName", "DeptId", "DeptName",
                    "DesId", "DesName", "DOJ", "EmpImg", "EmpStatus", "DOL", "EOLDate", "Email" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], dr["Emp_Code"], dr["FirstName"] + " " + dr["LastName"], dr["Branch_Id"], dr["Branch_Code"],
                        dr["Branch_Name"], dr["Dept_Id"], dr["Department"], dr["Designation_Id"], dr["RoleName"],
                        FormatDate(dr["DOJ"], "dd-MM-yyyy"), dr["ImageName"], dr["EmpStatus"], FormatDate(dr["DOL"], "dd-MM-yyyy"),
                        FormatDate(dr["EOLDate"], "dd-MM-yyyy"), dr["Email"]);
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
                DataTable tblRead = ReadTable("spGetPaymentsElementsByEmpId", new[] {
                    Param("@pEmpId", SqlDbType.BigInt, pEmpId), Param("@pPeriodId", SqlDbType.BigInt, pPeriodId) });
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "Id", "Element", "ElementType", "ExpenseType", "NIType", "GroupId" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], dr["Element"], dr["Element_Type"], dr["Expense_Type"], dr["NI_Type"], dr["GroupId"]);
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
                DataTable tblRead = ReadTable("spWeekMonthNo", new[] { Param("@pId", SqlDbType.BigInt, pPeriodId) });
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "PeriodId", "FromDate", "ToDate", "WeekNo", "MonthNo", "TaxYear" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], FormatDate(dr["FromDate"], "dd/MM/yyyy"), FormatDate(dr["ToDate"], "dd/MM/yyyy"),
                        dr["WeekNo"], dr["MonthNo"], dr["taxyear"]);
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
                DataTable tblRead = ReadTable("spGetWeeklyPayDate", new[] { Param("@pId", SqlDbType.BigInt, pPeriodId) });
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "PayDate", "DurFlag", "FromDate", "ToDate", "PeriodId" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(FormatDate(dr["PayDate"], "dd/MM/yyyy"), dr["DurFlag"], FormatDate(dr["FromDate"], "dd/MM/yyyy"),
                        FormatDate(dr["ToDate"], "dd/MM/yyyy"), dr["PeriodId"]);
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
                DataTable tblRead = ReadTable("spGetPayrollBranchInfo", new[] { Param("@BranchId", SqlDbType.BigInt, vBranchId) });
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "BranchId", "BranchName", "BranchCode" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], dr["Branch_Name"], dr["Branch_Code"]);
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
                SqlParameter[] vSqlParams = {
                    Param("@EmpId", SqlDbType.BigInt, pEmpId),
                    Param("@PayFreq", SqlDbType.BigInt, PayFreq),
                    Param("@PayPattern", SqlDbType.BigInt, PPayPattern),
                    Param("@PayRate", SqlDbType.Decimal, pPayRate),
                    Param("@CTHrs", SqlDbType.Decimal, CtHrs),
                    Param("@HrlyRate", SqlDbType.Decimal, HrRate),
                    Param("@PeriodId", SqlDbType.BigInt, pperiodid),
                    Param("@PeriodNo", SqlDbType.BigInt, pperiodno),
                    Param("@CreatedBy", SqlDbType.BigInt, pUserId) };
                DataTable tblRead = ReadTable("spAddUpdateSalaryElement", vSqlParams);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "Sal_Hrs", "Sal_Rate", "Sal_Amt" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["SalaryHrs"], dr["SalaryRate"], dr["SalaryAmt"]);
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
                DataTable tblRead = ReadTable("spGetEmpDeduction", new[] {
                    Param("@pEmpId", SqlDbType.BigInt, pEmpId), Param("@pPeriodId", SqlDbType.Int, pPeriodId) });
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "Id", "EmpId", "PeriodId", "ElementId", "Amount", "Hours", "Rate", "InUse", "Element",
                    "ElementType", "ExpenseType", "NIType", "PayRate", "PayPatternId", "GroupId" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], dr["Emp_Id"], dr["Period_Id"], dr["Element_Id"], dr["Amount"], dr["Hours"], dr["Rate"],
                        dr["InUse"], dr["Element"], dr["Element_Type"], dr["Expense_Type"], dr["NI_Type"], dr["Pay_Rate"],
                        dr["PayPatternId"], dr["GroupId"]);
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
                DataTable tblRead = ReadTable("spGetDeductionElements", null);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "Id", "Element", "ElementType", "ExpenseType", "NIType", "IsAddPay", "IsHoliday", "IsAttach" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], dr["Element"], dr["Element_Type"], dr["Expense_Type"], dr["NI_Type"], dr["IsAddPay"],
                        dr["IsHoliday"], dr["IsAttach"]);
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
                DataTable tblRead = ReadTable("spGetOldEmpCodeFromEmpCodeChangeLog", new[] { Param("@vEmpId", SqlDbType.BigInt, pEmpId) });
                string vCode = string.Empty;
                foreach (DataRow dr in tblRead.Rows)
                    vCode = Convert.ToString(dr["Old_Emp_Code"]);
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
