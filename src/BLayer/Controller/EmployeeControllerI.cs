/*
 * Saves an employee's personal details from JSON text through one stored procedure. The JSON is
 * parsed with Jayrock and unwrapped to its "Personal" object when present. Each known key is then
 * mapped to a procedure parameter, with absent or null keys sent as NULL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace Controller
{
    public class EmployeeControllerI
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public EmployeeControllerI(int AccountId)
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
        /// A key that is missing or holds null becomes DBNull, sent as SQL NULL. Any other value,
        /// number or text, is sent in its string form.
        /// </summary>
        static object JsonValue(JsonObject vJson, string vName)
        {
            return vJson.Contains(vName) && vJson[vName] != null ? (object)Convert.ToString(vJson[vName]) : DBNull.Value;
        }

        // Saves the personal fields of CurrentJson (the "Personal" card of PersonalDetailsJson, or the same keys flat)
        // for the employee UserId; absent fields keep their value. "" on success, "-1" on error.
        public string EmployeeCommonEntryPoint(int UserId, string vTempDir, int vBranchId, string vFilePath, string vXml, string CurrentJson,
            string vImage, string vCreatedBy, int vLastRecId, int vLimit, string vMode, string vSearch, int vStatus, string vAction,
            int RoleId, int ModuleId, string vStaus)
        {
            try
            {
                ClearErrors();
                // Text that is not a JSON object throws here, and the call answers "-1".
                JsonObject vJson = JsonConvert.Import<JsonObject>(CurrentJson);
                // The value is unwrapped only when "Personal" holds an object; otherwise the top
                // level is read as flat keys.
                if (vJson.Contains("Personal") && vJson["Personal"] is JsonObject)
                    vJson = (JsonObject)vJson["Personal"];
                // Each row pairs a procedure parameter with its JSON key. A new field needs only a
                // new row, since the array size and the loop follow vFields.GetLength(0).
                string[,] vFields = { { "@FirstName", "EmpFName" }, { "@LastName", "EmpLName" }, { "@Per_Address", "PerAddress" },
                    { "@Email", "Email" }, { "@PostCode", "PostCode" }, { "@Telephone", "EmpPhone" }, { "@Mobile", "EmpMob" },
                    { "@Nationality", "Nationality" } };
                // Holds one slot more than there are field rows, for @EmpId at index 0, which is
                // why the loop writes to i + 1.
                SqlParameter[] spars = new SqlParameter[vFields.GetLength(0) + 1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = UserId;
                for (int i = 0; i < vFields.GetLength(0); i++)
                {
                    spars[i + 1] = new SqlParameter(vFields[i, 0], SqlDbType.NVarChar, 500);
                    spars[i + 1].Value = JsonValue(vJson, vFields[i, 1]);
                }
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spSaveEmpPersonalDetails", spars);
                return string.Empty;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "EmployeeCommonEntryPoint:- " + ex.Message;
                return "-1";
            }
        }
    }
}
