/*
 * Reads attendance, shift, job-role, KPI and leave data for employees from SQL Server stored
 * procedures and reshapes each result into a DataTable, a string, a date or a bool. The methods
 * that return rows follow one path: ClearErrors, build a SqlParameter array, open a connection
 * through objSql, run the procedure with a reader, copy each row into a DataTable with fixed
 * columns (formatting dates as text and blanking some nulls), close the reader, and close the
 * connection in finally. The scalar lookups instead hand objSql.connString() to ExecuteScalar and
 * have no finally block. Failures are caught, written to the class's error flag and log with a
 * method-tagged message, and reported by returning null, an empty string, false or a default date,
 * so callers must check the return value or the flag.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Core;
using System.Xml;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Loads employees for daily attendance entry from one of two stored procedures, chosen by
        /// whether a single employee id is given, and returns a DataTable of string columns, or
        /// null on failure.
        /// </summary>
        public DataTable GetAttDAEmpsJobRoleWiseMix(Int32 vLastRecId, DateTime vAttDate, Int32 vBranchId, Int32 vLimit, string vMode, string vSearch, string vOrderCol, Int32 vViewSts, Int32 vLoggedInId, string JobroleIdXML,int vEmpId)
        {
            // Columns added without a type default to string, so every value handed to Rows.Add
            // below ends up as text; the column order here must match the argument order of that
            // Rows.Add call.
            DataTable dt = new DataTable();
            // Declared outside try so that finally can reach it; it is still null if anything
            // throws before OpenDatabaseConnection assigns it.
            SqlConnection myConnection = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("RecId");
                dt.Columns.Add("EmpId");
                dt.Columns.Add("FirstName");
                dt.Columns.Add("LastName");
                dt.Columns.Add("EmpCode");
                dt.Columns.Add("EmpName");
                dt.Columns.Add("BranchId");
                dt.Columns.Add("BranchName");
                dt.Columns.Add("BranchCode");
                dt.Columns.Add("JoiningDate");
                dt.Columns.Add("Photo");
                dt.Columns.Add("DesignationId");
                dt.Columns.Add("Designation");
                dt.Columns.Add("DeptId");
                dt.Columns.Add("DeptName");
                SqlParameter[] vSqlParameter = null;
                string vProcName = "";

                string vNewMode = "";

                // The mode depends only on vEmpId: for example vEmpId 0 gives "All" and runs
                // spGetJobRoleWiseEmployeeForDAMix_Mob with eight parameters, while vEmpId 57
                // gives "One" and runs spGetDailyAttendanceXMLUsingEmpId with seven.
                if (vEmpId != 0)
                {
                    vNewMode = "One";
                }
                else
                {
                    vNewMode = "All";
                }

                // Only the two values set just above can reach this switch, so vSqlParameter and
                // vProcName are always filled before the procedure is executed and no default
                // branch is needed.
                switch (vNewMode)
                {
                    // Only the list call sends @LastRecId and @SearchString, and it passes
                    // vAttDate as a DateTime value, so any time part of the date travels with it.
                    case "All":
                        vProcName = "spGetJobRoleWiseEmployeeForDAMix_Mob";
                        // The array length must equal the number of slots filled below, or
                        // ExecuteReader receives a null entry.
                        vSqlParameter = new SqlParameter[8];
                        vSqlParameter[0] = new SqlParameter("@Limit", SqlDbType.Int);
                        vSqlParameter[0].Value = vLimit;
                        vSqlParameter[1] = new SqlParameter("@LastRecId", SqlDbType.BigInt);
                        vSqlParameter[1].Value = vLastRecId;
                        vSqlParameter[2] = new SqlParameter("@BranchId", SqlDbType.BigInt);
                        vSqlParameter[2].Value = vBranchId;
                        vSqlParameter[3] = new SqlParameter("@AttDate", SqlDbType.DateTime);
                        vSqlParameter[3].Value = vAttDate;
                        vSqlParameter[4] = new SqlParameter("@SearchString", SqlDbType.NVarChar, 50);
                        vSqlParameter[4].Value = vSearch;
                        vSqlParameter[5] = new SqlParameter("@OrderCol", SqlDbType.NVarChar, 50);
                        vSqlParameter[5].Value = vOrderCol;
                        vSqlParameter[6] = new SqlParameter("@vViewSts", SqlDbType.TinyInt);
                        vSqlParameter[6].Value = vViewSts;
                        vSqlParameter[7] = new SqlParameter("@JobRoleXML", SqlDbType.Xml);
                        vSqlParameter[7].Value = JobroleIdXML;
                        break;
                    // The single-employee call sends @vEmpId in the second slot instead of
                    // @LastRecId, and has no search string.
                    case "One":
                        vProcName = "spGetDailyAttendanceXMLUsingEmpId";
                        vSqlParameter = new SqlParameter[7];
                        vSqlParameter[0] = new SqlParameter("@Limit", SqlDbType.Int);
                        vSqlParameter[0].Value = vLimit;
                        vSqlParameter[1] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                        vSqlParameter[1].Value = vEmpId;
                        vSqlParameter[2] = new SqlParameter("@BranchId", SqlDbType.BigInt);
                        vSqlParameter[2].Value = vBranchId;
                        vSqlParameter[3] = new SqlParameter("@AttDate", SqlDbType.DateTime);
                        // Here the date goes as "yyyy-MM-dd" text, which the DateTime parameter
                        // converts back to midnight of that day, so unlike the "All" branch any
                        // time part of vAttDate is dropped.
                        vSqlParameter[3].Value = vAttDate.ToString("yyyy-MM-dd");
                        vSqlParameter[4] = new SqlParameter("@OrderCol", SqlDbType.NVarChar, 50);
                        vSqlParameter[4].Value = vOrderCol;
                        vSqlParameter[5] = new SqlParameter("@vViewSts", SqlDbType.TinyInt);
                        vSqlParameter[5].Value = vViewSts;
                        vSqlParameter[6] = new SqlParameter("@JobRoleXML", SqlDbType.Xml);
                        vSqlParameter[6].Value = JobroleIdXML;
                        break;
                }
                // The connection is opened only after the parameters are built, so no connection
                // is held if building them throws.
                myConnection = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(myConnection, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    // Photo, DeptId and DeptName are the only values checked for DBNull, each
                    // becoming an empty string; the other columns are converted directly, so a
                    // DBNull in ID, EmpId, BranchId, DesignationId or JoiningDate makes Convert
                    // throw and the whole call returns null.
                    string vPhotoStr = "";
                    if (DBNull.Value.Equals(dr["Photo"]))
                    {
                        vPhotoStr = string.Empty;
                    }
                    else
                    {
                        vPhotoStr = Convert.ToString(dr["Photo"]);
                    }
                    string vDeptId = string.Empty;
                    if (DBNull.Value.Equals(dr["DeptId"]))
                    {
                        vDeptId = string.Empty;
                    }
                    else
                    {
                        vDeptId = Convert.ToString(dr["DeptId"]);
                    }
                    string vDeptName = string.Empty;
                    if (DBNull.Value.Equals(dr["DeptName"]))
                    {
                        vDeptName = string.Empty;
                    }
                    else
                    {
                        vDeptName = Convert.ToString(dr["DeptName"]);
                    }

                    // The reader's "ID" column fills RecId, and JoiningDate is reduced to
                    // "yyyy-MM-dd" text, so its time of day is lost.
                    dt.Rows.Add(
                        Convert.ToInt32(dr["ID"]),
                        Convert.ToInt32(dr["EmpId"]),
                        dr["FirstName"],
                        dr["LastName"],
                        dr["EmpCode"],
                        dr["EmpName"],
                        Convert.ToInt32(dr["BranchId"]),
                        dr["BranchName"],
                        dr["BranchCode"],
                        Convert.ToDateTime(dr["JoiningDate"]).ToString("yyyy-MM-dd"),
                        vPhotoStr,
                        Convert.ToInt32(dr["DesignationId"]),
                        dr["Designation"],
                    vDeptId,
                    vDeptName);
                }
                // Reached only after every row has been copied; the connection itself is closed in
                // finally.
                dr.Close();
                return dt;
            }
            catch (Exception Ex)
            {
                // On any failure the table built so far is discarded and null is returned, with
                // the exception message prefixed by the method tag in the error log.
                vErrorFlag = true;
                vErrorLog = "DB_GetAttDAEmpsJobRoleWiseMix :" + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(myConnection);
            }
        }



        /// <summary>
        /// Reads one employee's details for a date range from spGetDetailForWeek, one table row per
        /// result row, with all dates turned into "yyyy-MM-dd" text.
        /// </summary>
        public DataTable GetEmpWeeklyAttDetail(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            // Starts as a new, unopened SqlConnection rather than null and is replaced by the
            // opened one; finally closes whichever object it holds at that point.
            SqlConnection vConn = new SqlConnection();
            try
            {
                ClearErrors();
                // Created inside try, so on failure no partly filled table escapes and null is
                // returned instead.
                DataTable dt = new DataTable();
                // Emp_Id, Branch_Id and DUID are typed int, so their values must convert to int;
                // the untyped columns after them store text.
                dt.Columns.Add("Emp_Id", typeof(int));
                dt.Columns.Add("Emp_Name", typeof(string));
                dt.Columns.Add("Emp_Code", typeof(string));
                dt.Columns.Add("Branch_Id", typeof(int));
                dt.Columns.Add("Branch_Code", typeof(string));
                dt.Columns.Add("Branch_Name", typeof(string));
                dt.Columns.Add("DUID", typeof(int));
                dt.Columns.Add("DeptId");
                dt.Columns.Add("DeptName");
                dt.Columns.Add("DesId");
                dt.Columns.Add("DesName");
                dt.Columns.Add("EmpImage");
                dt.Columns.Add("DOJ");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("ToDate");


                string vProcName = "spGetDetailForWeek";
                //Databse connection open   
                vConn = objSql.OpenDatabaseConnection();
                //parameters
                SqlParameter[] vParam = new SqlParameter[3];
                vParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                vParam[0].Value = vEmpId;
                // Both bounds are sent as date-only text, so the procedure receives midnight
                // values whatever time part vFromDate and vToDate carry.
                vParam[1] = new SqlParameter("@vFromDate ", SqlDbType.DateTime);
                vParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
                vParam[2] = new SqlParameter("@vToDate ", SqlDbType.DateTime);
                vParam[2].Value = vToDate.ToString("yyyy-MM-dd");
                //Database command execution
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vParam);
                // Emp_Name joins FirstName, a space and LastName; a DBNull part turns into empty
                // text, so a null last name with first name "X" gives "X ". DOJ, FromDate and
                // ToDate must be non-null, or Convert.ToDateTime throws and the method returns
                // null.
                while (dr.Read())
                {
                    //filling up data table..
                    dt.Rows.Add(
                        Convert.ToInt32(dr["Emp_Id"]),
                        dr["FirstName"] + " " + dr["LastName"],
                        dr["Emp_Code"],
                        Convert.ToInt32(dr["Branch_Id"]),
                        dr["Branch_Code"],
                        dr["Branch_Name"],
                        Convert.ToInt32(dr["DUID"]),
                        dr["Dept_Id"],
                        dr["Department"],
                        dr["Designation_Id"],
                        dr["RoleName"],
                        dr["ImageName"],
                        Convert.ToDateTime(dr["DOJ"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["ToDate"]).ToString("yyyy-MM-dd"));
                }
                // The reader is closed only on the success path; the connection is closed in
                // finally either way.
                dr.Close();
                //returning the desired datatable...
                return dt;
            }
            catch (Exception Ex)
            {
                // Failure is signalled by the null return and the error fields, not by an
                // exception reaching the caller.
                vErrorFlag = true;
                vErrorLog = "db_GetEmpWeeklyAttDetail:- " + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// Returns attendance register rows for the employees listed in vEmpXML over a date range,
        /// replacing each stored status code with the value GetAttendaceStatusID gives for it.
        /// </summary>
        public DataTable AttendanceRegisteDefaulterEmpXML(DateTime pFromDate,
            DateTime pToDate, string vEmpXML)
        {
            DataTable dt = new DataTable();
            SqlConnection vConn = new SqlConnection();
            try
            {
                ClearErrors();
                // Columns.Add returns the new column, so setting DataType on it here types EmpId
                // as int and Attendance_Date as DateTime, while the other three stay strings.
                dt.Columns.Add("EmpId").DataType = typeof(int);
                dt.Columns.Add("AttRegId");
                dt.Columns.Add("Attendance_Date").DataType = typeof(DateTime);
                dt.Columns.Add("AttStatus");
                dt.Columns.Add("Branch_Id");
                string vProcName = "spRptAttRegTRDefaulterEmpXML";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // Unlike the date-only methods in this class, these bounds keep hours, minutes and
                // seconds, so the full time of each bound reaches the procedure.
                vSqlParameter[0].Value = pFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                vSqlParameter[1] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                vSqlParameter[1].Value = pToDate.ToString("yyyy-MM-dd HH:mm:ss");
                // vEmpXML is passed as-is into an Xml parameter; SQL Server parses it as XML, so
                // malformed text makes the call fail and the method return null.
                vSqlParameter[2] = new SqlParameter("@EmpIDs", SqlDbType.Xml);
                vSqlParameter[2].Value = vEmpXML;
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    // Attendance_Date is written as "yyyy/MM/dd" text and converted back into the
                    // DateTime column, which leaves midnight of that day; for example an evening
                    // timestamp becomes midnight of the same date. AttStatus is read as an int
                    // before it goes to GetAttendaceStatusID.
                    dt.Rows.Add(
                        Convert.ToInt32(dr["Employee_ID"]),
                        dr["id"],
                        Convert.ToDateTime(dr["Attendance_Date"]).ToString("yyyy/MM/dd"),
                        GetAttendaceStatusID(Convert.ToInt32(dr["AttStatus"])),
                        dr["Branch_Id"]);
                }
                dr.Close();
                return dt;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AttendanceRegisteDefaulterEmpXML :- " + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// Reads time-record rows for the attendance register ids listed in the vAttRegIds XML
        /// between two date-times, including shift times and the branch for each record.
        /// </summary>
        public DataTable GetEmpTRAttData(DateTime pFromDate, DateTime pToDate,
            string vAttRegIds)
        {
            DataTable dt = new DataTable();
            SqlConnection vConn = new SqlConnection();
            try
            {
                ClearErrors();
                dt.Columns.Add("TRId");
                dt.Columns.Add("EmpId");
                dt.Columns.Add("AttRegId");
                // TRDate and InTime are typed DateTime while OutTime is untyped, so the formatted
                // in-time is parsed back into a date but the formatted out-time stays as text.
                dt.Columns.Add("TRDate").DataType = typeof(DateTime);
                dt.Columns.Add("InTime").DataType = typeof(DateTime);
                dt.Columns.Add("OutTime");
                dt.Columns.Add("Defaulter");
                dt.Columns.Add("ShiftId");
                dt.Columns.Add("SInTime");
                dt.Columns.Add("SOutTime");
                dt.Columns.Add("PlusDay");
                dt.Columns.Add("BranchId");
                dt.Columns.Add("Remark");
                string vProcName = "spGetEmpTRAttData";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // As in the defaulter query, both bounds keep their full time part.
                vSqlParameter[0].Value = pFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                vSqlParameter[1] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                vSqlParameter[1].Value = pToDate.ToString("yyyy-MM-dd HH:mm:ss");
                vSqlParameter[2] = new SqlParameter("@AttRegIds", SqlDbType.Xml);
                vSqlParameter[2].Value = vAttRegIds;
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    // Branch_Id is the only value null-checked here and becomes an empty string
                    // when null; Date, InTime and OutTime go through Convert.ToDateTime and throw
                    // on DBNull, failing the whole call, while values such as Remark and Shift_id
                    // are stored as they are read.
                    string vBranchId = string.Empty;
                    if (dr["Branch_Id"] is System.DBNull)
                    {
                        vBranchId = "";
                    }
                    else
                    {
                        vBranchId = dr["Branch_Id"].ToString();
                    }
                    // InTime and OutTime are formatted with "yyyy/MM/dd HH:mm", so both keep hours
                    // and minutes but lose seconds.
                    dt.Rows.Add(
                        dr["id"],
                        dr["Employee_id"],
                        dr["AttReg_Id"],                      
                        Convert.ToDateTime(dr["Date"]),
                        Convert.ToDateTime(dr["InTime"]).ToString("yyyy/MM/dd HH:mm"),
                        Convert.ToDateTime(dr["OutTime"]).ToString("yyyy/MM/dd HH:mm"),
                        dr["Defaulter"],
                        dr["Shift_id"],
                        dr["sInTime"],
                        dr["sOutTime"],
                        dr["PlusDay"],
                        vBranchId,
                        dr["Remark"]);
                }
                dr.Close();
                return dt;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpTRAttData :" + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }



        /// <summary>
        /// Fetches an employee code for an employee id by running the procedure as a text command
        /// instead of through parameters.
        /// </summary>
        public string GetChangeEmpCodeByEmpId(int vEmpId)
        {
            try
            {
                ClearErrors();
                // The integer is written into a quoted literal; for example vEmpId 42 produces
                // "EXEC spGetChangeEmpCodeByEmpId '42'".
                string vNonProcName = "EXEC spGetChangeEmpCodeByEmpId '" + vEmpId + "'";
                // Passing objSql.connString() instead of an open connection leaves connection
                // handling to ExecuteScalar, so no finally block is needed here. Convert.ToString
                // turns a null or DBNull result into an empty string, which is also what a failure
                // returns, so only the error fields tell the two apart.
                string vResult = Convert.ToString(objSql.ExecuteScalar(objSql.connString(),
                    CommandType.Text, vNonProcName, null));
                return vResult;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetChangeEmpCodeByEmpId :" + Ex.Message;
                return string.Empty;
            }
        }


        /// <summary>
        /// Looks up an employee's date of birth as a single scalar value.
        /// </summary>
        public DateTime GetDOBUsingEmpId(int vEmpId)
        {
            // This fixed default is what the method returns when the lookup throws, so callers
            // need the error fields, or a comparison with this value, to spot a failure.
            DateTime DOB = new DateTime(1900, 1, 1, 0, 0, 0);
            try
            {
                ClearErrors();
                string vProcName = "spGetDOBUsingEmpId";
                SqlParameter[] vSqlParameters = new SqlParameter[1];
                vSqlParameters[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                vSqlParameters[0].Value = vEmpId;
                // A DBNull result makes Convert.ToDateTime throw, which ends in the catch and
                // returns the default above, but a null result converts to DateTime.MinValue
                // instead, so the two empty cases give different dates.
                DOB = Convert.ToDateTime(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vProcName, vSqlParameters));
                return DOB;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetDOBUsingEmpId :" + Ex.Message;
                return DOB;
            }
        }

        /// <summary>
        /// Lists an employee's job roles with pay rate, pay pattern and date span from
        /// spGetMultiJobRoleInfoForDailyWeeklyattendance for a from–to range.
        /// </summary>
        public DataTable GetMultipleJobRoleInfoForDailyWeekly(int vEmpId, DateTime vDob,
            DateTime vFromDate, DateTime vToDate)
        {
            SqlConnection vConn = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                // The typed columns make Rows.Add convert each value: the double pay rate into
                // decimal, FromDate and ToDate into DateTime and PriFlag into int; a value that
                // cannot convert makes the call return null.
                dt.Columns.Add("EmpId").DataType = typeof(int);
                dt.Columns.Add("JobRoleId").DataType = typeof(int);
                dt.Columns.Add("JobRoleName");
                dt.Columns.Add("PayRate").DataType = typeof(decimal);
                dt.Columns.Add("FromDate").DataType = typeof(DateTime);
                dt.Columns.Add("ToDate").DataType = typeof(DateTime);
                dt.Columns.Add("Flag").DataType = typeof(int); /* 0-From Main Tab, 1-From Multiple Job role Tab*/
                dt.Columns.Add("PayPattern");
                string vProcName = "spGetMultiJobRoleInfoForDailyWeeklyattendance";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = vEmpId;
                vSqlParameter[1] = new SqlParameter("@vFromDate ", SqlDbType.DateTime);
                // Both range bounds are sent as date-only text.
                vSqlParameter[1].Value = vFromDate.ToString("yyyy-MM-dd");
                vSqlParameter[2] = new SqlParameter("@vToDate ", SqlDbType.DateTime);
                vSqlParameter[2].Value = vToDate.ToString("yyyy-MM-dd");
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    // The pay rate is kept only for the patterns "Hourly" and "Fixed" and forced
                    // to 0.0 for any other; for example "Hourly" with PayRate 12.5 stores 12.5,
                    // while another pattern stores 0 whatever PayRate holds. The comparison is
                    // exact and case-sensitive, so "hourly" also gets 0.0.
                    double vPayRate = 0.0;
                    string vPayPattern = dr["Pay_Pattern"].ToString();
                    if (vPayPattern == "Hourly" || vPayPattern == "Fixed")
                    {
                        vPayRate = Convert.ToDouble(dr["PayRate"]);
                    }
                    else
                    {
                        vPayRate = 0.0;
                    }
                    // Designation_Id fills JobRoleId and PriFlag fills Flag, so the argument order
                    // must follow the column list above.
                    dt.Rows.Add(dr["Emp_Id"], dr["Designation_Id"], dr["RoleName"], vPayRate, dr["FromDate"], dr["ToDate"], dr["PriFlag"], dr["Pay_Pattern"]);
                }
                dr.Close();
                return dt;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetMultipleJobRoleInfoForDailyWeekly :" + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// Returns one employee's shift assignments between two dates, one row per assignment with
        /// its shift times, date span, job role and override status.
        /// </summary>
        public DataTable GetShiftsForSpecificEmp(DateTime pFrmDate, DateTime pEndDate, int pEmpId)
        {
            SqlConnection vConn = null;
            try
            {
                ClearErrors();
                // Created inside try, so only a complete table or null is ever returned.
                DataTable dt = new DataTable();
                dt.Columns.Add("EmpShiftId");
                dt.Columns.Add("EmpId");
                dt.Columns.Add("ShiftId");
                dt.Columns.Add("ShiftName");
                // InTime, OutTime, FromDate and EndDate are typed DateTime, so the strings built
                // below are parsed back into dates; the other columns store text.
                dt.Columns.Add("InTime", typeof(DateTime));
                dt.Columns.Add("OutTime", typeof(DateTime));
                dt.Columns.Add("PlusDate");
                dt.Columns.Add("FromDate", typeof(DateTime));
                dt.Columns.Add("EndDate", typeof(DateTime));
                dt.Columns.Add("JobRoleId");
                dt.Columns.Add("OverrideStatus");
                string vProcName = "spGetAllShiftsOfspecificEmp";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@StartDate", SqlDbType.DateTime);
                // Both bounds go as date-only text.
                vSqlParameter[0].Value = pFrmDate.ToString("yyyy-MM-dd");
                vSqlParameter[1] = new SqlParameter("@EndDate", SqlDbType.DateTime);
                vSqlParameter[1].Value = pEndDate.ToString("yyyy-MM-dd");
                vSqlParameter[2] = new SqlParameter("@EmpID", SqlDbType.BigInt);
                vSqlParameter[2].Value = pEmpId;
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    // Every value is first turned into text: shift times lose their seconds,
                    // Frm_Date and End_Date lose their time of day, and a DBNull in any of those
                    // four fields makes Convert.ToDateTime throw. JobRoleId and OverrideStatus are
                    // stored as read.
                    dt.Rows.Add(
                        dr["id"].ToString(),
                        dr["Emp_Id"].ToString(),
                        dr["Shift_Id"].ToString(),
                        dr["ShiftName"].ToString(),
                        Convert.ToDateTime(dr["InTime"]).ToString("yyyy-MM-dd HH:mm"),
                        Convert.ToDateTime(dr["OutTime"]).ToString("yyyy-MM-dd HH:mm"),
                        dr["Plus_Day"].ToString(),
                        Convert.ToDateTime(dr["Frm_Date"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["End_Date"]).ToString("yyyy-MM-dd"),
                        dr["JobRoleId"],
                        dr["OverrideStatus"]
                        );
                }
                dr.Close();
                return dt;
            }
            catch (Exception ex)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "db_GetShiftsForSpecificEmp :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }
        public DataTable GetMultipleJobRoleInfoForAttendance(int pEmpId, DateTime pDOB,
            DateTime pFromDate, DateTime pToDate, int pBranchId)
        {
            SqlConnection vConn = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                // Same typed columns as the daily/weekly version, so callers can treat both
                // results alike.
                dt.Columns.Add("EmpId").DataType = typeof(int);
                dt.Columns.Add("JobRoleId").DataType = typeof(int);
                dt.Columns.Add("JobRoleName");
                dt.Columns.Add("PayRate").DataType = typeof(decimal);
                dt.Columns.Add("FromDate").DataType = typeof(DateTime);
                dt.Columns.Add("ToDate").DataType = typeof(DateTime);
                dt.Columns.Add("Flag").DataType = typeof(int); /* 0-From Main Tab, 1-From Multiple Job role Tab*/
                dt.Columns.Add("PayPattern");
                string vProcName = "spGetMultiJobRoleInfoForShiftAtt";
                SqlParameter[] vSqlParameter = new SqlParameter[3];
                vSqlParameter[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = pEmpId;
                vSqlParameter[1] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
                // Range bounds sent as date-only text, as in the other job-role lookup.
                vSqlParameter[1].Value = pFromDate.ToString("yyyy-MM-dd");
                vSqlParameter[2] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
                vSqlParameter[2].Value = pToDate.ToString("yyyy-MM-dd");
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    double vPayRate = 0.0;
                    string vPayPattern = dr["Pay_Pattern"].ToString();
                    // Same pay rule: for example "Fixed" keeps the stored PayRate, and any other
                    // pattern stores 0.0.
                    if (vPayPattern == "Hourly" || vPayPattern == "Fixed")
                    {
                        vPayRate = Convert.ToDouble(dr["PayRate"]);
                    }
                    else
                    {
                        vPayRate = 0.0;
                    }
                    // Designation_Id fills JobRoleId and PriFlag fills Flag, in the column order
                    // declared above.
                    dt.Rows.Add(dr["Emp_Id"], dr["Designation_Id"], dr["RoleName"], vPayRate, dr["FromDate"], dr["ToDate"], dr["PriFlag"], dr["Pay_Pattern"]);
                }
                dr.Close();
                return dt;
            }
            catch (Exception Ex)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "DB_GetMultipleJobRoleInfoForAttendance :" + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// checking employee shift is available in particular day
        /// </summary>
        /// <param name="pEmpId"></param>
        /// <param name="pDayName"></param>
        /// <returns></returns>
        public bool CheckEmpAvailable(int pEmpId, string pDayName)
        {
            // Initialised to null so finally has something to pass if opening the connection
            // fails.
            SqlConnection vConn = null;
            try
            {
                ClearErrors();
                string vProcName = "spCheckEmpAvailableNew";
                SqlParameter[] vSqlParameter = new SqlParameter[2];
                vSqlParameter[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParameter[0].Value = pEmpId;
                vSqlParameter[1] = new SqlParameter("@DayName", SqlDbType.NVarChar, 50);
                vSqlParameter[1].Value = pDayName;
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                // Availability depends only on whether spCheckEmpAvailableNew returns at least one
                // row; no column value is read. An exception also returns false, so "not
                // available" and "lookup failed" differ only in the error fields.
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                else
                {
                    dr.Close();
                    return false;
                }
            }
            catch (Exception Ex)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "DB_CheckEmpAvailable :" + Ex.Message;
                return false;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// Reads the KPI hours and cost rows for one branch from a start date, wrapping the single
        /// branch id in the XML the procedure takes.
        /// </summary>
        public DataTable GetKPIDataDaily(Int32 pBranchId, DateTime pFromDate)
        {
            DataTable dt = new DataTable();
            SqlConnection vConn = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("KPIID");
                dt.Columns.Add("BranchID");
                dt.Columns.Add("KPIHour");
                dt.Columns.Add("KPICost");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("ToDate");
                string vProcName = "spGetBranchKPITableDaily";
                // Opened before the parameters are built, unlike most methods here; finally still
                // closes it if building them throws.
                vConn = objSql.OpenDatabaseConnection();
                SqlParameter[] vSqlParameter = new SqlParameter[2];
                vSqlParameter[0] = new SqlParameter("@BranchXML", SqlDbType.Xml);
                // Builds a one-element branch list; for example pBranchId 7 gives
                // "<Branch><id>7</id></Branch>".
                vSqlParameter[0].Value = "<Branch><id>" + pBranchId + "</id></Branch>";
                vSqlParameter[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                vSqlParameter[1].Value = pFromDate.ToString("yyyy-MM-dd");
                SqlDataReader dr = objSql.ExecuteReader(vConn,
                    CommandType.StoredProcedure, vProcName, vSqlParameter);
                // All six columns are untyped: FromDate and ToDate become "yyyy-MM-dd" text, and
                // KPIHours and KPICost are stored as read.
                while (dr.Read())
                {
                    dt.Rows.Add(dr["id"], dr["Branch_Id"], dr["KPIHours"],
                        dr["KPICost"], Convert.ToDateTime(dr["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["ToDate"]).ToString("yyyy-MM-dd"));
                }
                dr.Close();
                return dt;
            }
            catch (Exception Ex)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "DB_GetKPIDataDaily :" + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// Returns the name of a job role for its id as a single scalar.
        /// </summary>
        public string GetJobRoleNameFromId(int pJobRoleId)
        {
            string vJobRoleName = string.Empty;
            try
            {
                ClearErrors();
                string vProcName = "spGetJobRoleNameFromId";
                SqlParameter[] vSqlParameters = new SqlParameter[1];
                vSqlParameters[0] = new SqlParameter("@vJRId", SqlDbType.BigInt);
                vSqlParameters[0].Value = pJobRoleId;
                // A missing name comes back from Convert.ToString as an empty string, the same
                // value returned on failure.
                vJobRoleName = Convert.ToString(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vProcName, vSqlParameters));
                return vJobRoleName;
            }
            catch (Exception Ex)
            {
                this.ErrorFlag = true;
                this.ErrorLog = "DB_GetJobRoleNameFromId :" + Ex.Message;
                return vJobRoleName;
            }
        }



        /// <summary>
        /// Returns a page of employees with their leave allocation, days spent and days remaining,
        /// picking a plain or a search procedure by vMode.
        /// </summary>
        public DataTable GetEmployeesLeave(Int32 vStatus, Int32 vlimit, string vMode,
            string vSearchString, string vOrderCol, Int32 vLeaveId, Int32 vPageNo, Int32 vUserId)
        {
            SqlConnection vConn = new SqlConnection();
            try
            {
                ClearErrors();
                // EmpId, BranchId and DesgId are typed int and the three day columns double, so
                // the values read below must convert to those types.
                DataTable dt = new DataTable();
                dt.Columns.Add("EmpId", typeof(int));
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("EmpCode", typeof(string));
                dt.Columns.Add("Photo", typeof(string));
                dt.Columns.Add("BranchId", typeof(int));
                dt.Columns.Add("BranchName", typeof(string));
                dt.Columns.Add("Designation", typeof(string));
                dt.Columns.Add("DesgId", typeof(int));
                dt.Columns.Add("Allocated_Days", typeof(double));
                dt.Columns.Add("Spent_Days", typeof(double));
                dt.Columns.Add("Available_Days", typeof(double));
                SqlParameter[] vSqlParameter = null;
                string vProcName = "";
                // "First" runs spGetEmpHolidayDetails without search text; "SFirst" runs
                // spGetSearchEmpHolidayDetails and adds @vSearchString. Any other mode throws, and
                // the catch turns that into a null return with a log such as
                // "db_GetEmployeesLeave- Invalid Mode: X".
                switch (vMode)
                {
                    case "First":
                        vProcName = "spGetEmpHolidayDetails";
                        vSqlParameter = new SqlParameter[5];
                        vSqlParameter[0] = new SqlParameter("@vStatus", SqlDbType.Int);
                        vSqlParameter[0].Value = vStatus;
                        vSqlParameter[1] = new SqlParameter("@vUserId", SqlDbType.Int);
                        vSqlParameter[1].Value = vUserId;
                        vSqlParameter[2] = new SqlParameter("@vLeaveId", SqlDbType.Int);
                        vSqlParameter[2].Value = vLeaveId;
                        vSqlParameter[3] = new SqlParameter("@vPageNo", SqlDbType.Int);
                        vSqlParameter[3].Value = vPageNo;
                        vSqlParameter[4] = new SqlParameter("@vLimit", SqlDbType.Int);
                        vSqlParameter[4].Value = vlimit;
                        break;
                    case "SFirst":
                        vProcName = "spGetSearchEmpHolidayDetails";
                        vSqlParameter = new SqlParameter[6];
                        vSqlParameter[0] = new SqlParameter("@vStatus", SqlDbType.Int);
                        vSqlParameter[0].Value = vStatus;
                        vSqlParameter[1] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                        vSqlParameter[1].Value = vSearchString;
                        vSqlParameter[2] = new SqlParameter("@vUserId", SqlDbType.Int);
                        vSqlParameter[2].Value = vUserId;
                        vSqlParameter[3] = new SqlParameter("@vPageNo", SqlDbType.Int);
                        vSqlParameter[3].Value = vPageNo;
                        vSqlParameter[4] = new SqlParameter("@vLimit", SqlDbType.Int);
                        vSqlParameter[4].Value = vlimit;
                        vSqlParameter[5] = new SqlParameter("@vLeaveId", SqlDbType.Int);
                        vSqlParameter[5].Value = vLeaveId;
                        break;
                    default:
                        throw (new Exception("Invalid Mode: " + vMode));
                }
                // Opened only after the mode check, so an invalid mode never opens a connection
                // and finally receives the unopened SqlConnection created at the start.
                vConn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, vProcName, vSqlParameter);
                while (dr.Read())
                {
                    // Built with ToString, so a DBNull first or last name becomes empty text.
                    string Name = dr["FirstName"].ToString() + " " + dr["LastName"].ToString();

                    dt.Rows.Add(Convert.ToInt32(dr["Id"]),
                        Name, dr["Emp_Code"], dr["ImageName"],
                        Convert.ToInt32(dr["BranchId"]),
                        dr["Branch_Name"],
                        dr["RoleName"],
                        dr["Designation_Id"],
                        dr["Allocated_Days"],
                        dr["Spent_Days"],
                        Convert.ToDouble(dr["Allocated_Days"]) - Convert.ToDouble(dr["Spent_Days"])
                    );
                }
                dr.Close();

                // Sorting through a DataView and copying with ToTable returns the rows ordered by
                // EmpId descending whatever order the procedure used; because EmpId is typed int
                // the order is numeric, so 100 comes before 99.
                DataView dv = new DataView(dt);
                dv.Sort = "EmpId DESC";
                return dv.ToTable();
            }
            catch (Exception Ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "db_GetEmployeesLeave- " + Ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vConn);
            }
        }
    }
}
