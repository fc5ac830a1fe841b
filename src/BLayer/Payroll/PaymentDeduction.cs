using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Payroll
{
    public class PaymentDeduction
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public PaymentDeduction(int AccountId)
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

        DataTable ReadTable(string vSqlStr, int pEmpId, int pPeriodId)
        {
            SqlConnection objConn = null;
            try
            {
                SqlParameter[] vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                vSqlParams[1] = new SqlParameter("@pPeriodId", SqlDbType.BigInt);
                vSqlParams[1].Value = pPeriodId;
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

        public DataTable GetEmpPayments(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                DataTable tblRead = ReadTable("spGetEmpPayments", pEmpId, pPeriodId);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "Id", "EmpId", "PeriodId", "ElementId", "Amount", "Hours", "Rate", "InUse", "Element",
                    "ElementType", "ExpenseType", "NIType", "PayRate", "PayPatternId", "PayFreq", "GroupId" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Id"], dr["Emp_Id"], dr["Period_Id"], dr["Element_Id"], dr["Amount"], dr["Hours"], dr["Rate"],
                        dr["InUse"], dr["Element"], dr["Element_Type"], dr["Expense_Type"], dr["NI_Type"], dr["Pay_Rate"],
                        dr["PayPatternId"], dr["PayFreq"], dr["groupid"]);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayments:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpPayrollDeductions(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                DataTable tblRead = ReadTable("spGetEmpPayrollDeduction", pEmpId, pPeriodId);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "Period_NI", "Employee_Pension", "Student_Loan_Ded", "Period_Tax", "PGL" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["Period_NI"], dr["Employee_Pension"], dr["Student_Loan_Ded"], dr["Period_Tax"], dr["PGL"]);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayrollDeductions:- " + ex.Message;
                return null;
            }
        }
    }
}
