/*
 * Reads HR, scheduling, budget and system-setting data from SQL Server through objSql and hands
 * each result back as a hand-built DataTable, or as an int for the night-hours flag and the lock
 * status. Most methods follow one path: reset errors, declare the table's columns, build
 * SqlParameters, open a connection, read rows with a SqlDataReader, copy each row into the table
 * by position, then close the connection in finally. Columns added without a type hold strings, so
 * numbers and dates come back as text. Exceptions raised inside the try blocks are caught; the
 * method records the message in an error field and returns null, or -1 for the two int methods.
 * Date ranges are sent as yyyy-MM-dd strings, so only the calendar day of each DateTime reaches
 * the database.
 */
#region "USING"
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using Core;
#endregion

namespace GaldaLia
{
    #region "CLASS"
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Returns one row for each row spGetEmpWork yields for the employee. An id with no record
        /// gives an empty table rather than null, while any database or conversion error gives
        /// null.
        /// </summary>
        public DataTable GetEmpWorkDetails(int vEmpId)
        {
            DataTable vdt = new DataTable();
            SqlConnection vCon = null;

            try
            {
                ClearErrors();
                #region "Table Columns"
                // Rows.Add below fills these columns by position, so this order must match the
                // order of the values in that call. Each column is untyped and so stores strings.
                vdt.Columns.Add("EmpId");
                vdt.Columns.Add("EmpName");
                vdt.Columns.Add("Emp_Code");
                vdt.Columns.Add("Branch_Id");
                vdt.Columns.Add("Branch_Name");
                vdt.Columns.Add("Branch_Code");
                vdt.Columns.Add("DeptId");
                vdt.Columns.Add("Department");
                vdt.Columns.Add("JobRole");
                vdt.Columns.Add("DOJ");
                vdt.Columns.Add("DOL");
                vdt.Columns.Add("PayId");
                vdt.Columns.Add("Pay_Pattern");
                vdt.Columns.Add("Pay_Rate");
                vdt.Columns.Add("NINO");
                vdt.Columns.Add("OTStatus");
                vdt.Columns.Add("OTPayRate");
                vdt.Columns.Add("WeekEnd_PayRate");
                vdt.Columns.Add("Holiday_PayRate");
                vdt.Columns.Add("PayrollNo");
                vdt.Columns.Add("TypeId");
                vdt.Columns.Add("Type");
                vdt.Columns.Add("ContractId");
                vdt.Columns.Add("Contract");
                vdt.Columns.Add("FromDate");
                vdt.Columns.Add("BankName");
                vdt.Columns.Add("BankAddress");
                vdt.Columns.Add("AccountName");
                vdt.Columns.Add("AccountNo");
                vdt.Columns.Add("SortCode");
                #endregion

                #region "EmpList Collection
                string vStrSql = "spGetEmpWork";
                SqlParameter[] sqlParams = new SqlParameter[1];
                // The int id is widened to BigInt to match the procedure's parameter.
                sqlParams[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt); sqlParams[0].Value = vEmpId;

                // vCon is assigned before the reader is created, so the finally block can close
                // the connection even when ExecuteReader throws.
                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.StoredProcedure, vStrSql, sqlParams);

                while (vdr.Read())
                {
                    // FromDate is the only field converted here. ToString() with no format uses
                    // the current culture, so its text varies with the server's regional settings.
                    // A DBNull FromDate makes Convert.ToDateTime throw InvalidCastException, which
                    // discards every row read so far and returns null. Other DBNull fields pass
                    // through as empty values.
                    vdt.Rows.Add(vdr["EmpId"], vdr["EmpName"], vdr["Emp_Code"], vdr["Branch_Id"], vdr["Branch_Name"],
                        vdr["Branch_Code"], vdr["DeptId"], vdr["Department"], vdr["JobRole"], vdr["DOJ"], vdr["DOL"],
                     vdr["PayId"], vdr["Pay_Pattern"], vdr["Pay_Rate"], vdr["NINO"], vdr["OTStatus"], vdr["OTPayRate"],
                     vdr["WeekEnd_PayRate"], vdr["Holiday_PayRate"], vdr["PayrollNo"], vdr["TypeId"], vdr["Type"], vdr["ContractId"],
                     vdr["Contract"], Convert.ToDateTime(vdr["FromDate"]).ToString(), vdr["BankName"], vdr["BankAddress"],
                    vdr["AccountName"], vdr["AccountNo"], vdr["SortCode"]);
                }
                // The reader is closed before the finally block closes its connection.
                vdr.Close();

                return vdt;
                #endregion

            }
            catch (Exception ex)
            {
                // The message is prefixed with the method's tag so ErrorLog shows which query
                // failed. Callers must test for null before using the table.
                ErrorFlag = true;
                ErrorLog = "db_GetEmpWorkDetails# " + ex.Message;
                return null;
            }
            finally
            {
                // This runs on success and failure alike. If opening the connection failed, vCon
                // is still null when it is passed here.
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Returns the first column of the first row from spGetBranchNightHoursFlag for the branch
        /// as an int. On any error it returns -1 and sets ErrorFlag.
        /// </summary>
        public int GetBranchNightHrFlag(int pBranchId)
        {
            try
            {
                ClearErrors();

                string vStrSql = "spGetBranchNightHoursFlag";
                SqlParameter[] sqlParams = new SqlParameter[1];
                sqlParams[0] = new SqlParameter("@pBranchId", SqlDbType.BigInt); sqlParams[0].Value = pBranchId;

                // ExecuteScalar is given the connection string rather than an open connection, so
                // this method holds no vCon and needs no finally block. Convert.ToInt32 turns a
                // null result (no rows) into 0. A DBNull value throws instead and ends in the -1
                // path.
                int flag = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), System.Data.CommandType.StoredProcedure, vStrSql, sqlParams));

                return flag;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "DB_GetBranchNightHrFlag :" + ex.Message;
                return -1;
            }
        }

        public int CheckScheduleLockStatus(int pBranchId, DateTime pFromDate, DateTime pToDate)
        {
            // Starts at -1 so that the failure value is the default.
            int vStatus = -1;
            SqlConnection vCon = null;

            try
            {
                ClearErrors();
                string vStrSql = "spCheckScheduleLockStatus";
                SqlParameter[] sqlParams = new SqlParameter[4];
                sqlParams[0] = new SqlParameter("@vBranchId", SqlDbType.BigInt); sqlParams[0].Value = pBranchId;
                // The dates travel as yyyy-MM-dd strings that SqlClient converts back to DateTime,
                // so the time of day is dropped. For example, a pToDate at 17:30 reaches the
                // procedure as midnight of that same day.
                sqlParams[1] = new SqlParameter("@FromDate", SqlDbType.DateTime); sqlParams[1].Value = pFromDate.ToString("yyyy-MM-dd");
                sqlParams[2] = new SqlParameter("@ToDate", SqlDbType.DateTime); sqlParams[2].Value = pToDate.ToString("yyyy-MM-dd");
                // The output parameter gets no input value. It is filled only after the procedure
                // has run.
                sqlParams[3] = new SqlParameter("@Status", SqlDbType.Int); sqlParams[3].Direction = ParameterDirection.Output;

                vCon = objSql.OpenDatabaseConnection();
                #region

                SqlDataReader vDR;
                // ExecuteReader is used only to run the procedure; any rows it returns are
                // discarded unread.
                vDR = objSql.ExecuteReader(vCon, CommandType.StoredProcedure, vStrSql, sqlParams);
                #endregion
                // SqlClient fills output parameters only once the reader is closed, so this Close
                // must come before sqlParams[3] is read. Reading it earlier would see no value.
                vDR.Close();
                // A procedure that leaves @Status unset yields DBNull, which becomes 0. A returned
                // 1 stays 1.
                vStatus = (sqlParams[3].Value == DBNull.Value ? 0 : Convert.ToInt32(sqlParams[3].Value));
                return vStatus;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "DB_CheckScheduleLockStatus :" + ex.Message;
                return -1;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Calls the table-valued function GetBranchDailySchedule and returns its rows under new
        /// column names. The four parameters must keep the names used as placeholders in the query
        /// text.
        /// </summary>
        public DataTable CalculateSchedulerForAllEmpDaily(int pBranchId, DateTime pFromDate, DateTime pToDate, int pBranchNHFlag)
        {
            DataTable vdt = new DataTable();
            SqlConnection vCon = null;

            try
            {
                ClearErrors();

                #region "Table Columns"
                vdt.Columns.Add("DailyBranchSchMin");
                vdt.Columns.Add("DailyBranchSchCost");
                vdt.Columns.Add("DailyBranchSchNightMin");
                vdt.Columns.Add("DailyBranchSchNightCost");
                #endregion

                // The function sits in a SELECT, so the command type is Text rather than
                // StoredProcedure.
                string vStrSql = "SELECT* FROM DBO.[GetBranchDailySchedule](@pStartDate, @pEndDate, @pBranchNHFlag, @pBranchId)";
                SqlParameter[] sqlParams = new SqlParameter[4];
                sqlParams[0] = new SqlParameter("@pStartDate", SqlDbType.DateTime); sqlParams[0].Value = pFromDate.ToString("yyyy-MM-dd");
                sqlParams[1] = new SqlParameter("@pEndDate", SqlDbType.DateTime); sqlParams[1].Value = pToDate.ToString("yyyy-MM-dd");
                // The night-hours flag is passed through unchanged as BigInt.
                sqlParams[2] = new SqlParameter("@pBranchNHFlag", SqlDbType.BigInt); sqlParams[2].Value = pBranchNHFlag;
                sqlParams[3] = new SqlParameter("@pBranchId", SqlDbType.BigInt); sqlParams[3].Value = pBranchId;


                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr;
                vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.Text, vStrSql, sqlParams);

                while (vdr.Read())
                {
                    vdt.Rows.Add(Convert.ToDouble(vdr["BranchSchTotalMinutes"]), Convert.ToDouble(vdr["BranchSchTotalCost"]),
                        Convert.ToDouble(vdr["BranchSchTotalNightMin"]), Convert.ToDouble(vdr["BranchSchTotalNightCost"]));
                }
                vdr.Close();
                return vdt;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "DB_CalculateSchedulerForAllEmpDaily :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Works like the daily version, but reads GetBranchWeeklySchedule and adds a cost-with-NI
        /// column. Its column names (BranchSchTotalMin and so on) differ from the daily table's, so
        /// callers must read each table by its own names.
        /// </summary>
        public DataTable CalculateSchedulerForAllEmpWeekly(int pBranchId, DateTime pFromDate, DateTime pToDate, int pBranchNHFlag)
        {
            DataTable vdt = new DataTable();
            SqlConnection vCon = null;

            try
            {
                ClearErrors();

                #region "Table Columns"
                vdt.Columns.Add("BranchSchTotalMin");
                vdt.Columns.Add("BranchSchTotalCost");
                vdt.Columns.Add("BranchSchTotalCostWithNI");
                vdt.Columns.Add("BranchSchTotalNightMin");
                vdt.Columns.Add("BranchSchTotalNightCost");
                #endregion

                string vStrSql = "SELECT * FROM DBO.[GetBranchWeeklySchedule](@pStartDate, @pEndDate, @pBranchNHFlag, @pBranchId)";
                SqlParameter[] sqlParams = new SqlParameter[4];
                sqlParams[0] = new SqlParameter("@pStartDate", SqlDbType.DateTime); sqlParams[0].Value = pFromDate.ToString("yyyy-MM-dd");
                sqlParams[1] = new SqlParameter("@pEndDate", SqlDbType.DateTime); sqlParams[1].Value = pToDate.ToString("yyyy-MM-dd");
                sqlParams[2] = new SqlParameter("@pBranchNHFlag", SqlDbType.BigInt); sqlParams[2].Value = pBranchNHFlag;
                sqlParams[3] = new SqlParameter("@pBranchId", SqlDbType.BigInt); sqlParams[3].Value = pBranchId;

                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr;
                vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.Text, vStrSql, sqlParams);

                while (vdr.Read())
                {
                    // Only BranchSchTotalMinutes is renamed, to BranchSchTotalMin. The other four
                    // keep their reader names. A DBNull in any field throws here, as in the daily
                    // method.
                    vdt.Rows.Add(Convert.ToDouble(vdr["BranchSchTotalMinutes"]), Convert.ToDouble(vdr["BranchSchTotalCost"]), Convert.ToDouble(vdr["BranchSchTotalCostWithNI"]),
                       Convert.ToDouble(vdr["BranchSchTotalNightMin"]), Convert.ToDouble(vdr["BranchSchTotalNightCost"]));
                }
                vdr.Close();
                return vdt;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "DB_CalculateSchedulerForAllEmpWeekly :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Returns spGetTotalBranchBudget's rows for the branch and date range, with BudgetMins,
        /// BudgetCost and BudgetTurnOver renamed to KPIMins, KPICost and TurnOver.
        /// </summary>
        public DataTable GetTotalBranchBudget(int pBranchId, DateTime pFromDate, DateTime pToDate)
        {
            SqlConnection vCon = null;
            try
            {
                ClearErrors();

                DataTable vDT = new DataTable();
                #region "DataTable Columns"
                vDT.Columns.Add("KPIMins");
                vDT.Columns.Add("KPICost");
                vDT.Columns.Add("TurnOver");
                #endregion

                string vStrSql = "spGetTotalBranchBudget";
                SqlParameter[] sqlParams = new SqlParameter[3];
                sqlParams[0] = new SqlParameter("@BranchId", SqlDbType.BigInt); sqlParams[0].Value = pBranchId;
                // As in the schedule methods, only the day part of each bound is sent.
                sqlParams[1] = new SqlParameter("@StartDate", SqlDbType.DateTime); sqlParams[1].Value = pFromDate.ToString("yyyy-MM-dd");
                sqlParams[2] = new SqlParameter("@EndDate", SqlDbType.DateTime); sqlParams[2].Value = pToDate.ToString("yyyy-MM-dd");

                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.StoredProcedure, vStrSql, sqlParams);

                while (vdr.Read())
                {
                    // Values are copied raw with no conversion, so a DBNull budget is stored as an
                    // empty field instead of throwing as it would in the schedule methods.
                    vDT.Rows.Add(vdr["BudgetMins"], vdr["BudgetCost"], vdr["BudgetTurnOver"]);
                }
                vdr.Close();
                return vDT;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "db_GetTotalBranchBudget:-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Reads spPopulateBudgetGlobalSettings with no parameters, through the ExecuteReader
        /// overload that takes no parameter array.
        /// </summary>
        public DataTable GetBudgetGlobalSettings()
        {
            SqlConnection vCon = null;
            try
            {
                ClearErrors();

                DataTable vDT = new DataTable();

                #region "DataTable Columns"
                vDT.Columns.Add("BudgetAction");
                vDT.Columns.Add("BudgetType");
                vDT.Columns.Add("BudgetDuration");
                vDT.Columns.Add("CreatedBy");
                vDT.Columns.Add("CreatedOn");
                vDT.Columns.Add("Percent");
                vDT.Columns.Add("Notification");
                #endregion

                string vStrSql = "spPopulateBudgetGlobalSettings";

                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.StoredProcedure, vStrSql);

                while (vdr.Read())
                {
                    // The reader's TPercent column is stored as Percent. The other six keep their
                    // names and are copied unconverted.
                    vDT.Rows.Add(vdr["BudgetAction"], vdr["BudgetType"], vdr["BudgetDuration"], vdr["CreatedBy"],
                        vdr["CreatedOn"], vdr["TPercent"], vdr["Notification"]);
                }
                vdr.Close();
                return vDT;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "db_GetBudgetGlobalSettings:-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Reads the parameterless table-valued function GetNightHoursInOut and copies NightIn and
        /// NightOut unformatted, so their text is whatever the database type converts to.
        /// </summary>
        public DataTable GetNightHrInOutTime()
        {
            SqlConnection vCon = null;
            try
            {
                ClearErrors();

                DataTable vDT = new DataTable();

                #region "DataTable Columns"
                vDT.Columns.Add("NightIn");
                vDT.Columns.Add("NightOut");
                #endregion

                string vStrSql = "select * from dbo.[GetNightHoursInOut]()";

                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.Text, vStrSql);

                while (vdr.Read())
                {
                    vDT.Rows.Add(vdr["NightIn"], vdr["NightOut"]);
                }
                vdr.Close();
                return vDT;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "db_GetNightHrInOutTime :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Same pattern as GetNightHrInOutTime, applied to the GetFirstInLastOutAvail function's
        /// FirstIn and LastOut columns.
        /// </summary>
        public DataTable GetFirstInLastOutAvail()
        {
            SqlConnection vCon = null;
            try
            {
                ClearErrors();

                DataTable vDT = new DataTable();

                #region "DataTable Columns"
                vDT.Columns.Add("FirstIn");
                vDT.Columns.Add("LastOut");
                #endregion

                string vStrSql = "select * from dbo.[GetFirstInLastOutAvail]()";

                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.Text, vStrSql);

                while (vdr.Read())
                {
                    vDT.Rows.Add(vdr["FirstIn"], vdr["LastOut"]);
                }
                vdr.Close();
                return vDT;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "db_GetFirstInLastOutAvail :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Returns spGetSystemParameters' rows under the names declared below. Several source
        /// columns are renamed, for example ID to Id, OverTime_Status to OverTimeStatus,
        /// HolidayDayHoursStatus to HolDayHoursStatus, and NightFromHours/NightToHours to
        /// NightInTime/NightOutTime.
        /// </summary>
        public DataTable GetSysParameters()
        {
            SqlConnection vCon = null;
            try
            {
                ClearErrors();

                DataTable vDT = new DataTable();

                #region "DataTable Columns"
                vDT.Columns.Add("Id");
                vDT.Columns.Add("InSlot");
                vDT.Columns.Add("OutSlot");
                vDT.Columns.Add("OverTimeStatus");
                vDT.Columns.Add("TotalWorkingDays");
                vDT.Columns.Add("FirstDayOfWeek");
                vDT.Columns.Add("AdminDUID");
                vDT.Columns.Add("AdminPassword");
                vDT.Columns.Add("SandWichRule");
                vDT.Columns.Add("WorkingHours");
                vDT.Columns.Add("NI_Calc_Status");
                vDT.Columns.Add("RequestStatus");
                vDT.Columns.Add("HolDayHoursStatus");
                vDT.Columns.Add("NightInTime");
                vDT.Columns.Add("NightOutTime");
                vDT.Columns.Add("isBudCostShow");
                #endregion

                string vStrSql = "spGetSystemParameters";
                vCon = objSql.OpenDatabaseConnection();
                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.StoredProcedure, vStrSql);
                while (vdr.Read())
                {
                    // Only the night bounds are converted. The HH:mm pattern keeps a 24-hour clock
                    // and drops seconds and date, so a stored 22:00:00 becomes "22:00" rather than
                    // "10:00 PM". A DBNull in either bound throws and the method returns null.
                    vDT.Rows.Add(vdr["ID"], vdr["InSlot"], vdr["OutSlot"], vdr["OverTime_Status"], vdr["TotalWorking_Days"],
                    vdr["FirstDayOfWeek"], vdr["AdminDUID"], vdr["AdminPassword"],
                    vdr["SandWichRule"], vdr["WorkingHours"], vdr["NI_Calc_Status"], vdr["RequestStatus"],
                    vdr["HolidayDayHoursStatus"], Convert.ToDateTime(vdr["NightFromHours"]).ToString("HH:mm"),
                    Convert.ToDateTime(vdr["NightToHours"]).ToString("HH:mm"), vdr["isBudCostShow"]);
                }
                vdr.Close();
                return vDT;
            }
            catch (Exception ex)
            {
                // This catch records the failure in vErrorFlag and vErrorLog instead of ErrorFlag
                // and ErrorLog. Callers watching the latter see no change from this method.
                vErrorFlag = true;
                vErrorLog = "db_GetSysParameters" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

        /// <summary>
        /// Loads one page of team requests. vMode picks which procedure runs and which parameters
        /// are sent; vLRId, vlimit, vOrderCol, vManagerId and ReqStatus are passed through as
        /// given. The page is returned sorted by LRID, highest first.
        /// </summary>
        public DataTable PopulateTeamRequest(int vLRId, int vlimit, string vMode, string vSearchString, string vOrderCol,
          string vManagerId, int ReqStatus)
        {
            // This unopened instance is a placeholder that is replaced once the switch has
            // finished. If anything before that throws, the finally block is handed this
            // placeholder.
            SqlConnection vCon = new SqlConnection();
            try
            {

                ClearErrors();
                DataTable vdt = new DataTable();
                #region "Table Columns"
                // LRID is the only typed column, and being int it makes the final sort numeric: 10
                // sorts above 9. As a string column, "9" would sort above "10".
                vdt.Columns.Add("LRID", typeof(int));
                vdt.Columns.Add("ReqEmpId");
                vdt.Columns.Add("EmpCode");
                vdt.Columns.Add("EmpName");
                vdt.Columns.Add("LeaveId");
                vdt.Columns.Add("LeaveCode");
                vdt.Columns.Add("LeaveName");
                vdt.Columns.Add("FromDate");
                vdt.Columns.Add("Todate");
                vdt.Columns.Add("Days");
                vdt.Columns.Add("Remarks");
                vdt.Columns.Add("Status");
                vdt.Columns.Add("RequestOn");
                vdt.Columns.Add("Photo");
                vdt.Columns.Add("DOJ");
                vdt.Columns.Add("AdminStatus");
                vdt.Columns.Add("Designation");
                vdt.Columns.Add("Branch");
                vdt.Columns.Add("Department");
                #endregion

                // These stay null and empty unless a case below matches.
                SqlParameter[] sqlParams = null;
                string vStrSql = "";

                switch (vMode)
                {
                    // Of the eight modes, only Next, Prev, SNext and SPrev send vLRId. The First
                    // and Last variants send just the ordering, limit, manager and status values.
                    case "Next":
                        vStrSql = "spGetMyReqGridNext";
                        sqlParams = new SqlParameter[5];
                        sqlParams[0] = new SqlParameter("@vLRId", SqlDbType.BigInt); sqlParams[0].Value = vLRId;
                        sqlParams[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[1].Value = vOrderCol;
                        sqlParams[2] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[2].Value = vlimit;
                        // vManagerId goes to the server as the xml type, so the string must be
                        // well-formed XML. Otherwise SQL Server rejects the call and the method
                        // returns null.
                        sqlParams[3] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[3].Value = vManagerId;
                        sqlParams[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[4].Value = ReqStatus;
                        break;

                    case "Last":
                        vStrSql = "spGetLastTeamRequest";
                        sqlParams = new SqlParameter[4];
                        sqlParams[0] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[0].Value = vOrderCol;
                        sqlParams[1] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[1].Value = vlimit;
                        sqlParams[2] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[2].Value = vManagerId;
                        sqlParams[3] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[3].Value = ReqStatus;
                        break;

                    case "Prev":
                        vStrSql = "spGetPrevTeamRequest";
                        sqlParams = new SqlParameter[5];
                        sqlParams[0] = new SqlParameter("@vLRId", SqlDbType.BigInt); sqlParams[0].Value = vLRId;
                        sqlParams[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[1].Value = vOrderCol;
                        sqlParams[2] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[2].Value = vlimit;
                        sqlParams[3] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[3].Value = vManagerId;
                        sqlParams[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[4].Value = ReqStatus;
                        break;

                    case "First":
                        vStrSql = "spGetMyReqGrid";
                        sqlParams = new SqlParameter[4];
                        sqlParams[0] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[0].Value = vOrderCol;
                        sqlParams[1] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[1].Value = vlimit;
                        sqlParams[2] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[2].Value = vManagerId;
                        sqlParams[3] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[3].Value = ReqStatus;
                        break;

                    // The S-prefixed modes also send vSearchString. Because the parameter size is
                    // 50, SqlClient sends at most 50 characters of it, and the same limit applies
                    // to vOrderCol in every mode.
                    case "SFirst":
                        vStrSql = "spSearchFirstTeamRequest";
                        sqlParams = new SqlParameter[5];
                        sqlParams[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50); sqlParams[0].Value = vSearchString;
                        sqlParams[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[1].Value = vOrderCol;
                        sqlParams[2] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[2].Value = vlimit;
                        sqlParams[3] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[3].Value = vManagerId;
                        sqlParams[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[4].Value = ReqStatus;
                        break;

                    case "SPrev":
                        vStrSql = "spSearchPrevTeamRequest";
                        sqlParams = new SqlParameter[6];
                        sqlParams[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50); sqlParams[0].Value = vSearchString;
                        sqlParams[1] = new SqlParameter("@vLRId", SqlDbType.BigInt); sqlParams[1].Value = vLRId;
                        sqlParams[2] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[2].Value = vOrderCol;
                        sqlParams[3] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[3].Value = vlimit;
                        sqlParams[4] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[4].Value = vManagerId;
                        sqlParams[5] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[5].Value = ReqStatus;
                        break;

                    case "SNext":
                        vStrSql = "spSearchNextTeamRequest";
                        sqlParams = new SqlParameter[6];
                        sqlParams[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50); sqlParams[0].Value = vSearchString;
                        sqlParams[1] = new SqlParameter("@vLRId", SqlDbType.BigInt); sqlParams[1].Value = vLRId;
                        sqlParams[2] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[2].Value = vOrderCol;
                        sqlParams[3] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[3].Value = vlimit;
                        sqlParams[4] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[4].Value = vManagerId;
                        sqlParams[5] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[5].Value = ReqStatus;
                        break;

                    case "SLast":
                        vStrSql = "spSearchLastTeamRequest";
                        sqlParams = new SqlParameter[5];
                        sqlParams[0] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50); sqlParams[0].Value = vSearchString;
                        sqlParams[1] = new SqlParameter("@vOrderCol", SqlDbType.NVarChar, 50); sqlParams[1].Value = vOrderCol;
                        sqlParams[2] = new SqlParameter("@vLimit", SqlDbType.BigInt); sqlParams[2].Value = vlimit;
                        sqlParams[3] = new SqlParameter("@vManagerId", SqlDbType.Xml); sqlParams[3].Value = vManagerId;
                        sqlParams[4] = new SqlParameter("@vReqStatus", SqlDbType.BigInt); sqlParams[4].Value = ReqStatus;
                        break;
                }
                // A vMode that matches none of the eight cases reaches here with vStrSql empty and
                // sqlParams null.
                vCon = objSql.OpenDatabaseConnection();

                SqlDataReader vdr = objSql.ExecuteReader(vCon, System.Data.CommandType.StoredProcedure, vStrSql, sqlParams);

                while (vdr.Read())
                {
                    // Several fields are renamed as they are copied: LeaveReqId becomes LRID,
                    // RequestBy ReqEmpId, NAME LeaveName, ActionRemarks Remarks, ActionDate
                    // RequestOn, ImageName Photo and RoleName Designation. The name is FirstName,
                    // a space, then LastName, and a DBNull part becomes empty text, so a missing
                    // last name gives "Ann ". A DBNull ActionDate or DOJ throws and the method
                    // returns null.
                    vdt.Rows.Add(vdr["LeaveReqId"], vdr["RequestBy"], vdr["Emp_Code"], vdr["FirstName"] + " " + vdr["LastName"],
                       vdr["LeaveId"], vdr["LeaveCode"], vdr["NAME"], vdr["FromDate"], vdr["Todate"], vdr["Days"],
                      vdr["ActionRemarks"], vdr["STATUS"], Convert.ToDateTime(vdr["ActionDate"]).ToString("yyyy-MM-dd"), vdr["ImageName"],
                      Convert.ToDateTime(vdr["DOJ"]).ToString("yyyy-MM-dd"), vdr["AdminStatus"],
                      vdr["RoleName"], vdr["Branch_Name"], vdr["Department"]);
                }
                vdr.Close();

                DataView dv = new DataView(vdt);
                // "LRId" resolves to the LRID column because DataTable column lookup falls back to
                // a case-insensitive match.
                dv.Sort = "LRId DESC";

                // ToTable copies the rows in view order, so the returned table is ordered by LRID
                // descending whatever order the procedure used.
                return dv.ToTable();

            }
            catch (Exception ex)
            {
                // As in GetSysParameters, the failure goes to vErrorFlag and vErrorLog, and the
                // caller receives null.
                vErrorFlag = true;
                vErrorLog = "db_PopulateTeamRequest- " + ex.Message;
                return null;
            }
            finally
            {
                // This closes either the placeholder or the opened connection, whichever vCon
                // holds at the time.
                objSql.CloseDatabaseConncetion(vCon);
            }
        }

    }
    #endregion
}
