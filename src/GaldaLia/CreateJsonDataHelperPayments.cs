/*
 * Reads payroll, employee and branch data from SQL Server and writes attendance records, with each
 * public method wrapping one stored procedure or inline statement run through the shared objSql
 * helper. Each method calls ClearErrors at the start of its try block and builds a SqlParameter
 * array. It then either runs a scalar or non-query call against objSql.connString(), or opens a
 * connection, reads rows with a SqlDataReader and copies them by position into a newly built
 * DataTable. Exceptions raised inside the try blocks are caught: the catch sets the instance
 * fields vErrorFlag and vErrorLog and returns a sentinel such as -1, 0, null, false or the 1900
 * fallback timestamp. Those fields are shared and reset by every call, so a caller must read them
 * right after the call that failed and before making another.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

using Core;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {
        /// <summary>
        /// Returns the single value produced by spGetEmpPayRate for the employee, period, flag and
        /// tax year, or -1 when the call throws. A negative value returned by the procedure would
        /// look the same, so vErrorFlag is the reliable failure signal.
        /// </summary>
        public double GetEmpPayRate(int pEmpId, int pPeriodId, int pFlag, string TaxYear)
        {
            try
            {
                // Resets the shared error state so that vErrorFlag and vErrorLog describe only
                // this call; each method in this file does the same at the top of its try.
                ClearErrors();
                double vPayRate = 0;
                string vSqlStr;
                vSqlStr = "spGetEmpPayRate";
                // The array length must equal the number of parameters assigned below, because the
                // whole array is handed to objSql.
                SqlParameter[] vSqlParams = new SqlParameter[4];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@pPeriodId", SqlDbType.Int);
                vSqlParams[1].Value = pPeriodId;
                // @pFlag is declared TinyInt here, so the flag must fit in 0 to 255;
                // GetEmpPayments sends its flag as Int instead.
                vSqlParams[2] = new System.Data.SqlClient.SqlParameter("@pFlag", SqlDbType.TinyInt);
                vSqlParams[2].Value = pFlag;
                // No size is given for this NVarChar parameter, so SqlClient infers it from the
                // length of the tax-year string.
                vSqlParams[3] = new System.Data.SqlClient.SqlParameter("@TaxYear", SqlDbType.NVarChar);
                vSqlParams[3].Value = TaxYear;
                vPayRate = Convert.ToDouble(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vSqlStr, vSqlParams));
                return vPayRate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayRate :-" + ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Loads payment element rows for one employee and period through the six-parameter form of
        /// spGetEmpPayments, which adds month, week, flag and tax-year inputs. Returns an empty
        /// table when the procedure yields no rows and null only when an exception occurs, so
        /// callers must test for null before touching Rows.
        /// </summary>
        public DataTable GetEmpPayments(int pEmpId, int pPeriodId, int pMonthNo, int pWeekNo, int pFlag, string pTaxYear)
        {
            // Columns are added by name only, so each one has the DataTable default type of
            // string, and numeric reader values are stored in string form; anyone reading them
            // back gets strings, not numbers.
            DataTable dt = new DataTable();
            // This placeholder is replaced once OpenDatabaseConnection succeeds; if opening fails,
            // the finally block receives this unopened instance instead.
            SqlConnection objConn = new SqlConnection();
            SqlDataReader objRead = null;
            try
            {
                ClearErrors();
                // Column order here is a contract with the positional Rows.Add call below: the
                // n-th column receives the n-th reader value, whatever the names say.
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
                dt.Columns.Add("FixHour");
                dt.Columns.Add("Isholidayon");

                string vSqlStr;
                vSqlStr = "spGetEmpPayments";
                SqlParameter[] vSqlParams = new SqlParameter[6];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@pPeriodId", SqlDbType.Int);
                vSqlParams[1].Value = pPeriodId;
                vSqlParams[2] = new System.Data.SqlClient.SqlParameter("@pMonthNo", SqlDbType.Int);
                vSqlParams[2].Value = pMonthNo;
                vSqlParams[3] = new System.Data.SqlClient.SqlParameter("@pWeekNo", SqlDbType.Int);
                vSqlParams[3].Value = pWeekNo;
                vSqlParams[4] = new System.Data.SqlClient.SqlParameter("@pFlag", SqlDbType.Int);
                vSqlParams[4].Value = pFlag;
                vSqlParams[5] = new System.Data.SqlClient.SqlParameter("@TaxYear", SqlDbType.NVarChar);
                vSqlParams[5].Value = pTaxYear;

                // The reader depends on this connection staying open, which is why both are
                // released only in finally, after the loop has copied every row.
                objConn = objSql.OpenDatabaseConnection();
                objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    // Reader fields are copied in column order, which also renames them, for
                    // example Emp_Id lands in EmpId and NI_Type in NIType. A field name the
                    // procedure does not return throws IndexOutOfRangeException, and the whole
                    // call then returns null.
                    dt.Rows.Add(
                            objRead["Id"],
                            objRead["Emp_Id"],
                            objRead["Period_Id"],
                            objRead["Element_Id"],
                            objRead["Amount"],
                            objRead["Hours"],
                            objRead["Rate"],
                            objRead["InUse"],
                            objRead["Element"],
                            objRead["Element_Type"],
                            objRead["Expense_Type"],
                            objRead["NI_Type"],
                            objRead["Pay_Rate"],
                            objRead["PayPatternId"],
                            objRead["FixHour"],
                            objRead["Isholidayon"]
                           );
                }
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayments :-" + ex.Message;
                // Null here, rather than an empty table, is what separates a failed query from a
                // period with no payments.
                return null;
            }
            finally
            {
                // The reader is closed before its connection, and only if ExecuteReader got far
                // enough to assign it.
                if (objRead != null)
                    objRead.Close();
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Two-parameter overload of the same procedure. It omits the month, week, flag and
        /// tax-year inputs and returns PayFreq and GroupId in place of FixHour and Isholidayon, so
        /// the tables from the two overloads are not interchangeable even though their first
        /// fourteen columns match.
        /// </summary>
        public DataTable GetEmpPayments(int pEmpId, int pPeriodId)
        {
            DataTable dt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            SqlDataReader objRead = null;
            try
            {
                ClearErrors();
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
                dt.Columns.Add("PayFreq");
                dt.Columns.Add("GroupId");

                string vSqlStr;
                vSqlStr = "spGetEmpPayments";
                SqlParameter[] vSqlParams = new SqlParameter[2];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                // The period id goes out as BigInt here but as Int in the six-parameter overload;
                // an int argument fits either.
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@pPeriodId", SqlDbType.BigInt);
                vSqlParams[1].Value = pPeriodId;

                objConn = objSql.OpenDatabaseConnection();
                objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    // The lowercase groupid lookup still resolves, because SqlDataReader falls
                    // back to a case-insensitive name match when no exact match exists.
                    dt.Rows.Add(
                            objRead["Id"],
                            objRead["Emp_Id"],
                            objRead["Period_Id"],
                            objRead["Element_Id"],
                            objRead["Amount"],
                            objRead["Hours"],
                            objRead["Rate"],
                            objRead["InUse"],
                            objRead["Element"],
                            objRead["Element_Type"],
                            objRead["Expense_Type"],
                            objRead["NI_Type"],
                            objRead["Pay_Rate"],
                            objRead["PayPatternId"],
                            objRead["PayFreq"],
                            objRead["groupid"]
                           );
                }
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // Both overloads log under the same db_GetEmpPayments label, so the message text
                // alone does not show which one failed.
                vErrorLog = "db_GetEmpPayments :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objRead != null)
                    objRead.Close();
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Looks up one period record by id through spWeekMonthNo and returns its date range, week
        /// number, month number and tax year. Returns an empty table when no rows come back and
        /// null on error.
        /// </summary>
        public DataTable GetWeekMonthNo(int pId)
        {
            DataTable dt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            SqlDataReader objRead = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("PeriodId");
                dt.Columns.Add("FromDate");
                dt.Columns.Add("ToDate");
                dt.Columns.Add("WeekNo");
                dt.Columns.Add("MonthNo");
                dt.Columns.Add("TaxYear");

                string vSqlStr;
                vSqlStr = "spWeekMonthNo";
                SqlParameter[] vSqlParams = new SqlParameter[1];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pId", SqlDbType.BigInt);
                vSqlParams[0].Value = pId;

                objConn = objSql.OpenDatabaseConnection();
                objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    // The reader's Id field fills PeriodId, and taxyear fills TaxYear through the
                    // case-insensitive fallback. FromDate and ToDate are not formatted explicitly
                    // here, unlike in GetStartEndDate and GetEmpDetails.
                    dt.Rows.Add(
                            objRead["Id"],
                            objRead["FromDate"],
                            objRead["ToDate"],
                            objRead["WeekNo"],
                            objRead["MonthNo"],
                            objRead["taxyear"]
                           );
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
                if (objRead != null)
                    objRead.Close();
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Returns the rows of spGetEmpPayDedCommonData for an employee and period, with its
        /// hrAmtFlag, DayHrFlag and HrlyRate fields exposed as PayHrAmtFlag, LeaveDayHrFlag and
        /// PaymentRate.
        /// </summary>
        public DataTable GetEmpPayDeducsCommonData(int pEmpId, int pPeriodId)
        {
            DataTable dt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            SqlDataReader objRead = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("PayHrAmtFlag");
                dt.Columns.Add("LeaveDayHrFlag");
                dt.Columns.Add("PaymentRate");

                string vSqlStr;
                vSqlStr = "spGetEmpPayDedCommonData";
                SqlParameter[] vSqlParams = new SqlParameter[2];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@pPeriodId", SqlDbType.BigInt);
                vSqlParams[1].Value = pPeriodId;

                objConn = objSql.OpenDatabaseConnection();
                objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    // If the procedure returns several rows, all of them are appended in reader
                    // order; a caller wanting one row should check Rows.Count first.
                    dt.Rows.Add(
                            objRead["hrAmtFlag"],
                            objRead["DayHrFlag"],
                            objRead["HrlyRate"]
                           );
                }
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayDeducsCommonData:-" + ex.Message;
                return null;
            }
            finally
            {
                if (objRead != null)
                    objRead.Close();
                objSql.CloseDatabaseConncetion(objConn);
            }
        }


        /// <summary>
        /// Returns one formatted row per record from spGetEmpDetails, joining first and last name
        /// into EmpName and rendering the three date fields as text.
        /// </summary>
        public DataTable GetEmpDetails(int vEmpId)
        {
            DataTable vdtEmpDetails = new DataTable();
            // Unlike the payment methods, the reader here is a local inside the try, so the
            // finally block can release only the connection.
            SqlConnection objConn = new SqlConnection();

            try
            {
                ClearErrors();
                vdtEmpDetails.Columns.Add("EmpId");
                vdtEmpDetails.Columns.Add("EmpCode");
                vdtEmpDetails.Columns.Add("EmpName");
                vdtEmpDetails.Columns.Add("BranchId");
                vdtEmpDetails.Columns.Add("BranchCode");
                vdtEmpDetails.Columns.Add("BranchName");
                vdtEmpDetails.Columns.Add("DeptId");
                vdtEmpDetails.Columns.Add("DeptName");
                vdtEmpDetails.Columns.Add("DesId");
                vdtEmpDetails.Columns.Add("DesName");
                vdtEmpDetails.Columns.Add("DOJ");
                vdtEmpDetails.Columns.Add("EmpImg");
                vdtEmpDetails.Columns.Add("EmpStatus");
                vdtEmpDetails.Columns.Add("DOL");
                vdtEmpDetails.Columns.Add("EOLDate");
                vdtEmpDetails.Columns.Add("Email");

                string vSqlStr;

                vSqlStr = "spGetEmpDetails";
                SqlParameter[] vSqlParams = new SqlParameter[1];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = vEmpId;

                objConn = objSql.OpenDatabaseConnection();
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);

                while (objRead.Read())
                {
                    // EmpName is built by concatenation, so a DBNull first or last name becomes an
                    // empty string and leaves a stray space. DOJ, DOL and EOLDate go through
                    // Convert.ToDateTime, which throws on DBNull, so an employee with any of these
                    // unset makes the whole call return null instead of a row.
                    vdtEmpDetails.Rows.Add(
                                            objRead["Id"],
                                            objRead["Emp_Code"],
                                            objRead["FirstName"] + " " + objRead["LastName"],
                                            objRead["Branch_Id"],
                                            objRead["Branch_Code"],
                                            objRead["Branch_Name"],
                                            objRead["Dept_Id"],
                                            objRead["Department"],
                                            objRead["Designation_Id"],
                                            objRead["RoleName"],
                                            Convert.ToDateTime(objRead["DOJ"]).ToString("dd-MM-yyyy"),
                                            objRead["ImageName"],
                                            objRead["EmpStatus"],
                                            Convert.ToDateTime(objRead["DOL"]).ToString("dd-MM-yyyy"),
                                            Convert.ToDateTime(objRead["EOLDate"]).ToString("dd-MM-yyyy"),
                                            objRead["Email"]
                                          );
                }
                // Closed here on the success path; the connection itself is released in finally.
                objRead.Close();
                return vdtEmpDetails;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpDetails# " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Returns the attachment lines recorded against an employee for a period from
        /// spGetEmpAttachmentMaster, with Deducted_Amt exposed as Deduction.
        /// </summary>
        public DataTable GetEmpAttachmentMaster(int pEmpId, int periodid)
        {
            DataTable dt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            SqlDataReader objRead = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("id");
                dt.Columns.Add("Attid");
                dt.Columns.Add("Element");
                dt.Columns.Add("Deduction");

                string vSqlStr;
                vSqlStr = "spGetEmpAttachmentMaster";
                SqlParameter[] vSqlParams = new SqlParameter[2];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                // This procedure's period parameter is named @PeriodId, without the p prefix used
                // by the other calls; the name must match the procedure exactly because
                // StoredProcedure calls bind parameters by name.
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@PeriodId", SqlDbType.BigInt);
                vSqlParams[1].Value = periodid;

                objConn = objSql.OpenDatabaseConnection();
                objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    dt.Rows.Add(
                            objRead["id"],
                            objRead["AttId"],
                            objRead["Element"],
                            objRead["Deducted_Amt"]
                           );
                }
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // Failures here are logged under the db_GetEmpDeductions label, so search for that
                // text when tracing this method's errors.
                vErrorLog = "db_GetEmpDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objRead != null)
                    objRead.Close();
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Returns the full list from spGetDeductionElements with its type columns and the
        /// IsAddPay, IsHoliday and IsAttach flags; it takes no inputs, so the result does not
        /// depend on employee or period.
        /// </summary>
        public DataTable GetDeductionElements()
        {
            DataTable dt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            try
            {
                ClearErrors();
                dt.Columns.Add("Id");
                dt.Columns.Add("Element");
                dt.Columns.Add("ElementType");
                dt.Columns.Add("ExpenseType");
                dt.Columns.Add("NIType");
                dt.Columns.Add("IsAddPay");
                dt.Columns.Add("IsHoliday");
                dt.Columns.Add("IsAttach");

                string vSqlStr;
                vSqlStr = "spGetDeductionElements";
                objConn = objSql.OpenDatabaseConnection();
                // Uses the ExecuteReader overload without a parameter array because this procedure
                // is called with none.
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr);
                while (objRead.Read())
                {
                    dt.Rows.Add(
                            objRead["Id"],
                            objRead["Element"],
                            objRead["Element_Type"],
                            objRead["Expense_Type"],
                            objRead["NI_Type"],
                            objRead["IsAddPay"],
                            objRead["IsHoliday"],
                            objRead["IsAttach"]
                           );
                }
                objRead.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetDeductionElements :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Returns the From_Range, To_Range and Rate rows for an employee and period. The method
        /// name and the procedure name differ, so search for spGetEmpAttachments when tracing it.
        /// </summary>
        public DataTable GetAttachmentDeductions(int pEmpId, int pperiodid)
        {
            DataTable dt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            SqlDataReader objRead = null;
            try
            {
                ClearErrors();
                dt.Columns.Add("id");
                dt.Columns.Add("AttachmentId");
                dt.Columns.Add("From_Range");
                dt.Columns.Add("To_Range");
                dt.Columns.Add("Rate");

                string vSqlStr;
                vSqlStr = "spGetEmpAttachments";
                SqlParameter[] vSqlParams = new SqlParameter[2];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@pEmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@pPeriodId", SqlDbType.BigInt);
                vSqlParams[1].Value = pperiodid;

                objConn = objSql.OpenDatabaseConnection();
                objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    // These output columns keep the procedure's underscore names, unlike the
                    // renamed columns in most other methods here.
                    dt.Rows.Add(
                            objRead["id"],
                            objRead["AttachmentId"],
                            objRead["From_Range"],
                            objRead["To_Range"],
                            objRead["Rate"]
                           );
                }
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetAttachmentDeductions :-" + ex.Message;
                return null;
            }
            finally
            {
                if (objRead != null)
                    objRead.Close();
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
        /// <summary>
        /// Returns the start and end of a period as text from spGetStartEndDate, exposed as
        /// WeekStartDate and WeekEndDate.
        /// </summary>
        public DataTable GetStartEndDate(int pPeriodId)
        {
            DataTable vdtDate = new DataTable();
            SqlConnection objConn = new SqlConnection();

            try
            {
                ClearErrors();
                vdtDate.Columns.Add("WeekStartDate");
                vdtDate.Columns.Add("WeekEndDate");

                string vSqlStr;

                vSqlStr = "spGetStartEndDate";
                SqlParameter[] vSqlParams = new SqlParameter[1];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@PeriodId", SqlDbType.BigInt);
                vSqlParams[0].Value = pPeriodId;

                objConn = objSql.OpenDatabaseConnection();
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);

                while (objRead.Read())
                {
                    // In a .NET custom format the slash is the culture's date separator, not a
                    // literal, so under a culture that uses dots or dashes these strings contain
                    // no slashes; GetEmpDetails uses literal dashes instead. A DBNull date throws,
                    // and the method then returns null.
                    vdtDate.Rows.Add(
                                            Convert.ToDateTime(objRead["FromDate"]).ToString("dd/MM/yyyy"),
                                            Convert.ToDateTime(objRead["ToDate"]).ToString("dd/MM/yyyy")
                                          );
                }
                objRead.Close();
                return vdtDate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetStartEndDate :-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
        public DataTable GetEmpSalaryElement(
           int pEmpId,
           int PayFreq,
           int PPayPattern,
           double pPayRate,
           double CtHrs,
           double HrRate,
           int pperiodid,
           int pperiodno,
           int pUserid)
        {
            DataTable vdt = new DataTable();
            SqlConnection objConn = new SqlConnection();
            try
            {
                ClearErrors();
                vdt.Columns.Add("Sal_Hrs");
                vdt.Columns.Add("Sal_Rate");
                vdt.Columns.Add("Sal_Amt");

                string vSqlStr;
                vSqlStr = "spAddUpdateSalaryElement";
                SqlParameter[] vSqlParams = new SqlParameter[9];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = pEmpId;
                // PayFreq, PayPattern, PeriodNo and the user id are ints widened into BigInt
                // parameters, so every possible int value fits.
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@PayFreq", SqlDbType.BigInt);
                vSqlParams[1].Value = PayFreq;
                vSqlParams[2] = new System.Data.SqlClient.SqlParameter("@PayPattern", SqlDbType.BigInt);
                vSqlParams[2].Value = PPayPattern;
                // The three double inputs are sent as decimal parameters declared with precision
                // 18 and scale 2, so the procedure receives two-decimal numbers rather than binary
                // floating-point values.
                vSqlParams[3] = new System.Data.SqlClient.SqlParameter("@PayRate", SqlDbType.Decimal);
                vSqlParams[3].Value = pPayRate;
                vSqlParams[3].Precision = 18;
                vSqlParams[3].Scale = 2;


                vSqlParams[4] = new System.Data.SqlClient.SqlParameter("@CTHrs", SqlDbType.Decimal);
                vSqlParams[4].Value = CtHrs;
                vSqlParams[4].Precision = 18;
                vSqlParams[4].Scale = 2;

                vSqlParams[5] = new System.Data.SqlClient.SqlParameter("@HrlyRate", SqlDbType.Decimal);
                vSqlParams[5].Value = HrRate;
                vSqlParams[5].Precision = 18;
                vSqlParams[5].Scale = 2;

                vSqlParams[6] = new System.Data.SqlClient.SqlParameter("@PeriodId", SqlDbType.BigInt);
                vSqlParams[6].Value = pperiodid;
                vSqlParams[7] = new System.Data.SqlClient.SqlParameter("@PeriodNo", SqlDbType.BigInt);
                vSqlParams[7].Value = pperiodno;
                vSqlParams[8] = new System.Data.SqlClient.SqlParameter("@CreatedBy", SqlDbType.BigInt);
                vSqlParams[8].Value = pUserid;

                objConn = objSql.OpenDatabaseConnection();
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);

                while (objRead.Read())
                {
                    // Each returned row is copied, with SalaryHrs, SalaryRate and SalaryAmt
                    // becoming Sal_Hrs, Sal_Rate and Sal_Amt.
                    vdt.Rows.Add(
                                objRead["SalaryHrs"],
                                objRead["SalaryRate"],
                                objRead["SalaryAmt"]
                                   );
                }
                objRead.Close();
                return vdt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpSalaryElement:-" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Stores one raw attendance record through spStoreQRRawAttend, with branch, timestamp,
        /// location strings and in/out mode. Returns true when the call runs without an exception
        /// and false otherwise.
        /// </summary>
        public bool StoreQRRawAttend(
                  int vEmpId,
                  int vBranchId,
                  DateTime vTimeStamp,
                  string vLogitude,
                  string vLatitude,
                  string vIOMode
                                    )
        {
            try
            {
                ClearErrors();
                string vSqlStr = "spStoreQRRawAttend";
                SqlParameter[] vSqlParams = new SqlParameter[7];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = vEmpId;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[1].Value = vBranchId;

                vSqlParams[2] = new System.Data.SqlClient.SqlParameter("@TimeStamp", SqlDbType.DateTime);
                // The timestamp is sent as text in 24-hour time to whole seconds, so fractional
                // seconds are dropped before SqlClient converts it back to DateTime; for example,
                // 14:05:09.750 is stored as 14:05:09.
                vSqlParams[2].Value = vTimeStamp.ToString("yyyy-MM-dd HH:mm:ss");

                vSqlParams[3] = new System.Data.SqlClient.SqlParameter("@Logitude", SqlDbType.NVarChar, 50);
                vSqlParams[3].Value = vLogitude;
                vSqlParams[4] = new System.Data.SqlClient.SqlParameter("@Latitude", SqlDbType.NVarChar, 50);
                vSqlParams[4].Value = vLatitude;
                vSqlParams[5] = new System.Data.SqlClient.SqlParameter("@CreatedOn", SqlDbType.DateTime);
                // CreatedOn comes from the local clock of the machine running this code, not from
                // the database server.
                vSqlParams[5].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                vSqlParams[6] = new System.Data.SqlClient.SqlParameter("@IOMode", SqlDbType.NVarChar, 50);
                vSqlParams[6].Value = vIOMode;

                // This overload takes the connection string, so this method opens and closes no
                // connection itself. The affected-row count is not examined, so true only means no
                // exception was raised.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vSqlStr, vSqlParams);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_StoreQRRawAttend :" + ex.Message;
                return false;
            }
        }

        //************************Machine TimeStamp Download**********************************
        public DataTable GetBranchIdByHashKey(string vHashKey)
        {
            // Starts as null rather than a new SqlConnection, so if anything throws before the
            // open completes, the finally block passes null to CloseDatabaseConncetion.
            SqlConnection objConn = null;
            try
            {
                ClearErrors();
                // The table is created inside the try; when the procedure returns no rows it comes
                // back empty rather than null, and several matching rows are all kept.
                DataTable vdt = new DataTable();
                vdt.Columns.Add("BranchId");
                vdt.Columns.Add("BranchCode");
                vdt.Columns.Add("BranchName");

                string vSqlStr;
                vSqlStr = "spGetBranchIdByHashKey";
                SqlParameter[] vSqlParams = new SqlParameter[1];

                // Declared as NVarChar with size 50, so a longer key is cut to 50 characters
                // before it reaches the procedure.
                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@QrHashKey", SqlDbType.NVarChar, 50);
                vSqlParams[0].Value = vHashKey;

                objConn = objSql.OpenDatabaseConnection();
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.StoredProcedure, vSqlStr, vSqlParams);

                while (objRead.Read())
                {
                    vdt.Rows.Add(
                                    objRead["Branch_Id"],
                                    objRead["Branch_Code"],
                                    objRead["Branch_Name"]
                                  );
                }
                objRead.Close();
                return vdt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetBranchIdByHashKey :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }

        /// <summary>
        /// Returns the scalar result of spGetEmpDUID for an employee as an int.
        /// </summary>
        public int GetEmployeeDUID(int vEmpId)
        {
            try
            {
                ClearErrors();
                string vSqlStr = "spGetEmpDUID";
                SqlParameter[] vSqlParams = new SqlParameter[1];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@EmpId", SqlDbType.BigInt);
                vSqlParams[0].Value = vEmpId;

                // A null scalar converts to 0, and the catch also returns 0, so only vErrorFlag
                // tells a failed call from an empty result. A value beyond int range throws
                // OverflowException and lands in the catch.
                int vDUID = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vSqlStr, vSqlParams));
                return vDUID;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmployeeDUID :" + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns the branch's timestamp from spGetLastDownloadTS, falling back to the value set
        /// before the try when the call fails.
        /// </summary>
        public DateTime GetLastDownLoadTS(int vBranchId)
        {
            // This 1900 default is returned unchanged on failure, so callers compare against it or
            // check vErrorFlag.
            DateTime vTS = new DateTime(1900, 1, 1);
            try
            {
                ClearErrors();
                string vSqlStr = "spGetLastDownloadTS";
                SqlParameter[] vSqlParams = new SqlParameter[1];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[0].Value = vBranchId;

                // Convert.ToDateTime turns a null scalar into DateTime.MinValue rather than the
                // 1900 default, while a DBNull throws into the catch, which returns the 1900
                // value.
                vTS = Convert.ToDateTime(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vSqlStr, vSqlParams));
                return vTS;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetLastDownLoadTS :" + ex.Message;
                return vTS;
            }
        }

        /// <summary>
        /// Maps an FID and branch to rows of employee id and branch id using spGetEmpIdByFID.
        /// </summary>
        public DataTable GetEmpIdByFID(int vFID, int vBranchId)
        {
            SqlConnection objConn = null;
            try
            {
                ClearErrors();
                DataTable vdt = new DataTable();
                vdt.Columns.Add("EmpId");
                vdt.Columns.Add("BranchId");

                // Run as a text EXEC, so @FID and @BranchId are passed by position: their order
                // here must match the procedure's parameter order, unlike the StoredProcedure
                // calls that bind by name.
                string vSqlStr = "EXEC spGetEmpIdByFID @FID, @BranchId";
                SqlParameter[] vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@FID", SqlDbType.BigInt);
                vSqlParams[0].Value = vFID;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[1].Value = vBranchId;
                objConn = objSql.OpenDatabaseConnection();
                // CommandType.Text is required because the command is a full EXEC statement, not a
                // bare procedure name.
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.Text, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    vdt.Rows.Add(
                                    objRead["Id"],
                                    objRead["Branch_Id"]
                                  );
                }
                objRead.Close();
                return vdt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpIdByFID :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
        /// <summary>
        /// Same query shape, inputs and output columns as GetEmpIdByFID, but it executes
        /// spspGetEmpIdByFID and logs under its own label.
        /// </summary>
        public DataTable GetAuxEmpIdByFID(int vFID, int vBranchId)
        {
            SqlConnection objConn = null;
            try
            {
                ClearErrors();
                DataTable vdt = new DataTable();
                vdt.Columns.Add("EmpId");
                vdt.Columns.Add("BranchId");

                string vSqlStr = "EXEC spspGetEmpIdByFID @FID, @BranchId";
                SqlParameter[] vSqlParams = new SqlParameter[2];
                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@FID", SqlDbType.BigInt);
                vSqlParams[0].Value = vFID;
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[1].Value = vBranchId;
                objConn = objSql.OpenDatabaseConnection();
                SqlDataReader objRead = objSql.ExecuteReader(objConn, CommandType.Text, vSqlStr, vSqlParams);
                while (objRead.Read())
                {
                    vdt.Rows.Add(
                                    objRead["Id"],
                                    objRead["Branch_Id"]
                                  );
                }
                objRead.Close();
                return vdt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetAuxEmpIdByFID :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objConn);
            }
        }
        /// <summary>
        /// Writes one machine attendance record through spAddRawAttendanceLog and returns true
        /// unless an exception is raised.
        /// </summary>
        public bool StoreRawAttendanceLog(
                int vBranchId,
                int vFID,
                int vVerification,
                DateTime vTimeStamp,
                string vIOMode
                                         )
        {
            try
            {
                ClearErrors();
                string vSqlStr = "spAddRawAttendanceLog";
                SqlParameter[] vSqlParams = new SqlParameter[6];

                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@vMachine_num", SqlDbType.BigInt);
                // The machine number is the constant string "1" assigned to a BigInt parameter,
                // which SqlClient converts to 1, so every row written by this method carries
                // machine number 1 whatever the branch.
                vSqlParams[0].Value = ("1");
                vSqlParams[1] = new System.Data.SqlClient.SqlParameter("@vFID", SqlDbType.BigInt);
                vSqlParams[1].Value = vFID;
                vSqlParams[2] = new System.Data.SqlClient.SqlParameter("@vVerification", SqlDbType.BigInt);
                vSqlParams[2].Value = vVerification;
                vSqlParams[3] = new System.Data.SqlClient.SqlParameter("@vTimeStamp ", SqlDbType.DateTime);
                // Uses the same whole-second text formatting as StoreQRRawAttend, so rows written
                // here carry no fractions of a second.
                vSqlParams[3].Value = vTimeStamp.ToString("yyyy-MM-dd HH:mm:ss");
                vSqlParams[4] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[4].Value = vBranchId;
                // IOMode is limited to 10 characters here, against 50 in StoreQRRawAttend; longer
                // values are cut to that size.
                vSqlParams[5] = new System.Data.SqlClient.SqlParameter("@IOMode", SqlDbType.NVarChar, 10);
                vSqlParams[5].Value = vIOMode;


                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vSqlStr, vSqlParams);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_StoreRawAttendanceLog :" + ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Sets both LastDownLoadTS and LastProcessTS in BranchTS to the newest TimeStamp in
        /// Rawattendancelog for the branch, in two separate calls: first it reads the maximum, then
        /// it updates.
        /// </summary>
        public bool LastUpdateTimeStamp(int vBranchId)
        {
            string SQL = string.Empty;
            try
            {
                ClearErrors();
                // ISNULL makes a branch with no log rows yield the 1900 value instead of NULL, so
                // the Convert.ToDateTime below does not meet DBNull in that case.
                SQL = "Select ISNULL(max([TimeStamp]), '1900-01-01 00:00:00') as TS from Rawattendancelog Where Branch_Id=@BranchId";
                SqlParameter[] vSqlParams = new SqlParameter[1];
                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[0].Value = vBranchId;
                DateTime vTS = Convert.ToDateTime(objSql.ExecuteScalar(objSql.connString(), CommandType.Text, SQL, vSqlParams));
                // Both columns receive the same @TS value, so after this call the download and
                // process markers for the branch are equal.
                SQL = "Update BranchTS set LastDownLoadTS=@TS," +
                                           "LastProcessTS=@TS" +
                       " Where BranchId=@BranchId";
                SqlParameter[] vUpdParams = new SqlParameter[2];
                vUpdParams[0] = new System.Data.SqlClient.SqlParameter("@TS", SqlDbType.DateTime);
                // The value is formatted to whole seconds before sending, so a maximum such as
                // 08:30:00.437 is stored in BranchTS as 08:30:00.
                vUpdParams[0].Value = vTS.ToString("yyyy-MM-dd HH:mm:ss");
                vUpdParams[1] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vUpdParams[1].Value = vBranchId;
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.Text, SQL, vUpdParams);
                // Returns true even when no BranchTS row matches the branch, because the update's
                // affected-row count is not checked.
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_LastUpdateTimeStamp :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the v24Hours value from Branch_Operation for a branch as an int.
        /// </summary>
        public int BranchVisibilityStatus(int vBranchId)
        {
            try
            {
                ClearErrors();
                string vSqlStr = "Select v24Hours From Branch_Operation Where BranchId=@BranchId";
                SqlParameter[] vSqlParams = new SqlParameter[1];
                vSqlParams[0] = new System.Data.SqlClient.SqlParameter("@BranchId", SqlDbType.BigInt);
                vSqlParams[0].Value = vBranchId;
                // A null scalar converts to 0, and a NULL column value arrives as DBNull, which
                // throws and also ends in 0 through the catch.
                int vStatus = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.Text, vSqlStr, vSqlParams));
                return vStatus;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_BranchVisibilityStatus :" + ex.Message;
                // 0 covers a failure, a missing value and a stored 0 alike, so check vErrorFlag to
                // separate failure from data.
                return 0;
            }
        }
    }
}
