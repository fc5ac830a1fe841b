/*
 * Loads its rows on Telerik's NeedDataSource event from spGetPeriodPayslips, passing EmpId and
 * PeriodId as they are set on the report before it is processed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace TimeManagerReport
{
    // payslips of a pay period for the employees in EmpId (comma separated ids)
    public class rptMultiplePayslipsGrNew : Telerik.Reporting.Report
    {
        ClsSQLHelper objSql;

        public rptMultiplePayslipsGrNew(int VaccountId)
        {
            objSql = new ClsSQLHelper(VaccountId);
            NeedDataSource += LoadData;
        }

        public string EmpId { get; set; }

        public int PeriodId { get; set; }

        public string CompanyLogoPath { get; set; }

        void LoadData(object sender, EventArgs e)
        {
            SqlParameter[] vSqlParams = new SqlParameter[2];
            vSqlParams[0] = new SqlParameter("@pEmpIds", SqlDbType.NVarChar, 4000);
            vSqlParams[0].Value = EmpId;
            vSqlParams[1] = new SqlParameter("@pPeriodId", SqlDbType.Int);
            vSqlParams[1].Value = PeriodId;
            DataTable dt = objSql.ExecuteDataTable(CommandType.StoredProcedure, "spGetPeriodPayslips", vSqlParams);
            // A report whose PeriodId was never set sends 0 and is named "Payslips of period 0";
            // PeriodId 12 gives "Payslips of period 12".
            DocumentName = "Payslips of period " + PeriodId;
            DataSource = dt;
        }
    }
}
