/*
 * Loads one employee's immigration and work-permit data in two ways. GetImmigrationDetails copies
 * the columns of its procedure's result into the instance's ValueField properties and reports
 * success as a bool. GetEmpworkPermitDetailsDt returns the result of a second procedure as a
 * DataTable. Both methods open a connection, run a reader and close the connection in a finally
 * block, and both reset and then set ErrorFlag and ErrorLog. Callers should read the properties
 * only after GetImmigrationDetails has returned true.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Employees
{
    public class EmpImmigration
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public EmpImmigration(int vaccountId)
        {
            vAccountId = vaccountId;
            objSql = new ClsSQLHelper(vaccountId);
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
        /// Each property matches the result column of the same name read in GetImmigrationDetails,
        /// and it keeps its default value until that method assigns it.
        /// </summary>
        public ValueField<int> WorkPermit { get; set; } = new ValueField<int>();
        public ValueField<int> CitizenshipStatus { get; set; } = new ValueField<int>();
        public ValueField<string> EEAPassId { get; set; } = new ValueField<string>();
        public ValueField<int> RequiredDoc { get; set; } = new ValueField<int>();
        public ValueField<int> OtherDoc { get; set; } = new ValueField<int>();
        public ValueField<string> PassNo { get; set; } = new ValueField<string>();
        public ValueField<DateTime> PassIssueDate { get; set; } = new ValueField<DateTime>();
        public ValueField<DateTime> PassExpireDate { get; set; } = new ValueField<DateTime>();
        public ValueField<string> IssueCountry { get; set; } = new ValueField<string>();
        public ValueField<string> VisaType { get; set; } = new ValueField<string>();
        public ValueField<string> VisaNum { get; set; } = new ValueField<string>();
        public ValueField<DateTime> VisaIssueDate { get; set; } = new ValueField<DateTime>();
        public ValueField<DateTime> VisaExpireDate { get; set; } = new ValueField<DateTime>();
        public ValueField<string> VisaDoc { get; set; } = new ValueField<string>();
        public ValueField<string> IdCardDoc { get; set; } = new ValueField<string>();
        public ValueField<string> IdCardVal { get; set; } = new ValueField<string>();
        public ValueField<string> NICardDoc { get; set; } = new ValueField<string>();
        public ValueField<string> NIcardVal { get; set; } = new ValueField<string>();
        public ValueField<string> OtherDocument { get; set; } = new ValueField<string>();
        public ValueField<string> OtherVal { get; set; } = new ValueField<string>();

        /// <summary>
        /// If several rows come back, each row overwrites the properties and the last row wins. If
        /// no rows come back, the method still returns true with the properties unchanged, so true
        /// does not mean a record was found.
        /// </summary>
        public bool GetImmigrationDetails(int vEmpId)
        {
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, "spGetEmpImmigrationDetails", spars);
                while (dr.Read())
                {
                    // Convert.ToInt32 and Convert.ToDateTime throw on DBNull. A null in any int or
                    // date column therefore sends control to the catch block, which returns false
                    // while the fields already assigned from that row keep their new values.
                    WorkPermit.vValue = Convert.ToInt32(dr["WorkPermit"]);
                    CitizenshipStatus.vValue = Convert.ToInt32(dr["CitizenshipStatus"]);
                    EEAPassId.vValue = Convert.ToString(dr["EEAPassId"]);
                    RequiredDoc.vValue = Convert.ToInt32(dr["RequiredDoc"]);
                    OtherDoc.vValue = Convert.ToInt32(dr["OtherDoc"]);
                    PassNo.vValue = Convert.ToString(dr["PassNo"]);
                    PassIssueDate.vValue = Convert.ToDateTime(dr["PassIssueDate"]);
                    PassExpireDate.vValue = Convert.ToDateTime(dr["PassExpireDate"]);
                    IssueCountry.vValue = Convert.ToString(dr["IssueCountry"]);
                    VisaType.vValue = Convert.ToString(dr["VisaType"]);
                    VisaNum.vValue = Convert.ToString(dr["VisaNum"]);
                    VisaIssueDate.vValue = Convert.ToDateTime(dr["VisaIssueDate"]);
                    VisaExpireDate.vValue = Convert.ToDateTime(dr["VisaExpireDate"]);
                    VisaDoc.vValue = Convert.ToString(dr["VisaDoc"]);
                    IdCardDoc.vValue = Convert.ToString(dr["IdCardDoc"]);
                    IdCardVal.vValue = Convert.ToString(dr["IdCardVal"]);
                    NICardDoc.vValue = Convert.ToString(dr["NICardDoc"]);
                    NIcardVal.vValue = Convert.ToString(dr["NIcardVal"]);
                    OtherDocument.vValue = Convert.ToString(dr["OtherDocument"]);
                    OtherVal.vValue = Convert.ToString(dr["OtherVal"]);
                }
                dr.Close();
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetImmigrationDetails:- " + ex.Message;
                return false;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns the table for the employee, or null with ErrorFlag set if opening, executing or
        /// loading throws.
        /// </summary>
        public DataTable GetEmpworkPermitDetailsDt(int vEmpId)
        {
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[1];
                spars[0] = new SqlParameter("@EmpId", SqlDbType.Int);
                spars[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                // DataTable.Load reads the rows into memory before the finally block closes the
                // connection, so the returned table stays usable afterwards.
                dt.Load(objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, "spGetEmpWorkPermitDetails", spars));
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpworkPermitDetailsDt:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }
    }
}
