/*
 * Holds one employee's fields for an account and looks up an employee's branch through a stored
 * procedure. The work, personal, image and job role parts stay null until the matching Set...On
 * method creates them, so callers must call it before filling those parts. Errors never leave the
 * class. The lookup first resets the error state. On failure it sets ErrorFlag, writes a prefixed
 * message to ErrorLog and returns 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Employees
{
    public class EmployeeI
    {
        /// <summary>
        /// Values start at 1, so the enum's default value 0 is not one of the named members.
        /// </summary>
        public enum EmployeeStatus
        {
            Default = 1,
            OnProbation = 2,
            OnNotice = 3,
            OnLeave = 4
        }

        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        bool vLeaverOn;
        ClsSQLHelper objSql;

        public EmployeeI(int cAccountId)
        {
            vAccountId = cAccountId;
            // Each instance gets its own SQL helper, bound to the account id passed in;
            // GetBranchIdByEmpId runs through it.
            objSql = new ClsSQLHelper(cAccountId);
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

        public int EmpId { get; set; }
        public int BranchId { get; set; }
        public string BranchName { get; set; }
        public string CategoryLetter { get; set; }
        public double ContractHours { get; set; }
        public double ContractMinutes { get; set; }
        public string EndTime { get; set; }
        public EmpWorkInfo EmpWork { get; set; }
        public EmpPersonalInfo Personal { get; set; }
        public EmpImageInfo EmployeeImage { get; set; }

        public void SetWorkOn()
        {
            EmpWork = new EmpWorkInfo();
        }

        public void SetPersonalOn()
        {
            Personal = new EmpPersonalInfo();
        }

        public void SetJobRoleOn()
        {
            // Existing work info is kept so earlier work fields survive; only the job role
            // collection is replaced with a newly created one.
            if (EmpWork == null)
                EmpWork = new EmpWorkInfo();
            EmpWork.ocMultiJobRole = new EmpMultiJobRole();
        }

        // leavers are kept in the lists this employee is loaded into
        public void SetLeaverOn()
        {
            vLeaverOn = true;
        }

        public void SetEmpImageOn()
        {
            EmployeeImage = new EmpImageInfo();
        }

        public int GetBranchIdByEmpId(int vUserId)
        {
            try
            {
                // Reset first so that ErrorFlag after the call reflects only this lookup.
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = vUserId;
                object vResult = objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spEmpGetBranchIdByEmpId", spars);
                // No result or a NULL branch gives 0, the same value a failed call returns, so
                // callers need ErrorFlag to tell the two apart.
                return (vResult == null || vResult == DBNull.Value) ? 0 : Convert.ToInt32(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBranchIdByEmpId:- " + ex.Message;
                return 0;
            }
        }
    }
}
