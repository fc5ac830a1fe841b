/*
 * Serves role and module access data: module, group and function lists as DataTables, a
 * delete-access flag as a string, and module and function lists as JSON text built with Jayrock.
 * Reads go through objSql's stored procedures, except GetShowTimeFunctions, which uses
 * GaldaLia.CreateJsonDataHelper. GetAclModulesJson builds on GetShowTimeModules and reuses its
 * ErrorLog, so a failure there nests both method prefixes. Every public query clears errors first
 * and returns null, an empty string or "0" on failure rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Jayrock.Json.Conversion;

namespace ShowTime
{
    public class cShowTime
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public cShowTime(int AccountId)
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

        /// <summary>
        /// Shared by the DataTable readers; exceptions from objSql pass up to each caller's catch.
        /// </summary>
        DataTable LoadTable(string SPQry, SqlParameter[] spars)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPQry, spars);
        }

        SqlParameter[] RoleModuleParams(string vRoleName, int vRoleId, string vModuleName, int vModuleId, SqlDbType vType)
        {
            SqlParameter[] spars = new SqlParameter[2];
            spars[0] = new SqlParameter(vRoleName, vType);
            spars[0].Value = vRoleId;
            spars[1] = new SqlParameter(vModuleName, vType);
            spars[1].Value = vModuleId;
            return spars;
        }

        // columns ModuleId, ModuleName (GetModuleListXML reads them by index 0 and 1)
        public DataTable GetShowTimeModules(int vRoleId)
        {
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@RoleId", SqlDbType.Int);
                spars[0].Value = vRoleId;
                return LoadTable("spGetShowTimeModules", spars);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetShowTimeModules:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetShowTimeGroup(int vRoleId, int vSModuleId)
        {
            try
            {
                ClearErrors();
                return LoadTable("spGetShowTimeGroup", RoleModuleParams("@RoleId", vRoleId, "@ModuleId", vSModuleId, SqlDbType.Int));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetShowTimeGroup:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetShowTimeFunctions(int vRoleId, int vOMId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetShowTimeFunctions(vRoleId, vOMId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetShowTimeFunctions:- " + ex.Message;
                return null;
            }
        }

        // "1" when the role may delete in the module, else "0"
        public string CheckDeleteAccess(int vRoleId, int vModuleId)
        {
            try
            {
                ClearErrors();
                // A null scalar converts to 0 and so gives "0"; any count of 1 or more gives "1".
                int vCount = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spCheckDeleteAccess",
                    RoleModuleParams("@RoleId", vRoleId, "@ModuleId", vModuleId, SqlDbType.Int)));
                return vCount > 0 ? "1" : "0";
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckDeleteAccess:- " + ex.Message;
                // A failure returns "0", just as no access does; only ErrorFlag tells the two
                // apart.
                return "0";
            }
        }

        public string GetAclModulesJson(int RoleId)
        {
            try
            {
                ClearErrors();
                // GetShowTimeModules clears the errors again and stores its own message, which is
                // thrown on here. The final log then reads "GetAclModulesJson:-
                // GetShowTimeModules:- ...".
                DataTable dt = GetShowTimeModules(RoleId);
                if (dt == null)
                    throw new Exception(vErrorLog);
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                foreach (DataRow dr in dt.Rows)
                {
                    Dictionary<string, object> Dr = new Dictionary<string, object>();
                    // Each row becomes an object with ModuleId and ModuleName, such as
                    // {"ModuleId":3,"ModuleName":"Payroll"}.
                    Dr.Add("ModuleId", Convert.ToInt32(dr["ModuleId"]));
                    Dr.Add("ModuleName", Convert.ToString(dr["ModuleName"]));
                    Rows.Add(Dr);
                }
                return JsonConvert.ExportToString(Rows);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAclModulesJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetAclFunctionJson(int RoleId, int ModuleId)
        {
            try
            {
                ClearErrors();
                // Goes to LoadTable directly rather than through a public method, so a failure
                // carries only this method's prefix.
                DataTable dt = LoadTable("spGetAclFunctions", RoleModuleParams("@RoleId", RoleId, "@ModuleId", ModuleId, SqlDbType.Int));
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                foreach (DataRow dr in dt.Rows)
                {
                    Dictionary<string, object> Dr = new Dictionary<string, object>();
                    Dr.Add("FunctionId", Convert.ToInt32(dr["FunctionId"]));
                    Dr.Add("FunctionName", Convert.ToString(dr["FunctionName"]));
                    Dr.Add("Access", Convert.ToInt32(dr["Access"]));
                    // Column names and JSON keys differ for three flags: cAdd becomes Add, cDelete
                    // becomes Delete and cView becomes View. A missing column or a DBNull value
                    // throws, and the method returns an empty string.
                    Dr.Add("Add", Convert.ToInt32(dr["cAdd"]));
                    Dr.Add("Edit", Convert.ToInt32(dr["Edit"]));
                    Dr.Add("Delete", Convert.ToInt32(dr["cDelete"]));
                    Dr.Add("View", Convert.ToInt32(dr["cView"]));
                    Rows.Add(Dr);
                }
                return JsonConvert.ExportToString(Rows);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAclFunctionJson:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
