/*
 * Reads and writes payroll data through stored procedures: employee lists for attendance hours and
 * payroll hours, pay calendar periods, branch details, pay element ids, process status, and
 * employee payment or deduction lines. Each method calls ClearErrors, runs one stored procedure
 * through objSql, and then either copies reader rows by position into a DataTable it builds itself
 * or converts a single scalar value. Exceptions are not rethrown. The catch sets the shared
 * vErrorFlag, writes a message tagged with the method to vErrorLog, and returns null, 0, -1 or
 * false. Callers must check the flag, because some of those return values can also be ordinary
 * results. Reader methods open a connection with OpenDatabaseConnection and pass it to
 * CloseDatabaseConncetion in finally, while scalar and non-query calls pass objSql.connString()
 * instead.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Returns one page of employees for attendance-hour screens, sorted by EmpId, or null with
        /// vErrorLog set. vMode picks the procedure. "First" and "SFirst" start a listing, "Next"
        /// and "SNext" also send vEmpId, and the two S variants add vSearchString. Every variant
        /// sends the branch, the job-role XML, the row limit and the date range.
        /// </summary>
        public DataTable GetAttendanceHoursEmpMix(string vBranchId, int vEmpId, int vlimit, string vMode, String vSearchString, string vOrderCol, int vStatus, String vFltrBranchId, string JobRoleXML, DateTime vFromDate, DateTime vToDate)
        {
            // Starts as a real object, so finally has a non-null connection to pass on even if
            // OpenDatabaseConnection throws before the assignment below.
            SqlConnection conn = new SqlConnection();
            try
            {
                ClearErrors();
                String strSp = "";

                // The column order here is the positional order that Rows.Add relies on in the
                // read loop. Adding, removing or reordering a column means changing that call in
                // step. Columns added without a type, such as BranchCode and JoiningDate, default
                // to string.
                DataTable dt = new DataTable();
                dt.Columns.Add("EmpId", typeof(int));
                dt.Columns.Add("FirstName", typeof(string));
                dt.Columns.Add("LastName", typeof(string));
                dt.Columns.Add("EmpCode", typeof(string));
                dt.Columns.Add("BranchId", typeof(int));
                dt.Columns.Add("BranchName", typeof(string));
                dt.Columns.Add("RegionId", typeof(int));
                dt.Columns.Add("RegionName", typeof(string));
                dt.Columns.Add("BranchCode");
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("JoiningDate");
                dt.Columns.Add("Photo", typeof(string));
                dt.Columns.Add("Designation", typeof(string));
                dt.Columns.Add("DesignationId", typeof(int));
                dt.Columns.Add("DeptName", typeof(string));
                dt.Columns.Add("DeptId", typeof(int));

                //define parameters used in search query
                SqlParameter[] objParam = null;

                // String matching is exact and case-sensitive, so "next" or "FIRST" matches none
                // of the four cases and no procedure name is set.
                switch (vMode)
                {
                    case "Next":
                        strSp = "spGetNextAttendanceHoursEmpMix_Mob";
                        objParam = new SqlParameter[6];
                        // vBranchId is a string bound to a SmallInt parameter, so it is converted
                        // to a number only when the command runs. A non-numeric value, or one
                        // above 32767, fails there and ends in the catch.
                        objParam[0] = new SqlParameter("@vBranchId", System.Data.SqlDbType.SmallInt);
                        objParam[0].Value = vBranchId;
                        objParam[1] = new SqlParameter("@JobRoleXML", System.Data.SqlDbType.Xml);
                        objParam[1].Value = JobRoleXML;
                        objParam[2] = new SqlParameter("@vLimit", System.Data.SqlDbType.Int);
                        objParam[2].Value = vlimit;
                        objParam[3] = new SqlParameter("@vStartDate", System.Data.SqlDbType.DateTime);
                        // The "yyyy-MM-dd" format drops the time of day. For example, a vToDate at
                        // 17:30 is sent as midnight at the start of that day, so the procedure
                        // only ever sees whole dates.
                        objParam[3].Value = vFromDate.ToString("yyyy-MM-dd");
                        objParam[4] = new SqlParameter("@vEndDate", System.Data.SqlDbType.DateTime);
                        objParam[4].Value = vToDate.ToString("yyyy-MM-dd");
                        // The Next variants add the employee id, which the First variants do not
                        // send. It is bound as BigInt even though the C# value is an int.
                        objParam[5] = new SqlParameter("@vEmpId", System.Data.SqlDbType.BigInt);
                        objParam[5].Value = vEmpId;
                        break;

                    case "First":
                        strSp = "spGetFirstAttendanceHoursEmpMix_Mob";
                        objParam = new SqlParameter[5];
                        objParam[0] = new SqlParameter("@vBranchId", System.Data.SqlDbType.SmallInt);
                        objParam[0].Value = vBranchId;
                        objParam[1] = new SqlParameter("@JobRoleXML", System.Data.SqlDbType.Xml);
                        objParam[1].Value = JobRoleXML;
                        objParam[2] = new SqlParameter("@vLimit", System.Data.SqlDbType.Int);
                        objParam[2].Value = vlimit;
                        objParam[3] = new SqlParameter("@vStartDate", System.Data.SqlDbType.DateTime);
                        objParam[3].Value = vFromDate.ToString("yyyy-MM-dd");
                        objParam[4] = new SqlParameter("@vEndDate", System.Data.SqlDbType.DateTime);
                        objParam[4].Value = vToDate.ToString("yyyy-MM-dd");
                        break;

                    case "SFirst":
                        strSp = "spGetSearchFirstAttendanceHoursEmpMix_Mob";
                        objParam = new SqlParameter[6];
                        objParam[0] = new SqlParameter("@vBranchId", System.Data.SqlDbType.SmallInt);
                        objParam[0].Value = vBranchId;
                        objParam[1] = new SqlParameter("@JobRoleXML", System.Data.SqlDbType.Xml);
                        objParam[1].Value = JobRoleXML;
                        objParam[2] = new SqlParameter("@vLimit", System.Data.SqlDbType.Int);
                        objParam[2].Value = vlimit;
                        objParam[3] = new SqlParameter("@vStartDate", System.Data.SqlDbType.DateTime);
                        objParam[3].Value = vFromDate.ToString("yyyy-MM-dd");
                        objParam[4] = new SqlParameter("@vEndDate", System.Data.SqlDbType.DateTime);
                        objParam[4].Value = vToDate.ToString("yyyy-MM-dd");
                        // The size of 50 caps the search text, so longer input is truncated to its
                        // first 50 characters when it is sent.
                        objParam[5] = new SqlParameter("@vSearchString", System.Data.SqlDbType.NVarChar, 50);
                        objParam[5].Value = vSearchString;
                        break;

                    case "SNext":
                        strSp = "spGetSearchNextAttendanceHoursEmpMix_Mob";
                        objParam = new SqlParameter[7];
                        objParam[0] = new SqlParameter("@vBranchId", System.Data.SqlDbType.SmallInt);
                        objParam[0].Value = vBranchId;
                        objParam[1] = new SqlParameter("@JobRoleXML", System.Data.SqlDbType.Xml);
                        objParam[1].Value = JobRoleXML;
                        objParam[2] = new SqlParameter("@vLimit", System.Data.SqlDbType.Int);
                        objParam[2].Value = vlimit;
                        objParam[3] = new SqlParameter("@vStartDate", System.Data.SqlDbType.DateTime);
                        objParam[3].Value = vFromDate.ToString("yyyy-MM-dd");
                        objParam[4] = new SqlParameter("@vEndDate", System.Data.SqlDbType.DateTime);
                        objParam[4].Value = vToDate.ToString("yyyy-MM-dd");
                        objParam[5] = new SqlParameter("@vEmpId", System.Data.SqlDbType.BigInt);
                        objParam[5].Value = vEmpId;
                        objParam[6] = new SqlParameter("@vSearchString", System.Data.SqlDbType.NVarChar, 50);
                        objParam[6].Value = vSearchString;
                        break;
                }
                // The connection is opened only after the parameters are built, so building them
                // does not hold a connection open.
                conn = objSql.OpenDatabaseConnection();
                SqlDataReader rdr = objSql.ExecuteReader(conn, CommandType.StoredProcedure, strSp, objParam);
                while (rdr.Read())
                {
                    // DBNull.ToString() gives an empty string, so a null LastName leaves a
                    // trailing space. For example, "Ann" plus " " plus "" gives "Ann ".
                    string fullName = rdr["FirstName"].ToString() + " " + rdr["LastName"].ToString();
                    // Convert.ToInt32 on Id, BranchId and Region_Id throws on DBNull. One such row
                    // aborts the whole call into the catch and returns null instead of skipping
                    // the row. The other values are converted by the typed columns as they are
                    // added. Reader names differ from table names, for example Emp_Code to
                    // EmpCode, DOJ to JoiningDate and RoleName to Designation.
                    dt.Rows.Add(Convert.ToInt32(rdr["Id"]), rdr["FirstName"], rdr["LastName"], rdr["Emp_Code"], Convert.ToInt32(rdr["BranchId"]), rdr["Branch_Name"], Convert.ToInt32(rdr["Region_Id"]), rdr["RegionName"], rdr["Branch_Code"], fullName, rdr["DOJ"], rdr["ImageName"], rdr["RoleName"], rdr["Designation_Id"], rdr["Department"], rdr["DepartmentId"]);
                }
                rdr.Close();

                // Sorting a DataView and calling ToTable builds a new table in ascending EmpId
                // order, whatever order the procedure used. For example, ids 42, 7 and 19 come
                // back as 7, 19 and 42.
                DataView dv = new DataView(dt);
                dv.Sort = "EmpId";
                return dv.ToTable();
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // The prefix identifies which method failed, because every method writes to the
                // same vErrorLog.
                vErrorLog = "db_GetAttendanceHoursEmpMix- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(conn);
            }
        }

        // List of Employees whose payroll need to be calculated
        public DataTable GetEmpPayrollHours(String vStatus, int vlimit, String vMode, String vSearchString, int vUserId, int vBranchId, DateTime vFromDate, 
            int vPeriodId, int pMW, int pPageNo, DateTime vToDate, int pTaxYear)
        {
            // Only "First" and "SFirst" are accepted. Any other vMode throws inside the try, so
            // the call returns null with the rejected mode text in vErrorLog. objDR is declared
            // outside the try so that finally can close it.
            SqlConnection vConn = new SqlConnection();
            SqlDataReader objDR = null;
            try
            {
                ClearErrors();

                // The eight hour and amount columns are typed double. Columns added without a
                // type, from PayPattern onward, hold strings. Callers reading PayRate or OTPayRate
                // get text and must parse it.
                DataTable dt = new DataTable();
                dt.Columns.Add("Id", typeof(int));
                dt.Columns.Add("Emp_Code", typeof(string));
                dt.Columns.Add("EmployeeName", typeof(string));
                dt.Columns.Add("ActivatedOn", typeof(DateTime));
                dt.Columns.Add("RoleName", typeof(string));
                dt.Columns.Add("JobRoleId", typeof(int));
                dt.Columns.Add("Basic_Hr", typeof(double));
                dt.Columns.Add("OT_Hr", typeof(double));
                dt.Columns.Add("Holiday_Hr", typeof(double));
                dt.Columns.Add("Premium_Hr", typeof(double));
                dt.Columns.Add("Basic_Amt", typeof(double));
                dt.Columns.Add("OT_Amt", typeof(double));
                dt.Columns.Add("Holiday_Amt", typeof(double));
                dt.Columns.Add("Premium_Amt", typeof(double));
                dt.Columns.Add("PayPattern");
                dt.Columns.Add("PayPatternId");
                dt.Columns.Add("PeriodId");
                dt.Columns.Add("WeekNo");
                dt.Columns.Add("MonthNo");
                dt.Columns.Add("ContractHours");
                dt.Columns.Add("PayRate");
                dt.Columns.Add("FixHour");
                dt.Columns.Add("OTStatus");
                dt.Columns.Add("OTPayRate");
                dt.Columns.Add("HolidayPayRate");
                dt.Columns.Add("WeekNoDI");

                SqlParameter[] objParam = null;
                String strSp = "";

                switch (vMode)
                {
                    case "First":
                        strSp = "spGetFirstEmpPayrollHours";
                        objParam = new SqlParameter[10];
                        objParam[0] = new SqlParameter("@vStatus", System.Data.SqlDbType.NVarChar, 50);
                        objParam[0].Value = vStatus;
                        objParam[1] = new SqlParameter("@vBranchId", System.Data.SqlDbType.BigInt);
                        objParam[1].Value = vBranchId;
                        objParam[2] = new SqlParameter("@vLimit", System.Data.SqlDbType.BigInt);
                        objParam[2].Value = vlimit;
                        objParam[3] = new SqlParameter("@FromDate", System.Data.SqlDbType.DateTime);
                        // Unlike the attendance method, this format keeps hours, minutes and
                        // seconds, so the time part of vFromDate reaches the procedure.
                        objParam[3].Value = vFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                        objParam[4] = new SqlParameter("@PeriodId", System.Data.SqlDbType.Int);
                        objParam[4].Value = vPeriodId;
                        objParam[5] = new SqlParameter("@vUserId", System.Data.SqlDbType.Int);
                        objParam[5].Value = vUserId;
                        objParam[6] = new SqlParameter("@vMW", SqlDbType.Int);
                        objParam[6].Value = pMW;
                        objParam[7] = new SqlParameter("@vPageNo", SqlDbType.Int);
                        objParam[7].Value = pPageNo;
                        objParam[8] = new SqlParameter("@ToDate", System.Data.SqlDbType.DateTime);
                        objParam[8].Value = vToDate.ToString("yyyy-MM-dd HH:mm:ss");
                        // The tax year goes as BigInt here. The SFirst branch binds the same int
                        // as NVarChar, so it arrives there as its text form.
                        objParam[9] = new SqlParameter("@TaxYear", System.Data.SqlDbType.BigInt);
                        objParam[9].Value = pTaxYear;
                        break;

                    case "SFirst":
                        strSp = "spGetSearchFirstEmployeePayrollHours";
                        objParam = new SqlParameter[11];
                        objParam[0] = new SqlParameter("@vStatus", System.Data.SqlDbType.NVarChar, 50);
                        objParam[0].Value = vStatus;
                        objParam[1] = new SqlParameter("@vBranchId", System.Data.SqlDbType.BigInt);
                        objParam[1].Value = vBranchId;
                        objParam[2] = new SqlParameter("@vLimit", System.Data.SqlDbType.BigInt);
                        objParam[2].Value = vlimit;
                        objParam[3] = new SqlParameter("@FromDate", System.Data.SqlDbType.DateTime);
                        objParam[3].Value = vFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                        objParam[4] = new SqlParameter("@PeriodId", System.Data.SqlDbType.Int);
                        objParam[4].Value = vPeriodId;
                        objParam[5] = new SqlParameter("@vUserId", System.Data.SqlDbType.Int);
                        objParam[5].Value = vUserId;
                        objParam[6] = new SqlParameter("@vMW", SqlDbType.Int);
                        objParam[6].Value = pMW;
                        objParam[7] = new SqlParameter("@vPageNo", SqlDbType.Int);
                        objParam[7].Value = pPageNo;
                        // The search text is capped at 50 characters by the parameter size.
                        // Anything longer is truncated when sent.
                        objParam[8] = new SqlParameter("@vSearchString", System.Data.SqlDbType.NVarChar, 50);
                        objParam[8].Value = vSearchString;
                        objParam[9] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                        objParam[9].Value = vToDate.ToString("yyyy-MM-dd HH:mm:ss");
                        objParam[10] = new SqlParameter("@TaxYear", System.Data.SqlDbType.NVarChar);
                        objParam[10].Value = pTaxYear;
                        break;
                    default:
                        // Throwing here sends an unknown mode to the catch before any connection
                        // is opened.
                        throw new Exception("Invalis Mode: " + vMode);
                }

                vConn = objSql.OpenDatabaseConnection();
                objDR = objSql.ExecuteReader(vConn, CommandType.StoredProcedure, strSp, objParam);
                while (objDR.Read())
                {
                    // Values are listed by position and must match the 26 columns declared above.
                    // Several reader names differ, for example Pay_Pattern to PayPattern, Hours to
                    // ContractHours, Pay_Rate to PayRate and Holiday_PayRate to HolidayPayRate.
                    // ActivatedOn is formatted to the second and parsed back by the DateTime
                    // column, so milliseconds are dropped, and a null ActivatedOn throws. The
                    // eight hour and amount fields become 0 when null. For example, a row with no
                    // overtime gets OT_Hr 0 and OT_Amt 0 rather than DBNull.
                    dt.Rows.Add(objDR["Id"], objDR["Emp_Code"].ToString(), objDR["EmployeeName"], Convert.ToDateTime(objDR["ActivatedOn"]).ToString("yyyy-MM-dd HH:mm:ss"),
                        objDR["RoleName"], objDR["JobRoleId"],
                        (objDR["Basic_Hr"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["Basic_Hr"])),
                        (objDR["OT_Hr"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["OT_Hr"])),
                        (objDR["Holiday_Hr"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["Holiday_Hr"])),
                        (objDR["Premium_Hr"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["Premium_Hr"])),
                        (objDR["Basic_Amt"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["Basic_Amt"])),
                        (objDR["OT_Amt"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["OT_Amt"])),
                        (objDR["Holiday_Amt"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["Holiday_Amt"])),
                        (objDR["Premium_Amt"] == DBNull.Value ? 0 : Convert.ToDouble(objDR["Premium_Amt"])), objDR["Pay_Pattern"], objDR["PayPatternId"],
                        objDR["PeriodId"], objDR["WeekNo"], objDR["MonthNo"], objDR["Hours"],
                        objDR["Pay_Rate"], objDR["FixHour"], objDR["OTStatus"], objDR["OTPayRate"], objDR["Holiday_PayRate"], objDR["WeekNoDI"]);
                }

                // Rows are returned in the order the procedure produced them, with no sorting
                // here.
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayrollHours :- " + ex.Message;
                return null;
            }
            finally
            {
                // The reader is still null if the failure happened before ExecuteReader returned,
                // so it is closed only when it exists. The connection is closed either way.
                if (objDR != null)
                    objDR.Close();
                objSql.CloseDatabaseConncetion(vConn);
            }
        }

        /// <summary>
        /// Returns pay calendar periods for a duration flag and tax year, or null on failure. All
        /// six columns are untyped, so every value, including PeriodId and the dates, is stored as
        /// a string. The reader's Id feeds PeriodId, and its fromdate and todate feed FromDate and
        /// ToDate. The error tag written to vErrorLog is "db_GetWeekMonthNo", so search the log for
        /// that tag rather than the method name.
        /// </summary>
        public DataTable GetPayCalenderDetails(int pDurFlag, int pTaxYear)
        {
            DataTable dt = new DataTable();
            SqlConnection conn = new SqlConnection();
            SqlDataReader rdr = null;
            try
            {
                ClearErrors();
                String strSp = "";
                dt.Columns.Add("PeriodId");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("ToDate");
                dt.Columns.Add("WMNo");
                dt.Columns.Add("TaxYear");
                dt.Columns.Add("PayDate");

                strSp = "spGetWeekMonthFromPayCal";
                //define parameters used in search query
                SqlParameter[] objParam = new SqlParameter[2];
                // TinyInt holds 0 to 255. A pDurFlag outside that range fails when the command
                // runs and is reported through vErrorLog.
                objParam[0] = new SqlParameter("@DurFlag", SqlDbType.TinyInt);
                objParam[0].Value = pDurFlag;
                objParam[1] = new SqlParameter("@TaxYear", System.Data.SqlDbType.BigInt);
                objParam[1].Value = pTaxYear;

                conn = objSql.OpenDatabaseConnection();
                rdr = objSql.ExecuteReader(conn, CommandType.StoredProcedure, strSp, objParam);
                while (rdr.Read())
                {
                    dt.Rows.Add(rdr["Id"], rdr["fromdate"], rdr["todate"], rdr["WMNo"], rdr["TaxYear"], rdr["PayDate"]);
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetWeekMonthNo :-" + ex.Message;
                return null;
            }
            finally
            {
                if (rdr != null)
                    rdr.Close();
                objSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns pay date, duration flag, period range and period id for one id. The three dates
        /// are converted to day/month/year text with two-digit day and month. A null date makes
        /// Convert.ToDateTime throw, which returns null for the whole call.
        /// </summary>
        public DataTable GetWeeklyPayDate(int pId)
        {
            DataTable dt = new DataTable();
            SqlConnection conn = new SqlConnection();
            try
            {
                ClearErrors();
                String strSp = "";
                dt.Columns.Add("PayDate");
                dt.Columns.Add("DurFlag");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("ToDate");
                dt.Columns.Add("PeriodId");

                strSp = "spGetWeeklyPayDate";
                //define parameters used in search query
                SqlParameter[] objParam = new SqlParameter[1];
                objParam[0] = new SqlParameter("@pId", System.Data.SqlDbType.BigInt);
                objParam[0].Value = pId;
                conn = objSql.OpenDatabaseConnection();
                // This reader is local to the try, so it is closed only on the success path below,
                // while finally closes the connection.
                SqlDataReader rdr = objSql.ExecuteReader(conn, CommandType.StoredProcedure, strSp, objParam);
                while (rdr.Read())
                {
                    dt.Rows.Add(Convert.ToDateTime(rdr["PayDate"]).ToString("dd/MM/yyyy"), rdr["DurFlag"], Convert.ToDateTime(rdr["FromDate"]).ToString("dd/MM/yyyy"), Convert.ToDateTime(rdr["ToDate"]).ToString("dd/MM/yyyy"), rdr["PeriodId"]);
                }
                rdr.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetWeeklyPayDate :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the id, name and code for one branch as string columns. The table is empty when
        /// the procedure returns no row, and null on failure. The reader's Id, Branch_Name and
        /// Branch_Code map to BranchId, BranchName and BranchCode.
        /// </summary>
        public DataTable GetInfoByBranchId(int pBranchId)
        {
            DataTable dt = new DataTable();
            SqlConnection conn = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("BranchId");
                dt.Columns.Add("BranchName");
                dt.Columns.Add("BranchCode");
                string spGetBranchInfoById = "spGetBranchInfoById";
                conn = objSql.OpenDatabaseConnection();
                SqlParameter[] objParam = new SqlParameter[1];
                objParam[0] = new SqlParameter("@BranchId", System.Data.SqlDbType.BigInt);
                objParam[0].Value = pBranchId;
                SqlDataReader dr = objSql.ExecuteReader(conn, CommandType.StoredProcedure, spGetBranchInfoById, objParam);
                while (dr.Read())
                {
                    dt.Rows.Add(dr["Id"], dr["Branch_Name"], dr["Branch_Code"]);
                }
                dr.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetInfoByBranchId :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Reads a single integer setting from a procedure that takes no parameters, so a null
        /// parameter array is passed. If the scalar comes back null, Convert.ToInt32 gives 0, which
        /// matches the error return. Check vErrorFlag to tell the two apart.
        /// </summary>
        public Int32 GetPayHourAmtFlag()
        {
            try
            {
                ClearErrors();
                int vFlag = 0;
                string strSp = "spGetPayHourAmtFlag";
                //Execute the query
                vFlag = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, strSp, null));
                return vFlag;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetPayHourAmtFlag :-" + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Looks up the id of a pay element by its name. It returns -1 on failure so that an error
        /// differs from a scalar of 0 or null, which both convert to 0. The NVarChar parameter has
        /// no size, so its length follows the value passed.
        /// </summary>
        public int GetIdFromElement(string pElement)
        {
            try
            {
                ClearErrors();
                int vPayElementId = 0;
                string strSp = "spGetIdFromElement";
                //define parameters used in search query
                SqlParameter[] objParam = new SqlParameter[1];
                objParam[0] = new SqlParameter("@pElement", System.Data.SqlDbType.NVarChar);
                objParam[0].Value = pElement;
                //Execute the query
                vPayElementId = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, strSp, objParam));
                return vPayElementId;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetIdFromElement :-" + ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Runs the add-or-update procedure for one payment or deduction line without week, month
        /// or tax-year details. It returns true whenever the procedure runs without an exception,
        /// and it does not report how many rows changed.
        /// </summary>
        public Boolean AddUpdatePayDeduction(int pEmpId, int pPeriodId, int pElementId, double pHours, double pRate, int pInUse, int pUserId, int pRecId, double pAmt)
        {
            try
            {
                ClearErrors();
                string strSp = "spAddUpdatePaymentDeduction";
                SqlParameter[] objParam = new SqlParameter[9];
                objParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                objParam[0].Value = pEmpId;
                objParam[1] = new SqlParameter("@PeriodId", SqlDbType.BigInt);
                objParam[1].Value = pPeriodId;
                objParam[2] = new SqlParameter("@ElementId", SqlDbType.BigInt);
                objParam[2].Value = pElementId;
                objParam[3] = new SqlParameter("@Hours", SqlDbType.Decimal);
                // Precision 18 with scale 4 matches a decimal(18,4) argument, so at most four
                // decimal places of the double reach the procedure. The same setting is used for
                // Rate and Amt.
                objParam[3].Precision = 18;
                objParam[3].Scale = 4;
                objParam[3].Value = pHours;
                objParam[4] = new SqlParameter("@Rate", SqlDbType.Decimal);
                objParam[4].Precision = 18;
                objParam[4].Scale = 4;
                objParam[4].Value = pRate;
                objParam[5] = new SqlParameter("@InUse", SqlDbType.Int);
                objParam[5].Value = pInUse;
                objParam[6] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                objParam[6].Value = pUserId;
                objParam[7] = new SqlParameter("@RecId", SqlDbType.BigInt);
                objParam[7].Value = pRecId;
                objParam[8] = new SqlParameter("@Amt", SqlDbType.Decimal);
                objParam[8].Precision = 18;
                objParam[8].Scale = 4;
                objParam[8].Value = pAmt;
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, strSp, objParam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddUpdatePayDeduction :-" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Calls the same procedure as the shorter overload but adds audit stamps, month and week
        /// numbers, the WM flag and a text tax year. pWeekNo comes before pMonthNo in the argument
        /// list. The array puts MonthNo first, but that order does not matter because parameters
        /// are matched by name. Both overloads write the same error tag, so vErrorLog does not show
        /// which one failed.
        /// </summary>
        public Boolean AddUpdatePayDeduction(int pEmpId, int pPeriodId, int pElementId, double pHours, double pRate, int pInUse, int pUserId, int pRecId, int pWeekNo, int pMonthNo, double pAmt, int pMW, string cTaxYear)
        {
            try
            {
                ClearErrors();
                string strSp = "spAddUpdatePaymentDeduction";
                SqlParameter[] objParam = new SqlParameter[16];
                objParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                objParam[0].Value = pEmpId;
                objParam[1] = new SqlParameter("@PeriodId", SqlDbType.BigInt);
                objParam[1].Value = pPeriodId;
                objParam[2] = new SqlParameter("@ElementId", SqlDbType.BigInt);
                objParam[2].Value = pElementId;
                objParam[3] = new SqlParameter("@Hours", SqlDbType.Decimal);
                objParam[3].Precision = 18;
                objParam[3].Scale = 4;
                objParam[3].Value = pHours;
                objParam[4] = new SqlParameter("@Rate", SqlDbType.Decimal);
                objParam[4].Precision = 18;
                objParam[4].Scale = 4;
                objParam[4].Value = pRate;
                objParam[5] = new SqlParameter("@InUse", SqlDbType.Int);
                objParam[5].Value = pInUse;
                objParam[6] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                objParam[6].Value = pUserId;
                objParam[7] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                // DateTime.Now is local server time to the second and is read separately for
                // CreatedOn and UpdatedOn. The two stamps can differ by a second if the clock
                // ticks between them.
                objParam[7].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                objParam[8] = new SqlParameter("@UpdatedBy", SqlDbType.BigInt);
                // The same user id is sent as both creator and updater. Which one the procedure
                // keeps on an update is decided inside the procedure.
                objParam[8].Value = pUserId;
                objParam[9] = new SqlParameter("@UpdatedOn", SqlDbType.DateTime);
                objParam[9].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                objParam[10] = new SqlParameter("@RecId", SqlDbType.BigInt);
                objParam[10].Value = pRecId;
                objParam[11] = new SqlParameter("@MonthNo", SqlDbType.BigInt);
                objParam[11].Value = pMonthNo;
                objParam[12] = new SqlParameter("@WeekNo", SqlDbType.BigInt);
                objParam[12].Value = pWeekNo;
                objParam[13] = new SqlParameter("@Amt", SqlDbType.Decimal);
                objParam[13].Precision = 18;
                objParam[13].Scale = 4;
                objParam[13].Value = pAmt;
                objParam[14] = new SqlParameter("@WM", SqlDbType.BigInt);
                objParam[14].Value = pMW;
                objParam[15] = new SqlParameter("@TaxYear", SqlDbType.NVarChar);
                objParam[15].Value = cTaxYear;

                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, strSp, objParam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddUpdatePayDeduction :-" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the status scalar for an employee, period and flag, or -1 on failure. A null
        /// scalar becomes 0.
        /// </summary>
        public int GetEmpProcessStatus(int pEmpId, int pPeriodId, int pFlag)
        {
            try
            {
                ClearErrors();
                Int32 vStatus = 0;
                string strSp = "spGetEmpProcessStatus";
                //define parameters used in search query
                SqlParameter[] objParam = new SqlParameter[3];
                objParam[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                objParam[0].Value = pEmpId;
                objParam[1] = new SqlParameter("@pPeriodId", SqlDbType.Int);
                objParam[1].Value = pPeriodId;
                objParam[2] = new SqlParameter("@pFlag", SqlDbType.Int);
                objParam[2].Value = pFlag;
                //Execute the query
                vStatus = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, strSp, objParam));
                return vStatus;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpProcessStatus :-" + ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Returns the payment and deduction lines for an employee and period, filtered further by
        /// month, week, flag and tax year, or null on failure. All 15 columns are untyped, so
        /// amounts, hours and rates come back as strings. Reader names with underscores, such as
        /// Emp_Id, Element_Type and NI_Type, are mapped by position onto the names without
        /// underscores.
        /// </summary>
        public DataTable GetEmpDeductions(int pEmpId, int pPeriodId, int pMonthNo, int pWeekNo, int pFlag, string taxyear)
        {
            DataTable dt = new DataTable();
            SqlConnection conn = new SqlConnection();
            SqlDataReader rdr = null;
            try
            {
                ClearErrors();
                String strSp = "";
                dt.Columns.Add("Id");
                dt.Columns.Add("EmpId");
                dt.Columns.Add("PeriodId");
                dt.Columns.Add("ElementId");
                dt.Columns.Add("Amount");
                dt.Columns.Add("Hours");
                dt.Columns.Add("Rate");
                dt.Columns.Add("InUse");
                dt.Columns.Add("Element");
                dt.Columns.Add("ElementType");
                dt.Columns.Add("ExpenseType");
                dt.Columns.Add("NIType");
                dt.Columns.Add("PayRate");
                dt.Columns.Add("PayPatternId");
                dt.Columns.Add("isholidayon");

                strSp = "spGetEmpDeduction";
                //define parameters used in search query
                SqlParameter[] objParam = new SqlParameter[6];
                objParam[0] = new SqlParameter("@pEmpId", System.Data.SqlDbType.BigInt);
                objParam[0].Value = pEmpId;
                objParam[1] = new SqlParameter("@pPeriodId", System.Data.SqlDbType.Int);
                objParam[1].Value = pPeriodId;
                objParam[2] = new SqlParameter("@pMonthNo", System.Data.SqlDbType.Int);
                objParam[2].Value = pMonthNo;
                objParam[3] = new SqlParameter("@pWeekNo", System.Data.SqlDbType.Int);
                objParam[3].Value = pWeekNo;
                objParam[4] = new SqlParameter("@pFlag", System.Data.SqlDbType.Int);
                objParam[4].Value = pFlag;
                // The tax year is passed here as a string, as in the longer AddUpdatePayDeduction
                // overload, while the payroll-hours and calendar methods take it as an int.
                objParam[5] = new SqlParameter("@TaxYear", System.Data.SqlDbType.NVarChar);
                objParam[5].Value = taxyear;

                conn = objSql.OpenDatabaseConnection();
                rdr = objSql.ExecuteReader(conn, CommandType.StoredProcedure, strSp, objParam);
                while (rdr.Read())
                {
                    dt.Rows.Add(rdr["Id"], rdr["Emp_Id"], rdr["Period_Id"], rdr["Element_Id"], rdr["Amount"], rdr["Hours"], rdr["Rate"], rdr["InUse"], rdr["Element"], rdr["Element_Type"], rdr["Expense_Type"], rdr["NI_Type"], rdr["Pay_Rate"], rdr["PayPatternId"], rdr["isholidayon"]);
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                // The reader stays null if ExecuteReader failed, so it is closed only when it was
                // created. The connection is closed in every case.
                if (rdr != null)
                    rdr.Close();
                objSql.CloseDatabaseConncetion(conn);
            }
        }
    }
}
