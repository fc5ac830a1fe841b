using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Core;
using Employees;

namespace Organization
{
    public class Department
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Department(int cAccountId)
        {
            vAccountId = cAccountId;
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

        static SqlParameter Param(string vName, SqlDbType vType, object vValue)
        {
            SqlParameter objPara = new SqlParameter(vName, vType);
            objPara.Value = vValue;
            return objPara;
        }

        DataTable LoadTable(string SPName, SqlParameter[] spars)
        {
            SqlConnection objSqlCon = null;
            try
            {
                objSqlCon = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                dt.Load(objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SPName, spars));
                return dt;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        public DataTable GetEmployees(string vFuncId, int vLimit, string vMode, int vLastEmpId, int vUserId, int vBranchId, string vSearch)
        {
            try
            {
                ClearErrors();
                return LoadTable("spDeptGetEmployees", new SqlParameter[] {
                    Param("@FuncId", SqlDbType.NVarChar, vFuncId), Param("@vLimit", SqlDbType.Int, vLimit),
                    Param("@Mode", SqlDbType.NVarChar, vMode), Param("@LastEmpId", SqlDbType.Int, vLastEmpId),
                    Param("@UserId", SqlDbType.Int, vUserId), Param("@BranchId", SqlDbType.Int, vBranchId),
                    Param("@Search", SqlDbType.NVarChar, vSearch) });
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployees:- " + ex.Message;
                return null;
            }
        }

        public List<EmployeeI> GetEmpPeriodWiseDetails(int pBranchId, int pLimit, string pMode, int pUserId, DateTime pStartDate, DateTime pEndDate, int pSort, int pPageNo, int pOffset, string pSearch)
        {
            try
            {
                ClearErrors();
                DataTable dt = LoadTable("spDeptGetEmpPeriodWise", new SqlParameter[] {
                    Param("@BranchId", SqlDbType.Int, pBranchId), Param("@vLimit", SqlDbType.Int, pLimit),
                    Param("@Mode", SqlDbType.NVarChar, pMode), Param("@UserId", SqlDbType.Int, pUserId),
                    Param("@StartDate", SqlDbType.DateTime, pStartDate), Param("@EndDate", SqlDbType.DateTime, pEndDate),
                    Param("@Sort", SqlDbType.Int, pSort), Param("@PageNo", SqlDbType.Int, pPageNo),
                    Param("@vOffset", SqlDbType.Int, pOffset), Param("@Search", SqlDbType.NVarChar, pSearch) });
                List<EmployeeI> listEmployee = new List<EmployeeI>();
                foreach (DataRow dr in dt.Rows)
                {
                    EmployeeI ocEmployee = new EmployeeI(vAccountId);
                    ocEmployee.SetWorkOn();
                    ocEmployee.SetPersonalOn();
                    ocEmployee.SetJobRoleOn();
                    ocEmployee.SetLeaverOn();
                    ocEmployee.SetEmpImageOn();
                    ocEmployee.EmpId = Convert.ToInt32(dr["EmpId"]);
                    ocEmployee.EmpWork.EmpCode.vValue = dr["EmpCode"].ToString();
                    ocEmployee.Personal.FirstName.vValue = dr["FirstName"].ToString();
                    ocEmployee.Personal.LastName.vValue = dr["LastName"].ToString();
                    ocEmployee.BranchId = Convert.ToInt32(dr["BranchId"]);
                    ocEmployee.BranchName = dr["BranchName"].ToString();
                    ocEmployee.Personal.DOB.vValue = Convert.ToDateTime(dr["DOB"]);
                    ocEmployee.EmpWork.DOJ.vValue = Convert.ToDateTime(dr["DOJ"]);
                    ocEmployee.EmployeeImage.EmpImage.vValue = dr["Photo"].ToString();
                    ocEmployee.Personal.Age.vValue = Convert.ToInt32(dr["Age"]);
                    ocEmployee.CategoryLetter = dr["CategoryLetter"].ToString();
                    ocEmployee.ContractMinutes = Convert.ToDouble(dr["ContractHours"]) * 60;
                    ocEmployee.ContractHours = Convert.ToDouble(dr["ContractHours"]);
                    ocEmployee.EndTime = dr["JobRoleName"].ToString();
                    ocEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayRate.vValue = Convert.ToDouble(dr["PayRate"]);
                    ocEmployee.EmpWork.ocMultiJobRole.SingleJobRole.Pay.PayPatternId.vValue = Convert.ToInt32(dr["PayFreq"]);
                    // the job role id travels in MiddleName, as the payroll code reads it back from there
                    ocEmployee.Personal.MiddleName.vValue = dr["JobroleId"].ToString();
                    listEmployee.Add(ocEmployee);
                }
                return listEmployee;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPeriodWiseDetails:- " + ex.Message;
                return null;
            }
        }
    }
}
