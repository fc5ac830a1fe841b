using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace TimeManagerReport
{
    // P60 of the employees in EmpId (<Emp><id>..</id></Emp>): pay and tax of their last ended tax year
    public class RptP60MultiEmp : Telerik.Reporting.Report
    {
        ClsSQLHelper objSql;

        public RptP60MultiEmp(int VaccountId)
        {
            objSql = new ClsSQLHelper(VaccountId);
            NeedDataSource += LoadData;
        }

        public string EmpId { get; set; }

        public string CompanyLogoPath { get; set; }

        void LoadData(object sender, EventArgs e)
        {
            SqlConnection objConn = null;
            try
            {
                SqlParameter[] vSqlParams = new SqlParameter[1];
                vSqlParams[0] = new SqlParameter("@pEmpXml", SqlDbType.NVarChar, 4000);
                vSqlParams[0].Value = EmpId;
                objConn = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                using (SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, "spGetP60Details", vSqlParams))
                    dt.Load(objRead);
                DocumentName = "P60";
                DataSource = dt;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
    }
}
