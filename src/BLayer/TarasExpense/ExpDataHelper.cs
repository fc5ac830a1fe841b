/*
 * Records the file name stored against a credit card entry through spUpdateCreditCardFileName,
 * clearing the error state first and reporting failure through ErrorFlag and ErrorLog.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace TarasExpense
{
    public class ExpDataHelper
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public ExpDataHelper(int AccountId)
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

        public bool UpdateFileNameById(int CreditCardId, string FileName)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                // The int id is sent as a bigint parameter.
                spars[0] = new SqlParameter("@CreditCardId", SqlDbType.BigInt);
                spars[0].Value = CreditCardId;
                spars[1] = new SqlParameter("@FileName", SqlDbType.NVarChar, 500);
                spars[1].Value = FileName;
                // True only when the helper reports more than zero affected rows. A count of zero
                // or below gives false with ErrorFlag still false, unlike an exception.
                return objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spUpdateCreditCardFileName", spars) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // The log prefix is the procedure name, not the method name.
                vErrorLog = "spUpdateCreditCardFileName:- " + ex.Message;
                return false;
            }
        }
    }
}
