/*
 * Fills itself on Telerik's NeedDataSource event from spGetPayslipDetails, using EmpId and
 * PayslipDate as they are set on the report before processing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace TimeManagerReport
{
    // payslip of one employee for one payslip date, one line a payslip line
    public class rptPayslipDetails : Telerik.Reporting.Report
    {
        ClsSQLHelper objSql;

        public rptPayslipDetails(int VaccountId)
        {
            objSql = new ClsSQLHelper(VaccountId);
            NeedDataSource += LoadData;
        }

        public DateTime PayslipDate { get; set; }

        public int EmpId { get; set; }

        public string CompanyLogoPath { get; set; }

        void LoadData(object sender, EventArgs e)
        {
            SqlParameter[] vSqlParams = new SqlParameter[2];
            vSqlParams[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
            // The int EmpId is sent as a bigint.
            vSqlParams[0].Value = EmpId;
            vSqlParams[1] = new SqlParameter("@pPayslipDate", SqlDbType.DateTime);
            vSqlParams[1].Value = PayslipDate;
            DataTable dt = objSql.ExecuteDataTable(CommandType.StoredProcedure, "spGetPayslipDetails", vSqlParams);
            // Only the day, month and year reach the document name; the full PayslipDate, time of
            // day included, goes to the procedure.
            DocumentName = "Payslip " + PayslipDate.ToString("dd-MM-yyyy");
            DataSource = dt;
        }
    }
}
