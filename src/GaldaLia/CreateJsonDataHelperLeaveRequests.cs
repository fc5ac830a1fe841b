/*
 * Wraps a series of stored procedures that return leave requests, leave rules, leave balances,
 * job-role, shift, NI-threshold and break-rule data, plus one contract figure. Every method
 * follows one pattern. It calls ClearErrors, builds any SqlParameters, gets a connection from
 * objSql and runs the procedure. It then copies each reader row into a DataTable whose column
 * names are fixed here, closes the reader, and closes the connection in a finally block. Failures
 * never propagate: they set an error flag and log text and return null, false or 0, so callers
 * must check both the return value and the flag. The two leave-request methods pick a procedure
 * from a mode string and return rows sorted by request id, newest first.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Core;
using Leaves;
using Payroll;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        #region "Methods"
        /// <summary>
        /// Returns true when spCheckJRInDefaulRule yields at least one row for the employee id; the
        /// row contents are never read. It returns false both when no rows come back and when
        /// anything throws. Only vErrorFlag and vErrorLog tell those two cases apart.
        /// </summary>
        public bool CheckJRInDefaulRule(int vLEmpId)
        {
            SqlConnection con = null;
            try
            {
                ClearErrors();
                string StoredProcName = "spCheckJRInDefaulRule";
                SqlParameter[] ObjSqlParam = new SqlParameter[1];

                // The int id is sent as BigInt, a widening conversion, so every int value fits.
                ObjSqlParam[0] = new SqlParameter("@LEmpID", SqlDbType.BigInt);
                ObjSqlParam[0].Value = vLEmpId;
                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, ObjSqlParam);

                // HasRows is checked without calling Read, so one row in the first result set is
                // enough for true.
                if (reader.HasRows)
                {
                    reader.Close();
                    return true;
                }
                reader.Close();
                return false;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_CheckJRInDefaulRule :" + ex.Message;
                return false;
            }
            finally
            {
                // Runs on every path, including both early returns and the catch. If
                // OpenDatabaseConnection threw, con is still null when it reaches
                // CloseDatabaseConncetion.
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Fetches one page of leave requests. vMode chooses one of eight procedures: First, Last,
        /// Next or Prev for plain paging, and the same four with an S prefix when filtering by
        /// vSearchString. The rows are copied into a fixed 18-column table, which is returned as a
        /// new table ordered by request id descending. On any exception it returns null and sets
        /// vErrorFlag and vErrorLog.
        /// </summary>
        public DataTable PopulateLeaveRequest(int vLRId, int vlimit, string vMode, string vSearchString, string vOrderCol, int vUserId, int ReqStatus)
        {
            SqlConnection con = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                SqlParameter[] ObjSqlParam = null;
                string spname = "";
                // LRID is the only typed column (int), which makes the final sort numeric. Columns
                // added by name alone default to string, so the dates, Days, Status and the rest
                // arrive as text.
                dt.Columns.Add("LRID", typeof(int));
                dt.Columns.Add("EmpId");
                dt.Columns.Add("EmpCode");
                dt.Columns.Add("EmpName");
                dt.Columns.Add("LeaveId");
                dt.Columns.Add("LeaveCode");
                dt.Columns.Add("LeaveName");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("Todate");
                dt.Columns.Add("Days");
                dt.Columns.Add("Status");
                dt.Columns.Add("RequestOn");
                dt.Columns.Add("Photo");
                dt.Columns.Add("DOJ");
                dt.Columns.Add("AdminStatus");
                dt.Columns.Add("Designation");
                dt.Columns.Add("Branch");
                dt.Columns.Add("Department");

                // Next, Prev, SNext and SPrev pass vLRId as the position to page from. First,
                // Last, SFirst and SLast omit it. Every mode passes vOrderCol, vlimit, vUserId and
                // ReqStatus.
                switch (vMode) 
                {
                    case "Next":
                        {
                            // For stored procedures the parameters are matched by name, not by
                            // array position, so the differing orders across the cases do not
                            // matter. Each array must still hold exactly the parameters its
                            // procedure declares.
                            spname = "spGetNextLeaveRequest";
                            ObjSqlParam = new SqlParameter[5];
                            ObjSqlParam[0] = new SqlParameter("@vLRId", SqlDbType.BigInt);
                            ObjSqlParam[0].Value = vLRId;

                            ObjSqlParam[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[1].Value = vOrderCol;

                            ObjSqlParam[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vlimit;

                            ObjSqlParam[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vUserId;

                            ObjSqlParam[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = ReqStatus;
                            break;
                        }
                    // The Last page needs no anchor id, so this array has four entries instead of
                    // five.
                    case "Last":
                        {
                            spname = "spGetLastLeaveRequest";
                            ObjSqlParam = new SqlParameter[4];

                            ObjSqlParam[0] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vOrderCol;

                            ObjSqlParam[1] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[1].Value = vlimit;

                            ObjSqlParam[2] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vUserId;

                            ObjSqlParam[3] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = ReqStatus;
                            break;
                        }
                    case "Prev":
                        {
                            spname = "spGetPrevLeaveRequest";
                            ObjSqlParam = new SqlParameter[5];
                            ObjSqlParam[0] = new SqlParameter("@vLRId", SqlDbType.BigInt);
                            ObjSqlParam[0].Value = vLRId;

                            ObjSqlParam[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[1].Value = vOrderCol;

                            ObjSqlParam[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vlimit;

                            ObjSqlParam[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vUserId;

                            ObjSqlParam[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = ReqStatus;
                            break;
                        }
                    case "First":
                        {
                            spname = "spGetFirstLeaveRequest";
                            ObjSqlParam = new SqlParameter[4];

                            ObjSqlParam[0] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vOrderCol;

                            ObjSqlParam[1] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[1].Value = vlimit;

                            ObjSqlParam[2] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vUserId;

                            ObjSqlParam[3] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = ReqStatus;

                            break;
                        }
                    case "SFirst":
                        {
                            // Search modes add @vSearchString as NVarChar with size 50. A longer
                            // input string is cut to 50 characters when sent.
                            spname = "spSearchFirstLeaveRequest";
                            ObjSqlParam = new SqlParameter[5];

                            ObjSqlParam[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vSearchString;

                            ObjSqlParam[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[1].Value = vOrderCol;

                            ObjSqlParam[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vlimit;

                            ObjSqlParam[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vUserId;

                            ObjSqlParam[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = ReqStatus;

                            break;
                        }
                    case "SPrev":
                        {
                            // SPrev and SNext carry both the search string and the anchor id, so
                            // they have six parameters, the most of any mode here.
                            spname = "spSearchPrevLeaveRequest";
                            ObjSqlParam = new SqlParameter[6];

                            ObjSqlParam[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vSearchString;

                            ObjSqlParam[1] = new SqlParameter("@vLRId", SqlDbType.BigInt);
                            ObjSqlParam[1].Value = vLRId;

                            ObjSqlParam[2] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[2].Value = vOrderCol;

                            ObjSqlParam[3] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vlimit;

                            ObjSqlParam[4] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = vUserId;

                            ObjSqlParam[5] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[5].Value = ReqStatus;

                            break;
                        }
                    case "SNext":
                        {
                            spname = "spSearchNextLeaveRequest";
                            ObjSqlParam = new SqlParameter[6];

                            ObjSqlParam[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vSearchString;

                            ObjSqlParam[1] = new SqlParameter("@vLRId", SqlDbType.BigInt);
                            ObjSqlParam[1].Value = vLRId;

                            ObjSqlParam[2] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[2].Value = vOrderCol;

                            ObjSqlParam[3] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vlimit;

                            ObjSqlParam[4] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = vUserId;

                            ObjSqlParam[5] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[5].Value = ReqStatus;

                            break;
                        }
                    case "SLast":
                        {
                            spname = "spSearchLastLeaveRequest";
                            ObjSqlParam = new SqlParameter[5];

                            ObjSqlParam[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vSearchString;

                            ObjSqlParam[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[1].Value = vOrderCol;

                            ObjSqlParam[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vlimit;

                            ObjSqlParam[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vUserId;

                            ObjSqlParam[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = ReqStatus; 
                            break;
                        }
                    // An unrecognised or null vMode leaves spname empty and ObjSqlParam null. Both
                    // are passed unchanged to objSql.ExecuteReader. Any exception from that ends
                    // in the catch, which returns null.
                    default:
                        break;
                }
                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, spname, ObjSqlParam);
               
                // Each reader column is read by name and placed by position. The order of
                // arguments to Rows.Add must stay in step with the order of dt.Columns.Add above.
                while (reader.Read())
                {
                    // EmpName is built as FirstName, a space, then LastName. DBNull converts to an
                    // empty string in this concatenation, so a missing first name "Ann" with last
                    // name "Lee" gives " Lee", and both missing gives " ". RequestOn is CreatedOn
                    // reformatted as yyyy-MM-dd. A DBNull CreatedOn makes Convert.ToDateTime
                    // throw, which discards the whole page and returns null.
                    dt.Rows.Add(
                       reader["LeaveReqId"],
                       reader["EmpId"],
                       reader["Emp_Code"],
                       reader["FirstName"] + " " + reader["LastName"],
                       reader["LeaveId"],
                       reader["LeaveCode"],
                       reader["NAME"],
                       reader["FromDate"],
                       reader["Todate"],
                       reader["Days"],
                       reader["STATUS"],
                       Convert.ToDateTime(reader["CreatedOn"]).ToString("yyyy-MM-dd"),
                       reader["ImageName"],
                       reader["DOJ"],
                       reader["AdminStatus"],
                       reader["RoleName"],
                       reader["Branch_Name"],
                       reader["Department"]
                    );
                }
                reader.Close();

                DataView dv = new DataView(dt);
                // "LRId" resolves to the LRID column because DataTable column lookup falls back to
                // a case-insensitive match. The column is int, so ids 9 and 10 sort as 10, 9; as
                // text they would sort as 9, 10.
                dv.Sort = "LRId DESC";
                // ToTable copies the view's rows into a new DataTable in sorted order. The caller
                // gets that copy, not dt.
                return dv.ToTable();
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_PopulateLeaveRequest- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Lists job roles returned by spGetJRNotApprove as JRId/JRName pairs. The procedure takes
        /// no parameters. Failures return null with vErrorFlag and vErrorLog set.
        /// </summary>
        public DataTable GetJRNotApprove()
        {
            SqlConnection con = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                string StoredProcName = "";
            
                dt.Columns.Add("JRId");
                dt.Columns.Add("JRName");

                StoredProcName = "spGetJRNotApprove";
                con = objSql.OpenDatabaseConnection();
                // Null is passed as the parameter array because the procedure takes no inputs.
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, null);

                while (reader.Read())
                {
                    
                    // The reader's Id and RoleName become JRId and JRName. Both columns are
                    // string-typed, so the id arrives as text.
                    dt.Rows.Add(
                     reader["Id"],
                     reader["RoleName"]);
                }

                reader.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetJRNotApprove :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Returns a one-column table of the RequestBy values that spGetJRApprUser yields for the
        /// given user id. An empty table means no rows, and null means the call failed.
        /// </summary>
        public DataTable GetJRApprUser(int LUserId)
        {
            SqlConnection con = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                string StoredProcName = "";
                dt.Columns.Add("JRId");
                SqlParameter[] ObjSqlParams = new SqlParameter[1];
                StoredProcName = "spGetJRApprUser";

                ObjSqlParams[0] = new SqlParameter("@LUserId", SqlDbType.BigInt);
                ObjSqlParams[0].Value = LUserId;

                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, ObjSqlParams);

                while (reader.Read())
                {
                    // RequestBy values are stored under the column name JRId, so callers must read
                    // them through that name.
                    dt.Rows.Add(
                       reader["RequestBy"]
                       );
                }

                reader.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetJRApprUser :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        public DataTable PopulateLeaveRequestWithDefault(int vLRId, int vlimit, string vMode, string vSearchString, string vOrderCol, int vUserId, int ReqStatus, string JRXML )
        {
            SqlConnection con = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                SqlParameter[] ObjSqlParam = null;
                string spname = "";
                dt.Columns.Add("LRID", typeof(int));
                dt.Columns.Add("EmpId");
                dt.Columns.Add("EmpCode");
                dt.Columns.Add("EmpName");
                dt.Columns.Add("LeaveId");
                dt.Columns.Add("LeaveCode");
                dt.Columns.Add("LeaveName");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("Todate");
                dt.Columns.Add("Days");
                dt.Columns.Add("Status");
                dt.Columns.Add("RequestOn");
                dt.Columns.Add("Photo");
                dt.Columns.Add("DOJ");
                dt.Columns.Add("AdminStatus");
                dt.Columns.Add("Designation");
                dt.Columns.Add("Branch");
                dt.Columns.Add("Department");

                // Each handled mode sends the same parameters as its counterpart in
                // PopulateLeaveRequest, plus @JRXML as the last element.
                switch (vMode)
                {
                    case "Next":
                        {
                            spname = "spGetNextLeaveRequestWithDef";
                            ObjSqlParam = new SqlParameter[6];
                            ObjSqlParam[0] = new SqlParameter("@vLRId", SqlDbType.BigInt);
                            ObjSqlParam[0].Value = vLRId;

                            ObjSqlParam[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[1].Value = vOrderCol;

                            ObjSqlParam[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vlimit;

                            ObjSqlParam[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vUserId;

                            ObjSqlParam[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = ReqStatus;

                            // JRXML is sent as an xml-typed value, so the server must be able to
                            // parse it as XML. A parse failure comes back as an exception and a
                            // null return.
                            ObjSqlParam[5] = new SqlParameter("@JRXML", SqlDbType.Xml);
                            ObjSqlParam[5].Value = JRXML;

                            break;
                        }
                    
                    case "First":
                        {
                            spname = "spGetFirstLeaveRequestWithDef";
                            ObjSqlParam = new SqlParameter[5];

                            ObjSqlParam[0] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vOrderCol;

                            ObjSqlParam[1] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[1].Value = vlimit;

                            ObjSqlParam[2] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vUserId;

                            ObjSqlParam[3] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = ReqStatus;

                            ObjSqlParam[4] = new SqlParameter("@JRXML", SqlDbType.Xml);
                            ObjSqlParam[4].Value = JRXML;

                            break;
                        }
                    case "SFirst":
                        {
                            spname = "spSearchFirstLeaveRequestWithDef";
                            ObjSqlParam = new SqlParameter[6];

                            ObjSqlParam[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vSearchString;

                            ObjSqlParam[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[1].Value = vOrderCol;

                            ObjSqlParam[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[2].Value = vlimit;

                            ObjSqlParam[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vUserId;

                            ObjSqlParam[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = ReqStatus;

                            ObjSqlParam[5] = new SqlParameter("@JRXML", SqlDbType.Xml);
                            ObjSqlParam[5].Value = JRXML;
                            break;
                        }
                    
                    case "SNext":
                        {
                            spname = "spSearchNextLeaveRequestWithDef";
                            ObjSqlParam = new SqlParameter[7];

                            ObjSqlParam[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                            ObjSqlParam[0].Value = vSearchString;

                            ObjSqlParam[1] = new SqlParameter("@vLRId", SqlDbType.BigInt);
                            ObjSqlParam[1].Value = vLRId;

                            ObjSqlParam[2] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                            ObjSqlParam[2].Value = vOrderCol;

                            ObjSqlParam[3] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                            ObjSqlParam[3].Value = vlimit;

                            ObjSqlParam[4] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                            ObjSqlParam[4].Value = vUserId;

                            ObjSqlParam[5] = new SqlParameter("@vReqStatus", SqlDbType.BigInt);
                            ObjSqlParam[5].Value = ReqStatus;

                            ObjSqlParam[6] = new SqlParameter("@JRXML", SqlDbType.Xml);
                            ObjSqlParam[6].Value = JRXML;
                            break;
                        }
                    
                    // Modes not listed above leave spname empty and ObjSqlParam null, and these
                    // are passed to ExecuteReader unchanged.
                    default:
                        break;
                }
                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, spname, ObjSqlParam);

                while (reader.Read())
                {
                    // Uses the same column-by-position mapping as PopulateLeaveRequest, with the
                    // same EmpName concatenation. A DBNull CreatedOn also ends in a null return.
                    dt.Rows.Add(
                       reader["LeaveReqId"],
                       reader["EmpId"],
                       reader["Emp_Code"],
                       reader["FirstName"] + " " + reader["LastName"],
                       reader["LeaveId"],
                       reader["LeaveCode"],
                       reader["NAME"],
                       reader["FromDate"],
                       reader["Todate"],
                       reader["Days"],
                       reader["STATUS"],
                       Convert.ToDateTime(reader["CreatedOn"]).ToString("yyyy-MM-dd"),
                       reader["ImageName"],
                       reader["DOJ"],
                       reader["AdminStatus"],
                       reader["RoleName"],
                       reader["Branch_Name"],
                       reader["Department"]
                    );
                }
                reader.Close();

                DataView dv = new DataView(dt);
                // The case-insensitive lookup maps "LRId" to the int LRID column, so the sort is
                // numeric and descending.
                dv.Sort = "LRId DESC";
                return dv.ToTable();
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_PopulateLeaveRequestWithDefault :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Reads the leave rule settings from spGetLeaveRules into a table. Every row returned is
        /// kept, so callers that expect a single rule row must pick it themselves. Returns null
        /// with vErrorFlag and vErrorLog set on failure.
        /// </summary>
        public DataTable GetLeaveRules()
        {
            SqlConnection con = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                // StartDate stays untyped (string). The other six columns are int, so each value
                // must convert to int or Rows.Add throws and the method returns null. DBNull is
                // accepted because the columns allow nulls.
                dt.Columns.Add("StartDate");
                dt.Columns.Add("AutoIncrement").DataType = typeof(int);
                dt.Columns.Add("CFEnable").DataType = typeof(int);
                dt.Columns.Add("LeaveYear").DataType = typeof(int);
                dt.Columns.Add("AdminStatus").DataType = typeof(int);
                dt.Columns.Add("AccruedHoliday").DataType = typeof(int);
                dt.Columns.Add("ActualHoliday").DataType = typeof(int);
                string StoredProcName = "spGetLeaveRules";
                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, null);

                while (reader.Read())
                {
                    dt.Rows.Add(
                     reader["StartDate"],
                     reader["AutoIncrement"],
                     reader["CFEnable"],
                     reader["LeaveYear"],
                     reader["AdminStatus"],
                     reader["AccruedHoliday"],
                     reader["ActualHoliday"]
                     );
                }
                reader.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLeaveRules : " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        public DataTable GetLeaveAllocationDetails(int vEmpId, int vFlag=0)
        {
            SqlConnection con = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                
                dt.Columns.Add("Leave_Id");
                dt.Columns.Add("Name");
                dt.Columns.Add("Allocated_Days");
                dt.Columns.Add("Spent_Days");
                dt.Columns.Add("AvailableDays");
                dt.Columns.Add("Code");
                dt.Columns.Add("ColorCode");
                dt.Columns.Add("MyHoliday_Flag");
                dt.Columns.Add("Show_Allocated");
                string StoredProcName = "spGetLeaveAllocationDetails";

                // Both the employee id and vFlag are widened to BigInt.
                SqlParameter[] ObjSqlParams = new SqlParameter[2];
                ObjSqlParams[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjSqlParams[0].Value = vEmpId;
                ObjSqlParams[1] = new SqlParameter("@Flag", SqlDbType.BigInt);
                ObjSqlParams[1].Value = vFlag;

                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, ObjSqlParams);


                while (reader.Read())
                {
                    // The reader's Leave_id matches the table's Leave_Id because SqlDataReader
                    // name lookup falls back to case-insensitive matching. The MyHoliday_Flag
                    // column is filled from the reader column LeaveIncude.
                    dt.Rows.Add(
                        reader["Leave_id"],
                        reader["Name"],
                        reader["Allocated_Days"],
                        reader["Spent_Days"],
                        Convert.ToDouble(reader["Allocated_Days"]) - Convert.ToDouble(reader["Spent_Days"]),
                        reader["Code"],
                        reader["ColorCode"],
                        reader["LeaveIncude"],
                        reader["Show_Allocated"]
                        );
                }
                reader.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLeaveAllocationDetails :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Looks up an employee's job-role id and name for a given date and shift through
        /// spGetShiftInfoByJobRole. Emp_Id and JobRoleId are int columns, and RoleName is text.
        /// Returns null with vErrorFlag and vErrorLog set on failure.
        /// </summary>
        public DataTable GetEmpShiftJobRoleName(int vEmpId, DateTime vDate, int vShiftId)
        {
            SqlConnection con = null;
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                dt.Columns.Add("Emp_Id").DataType = typeof(int);
                dt.Columns.Add("JobRoleId").DataType=typeof(int);
                dt.Columns.Add("RoleName");
                string StoredProcName = "spGetShiftInfoByJobRole";

                SqlParameter[] ObjSqlParams = new SqlParameter[3];
                ObjSqlParams[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjSqlParams[0].Value = vEmpId;

                // vDate is formatted as yyyy-MM-dd before being handed to a DateTime parameter, so
                // its time of day is dropped. Any moment within a day selects the same date.
                ObjSqlParams[1] = new SqlParameter("@Date", SqlDbType.DateTime);
                ObjSqlParams[1].Value = vDate.ToString("yyyy-MM-dd");

                ObjSqlParams[2] = new SqlParameter("@ShiftId", SqlDbType.BigInt);
                ObjSqlParams[2].Value = vShiftId;

                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, ObjSqlParams);

                while (reader.Read())
                {
                    // Every row the procedure returns is kept. A shift matching more than one role
                    // therefore yields several rows.
                    dt.Rows.Add(
                        reader["Emp_Id"],
                        reader["JobRoleId"],
                        reader["RoleName"]
                        );
                }
                reader.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpShiftJobRoleName :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Returns the NI threshold and percentage records that spGetNICalculationsPeriodWise
        /// yields for a date range. All six columns are untyped, so the values arrive as text.
        /// Failure returns null and sets ErrorFlag and ErrorLog.
        /// </summary>
        public DataTable GetNIData(DateTime pFromDate, DateTime pToDate)
        {
            DataTable dtData = new DataTable();
            SqlConnection con = null;
            try
            {
                ClearErrors();
                dtData.Columns.Add("NIID");
                dtData.Columns.Add("NIThreshold");
                dtData.Columns.Add("NIPercent");
                dtData.Columns.Add("NIEffectiveDate");
                dtData.Columns.Add("ToDate");
                dtData.Columns.Add("Status");
                string StoredProcName = "spGetNICalculationsPeriodWise";

                SqlParameter[] ObjSqlParams = new SqlParameter[2];
                // Both bounds are cut to yyyy-MM-dd, so times on pFromDate and pToDate are ignored
                // and only whole dates are compared by the procedure.
                ObjSqlParams[0] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
                ObjSqlParams[0].Value = pFromDate.ToString("yyyy-MM-dd");

                ObjSqlParams[1] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
                ObjSqlParams[1].Value = pToDate.ToString("yyyy-MM-dd");

                con = objSql.OpenDatabaseConnection();
                SqlDataReader reader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StoredProcName, ObjSqlParams);

                while (reader.Read())
                {
                    // The reader's Id and EffectiveFrom are stored as NIID and NIEffectiveDate.
                    // The other names pass through unchanged.
                    dtData.Rows.Add(
                      reader["Id"],
                      reader["NIThreshold"],
                      reader["NIPercent"],
                      reader["EffectiveFrom"],
                      reader["ToDate"],
                      reader["Status"]);
                }
                reader.Close();
                return dtData;
            }
            catch (Exception ex)
            {
                // This method reports failure through ErrorFlag and ErrorLog. Callers checking
                // errors after it must read those members.
                ErrorFlag = true;
                ErrorLog = "DB_GetNIData :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Reads every break rule together with its age band from spGetBreakRulesWithAgeGroup. Ids,
        /// ages and hour bounds are int, Paid and UnPaid are double, and the four date bounds are
        /// DateTime. A value that can't convert to its column type makes Rows.Add throw, and the
        /// method returns null.
        /// </summary>
        public DataTable GetBreakRulesWithAgeGroup()
        {
            DataTable dtgrdData = new DataTable();
            SqlConnection con = null;
            try
            {
                ClearErrors();
                dtgrdData.Columns.Add("Id", typeof(int));
                dtgrdData.Columns.Add("AgeId", typeof(int));
                dtgrdData.Columns.Add("FromAge", typeof(int));
                dtgrdData.Columns.Add("ToAge", typeof(int));
                dtgrdData.Columns.Add("FromEmpHours", typeof(int));
                dtgrdData.Columns.Add("ToEmpHours", typeof(int));
                dtgrdData.Columns.Add("Paid", typeof(double));
                dtgrdData.Columns.Add("UnPaid", typeof(double));
                dtgrdData.Columns.Add("AgeFDate", typeof(DateTime));
                dtgrdData.Columns.Add("AgeTDate", typeof(DateTime));
                dtgrdData.Columns.Add("BreakFDate", typeof(DateTime));
                dtgrdData.Columns.Add("BreakTDate", typeof(DateTime));
                string StProcName = "spGetBreakRulesWithAgeGroup";
                
                con = objSql.OpenDatabaseConnection();
                SqlDataReader rReader = objSql.ExecuteReader(con, CommandType.StoredProcedure, StProcName, null);

                while (rReader.Read())
                {
                    // The reader's FromEmpHourWork and ToEmpHourWork become FromEmpHours and
                    // ToEmpHours. AgeFromDate, AgeToDate, BreakFromDate and BreakToDate become
                    // AgeFDate, AgeTDate, BreakFDate and BreakTDate.
                    dtgrdData.Rows.Add(rReader["Id"], rReader["AgeId"], rReader["FromAge"], rReader["ToAge"],
                         rReader["FromEmpHourWork"], rReader["ToEmpHourWork"],
                         rReader["Paid"], rReader["UnPaid"],
                         rReader["AgeFromDate"], rReader["AgeToDate"],
                         rReader["BreakFromDate"], rReader["BreakToDate"]);
                }
                rReader.Close();
                return dtgrdData;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "DB_GetBreakRulesWithAgeGroup :" + ex.Message;
                return null;

            }
            finally
            {
                objSql.CloseDatabaseConncetion(con);
            }
        }

        /// <summary>
        /// Returns the single value from spGetEmployeeContract as a double. It uses
        /// objSql.ExecuteScalar with a connection string, so no connection is held here and there
        /// is no finally block. Failures return 0 with ErrorFlag and ErrorLog set.
        /// </summary>
        public double GetEEmployeeContract(int vEmpId)
        {
            try
            {
                ClearErrors();
                string StoredProcName = "spGetEmployeeContract";

                SqlParameter[] ObjSqlParams = new SqlParameter[1];
                ObjSqlParams[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjSqlParams[0].Value = vEmpId;
                double vCH = Convert.ToDouble(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, StoredProcName, ObjSqlParams));
                return vCH;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "DB_GetEEmployeeContract :" + ex.Message;
                // A 0 here is indistinguishable from a genuine contract value of 0 unless
                // ErrorFlag is checked.
                return 0;
            }
            
        }

        #endregion
    }
}
