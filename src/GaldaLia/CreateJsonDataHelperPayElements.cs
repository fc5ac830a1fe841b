/*
 * Reads and writes payroll data for employees through stored procedures and one scalar SQL
 * function, and hands the results back as DataTables, strings, numbers or success flags. Every
 * method follows the same sequence: ClearErrors resets the shared error state, parameters are
 * built, the connection is opened through objSql, reader rows are copied into a new table, and the
 * connection is closed in finally. On any exception a method sets vErrorFlag, writes a prefixed
 * message to vErrorLog and returns a sentinel value: null, false or -1. Callers should check the
 * sentinel or vErrorFlag before using a result.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Core;
using MyPaySlipClass;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Returns the contracted hours, pay rate and fixed-hour value for one employee in one
        /// period and tax year. Columns added without a type are string columns, so numeric values
        /// arrive as text. The result is null on failure and an empty table when the procedure
        /// returns no rows.
        /// </summary>
        public DataTable GetEmployeeRate(int pEmpId, int pPeriodId, int pFlag, string pTaxYear)
        {
            // Created before the try block so that the catch and finally blocks can share the same
            // variables; the table itself is only returned on the success path.
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();
            // Starts as null so that finally can tell whether ExecuteReader ever returned a reader
            // before it tries to close one.
            SqlDataReader objSqlDataReader = null;
            try
            {
                // Clears any error left by an earlier call, so vErrorFlag and vErrorLog describe
                // only this call.
                ClearErrors();
                vDataTable.Columns.Add("EmpId");
                vDataTable.Columns.Add("ContractedHours");
                vDataTable.Columns.Add("PayRate");
                vDataTable.Columns.Add("FixHour");

                string vsqlsp;
                vsqlsp = "spGetRateForPayment";
                SqlParameter[] param = new SqlParameter[4];
                param[0] = new SqlParameter("@PeriodId", SqlDbType.BigInt);
                param[0].Value = pPeriodId;
                // The pFlag argument is sent as the pay-pattern id; nothing else in this method
                // uses it.
                param[1] = new SqlParameter("@pPayPatternId", SqlDbType.Int);
                param[1].Value = pFlag;
                param[2] = new SqlParameter("@pEmp_Id", SqlDbType.Int);
                param[2].Value = pEmpId;
                param[3] = new SqlParameter("@TaxYear", SqlDbType.NVarChar);
                param[3].Value = pTaxYear;

                objSqlConnection = objSql.OpenDatabaseConnection();
                objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    // Columns are matched by position, so the order of the reader fields here must
                    // follow the order of the columns above, for example Id to EmpId and Hours to
                    // ContractedHours.
                    vDataTable.Rows.Add(objSqlDataReader["Id"], objSqlDataReader["Hours"], objSqlDataReader["Pay_Rate"], objSqlDataReader["FixHour"]);
                }

                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmployeeRate :-" + ex.Message;
                return null;
            }
            finally
            {
                // The reader is closed before the connection, and only when it was created; if
                // OpenDatabaseConnection or ExecuteReader threw, there is no reader to close.
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Returns the Old_Emp_Code recorded for the employee. If several rows come back, each one
        /// overwrites vCode, so the last row read wins. The result is an empty string when there
        /// are no rows, because vCode starts empty and Convert.ToString turns a database NULL into
        /// an empty string. It is null on failure, which lets callers tell "no old code" apart from
        /// "lookup failed".
        /// </summary>
        public string GetOldEmpCodeFromEmpDeActiveChangeLog(int vEmpId)
        {
            SqlConnection objSqlConnection = new SqlConnection();
            try
            {
                ClearErrors();
                string vCode = string.Empty;
                string vsqlsp = "spGetOldEmpCodeFromEmpCodeChangeLog";
                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                param[0].Value = vEmpId;
                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                // The HasRows check only skips the loop; Read would also return false at once on
                // an empty result.
                if (objSqlDataReader.HasRows)
                {
                    while (objSqlDataReader.Read())
                    {
                        vCode = Convert.ToString(objSqlDataReader["Old_Emp_Code"]);
                    }
                }
                // Closes the reader before returning, while finally still holds the connection, so
                // the reader is released before its connection is closed.
                objSqlDataReader.Close();
                return vCode;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpOldEmpCode# " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Loads the full list of pay elements and their type flags (expense, NI, additional pay,
        /// holiday, attachment). It takes no filter and passes null as the parameter array.
        /// </summary>
        public DataTable GetPaymentsElements()
        {
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();

            try
            {
                ClearErrors();
                vDataTable.Columns.Add("Id");
                vDataTable.Columns.Add("Element");
                vDataTable.Columns.Add("ElementType");
                vDataTable.Columns.Add("ExpenseType");
                vDataTable.Columns.Add("NIType");
                vDataTable.Columns.Add("IsAddPay");
                vDataTable.Columns.Add("IsHoliday");
                vDataTable.Columns.Add("IsAttach");

                string vsqlsp = "spGetPaymentsElements";

                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, null);
                while (objSqlDataReader.Read())
                {
                    // Element_Type, Expense_Type and NI_Type are copied into columns named without
                    // underscores; code that reads the result must use the DataTable names, not
                    // the database names.
                    vDataTable.Rows.Add(objSqlDataReader["Id"],
                                        objSqlDataReader["Element"], objSqlDataReader["Element_Type"], objSqlDataReader["Expense_Type"],
                                        objSqlDataReader["NI_Type"], objSqlDataReader["IsAddPay"], objSqlDataReader["IsHoliday"], objSqlDataReader["IsAttach"]);
                }
                objSqlDataReader.Close();

                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetPaymentsElements :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Overload that loads only the pay elements that apply to one employee and period. It
        /// swaps the IsAddPay, IsHoliday and IsAttach columns for GroupId, so rows from the two
        /// overloads do not share a schema.
        /// </summary>
        public DataTable GetPaymentsElements(int pEmpId, int pPeriodId)
        {
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();

            try
            {
                ClearErrors();
                vDataTable.Columns.Add("Id");
                vDataTable.Columns.Add("Element");
                vDataTable.Columns.Add("ElementType");
                vDataTable.Columns.Add("ExpenseType");
                vDataTable.Columns.Add("NIType");
                vDataTable.Columns.Add("GroupId");

                string vsqlsp = "spGetPaymentsElementsByEmpId";

                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@pPeriodId", SqlDbType.BigInt);
                param[1].Value = pPeriodId;

                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    vDataTable.Rows.Add(objSqlDataReader["Id"],
                                        objSqlDataReader["Element"], objSqlDataReader["Element_Type"], objSqlDataReader["Expense_Type"],
                                        objSqlDataReader["NI_Type"], objSqlDataReader["GroupId"]);
                }
                objSqlDataReader.Close();

                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetPaymentsElements :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Returns the period NI, employee pension, student loan and period tax figures for an
        /// employee. It sends the period, a flag declared as TinyInt and the tax year to
        /// spGetEmpPayrollDeduction. A TinyInt parameter carries values from 0 to 255, so pFlag has
        /// to fall in that range.
        /// </summary>
        public DataTable GetEmpPayrollDeductions(int pEmpId, int pPeriodId, int pFlag, string taxyear)
        {
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();
            SqlDataReader objSqlDataReader = null;
            try
            {
                ClearErrors();
                vDataTable.Columns.Add("Period_NI");
                vDataTable.Columns.Add("Employee_Pension");
                vDataTable.Columns.Add("Student_Loan_Ded");
                vDataTable.Columns.Add("Period_Tax");

                string vsqlsp;
                vsqlsp = "spGetEmpPayrollDeduction";
                SqlParameter[] param = new SqlParameter[4];
                param[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@pPeriodId", SqlDbType.Int);
                param[1].Value = pPeriodId;
                param[2] = new SqlParameter("@pFlag", SqlDbType.TinyInt);
                param[2].Value = pFlag;
                param[3] = new SqlParameter("@TaxYear", SqlDbType.NVarChar);
                param[3].Value = taxyear;

                objSqlConnection = objSql.OpenDatabaseConnection();
                objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    vDataTable.Rows.Add(objSqlDataReader["Period_NI"],
                                        objSqlDataReader["Employee_Pension"], objSqlDataReader["Student_Loan_Ded"], objSqlDataReader["Period_Tax"]);
                }
                // The reader is not closed here; finally closes it along with the connection, on
                // the success path and the failure path alike.
                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayrollDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Lists the attachment-type deductions for an employee in a period, as id, element name
        /// and deducted amount. All three numeric inputs are sent as BigInt.
        /// </summary>
        public DataTable GetEmpAttachmentMaster(int pEmpId, int periodid, int flag)
        {
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();
            SqlDataReader objSqlDataReader = null;
            try
            {
                ClearErrors();
                vDataTable.Columns.Add("id");
                vDataTable.Columns.Add("Element");
                vDataTable.Columns.Add("Deduction");

                string vsqlsp;
                vsqlsp = "spGetEmpAttachmentMaster";
                SqlParameter[] param = new SqlParameter[3];
                param[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@PeriodId", SqlDbType.BigInt);
                param[1].Value = periodid;
                param[2] = new SqlParameter("@Flag", SqlDbType.BigInt);
                param[2].Value = flag;

                objSqlConnection = objSql.OpenDatabaseConnection();
                objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    // The database column Deducted_Amt is stored in the column named Deduction.
                    vDataTable.Rows.Add(objSqlDataReader["id"],
                        objSqlDataReader["Element"],
                        objSqlDataReader["Deducted_Amt"]);
                }
                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Returns every deduction row of an employee for a period: the stored amount, hours and
        /// rate, together with the element's descriptive fields, pay rate, pay pattern and group.
        /// All fifteen columns are strings, so callers must parse Amount, Hours and Rate before
        /// doing any arithmetic.
        /// </summary>
        public DataTable GetEmpDeductions(int pEmpId, int pPeriodId)
        {
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();
            SqlDataReader objSqlDataReader = null;
            try
            {
                ClearErrors();
                vDataTable.Columns.Add("Id");
                vDataTable.Columns.Add("EmpId");
                vDataTable.Columns.Add("PeriodId");
                vDataTable.Columns.Add("ElementId");
                vDataTable.Columns.Add("Amount");
                vDataTable.Columns.Add("Hours");
                vDataTable.Columns.Add("Rate");
                vDataTable.Columns.Add("InUse");
                vDataTable.Columns.Add("Element");
                vDataTable.Columns.Add("ElementType");
                vDataTable.Columns.Add("ExpenseType");
                vDataTable.Columns.Add("NIType");
                vDataTable.Columns.Add("PayRate");
                vDataTable.Columns.Add("PayPatternId");
                vDataTable.Columns.Add("GroupId");

                string vsqlsp;
                vsqlsp = "spGetEmpDeduction";
                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@pPeriodId", SqlDbType.Int);
                param[1].Value = pPeriodId;

                objSqlConnection = objSql.OpenDatabaseConnection();
                objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    // The fifteen values are matched by position against the fifteen columns
                    // declared above; adding or moving a column means changing both lists in the
                    // same order.
                    vDataTable.Rows.Add(
                        objSqlDataReader["Id"], objSqlDataReader["Emp_Id"], objSqlDataReader["Period_Id"],
                        objSqlDataReader["Element_Id"], objSqlDataReader["Amount"], objSqlDataReader["Hours"],
                        objSqlDataReader["Rate"], objSqlDataReader["InUse"], objSqlDataReader["Element"],
                        objSqlDataReader["Element_Type"], objSqlDataReader["Expense_Type"], objSqlDataReader["NI_Type"],
                        objSqlDataReader["Pay_Rate"], objSqlDataReader["PayPatternId"], objSqlDataReader["GroupId"]);
                }
                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Overload that calls the same procedure as the four-argument version but sends only
        /// employee and period, and also reads a PGL field. If the returned result has no PGL
        /// column, the reader's indexer throws, the catch logs the error and the method returns
        /// null.
        /// </summary>
        public DataTable GetEmpPayrollDeductions(int pEmpId, int pPeriodId)
        {
            DataTable vDataTable = new DataTable();
            SqlConnection objSqlConnection = new SqlConnection();
            SqlDataReader objSqlDataReader = null;
            try
            {
                ClearErrors();
                vDataTable.Columns.Add("Period_NI");
                vDataTable.Columns.Add("Employee_Pension");
                vDataTable.Columns.Add("Student_Loan_Ded");
                vDataTable.Columns.Add("Period_Tax");
                vDataTable.Columns.Add("PGL");

                string vsqlsp;
                vsqlsp = "spGetEmpPayrollDeduction";
                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@pPeriodId", SqlDbType.Int);
                param[1].Value = pPeriodId;

                objSqlConnection = objSql.OpenDatabaseConnection();
                objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    vDataTable.Rows.Add(objSqlDataReader["Period_NI"],
                                        objSqlDataReader["Employee_Pension"], objSqlDataReader["Student_Loan_Ded"], objSqlDataReader["Period_Tax"], objSqlDataReader["PGL"]);
                }
                return vDataTable;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objSqlDataReader != null)
                    objSqlDataReader.Close();
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Removes one deduction record, identified by employee and record id, and passes the
        /// acting user id along. It returns true whenever the procedure runs without throwing; zero
        /// rows affected still counts as success. No connection is held here, because
        /// ExecuteNonQuery receives a connection string.
        /// </summary>
        public bool DeletePayDeduction(int pEmpId, int pRecId, int pUserId)
        {
            try
            {
                ClearErrors();
                string vsqlsp = "spDeletePayDeduction";
                SqlParameter[] param = new SqlParameter[3];
                param[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@RecId", SqlDbType.BigInt);
                param[1].Value = pRecId;
                param[2] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[2].Value = pUserId;
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vsqlsp, param);
                return true;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddUpdatePayDeduction :-" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Returns per-day hours and amounts for an employee, as Id, Hours and Amt. Only the start
        /// date is sent to the procedure.
        /// </summary>
        public DataTable GetEmpPayrollHours(int pEmpId, DateTime pFrmDate, DateTime pEndDate)
        {
            SqlConnection objSqlConnection = null;
            try
            {
                ClearErrors();
                DataTable TDt = new System.Data.DataTable();
                TDt.Columns.Add("Id");
                TDt.Columns.Add("Hours");
                TDt.Columns.Add("Amt");


                string vsqlsp = "GetEmpDayHours";
                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@StartDate", SqlDbType.DateTime);
                // The date is sent as a yyyy-MM-dd string into a DateTime parameter, which drops
                // the time of day: 14:30 on a given day arrives as midnight of that day.
                param[1].Value = pFrmDate.ToString("yyyy-MM-dd");

                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);
                while (objSqlDataReader.Read())
                {
                    // DayHours and Amt are turned into text with ToString; a database NULL becomes
                    // an empty string instead of throwing.
                    TDt.Rows.Add(objSqlDataReader["Id"], objSqlDataReader["DayHours"].ToString(), objSqlDataReader["Amt"].ToString());
                }
                objSqlDataReader.Close();

                // DataView.ToTable returns a new DataTable that holds the same rows and columns,
                // so the caller gets a separate copy of TDt.
                DataView dataView = new DataView(TDt);
                return dataView.ToTable();
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpSchShifts :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

        /// <summary>
        /// Returns the employee's hourly pay rate on a date, from the scalar function
        /// GetEmployeeHourlyPayRate, as a double. The result is -1 on failure. -1 is used as the
        /// sentinel because 0 can be a real rate.
        /// </summary>
        public double GetEmpDailyPayRate(int pEmpId, DateTime pFromDate)
        {
            try
            {
                ClearErrors();
                double amount=0;
                string vsql;
                // A plain SQL text command with parameters, not a stored procedure; the function's
                // schema-qualified name is written directly in the query.
                vsql = "select dbo.[GetEmployeeHourlyPayRate](@pEmpId,@pDate)";

                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@pEmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@pDate", SqlDbType.DateTime);
                param[1].Value = pFromDate;

                amount=Convert.ToDouble( objSql.ExecuteScalar(objSql.connString(), CommandType.Text, vsql, param));
                
                return amount;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayRate :-" + ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Returns detail rows for one employee over a date range, as seen by the given user, with
        /// the same employee columns as GetEmployeesPeriodWise except PayFreq and IsDisable. EmpId
        /// and BranchId are typed int. Most other columns are strings or untyped, so they hold
        /// text.
        /// </summary>
        public DataTable GetEmpManAttHrs(int pEmpId, DateTime pStartDate, DateTime pEndDate, int pUserId)
        {
            SqlConnection objSqlConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable TDt = new System.Data.DataTable();
                TDt.Columns.Add("EmpId", typeof(int));
                TDt.Columns.Add("EmpCode", typeof(string));
                TDt.Columns.Add("FirstName", typeof(string));
                TDt.Columns.Add("LastName", typeof(string));
                TDt.Columns.Add("BranchId", typeof(int));
                TDt.Columns.Add("BranchName", typeof(string));
                TDt.Columns.Add("DOB");
                TDt.Columns.Add("DOJ");
                TDt.Columns.Add("Photo", typeof(string));
                TDt.Columns.Add("Age");
                TDt.Columns.Add("CategoryLetter");
                TDt.Columns.Add("ContractHours");
                TDt.Columns.Add("JobRoleName");
                TDt.Columns.Add("JobRoleId");
                TDt.Columns.Add("PayRate");

                SqlParameter[] param = null;
                string vsqlsp = "";

                vsqlsp = "spGetEmpDetailsForManAttHrs";
                param = new SqlParameter[4];
                param[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                param[1] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
                // Both dates lose their time of day through the yyyy-MM-dd format before the
                // server parses them back into DateTime.
                param[1].Value = pStartDate.ToString("yyyy-MM-dd");
                param[2] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
                param[2].Value = pEndDate.ToString("yyyy-MM-dd");
                param[3] = new SqlParameter("@vUserId", SqlDbType.BigInt);
                param[3].Value = pUserId;

                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);

                while (objSqlDataReader.Read())
                {
                    // Convert.ToInt32 is applied to Id and BranchId to match the int columns; a
                    // NULL in either field throws, and the whole call returns null.
                    TDt.Rows.Add(Convert.ToInt32(objSqlDataReader["Id"]), objSqlDataReader["Emp_Code"],
                        objSqlDataReader["FirstName"], objSqlDataReader["LastName"],
                        Convert.ToInt32(objSqlDataReader["BranchId"]), objSqlDataReader["Branch_Name"],
                        objSqlDataReader["DOB"], objSqlDataReader["DOJ"], objSqlDataReader["ImageName"],
                        objSqlDataReader["Age"], objSqlDataReader["CategoryLetter"], objSqlDataReader["ContractHours"],
                        objSqlDataReader["JobRoleName"], objSqlDataReader["JobRoleId"], objSqlDataReader["PayRate"]);
                }
                objSqlDataReader.Close();

                DataView dataView = new DataView(TDt);
                return dataView.ToTable();
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLimitedEmpForBranchSch- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }
        /// <summary>
        /// Returns a page of employees for a branch and date range in one of two modes: "First"
        /// lists them, and "SFirst" runs the search procedure with one extra argument. Any other
        /// mode throws inside the try, so the call logs "Invalid Mode: &lt;mode&gt;" and returns
        /// null. Each row gets an IsDisable flag that is derived from the pay frequency.
        /// </summary>
        public DataTable GetEmployeesPeriodWise(int pBranchId, string pMode, DateTime pStartDate, DateTime pEndDate,
                                              int pLimit, string pStatus, int pSort, int pPageNo, int pUserId, int pOffset, string pSearchString = "")
        {
            SqlConnection objSqlConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable TDt = new System.Data.DataTable();
                TDt.Columns.Add("EmpId", typeof(int));
                TDt.Columns.Add("EmpCode", typeof(string));
                TDt.Columns.Add("FirstName", typeof(string));
                TDt.Columns.Add("LastName", typeof(string));
                TDt.Columns.Add("BranchId", typeof(int));
                TDt.Columns.Add("BranchName", typeof(string));
                TDt.Columns.Add("DOB");
                TDt.Columns.Add("DOJ");
                TDt.Columns.Add("Photo", typeof(string));
                TDt.Columns.Add("Age");
                TDt.Columns.Add("CategoryLetter");
                TDt.Columns.Add("ContractHours");
                TDt.Columns.Add("JobRoleName");
                TDt.Columns.Add("JobRoleId");
                TDt.Columns.Add("PayRate");
                TDt.Columns.Add("PayFreq");
                TDt.Columns.Add("IsDisable");

                SqlParameter[] param = null;
                string vsqlsp = "";

                // The mode string is compared exactly and case-sensitively, so "first" falls
                // through to the default branch.
                switch (pMode)
                {
                    case "First":
                        vsqlsp = "spGetEmpDetailsForManualAttendance";
                        param = new SqlParameter[9];
                        // pStatus is declared as VarChar(10), so the status list has to fit within
                        // ten characters.
                        param[0] = new SqlParameter("@vStatus", SqlDbType.VarChar, 10);
                        param[0].Value = pStatus;
                        param[1] = new SqlParameter("@vBranchId", SqlDbType.SmallInt);
                        param[1].Value = pBranchId;
                        param[2] = new SqlParameter("@vLimit", SqlDbType.Int);
                        param[2].Value = pLimit;
                        // The delimiter is fixed to a comma, which tells the procedure how to
                        // split pStatus into separate status values, for example "0,1" into 0 and
                        // 1.
                        param[3] = new SqlParameter("@Delimiter", SqlDbType.Char, 1);
                        param[3].Value = ",";
                        param[4] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
                        param[4].Value = pStartDate.ToString("yyyy-MM-dd");
                        param[5] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
                        param[5].Value = pEndDate.ToString("yyyy-MM-dd");
                        param[6] = new SqlParameter("@vSorting", SqlDbType.Int);
                        param[6].Value = pSort;
                        param[7] = new SqlParameter("@vPageNo", SqlDbType.Int);
                        param[7].Value = pPageNo;
                        // In this mode the user id is sent as an NVarChar(8000) holding the
                        // number's text, while the SFirst branch sends it as Int.
                        param[8] = new SqlParameter("@vUserId", SqlDbType.NVarChar, 8000);
                        param[8].Value = pUserId;
                        break;
                    case "SFirst":
                        vsqlsp = "spSearchEmpDetailsForManualAttendance";
                        // Same first nine parameters as the "First" branch, plus a tenth: @vEmpId.
                        param = new SqlParameter[10];
                        param[0] = new SqlParameter("@vStatus", SqlDbType.VarChar, 10);
                        param[0].Value = pStatus;
                        param[1] = new SqlParameter("@vBranchId", SqlDbType.SmallInt);
                        param[1].Value = pBranchId;
                        param[2] = new SqlParameter("@vLimit", SqlDbType.Int);
                        param[2].Value = pLimit;
                        param[3] = new SqlParameter("@Delimiter", SqlDbType.Char, 1);
                        param[3].Value = ",";
                        param[4] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
                        param[4].Value = pStartDate.ToString("yyyy-MM-dd");
                        param[5] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
                        param[5].Value = pEndDate.ToString("yyyy-MM-dd");
                        param[6] = new SqlParameter("@vSorting", SqlDbType.Int);
                        param[6].Value = pSort;
                        param[7] = new SqlParameter("@vPageNo", SqlDbType.Int);
                        param[7].Value = pPageNo;
                        param[8] = new SqlParameter("@vUserId", SqlDbType.Int);
                        param[8].Value = pUserId;
                        // pOffset is sent as @vEmpId, so in SFirst mode the value given as the
                        // offset is what the procedure receives as an employee id.
                        param[9] = new SqlParameter("@vEmpId", SqlDbType.Int);
                        param[9].Value = pOffset;
                        break;
                    default: throw new Exception("Invalid Mode: " + pMode);
                }

                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);

                while (objSqlDataReader.Read())
                {
                    // Resets to 0 for each row, so the flag never carries over from the row
                    // before. A PayFreq of 4 gives IsDisable 1 and any other value gives 0; for
                    // example, a PayFreq of 1 gives 0.
                    int vIsDisable = 0;
                    // PayFreq goes through Convert.ToInt32, so a NULL pay frequency throws, and
                    // the whole call returns null instead of skipping that row.
                    if (Convert.ToInt32(objSqlDataReader["PayFreq"]) == 4)
                    { vIsDisable = 1; };
                    TDt.Rows.Add(Convert.ToInt32(objSqlDataReader["Id"]), objSqlDataReader["Emp_Code"],
                        objSqlDataReader["FirstName"], objSqlDataReader["LastName"],
                        Convert.ToInt32(objSqlDataReader["BranchId"]), objSqlDataReader["Branch_Name"],
                        objSqlDataReader["DOB"], objSqlDataReader["DOJ"], objSqlDataReader["ImageName"],
                        objSqlDataReader["Age"], objSqlDataReader["CategoryLetter"], objSqlDataReader["ContractHours"],
                        objSqlDataReader["JobRoleName"], objSqlDataReader["JobRoleId"], objSqlDataReader["PayRate"],
                        Convert.ToInt32(objSqlDataReader["PayFreq"]), vIsDisable);
                }
                objSqlDataReader.Close();

                DataView dataView = new DataView(TDt);
                return dataView.ToTable();
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLimitedEmpForBranchSch- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }
        /// <summary>
        /// Inserts or updates an employee's manual basic hours and rate for a date range, for a job
        /// role and branch, and records the user who made the change. It returns true if the
        /// procedure runs without throwing.
        /// </summary>
        public bool AddUpdateWeeklyManualHours(
                                            int pEmpId, double pHours, double pRate, int pFlag,
                                            int pJRId, int pBranchId, DateTime pFromDate, DateTime pToDate, int pUserId)
        {
            try
            {
                ClearErrors();
                string vsqlsp = "spAddUpdateEmpManualHours";
                SqlParameter[] param = new SqlParameter[9];
                param[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                param[0].Value = pEmpId;
                // Hours and rate are doubles but are sent as decimal(18,4), so each value carries
                // at most four decimal places, for example 7.5 hours goes as 7.5000.
                param[1] = new SqlParameter("@BasicHr", SqlDbType.Decimal);
                param[1].Value = pHours;
                param[1].Precision = 18;
                param[1].Scale = 4;
                param[2] = new SqlParameter("@BasicRate", SqlDbType.Decimal);
                param[2].Value = pRate;
                param[2].Precision = 18;
                param[2].Scale = 4;
                // pFlag is sent as the @Status parameter; this method gives it no meaning of its
                // own.
                param[3] = new SqlParameter("@Status", SqlDbType.Int);
                param[3].Value = pFlag;
                param[4] = new SqlParameter("@JobRoleId", SqlDbType.BigInt);
                param[4].Value = pJRId;
                param[5] = new SqlParameter("@BranchId", SqlDbType.BigInt);
                param[5].Value = pBranchId;
                param[6] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // From and To dates lose their time of day, so the stored range is defined by
                // whole days.
                param[6].Value = pFromDate.ToString("yyyy-MM-dd");
                param[7] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[7].Value = pToDate.ToString("yyyy-MM-dd");
                param[8] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[8].Value = pUserId;


                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vsqlsp, param);
                return true;
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddUpdateWeeklyManualHours :-" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Searches the employees of a branch visible to a user by a text fragment and returns id,
        /// code and a combined display name. The status filter is fixed to the list "0,1,2,7" and
        /// cannot be changed by the caller.
        /// </summary>
        public DataTable GetSEmplManAtt(int pBranchId, int pUserId, string pSearchString)
        {
            SqlConnection objSqlConnection = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable TDt = new System.Data.DataTable();
                TDt.Columns.Add("EmpId", typeof(int));
                TDt.Columns.Add("EmpCode", typeof(string));
                TDt.Columns.Add("EmpName", typeof(string));

                SqlParameter[] param = null;
                string vsqlsp = "";

                vsqlsp = "spGetSearchEmpsManAtt";
                param = new SqlParameter[4];
                param[0] = new SqlParameter("@vStatus", SqlDbType.VarChar, 100);
                param[0].Value = "0,1,2,7";
                param[1] = new SqlParameter("@vUserId", SqlDbType.Int);
                param[1].Value = pUserId;
                param[2] = new SqlParameter("@vBranchId", SqlDbType.BigInt);
                param[2].Value = pBranchId;
                // The search text is declared as NVarChar(50), so only its first fifty characters
                // reach the procedure.
                param[3] = new SqlParameter("@vSearchString", SqlDbType.NVarChar, 50);
                param[3].Value = pSearchString;


                objSqlConnection = objSql.OpenDatabaseConnection();
                SqlDataReader objSqlDataReader = objSql.ExecuteReader(objSqlConnection, CommandType.StoredProcedure, vsqlsp, param);

                while (objSqlDataReader.Read())
                {
                    // The display name is the first name, a space and the last name; a NULL part
                    // becomes an empty string, so a missing last name leaves a trailing space.
                    string EmpName = objSqlDataReader["FirstName"].ToString() + " " + objSqlDataReader["LastName"].ToString();
                    TDt.Rows.Add(Convert.ToInt32(objSqlDataReader["Id"]), objSqlDataReader["Emp_Code"], EmpName);
                }
                objSqlDataReader.Close();

                DataView dataView = new DataView(TDt);
                return dataView.ToTable();
            }
            catch (System.Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetLimitedEmpForBranchSch- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlConnection);
            }
        }

    }
}
