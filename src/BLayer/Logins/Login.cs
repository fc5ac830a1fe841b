/*
 * Handles login work for one account: resolving an employee's role from a user id and password,
 * reading user data by id or code, checking the account, logging logins, managing numeric PINs and
 * issuing a temporary password. Each database method first clears the previous error, then calls a
 * stored procedure through the account's ClsSQLHelper or a helper class. On any exception it
 * writes a message prefixed with its own name into ErrorLog, sets ErrorFlag and returns null,
 * false or 0. Those fallback values can also be real results, so callers must read ErrorFlag right
 * after a call, before the next call clears it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Common;
using Core;

namespace Logins
{
    public class Login
    {
        /// <summary>
        /// Kept so that helpers created later, clsComman and the JSON data helper, run against the
        /// same account as objSql.
        /// </summary>
        int vAccountId;
        bool vErrorFlag;
        /// <summary>
        /// Starts empty and is overwritten by each failing call, not appended to, so it only ever
        /// holds the latest error.
        /// </summary>
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Login(int AccountId)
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
            // Every database method calls this first, so an error from an earlier call never
            // carries over to the next one.
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        // takes the plain password and hashes it as CheckLogin does
        public DataTable GetEmpRole(string UserId, string Password)
        {
            try
            {
                ClearErrors();
                clsComman objCommon = new clsComman(vAccountId);
                // CreateHash signals failure with null and leaves the reason in its own ErrorLog.
                // That reason is rethrown here, so it ends up in this object's ErrorLog.
                string vHash = objCommon.CreateHash(Password);
                if (vHash == null)
                    throw new Exception(objCommon.ErrorLog);
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                // Only the hash reaches the role lookup. A null table means the helper failed, and
                // its message is carried over the same way.
                DataTable dt = objDataHelper.GetEmpRole(UserId, vHash);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpRole:- " + ex.Message;
                return null;
            }
        }

        public DataTable CheckUserPass(int vEmpId, string vHashKey)
        {
            SqlConnection oConn = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = vEmpId;
                spars[1] = new SqlParameter("@Password", SqlDbType.NVarChar, 200);
                // The value is sent unchanged as @Password, with no hashing in this method.
                spars[1].Value = vHashKey;
                // These reader-based calls open their own connection. dt.Load reads every row
                // before the finally block closes it, so the returned table stays usable
                // afterwards.
                oConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                dt.Load(objSql.ExecuteReader(oConn, CommandType.StoredProcedure, "spCheckUserPass", spars));
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckUserPass:- " + ex.Message;
                return null;
            }
            finally
            {
                // Runs on both success and failure. If opening failed, oConn is still null and is
                // passed as null.
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        public DataTable GetUserRoleAndIDFromCode(string vEmpCode)
        {
            SqlConnection oConn = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpCode", SqlDbType.NVarChar, 50);
                spars[0].Value = vEmpCode;
                oConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                dt.Load(objSql.ExecuteReader(oConn, CommandType.StoredProcedure, "spGetUserRoleAndIDFromCode", spars));
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetUserRoleAndIDFromCode:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        public bool CheckAccId(int AccountId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@AccountId", SqlDbType.Int);
                spars[0].Value = AccountId;
                // Convert.ToInt32 turns a null scalar into 0, so no row reads as false. A DBNull
                // result cannot be converted, so it throws and is logged, and also returns false.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckAccId", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckAccId:- " + ex.Message;
                return false;
            }
        }

        public int GetEmpJobRole(int EmpId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = EmpId;
                // 0 comes back both when the procedure yields no value and when the call fails, so
                // only ErrorFlag tells the two apart.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetEmpJobRole", spars));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpJobRole:- " + ex.Message;
                return 0;
            }
        }

        public bool AddLoginLogs(int UserId, string vIpAdd)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = UserId;
                spars[1] = new SqlParameter("@IpAddress", SqlDbType.NVarChar, 100);
                spars[1].Value = vIpAdd;
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spAddLoginLogs", spars);
                // True means only that the procedure ran without an exception. The affected-row
                // count is not checked.
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddLoginLogs:- " + ex.Message;
                return false;
            }
        }

        public bool CheckPinGenerated(int UserId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = UserId;
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckPinGenerated", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckPinGenerated:- " + ex.Message;
                return false;
            }
        }

        public bool AddUserPin(int UserId, int vPin)
        {
            // The two wrappers share SetPin and differ only in the name prefixed to ErrorLog.
            return SetPin("AddUserPin", UserId, vPin);
        }

        public bool UpdatePin(int UserId, int vPin)
        {
            return SetPin("UpdatePin", UserId, vPin);
        }

        bool SetPin(string vName, int UserId, int vPin)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = UserId;
                spars[1] = new SqlParameter("@Pin", SqlDbType.Int);
                spars[1].Value = vPin;
                // A positive scalar means success. Zero or no value gives false with ErrorFlag
                // left clear, while an exception gives false with ErrorFlag set.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spUpdateUserPin", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return false;
            }
        }

        public bool CheckUserPinValid(int UserId, int vPin)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = UserId;
                spars[1] = new SqlParameter("@Pin", SqlDbType.Int);
                spars[1].Value = vPin;
                // A positive count means the id and PIN matched. A wrong PIN returns false with
                // ErrorFlag clear, while a failure returns false with ErrorFlag set.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckUserPinValid", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckUserPinValid:- " + ex.Message;
                return false;
            }
        }

        // sets a temporary password (Forgot_flag = 1, so the next login asks for a new one) and queues the mail
        public bool ForgetPasswordReset(string EmpCode, object IpAddress)
        {
            try
            {
                ClearErrors();
                // 56 characters: upper and lower case letters and the digits 2 to 9, with I, O, l
                // and o left out.
                const string vChars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";
                byte[] vBytes = new byte[8];
                // Eight bytes from the cryptographic generator give an eight-character password.
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    rng.GetBytes(vBytes);
                char[] vTemp = new char[vBytes.Length];
                for (int i = 0; i < vBytes.Length; i++)
                    vTemp[i] = vChars[vBytes[i] % vChars.Length];
                string vTempPassword = new string(vTemp);
                clsComman objCommon = new clsComman(vAccountId);
                // The hash is what goes in as @Password. The plain text travels separately as
                // @TempPassword.
                string vHash = objCommon.CreateHash(vTempPassword);
                if (vHash == null)
                    throw new Exception(objCommon.ErrorLog);
                SqlParameter[] spars = new SqlParameter[4];
                spars[0] = new SqlParameter("@EmpCode", SqlDbType.NVarChar, 50);
                spars[0].Value = EmpCode;
                spars[1] = new SqlParameter("@Password", SqlDbType.NVarChar, 200);
                spars[1].Value = vHash;
                spars[2] = new SqlParameter("@TempPassword", SqlDbType.NVarChar, 50);
                spars[2].Value = vTempPassword;
                spars[3] = new SqlParameter("@IpAddress", SqlDbType.NVarChar, 100);
                // Convert.ToString returns an empty string for a null IpAddress, so this parameter
                // never carries null.
                spars[3].Value = Convert.ToString(IpAddress);
                // True only when the procedure returns a positive value. Zero or no value gives
                // false with ErrorFlag clear.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spForgetPasswordReset", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ForgetPasswordReset:- " + ex.Message;
                return false;
            }
        }
    }
}
