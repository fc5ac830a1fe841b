/*
 * Sets the file name on an expense item detail or on a fuel record. Both public methods pass their
 * procedure and id parameter name to one shared update and differ in nothing else.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace TarasExpense
{
    public class Exp_Manager
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Exp_Manager(int AccountId)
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

        public string UpdateExpItemDetFileName(int ExpItemDetId, string FileName)
        {
            return UpdateFileName("spUpdateExpItemDetFileName", "@ExpItemDetId", ExpItemDetId, FileName);
        }

        public string UpdateFuelFileName(int FuelId, string FileName)
        {
            return UpdateFileName("spUpdateFuelFileName", "@FuelId", FuelId, FileName);
        }

        /// <summary>
        /// Returns the helper's affected-row count as text, e.g. "1" for one row or "0" for none,
        /// and null on an exception, so callers must test for null and for "0" separately.
        /// </summary>
        string UpdateFileName(string SPQry, string vIdName, int vId, string FileName)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                // vIdName must carry the leading @ and match the procedure's parameter name.
                spars[0] = new SqlParameter(vIdName, SqlDbType.BigInt);
                spars[0].Value = vId;
                spars[1] = new SqlParameter("@FileName", SqlDbType.NVarChar, 500);
                spars[1].Value = FileName;
                return Convert.ToString(objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPQry, spars));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // Putting the procedure name first tells which of the two callers failed.
                vErrorLog = SPQry + ":- " + ex.Message;
                return null;
            }
        }
    }
}
