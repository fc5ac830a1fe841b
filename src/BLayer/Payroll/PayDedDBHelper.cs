using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Payroll
{
    public class PayDedDBHelper
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public PayDedDBHelper(int AccountId)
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

        DataTable ReadTable(string vSqlStr, string vPeriodParam, int pEmpId, int pPeriodId)
        {
            SqlConnection objConn = null;
            try
            {
                SqlParameter[] vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                vSqlParams[1] = new SqlParameter(vPeriodParam, SqlDbType.BigInt);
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

        public DataTable GetEmpPayDeducsCommonData(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                DataTable tblRead = ReadTable("spGetEmpPayDedCommonData", "@pPeriodId", pEmpId, pPeriodId);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "PayHrAmtFlag", "LeaveDayHrFlag", "PaymentRate" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["hrAmtFlag"], dr["DayHrFlag"], dr["HrlyRate"]);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayDeducsCommonData:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpAttachmentMaster(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                DataTable tblRead = ReadTable("spGetEmpAttachmentMaster", "@PeriodId", pEmpId, pPeriodId);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "id", "Attid", "Element", "Deduction" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["id"], dr["AttId"], dr["Element"], dr["Deducted_Amt"]);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpAttachmentMaster:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetAttachmentDeductions(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                DataTable tblRead = ReadTable("spGetEmpAttachments", "@pPeriodId", pEmpId, pPeriodId);
                DataTable dt = new DataTable();
                foreach (string vCol in new[] { "id", "AttachmentId", "From_Range", "To_Range", "Rate" })
                    dt.Columns.Add(vCol);
                foreach (DataRow dr in tblRead.Rows)
                    dt.Rows.Add(dr["id"], dr["AttachmentId"], dr["From_Range"], dr["To_Range"], dr["Rate"]);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAttachmentDeductions:- " + ex.Message;
                return null;
            }
        }
    }
}
