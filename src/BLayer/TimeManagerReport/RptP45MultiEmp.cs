/*
 * Telerik report that fetches its rows only when Telerik asks for data: the handler runs the
 * chosen procedure with the employee XML, then sets the document name and data source. The
 * protected constructor lets a subclass reuse this with another procedure and name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace TimeManagerReport
{
    // P45 of the employees in EmpId (<Emp><id>..</id></Emp>)
    public class RptP45MultiEmp : Telerik.Reporting.Report
    {
        ClsSQLHelper objSql;
        string vProcedure;
        string vName;

        public RptP45MultiEmp(int VaccountId) : this(VaccountId, "spGetP45Details", "P45")
        {
        }

        // the same form of another procedure (RptP60MultiEmp)
        protected RptP45MultiEmp(int VaccountId, string Procedure, string Name)
        {
            objSql = new ClsSQLHelper(VaccountId);
            vProcedure = Procedure;
            vName = Name;
            // Telerik raises NeedDataSource at processing time, so EmpId may be set after
            // construction but must be set before rendering.
            NeedDataSource += LoadData;
        }

        public string EmpId { get; set; }

        public string CompanyLogoPath { get; set; }

        void LoadData(object sender, EventArgs e)
        {
            SqlParameter[] vSqlParams = new SqlParameter[1];
            vSqlParams[0] = new SqlParameter("@pEmpXml", SqlDbType.NVarChar, 4000);
            vSqlParams[0].Value = EmpId;
            DataTable dt = objSql.ExecuteDataTable(CommandType.StoredProcedure, vProcedure, vSqlParams);
            DocumentName = vName;
            DataSource = dt;
        }
    }
}
