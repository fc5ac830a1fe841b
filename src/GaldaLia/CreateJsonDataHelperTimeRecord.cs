/*
 * Runs stored procedures for shifts, time records, breaks, payslips, transfers and right-to-work
 * checks, and copies what they return into new DataTables or into a single int or bool. Most
 * methods follow the same steps: call ClearErrors, open a connection through the shared objSql
 * helper, run a reader, and add one table row per result row to a table with a fixed column
 * layout. Any exception is caught, the shared error flag and log are set, and the method returns a
 * sentinel value such as null, -1, false or 0. A finally block closes the connection. Because
 * ClearErrors runs first in every method, the error flag only describes the most recent call, so
 * callers should read it straight after the call they care about.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        #region Json data Helper

        /// <summary>
        /// Returns every shift assignment for one employee that the procedure matches to the date
        /// range. Returns null if anything fails; the reason is in vErrorLog.
        /// </summary>
        public DataTable GelAllEmpShifts(int vEmpId, DateTime vFrmDate, DateTime vEndDate)
        {

            SqlConnection objSqlCon = null;
            try
            {
                // Resets the shared error state so that a failure left over from an earlier call
                // is not mistaken for a failure of this one.
                ClearErrors();
                DataTable objList = new DataTable();
                // Columns without a type are string columns by default, so ids, PlusDate and the
                // two range dates are returned as text.
                objList.Columns.Add("EmpShiftId");
                objList.Columns.Add("EmpId");
                objList.Columns.Add("ShiftId");
                objList.Columns.Add("ShiftName");
                // These two DateTime columns take the "yyyy-MM-dd HH:mm" strings added below and
                // parse them back into DateTime values, so seconds are dropped. For example,
                // 09:15:42 is stored as 09:15:00.
                objList.Columns.Add("InTime", typeof(DateTime));
                objList.Columns.Add("OutTime", typeof(DateTime));
                objList.Columns.Add("PlusDate");
                objList.Columns.Add("FromDate");
                objList.Columns.Add("EndDate");

                string vSPName = "spGetAllEmpShifts";
                SqlParameter[] objSqlParam = new SqlParameter[3];
                objSqlParam[0] = new SqlParameter("@Emp_Id", SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                objSqlParam[1] = new SqlParameter("@StartDate", SqlDbType.DateTime);
                // The value is sent as a date-only string into a DateTime parameter, so the
                // procedure always receives midnight and any time of day in vFrmDate is ignored.
                objSqlParam[1].Value = vFrmDate.ToString("yyyy-MM-dd");
                objSqlParam[2] = new SqlParameter("@EndDate", SqlDbType.DateTime);
                objSqlParam[2].Value = vEndDate.ToString("yyyy-MM-dd");

                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, System.Data.CommandType.StoredProcedure, vSPName, objSqlParam);
                while (objSqlRdr.Read())
                {
                    // Values are added by position, so their order must match the column order
                    // above. If any InTime, OutTime, Frm_Date or End_Date is DBNull,
                    // Convert.ToDateTime throws, and the whole call returns null instead of a
                    // partial table.
                    objList.Rows.Add(objSqlRdr["id"].ToString(), objSqlRdr["Emp_Id"].ToString(), objSqlRdr["Shift_Id"].ToString(),
                        objSqlRdr["ShiftName"].ToString(), Convert.ToDateTime(objSqlRdr["InTime"]).ToString("yyyy-MM-dd HH:mm"), Convert.ToDateTime(objSqlRdr["OutTime"]).ToString("yyyy-MM-dd HH:mm"),
                        objSqlRdr["Plus_Day"].ToString(), Convert.ToDateTime(objSqlRdr["Frm_Date"]).ToString("yyyy-MM-dd"), Convert.ToDateTime(objSqlRdr["End_Date"]).ToString("yyyy-MM-dd"));
                }
                objSqlRdr.Close();
                return objList;
            }
            catch (Exception objex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GelAllEmpShifts :-" + objex.Message;
                return null;
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is released
                // either way. objSqlCon is still null if opening the connection threw.
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }


        /// <summary>
        /// Returns the time records for one employee between two dates as a typed table. Returns
        /// null on any failure.
        /// </summary>
        public DataTable GetEmployeeTimeRecord(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {

            // The table is created outside the try block, but on failure the method returns null
            // and not this partly built table.
            DataTable table = new DataTable();
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                // The int columns accept DBNull from the reader, so a missing AttReg_Id or
                // Branch_Id becomes a null cell rather than an error.
                table.Columns.Add("EmpId").DataType = typeof(int);
                table.Columns.Add("TRId").DataType = typeof(int);
                table.Columns.Add("AttRegId").DataType = typeof(int);
                table.Columns.Add("ShiftId").DataType = typeof(int);
                table.Columns.Add("TRDate").DataType = typeof(DateTime);
                table.Columns.Add("InTime").DataType = typeof(DateTime);
                table.Columns.Add("OutTime").DataType = typeof(DateTime);
                table.Columns.Add("Remark");
                table.Columns.Add("BranchId").DataType = typeof(int);

                string vSPName = "spGetEmployeeTimeRecord";
                SqlParameter[] objSqlParam = new SqlParameter[3];
                objSqlParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                objSqlParam[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                objSqlParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
                objSqlParam[2] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                objSqlParam[2].Value = vToDate.ToString("yyyy-MM-dd");

                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader rdr = objSql.ExecuteReader(objSqlCon, System.Data.CommandType.StoredProcedure, vSPName, objSqlParam);
                while (rdr.Read())
                {
                    // Date is formatted with slashes and without a time, then parsed back by the
                    // DateTime column. InTime and OutTime keep their seconds here, unlike in
                    // GelAllEmpShifts.
                    table.Rows.Add(rdr["Emp_Id"],
                        rdr["id"],
                        rdr["AttReg_Id"],
                        rdr["Shift_id"],
                        Convert.ToDateTime(rdr["Date"]).ToString("yyyy/MM/dd"),
                        Convert.ToDateTime(rdr["InTime"]).ToString("yyyy/MM/dd HH:mm:ss"),
                        Convert.ToDateTime(rdr["OutTime"]).ToString("yyyy/MM/dd HH:mm:ss"),
                        rdr["Remark"],
                        rdr["Branch_Id"]);
                }
                rdr.Close();
                return table;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmployeeTimeRecord : " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }


        /// <summary>
        /// Reports whether the procedure finds a matching lock for the branch and date range.
        /// Returns 1 if it returns any row, 0 if it returns none, and -1 on failure.
        /// </summary>
        public int CheckAttLockStatus(int vBranchId, DateTime vFromDate, DateTime vToDate, int vStatus)
        {
            SqlConnection objSqlCon = null;
            int AttLockStatus = 0;
            try
            {
                ClearErrors();
                string vSPName = "spCheckAttLockStatus";
                SqlParameter[] objSqlParam = new SqlParameter[4];
                objSqlParam[0] = new SqlParameter("@vBranchId", SqlDbType.BigInt);
                objSqlParam[0].Value = vBranchId;
                objSqlParam[1] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                objSqlParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
                objSqlParam[2] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                objSqlParam[2].Value = vToDate.ToString("yyyy-MM-dd");
                objSqlParam[3] = new SqlParameter("@vStatus", SqlDbType.TinyInt);
                // vStatus is sent as TinyInt, which holds only 0 to 255.
                objSqlParam[3].Value = vStatus;

                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader rdr = objSql.ExecuteReader(objSqlCon, System.Data.CommandType.StoredProcedure, vSPName, objSqlParam);
                // Only whether rows exist matters here; no column values are read.
                if (rdr.HasRows)
                {
                    AttLockStatus = 1;
                }
                else
                {
                    AttLockStatus = 0;
                }
                rdr.Close();
                return AttLockStatus;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_CheckAttLockStatus:" + ex.Message;
                return -1;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }



        /// <summary>
        /// Lists the payslips for an employee with the payslip date as display text.
        /// </summary>
        public DataTable GetEmployeePayslipGrid(int vEmpId)
        {
           
            // Opening the connection below replaces this placeholder object, so the finally block
            // closes whichever connection was opened.
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable objList = new DataTable();
                objList.Columns.Add("Id", typeof(int));
                objList.Columns.Add("Emp_Id", typeof(int));
                objList.Columns.Add("EmpName", typeof(string));
                // PayslipDate is untyped, so it keeps the "dd-MM-yyyy" text exactly as formatted.
                // A PayslipDate column in this table cannot be sorted as a date.
                objList.Columns.Add("PayslipDate");
                objList.Columns.Add("Emp_Code", typeof(string));

                string vSPName = "spGetEmpPayslipGrid";
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlParameter[] objSqlParam = new SqlParameter[1];
                objSqlParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                while (objSqlRdr.Read())
                {
                    // Convert.ToInt32 throws on a DBNull Id or Emp_Id. The catch then returns null
                    // for the whole list.
                    objList.Rows.Add(Convert.ToInt32(objSqlRdr["Id"]), Convert.ToInt32(objSqlRdr["Emp_Id"]), objSqlRdr["EmployeeName"],
                        Convert.ToDateTime(objSqlRdr["PayslipDate"]).ToString("dd-MM-yyyy"), objSqlRdr["Emp_Code"]);
                }
                objSqlRdr.Close();
                return objList;
            }
            catch (Exception e)
            {
                // This method writes ErrorFlag and ErrorLog, while the shift and time record
                // methods write vErrorFlag and vErrorLog.
                ErrorFlag = true;
                ErrorLog = "db_GetEmployeePayslipGrid# " + e.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Same as GetEmployeePayslipGrid, but limited to one tax year and with the period id of
        /// each payslip added as a sixth column.
        /// </summary>
        public DataTable GetEmployeePayslipGridNew(int vEmpId, int taxyear)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable objList = new DataTable();
                objList.Columns.Add("Id", typeof(int));
                objList.Columns.Add("Emp_Id", typeof(int));
                objList.Columns.Add("EmpName", typeof(string));
                objList.Columns.Add("PayslipDate");
                objList.Columns.Add("Emp_Code", typeof(string));
                objList.Columns.Add("PeriodId", typeof(int));

                string vSPName = "spGetEmpPayslipGridNew";
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlParameter[] objSqlParam = new SqlParameter[2];
                objSqlParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                // The int tax year is sent as BigInt, which always holds it.
                objSqlParam[1] = new SqlParameter("@TaxYear", SqlDbType.BigInt);
                objSqlParam[1].Value = taxyear;
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                while (objSqlRdr.Read())
                {
                    // period_Id goes through Convert.ToInt32, so a DBNull period makes the call
                    // return null.
                    objList.Rows.Add(Convert.ToInt32(objSqlRdr["Id"]), Convert.ToInt32(objSqlRdr["Emp_Id"]), objSqlRdr["EmployeeName"],
                        Convert.ToDateTime(objSqlRdr["PayslipDate"]).ToString("dd-MM-yyyy"), objSqlRdr["Emp_Code"], Convert.ToInt32(objSqlRdr["period_Id"]));
                }
                objSqlRdr.Close();
                return objList;
            }
            catch (Exception e)
            {
                ErrorFlag = true;
                ErrorLog = "db_GetEmployeePayslipGrid# " + e.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }


        /// <summary>
        /// Finds the job role and the break-ignore setting for an employee on a given shift and
        /// day.
        /// </summary>
        public DataTable GetJobRoleEmpIdShId(int vEmpId, int vShiftId, DateTime vShiftDate)
        {
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                DataTable objList = new DataTable();
                objList.Columns.Add("JobRoleId");
                objList.Columns.Add("IgnorBreak");

                // The procedure is called through a text EXEC batch rather than
                // CommandType.StoredProcedure. The values are still bound as parameters and are
                // not joined into the SQL text.
                string vSQL = "EXEC spGetJobRoleEmpIdShId @EmpId, @ShiftId, @ShiftDate";
                SqlParameter[] objSqlParam = new SqlParameter[3];
                // The ids are sent as VarChar strings. Twenty characters hold any int, the longest
                // being the eleven-character value -2147483648.
                objSqlParam[0] = new SqlParameter("@EmpId", SqlDbType.VarChar, 20);
                objSqlParam[0].Value = vEmpId.ToString();
                objSqlParam[1] = new SqlParameter("@ShiftId", SqlDbType.VarChar, 20);
                objSqlParam[1].Value = vShiftId.ToString();
                // "yyyy-MM-dd" always produces exactly ten characters, so the VarChar(10) size
                // holds it with nothing cut off.
                objSqlParam[2] = new SqlParameter("@ShiftDate", SqlDbType.VarChar, 10);
                objSqlParam[2].Value = vShiftDate.ToString("yyyy-MM-dd");

                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.Text, vSQL, objSqlParam);
                while (objSqlRdr.Read())
                {
                    // Both columns are untyped, so whatever the reader returns is stored as text,
                    // and DBNull stays as a null cell.
                    objList.Rows.Add(objSqlRdr["JobRoleId"], objSqlRdr["IgnoreBreak"]);
                }
                objSqlRdr.Close();
                return objList;
            }
            catch (Exception objex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetJobRoleEmpIdShId :" + objex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns the break-out and break-in times recorded under one shift time record id. The
        /// result is empty if there are none.
        /// </summary>
        public DataTable GetBrTRByShTr(int vShTrId)
        {
            DataTable objTable = new DataTable();
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                objTable.Columns.Add("BreakId").DataType = typeof(int);
                objTable.Columns.Add("BOutTime").DataType = typeof(DateTime);
                objTable.Columns.Add("BInTime").DataType = typeof(DateTime);
                string vSQL = "EXEC spGetBrTRByShTr @ShTrId";
                SqlParameter[] objSqlParam = new SqlParameter[1];
                objSqlParam[0] = new SqlParameter("@ShTrId", SqlDbType.VarChar, 20);
                objSqlParam[0].Value = vShTrId.ToString();
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.Text, vSQL, objSqlParam);
                while (objSqlRdr.Read())
                {
                    // Break times are cut to minutes by the format string and then parsed back by
                    // the DateTime columns. A DBNull BreakOut or BreakIn makes the whole call
                    // return null.
                    objTable.Rows.Add(objSqlRdr["Break_id"], Convert.ToDateTime(objSqlRdr["BreakOut"]).ToString("yyyy/MM/dd HH:mm"), Convert.ToDateTime(objSqlRdr["BreakIn"]).ToString("yyyy/MM/dd HH:mm"));
                }
                objSqlRdr.Close();
                return objTable;
            }
            catch (Exception objex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBreakTimeRecord db:" + objex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }
        /// <summary>
        /// Returns the status number the procedure gives for the logged-in user and the attendance
        /// record.
        /// </summary>
        public int GetStatusFromLateEarlyAction(int vLoggedinId, int vATTRId)
        {
            int Status = 0;
            try
            {
                ClearErrors();
                string vSPName = "spGetStatusFromLateEarlyAction";
                SqlParameter[] objSqlParam = new SqlParameter[2];
                objSqlParam[0] = new SqlParameter("@vLoggedinId", SqlDbType.BigInt);
                objSqlParam[0].Value = vLoggedinId;
                objSqlParam[1] = new SqlParameter("@vATTRId", SqlDbType.BigInt);
                objSqlParam[1].Value = vATTRId;

                // ExecuteScalar is given a connection string rather than an open connection, so
                // this method has no connection of its own to close. Convert.ToInt32 turns a null
                // scalar into 0 but throws on DBNull.
                Status = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vSPName, objSqlParam));
                return Status;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetStatusFromLateEarlyAction :" + ex.Message;
                // Returns the same default 0 on failure as a real 0 result, so only vErrorFlag
                // tells the two apart.
                return Status;
            }
        }

        /// <summary>
        /// Reports whether the transfer procedure returns any row for the employee.
        /// </summary>
        public Boolean CheckIsTransferStatus(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                string vSPName = "spIsEmpTransfer";
                SqlParameter[] objSqlParam = new SqlParameter[1];
                objSqlParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                // The reader is not read; only the presence of rows decides the result. The
                // finally block still runs after both returns.
                if (objSqlRdr.HasRows)
                {
                    return true;
                }
                return false;
            }
            catch (Exception objex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_CheckIsTransferStatus :" + objex.Message;
                // false here is the same value as "not transferred"; check vErrorFlag to tell a
                // failure apart.
                return false;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Gets the transfer date and the previous branch for an employee, starting from vFromDate.
        /// </summary>
        public DataTable GetTransferDetail(int vEmpId, DateTime vFromDate)
        {
            SqlConnection objSqlCon = new SqlConnection();
            DataTable objTable = new DataTable();
            try
            {
                ClearErrors();
                objTable.Columns.Add("EmpId").DataType = typeof(int);
                objTable.Columns.Add("TransferDate").DataType = typeof(DateTime);
                objTable.Columns.Add("Old_BranchId").DataType = typeof(int);
                string vSPName = "spGetTransferEmpDetail";
                SqlParameter[] objSqlParam = new SqlParameter[2];
                objSqlParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                objSqlParam[1] = new SqlParameter("@vFromDate", SqlDbType.DateTime);
                objSqlParam[1].Value = vFromDate.ToString("yyyy-MM-dd");
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                // Uses if rather than while, so at most one row is copied, whatever the procedure
                // returns first. The result is an empty table with the three columns when there
                // are no rows.
                if (objSqlRdr.Read())
                {
                    // Transfer_Date is formatted date-only, so the DateTime column holds it at
                    // midnight.
                    objTable.Rows.Add(objSqlRdr["EmpId"], Convert.ToDateTime(objSqlRdr["Transfer_Date"]).ToString("yyyy-MM-dd"), objSqlRdr["Old_BranchId"]);
                }
                return objTable;
            }
            catch (Exception objex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetTransferDetail :" + objex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Loads the right-to-work check records of an employee into a wide table of question
        /// answers.
        /// </summary>
        public DataTable GetComplianceByEmpIdDt(int pEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable objTab = new DataTable();
                // The column order defines the row layout used below. Adding, removing or
                // reordering a column means changing the Rows.Add argument list to match.
                objTab.Columns.Add("Id", typeof(int));
                objTab.Columns.Add("DOC");
                objTab.Columns.Add("CheckType", typeof(int));
                // The ListA, ListB group and Step columns are typed int, so each reader value must
                // convert to an int or be DBNull, or the call fails and returns null.
                objTab.Columns.Add("ListAQues1", typeof(int));
                objTab.Columns.Add("ListAQues2", typeof(int));
                objTab.Columns.Add("ListAQues3", typeof(int));
                objTab.Columns.Add("ListAQues4", typeof(int));
                objTab.Columns.Add("ListAQues5", typeof(int));
                objTab.Columns.Add("ListAQues6", typeof(int));
                objTab.Columns.Add("ListAQues7", typeof(int));
                objTab.Columns.Add("ListAQues8", typeof(int));
                objTab.Columns.Add("ListAQues9", typeof(int));
                objTab.Columns.Add("ListAQues10", typeof(int));
                objTab.Columns.Add("ListBG1Ques1", typeof(int));
                objTab.Columns.Add("ListBG1Ques2", typeof(int));
                objTab.Columns.Add("ListBG1Ques3", typeof(int));
                objTab.Columns.Add("ListBG1Ques4", typeof(int));
                objTab.Columns.Add("ListBG2Ques1", typeof(int));
                objTab.Columns.Add("ListBG2Ques2", typeof(int));
                objTab.Columns.Add("ListBG2Ques3", typeof(int));
                objTab.Columns.Add("Step2Ques1", typeof(int));
                objTab.Columns.Add("Step2Ques2", typeof(int));
                objTab.Columns.Add("Step2Ques3", typeof(int));
                objTab.Columns.Add("Step2Ques4", typeof(int));
                objTab.Columns.Add("Step2Ques5", typeof(int));
                objTab.Columns.Add("Step2Ques6", typeof(int));
                objTab.Columns.Add("chkStep3Copy1", typeof(int));
                objTab.Columns.Add("chkStep3Copy2", typeof(int));
                objTab.Columns.Add("ExcuseListAStatus", typeof(int));
                objTab.Columns.Add("ExcuseListBG1Status", typeof(int));
                objTab.Columns.Add("ExcuseListBG2Status", typeof(int));
                objTab.Columns.Add("FollowUpDate");
                // CompList is untyped and receives the List column as text.
                objTab.Columns.Add("CompList");
                string vSPName = "spGetEmpRightToWorkInfo";
                SqlParameter[] objSqlParam = new SqlParameter[1];
                objSqlCon = objSql.OpenDatabaseConnection();
                objSqlParam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                objSqlParam[0].Value = pEmpId;
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                while (objSqlRdr.Read())
                {
                    // The reader's short column names map by position to the longer table names:
                    // LAS1-10 to ListAQues1-10, LBG1S1-4 to ListBG1Ques1-4, LBG2S1-3 to
                    // ListBG2Ques1-3, S2CS1-6 to Step2Ques1-6, and S3CS1-2 to chkStep3Copy1-2. DOC
                    // and FollowUPDate become "dd/MM/yyyy" text, and a DBNull in either one
                    // throws.
                    objTab.Rows.Add(objSqlRdr["Id"], Convert.ToDateTime(objSqlRdr["DOC"]).ToString("dd/MM/yyyy"), objSqlRdr["CheckType"], objSqlRdr["LAS1"], objSqlRdr["LAS2"], objSqlRdr["LAS3"], objSqlRdr["LAS4"], objSqlRdr["LAS5"], objSqlRdr["LAS6"], objSqlRdr["LAS7"], objSqlRdr["LAS8"], objSqlRdr["LAS9"], objSqlRdr["LAS10"], objSqlRdr["LBG1S1"], objSqlRdr["LBG1S2"], objSqlRdr["LBG1S3"], objSqlRdr["LBG1S4"], objSqlRdr["LBG2S1"], objSqlRdr["LBG2S2"], objSqlRdr["LBG2S3"], objSqlRdr["S2CS1"], objSqlRdr["S2CS2"], objSqlRdr["S2CS3"], objSqlRdr["S2CS4"], objSqlRdr["S2CS5"], objSqlRdr["S2CS6"], objSqlRdr["S3CS1"], objSqlRdr["S3CS2"], objSqlRdr["ExcuseListAStatus"], objSqlRdr["ExcuseListBG1Status"], objSqlRdr["ExcuseListBG2Status"], Convert.ToDateTime(objSqlRdr["FollowUPDate"]).ToString("dd/MM/yyyy"), objSqlRdr["List"]);
                }
                objSqlRdr.Close();
                return objTab;
            }
            catch (Exception e)
            {
                ErrorFlag = true;
                ErrorLog = "GetComplianceByEmpIdDt DB# " + e.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns time records joined with shift times for a group of employees over a date and
        /// time range.
        /// </summary>
        public DataTable GetEmpTRData(DateTime pFromDate, DateTime pToDate, string vEmpID)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable objList = new DataTable();
                objList.Columns.Add("TRId");
                objList.Columns.Add("EmpId");
                objList.Columns.Add("AttRegId");
                objList.Columns.Add("TRDate").DataType = typeof(DateTime);
                objList.Columns.Add("InTime").DataType = typeof(DateTime);
                // OutTime is untyped, unlike InTime, so it keeps its formatted "yyyy/MM/dd HH:mm"
                // text. InTime is parsed back into a DateTime.
                objList.Columns.Add("OutTime");
                objList.Columns.Add("Defaulter");
                objList.Columns.Add("ShiftId");
                objList.Columns.Add("SInTime");
                objList.Columns.Add("SOutTime");
                objList.Columns.Add("PlusDay");
                objList.Columns.Add("BranchId");
                objList.Columns.Add("Remark");
                string vSPName = "spGetEmpTRData";
                SqlParameter[] objSqlParam = new SqlParameter[3];
                objSqlParam[0] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // This method sends the full time of day, unlike the date-only methods above, so
                // the range can start and end partway through a day.
                objSqlParam[0].Value = pFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                objSqlParam[1] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                objSqlParam[1].Value = pToDate.ToString("yyyy-MM-dd HH:mm:ss");
                // The employee list is sent as an Xml parameter, so vEmpID must be well-formed XML
                // or the call fails and returns null.
                objSqlParam[2] = new SqlParameter("@EmpID", SqlDbType.Xml);
                objSqlParam[2].Value = vEmpID;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                while (objSqlRdr.Read())
                {
                    string vBranchId = string.Empty;
                    // A DBNull branch becomes an empty string, so callers see "" rather than a
                    // null cell for records without a branch.
                    if ((objSqlRdr["Branch_Id"] is System.DBNull) == true)
                    {
                        vBranchId = "";
                    }
                    else
                    {
                        vBranchId = objSqlRdr["Branch_Id"].ToString();
                    }

                    // Date is passed as a DateTime object, not formatted, so TRDate keeps any time
                    // part the database stores.
                    objList.Rows.Add(objSqlRdr["id"], objSqlRdr["Employee_id"], objSqlRdr["AttReg_Id"],
                    Convert.ToDateTime(objSqlRdr["Date"]), Convert.ToDateTime(objSqlRdr["InTime"]).ToString("yyyy/MM/dd HH:mm"),
                    Convert.ToDateTime(objSqlRdr["OutTime"]).ToString("yyyy/MM/dd HH:mm"), objSqlRdr["Defaulter"], objSqlRdr["Shift_id"],
                     objSqlRdr["sInTime"], objSqlRdr["sOutTime"], objSqlRdr["PlusDay"], vBranchId, objSqlRdr["Remark"]);
                }

                objSqlRdr.Close();
                return objList;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpTRData:- " + ex.Message;
                // The catch closes the connection, and the finally block then runs
                // CloseDatabaseConncetion again on the same connection.
                objSql.CloseDatabaseConncetion(objSqlCon);
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Like GetEmpTRData, but also returns approval, validity and change status, the two R
        /// times and the shift name. The procedure returns some columns under different names, for
        /// example EmployeeId instead of Employee_id.
        /// </summary>
        public DataTable GetShiftTimeRecordData(DateTime pFromDate, DateTime pToDate, string vEmpID)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable objList = new DataTable();
                objList.Columns.Add("TRId");
                objList.Columns.Add("EmpId");
                objList.Columns.Add("AttRegId");
                objList.Columns.Add("TRDate").DataType = typeof(DateTime);
                objList.Columns.Add("InTime").DataType = typeof(DateTime);
                objList.Columns.Add("OutTime");
                objList.Columns.Add("Defaulter");
                objList.Columns.Add("Approved");
                objList.Columns.Add("Valid_Entry");
                objList.Columns.Add("ChangeStatus_Id");
                objList.Columns.Add("ShiftId");
                objList.Columns.Add("SInTime");
                objList.Columns.Add("SOutTime");
                objList.Columns.Add("PlusDay");
                objList.Columns.Add("BranchId");
                objList.Columns.Add("Remark");
                // RInTime and ROutTime are untyped, so the DateTime values added below are stored
                // as text rather than as dates.
                objList.Columns.Add("RInTime");
                objList.Columns.Add("ROutTime");
                objList.Columns.Add("ShiftName");

                
                string vSPName = "spGetEmpShiftTimeRecordData";
                SqlParameter[] objSqlParam = new SqlParameter[3];
                objSqlParam[0] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                objSqlParam[0].Value = pFromDate.ToString("yyyy-MM-dd HH:mm:ss");
                objSqlParam[1] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                objSqlParam[1].Value = pToDate.ToString("yyyy-MM-dd HH:mm:ss");
                objSqlParam[2] = new SqlParameter("@EmpID", SqlDbType.Xml);
                objSqlParam[2].Value = vEmpID;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlRdr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, vSPName, objSqlParam);
                while (objSqlRdr.Read())
                {
                    string vBranchId = string.Empty;
                    if ((objSqlRdr["Branch_Id"] is System.DBNull) == true)
                    {
                        vBranchId = "";
                    }
                    else
                    {
                        vBranchId = objSqlRdr["Branch_Id"].ToString();
                    }
                    // When RInTime is DBNull, the year-1900 placeholder is used instead, so the
                    // cell always holds a value. Callers must treat that value as "no time
                    // recorded".
                    DateTime RInTime = new DateTime(1900, 1, 1);
                    if (objSqlRdr["RInTime"] != DBNull.Value)
                    {
                        RInTime = Convert.ToDateTime(objSqlRdr["RInTime"]);
                    }
                    DateTime ROutTIme = new DateTime(1900, 1, 1);
                    // Handles ROutTime the same way as RInTime, with the same year-1900
                    // placeholder when it is DBNull.
                    if (objSqlRdr["ROutTime"] != DBNull.Value)
                    {
                        ROutTIme = Convert.ToDateTime(objSqlRdr["ROutTime"]);
                    }

                    // Nineteen values in the same order as the nineteen columns above. Approved,
                    // Valid_Entry and ChangeStatus_Id are copied as the reader returns them.
                    objList.Rows.Add(objSqlRdr["id"], objSqlRdr["EmployeeId"], objSqlRdr["AttRegId"],
                    Convert.ToDateTime(objSqlRdr["date"]), Convert.ToDateTime(objSqlRdr["InTime"]).ToString("yyyy/MM/dd HH:mm"),
                    Convert.ToDateTime(objSqlRdr["OutTime"]).ToString("yyyy/MM/dd HH:mm"), objSqlRdr["Defaulter"],
                    objSqlRdr["Approved"],objSqlRdr["Valid_Entry"] ,objSqlRdr["ChangeStatus_Id"] ,
                    objSqlRdr["ShiftId"], objSqlRdr["sInTime"], objSqlRdr["sOutTime"],
                    objSqlRdr["PlusDay"], vBranchId, objSqlRdr["Remark"],RInTime,ROutTIme ,objSqlRdr["ShiftName"]);
                }

                objSqlRdr.Close();
                return objList;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetShiftTimeRecordData:- " + ex.Message;
                // As in GetEmpTRData, the catch closes the connection, and the finally block then
                // closes it a second time.
                objSql.CloseDatabaseConncetion(objSqlCon);
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }



        #endregion
    }
}
