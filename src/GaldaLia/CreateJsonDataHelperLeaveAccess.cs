/*
 * Reads employee job roles, leave requests and balances, access rights and global settings from
 * SQL Server stored procedures, and returns them as DataTables or single integers. Each method
 * builds its own table schema, fills a SqlParameter array, opens a connection through objSql,
 * copies each reader row into the table by position, and hands the connection back to
 * objSql.CloseDatabaseConncetion in a finally block. The methods call ClearErrors before their
 * work and share the class's error flag and log. On any exception they record a method-tagged
 * message and return null, 0, -1 or a preset code instead of throwing, so callers must check both
 * the return value and the flag. Columns added without a type are string columns, so most values
 * reach callers as text, and several dates are pre-formatted as strings in a pattern that differs
 * between methods.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Core;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Returns the job-role and pay rows that spGetEmployeeJobRoles gives for one employee over
        /// a date range, newest role start first, or null on failure. An employee with no rows
        /// yields an empty table.
        /// </summary>
        public DataTable GetEmployeeJobRoles(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            // Unlike most methods here, the connection starts as an unopened object rather than
            // null, so the finally block always has an instance to pass to the close call.
            SqlConnection oConn = new SqlConnection();
            ClearErrors();
            DataTable oDataTable = new DataTable();
            // EmpId and JRFromDate are typed so the later sort compares real dates. The untyped
            // columns default to string, so values such as PayRate arrive as text.
            oDataTable.Columns.Add("EmpId", typeof(int));
            oDataTable.Columns.Add("JRFromDate", typeof(DateTime));
            oDataTable.Columns.Add("JRToDate");
            oDataTable.Columns.Add("PayRate");
            oDataTable.Columns.Add("PayPattern");
            oDataTable.Columns.Add("PayPatternId");
            oDataTable.Columns.Add("PayFromDate");
            oDataTable.Columns.Add("PayToDate");
            oDataTable.Columns.Add("ValidPay");
            oDataTable.Columns.Add("JobRoleId");
            oDataTable.Columns.Add("JobRoleName");
            // Flag is typed int and is filled from the PriFlag column, so a non-numeric PriFlag
            // makes Rows.Add throw and the whole call returns null.
            oDataTable.Columns.Add("Flag", typeof(int));
            oDataTable.Columns.Add("CostExclude");
            oDataTable.Columns.Add("IgnoreBreak");
            oDataTable.Columns.Add("ExcludeSchedule");
            oDataTable.Columns.Add("NightHrExclude");
            oDataTable.Columns.Add("isContractShow");
            SqlParameter[] Param = null;
            string ProName = "spGetEmployeeJobRoles";
            Param = new SqlParameter[3];
            Param[0] = new SqlParameter("@vEmpId", SqlDbType.Int);
            Param[0].Value = vEmpId;
            Param[1] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
            // The date is sent as a yyyy-MM-dd string into a DateTime parameter, so any time of
            // day in vFromDate or vToDate is dropped before the procedure sees it.
            Param[1].Value = vFromDate.ToString("yyyy-MM-dd");
            Param[2] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
            Param[2].Value = vToDate.ToString("yyyy-MM-dd");

            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure, ProName, Param);
                while (oSqlDataReader.Read())
                {
                    // Values are matched to columns by position, not by name, and several source
                    // names differ: Id fills EmpId, Pay_Pattern fills PayPattern, Designation_Id
                    // fills JobRoleId, PriFlag fills Flag and Sch_Total_Allow fills CostExclude.
                    // Reordering either list silently shifts data between columns.
                    oDataTable.Rows.Add(new object[] {                        
                        oSqlDataReader["Id"], oSqlDataReader["JRFromDate"], oSqlDataReader["JRToDate"],
                        oSqlDataReader["PayRate"], oSqlDataReader["Pay_Pattern"], oSqlDataReader["Pay_PatternID"],oSqlDataReader["PayFromDate"],oSqlDataReader["PayToDate"],
                            oSqlDataReader["ValidPay"],oSqlDataReader["Designation_Id"],oSqlDataReader["RoleName"],oSqlDataReader["PriFlag"],oSqlDataReader["Sch_Total_Allow"],oSqlDataReader["IgnoreBreak"],oSqlDataReader["ExcludeSchedule"],oSqlDataReader["NightHrExclude"],oSqlDataReader["isContractShow"]});
                }
                // The reader is closed before sorting. The connection itself stays open until the
                // finally block runs after the return value is built.
                oSqlDataReader.Close();
                // Sorting goes through a DataView because the reader order is whatever the
                // procedure returns. ToTable then copies the rows into a new table in view order.
                // For example, roles starting in March and January come back with March first.
                // Rows with a null JRFromDate sort last under DESC.
                DataView oDataView = new DataView(oDataTable);
                oDataView.Sort = "JRFromDate DESC";
                return oDataView.ToTable();
            }
            catch (Exception ex)
            {
                // Failure is reported through the error properties with a db_GetEmployeeJobRoles
                // tag, and null is returned instead of a partial table.
                this.ErrorFlag = true;
                this.ErrorLog = "db_GetEmployeeJobRoles# " + ex.Message;
                return null;
            }
            finally
            {
                // A finally block runs after both the return in try and the one in catch, so the
                // connection is closed on success and on failure.
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Returns each function row of one module for a role, with its access, add, edit and
        /// delete values, from spGetShowRoleFunction, or null on failure.
        /// </summary>
        public DataTable GetShowTimeFunctions(int vRoleId, int vModuleId)
        {
            DataTable objDT = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            objDT.Columns.Add("RoleId", typeof(int));
            objDT.Columns.Add("ModuleId", typeof(int));
            objDT.Columns.Add("ModuleName", typeof(string));
            objDT.Columns.Add("FunctionId", typeof(int));
            objDT.Columns.Add("FunctionName", typeof(string));
            objDT.Columns.Add("Access", typeof(string));
            objDT.Columns.Add("Add", typeof(string));
            objDT.Columns.Add("Edit", typeof(string));
            objDT.Columns.Add("Delete", typeof(string));
            // GetAclFixFunction calls the same procedure with the same parameters but keeps only
            // the three id columns.
            string ProName = "spGetShowRoleFunction";
            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlParameter[] objParam = new SqlParameter[2];
                // The int ids are sent as BigInt parameters. Widening from int loses nothing.
                objParam[0] = new SqlParameter("@vRoleId", SqlDbType.BigInt);
                objParam[0].Value = vRoleId;
                objParam[1] = new SqlParameter("@vModuleId", SqlDbType.BigInt);
                objParam[1].Value = vModuleId;
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    // RoleId, ModuleId and FunctionId are typed int, so a value that cannot
                    // convert makes Rows.Add throw and the method return null. Name fills
                    // FunctionName, and cAdd and cDelete fill Add and Delete, which are stored as
                    // strings.
                    objDT.Rows.Add(new object[] {
                        oSqlDataReader["RoleId"],
                        oSqlDataReader["ModuleId"],
                        oSqlDataReader["ModuleName"],
                        oSqlDataReader["FunctionId"],
                        oSqlDataReader["Name"],
                        oSqlDataReader["Access"],
                        oSqlDataReader["cAdd"],
                        oSqlDataReader["Edit"],
                        oSqlDataReader["cDelete"]
                    });
                }
                oSqlDataReader.Close();
                return objDT;
            }
            catch (Exception ex)
            {
                // The catch block sets the error state and returns null, so callers cannot tell a
                // failure from an empty role without checking the flag.
                vErrorFlag = true;
                vErrorLog = "db_ GetShowTimeFunctions" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Fetches one leave request by id through spRequestDetailById, with the employee's and the
        /// creator's names joined and the dates formatted, or null on failure.
        /// </summary>
        public DataTable RequestDetailById(int LReqId)
        {
            SqlConnection oSqlConn = null;
            ClearErrors();
            DataTable dtbl = new DataTable();
            dtbl.Columns.Add("LReqId");
            dtbl.Columns.Add("EmpId");
            dtbl.Columns.Add("EmpCode");
            dtbl.Columns.Add("EmpName");
            dtbl.Columns.Add("LeaveId");
            dtbl.Columns.Add("LeaveCode");
            dtbl.Columns.Add("LeaveName");
            dtbl.Columns.Add("FromDate");
            dtbl.Columns.Add("ToDate");
            dtbl.Columns.Add("Days");
            dtbl.Columns.Add("RequestOn");
            dtbl.Columns.Add("Status");
            dtbl.Columns.Add("CreatedBy");
            dtbl.Columns.Add("CrName");
            dtbl.Columns.Add("AdminStatus");

            string ProName = "spRequestDetailById";
            // The single id is sent as BigInt. An id with no match gives an empty table, not null.
            SqlParameter[] objParam = new SqlParameter[1];
            objParam[0] = new SqlParameter("@LReqId", SqlDbType.BigInt);
            objParam[0].Value = LReqId;

            try
            {
                oSqlConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    // Names are joined as object + " " + object. A DBNull part turns into empty
                    // text, so a missing LastName gives a value like "Ann " with a trailing space.
                    // FromDate and ToDate pass through Convert.ToDateTime, which throws on DBNull
                    // and sends the whole call to the catch. ActionDate only has ToString called
                    // on it, so its format follows the value's own ToString rather than
                    // yyyy-MM-dd.
                    dtbl.Rows.Add(new object[] {
                        oSqlDataReader["Id"],                        
                        oSqlDataReader["EmpID"],
                        oSqlDataReader["Emp_Code"],
                        (oSqlDataReader["FirstName"] +" "+ oSqlDataReader["LastName"]),
                        oSqlDataReader["LeaveId"],
                        oSqlDataReader["Code"],
                        oSqlDataReader["Name"],
                        Convert.ToDateTime(oSqlDataReader["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(oSqlDataReader["ToDate"]).ToString("yyyy-MM-dd"),
                        oSqlDataReader["Days"],
                        oSqlDataReader["ActionDate"].ToString(),
                        oSqlDataReader["Status"],
                        oSqlDataReader["CreatedBy"],
                        (oSqlDataReader["Fname"] + " " + oSqlDataReader["Lname"]),
                        oSqlDataReader["AdminStatus"],
                    });
                }
                oSqlDataReader.Close();
                // When the procedure returns several rows for the id, all of them are kept.
                // Callers reading a single request usually take Rows[0].
                return dtbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_RequestDetailById: " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }

        /// <summary>
        /// Lists the attendance and holiday lock periods that spCheckAttHoliLockBetPeriod reports
        /// for an employee within a date range, or null on failure.
        /// </summary>
        public DataTable CheckAttHoliLockBetPeriod(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            SqlConnection oSqlConn = null;
            ClearErrors();
            DataTable oTbl = new DataTable();
            oTbl.Columns.Add("BranchId");
            oTbl.Columns.Add("FromDate");
            oTbl.Columns.Add("ToDate");
            oTbl.Columns.Add("LockType");
            oTbl.Columns.Add("LockStatus");
            string ProName = "spCheckAttHoliLockBetPeriod";
            SqlParameter[] objParam = new SqlParameter[3];
            objParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
            objParam[0].Value = vEmpId;
            objParam[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
            // As in the other range queries, only the date part of each bound reaches the
            // procedure.
            objParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
            objParam[2] = new SqlParameter("@ToDate", SqlDbType.DateTime);
            objParam[2].Value = vToDate.ToString("yyyy-MM-dd");
            try
            {
                oSqlConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    // Lock dates are turned into yyyy-MM-dd strings, and a DBNull date throws into
                    // the catch. The source column Status is stored as LockStatus.
                    oTbl.Rows.Add(new object[] {
                        oSqlDataReader["BranchId"],
                        Convert.ToDateTime(oSqlDataReader["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(oSqlDataReader["ToDate"]).ToString("yyyy-MM-dd"),
                        oSqlDataReader["LockType"], 
                        oSqlDataReader["Status"],
                    });
                }
                oSqlDataReader.Close();
                return oTbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_CheckAttHoliLockBetPeriod :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }

        /// <summary>
        /// Returns an employee's leave requests in a date range with colour and leave name, keeping
        /// only the rows whose status is 1 or 3.
        /// </summary>
        public DataTable GetLeaveRequest(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {

            SqlConnection oSqlConn = null;
            ClearErrors();
            DataTable dtbl = new DataTable();
            dtbl.Columns.Add("EmpId");
            dtbl.Columns.Add("LeaveId");
            dtbl.Columns.Add("FromDate");
            dtbl.Columns.Add("ToDate");
            dtbl.Columns.Add("Days");
            dtbl.Columns.Add("Status");
            dtbl.Columns.Add("ColorCode");
            dtbl.Columns.Add("LeaveName");
            dtbl.Columns.Add("LeaveCode");
            string ProName = "spGetLeaveRequest";
            SqlParameter[] objParam = new SqlParameter[3];
            objParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
            objParam[0].Value = vEmpId;
            objParam[1] = new SqlParameter("@vFromDate", SqlDbType.DateTime);
            objParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
            objParam[2] = new SqlParameter("@vToDate", SqlDbType.DateTime);
            objParam[2].Value = vToDate.ToString("yyyy-MM-dd");

            try
            {
                oSqlConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    // Filtering happens in C# after the procedure returns, by comparing status
                    // text. A row with Status 2 is read and then discarded, and so is a status of
                    // 1 stored as "01", because the comparison is textual.
                    if (oSqlDataReader["Status"].ToString() == "1" || oSqlDataReader["Status"].ToString() == "3")
                    {
                        dtbl.Rows.Add(new object[] {
                            oSqlDataReader["EmpId"],
                            oSqlDataReader["LeaveId"],
                            Convert.ToDateTime(oSqlDataReader["FromDate"]).ToString("yyyy-MM-dd"),
                            Convert.ToDateTime(oSqlDataReader["ToDate"]).ToString("yyyy-MM-dd"),
                            oSqlDataReader["Days"], oSqlDataReader["Status"],oSqlDataReader["ColorCode"],
                            oSqlDataReader["Name"],oSqlDataReader["Code"]
                        });
                    }
                }
                oSqlDataReader.Close();
                // An empty table means nothing in the range had status 1 or 3. It does not mean
                // the procedure returned no rows.
                return dtbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetLeaveRequest :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }

        /// <summary>
        /// Reads one page of an employee's leave history, with pLimit rows per page. pMode chooses
        /// the first page or the page after the row whose id is pLastLeaveId.
        /// </summary>
        public DataTable GetEmpLeaveHistory(int pEmpId, int pLimit, string pMode, string pSearchString,string pOrderCol, int pLastLeaveId)
        {
            DataTable dtbl = new DataTable();
            SqlConnection oSqlConn = new SqlConnection();
            ClearErrors();
            dtbl.Columns.Add("Id");
            dtbl.Columns.Add("EmpId");
            dtbl.Columns.Add("LeaveName");
            dtbl.Columns.Add("LeaveCode");
            dtbl.Columns.Add("LeaveId");
            dtbl.Columns.Add("FromDate");
            dtbl.Columns.Add("ToDate");
            dtbl.Columns.Add("Days");
            dtbl.Columns.Add("Status");
            dtbl.Columns.Add("ActionBy");
            dtbl.Columns.Add("ActionDate");
            dtbl.Columns.Add("ActionStatus");
            dtbl.Columns.Add("ActionByName");
            dtbl.Columns.Add("ActionEmpCode");
            
            SqlParameter[] Param = null;
            string ProName = "";

            // The mode string picks both the procedure name and the parameter array, so it must
            // match "First" or "Next" exactly, case included.
            switch (pMode)
            {
                case "First":
                    ProName = "spGetFirstEmpLeaveHistory";
                    Param = new SqlParameter[3];
                    Param[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                    Param[0].Value = pEmpId;
                    Param[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                    Param[1].Value = pOrderCol;
                    Param[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                    Param[2].Value = pLimit;
                    break;
                // The Next page sends the same three parameters as First, plus a fourth that tells
                // the procedure where the previous page ended.
                case "Next":
                    ProName = "spGetNextEmpLeaveHistory";
                    Param = new SqlParameter[4];
                    Param[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                    Param[0].Value = pEmpId;
                    Param[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50);
                    Param[1].Value = pOrderCol;
                    Param[2] = new SqlParameter("@vLimit", SqlDbType.BigInt);
                    Param[2].Value = pLimit;
                    // pLastLeaveId is sent as @vLastReqId. Callers pass the Id of the last row of
                    // the page they already hold.
                    Param[3] = new SqlParameter("@vLastReqId", SqlDbType.BigInt);
                    Param[3].Value = pLastLeaveId;
                    break;
            }

            try
            {
                oSqlConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName, Param);
                while (oSqlDataReader.Read())
                {
                    // Dates here are formatted as dd/MM/yyyy, unlike the yyyy-MM-dd used elsewhere
                    // in this class. ActionDate is also converted, so a request with no action
                    // date throws and the whole page returns null. Emp_Code and the joined name
                    // are the action taker's details, matched by position to ActionEmpCode and
                    // ActionByName.
                    dtbl.Rows.Add(new object[] {
                        oSqlDataReader["Id"],
                        oSqlDataReader["EmpID"],
                        oSqlDataReader["Name"],
                        oSqlDataReader["Code"],
                        oSqlDataReader["LeaveId"],
                        Convert.ToDateTime(oSqlDataReader["FromDate"]).ToString("dd/MM/yyyy"),
                        Convert.ToDateTime(oSqlDataReader["ToDate"]).ToString("dd/MM/yyyy"),
                        oSqlDataReader["Days"],
                        oSqlDataReader["Status"],
                        oSqlDataReader["ActionBy"],
                        Convert.ToDateTime(oSqlDataReader["ActionDate"]).ToString("dd/MM/yyyy"),
                        oSqlDataReader["ActionStatus"],
                        (oSqlDataReader["FirstName"] +" "+ oSqlDataReader["LastName"]),
                        oSqlDataReader["Emp_Code"],
                        
                    });
                }
                oSqlDataReader.Close();
                return dtbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpLeaveHistory :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }

        /// <summary>
        /// Returns the integer that GetFunctionNameByAccess gives for a role and function name, or
        /// 0 when the call fails.
        /// </summary>
        public int GetAccessFunctinName(int vRoleId, string FunName)
        {
            ClearErrors();
            string ProName = "GetFunctionNameByAccess";
            SqlParameter[] Param = new SqlParameter[2];
            Param[0] = new SqlParameter("@RoleId", SqlDbType.BigInt);
            Param[0].Value = vRoleId;
            Param[1] = new SqlParameter("@FunctionName", SqlDbType.NVarChar, 50);
            Param[1].Value = FunName;
            try
            {
                // This call takes a connection string rather than an opened connection, so no
                // connection is held here and there is no finally block. Convert.ToInt32 turns a
                // null scalar into 0 and throws on DBNull or non-numeric text.
                int id = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure,
                    ProName, Param));
                return id;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetAccessFunctinName :" + ex.Message;
                // Because a null scalar also yields 0, a 0 result only means failure when the
                // error flag is set.
                return 0;
            }
        }

        /// <summary>
        /// Lists the modules that spGetAclFIXModules returns for a role as id and name pairs, or
        /// null on failure.
        /// </summary>
        public DataTable GetAclFIXModules(int vRoleId)
        {
            DataTable objDT = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            objDT.Columns.Add("ModuleId");
            objDT.Columns.Add("ModuleName");
            string ProName = "spGetAclFIXModules";
            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlParameter[] objParam = new SqlParameter[1];
                objParam[0] = new SqlParameter("@vRoleId", SqlDbType.BigInt);
                objParam[0].Value = vRoleId;
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    // The procedure's Name column is stored as ModuleName. Both columns are
                    // untyped, so ModuleId is held as a string.
                    objDT.Rows.Add(new object[] {
                        oSqlDataReader["ModuleId"],
                        oSqlDataReader["Name"]                        
                    });
                }
                oSqlDataReader.Close();
                return objDT;

            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetAclFIXModules :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Returns only the role, module and function ids from spGetShowRoleFunction, stored as
        /// strings, for callers that need membership without the access flags.
        /// </summary>
        public DataTable GetAclFixFunction(int vRoleId, int vModuleId)
        {
            DataTable objDT = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            objDT.Columns.Add("RoleId");
            objDT.Columns.Add("ModuleId");
            objDT.Columns.Add("FunctionId");
            // This is the same procedure as GetShowTimeFunctions, so any change to its result
            // columns affects both methods.
            string ProName = "spGetShowRoleFunction"; 
            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlParameter[] objParam = new SqlParameter[2];
                objParam[0] = new SqlParameter("@vRoleId", SqlDbType.BigInt);
                objParam[0].Value = vRoleId;
                objParam[1] = new SqlParameter("@vModuleId", SqlDbType.BigInt);
                objParam[1].Value = vModuleId;
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    objDT.Rows.Add(new object[] {
                        oSqlDataReader["RoleId"],
                        oSqlDataReader["ModuleId"],
                        oSqlDataReader["FunctionId"]
                    });
                }
                oSqlDataReader.Close();
                return objDT;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetAclFixFunction" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Returns an employee's balance for one leave type, with allocated, spent and remaining
        /// days, or null on failure.
        /// </summary>
        public DataTable GetEmpLeaveByLId(int vEmpId, int vLeaveId)
        {
            DataTable objDT = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            objDT.Columns.Add("EmpID");
            objDT.Columns.Add("EmpName");
            objDT.Columns.Add("EmpCode");
            objDT.Columns.Add("LeaveId");
            objDT.Columns.Add("LeaveCode");
            objDT.Columns.Add("LeaveName");
            objDT.Columns.Add("AllocatedDays");
            objDT.Columns.Add("SpentDays");
            objDT.Columns.Add("AvailableDays");

            string ProName = "spGetEmpLeaveByLId";
            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlParameter[] objParam = new SqlParameter[2];
                objParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                objParam[0].Value = vEmpId;
                objParam[1] = new SqlParameter("@LeaveId", SqlDbType.BigInt);
                objParam[1].Value = vLeaveId;
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    objDT.Rows.Add(new object[] {
                        oSqlDataReader["Id"],
                        (oSqlDataReader["FirstName"] + " " + oSqlDataReader["LastName"] ),
                        oSqlDataReader["Emp_Code"],
                        oSqlDataReader["Leave_id"],
                        oSqlDataReader["Code"],
                        oSqlDataReader["Name"],
                        oSqlDataReader["Allocated_Days"],
                        oSqlDataReader["Spent_Days"],
                        (Convert.ToDouble(oSqlDataReader["Allocated_Days"])) - (Convert.ToDouble(oSqlDataReader["Spent_Days"]))
                    });

                }
                oSqlDataReader.Close();
                return objDT;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpLeaveByLId :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Returns the stored fields of one leave request, including dates, remarks, request and
        /// action dates and status, or null on failure.
        /// </summary>
        public DataTable GetLeaveReqData(int vLeaveReqId)
        {
            DataTable objDt = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            objDt.Columns.Add("LeaveId");
            objDt.Columns.Add("FromDate");
            objDt.Columns.Add("ToDate");
            objDt.Columns.Add("Days");
            objDt.Columns.Add("Remarks");
            objDt.Columns.Add("RequestOn");
            objDt.Columns.Add("ApprovedOn");
            objDt.Columns.Add("STATUS");
            string ProName = "spGetLeaveReqData"; 
            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlParameter[] objParam = new SqlParameter[1];
                objParam[0] = new SqlParameter("@vLeaveReqId", SqlDbType.BigInt);
                objParam[0].Value = vLeaveReqId;
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure, ProName, objParam);
                while (oSqlDataReader.Read())
                {
                    // Values are copied without any formatting. Because the columns are untyped,
                    // dates become strings through the default conversion, not through the
                    // yyyy-MM-dd pattern used by RequestDetailById. ActionRemarks fills Remarks
                    // and CreatedOn fills RequestOn.
                    objDt.Rows.Add(new object[] {
                        oSqlDataReader["LeaveId"],
                        oSqlDataReader["FromDate"], oSqlDataReader["ToDate"], oSqlDataReader["Days"], oSqlDataReader["ActionRemarks"], oSqlDataReader["CreatedOn"], oSqlDataReader["ActionDate"], oSqlDataReader["STATUS"]
                    });
                }
                oSqlDataReader.Close();
                return objDt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLeaveReqData : " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Returns the branch id that spGetBranchOfEmployee gives for an employee, or 0 on failure.
        /// </summary>
        public int GetBranchOfEmployee(int vEmpId)
        {
            ClearErrors();
            int iBrId = 0;
            string ProName = "spGetBranchOfEmployee";
            try
            {
                SqlParameter[] Param = new SqlParameter[1];
                Param[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                Param[0].Value = vEmpId;
                // As in GetAccessFunctinName, a null scalar converts to 0, so 0 is returned both
                // for no branch and for a failure. Only the error flag tells them apart.
                iBrId = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, ProName, Param));
                return iBrId;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetBranchOfEmployee : " + ex.Message;
                // iBrId is still 0 here unless the conversion succeeded and only the return itself
                // failed, so the failure value is effectively 0.
                return iBrId;
            }
        }

        /// <summary>
        /// Reports whether spCheckHolidayLockStatus finds any row for a branch, date range and
        /// status: 1 if it does, 0 if not, and -1 on failure.
        /// </summary>
        public int CheckHolidayLockStatus(int vBranchId, DateTime vFromDate, DateTime vToDate, int vStatus)
        {
            SqlConnection oSqlConn = null;
            ClearErrors();
            int HoiLock;
            string ProName = "spCheckHolidayLockStatus";

            try
            {
                // The parameters are built inside the try here, so any error while building them
                // is also caught and turned into -1.
                SqlParameter[] objParam = new SqlParameter[4];
                objParam[0] = new SqlParameter("@vBranchId", SqlDbType.BigInt);
                objParam[0].Value = vBranchId;
                objParam[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                objParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
                objParam[2] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                objParam[2].Value = vToDate.ToString("yyyy-MM-dd");
                objParam[3] = new SqlParameter("@vStatus", SqlDbType.TinyInt);
                objParam[3].Value = vStatus;
                oSqlConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName, objParam);
                // HasRows is checked without calling Read, so only the presence of a row counts.
                // What the rows contain is never examined.
                if (oSqlDataReader.HasRows)
                {
                    HoiLock = 1;
                }
                else
                {
                    HoiLock = 0;
                }
                oSqlDataReader.Close();
                return HoiLock;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_CheckHolidayLockStatus:" + ex.Message;
                // -1 cannot come from the procedure path, because that path yields only 0 or 1, so
                // it marks a failure on its own.
                return -1;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }
        
        /// <summary>
        /// Returns the status code that spGetLeaveReqStatus gives for a request belonging to an
        /// employee.
        /// </summary>
        public int GetLeaveReqStatus(int vLeaveReqId, int vEmpId)
        {
            ClearErrors();
            // The preset 101 is what the caller receives when the scalar call or the conversion
            // throws. A null scalar, by contrast, converts to 0.
            int iLevReqStatus = 101;
            string ProName = "spGetLeaveReqStatus";
            SqlParameter[] Param = new SqlParameter[2];

            Param[0] = new SqlParameter("@LeaveReqId", SqlDbType.BigInt);
            Param[0].Value = vLeaveReqId;
            Param[1] = new SqlParameter("@EmpId", SqlDbType.BigInt);
            Param[1].Value = vEmpId;

            try
            {
                // Like the other scalar lookups, this passes a connection string, so there is no
                // connection to close afterwards.
                iLevReqStatus = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, ProName, Param));
                return iLevReqStatus;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetLeaveReqStatus :" + ex.Message;
                return iLevReqStatus;
            }
        }

        /// <summary>
        /// Looks up an employee by code and password through GetEmpRoleAndDetails and returns their
        /// id, role, forgot flag, name and code. An empty table means no row matched.
        /// </summary>
        public DataTable GetEmpRole(string vEmpCode, string vPassword)
        {
            SqlConnection oSqlConn = new SqlConnection();
            ClearErrors();
            DataTable dtbl = new DataTable();
            dtbl.Columns.Add("Emp_Id",typeof(int));
            dtbl.Columns.Add("Role_Id",typeof(int));
            dtbl.Columns.Add("Forgot_Flag");
            dtbl.Columns.Add("EmpName");
            dtbl.Columns.Add("EmpCode");
            string ProName = "GetEmpRoleAndDetails";
            try
            {
                oSqlConn = objSql.OpenDatabaseConnection();
                SqlParameter[] Param = new SqlParameter[2];
                // Both values are sent as NVarChar(50) parameters, so longer input is truncated to
                // 50 characters by the parameter size.
                Param[0] = new SqlParameter("@EmpCode", SqlDbType.NVarChar, 50);
                Param[0].Value = vEmpCode;
                Param[1] = new SqlParameter("@Password", SqlDbType.NVarChar, 50);
                Param[1].Value = vPassword;
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName, Param);
                while (oSqlDataReader.Read())
                {
                    // Emp_Id and Role_Id go through Convert.ToInt32 into int columns, so a DBNull
                    // in either throws and the method returns null instead of a row. The source
                    // column Forgot_flag has a lowercase f.
                    dtbl.Rows.Add(new object[] {
                        Convert.ToInt32(oSqlDataReader["Emp_Id"]),
                        Convert.ToInt32(oSqlDataReader["Role_Id"]),
                        oSqlDataReader["Forgot_flag"],
                        oSqlDataReader["EmpName"],
                        oSqlDataReader["Emp_Code"]
                    });
                }
                oSqlDataReader.Close();
                return dtbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpRole:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }

        /// <summary>
        /// Returns every relationship option from spGetRelationship as id and name pairs, or null
        /// on failure.
        /// </summary>
        public DataTable GetRelationShipStatus(int vEmpId)
        {
            SqlConnection oSqlConn = new SqlConnection();
            ClearErrors();
            DataTable dtbl = new DataTable();
            dtbl.Columns.Add("Id");
            dtbl.Columns.Add("Name");
            string ProName = "spGetRelationship";
            try
            {
                oSqlConn = objSql.OpenDatabaseConnection();
                // This uses the ExecuteReader overload without parameters, so the procedure
                // receives no input and vEmpId does not reach it.
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oSqlConn, CommandType.StoredProcedure, ProName);
                while (oSqlDataReader.Read())
                {
                    // Id is converted to int but stored in an untyped, and therefore string,
                    // column. Convert.ToString turns a DBNull name into empty text.
                    dtbl.Rows.Add(new object[] {
                        Convert.ToInt32(oSqlDataReader["Id"]),
                        Convert.ToString(oSqlDataReader["Relationship"])
                    });
                }
                oSqlDataReader.Close();
                return dtbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // The log text uses the tag db_GetEmpHrInfo, so failures from this method appear
                // under that name in the error log.
                vErrorLog = "db_GetEmpHrInfo:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oSqlConn);
            }
        }

        /// <summary>
        /// Returns the access, add, edit, delete and view values of one tab for a user from
        /// spGetTabAccessDetails, with each stored as int, or null on failure.
        /// </summary>
        public DataTable GetTabAccessDetails(string pTab, int pUserId)
        {
            DataTable objDT = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            // DataType is set right after Add, while the table holds no rows, which is the only
            // point at which a column's type can be changed.
            objDT.Columns.Add("Access").DataType = typeof(int);
            objDT.Columns.Add("IsAdd").DataType = typeof(int);
            objDT.Columns.Add("IsEdit").DataType = typeof(int);
            objDT.Columns.Add("IsDelete").DataType = typeof(int);
            objDT.Columns.Add("IsView").DataType = typeof(int);
            string ProName = "spGetTabAccessDetails";
            try
            {
                SqlParameter[] Param = new SqlParameter[2];
                // The VarChar parameter is given no size, so the size is taken from the value's
                // length when the command runs.
                Param[0] = new SqlParameter("@TabName", SqlDbType.VarChar);
                Param[0].Value = pTab;
                Param[1] = new SqlParameter("@UserId", SqlDbType.BigInt);
                Param[1].Value = pUserId;
                oConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure,
                    ProName, Param);
                while (oSqlDataReader.Read())
                {
                    // Reader columns cadd, edit, cdelete and cview fill IsAdd, IsEdit, IsDelete
                    // and IsView by position. A value that cannot convert to int throws and the
                    // call returns null.
                    objDT.Rows.Add(new object[] {
                        oSqlDataReader["Access"],
                        oSqlDataReader["cadd"],          
                        oSqlDataReader["edit"],
                        oSqlDataReader["cdelete"],
                        oSqlDataReader["cview"] 
                    }); 
                }
                oSqlDataReader.Close();
                return objDT;       
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                // The tag db_GetEmployeeDOL# is written for failures here, so this method's errors
                // are logged under that name.
                ErrorLog = "db_GetEmployeeDOL# " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }

        /// <summary>
        /// Reads the global employee feature switches from spGetEmployeeSetting as int columns. The
        /// procedure is normally expected to return a single row, which callers read as Rows[0].
        /// </summary>
        public DataTable GetEmployeeSettings()
        {
            DataTable objDT = new DataTable();
            SqlConnection oConn = null;
            ClearErrors();
            objDT.Columns.Add("CSPOn").DataType = typeof(int);
            objDT.Columns.Add("HolidayOn").DataType = typeof(int);
            objDT.Columns.Add("AutoDUIDOn").DataType = typeof(int);
            objDT.Columns.Add("AuxBrOn").DataType = typeof(int);
            objDT.Columns.Add("MyDetails").DataType = typeof(int);
            string ProName = "spGetEmployeeSetting";
            try
            {
                oConn = objSql.OpenDatabaseConnection();
                SqlDataReader oSqlDataReader = objSql.ExecuteReader(oConn, CommandType.StoredProcedure,
                    ProName);
                while (oSqlDataReader.Read())
                {
                    // AuxBranchOn from the procedure fills the AuxBrOn column. If several rows
                    // come back, all are kept in reader order.
                    objDT.Rows.Add(new object[] {
                        oSqlDataReader["CSPOn"],
                        oSqlDataReader["HolidayOn"],          
                        oSqlDataReader["AutoDUIDOn"],
                        oSqlDataReader["AuxBranchOn"],
                        oSqlDataReader["MyDetails"],

                    }); 
                }
                oSqlDataReader.Close();
                return objDT;       
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                // The tag db_GetEmployeeDOL# is reused here, so a logged failure does not show
                // which of the two methods produced it.
                ErrorLog = "db_GetEmployeeDOL# " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(oConn);
            }
        }
    }
}
