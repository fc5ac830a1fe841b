/*
 * Reads one employee's records from SQL Server stored procedures and reshapes each result set into
 * a DataTable with fixed column names. Every DataTable method follows the same path: it clears the
 * shared error state, opens a connection through ClsSQLHelper, runs one procedure with the
 * employee id as a BigInt parameter, copies rows while renaming and converting columns, and closes
 * the connection in finally. Failures come back as a null table, or a rate for the pay methods,
 * with ErrorFlag and ErrorLog set for the caller to inspect. The one exception is the date-pattern
 * lookup in GetEmpContractDetails, which can throw to the caller. LocaleId must be set before the
 * methods that format dates through clsComman. GetEmployeePayRate and GetMinimumWageByBranch are
 * also called in the middle of other reads, and each of them resets the shared error state when it
 * starts.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Core;
using Common;

namespace GaldaLia
{
    public partial class CreateJsonDataHelper
    {

        #region Properties Block

        /// <summary>
        /// Database helper built for the account passed to the constructor; every method opens its
        /// connection or runs its procedure through it.
        /// </summary>
        ClsSQLHelper objSql;
        /// <summary>
        /// Supplies the locale date pattern (GetDateFormate) and the display formatting of dates
        /// (DisplayDateFormate); when no pattern is found, its ErrorLog becomes the message of the
        /// exception thrown here.
        /// </summary>
        clsComman ObjComm;
        /// <summary>
        /// Shared failure state: set to true by every catch block and reset by ClearErrors at the
        /// start of each method, so it reflects only the most recent call, nested calls included.
        /// </summary>
        bool vErrorFlag;
        /// <summary>
        /// Holds the prefixed message of the last failure, such as "db_GetEmpHrInfo:- " followed by
        /// the exception text.
        /// </summary>
        string vErrorLog;
        /// <summary>
        /// Date pattern fetched again for LocaleId at the start of each method that formats dates;
        /// a null result is treated as a failure.
        /// </summary>
        string vDateFormate;
        /// <summary>
        /// Locale used for date formatting; it stays 0 until LocaleId is assigned, and whatever
        /// value it holds is passed unchanged to clsComman.
        /// </summary>
        int vLocaleId;

        #endregion

        #region Public User Define Function

        /// <summary>
        /// The same account id goes to both helpers, so queries and date settings refer to one
        /// account.
        /// </summary>
        public CreateJsonDataHelper(int AccountId)
        {
            objSql = new ClsSQLHelper(AccountId);
            ObjComm = new clsComman(AccountId);
        }

        /// <summary>
        /// Called at the start of every method, including the pay-rate methods invoked during other
        /// reads, so an earlier error is wiped as soon as the next call begins.
        /// </summary>
        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        /// <summary>
        /// Must be assigned before GetPersonalData, GetEmpHrInfo, GetEmpContractDetails or
        /// GetEmpPassVisaInfo, since those pass it to clsComman to fetch and apply the date
        /// pattern.
        /// </summary>
        public int LocaleId
        {
            get { return vLocaleId; }
            set { vLocaleId = value; }
        }

        /// <summary>
        /// Check this after a call: the DataTable methods return null on failure, but the rate
        /// methods return 0.00 or a partial rate, which can also be a normal result.
        /// </summary>
        public bool ErrorFlag
        {
            get { return vErrorFlag; }
            set { vErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return vErrorLog; }
            set { vErrorLog = value; }
        }

        /// <summary>
        /// Builds a 24-column table of one employee's personal and emergency-contact details from
        /// spEmpPersonalDetails. Reader columns are renamed on the way, for example Gendar to
        /// Gender, Telephone to EmpPhone, EmerMob to MobileNum and ImageName to Image.
        /// </summary>
        public DataTable GetPersonalData(int vEmpId)
        {

            // Replaced by the opened connection below; if a failure happens before the open,
            // finally receives this unopened instance.
            SqlConnection objSqlCon = new SqlConnection();

            try
            {
                ClearErrors();

                // The pattern is fetched before any query; a null pattern turns clsComman's error
                // text into an exception, which the catch below records under the
                // db_EmpPersonalDetails prefix.
                vDateFormate = ObjComm.GetDateFormate(vLocaleId);
                if (vDateFormate == null)
                    throw new Exception(ObjComm.ErrorLog);

                // Column order here is the order in which Rows.Add fills values below, and every
                // column is a string, so ids and dates are stored as text.
                DataTable dtGetPersonalData = new DataTable();
                dtGetPersonalData.Columns.Add("EmpId", typeof(string));
                dtGetPersonalData.Columns.Add("EmpFName", typeof(string));
                dtGetPersonalData.Columns.Add("EmpLName", typeof(string));
                dtGetPersonalData.Columns.Add("Gender", typeof(string));
                dtGetPersonalData.Columns.Add("EmpCode", typeof(string));
                dtGetPersonalData.Columns.Add("PerAddress", typeof(string));
                dtGetPersonalData.Columns.Add("DOB", typeof(string));
                dtGetPersonalData.Columns.Add("Email", typeof(string));
                dtGetPersonalData.Columns.Add("PostCode", typeof(string));
                dtGetPersonalData.Columns.Add("EmpPhone", typeof(string));
                dtGetPersonalData.Columns.Add("EmpMob", typeof(string));
                dtGetPersonalData.Columns.Add("Nationality", typeof(string));
                dtGetPersonalData.Columns.Add("DriverLicenseNo", typeof(string));
                dtGetPersonalData.Columns.Add("BloodGrp", typeof(string));
                dtGetPersonalData.Columns.Add("ContactName", typeof(string));
                dtGetPersonalData.Columns.Add("Relation", typeof(string));
                dtGetPersonalData.Columns.Add("MobileNum", typeof(string));
                dtGetPersonalData.Columns.Add("TeleNo", typeof(string));
                dtGetPersonalData.Columns.Add("EMAddress", typeof(string));
                dtGetPersonalData.Columns.Add("EMPostcode", typeof(string));
                dtGetPersonalData.Columns.Add("Status", typeof(string));
                dtGetPersonalData.Columns.Add("Branch_Id", typeof(string));
                dtGetPersonalData.Columns.Add("Branch_Name", typeof(string));
                dtGetPersonalData.Columns.Add("Image", typeof(string));

                string SqlText = "spEmpPersonalDetails";

                objSqlCon = objSql.OpenDatabaseConnection();
                SqlParameter[] ObjPara = new SqlParameter[1];
                // The id is sent as BigInt even though the method takes an int, so any int value
                // fits.
                ObjPara[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjPara[0].Value = vEmpId;

                SqlDataReader ObjRsEmpPersonal = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjPara);
                // One table row is added per reader row; an id with no record gives an empty
                // table, not null.
                while (ObjRsEmpPersonal.Read())
                {
                    // DOB is turned into text, parsed back with Convert.ToDateTime under the
                    // current culture, then rendered in the locale pattern. A DBNull DOB becomes
                    // an empty string, which fails to parse and sends the whole call to the catch.
                    string vDob = ObjRsEmpPersonal["DOB"].ToString();
                    dtGetPersonalData.Rows.Add(ObjRsEmpPersonal["Id"], ObjRsEmpPersonal["FirstName"], ObjRsEmpPersonal["LastName"], ObjRsEmpPersonal["Gendar"],
                        ObjRsEmpPersonal["Emp_Code"], ObjRsEmpPersonal["Per_Address"], ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(vDob)),
                        ObjRsEmpPersonal["Email"], ObjRsEmpPersonal["PostCode"], ObjRsEmpPersonal["Telephone"], ObjRsEmpPersonal["Mobile"], ObjRsEmpPersonal["Nationality"],
                        ObjRsEmpPersonal["DriverLicenseNo"], ObjRsEmpPersonal["BloodGroup"], ObjRsEmpPersonal["ContactName"], ObjRsEmpPersonal["Relation"],
                        ObjRsEmpPersonal["EmerMob"], ObjRsEmpPersonal["EmerTelephone"], ObjRsEmpPersonal["Address"], ObjRsEmpPersonal["Postcode"],
                        ObjRsEmpPersonal["Status"], ObjRsEmpPersonal["Branch_Id"], ObjRsEmpPersonal["Branch_Name"], ObjRsEmpPersonal["ImageName"]);
                }
                // The reader is closed before the connection, which finally closes on every path
                // that reaches it.
                ObjRsEmpPersonal.Close();

                return dtGetPersonalData;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // The prefix names the operation, so a caller reading ErrorLog can tell which
                // lookup failed; the rows built so far are dropped and null is returned.
                vErrorLog = "db_EmpPersonalDetails:- " + ex.Message;
                return null;
            }
            finally
            {
                // Runs after the return value is chosen as well as after the catch, so the
                // connection is released whether the table or null is returned.
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns one employee's current placement and pay summary from spGetEmpTransferDetails.
        /// It holds the name built as FirstName plus a space plus LastName, branch, DUID,
        /// department, designation, image, join date as yyyy-MM-dd, DOB, and the effective pay rate
        /// with its pattern.
        /// </summary>
        public DataTable GetEmpTransferDetails(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();

                DataTable dtGetEmpData = new DataTable();
                dtGetEmpData.Columns.Add("Emp_Id", typeof(int));
                dtGetEmpData.Columns.Add("Emp_Name", typeof(string));
                dtGetEmpData.Columns.Add("Emp_Code", typeof(string));
                dtGetEmpData.Columns.Add("Branch_Id", typeof(int));
                dtGetEmpData.Columns.Add("Branch_Code", typeof(string));
                dtGetEmpData.Columns.Add("Branch_Name", typeof(string));
                dtGetEmpData.Columns.Add("DUID", typeof(int));
                // Columns from DeptId on are added without a type, so they default to string, and
                // the typed values passed below are stored as text.
                dtGetEmpData.Columns.Add("DeptId");
                dtGetEmpData.Columns.Add("DeptName");
                dtGetEmpData.Columns.Add("DesId");
                dtGetEmpData.Columns.Add("DesName");
                dtGetEmpData.Columns.Add("EmpImage");
                dtGetEmpData.Columns.Add("DOJ");
                dtGetEmpData.Columns.Add("PayRate");
                dtGetEmpData.Columns.Add("DOB");
                dtGetEmpData.Columns.Add("Pay_Pattern");

                // get employee details by employee Id
                string SqlText = "spGetEmpTransferDetails";
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlParameter[] ObjPara = new SqlParameter[1];
                ObjPara[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                ObjPara[0].Value = vEmpId;
                SqlDataReader ObjRsEmp = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjPara);
                while (ObjRsEmp.Read())
                {
                    double vPayRate = 0.00;
                    // Formatting DOB as yyyy/MM/dd and parsing it back drops any time part; the
                    // parse uses the current culture.
                    DateTime vDob = Convert.ToDateTime(Convert.ToDateTime(ObjRsEmp["DOB"]).ToString("yyyy/MM/dd"));
                    string vPayPattern = ObjRsEmp["Pay_Pattern"].ToString();
                    // Only the exact, case-sensitive patterns Hourly and Fixed take the stored
                    // PayRate. Any other pattern, including an empty string from DBNull, is priced
                    // at today's branch minimum wage. For example, "Hourly" with PayRate 11.5
                    // gives 11.5, while "hourly" calls GetMinimumWageByBranch.
                    if (vPayPattern == "Hourly" || vPayPattern == "Fixed")
                    {
                        vPayRate = Convert.ToDouble(ObjRsEmp["PayRate"]);
                    }
                    else
                    {
                        // This nested call runs while the reader is still open and calls
                        // ClearErrors. If it fails, it returns 0.00 with ErrorFlag set, and the
                        // row is still added with that rate.
                        vPayRate = GetMinimumWageByBranch(vEmpId, Convert.ToInt32(ObjRsEmp["Branch_Id"]));
                    }
                    // Values are positional: Dept_Id fills DeptId, Designation_Id fills DesId and
                    // RoleName fills DesName. Adding or moving a column above requires the same
                    // change here.
                    dtGetEmpData.Rows.Add(Convert.ToInt32(ObjRsEmp["Emp_Id"]), ObjRsEmp["FirstName"] + " " + ObjRsEmp["LastName"],
                        ObjRsEmp["Emp_Code"], Convert.ToInt32(ObjRsEmp["Branch_Id"]), ObjRsEmp["Branch_Code"], ObjRsEmp["Branch_Name"],
                        Convert.ToInt32(ObjRsEmp["DUID"]), Convert.ToInt32(ObjRsEmp["Dept_Id"]), ObjRsEmp["Department"],
                        Convert.ToInt32(ObjRsEmp["Designation_Id"]), ObjRsEmp["RoleName"], ObjRsEmp["ImageName"],
                        Convert.ToDateTime(ObjRsEmp["DOJ"]).ToString("yyyy-MM-dd"), vPayRate, vDob, vPayPattern);
                }
                ObjRsEmp.Close();
                return dtGetEmpData;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpTransferDetails:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }

        }

        /// <summary>
        /// Asks spGetMinimumWageByBranchIdEmpId for the minimum wage that applies to this branch
        /// and employee on today's date, read back from a decimal(18,2) output parameter.
        /// </summary>
        public double GetMinimumWageByBranch(int vEmpId, int vBranchId)
        {
            Double vWageRate = 0.00;
            try
            {
                ClearErrors();

                string SpName = "spGetMinimumWageByBranchIdEmpId";
                // Five parameters: four inputs plus the output in slot 4. The output is read back
                // by index after execution, so the order here matters.
                SqlParameter[] sqlParaMinWage = new SqlParameter[5];

                sqlParaMinWage[0] = new SqlParameter("@BranchId", SqlDbType.Int);
                sqlParaMinWage[0].Value = vBranchId;
                sqlParaMinWage[1] = new SqlParameter("@EmpId", SqlDbType.Int);
                sqlParaMinWage[1].Value = vEmpId;
                sqlParaMinWage[2] = new SqlParameter("@vStartDate", SqlDbType.DateTime);
                // Start and end are both today's date as yyyy-MM-dd text, giving a one-day window;
                // the DateTime-typed parameter converts the text when the command runs.
                sqlParaMinWage[2].Value = DateTime.Now.ToString("yyyy-MM-dd");
                sqlParaMinWage[3] = new SqlParameter("@vEndDate", SqlDbType.DateTime);
                sqlParaMinWage[3].Value = DateTime.Now.ToString("yyyy-MM-dd");
                sqlParaMinWage[4] = new SqlParameter("@WageRate", SqlDbType.Decimal);
                sqlParaMinWage[4].Precision = 18;
                sqlParaMinWage[4].Scale = 2;
                sqlParaMinWage[4].Direction = ParameterDirection.Output;

                // Runs with a connection string rather than an opened connection, so this method
                // has no connection of its own to close.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SpName, sqlParaMinWage);

                // A DBNull output yields 0.00, the same value the catch returns, so only ErrorFlag
                // tells an empty result from a failure.
                vWageRate = (sqlParaMinWage[4].Value == DBNull.Value) ? 0.00 : Convert.ToDouble(sqlParaMinWage[4].Value);

                return vWageRate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetMinimumWageByBranch :- " + ex.Message;
                return 0.00;
            }
        }

        /// <summary>
        /// Returns the join and leave dates from spGetEmpDOJDOL in two DateTime columns.
        /// </summary>
        public DataTable GetEmpDOJDOL(int vEmpId)
        {
            DataTable dtEmpDojDol = new DataTable();
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                
                // Both columns are typed DateTime, so the yyyy/MM/dd string added for DOJ below is
                // converted back to a DateTime by the table.
                dtEmpDojDol.Columns.Add("DOJ").DataType = typeof(DateTime);
                dtEmpDojDol.Columns.Add("DOL").DataType = typeof(DateTime);

                string SqlText = "spGetEmpDOJDOL";
                SqlParameter[] objSqlParam = new SqlParameter[1];
                objSqlParam[0] = new SqlParameter("@vEmpId", System.Data.SqlDbType.BigInt);
                objSqlParam[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader ObjRs = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, objSqlParam);
                while (ObjRs.Read())
                {
                    // A DBNull leave date is stored as 1 January 1900, the same marker other
                    // methods here treat as no date, so callers must compare against that value
                    // rather than check for null.
                    DateTime dtDOL = new DateTime(1900, 1, 1);
                    if (ObjRs["DOL"] != DBNull.Value)
                    {
                        dtDOL = Convert.ToDateTime(ObjRs["DOL"]);
                    }
                    // DOJ has no null check, so a DBNull join date throws and the whole call
                    // returns null.
                    dtEmpDojDol.Rows.Add(Convert.ToDateTime(ObjRs["DOJ"]).ToString("yyyy/MM/dd"), dtDOL);
                }
                ObjRs.Close();
                return dtEmpDojDol;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpDOJDOL " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        // GET EMPLOYEE DESIGNATION DETAIL BY EMP ID
        public DataTable GetEmpDesignationInfo(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();

                // EffectiveFrom, PayRate and PayPattern are untyped and hold strings;
                // EffectiveFrom is always written as dd/MM/yyyy and does not follow LocaleId.
                DataTable dtEmpDesignationInfo = new DataTable();
                dtEmpDesignationInfo.Columns.Add("DesignId", typeof(int));
                dtEmpDesignationInfo.Columns.Add("EmpId", typeof(int));
                dtEmpDesignationInfo.Columns.Add("DegId", typeof(int));
                dtEmpDesignationInfo.Columns.Add("DeptId", typeof(int));
                dtEmpDesignationInfo.Columns.Add("RoleName", typeof(string));
                dtEmpDesignationInfo.Columns.Add("Department", typeof(string));
                dtEmpDesignationInfo.Columns.Add("EffectiveFrom");
                dtEmpDesignationInfo.Columns.Add("PayRate");
                dtEmpDesignationInfo.Columns.Add("PayPattern");

                string SqlText = "spgetEmpDesignationInfo";

                objSqlCon = objSql.OpenDatabaseConnection();

                SqlParameter[] ObjParaDetail = new SqlParameter[1];
                ObjParaDetail[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjParaDetail[0].Value = vEmpId;

                SqlDataReader ObjRsDetail = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParaDetail);
                while (ObjRsDetail.Read())
                {
                    // Each designation row becomes one table row; the four ids go through
                    // Convert.ToInt32, so a DBNull id throws and the call returns null.
                    dtEmpDesignationInfo.Rows.Add(Convert.ToInt32(ObjRsDetail["Id"]), Convert.ToInt32(ObjRsDetail["Emp_Id"]), Convert.ToInt32(ObjRsDetail["Designation_Id"]), Convert.ToInt32(ObjRsDetail["Dept_Id"]),
                        ObjRsDetail["RoleName"], ObjRsDetail["Department"], Convert.ToDateTime(ObjRsDetail["FromDate"]).ToString("dd/MM/yyyy"),
                        ObjRsDetail["PayRate"], ObjRsDetail["Pay_Pattern"]);
                }
                ObjRsDetail.Close();
                return dtEmpDesignationInfo;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpDesignationInfo:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        // GET EMPLOYEE PAY DETAIL INFORMATION BY EMP ID
        public DataTable GetEmpPayDetailInfo(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();

                // OTPayRate, WeekEndPayRate and HolidayPayRate are decimal columns filled from
                // doubles below; the table converts them on add.
                DataTable dtEmpPayInfo = new DataTable();
                dtEmpPayInfo.Columns.Add("PayId", typeof(int));
                dtEmpPayInfo.Columns.Add("EmpId", typeof(int));
                dtEmpPayInfo.Columns.Add("PayPattern", typeof(string));
                dtEmpPayInfo.Columns.Add("PayRate", typeof(decimal));
                dtEmpPayInfo.Columns.Add("NINo", typeof(string));
                dtEmpPayInfo.Columns.Add("OTStatus", typeof(int));
                dtEmpPayInfo.Columns.Add("OTPayRate", typeof(decimal));
                dtEmpPayInfo.Columns.Add("WeekEndPayRate", typeof(decimal));
                dtEmpPayInfo.Columns.Add("HolidayPayRate", typeof(decimal));
                dtEmpPayInfo.Columns.Add("PayrollNo", typeof(string));

                // get employee pay detail information by employee Id
                string SqlText = "spGetEmpPayDetailInfo";
                SqlParameter[] ObjParaPayInfo = new SqlParameter[1];
                ObjParaPayInfo[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjParaPayInfo[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader ObjRsPayInfo = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParaPayInfo);
                while (ObjRsPayInfo.Read())
                {
                    // PayRate is not taken from this procedure's result. Each row calls
                    // GetEmployeePayRate, which opens a second connection, applies the
                    // Hourly/Fixed rule and may fall back to the branch minimum wage. Its double
                    // is formatted with two decimals under the invariant culture (10.5 gives
                    // "10.50") and converted back into the decimal column. That nested call resets
                    // ErrorFlag and may set it while this method continues.
                    dtEmpPayInfo.Rows.Add(Convert.ToInt32(ObjRsPayInfo["Id"]), Convert.ToInt32(ObjRsPayInfo["Emp_Id"]),
                        ObjRsPayInfo["Pay_Pattern"], GetEmployeePayRate(vEmpId).ToString("F", CultureInfo.InvariantCulture),
                        ObjRsPayInfo["NINumber"], Convert.ToInt32(ObjRsPayInfo["OTStatus"]),
                        Convert.ToDouble(ObjRsPayInfo["OTPayRate"]), Convert.ToDouble(ObjRsPayInfo["WeekEnd_PayRate"]),
                        Convert.ToDouble(ObjRsPayInfo["Holiday_PayRate"]), ObjRsPayInfo["PayrollNo"]);
                }
                ObjRsPayInfo.Close();
                return dtEmpPayInfo;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPayDetailInfo:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        // GET EMPLOYEE TYPES BY EMP ID
        public DataTable GetEmpTypeMap(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();

                DataTable dtEmpType = new DataTable();
                // Lists the employee's type mappings from spGetEmpType, one row per mapping.
                dtEmpType.Columns.Add("EmpId", typeof(int));
                dtEmpType.Columns.Add("TypeId", typeof(int));
                dtEmpType.Columns.Add("Type", typeof(string));
                dtEmpType.Columns.Add("FullPartTime", typeof(int));

                string SqlText = "spGetEmpType";

                objSqlCon = objSql.OpenDatabaseConnection();

                SqlParameter[] ObjParaType = new SqlParameter[1];
                ObjParaType[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjParaType[0].Value = vEmpId;
                SqlDataReader ObjRsType = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParaType);
                while (ObjRsType.Read())
                {
                    // The EmpId and TypeId conversions throw on DBNull; Type and FullPartTime are
                    // copied as read, and the table converts FullPartTime into its int column.
                    dtEmpType.Rows.Add(Convert.ToInt32(ObjRsType["EmpId"]), Convert.ToInt32(ObjRsType["TypeId"]),
                        ObjRsType["Type"], ObjRsType["FullPartTime"]);
                }
                ObjRsType.Close();

                return dtEmpType;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpTypeMap:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        // GET EMPLOYEE HR INFO BY EMP ID
        public DataTable GetEmpHrInfo(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                // Like GetPersonalData, this stops before any query when no date pattern exists
                // for LocaleId.
                vDateFormate = ObjComm.GetDateFormate(vLocaleId);
                if (vDateFormate == null)
                    throw new Exception(ObjComm.ErrorLog);
                // Declared outside the loop and assigned on both branches of the date check for
                // every row.
                string vProbationEDate;
                DataTable dtEmpHRInfo = new DataTable();
                dtEmpHRInfo.Columns.Add("HrId", typeof(int));
                dtEmpHRInfo.Columns.Add("EmpId", typeof(int));
                dtEmpHRInfo.Columns.Add("Manager", typeof(int));
                dtEmpHRInfo.Columns.Add("DOJ", typeof(string));
                dtEmpHRInfo.Columns.Add("ManagerName", typeof(string));
                dtEmpHRInfo.Columns.Add("ProbationEDate");
                dtEmpHRInfo.Columns.Add("KeyHolder", typeof(int));

                string SqlText = "spGetEmpHrInfo";

                objSqlCon = objSql.OpenDatabaseConnection();

                SqlParameter[] ObjParaHr = new SqlParameter[1];
                ObjParaHr[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjParaHr[0].Value = vEmpId;

                SqlDataReader ObjRsHr = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParaHr);
                while (ObjRsHr.Read())
                {
                    // A ProbationEDate of 1 January 1900 means no probation end and is shown as an
                    // empty string. Any other date is written as dd/MM/yyyy, not in the locale
                    // pattern that DOJ uses. A DBNull value makes Convert.ToDateTime throw, and
                    // the call returns null.
                    if (Convert.ToDateTime(ObjRsHr["ProbationEDate"]) == new DateTime(1900, 1, 1))
                    {
                        vProbationEDate = "";
                    }
                    else
                    {
                        vProbationEDate = Convert.ToDateTime(ObjRsHr["ProbationEDate"]).ToString("dd/MM/yyyy");
                    }
                    // DOJ goes to text and back, then through DisplayDateFormate, so it follows
                    // the locale pattern, unlike ProbationEDate.
                    string vDOJ = ObjRsHr["DOJ"].ToString();
                    dtEmpHRInfo.Rows.Add(Convert.ToInt32(ObjRsHr["Id"]), Convert.ToInt32(ObjRsHr["Emp_Id"]), Convert.ToInt32(ObjRsHr["Manager_Id"]),
                        ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(vDOJ)), ObjRsHr["ManagerName"], vProbationEDate, ObjRsHr["KeyHolder"]);
                }
                ObjRsHr.Close();

                return dtEmpHRInfo;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpHrInfo:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Lists contract history from spGetEmpContractDetails, with start dates in the locale
        /// pattern and hours as a double.
        /// </summary>
        public DataTable GetEmpContractDetails(int vEmpId)
        {
            // This lookup sits outside the try. A null pattern therefore throws to the caller
            // instead of returning null with ErrorFlag set, and the earlier error state is kept
            // because ClearErrors has not run yet.
            vDateFormate = ObjComm.GetDateFormate(vLocaleId);
            if (vDateFormate == null)
                throw new Exception(ObjComm.ErrorLog);

            SqlConnection objSqlCon = null;
            DataTable TableContract = new DataTable();

            try
            {
                ClearErrors();
                TableContract.Columns.Add("ContractId");
                TableContract.Columns.Add("ContractType");
                TableContract.Columns.Add("ContractStartDate");
                TableContract.Columns.Add("Hours");

                string SqlText = "spGetEmpContractDetails";
                SqlParameter[] ObjPara = new SqlParameter[1];
                ObjPara[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjPara[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader ObjRs = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjPara);
                while (ObjRs.Read())
                {
                    // ContractId comes from the OldContract_Id column. Hours is converted to
                    // double, so a DBNull value throws and the call ends in the catch.
                    TableContract.Rows.Add(ObjRs["OldContract_Id"], ObjRs["Description"],
                        ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(ObjRs["FromDate"])), Convert.ToDouble(ObjRs["Hours"]));
                }
                ObjRs.Close();
                return TableContract;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpContractDetails :" + ex.Message; ;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }

        }

        /// <summary>
        /// Copies bank and payment-method details from T_spGetEmpBankMasterByID with no
        /// conversions. AccountName and AccountNo are renamed AccName and AccNo, and DBNull values
        /// pass straight into the untyped columns.
        /// </summary>
        public DataTable GetEmpBankMasterByEmpID(int vEmpID)
        {
            DataTable dtEmpBankMaster = new DataTable();
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                dtEmpBankMaster.Columns.Add("EmpID");
                dtEmpBankMaster.Columns.Add("BankName");
                dtEmpBankMaster.Columns.Add("AccName");
                dtEmpBankMaster.Columns.Add("AccNo");
                dtEmpBankMaster.Columns.Add("SortCode");
                dtEmpBankMaster.Columns.Add("BankAddress");
                dtEmpBankMaster.Columns.Add("SocRollNo");
                dtEmpBankMaster.Columns.Add("AccType");
                dtEmpBankMaster.Columns.Add("PayMethod");

                string SqlText = "T_spGetEmpBankMasterByID";
                SqlParameter[] ObjParameter = new SqlParameter[1];
                ObjParameter[0] = new SqlParameter("@EmpID", SqlDbType.BigInt);
                ObjParameter[0].Value = vEmpID;

                objSqlCon = objSql.OpenDatabaseConnection();

                SqlDataReader objRs = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParameter);

                while (objRs.Read())
                {
                    dtEmpBankMaster.Rows.Add(objRs["EmpID"], objRs["BankName"], objRs["AccountName"], objRs["AccountNo"],
                        objRs["SortCode"], objRs["BankAddress"], objRs["SocRollNo"], objRs["AccType"], objRs["PayMethod"]);
                }
                objRs.Close();

                return dtEmpBankMaster;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetEmpBankMaterByID :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns the employee's effective pay rate by the same Hourly/Fixed rule as
        /// GetEmpTransferDetails, but reads the Pay_Rate column of spGetEmployeePayRate.
        /// </summary>
        public double GetEmployeePayRate(int vEmpId)
        {
            Double vPayRate = 0.00;
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();

                string SqlText = "spGetEmployeePayRate";
                SqlParameter[] objPara = new SqlParameter[1];
                objPara[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                objPara[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader ObjRs = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, objPara);
                // If several rows come back, each one overwrites vPayRate and the last one wins;
                // with no rows the result stays 0.00.
                while (ObjRs.Read())
                {
                    DateTime vDob = Convert.ToDateTime(Convert.ToDateTime(ObjRs["DOB"]).ToString("yyyy/MM/dd"));
                    string vPayPattern = ObjRs["Pay_Pattern"].ToString();
                    if (vPayPattern == "Hourly" || vPayPattern == "Fixed")
                    {
                        vPayRate = Convert.ToDouble(ObjRs["Pay_Rate"]);
                    }
                    else
                    {
                        // The nested minimum-wage call resets ErrorFlag; a failure there yields
                        // 0.00 with ErrorFlag set, and the loop continues.
                        vPayRate = GetMinimumWageByBranch(vEmpId, Convert.ToInt32(ObjRs["Branch_Id"]));
                    }
                }
                ObjRs.Close();
                return vPayRate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmployeePayRate :- " + ex.Message;
                // Returns whatever rate was set before the failure, so a value from an earlier row
                // can come back together with ErrorFlag.
                return vPayRate;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns passport, visa and ECS details from spGetEmpPassVisaInfo, with every date either
        /// empty or in the locale pattern.
        /// </summary>
        public DataTable GetEmpPassVisaInfo (int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();
                vDateFormate = ObjComm.GetDateFormate(vLocaleId);
                if (vDateFormate == null)
                    throw new Exception(ObjComm.ErrorLog);

                // 1 January 1900 at midnight marks a missing date; a stored value equal to it is
                // shown as an empty string.
                DateTime NulDate = new DateTime(1900, 1, 1, 0, 0, 0);

                DataTable dtEmpPassVisaInfo = new DataTable();
                dtEmpPassVisaInfo.Columns.Add("PassId", typeof(int));
                dtEmpPassVisaInfo.Columns.Add("EmpId", typeof(int));
                dtEmpPassVisaInfo.Columns.Add("VisaType", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("VisaExpireDate", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("PassExpireDate", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("PassportNumber", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("IssuingCountry");      
                dtEmpPassVisaInfo.Columns.Add("CountryName", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("VisaIssueDate", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("PassIssueDate", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("VisaNumber", typeof(string));
                dtEmpPassVisaInfo.Columns.Add("ECSStatus", typeof(int));
                dtEmpPassVisaInfo.Columns.Add("ECSDate", typeof(string));

                string SqlText = "spGetEmpPassVisaInfo";
                objSqlCon = objSql.OpenDatabaseConnection();

                SqlParameter[] ObjParaPassVisa = new SqlParameter[1];
                ObjParaPassVisa[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjParaPassVisa[0].Value = vEmpId;

                SqlDataReader ObjRsPassVisa = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParaPassVisa);
                while (ObjRsPassVisa.Read())
                {
                    // Convert.ToString turns DBNull into an empty string, so a missing Id here, or
                    // a missing ECSStatus below, becomes 0 instead of throwing.
                    int vPassVisaId = (Convert.ToString(ObjRsPassVisa["Id"]) == "") ? 0 : Convert.ToInt32(ObjRsPassVisa["Id"]);
                    // These dd/MM/yyyy strings only mark whether a date is present, and each
                    // non-empty one is replaced below with the locale-formatted value. A DBNull
                    // date still throws here, because Convert.ToDateTime cannot convert it.
                    string vVisaExpireDate = (Convert.ToDateTime(ObjRsPassVisa["VisaExpiryDate"]) == NulDate) ? "" : Convert.ToDateTime(ObjRsPassVisa["VisaExpiryDate"]).ToString("dd/MM/yyyy");
                    string vPassExpireDate = (Convert.ToDateTime(ObjRsPassVisa["PassportExpiryDate"]) == NulDate) ? "" : Convert.ToDateTime(ObjRsPassVisa["PassportExpiryDate"]).ToString("dd/MM/yyyy");
                    string vVisaIssueDate = (Convert.ToDateTime(ObjRsPassVisa["VisaIssueDate"]) == NulDate) ? "" : Convert.ToDateTime(ObjRsPassVisa["VisaIssueDate"]).ToString("dd/MM/yyyy");
                    string vPassIssueDate = (Convert.ToDateTime(ObjRsPassVisa["PassportIssueDate"]) == NulDate) ? "" : Convert.ToDateTime(ObjRsPassVisa["PassportIssueDate"]).ToString("dd/MM/yyyy");
                    int vECSStatus = (Convert.ToString(ObjRsPassVisa["ECSStatus"]) == "") ? 0 : Convert.ToInt32(ObjRsPassVisa["ECSStatus"]);
                    string vECSDate = (Convert.ToDateTime(ObjRsPassVisa["ECSDate"]) == NulDate) ? "" : Convert.ToDateTime(ObjRsPassVisa["ECSDate"]).ToString("dd/MM/yyyy");

                    // Example: a VisaExpiryDate of 1900-01-01 leaves vVisaExpireDate empty and
                    // skips this call, while any other date is reformatted with the pattern
                    // fetched for LocaleId.
                    if (vVisaExpireDate != "")
                    { vVisaExpireDate = ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(ObjRsPassVisa["VisaExpiryDate"])); }
                    if (vPassExpireDate != "")
                    { vPassExpireDate = ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(ObjRsPassVisa["PassportExpiryDate"])); }
                    if (vVisaIssueDate != "")
                    { vVisaIssueDate = ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(ObjRsPassVisa["VisaIssueDate"])); }
                    if (vPassIssueDate != "")
                    { vPassIssueDate = ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(ObjRsPassVisa["PassportIssueDate"])); }
                    if (vECSDate != "")
                    { vECSDate = ObjComm.DisplayDateFormate(vLocaleId, vDateFormate, Convert.ToDateTime(ObjRsPassVisa["ECSDate"])); }

                    // IssuingCountry and CountryName are both copied as read. The Emp_Id
                    // conversion throws on DBNull, ending the call in the catch.
                    dtEmpPassVisaInfo.Rows.Add(vPassVisaId, Convert.ToInt32(ObjRsPassVisa["Emp_Id"]), ObjRsPassVisa["VisaType"],
                        vVisaExpireDate, vPassExpireDate, ObjRsPassVisa["PassportNumber"], ObjRsPassVisa["IssuingCountry"], ObjRsPassVisa["CountryName"],
                        vVisaIssueDate, vPassIssueDate, ObjRsPassVisa["VisaNumber"], vECSStatus, vECSDate);
                }
                ObjRsPassVisa.Close();

                return dtEmpPassVisaInfo;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpPassVisaInfo:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Copies work-permit and citizenship fields from spGetEmpWorkPermit into untyped columns
        /// without conversion; only Emp_Id is renamed, to EmpId.
        /// </summary>
        public DataTable GetEmpWorkPermit(int vEmpId)
        {
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                DataTable dtWorkPermit = new DataTable();
                dtWorkPermit.Columns.Add("EmpId");
                dtWorkPermit.Columns.Add("WorkPermit");
                dtWorkPermit.Columns.Add("CitizenshipStatusID");
                dtWorkPermit.Columns.Add("CitizenshipStatusName");
                dtWorkPermit.Columns.Add("BirthCertificate");
                dtWorkPermit.Columns.Add("Naturalization");
                dtWorkPermit.Columns.Add("Indefinitely");
                dtWorkPermit.Columns.Add("Details");
                dtWorkPermit.Columns.Add("ID2");
                dtWorkPermit.Columns.Add("ID2Details");

                string SqlText = "spGetEmpWorkPermit";
                SqlParameter[] ObjPara = new SqlParameter[1];
                ObjPara[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjPara[0].Value = vEmpId;
                objSqlCon = objSql.OpenDatabaseConnection();
                SqlDataReader ObjRs = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjPara);
                while (ObjRs.Read())
                {
                    dtWorkPermit.Rows.Add(ObjRs["Emp_Id"], ObjRs["WorkPermit"], ObjRs["CitizenshipStatusID"],
                        ObjRs["CitizenshipStatusName"], ObjRs["BirthCertificate"], ObjRs["Naturalization"],
                        ObjRs["Indefinitely"], ObjRs["Details"], ObjRs["ID2"], ObjRs["ID2Details"]);
                }
                ObjRs.Close();
                return dtWorkPermit;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpWorkPermit " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// Returns the rows of spGetEmpBioDetailsInfo. Id, Emp_Id, DUID and PasswordAppr go through
        /// Convert.ToInt32, so a DBNull in any of them ends the call in the catch.
        /// </summary>
        public DataTable GetEmpBioDetailsInfo(int vEmpId)
        {
            SqlConnection objSqlCon = new SqlConnection();
            try
            {
                ClearErrors();

                DataTable dtEmpBioInfo = new DataTable();
                dtEmpBioInfo.Columns.Add("BioDetailId", typeof(int));
                dtEmpBioInfo.Columns.Add("EmpId", typeof(int));
                dtEmpBioInfo.Columns.Add("DuId", typeof(int));
                dtEmpBioInfo.Columns.Add("RFId", typeof(string));
                dtEmpBioInfo.Columns.Add("Password", typeof(string));
                dtEmpBioInfo.Columns.Add("DisplayName", typeof(string));
                dtEmpBioInfo.Columns.Add("PasswordAppr", typeof(int));

                string SqlText = "spGetEmpBioDetailsInfo";

                objSqlCon = objSql.OpenDatabaseConnection();

                SqlParameter[] ObjParaBio = new SqlParameter[1];
                ObjParaBio[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                ObjParaBio[0].Value = vEmpId;

                SqlDataReader ObjRsBio = objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, SqlText, ObjParaBio);
                while (ObjRsBio.Read())
                {
                    // A stored Password of "0" is shown as an empty string, and DBNull also
                    // becomes empty through Convert.ToString; any other value is copied unchanged.
                    string vPassword = (Convert.ToString(ObjRsBio["Password"]) == "0") ? "" : Convert.ToString(ObjRsBio["Password"]);
                    dtEmpBioInfo.Rows.Add(Convert.ToInt32(ObjRsBio["Id"]), Convert.ToInt32(ObjRsBio["Emp_Id"]), Convert.ToInt32(ObjRsBio["DUID"]),
                        ObjRsBio["RFIDCard"], vPassword, ObjRsBio["DisplayName"], Convert.ToInt32(ObjRsBio["PasswordAppr"]));
                }
                ObjRsBio.Close();

                return dtEmpBioInfo;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetEmpBioDetailsInfo:- " + ex.Message;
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
