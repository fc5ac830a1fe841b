/*
 * Runs stored procedures and copies their rows into DataTables or single values covering employee
 * transfers, leave requests and leave spending, earn-leave settings, leave dates, attendance
 * register rows, worked and shift hours, role access and attendance comments. Most methods follow
 * the same path: call ClearErrors, define columns, build SqlParameters, open a connection through
 * objSql, copy each reader row into the table by position, close the reader and return the table.
 * On an exception a method sets vErrorFlag and vErrorLog, with a prefix naming the method, and
 * returns null, an empty string or 0. Its finally block passes the connection to
 * objSql.CloseDatabaseConncetion. GetAttendaceStatusID turns numeric attendance statuses into
 * short codes for both attendance register readers.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Core;
namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        #region DataBase
        /// <summary>
        /// Returns one row per transfer record for the employee, with all four date fields rendered
        /// as "dd-MM-yyyy" text, or null on any failure.
        /// </summary>
        public DataTable GetEmployeeTransferDetails(int vEmpId)
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = null;
            try
            {
                ClearErrors();
                #region DataTable Format
                // Rows.Add below fills these columns by position, so the order of these Add calls
                // must match the order of values in Rows.Add. Reordering one without the other
                // silently shifts data into the wrong columns.
                mTable.Columns.Add("id");
                mTable.Columns.Add("TransferDate");
                mTable.Columns.Add("OldBranch");
                mTable.Columns.Add("NewBranch");
                mTable.Columns.Add("OldDUID");
                mTable.Columns.Add("NewDUID");
                mTable.Columns.Add("TransferBy");
                mTable.Columns.Add("RequestOn");
                mTable.Columns.Add("NewBranchId");
                mTable.Columns.Add("ReqComp");
                mTable.Columns.Add("DeviceRequest"); 
                #endregion

                string vSqlQuery = "spGetEmployeeTransferDetails";
                SqlParameter[] vSqlParameter = new SqlParameter[1];
                // The int employee id is sent as a BigInt parameter, so widening here never loses
                // a value.
                vSqlParameter[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vEmpId;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // The "-" in "dd-MM-yyyy" is a literal character, so the text does not depend
                    // on culture. Convert.ToDateTime throws on DBNull. A null in any of the four
                    // date fields therefore sends the whole call to the catch block and returns
                    // null rather than a partial table. NewDUID is filled from the reader's DUID
                    // field and TransferBy from Username.
                    mTable.Rows.Add(mDataReader["ID"],
                        Convert.ToDateTime(mDataReader["Transfer_Date"]).ToString("dd-MM-yyyy"),
                        mDataReader["OldBranch"],
                        mDataReader["NewBranch"],
                        mDataReader["OldDUID"],
                        mDataReader["DUID"],
                        mDataReader["Username"],
                        Convert.ToDateTime(mDataReader["RequsetDate"]).ToString("dd-MM-yyyy"),
                        mDataReader["New_BranchId"],
                        Convert.ToDateTime(mDataReader["RequestCompleted"]).ToString("dd-MM-yyyy"),
                        Convert.ToDateTime(mDataReader["DeviceRequest"]).ToString("dd-MM-yyyy")
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                // Callers tell failure apart from an empty result by the null return; vErrorLog
                // keeps the method prefix plus the exception message for reporting.
                vErrorFlag = true;
                vErrorLog = "DB_GetEmployeeTransferDetails :" + ex.Message;
                return null;
            }
            finally
            {
                // Runs on both the success and the failure path, so the connection is handed back
                // even when the query or a row conversion throws.
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        public DataTable GetLeaveRequestData(int vEmpId, int vFlag)
        {
            SqlConnection vConnection = null;
            DataTable MTable = new DataTable();
            try
            {
                ClearErrors();
                #region DataTable
                MTable.Columns.Add("Id");
                MTable.Columns.Add("LeaveId");
                MTable.Columns.Add("Name");
                MTable.Columns.Add("FromDate");
                MTable.Columns.Add("ToDate");
                MTable.Columns.Add("Days");
                MTable.Columns.Add("STATUS");
                MTable.Columns.Add("Remark");
                MTable.Columns.Add("AllocatedBy");
                MTable.Columns.Add("Emp_Code");
                MTable.Columns.Add("LeaveCode");
                #endregion

                string vSqlQuery = "spGetMyRequest";
                vConnection = objSql.OpenDatabaseConnection();
                // Both ints go out as BigInt parameters named @vEmpId and @Flag. These names must
                // match the procedure's parameter names exactly.
                SqlParameter[] mSqlparam = new SqlParameter[2];
                mSqlparam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                mSqlparam[0].Value = vEmpId;
                mSqlparam[1] = new SqlParameter("@Flag", SqlDbType.BigInt);
                mSqlparam[1].Value = vFlag;
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, mSqlparam);
                while (mDataReader.Read())
                {
                    // Unlike the other readers, these values are copied raw. Because every column
                    // here is untyped (string), FromDate and ToDate are turned to text by the
                    // column's own conversion rather than by an explicit format, and DBNull values
                    // stay DBNull instead of throwing. Remark is filled from ActionRemarks and
                    // LeaveCode from Code.
                    MTable.Rows.Add(
                        mDataReader["Id"],
                        mDataReader["LeaveId"],
                        mDataReader["Name"],
                        mDataReader["FromDate"],
                        mDataReader["ToDate"],
                        mDataReader["Days"],
                        mDataReader["STATUS"],
                        mDataReader["ActionRemarks"],
                        mDataReader["AllocatedBy"],
                        mDataReader["Emp_Code"],
                        mDataReader["Code"]); ;
                }
                mDataReader.Close();
                return MTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLeaveRequestData :- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns the leave the employee has taken for one leave id, with request and creator
        /// details, or null on failure.
        /// </summary>
        public DataTable GetLeaveSpentDetails(int vEmpId, int vLeaveId)
        {
            SqlConnection vConnection = null;
            try
            {
                ClearErrors();
                DataTable mTable = new DataTable();
                #region DataTable Format
                mTable.Columns.Add("LeaveReqId");
                mTable.Columns.Add("LeaveId");
                mTable.Columns.Add("Code");
                mTable.Columns.Add("LeaveName");
                // These two columns are typed DateTime, while the values added for them are
                // "yyyy-MM-dd" strings. The column converts the text back to a DateTime, so any
                // time of day from the source is dropped and the stored value is midnight.
                mTable.Columns.Add("FromDate", typeof(DateTime));
                mTable.Columns.Add("ToDate", typeof(DateTime));
                mTable.Columns.Add("Days");
                mTable.Columns.Add("AllocatedBy");
                mTable.Columns.Add("RequestOn");
                mTable.Columns.Add("CreatedById");
                mTable.Columns.Add("CreatedByName");
                #endregion

                string vSqlQuery = "spGetLeaveSpentDetails";
                SqlParameter[] vSqlParameter = new SqlParameter[2];
                vSqlParameter[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vEmpId;
                vSqlParameter[1] = new SqlParameter("@LeaveId", SqlDbType.BigInt);
                vSqlParameter[1].Value = vLeaveId;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // A null FromDate, ToDate or ActionDate makes Convert.ToDateTime throw, which
                    // aborts the whole table and returns null.
                    mTable.Rows.Add(mDataReader["LeaveReqId"],
                        mDataReader["LeaveId"],
                        mDataReader["Code"],
                        mDataReader["LeaveName"],
                        Convert.ToDateTime(mDataReader["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(mDataReader["ToDate"]).ToString("yyyy-MM-dd"),
                        mDataReader["Days"],
                        mDataReader["AllocatedBy"],
                        Convert.ToDateTime(mDataReader["ActionDate"]).ToString("dd-MM-yyyy HH:mm:ss"),
                        mDataReader["CreatedBy"],
                        mDataReader["Created"]
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetLeaveSpentDetails :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns the earn-leave percentage and working-hour rows that apply to a branch, each
        /// with the date it takes effect from, or null on failure.
        /// </summary>
        public DataTable GetRegionELPByBranch(int vBranchId)
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = null;
            try
            {
                ClearErrors();
                #region DataTable Format
                mTable.Columns.Add("EarnLeavePersentage");
                // WorkingHours is typed double, so the raw Working_Hour value is converted by the
                // column when the row is added. A value that cannot convert throws and the method
                // returns null.
                mTable.Columns.Add("WorkingHours").DataType = typeof(double);
                mTable.Columns.Add("FromDate").DataType = typeof(DateTime);
                #endregion

                string vSqlQuery = "spGetRegionELPByBranch";
                SqlParameter[] vSqlParameter = new SqlParameter[1];
                vSqlParameter[0] = new SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vBranchId;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // FromDate is formatted to "yyyy-MM-dd" and then parsed back by the DateTime
                    // column, which keeps only the date part.
                    mTable.Rows.Add(
                        mDataReader["EarnLeave_Percentage"],
                        mDataReader["Working_Hour"],
                        Convert.ToDateTime(mDataReader["FromDate"]).ToString("yyyy-MM-dd"));
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetRegionELPByBranch :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns the FirstDayOfWeek value as a string. It is empty when the procedure returns no
        /// rows and also empty on failure.
        /// </summary>
        public string GetDayOfWeek()
        {
            SqlConnection vConnection = new SqlConnection();
            SqlDataReader mDataReader = null;
            string mdayWeek = string.Empty;
            try
            {
                ClearErrors();
                string vSqlQuery = "spGetDayOfWeek";
                vConnection = objSql.OpenDatabaseConnection();
                mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, null);
                // Each row overwrites the previous value, so with several rows the last one wins.
                while (mDataReader.Read())
                {
                    mdayWeek = mDataReader["FirstDayOfWeek"].ToString();
                }
                return mdayWeek;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetDayOfWeek " + ex.Message;
                // An empty string is also the no-rows result, so only vErrorFlag shows whether an
                // error occurred.
                return string.Empty;
            }
            finally
            {
                // This method closes the reader here in finally, guarded by the null check,
                // because the reader may never have been assigned if opening or executing failed.
                if (mDataReader != null)
                {
                    mDataReader.Close();
                }
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Reads StartDate and LeaveYear rows with no parameters and returns them unformatted in
        /// untyped columns, or null on failure.
        /// </summary>
        public DataTable FindLeaveDate()
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = null;
            try
            {
                ClearErrors();
                #region DataTable Format
                mTable.Columns.Add("StartDate");
                mTable.Columns.Add("LeaveYear"); 
                #endregion

                string vSqlQuery = "spFindLeaveDate";
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, null);
                while (mDataReader.Read())
                {
                    mTable.Rows.Add(mDataReader["StartDate"],
                        mDataReader["LeaveYear"]
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_FindLeaveDate : -  " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns the employee's earn-leave entries that the procedure reports for the given date
        /// range, with From and To as text, or null on failure.
        /// </summary>
        public DataTable getActiveHoliEarnLeaves(int vEmpId, DateTime vLeaveDate, DateTime vLeaveToDate)
        {
            SqlConnection vConnection = null;
            DataTable mTable = new DataTable();
            try
            {
                ClearErrors();
                #region DataTable Format
                mTable.Columns.Add("LeaveID");
                mTable.Columns.Add("From"); // Start Date
                mTable.Columns.Add("To"); // End Date
                mTable.Columns.Add("Hours"); 
                #endregion

                string vSqlQuery = "spgetEmployeeActiveEarnLeave";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vEmpId;
                vSqlParameter[1] = new SqlParameter("@vFromDate", SqlDbType.DateTime);
                // The dates are sent as "yyyy-MM-dd" strings into DateTime parameters, so the time
                // part is discarded. For example, a vLeaveDate at 14:30 reaches the procedure as
                // midnight of that day.
                vSqlParameter[1].Value = vLeaveDate.ToString("yyyy-MM-dd");
                vSqlParameter[2] = new SqlParameter("@vToDate", SqlDbType.DateTime);
                vSqlParameter[2].Value = vLeaveToDate.ToString("yyyy-MM-dd");
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // In "dd/MM/yyyy" the "/" is the culture's date separator rather than a
                    // literal slash. Under a culture whose separator is "-" or "." the text
                    // changes, so any parsing of these strings must expect that.
                    mTable.Rows.Add(
                        mDataReader["id"],
                        Convert.ToDateTime(mDataReader["FromDate"]).ToString("dd/MM/yyyy"),
                        Convert.ToDateTime(mDataReader["ToDate"]).ToString("dd/MM/yyyy"),
                        mDataReader["Hours"]
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_getActiveHoliEarnLeaves" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns attendance register rows for every employee listed in vEmpXML between the two
        /// dates, with the numeric status mapped to a code by GetAttendaceStatusID. Returns null on
        /// failure.
        /// </summary>
        public DataTable AttendanceRegisterDataEmpXML(DateTime pFromDate, DateTime pToDate, string vEmpXML)
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = new SqlConnection();
            try
            {
                ClearErrors();
                #region DataTable Format
                mTable.Columns.Add("EmpId").DataType = typeof(int);
                mTable.Columns.Add("AttRegId");
                mTable.Columns.Add("Attendance_Date").DataType = typeof(DateTime);
                mTable.Columns.Add("AttStatus");
                mTable.Columns.Add("Branch_Id");
                mTable.Columns.Add("Late_Early_Status"); 
                #endregion

                string vSqlQuery = "spRptAttendanceRegDataEmpXML";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // This method sends "yyyy-MM-dd HH:mm:ss", so the time of day is kept to the
                // second, unlike the date-only parameters elsewhere in this class.
                vSqlParameter[0].Value = pFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                vSqlParameter[1] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                vSqlParameter[1].Value = pToDate.ToString("yyyy-MM-dd HH:mm:ss");
                // vEmpXML is passed as an Xml parameter. Text that is not well-formed XML fails at
                // execution and the method returns null.
                vSqlParameter[2] = new SqlParameter("@EmpIDs", SqlDbType.Xml);
                vSqlParameter[2].Value = vEmpXML;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    string vLateEarlyStatus = string.Empty;
                    // A null late/early status becomes an empty string, so the column never holds
                    // DBNull and consumers can compare it to "" directly.
                    if (mDataReader["Late_Early_Status"] is DBNull) { vLateEarlyStatus = ""; }
                    else { vLateEarlyStatus = mDataReader["Late_Early_Status"].ToString(); }

                    // Convert.ToInt32 on Employee_ID throws on DBNull or on a value outside int
                    // range, aborting the table. Attendance_Date goes through "yyyy/MM/dd" text,
                    // where "/" is the culture separator, before the DateTime column parses it
                    // back to a date at midnight.
                    mTable.Rows.Add(
                        Convert.ToInt32(mDataReader["Employee_ID"]),
                        mDataReader["id"],
                        Convert.ToDateTime(mDataReader["Attendance_Date"]).ToString("yyyy/MM/dd"),
                        GetAttendaceStatusID(Convert.ToInt32(mDataReader["AttStatus"])),
                        mDataReader["Branch_Id"],
                        vLateEarlyStatus
                        );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AttendanceRegisterDataEmpXML :- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns total and break hours per attendance register id for the register rows described
        /// in vAttRegXml, with all four columns strongly typed, or null on failure.
        /// </summary>
        public DataTable GetEmpTotalHoursData(string vAttRegXml)
        {
            SqlConnection vConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable mTable = new DataTable();

                #region DataTable
                mTable.Columns.Add("AttRegId").DataType = typeof(int);
                mTable.Columns.Add("BranchId").DataType = typeof(int);
                mTable.Columns.Add("TotalHour").DataType = typeof(double);
                mTable.Columns.Add("BreakHour").DataType = typeof(double);
                #endregion

                string vSqlQuery = "spRptGetEmployeeHours";
                SqlParameter[] vSqlParameter = new SqlParameter[1];
                vSqlParameter[0] = new SqlParameter("@vAttXml", SqlDbType.Xml);
                vSqlParameter[0].Value = vAttRegXml;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // Each value is converted explicitly. A DBNull in any hour or id field throws,
                    // so one incomplete row makes the whole call return null.
                    mTable.Rows.Add(
                        Convert.ToInt32(mDataReader["AttReg_Id"]),
                        Convert.ToInt32(mDataReader["Branch_Id"]),
                        Convert.ToDouble(mDataReader["TotalHours"]),
                        Convert.ToDouble(mDataReader["BreakHours"])
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpTotalHoursData:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns shift-based hour figures per attendance register id for the register rows in
        /// vAttRegXml: actual, early and late deductions, total deducted hours, break hours and a
        /// default indicator. Returns null on failure.
        /// </summary>
        public DataTable GetEmpShiftTotalHoursData(string vAttRegXml)
        {
            SqlConnection vConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable mTable = new DataTable();

                #region DataTable
                mTable.Columns.Add("AttRegId").DataType = typeof(int);
                mTable.Columns.Add("BranchId").DataType = typeof(int);
                mTable.Columns.Add("ActualHour").DataType = typeof(double);
                mTable.Columns.Add("EarlyDeHour").DataType = typeof(double);
                mTable.Columns.Add("LateDeHour").DataType = typeof(double);
                mTable.Columns.Add("DeductedHour").DataType = typeof(double);
                mTable.Columns.Add("BreakHour").DataType = typeof(double);
                mTable.Columns.Add("Default").DataType = typeof(int);
                #endregion

                string vSqlQuery = "spRptGetShiftTotalHours";
                SqlParameter[] vSqlParameter = new SqlParameter[1];
                vSqlParameter[0] = new SqlParameter("@vAttRegXml", SqlDbType.Xml);
                vSqlParameter[0].Value = vAttRegXml;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // IsDefault goes through Convert.ToInt32, so a bit or bool source becomes 1 or
                    // 0. The XML parameter here is named @vAttRegXml, while GetEmpTotalHoursData
                    // uses @vAttXml; each name must match its own procedure.
                    mTable.Rows.Add(
                        Convert.ToInt32(mDataReader["AttReg_Id"]),
                        Convert.ToInt32(mDataReader["Branch_Id"]),
                        Convert.ToDouble(mDataReader["ActualHours"]),
                        Convert.ToDouble(mDataReader["Early_DeHours"]),
                        Convert.ToDouble(mDataReader["Late_DeHours"]),
                        Convert.ToDouble(mDataReader["DeductedHour"]),
                        Convert.ToDouble(mDataReader["BreakHours"]),
                        Convert.ToInt32(mDataReader["IsDefault"])
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpShiftTotalHoursData:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }

        /// <summary>
        /// Returns a single-column table of the Leave_Id values the procedure lists, typed int, or
        /// null on failure.
        /// </summary>
        public DataTable GetLeaveInclusion()
        {
            SqlConnection vConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable mTable = new DataTable();
                mTable.Columns.Add("LeaveId", typeof(int));

                string vSqlQuery = "spGetLeaveInclusion";
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, null);
                while (mDataReader.Read())
                {
                    mTable.Rows.Add(
                        mDataReader["Leave_Id"]
                    );
                }
                mDataReader.Close();

                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLeaveInclusion:" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns the single integer from spGetHolidayShowFlag, or 0 on failure.
        /// </summary>
        public int GetHolidayShowFlag()
        {
            try
            {
                ClearErrors();
                string vSqlQuery = "EXEC spGetHolidayShowFlag";
                // Unlike the other methods, this one opens no SqlConnection of its own. It passes
                // objSql.connString() to ExecuteScalar and runs the procedure as a Text command
                // through "EXEC". Convert.ToInt32 turns a null result (no rows) into 0, but throws
                // on DBNull.
                int vFlag =Convert.ToInt32( objSql.ExecuteScalar(objSql.connString(), CommandType.Text, vSqlQuery, null));
                return vFlag;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetHolidayShowFlag :" + ex.Message;
                // 0 is also what an empty result gives, so vErrorFlag is the only way to tell a
                // failure from a real 0.
                return 0;
            }
        }
        /// <summary>
        /// Returns the leave entries covering the selected date for one employee, with dates as
        /// "yyyy-MM-dd" text, or null on failure.
        /// </summary>
        public DataTable GetEmpLeaveDetailsDate(DateTime vSelDate, int vEmpId)
        {
            SqlConnection vConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable mTable = new DataTable();
                #region DataTable Format
                mTable.Columns.Add("EmpId");
                mTable.Columns.Add("LeaveId");
                mTable.Columns.Add("LeaveCode");
                mTable.Columns.Add("LeaveName");
                mTable.Columns.Add("FromDate");
                mTable.Columns.Add("ToDate");
                mTable.Columns.Add("Hours"); 
                #endregion

                string vSqlQuery = "spGetEmpLeaveDetailsDate";
                SqlParameter[] vSqlParameter = new SqlParameter[2];
                vSqlParameter[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vEmpId;
                vSqlParameter[1] = new SqlParameter("@SelDate", SqlDbType.DateTime);
                // The selected date is sent as date-only text, so any time on vSelDate is ignored
                // when the procedure compares it.
                vSqlParameter[1].Value = vSelDate.ToString("yyyy-MM-dd");
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // The Hours column is filled from the reader's Days field, and EmpId from
                    // EmpID. The column names here do not match the source field names.
                    mTable.Rows.Add(
                        mDataReader["EmpID"],
                        mDataReader["LeaveId"],
                        mDataReader["Code"],
                        mDataReader["Name"],
                        Convert.ToDateTime(mDataReader["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(mDataReader["ToDate"]).ToString("yyyy-MM-dd"),
                        mDataReader["Days"]
                    );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpLeaveDetailsDate :- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        #endregion
        /// <summary>
        /// Maps status ids to codes: 1 to "P", 2 to "A", 3 to "WO", 4 to "H", 5 to "L" and 6 to
        /// "POH". Both attendance register readers depend on this mapping to fill their status
        /// column.
        /// </summary>
        public string GetAttendaceStatusID(int vStatusId)
        {
            string vAttState = null;
            switch (vStatusId)
            {
                case 1: vAttState = "P"; break;
                case 2: vAttState = "A"; break;
                case 5: vAttState = "L"; break;
                case 3: vAttState = "WO"; break;
                case 4: vAttState = "H"; break;
                case 6: vAttState = "POH"; break;
                // Any id outside 1 to 6 falls back to "A", the same code as id 2. Neither caller
                // can therefore tell an unknown status from a real 2.
                default: vAttState = "A"; break;
            }
            return vAttState;
        }
        /// <summary>
        /// Returns one row per role and function pair, with the four access fields combined into
        /// one Access string, or null on failure.
        /// </summary>
        public DataTable GetRoleFunctionAccess(int vRoleId, int vFunctionId)
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = null;
            try
            {
                ClearErrors();
                mTable.Columns.Add("RoleId", typeof(int));
                mTable.Columns.Add("FunctionId", typeof(int));
                mTable.Columns.Add("Access", typeof(string));

                string vSqlQuery = "spGetRoleFunctionAccess";
                vConnection = objSql.OpenDatabaseConnection();

                SqlParameter[] vSqlParameter = new SqlParameter[2];
                vSqlParameter[0] = new SqlParameter("@vRoleId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vRoleId;
                vSqlParameter[1] = new SqlParameter("@vFunctionId", SqlDbType.BigInt);
                vSqlParameter[1].Value = vFunctionId;
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, vSqlParameter);
                while (mDataReader.Read())
                {
                    // The four fields are joined in the fixed order Access, cAdd, Edit, cDelete.
                    // If they hold 1, 1, 0 and 1, for example, the result is "1101". A DBNull
                    // field contributes an empty string, which shortens the result and shifts the
                    // positions of the characters after it, so consumers that index by position
                    // need all four present.
                    string vAccess = mDataReader["Access"].ToString() + mDataReader["cAdd"].ToString() + mDataReader["Edit"].ToString() + mDataReader["cDelete"].ToString();
                    mTable.Rows.Add(mDataReader["RoleId"],
                        mDataReader["FunctionId"],
                        vAccess
                        );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetRoleFunctionAccess :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns every attendance comment with its author's full name and a formatted timestamp,
        /// or null on failure.
        /// </summary>
        public DataTable AttendanceComment()
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = null;
            try
            {
                mTable.Columns.Add("AttId").DataType = typeof(int);
                mTable.Columns.Add("Comment");
                mTable.Columns.Add("UserName");
                mTable.Columns.Add("CommentTS");
                // Here ClearErrors runs after the columns are defined rather than before. Column
                // setup cannot throw on a fresh table, so the order does not change the error
                // state seen by callers.
                ClearErrors();

                string vSqlQuery = "spGetAllAttendanceComment";
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, null);
                while (mDataReader.Read())
                {
                    mTable.Rows.Add(mDataReader["AttId"],
                        mDataReader["Commect"],
                        mDataReader["First_Name"] + " " + mDataReader["Last_Name"],
                        Convert.ToDateTime(mDataReader["Comment_TimeStamp"]).ToString("dd/MM/yyyy HH:mm:ss")
                        );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_AttendanceComment :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns attendance register rows for one employee between two dates, with name, code and
        /// department, and the status mapped by GetAttendaceStatusID. Returns null on failure.
        /// </summary>
        public DataTable GetEmpAttRegData(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = null;
            try
            {
                ClearErrors();
                #region DataTable Format

                mTable.Columns.Add("EmpId").DataType = typeof(int);
                mTable.Columns.Add("EmpName");
                mTable.Columns.Add("EmpCode");
                mTable.Columns.Add("DeptId").DataType = typeof(int);
                mTable.Columns.Add("DeptName");
                mTable.Columns.Add("AttRegId").DataType = typeof(int); // Attendance_RegisterId
                mTable.Columns.Add("AttRegDate").DataType = typeof(DateTime); // Attendance_Date
                mTable.Columns.Add("AttRegStatus"); // Attendance_Register_Status_Id
                mTable.Columns.Add("Late_Early_Status");
                #endregion

                string sqlQuery = "spGetEmpAttRegData";
                SqlParameter[] param = new SqlParameter[3];
                param[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                param[0].Value = vEmpId;
                param[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // Both bounds are sent as date-only text, so each reaches the procedure as
                // midnight and the procedure's own comparison decides whether the last day is
                // included.
                param[1].Value = vFromDate.ToString("yyyy-MM-dd");
                param[2] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[2].Value = vToDate.ToString("yyyy-MM-dd");
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, sqlQuery, param);
                while (mDataReader.Read())
                {
                    string vLateEarlyStatus = string.Empty;
                    if (mDataReader["Late_Early_Status"] is DBNull) { vLateEarlyStatus = ""; }
                    else { vLateEarlyStatus = mDataReader["Late_Early_Status"].ToString(); }

                    // EmpId, DeptId and AttRegId are typed int columns, so the raw reader values
                    // are converted on add and a DBNull or non-numeric value throws. The
                    // attendance date goes through "yyyy-MM-dd" text back to a DateTime at
                    // midnight.
                    mTable.Rows.Add(mDataReader["Emp_Id"],
                        mDataReader["FirstName"] + " " + mDataReader["LastName"],
                        mDataReader["Reference"],
                        mDataReader["Department_Id"],
                        mDataReader["Department"],
                        mDataReader["AttRegId"],
                        Convert.ToDateTime(mDataReader["Attendance_Date"]).ToString("yyyy-MM-dd"),
                        GetAttendaceStatusID(Convert.ToInt32(mDataReader["AttStatus"])),
                        vLateEarlyStatus
                        );
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpAttRegData : " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
        /// <summary>
        /// Returns one employee's time records with shift details for the period, with nullable
        /// branch and record times replaced by fixed fallbacks, or null on failure.
        /// </summary>
        public DataTable GetShiftTimeRecordDataForWeeklyAttendance(DateTime pFromDate, DateTime pToDate, int vEmpID)
        {
            DataTable mTable = new DataTable();
            SqlConnection vConnection = new SqlConnection();
            try
            {
                ClearErrors();
                #region DataTable Format
                mTable.Columns.Add("TRId");
                mTable.Columns.Add("EmpId");
                mTable.Columns.Add("AttRegId");
                mTable.Columns.Add("TRDate").DataType = typeof(DateTime);
                mTable.Columns.Add("InTime").DataType = typeof(DateTime);
                mTable.Columns.Add("OutTime");
                mTable.Columns.Add("Defaulter");
                mTable.Columns.Add("Approved");
                mTable.Columns.Add("Valid_Entry");
                mTable.Columns.Add("ChangeStatus_Id");
                mTable.Columns.Add("ShiftId");
                mTable.Columns.Add("SInTime");
                mTable.Columns.Add("SOutTime");
                mTable.Columns.Add("PlusDay");
                mTable.Columns.Add("BranchId");
                mTable.Columns.Add("Remark");
                mTable.Columns.Add("RInTime");
                mTable.Columns.Add("ROutTime");
                mTable.Columns.Add("ShiftName");
                #endregion

                string vSqlQuery = "spGetEmpShiftTimeRecordDataForWeekly";
                SqlParameter[] param = new SqlParameter[3];
                param[0] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // Time is kept to the second on both bounds, so the caller decides exactly where
                // the period starts and ends.
                param[0].Value = pFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                param[1] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[1].Value = pToDate.ToString("yyyy-MM-dd HH:mm:ss");
                param[2] = new SqlParameter("@EmpID", SqlDbType.BigInt);
                param[2].Value = vEmpID;
                vConnection = objSql.OpenDatabaseConnection();
                SqlDataReader mDataReader = objSql.ExecuteReader(vConnection, CommandType.StoredProcedure, vSqlQuery, param);
                while (mDataReader.Read())
                {
                    string vBranchID = string.Empty;
                    // A null Branch_Id becomes an empty string, keeping the untyped BranchId
                    // column free of DBNull.
                    if (mDataReader["Branch_Id"] is DBNull) { vBranchID = ""; }
                    else { vBranchID = mDataReader["Branch_Id"].ToString(); }

                    // A missing RInTime or ROutTime is stored as the fixed value 1900-01-01 rather
                    // than DBNull. Consumers must test for that value to detect an absent time.
                    // Both values are DateTime objects placed in untyped columns, so the columns
                    // hold their culture-dependent text.
                    DateTime vRInTime = new DateTime(1900,1,1);
                    if (mDataReader["RInTime"] != DBNull.Value)
                    {
                        vRInTime = Convert.ToDateTime(mDataReader["RInTime"]);
                    }

                    DateTime vROutTime = new DateTime(1900, 1, 1);
                    if (mDataReader["ROutTime"] != DBNull.Value)
                    {
                        vROutTime = Convert.ToDateTime(mDataReader["ROutTime"]);
                    }
                  
                    mTable.Rows.Add(mDataReader["id"],
                        mDataReader["EmployeeId"],
                        mDataReader["AttRegId"],
                        Convert.ToDateTime(mDataReader["date"]),
                        Convert.ToDateTime(mDataReader["InTime"]).ToString("yyyy/MM/dd HH:mm"),
                        Convert.ToDateTime(mDataReader["OutTime"]).ToString("yyyy/MM/dd HH:mm"),
                        mDataReader["Defaulter"],
                        mDataReader["Approved"],
                        mDataReader["Valid_Entry"],
                        mDataReader["ChangeStatus_Id"],
                        mDataReader["ShiftId"],
                        mDataReader["sInTime"],
                        mDataReader["sOutTime"],
                        mDataReader["PlusDay"],
                        vBranchID,
                        mDataReader["Remark"],
                        vRInTime,
                        vROutTime,
                        mDataReader["ShiftName"]);
                }
                mDataReader.Close();
                return mTable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetShiftTimeRecordData:- " + ex.Message;
                // On failure the connection is also closed here, before returning, in addition to
                // the close in finally.
                objSql.CloseDatabaseConncetion(vConnection);
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConnection);
            }
        }
    }
    
}
