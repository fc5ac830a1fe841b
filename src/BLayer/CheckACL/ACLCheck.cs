/*
 * Answers whether a role holds one kind of right on a module function, through one stored
 * procedure. On any exception it records the error and answers false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace CheckACL
{
    public class ACLCheck
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public ACLCheck(int AccountId)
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

        // pType: "Add", "Edit", "Delete", "View", anything else = Access
        public bool CheckRoleAcl(int vRoleId, int pModeId, string pType, string pFuncId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[4];
                spars[0] = new SqlParameter("@RoleId", SqlDbType.Int);
                spars[0].Value = vRoleId;
                spars[1] = new SqlParameter("@ModuleId", SqlDbType.Int);
                spars[1].Value = pModeId;
                spars[2] = new SqlParameter("@AclType", SqlDbType.NVarChar, 20);
                spars[2].Value = pType;
                spars[3] = new SqlParameter("@FunctionId", SqlDbType.Int);
                // Convert.ToInt32 turns a null pFuncId into 0 and throws on non-numeric text,
                // which lands in the catch.
                spars[3].Value = Convert.ToInt32(pFuncId);
                // Any positive count grants the right; a null scalar converts to 0 and denies it.
                return Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckRoleAcl", spars)) > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckRoleAcl:- " + ex.Message;
                // False is returned both for no access and for an error, so callers need ErrorFlag
                // to tell them apart.
                return false;
            }
        }
    }
}
