/*
 * Database helpers for attendance, branch, leave, tax-year, day-hours and employee payroll data,
 * plus the data-contract classes that carry request fields. Every method follows the same path:
 * call ClearErrors, build typed SqlParameters, run a stored procedure through objSql, then copy
 * reader rows into a DataTable with fixed column names, or return a bool or int. No exception
 * escapes any of these methods. On failure each one sets vErrorFlag, writes a message prefixed
 * with the method name into vErrorLog, and returns null, false or -1. Callers should test that
 * return value and read vErrorLog right away, because any later failing call overwrites it.
 */
using System;
using System.Web;
using System.Security.Policy;
using System.Data;
using System.Data.SqlClient;
using Telerik.Reporting.Processing;
using Telerik.Reporting;
using System.IO.Compression;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Returns the attendance register rows for one employee as seen from vCurDate, one
        /// DataTable row per reader row. The result can be empty. It returns null when the
        /// procedure or a column read fails.
        /// </summary>
        public DataTable GetEmpAttendanceData(int vEmpId, DateTime vCurDate)
        {
            // Declared outside the try so the finally block can close it. It stays null if
            // OpenDatabaseConnection throws.
            SqlConnection SqlConn = null;
            try
            {
                ClearErrors();

                DataTable dt = new DataTable();

                dt.Columns.Add("AttRegId");
                dt.Columns.Add("EmpId");
                // Only AttDate is typed. The other four columns default to string, so the values
                // read into them are stored as text.
                dt.Columns.Add("AttDate", typeof(DateTime));
                dt.Columns.Add("AttStatus");
                dt.Columns.Add("BranchId");

                // Runs as CommandType.Text with an EXEC statement, while most other methods here
                // pass the procedure name with CommandType.StoredProcedure. The @-names in the
                // text must match the parameter names below.
                string vQry = "EXEC spGetAttRegByEmpId @EmpId, @CurDate";

                SqlParameter[] spars = new SqlParameter[2];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vEmpId;
                spars[1] = new SqlParameter("@CurDate", SqlDbType.NVarChar);
                // The date goes to the server as NVarChar text in yyyy-MM-dd form, so any time of
                // day in vCurDate is dropped; 2024-03-05 17:40 is sent as "2024-03-05".
                spars[1].Value = vCurDate.ToString("yyyy-MM-dd");

                SqlConn = objSql.OpenDatabaseConnection();

                SqlDataReader SqlRead = objSql.ExecuteReader(SqlConn, CommandType.Text, vQry, spars);

                while (SqlRead.Read())
                {
                    // The date is formatted to yyyy-MM-dd text and parsed back into the DateTime
                    // column, so every AttDate ends up at midnight. A database NULL in
                    // Attendance_Date makes Convert.ToDateTime throw, and the whole call then
                    // returns null instead of a partial table.
                    dt.Rows.Add(SqlRead["id"], SqlRead["Employee_ID"], Convert.ToDateTime(SqlRead["Attendance_Date"]).ToString("yyyy-MM-dd"), SqlRead["AttStatus"], SqlRead["Branch_Id"]);
                }
                // The reader is closed only on the success path; the finally block closes just the
                // connection.
                SqlRead.Close();

                return dt;
            }
            catch (Exception ex)
            {
                // The prefix in the log names the failing method, because the same vErrorLog field
                // is shared by every method in the class.
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpAttendanceData :" + ex.Message;
                return null;
            }
            finally
            {
                // Runs on both the success and failure paths. It also runs when SqlConn is still
                // null because opening the connection failed.
                objSql.CloseDatabaseConncetion(SqlConn);
            }
        }
        /// <summary>
        /// Fetches the last time-record pair (in/out times) with its branch for one employee,
        /// register entry and date. Returns an empty table when the procedure yields no rows, or
        /// null on any failure.
        /// </summary>
        public DataTable GetLastTRPair(int vEmpId,int vAttRegId, DateTime vAttDate)
        {
            SqlConnection SqlConn = null;
            try
            {
                ClearErrors();

                DataTable dt = new DataTable();

                // InTime and OutTime are DateTime columns. The branch columns are untyped strings.
                dt.Columns.Add("InTime",typeof(DateTime));
                dt.Columns.Add("OutTime",typeof(DateTime));
                dt.Columns.Add("BranchId");
                dt.Columns.Add("BranchCode");
                dt.Columns.Add("BranchName");

                string vQry = "EXEC spGetLastTRPair @EmpId, @AttRegId, @AttDate";

                SqlParameter[] spars = new SqlParameter[3];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vEmpId;
                spars[1] = new SqlParameter("@AttRegId", SqlDbType.BigInt);
                spars[1].Value = vAttRegId;
                spars[2] = new SqlParameter("@AttDate", SqlDbType.NVarChar);
                // Sent as yyyy-MM-dd text, in the same format as @CurDate in GetEmpAttendanceData.
                spars[2].Value = vAttDate.ToString("yyyy-MM-dd");

                SqlConn = objSql.OpenDatabaseConnection();

                SqlDataReader SqlRead = objSql.ExecuteReader(SqlConn, CommandType.Text, vQry, spars);

                while (SqlRead.Read())
                {
                    // Both times are cut to whole minutes by the HH:mm format before being parsed
                    // back, so 09:15:42 is stored as 09:15:00. A NULL OutTime (for example, an
                    // open pair) throws here and the method returns null.
                    dt.Rows.Add(Convert.ToDateTime(SqlRead["InTime"]).ToString("yyyy-MM-dd HH:mm"), Convert.ToDateTime(SqlRead["OutTime"]).ToString("yyyy-MM-dd HH:mm"), SqlRead["Branch_Id"], SqlRead["Branch_Code"], SqlRead["Branch_Name"]);
                }
                SqlRead.Close();

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetLastTRPair:" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(SqlConn);
            }
        }

        /// <summary>
        /// Lists the branches linked to an employee as id, code and name rows. An employee with no
        /// branch gives an empty table.
        /// </summary>
        public DataTable GetEmpBranchByEmpId(int vEmpId)
        {
            SqlConnection SqlConn = null;
            try
            {
                ClearErrors();

                DataTable dt = new DataTable();

                dt.Columns.Add("BranchId");
                dt.Columns.Add("BranchCode");
                dt.Columns.Add("BranchName");

                // Only the procedure name is given here; CommandType.StoredProcedure below makes
                // the wrapper treat it as a procedure rather than SQL text.
                string SPQry = "spGetEmpBranchByEmpId";

                SqlParameter[] spars = new SqlParameter[1];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vEmpId;

                SqlConn = objSql.OpenDatabaseConnection();

                SqlDataReader SqlRead = objSql.ExecuteReader(SqlConn, CommandType.StoredProcedure, SPQry, spars);

                while (SqlRead.Read())
                {
                    dt.Rows.Add(SqlRead["Branch_Id"], SqlRead["Branch_Code"], SqlRead["Branch_Name"]);
                }
                SqlRead.Close();

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpBranchByEmpId :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(SqlConn);
            }
        }
        /// <summary>
        /// Reads the leave-status rows for one employee. All three columns are untyped, so FromDate
        /// stays in whatever text form the reader value converts to, not a DateTime.
        /// </summary>
        public DataTable GetJRLeaveStatus(int vEmpId) 
        {
            SqlConnection SqlConn = null;
            try
            {
                ClearErrors();

                DataTable dt = new DataTable();

                dt.Columns.Add("DesignationId");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("LeaveDayHourStatus");

                string SPQry = "spGetJRLeaveStatus";

                SqlParameter[] spars = new SqlParameter[1];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vEmpId;

                SqlConn = objSql.OpenDatabaseConnection();

                SqlDataReader SqlRead = objSql.ExecuteReader(SqlConn, CommandType.StoredProcedure, SPQry, spars);

                while (SqlRead.Read())
                {
                    // Values are copied as returned with no conversion, so database NULLs become
                    // DBNull cells rather than causing an exception.
                    dt.Rows.Add(SqlRead["Designation_Id"], SqlRead["FromDate"], SqlRead["LeaveDayHourStatus"]);
                }
                SqlRead.Close();

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetJRLeaveStatus :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(SqlConn);
            }
        }

        /// <summary>
        /// Looks up the numeric id for a tax-year label. It uses objSql.ExecuteScalar with a
        /// connection string instead of an opened SqlConnection, so there is no finally block here.
        /// </summary>
        public int GetTaxYrId(string taxyear)
        {
            try
            {
                ClearErrors();

                int vTaxYrId = 0;

                string SPQry = "spGetTaxYrId";
                SqlParameter[] spars = new SqlParameter[1];

                spars[0] = new SqlParameter("@taxyear", SqlDbType.NVarChar);
                spars[0].Value = taxyear;

                // Convert.ToInt32 turns a null scalar into 0, so 0 can mean "no matching year" as
                // well as a real id of 0. A DBNull or a non-numeric result throws and leads to -1.
                vTaxYrId = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, SPQry, spars));

                return vTaxYrId;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetTaxYrId :-" + ex.Message;
                // -1 marks failure, which keeps it apart from the 0 that a missing row can
                // produce.
                return -1;
            }
        }

        /// <summary>
        /// Calls spAddDayHoursNew to record a number of hours for an employee, branch and date. It
        /// returns true once the call completes without an exception, whatever the procedure did or
        /// did not change.
        /// </summary>
        public bool AddDayHours(int pEmpId, int pBranchId, DateTime pFromDate, double pHours, int pUserId, int pFlag)
        {

            try
            {
                ClearErrors();

                SqlParameter[] spars = new SqlParameter[6];
                string SPQry;

                SPQry = "spAddDayHoursNew";

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = pEmpId; 
                spars[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // The parameter is typed DateTime but given yyyy-MM-dd text, so only the date part
                // reaches the procedure; the time of pFromDate is discarded.
                spars[1].Value = pFromDate.ToString("yyyy-MM-dd");
                spars[2] = new SqlParameter("@BranchId", SqlDbType.BigInt);
                spars[2].Value = pBranchId;
                // The double pHours is sent as decimal(18,2), so the server receives at most two
                // decimal places; 7.5 arrives as 7.50.
                spars[3] = new SqlParameter("@Hours", SqlDbType.Decimal);
                spars[3].Value = pHours;
                spars[3].Precision = 18;
                spars[3].Scale = 2;
                spars[4] = new SqlParameter("@UserId", SqlDbType.BigInt);
                spars[4].Value = pUserId;
                // Sent as tinyint, so pFlag must fit in 0–255. A value outside that range fails
                // the call, and the method returns false.
                spars[5] = new SqlParameter("@Flag", SqlDbType.TinyInt);
                spars[5].Value = pFlag;

                // The connection is opened and closed inside the wrapper from the connection
                // string, so there is nothing to release here.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPQry, spars);

                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddDayHours:- " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads one employee's payroll profile: identity, contact, tax code, pay frequency, dates
        /// and bank details. The result is a 14-column table, which is empty when the id is unknown
        /// and null on failure.
        /// </summary>
        public DataTable GetEmpPayrollDetails(int vEmpId)
        {
            SqlConnection SqlConn = null;
            try
            {
                ClearErrors();

                DataTable dt = new DataTable();

                dt.Columns.Add("Id");
                dt.Columns.Add("EmpCode");
                dt.Columns.Add("EmpName");
                dt.Columns.Add("NINO");
                dt.Columns.Add("Email");
                dt.Columns.Add("Phone");
                dt.Columns.Add("Address");
                dt.Columns.Add("TaxCode");
                dt.Columns.Add("PayFreq");
                // DOB and DOJ are the only typed columns. Everything else, including account
                // number and sort code, is kept as text.
                dt.Columns.Add("DOB",typeof(DateTime));
                dt.Columns.Add("DOJ", typeof(DateTime));
                dt.Columns.Add("AccNO");
                dt.Columns.Add("ACcName");
                dt.Columns.Add("SortCode");

                string SPQry = "spGetEmployeesWithPayrollDetails";

                SqlParameter[] spars = new SqlParameter[1];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vEmpId;

                SqlConn = objSql.OpenDatabaseConnection();

                SqlDataReader SqlRead = objSql.ExecuteReader(SqlConn, CommandType.StoredProcedure, SPQry, spars);

                while (SqlRead.Read())
                {
                    // The positional values must stay in the same order as the Columns.Add calls
                    // above. Note the renames: Telephone goes into Phone, NINumber into NINO,
                    // AccountNo into AccNO. .Date strips the time part, and a NULL DOB or DOJ
                    // throws and returns null.
                    dt.Rows.Add(SqlRead["Id"], SqlRead["Emp_Code"], SqlRead["EmpName"],SqlRead["NINumber"],SqlRead["Email"],SqlRead["Telephone"],SqlRead["Address"],
                        SqlRead["TaxCode"],SqlRead["PayFreq"], Convert.ToDateTime(SqlRead["DOB"]).Date, Convert.ToDateTime(SqlRead["DOJ"]).Date, 
                        SqlRead["AccountNo"], SqlRead["AccountName"], SqlRead["SortCode"]);
                }
                SqlRead.Close();

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpPayrollDetails:" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(SqlConn);
            }
        }

        /// <summary>
        /// Reads the payroll company rows for a tax year: office, address, references, company name
        /// and bank account. Unlike the methods above, the reader is closed in finally, so it is
        /// released even when reading throws.
        /// </summary>
        public DataTable GetPayrollCompDetails(int taxyear)
        {
            DataTable dtPayrollComp = new DataTable();
            // This placeholder connection is replaced by OpenDatabaseConnection below. It is only
            // closed as is if opening fails.
            SqlConnection SqlConn = new SqlConnection();
            SqlDataReader SqlRead = null;
            try
            {
                ClearErrors();

                dtPayrollComp.Columns.Add("Id");
                dtPayrollComp.Columns.Add("Ofc_NO");
                dtPayrollComp.Columns.Add("Address");
                dtPayrollComp.Columns.Add("PayeRef");
                dtPayrollComp.Columns.Add("AORef");
                dtPayrollComp.Columns.Add("TaxYear");
                dtPayrollComp.Columns.Add("CompName");
                dtPayrollComp.Columns.Add("AccName");
                dtPayrollComp.Columns.Add("AccNo");
                dtPayrollComp.Columns.Add("SortCode");

                SqlParameter[] spars = null;
                string SPQry = "";
                SPQry = "spGetPayrollCompDetailsByTaxYear";
                spars = new SqlParameter[1];
                // The int taxyear is sent as tinyint, so it must be within 0–255 or the call fails
                // and returns null.
                spars[0] = new SqlParameter("@taxyear", SqlDbType.TinyInt);
                spars[0].Value = taxyear;
                SqlConn = objSql.OpenDatabaseConnection();
                SqlRead = objSql.ExecuteReader(SqlConn, CommandType.StoredProcedure, SPQry, spars);
                while (SqlRead.Read())
                {
                    // The positional values must follow the column order above. CompanyName,
                    // Acc_Name and Acc_No are stored under CompName, AccName and AccNo.
                    dtPayrollComp.Rows.Add(SqlRead["Id"], SqlRead["Ofc_NO"], SqlRead["Address"], SqlRead["PayeRef"], SqlRead["AORef"],
                        SqlRead["TaxYear"],SqlRead["CompanyName"],SqlRead["Acc_Name"],SqlRead["Acc_No"],SqlRead["SortCode"]);
                }
                // The table is returned before the finally block closes the reader and connection;
                // its rows are already copied, so closing does not affect them.
                return dtPayrollComp;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetPayrollCompDetails :-" + ex.Message;
                return null;
            }
            finally
            {
                if (SqlRead != null)
                    SqlRead.Close();
                objSql.CloseDatabaseConncetion(SqlConn);
            }
        }
        /// <summary>
        /// Updates an employee's telephone, date of birth, email and address through
        /// spUpdateEmpPersonalDetails_Payroll. It returns true when no exception occurs and false
        /// with vErrorLog set otherwise.
        /// </summary>
        public bool StoreEmpBasicDetails(int vempid,string tel,DateTime DOB,string Email,string address)
        {
            try
            {
                ClearErrors();

                string SPQry = "spUpdateEmpPersonalDetails_Payroll";

                SqlParameter[] spars = new SqlParameter[5];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vempid;

                spars[1] = new SqlParameter("@telno", SqlDbType.NVarChar);
                spars[1].Value = tel;

                spars[2] = new SqlParameter("@DOB ", SqlDbType.DateTime);
                // DOB is sent as yyyy-MM-dd HH:mm:ss text in a DateTime parameter, so its time of
                // day is passed along, unlike the date-only parameters elsewhere in this class.
                spars[2].Value = DOB.ToString("yyyy-MM-dd HH:mm:ss");

                spars[3] = new SqlParameter("@Email", SqlDbType.NVarChar);
                spars[3].Value = Email;

                spars[4] = new SqlParameter("@Addr", SqlDbType.NVarChar);
                spars[4].Value = address;

                // Strings are passed through unchanged, so a null tel, Email or address gives a
                // parameter with a null value rather than an empty string.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPQry, spars);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_StoreEmpBasicDetails :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Updates an employee's bank account number, sort code and account name through
        /// spUpdateEmpBankDetails_Payroll. Returns true when the call completes without an
        /// exception.
        /// </summary>
        public bool StoreEmpBankDetails(int vempid, string AccNo, string Sortcode,string accName)
        {
            try
            {
                ClearErrors();

                string SPQry = "spUpdateEmpBankDetails_Payroll";

                SqlParameter[] spars = new SqlParameter[4];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vempid;

                spars[1] = new SqlParameter("@AccNo", SqlDbType.NVarChar);
                spars[1].Value = AccNo;

                spars[2] = new SqlParameter("@Sortcode ", SqlDbType.NVarChar);
                spars[2].Value = Sortcode;

                spars[3] = new SqlParameter("@AccName", SqlDbType.NVarChar);
                spars[3].Value = accName;

                // The account number and sort code are sent as NVarChar text as given, so their
                // format is not checked here.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPQry, spars);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_StoreEmpBankDetails :" + ex.Message;
                return false;
            }
        }

        public bool StoreEmpPayrollDetails(int vempid, string PayFreq, string taxcode,string NINO,int userid)
        {
            try
            {
                ClearErrors();

                string SPQry = "spUpdateEmpPayDetails_Payroll";

                SqlParameter[] spars = new SqlParameter[5];

                spars[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                spars[0].Value = vempid;

                spars[1] = new SqlParameter("@PayFreq", SqlDbType.NVarChar);
                spars[1].Value = PayFreq;

                spars[2] = new SqlParameter("@taxcode ", SqlDbType.NVarChar);
                spars[2].Value = taxcode;

                spars[3] = new SqlParameter("@NINO", SqlDbType.NVarChar);
                spars[3].Value = NINO;

                spars[4] = new SqlParameter("@UserId", SqlDbType.BigInt);
                spars[4].Value = userid;

                // True only means the procedure ran without error, not that a row was matched for
                // vempid.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPQry, spars);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_StoreEmpPayrollDetails :" + ex.Message;
                return false;
            }
        }

    }

    /// <summary>
    /// A data contract for a live-attendance request or response; every field is a string.
    /// Namespace "" leaves the serialized elements without an XML namespace. All members are
    /// optional, so missing fields stay null.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class EmpLiveAttendence
    {
        [System.Runtime.Serialization.DataMember(Order = 0, Name = "vUserId", IsRequired = false)]
        public string vUserId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 1, Name = "TotalEmployeePresent", IsRequired = false)]
        public string TotalEmployeePresent { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 2, Name = "TotalEmployeeAbsent", IsRequired = false)]
        public string TotalEmployeeAbsent { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 3, Name = "TotalScheduledEmployee", IsRequired = false)]
        public string TotalScheduledEmployee { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 4, Name = "CurrentEmployeeInBranch", IsRequired = false)]
        public string CurrentEmployeeInBranch { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 5, Name = "AccountId", IsRequired = false)]
        public string AccountId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 6, Name = "ErrorLog", IsRequired = false)]
        public string ErrorLog { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 7, Name = "Branch", IsRequired = false)]
        public string Branch { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 8, Name = "FromDate", IsRequired = false)]
        public string FromDate { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 9, Name = "ToDate", IsRequired = false)]
        public string ToDate { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 10, Name = "BranchId", IsRequired = false)]
        public string BranchId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 11, Name = "WGId", IsRequired = false)]
        public string WGId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 12, Name = "vStatus", IsRequired = false)]
        public string vStatus { get; set; }


        /// <summary>
        /// The property is vBranchCSV, but the Name setting makes the serialized name BranchCSV.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 13, Name = "BranchCSV", IsRequired = false)]
        public string vBranchCSV { get; set; }


        /// <summary>
        /// Func and encryptedJson share Order 0 with vUserId. Members with equal Order are sorted
        /// alphabetically by name, so these three come before the Order 1 member.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Func", IsRequired = false)]
        public string Func { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "encryptedJson", IsRequired = false)]
        public string Encryptedjson { get; set; }

    }

    /// <summary>
    /// A minimal contract carrying user, account, error text and an encryptedJson value. All four
    /// members are optional strings that stay null when absent.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class EmployeeRecords
    {

        [System.Runtime.Serialization.DataMember(Order = 0, Name = "vUserId", IsRequired = false)]
        public string vUserId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 1, Name = "AccountId", IsRequired = false)]
        public string AccountId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 2, Name = "ErrorLog", IsRequired = false)]
        public string ErrorLog { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 3, Name = "encryptedJson", IsRequired = false)]
        public string encryptedjson { get; set; }


    }
    /// <summary>
    /// A contract for leave-record requests that carries dates, day and hour amounts, paging,
    /// search and status fields. Numeric members left out of the input keep 0 and string members
    /// keep null, since none is required.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class MyLeaveRecords
    {
        [System.Runtime.Serialization.DataMember(Order = 0, Name = "vUserId", IsRequired = false)]
        public string vUserId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 1, Name = "AccountId", IsRequired = false)]
        public string AccountId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 2, Name = "LeaveId", IsRequired = false)]
        public int LeaveId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 3, Name = "FromDate", IsRequired = false)]
        public string FromDate { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 4, Name = "ToDate", IsRequired = false)]
        public string ToDate { get; set; }


        /// <summary>
        /// Days is serialized under the name Day, so payloads must use "Day".
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 5, Name = "Day", IsRequired = false)]
        public double Days { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 6, Name = "Remark", IsRequired = false)]
        public string Remark { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 7, Name = "ErrorLog", IsRequired = false)]
        public string ErrorLog { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 8, Name = "BranchId", IsRequired = false)]
        public string BranchId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 9, Name = "Limit", IsRequired = false)]
        public int Limit { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 10, Name = "EmpId", IsRequired = false)]
        public int EmpId { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 11, Name = "Mode", IsRequired = false)]
        public string Mode { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 12, Name = "SearchString", IsRequired = false)]
        public string SearchString { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 13, Name = "OrderCol", IsRequired = false)]
        public string OrderCol { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 14, Name = "Status", IsRequired = false)]
        public string Status { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 15, Name = "LRId", IsRequired = false)]
        public int LRId { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 16, Name = "RoleId", IsRequired = false)]
        public int RoleId { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 17, Name = "ModuleId", IsRequired = false)]
        public int ModuleId { get; set; }



        /// <summary>
        /// Every member from here down is Order 0, the same as vUserId. They are therefore ordered
        /// alphabetically among themselves ahead of the members numbered 1 to 17.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 0, Name = "encryptedJson", IsRequired = false)]
        public string Encryptedjson { get; set; }



        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Hours", IsRequired = false)]
        public double Hours { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "PageNo", IsRequired = false)]
        public int PageNo { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Func", IsRequired = false)]
        public string Func { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "EmployeeHolidayTab", IsRequired = false)]
        public string EmployeeHolidayTab { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "RequestHour", IsRequired = false)]
        public double RequestHour { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "AdminStatus", IsRequired = false)]
        public int AdminStatus { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Password", IsRequired = false)]
        public string Password { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Month", IsRequired = false)]
        public int Month { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Year", IsRequired = false)]
        public int Year { get; set; }



        [System.Runtime.Serialization.DataMember(Order = 0, Name = "Flag", IsRequired = false)]
        public int Flag { get; set; }

        [System.Runtime.Serialization.DataMember(Order = 0, Name = "HistoryId", IsRequired = false)]
        public int HistoryId { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 0, Name = "ReqStatus", IsRequired = false)]
        public int ReqStatus { get; set; }


    }
    /// <summary>
    /// A contract for login-type user data: ids, password, role and module as strings, plus IP
    /// address and pin. All members are optional.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class UserInfo
    {
        [System.Runtime.Serialization.DataMember(Order = 0, Name = "UserId", IsRequired = false)]
        public string UserId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 1, Name = "Password", IsRequired = false)]
        public string Password { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 2, Name = "AccountId", IsRequired = false)]
        public string AccountId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 3, Name = "ErrorLog", IsRequired = false)]
        public string ErrorLog { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 4, Name = "ModuleId", IsRequired = false)]
        public string ModuleId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 5, Name = "RoleId", IsRequired = false)]
        public string RoleId { get; set; }


        /// <summary>
        /// The property vEmpCode is serialized under the name Username, so callers must send
        /// "Username" to fill it.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 6, Name = "Username", IsRequired = false)]
        public string vEmpCode { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 7, Name = "vIpAdd", IsRequired = false)]
        public string vIpAdd { get; set; }


        /// <summary>
        /// Serialized as Pin, not vPin.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 8, Name = "Pin", IsRequired = false)]
        public string vPin { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 0, Name = "encryptedJson", IsRequired = false)]
        public string Encryptedjson { get; set; }

    }

    /// <summary>
    /// A contract identifying one notification by user, account, request, notification and
    /// alert-state ids, all held as strings. encryptedJson shares Order 0 with vUserId.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class MyNotificationRec
    {

        [System.Runtime.Serialization.DataMember(Order = 0, Name = "vUserId", IsRequired = false)]
        public string vUserId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 1, Name = "AccountId", IsRequired = false)]
        public string AccountId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 2, Name = "RequestId", IsRequired = false)]
        public string RequestId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 3, Name = "VTId", IsRequired = false)]
        public string VTId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 4, Name = "NotificationId", IsRequired = false)]
        public string NotificationId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 5, Name = "AlertStateId", IsRequired = false)]
        public string AlertStateId { get; set; }


        [System.Runtime.Serialization.DataMember(Order = 6, Name = "ErrorLog", IsRequired = false)]
        public string ErrorLog { get; set; }



        [System.Runtime.Serialization.DataMember(Order = 0, Name = "encryptedJson", IsRequired = false)]
        public string Encryptedjson { get; set; }
    }
}
