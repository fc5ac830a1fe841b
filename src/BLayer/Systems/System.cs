/*
 * Two employee account operations, each run through a stored procedure on the account's database:
 * storing a new password as a hash, and reading the employee's leave unit status. Both clear the
 * error state first. On failure they record the method name with the message and return false or
 * 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Core;

namespace Systems
{
    public class System
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public System(int AccountId)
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

        // stores the hash of the new password and clears Forgot_flag
        public bool UpdateEmpPassword(int UserId, string Password)
        {
            try
            {
                ClearErrors();
                clsComman objCommon = new clsComman(vAccountId);
                // clsComman signals a failed hash with null; its ErrorLog is thrown so the message
                // lands in this class's log.
                string vHash = objCommon.CreateHash(Password);
                if (vHash == null)
                    throw new Exception(objCommon.ErrorLog);
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = UserId;
                spars[1] = new SqlParameter("@Password", SqlDbType.NVarChar, 200);
                spars[1].Value = vHash;
                // Success means the procedure's scalar is above zero. A null result converts to 0
                // and gives false without an error, while DBNull makes Convert.ToInt32 throw and
                // sets ErrorFlag.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spUpdateEmpPassword", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "UpdateEmpPassword:- " + ex.Message;
                return false;
            }
        }

        // 1 = leave in days, 2 = in hours; 0 on error
        public int getJRLeaveDayHourStatus(int vEmpId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = vEmpId;
                // An empty result also converts to 0 but leaves ErrorFlag false, so only ErrorFlag
                // tells it apart from a failure.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetJRLeaveDayHourStatus", spars));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "getJRLeaveDayHourStatus:- " + ex.Message;
                return 0;
            }
        }
    }
}
