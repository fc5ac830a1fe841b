/*
 * Builds the data behind an employee's attendance hours and payslip screens and returns it as
 * DataTables or JSON strings. The branch and employee attendance methods turn attendance register
 * rows into per-day minute totals. They look each register up by AttRegId in two helper tables,
 * one with plain totals and one with per-shift totals, and format the results as HH:mm text. The
 * payslip methods list available payslips or render a Telerik report to a PDF on disk and return
 * where it was written. Every public method catches its own exceptions. On failure it sets
 * vErrorFlag and vErrorLog and returns null or the error text instead of a result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Employees;
using ErrorHandler;
using Telerik.Reporting.Processing;
using TimeManagerReport;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        /// <summary>
        /// Method that returns BranchHours in table
        /// </summary>
        public DataTable GetBranchHourDateWiseTable(DateTime vFromDate, DateTime vToDate, int vBranchId, int vUserId)
        {
            // Builds one row per calendar day from vFromDate to vToDate for one branch. Each row
            // holds the day's summed minutes for the branch's employees and the grand total for
            // the whole range. Data comes from the branch, employee and attendance helpers in a
            // fixed order: branch, then employees, then attendance registers, then hour tables.
            // Each step feeds the next, and a null from any of them is turned into an exception.
            // That exception ends in the catch, which returns null.
            DataTable tblBranchHour = new DataTable();
            try
            {
                ClearErrors();
                // The range is inclusive: 1st to 7th gives 7 days. If vToDate is more than a day
                // before vFromDate the count is negative, the array allocation below throws, and
                // the method returns null through the catch.
                int NoOfDays = (vToDate.Date - vFromDate.Date).Days + 1;
                tblBranchHour.Columns.Add("BranchId");
                // Only DayDate gets a type. Columns added by name alone default to string, so
                // DayHr and TotalHours store the minute sums as text.
                tblBranchHour.Columns.Add("DayDate").DataType = typeof(System.DateTime);
                tblBranchHour.Columns.Add("DayHr");
                tblBranchHour.Columns.Add("TotalHours");
                tblBranchHour.Columns.Add("BranchCode");
                tblBranchHour.Columns.Add("BranchName");
                string vBranchCode = "";
                string vBranchName = "";
                objBranch = new Organization.Branch(cAccountId);
                // If several rows come back, the last one's code and name are kept. With no rows
                // both stay empty strings.
                DataTable tblBranch = objBranch.GetBranchNameByBranchId(vBranchId);
                if (tblBranch == null)
                {
                    throw new Exception(objBranch.ErrorLog);
                }
                foreach (DataRow dr in tblBranch.Rows)
                {
                    vBranchCode = Convert.ToString(dr["BranchCode"]);
                    vBranchName = Convert.ToString(dr["BranchName"]);
                }
                // Produces the single-branch filter, for example "<Branch><id>7</id></Branch>" for
                // branch 7.
                string xml = Generate_BranchXml((vBranchId));
                objEmp = new Employees.Employee(cAccountId);
                DataTable tblEmp = objEmp.GetEmployeeForBranchHours(xml, vFromDate, vToDate, vUserId);
                if (tblEmp == null)
                {
                    throw new Exception(objEmp.ErrorLog);
                }
                // The employee list is passed on as an "<Emp>" XML list built from the first
                // column of tblEmp.
                DataTable tblAtt = objdatahelper.AttendanceRegisterDataEmpXML(vFromDate, vToDate, this.GenerateEMP_Xml(tblEmp));
                if (tblAtt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // Both hour tables are requested with the same AttReg XML built from every
                // register row in tblAtt. They are later matched back to registers by AttRegId.
                DataTable tblAttRegTotalHour = objdatahelper.GetEmpTotalHoursData(this.GenerateAttReg_Xml(tblAtt));
                if (tblAttRegTotalHour == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                DataTable tblAttRegShiftTotalHour = objdatahelper.GetEmpShiftTotalHoursData(this.GenerateAttReg_Xml(tblAtt));
                if (tblAttRegShiftTotalHour == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                double TotalAllDates = 0;
                // These two arrays run in parallel, indexed by the day offset i. They are sized by
                // NoOfDays, so the date loop below must run exactly NoOfDays times.
                DateTime[] saveDates = new DateTime[NoOfDays];
                double[] saveDates_Hours = new double[NoOfDays];
                DateTime dBranchHourDate = vFromDate;
                int i = 0;

                DataTable dtInclusion;
                // Leave types listed here count toward worked time on POH days. A LeaveId found in
                // this table marks the leave as inclusive.
                dtInclusion = objdatahelper.GetLeaveInclusion();
                if (dtInclusion == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // A result of 0 can be a real setting or a failure. ErrorFlag is checked only in
                // that case to tell the two apart.
                int HolidayShowFlag = objdatahelper.GetHolidayShowFlag();
                if (HolidayShowFlag == 0)
                {
                    if (objdatahelper.ErrorFlag == true)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }
                // Compares dates only, so any time of day on vFromDate or vToDate does not change
                // the number of passes.
                while (!dBranchHourDate.Date.Equals((vToDate.AddDays(1)).Date))
                {
                    double dblActualHours = 0;
                    // Registers for the current day are picked by a "yyyy/MM/dd" date literal in
                    // the Select filter.
                    DataRow[] foundAttReg = tblAtt.Select("Attendance_Date='" + dBranchHourDate.ToString("yyyy/MM/dd") + "'");
                    foreach (DataRow dr in foundAttReg)
                    {
                        int iAttRegId = Convert.ToInt32(dr["AttRegId"]);
                        int iEmpId = Convert.ToInt32(dr["EmpId"]);
                        string strAttStatus = Convert.ToString(dr["AttStatus"]);
                        int LeaveId = 0;
                        string sLeaveCode = string.Empty;
                        string sLeaveName = string.Empty;
                        double Hours = 0;
                        bool InclusiveFlag = false;
                        // Only POH and L registers look up leave. For other statuses LeaveId stays
                        // 0, Hours stays 0 and InclusiveFlag stays false.
                        if (strAttStatus == "POH" || strAttStatus == "L")
                        {
                            DataTable dtEmpLeaveDetails = objdatahelper.GetEmpLeaveDetailsDate(dBranchHourDate, iEmpId);
                            if (dtEmpLeaveDetails == null)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                            // When several leave rows match, the last one sets LeaveId and Hours.
                            // Hours is the leave's hours spread evenly over its days. For example,
                            // 16 hours from the 1st to the 2nd gives 2 days and 8 hours per day.
                            foreach (DataRow drEmpLeave in dtEmpLeaveDetails.Rows)
                            {
                                LeaveId = Convert.ToInt32(drEmpLeave["LeaveId"]);
                                sLeaveCode = Convert.ToString(drEmpLeave["LeaveCode"]);
                                sLeaveName = Convert.ToString(drEmpLeave["LeaveName"]);
                                DateTime LeaveFromDate = Convert.ToDateTime(drEmpLeave["FromDate"]);
                                DateTime LeaveToDate = Convert.ToDateTime(drEmpLeave["ToDate"]);
                                double TotalHourEmpLeave = Convert.ToDouble(drEmpLeave["Hours"]);
                                int NoOfLeaveDays = (LeaveToDate.Date - LeaveFromDate.Date).Days + 1;
                                Hours = Math.Round(TotalHourEmpLeave / NoOfLeaveDays, 5);
                            }
                            // With no leave rows LeaveId is still 0, so the lookup searches for
                            // LeaveId '0'.
                            DataRow[] dtEmpLeaveType = dtInclusion.Select("LeaveId='" + LeaveId + "'");
                            if (dtEmpLeaveType.Length > 0)
                            {
                                InclusiveFlag = true;
                            }
                            else
                            {
                                InclusiveFlag = false;
                            }
                        }
                        DataRow[] foundTotalMinuts = tblAttRegTotalHour.Select("AttRegId = '" + iAttRegId + "'");
                        DataRow[] foundShiftTotalMinuts = tblAttRegShiftTotalHour.Select("AttRegId = '" + iAttRegId + "'");
                        // Minutes per plain-total row follow these rules. Any status other than
                        // POH adds TotalHour, so L adds only its recorded minutes. POH with
                        // HolidayShowFlag 1 adds TotalHour, plus Hours * 60 when the leave is
                        // inclusive. POH with any other flag adds only Hours * 60 when inclusive,
                        // and nothing otherwise. With 8 leave hours the leave part is 480 minutes.
                        foreach (DataRow dd in foundTotalMinuts)
                        {
                            if (strAttStatus == "POH")
                            {
                                if (HolidayShowFlag == 1)
                                {
                                    if (InclusiveFlag == true)
                                    {
                                        dblActualHours = dblActualHours + Convert.ToDouble(dd["TotalHour"]) + (Hours * 60);
                                    }
                                    else
                                    {
                                        dblActualHours += Convert.ToDouble(dd["TotalHour"]);
                                    }
                                }
                                else
                                {
                                    if (InclusiveFlag == true)
                                    {
                                        dblActualHours += (Hours * 60);
                                    }
                                    else
                                    {
                                        dblActualHours += 0;
                                    }
                                }
                            }
                            else
                            {
                                dblActualHours += Convert.ToDouble(dd["TotalHour"]);
                            }
                        }
                        // Shift rows follow the same status, flag and inclusion rules as the loop
                        // above. The worked figure is DeductedHour when Default is "0" and
                        // ActualHour for any other value.
                        foreach (DataRow dd1 in foundShiftTotalMinuts)
                        {
                            if (strAttStatus == "POH")
                            {
                                if (HolidayShowFlag == 1)
                                {
                                    if (InclusiveFlag == true)
                                    {
                                        if (dd1["Default"].ToString() == "0")
                                        {
                                            dblActualHours = dblActualHours + Convert.ToDouble(dd1["DeductedHour"]) + (Hours * 60);
                                        }
                                        else
                                        {
                                            dblActualHours = dblActualHours + Convert.ToDouble(dd1["ActualHour"]) + (Hours * 60);
                                        }
                                    }
                                    else
                                    {
                                        if (dd1["Default"].ToString() == "0")
                                        {
                                            dblActualHours = dblActualHours + Convert.ToDouble(dd1["DeductedHour"]);
                                        }
                                        else
                                        {
                                            dblActualHours = dblActualHours + Convert.ToDouble(dd1["ActualHour"]);
                                        }
                                    }
                                }
                                else
                                {
                                    if (InclusiveFlag == true)
                                    {
                                        if (dd1["Default"].ToString() == "0")
                                        {
                                            dblActualHours += (Hours * 60);
                                        }
                                        else
                                        {
                                            dblActualHours += (Hours * 60);
                                        }
                                    }
                                    else
                                    {
                                        if (dd1["Default"].ToString() == "0")
                                        {
                                            dblActualHours += 0;
                                        }
                                        else
                                        {
                                            dblActualHours += 0;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (dd1["Default"].ToString() == "0")
                                {
                                    dblActualHours = dblActualHours + Convert.ToDouble(dd1["DeductedHour"]);
                                }
                                else
                                {
                                    dblActualHours = dblActualHours + Convert.ToDouble(dd1["ActualHour"]);
                                }
                            }
                        }
                    }
                    // Stores the day and its minutes at offset i and keeps a running total for the
                    // whole range.
                    saveDates[i] = dBranchHourDate;
                    saveDates_Hours[i] = dblActualHours;
                    TotalAllDates += dblActualHours;
                    i += 1;
                    dBranchHourDate = dBranchHourDate.AddDays(1);
                }
                int point = 0;
                //Populate BranchHour Column to tblBranchHour
                while (!point.Equals(NoOfDays))
                {
                    tblBranchHour.Rows.Add(vBranchId, saveDates[point], saveDates_Hours[point], TotalAllDates, vBranchCode, vBranchName);
                    point += 1;
                }
                return tblBranchHour;
            }
            catch (Exception ex)
            {
                // Failure contract for this method: the error flag is set, the log is prefixed
                // with the method name, and null is returned.
                vErrorFlag = true;
                vErrorLog = "GetBranchHourDateWiseTable :" + ex.Message;
                return null;
            }
        }
        ///<summary>
        /// Method that accepts minutes in double and returns in HH:mm format.
        ///</summary>
        public string GetHHmmFromDoubleTS(double vdblMinutes)
        {
            try
            {
                // Converts minutes to hours and minutes, with days folded into hours and seconds
                // dropped. For example, 1530 minutes is 1 day, 1 hour, 30 minutes, which gives 25
                // hours and "25:30". 90.9 minutes gives "01:30".
                TimeSpan t = TimeSpan.FromMinutes(vdblMinutes);
                int days = t.Days;
                int totalHours = t.Hours;
                int totalMin = t.Minutes;
                int newHR = 0;
                if (days > 0)
                {
                    newHR = days * 24;
                }

                totalHours += newHR;
                string finalHH = "";
                string finalMin = "";
                // Pads to at least two digits. Totals of 100 hours or more keep every digit, so
                // 6000 minutes gives "100:00".
                if (totalHours < 10)
                {
                    finalHH = "0" + Convert.ToString(totalHours);
                }
                else
                {
                    finalHH = Convert.ToString(totalHours);
                }
                if (totalMin < 10)
                {
                    finalMin = "0" + Convert.ToString(totalMin);
                }
                else
                {
                    finalMin = Convert.ToString(totalMin);
                }
                return finalHH + ":" + finalMin;
            }
            catch
            {
                // TimeSpan.FromMinutes throws for NaN or values outside the TimeSpan range. Those
                // inputs give "00:00".
                return "00:00";
            }
        }

        /// <summary>
        /// Method that accepts BranchId and returns XML structure
        /// </summary>
        private string Generate_BranchXml(int vBranchId)
        {
            // Example: branch 7 gives "<Branch><id>7</id></Branch>".
            string xml = "<Branch>";
            xml += "<id>" + vBranchId + "</id>";
            xml += "</Branch>";
            return xml;
        }

        /// <summary>
        /// Method that generates and returns XML structure of the attendance data table passed
        /// </summary>
        private string GenerateAttReg_Xml(DataTable vtblAttData)
        {
            // One id element per register row. Rows with AttRegId 4 and 9 give
            // "<AttReg><id>4</id><id>9</id></AttReg>". An empty table gives "<AttReg></AttReg>".
            String strXML = "<AttReg>";
            foreach (DataRow dr in vtblAttData.Rows)
            {
                strXML = strXML + "<id>" + dr["AttRegId"].ToString() + "</id>";
            }
            strXML += "</AttReg>";
            return strXML;
        }

        /// <summary>
        /// Here the data in the DataTable is looped and returns the XML structure. 
        /// </summary>
        private string GenerateEMP_Xml(DataTable vEmpIdTbl)
        {
            // Reads the first column by position, whatever its name. The caller's table must keep
            // the employee id in column 0.
            String strXML = "<Emp>";
            foreach (DataRow dr in vEmpIdTbl.Rows)
            {
                strXML = strXML + "<id>" + Convert.ToString(dr[0]) + "</id>";
            }
            strXML += "</Emp>";
            return strXML;
        }

        /// <summary>
        /// Method that returns the start date of the week 
        /// </summary>
        public string GetStartDateOfWeek(int vAccountId)
        {
            try
            {
                SystemParameter.SystemParam ObjSystemParameter = new SystemParameter.SystemParam(vAccountId);
                // The locale of this instance is copied onto the parameter object before the
                // lookup.
                ObjSystemParameter.LocaleId = this.vLocaleId;
                string vDay = ObjSystemParameter.GetStartDateOfWeek();
                // "InvalidDay" is the failure sentinel in both paths. The catch discards the
                // exception message, so callers get only the sentinel and this object's error
                // fields are not set.
                if (vDay == "InvalidDay")
                {
                    throw new Exception(ObjSystemParameter.ErrorLog);
                }
                else
                {
                    return vDay;
                }
            }
            catch (Exception)
            {
                return "InvalidDay";
            }
        }

        /// <summary>
        /// This is the method that creates the Emp Attendance in JSON format
        /// </summary>
        public string CreateEmpAttendanceXML(int vAccountId, DateTime vFromDate, DateTime vToDate, int vEmpId)
        {
            try
            {
                // Returns the JSON built by GenrateEmpAttJson for one employee over the date
                // range. On any failure it returns the error text itself with vErrorFlag set, so
                // callers must check the flag to tell error text from JSON.
                string xml = string.Empty;
                ClearErrors();
                objEmp = new Employees.Employee(vAccountId);
                DataTable tblEmp = objEmp.GetEmpTransferDetails(vEmpId);
                if (tblEmp == null)
                {
                    if (objEmp.ErrorFlag)
                    {
                        throw new Exception("GetEmpTransferDetails:-" + objEmp.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpTransferDetails");
                    }
                }
                else
                {
                    // Formatting to "yyyy-MM-dd" and parsing back drops the time of day, so the
                    // helper queries whole days.
                    DataTable tblAtt = objdatahelper.GetEmpAttRegData(vEmpId, Convert.ToDateTime(vFromDate.ToString("yyyy-MM-dd")), Convert.ToDateTime(vToDate.ToString("yyyy-MM-dd")));
                    // If the table is null but ErrorFlag is not set, no exception is raised and
                    // the method falls through to return an empty string.
                    if (tblAtt == null)
                    {
                        if (objdatahelper.ErrorFlag)
                        {
                            throw new Exception("objAtt.GetEmpAttRegData:-" + this.vErrorLog);
                        }
                    }
                    else
                    {
                        xml = GenrateEmpAttJson(Convert.ToDateTime(vFromDate.ToString("yyyy-MM-dd")), Convert.ToDateTime(vToDate.ToString("yyyy-MM-dd")), tblEmp, tblAtt);
                        if (xml == "")
                        {
                            if (this.ErrorFlag == true)
                            {
                                throw new Exception("GenrateEmpAttJson:-" + this.ErrorLog);
                            }
                        }
                        else
                        {
                            return xml;
                        }
                    }
                }
                return xml;
            }
            catch (Exception ex)
            {
                // The error message is returned in place of the JSON string, and the flag and log
                // are set.
                this.vErrorFlag = true;
                this.vErrorLog = ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Method that generates the JSON
        /// </summary>
        private string GenrateEmpAttJson(DateTime vFromDate, DateTime vToDate, DataTable tblEmployee, DataTable tblAttendanceRegister)
        {
            try
            {
                // Assembles one JSON object with FromDate, ToDate, a Branch list holding a single
                // employee summary, and WeekDetails. WeekDetails has one entry per day, each with
                // Date, Day and Hours. Minutes per day come from the same two AttRegId-keyed hour
                // tables used by GetBranchHourDateWiseTable. The output is serialized by giveJson.
                List<Dictionary<string, object>> ResultList = new List<Dictionary<string, object>>();
                Dictionary<string, object> ResultData = new Dictionary<string, object>();
                ClearErrors();
                List<Dictionary<string, object>> tblBranch = new List<Dictionary<string, object>>();
                Dictionary<string, object> vBranch = new Dictionary<string, object>();
                int iEmpId = 0;
                int BranchId = 0;
                DateTime vMonthStartDate = new DateTime(1900, 01, 01);
                // Exactly one employee row is expected. A second row repeats the same keys, so
                // Dictionary.Add throws and the method returns error text. With no rows, iEmpId
                // and BranchId stay 0 and the summary has no employee keys.
                foreach (DataRow dr in tblEmployee.Rows)
                {
                    iEmpId = Convert.ToInt32(dr["Emp_Id"]);
                    string vEmpName = dr["Emp_Name"].ToString();
                    string vEmpCode = dr["Emp_Code"].ToString();
                    BranchId = Convert.ToInt32(dr["Branch_Id"]);
                    String sBranch_Name = Convert.ToString(dr["Branch_Name"]);
                    string sBranch_Code = Convert.ToString(dr["Branch_Code"]);
                    string DeptId = Convert.ToString(dr["DeptId"]);
                    string DeptName = Convert.ToString(dr["DeptName"]);
                    int DesId = Convert.ToInt32(dr["DesId"]);
                    string DesName = Convert.ToString(dr["DesName"]);
                    string EmpImage = Convert.ToString(dr["EmpImage"]);
                    vMonthStartDate = Convert.ToDateTime(dr["DOJ"]);

                    vBranch.Add("BranchId", BranchId);
                    vBranch.Add("BranchCode", sBranch_Code);
                    vBranch.Add("BranchName", sBranch_Name);
                    vBranch.Add("DeptId", DeptId);
                    vBranch.Add("DeptName", DeptName);
                    vBranch.Add("EmpId", iEmpId);
                    vBranch.Add("EmpCode", vEmpCode);
                    vBranch.Add("EmpName", vEmpName);
                }

                // Both tables are built from the same AttReg XML, and both must be present before
                // the day loop starts.
                DataTable tblAttRegTotalHour = objdatahelper.GetEmpTotalHoursData(this.GenerateAttReg_Xml(tblAttendanceRegister));
                DataTable tblAttRegShiftTotalHour = objdatahelper.GetEmpShiftTotalHoursData(this.GenerateAttReg_Xml(tblAttendanceRegister));
                if (tblAttRegTotalHour == null || tblAttRegShiftTotalHour == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                List<Dictionary<string, object>> tblWeek = new List<Dictionary<string, object>>();
                DateTime vMonthFromDate = vFromDate;
                double vWeekTotalMin = 0;
                // vMaxDate is the day after vToDate, so the loop covers vFromDate through vToDate
                // inclusive while advancing vFromDate itself.
                DateTime vMaxDate = vToDate.AddDays(1);
                while (!vFromDate.Date.Equals(vMaxDate.Date))
                {
                    Dictionary<string, object> vdayStatus = new Dictionary<string, object>();
                    // The lock status is queried for each day on the employee's branch, and -1 is
                    // treated as a failure.
                    int vAttendanceLock = objdatahelper.CheckAttLockStatus(BranchId, vFromDate, vFromDate, 1);
                    if (vAttendanceLock == -1)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }

                    DateTime FuturDate = DateTime.Now.Date;
                    int retVal = DateTime.Compare(vFromDate.Date, FuturDate.Date);
                    int retVal2 = DateTime.Compare(vMonthStartDate.Date, vFromDate.Date);
                    // Date is written as "dd-MM-yyyy". Day is the full weekday name, which "dddd"
                    // takes from the current culture.
                    vdayStatus.Add("Date", vFromDate.ToString("dd-MM-yyyy"));
                    vdayStatus.Add("Day", vFromDate.ToString("dddd"));

                    // Registers are matched by employee and by an AttRegDate literal in
                    // "yyyy-MM-dd" form.
                    DataRow[] foundAttReg = tblAttendanceRegister.Select("EmpId='" + iEmpId + "' And AttRegDate='" + vFromDate.ToString("yyyy-MM-dd") + "'");
                    // Days with no register still get an entry, showing "00:00" and adding nothing
                    // to the total.
                    if (foundAttReg.Length == 0)
                    {
                        double vActualTotalMin = 0;
                        vdayStatus.Add("Hours", GetHHmmStringFromMin(vActualTotalMin));
                        vWeekTotalMin += vActualTotalMin;
                    }
                    else
                    {
                        double vActualTotalMin = 0;
                        foreach (DataRow drAtt in foundAttReg)
                        {
                            foreach (DataRow dd in tblAttRegTotalHour.Select("AttRegId = '" + drAtt["AttRegId"] + "'"))
                            {
                                vActualTotalMin += Convert.ToDouble(dd["TotalHour"]);
                            }
                            foreach (DataRow dd1 in tblAttRegShiftTotalHour.Select("AttRegId = '" + drAtt["AttRegId"] + "'"))
                            {
                                // Shift rows count DeductedHour when Default is "0" and ActualHour
                                // otherwise. For example, Default "1" with ActualHour 240 adds 240
                                // minutes.
                                vActualTotalMin += Convert.ToDouble(dd1["Default"].ToString() == "0" ? dd1["DeductedHour"] : dd1["ActualHour"]);
                            }
                        }
                        vdayStatus.Add("Hours", GetHHmmStringFromMin(vActualTotalMin));
                        vWeekTotalMin += vActualTotalMin;
                    }
                    tblWeek.Add(vdayStatus);
                    vFromDate = vFromDate.AddDays(1);
                }
                // The range total is attached to the single employee summary only after every day
                // has been added.
                vBranch.Add("TotalHour", GetHHmmStringFromMin(vWeekTotalMin));
                tblBranch.Add(vBranch);
                // vMonthFromDate keeps the original start date, because vFromDate has been
                // advanced past vToDate by now.
                ResultData.Add("FromDate", vMonthFromDate.ToString("dd-MM-yyyy"));
                ResultData.Add("ToDate", vToDate.ToString("dd-MM-yyyy"));
                ResultData.Add("Branch", tblBranch);
                ResultData.Add("WeekDetails", tblWeek);
                return giveJson(ResultData);
            }
            catch (Exception ex)
            {
                // On failure the error text, prefixed with the method name, is returned in place
                // of JSON.
                this.vErrorFlag = true;
                this.vErrorLog = "GenrateEmpAttJson" + ex.Message;
                return this.vErrorLog;
            }
        }

        /// <summary>
        /// Method that accepts minute of type double and converted to string in HH:mm format
        /// </summary>
        private string GetHHmmStringFromMin(double vMin)
        {
            try
            {
                // Zero or negative minutes always give "00:00".
                if (vMin <= 0)
                {
                    return "00:00";
                }
                else
                {
                    string hr = "";
                    // Whole hours come from the text before the first '.' of the division result.
                    // For example, 135 minutes gives 2.25, so the hours are 2. 135 % 60 gives 15,
                    // so the result is "02:15". An exact 60 gives "1" with no dot and yields
                    // "01:00". Fractional minutes are kept, so 90.5 gives "01:30.5".
                    double HourConv = vMin / 60;
                    String[] vHourParts = HourConv.ToString().Split('.');
                    int iHr = Convert.ToInt32(vHourParts[0]);
                    double vMinuts = vMin % 60;
                    if (iHr < 10)
                    {
                        hr += "0";
                    }
                    hr += iHr + ":";
                    if (vMinuts < 10)
                    {
                        hr += "0";
                    }
                    hr += vMinuts;
                    return hr;
                }
            }
            catch (Exception)
            {
                // Any exception during the conversion gives "00:00".
                return "00:00";
            }
        }

        /// <summary>
        /// Method that accepts EmpId and returns the payslip for the employee
        /// </summary>
        public string GetEmpPayslipGridDataXMLWithHeader(int vEmpId)
        {
            try
            {
                ClearErrors();
                // Fetches the employee's payslip list and hands it to CreatePayslipJson. An empty
                // string from the builder is turned into an exception carrying this object's
                // ErrorLog.
                DataTable tblPaySlip = objdatahelper.GetEmployeePayslipGrid(vEmpId);
                if (tblPaySlip == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }
                string xml = CreatePayslipJson(vEmpId, tblPaySlip);
                if (xml == "")
                {
                    throw new Exception(this.ErrorLog);
                }
                else
                {
                    return xml;
                }
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                // Errors are returned as text prefixed with "GetEmpPayslipGridDataXMLWithHeader
                // PS: ", with the flag set.
                this.vErrorLog = "GetEmpPayslipGridDataXMLWithHeader PS: " + ex.Message;
                return this.vErrorLog;
            }
        }


        /// <summary>
        /// Method that accepts EmpId and returns the payslip for the employee
        /// </summary>
        public string GetEmpPayslipGridDataXMLWithHeader_Payroll(int vEmpId, int taxyear)
        {
            try
            {
                ClearErrors();
                // Same flow as the method above, but the list is filtered by tax year and built
                // with the payroll JSON builder.
                DataTable tblPaySlip = objdatahelper.GetEmployeePayslipGridNew(vEmpId, taxyear);
                if (tblPaySlip == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }
                string xml = CreatePayslipJson_Payroll(vEmpId, tblPaySlip, taxyear);
                if (xml == "")
                {
                    throw new Exception(this.ErrorLog);
                }
                else
                {
                    return xml;
                }
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetEmpPayslipGridDataXMLWithHeader_Payroll: " + ex.Message;
                return this.vErrorLog;
            }
        }

        /// <summary>
        /// Method that creates the pyslip in JSON and returns it 
        /// </summary>
        public string CreatePayslipJson(int vEmpId, DataTable tblPayslip)
        {
            try
            {
                // Produces {"EmpId", "EmpCode", "PaySlip": [{"PaySlipDate": ...}, ...]}, with one
                // PaySlip entry per row in table order.
                List<Dictionary<string, object>> NewresultsResult = new List<Dictionary<string, object>>();
                Dictionary<string, object> Result = null;
                string EmpId = string.Empty;
                string EmpCode = string.Empty;
                Dictionary<string, object> ResultList = new Dictionary<string, object>();
                // EmpId and EmpCode are taken from the last row. An empty table gives a single
                // entry with an empty PaySlipDate, and EmpId and EmpCode stay empty strings.
                if (tblPayslip.Rows.Count > 0)
                {
                    foreach (DataRow dr in tblPayslip.Rows)
                    {
                        Result = new Dictionary<string, object>();
                        string payslipDate = dr["PayslipDate"].ToString();
                        Result.Add("PaySlipDate", payslipDate);
                        NewresultsResult.Add(Result);
                        EmpId = dr["Emp_Id"].ToString();
                        EmpCode = dr["Emp_Code"].ToString();
                    }
                }
                else
                {
                    Result = new Dictionary<string, object>();
                    Result.Add("PaySlipDate", "");
                    NewresultsResult.Add(Result);
                }
                ResultList.Add("EmpId", EmpId);
                ResultList.Add("EmpCode", EmpCode);
                ResultList.Add("PaySlip", NewresultsResult);
                return giveJson(ResultList);
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "CreatePayslipJson: " + ex.Message;
                return this.vErrorLog;
            }
        }



        /// <summary>
        /// Method that creates the pyslip in JSON and returns it 
        /// </summary>
        public string CreatePayslipJson_Payroll(int vEmpId, DataTable tblPayslip, int taxyear)
        {
            try
            {
                // Payroll form of the payslip list. Each entry carries PaySlipDate and PeriodId,
                // and the top level adds EmpName and the requested TaxYear.
                List<Dictionary<string, object>> NewresultsResult = new List<Dictionary<string, object>>();
                Dictionary<string, object> Result = null;
                string EmpId = string.Empty;
                string EmpCode = string.Empty;
                string EmpName = string.Empty;
                Dictionary<string, object> ResultList = new Dictionary<string, object>();
                // As in CreatePayslipJson, the employee fields come from the last row. An empty
                // table gives one entry with empty PaySlipDate and PeriodId.
                if (tblPayslip.Rows.Count > 0)
                {
                    foreach (DataRow dr in tblPayslip.Rows)
                    {
                        Result = new Dictionary<string, object>();
                        string payslipDate = dr["PayslipDate"].ToString();
                        string PeriodId = string.Empty;
                        PeriodId = dr["PeriodId"].ToString();
                        Result.Add("PaySlipDate", payslipDate);
                        Result.Add("PeriodId", PeriodId);
                        NewresultsResult.Add(Result);
                        EmpId = dr["Emp_Id"].ToString();
                        EmpCode = dr["Emp_Code"].ToString();
                        EmpName = dr["EmpName"].ToString();
                    }
                }
                else
                {
                    Result = new Dictionary<string, object>();
                    Result.Add("PaySlipDate", "");
                    Result.Add("PeriodId", "");
                    NewresultsResult.Add(Result);
                }
                ResultList.Add("EmpId", EmpId);
                ResultList.Add("EmpCode", EmpCode);
                ResultList.Add("EmpName", EmpName);
                ResultList.Add("PaySlip", NewresultsResult);
                ResultList.Add("TaxYear", taxyear);
                return giveJson(ResultList);
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "CreatePayslipJson_Payroll: " + ex.Message;
                return this.vErrorLog;
            }
        }



        /// <summary>
        /// Method that accepts EmpId, PayslipDate, VaccountId and EmpCode, generates the Payslip and returns the Folder name and Filename 
        /// </summary>
        public string DownLoadPaySlip(int vEmpId, DateTime vPayslipDate,int VaccountId, string EmpCode)
        {
            try
            {
                
                // Renders the payslip report for one employee and date to a PDF under the
                // account's Payslip folder. Returns JSON with the relative folder and file name,
                // from which the caller builds the download location.
                List<Dictionary<string, object>> NewresultsResult = new List<Dictionary<string, object>>();
                Dictionary<string, object> Result = new Dictionary<string, object>();
                rptPayslipDetails Reports = new rptPayslipDetails(VaccountId);
                Reports.PayslipDate = vPayslipDate;
                Reports.EmpId = vEmpId;
                // The report gets the physical path of the site's Company folder for the logo.
                Reports.CompanyLogoPath = (System.Web.Hosting.HostingEnvironment.MapPath("~\\Company\\"));

                // Only the last path segment of EmpCode is kept, so directory parts in it do not
                // change which folder the file is written to.
                EmpCode = Path.GetFileName(EmpCode);
                // Example: account 5 and EmpCode "E01" give <site>\Payslip\5\E01.pdf. The account
                // folder is not created here, and FileStream throws DirectoryNotFoundException if
                // it is missing.
                string filename = Path.Combine(System.Web.Hosting.HostingEnvironment.MapPath("~\\Payslip\\"), VaccountId.ToString(), EmpCode + ".pdf");
                ReportProcessor reportProcessor = new ReportProcessor();
                // ReportProcessor renders the report to PDF in memory, and the bytes are then
                // copied to the file.
                Telerik.Reporting.Processing.RenderingResult result = reportProcessor.RenderReport("PDF", Reports, null);
                MemoryStream memStream = new MemoryStream(result.DocumentBytes);
                memStream.Position = 0;
                // FileMode.Create replaces any earlier file with the same name, so each employee
                // code has one payslip file per account.
                FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                memStream.WriteTo(fs);
                fs.Close();
                memStream.Close();
                // Uses forward slashes so the returned folder can be appended to a site URL.
                string foldername = "Payslip/" + VaccountId;
                string vFilename = EmpCode + ".pdf";
          
                Dictionary<string, object> ResultList = new Dictionary<string, object>();
                ResultList.Add("FolderName", foldername);
                ResultList.Add("FileName", vFilename);
                return giveJson(ResultList);


            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DownLoadPaySlip: " + ex.Message;
                return this.vErrorLog;
            }
        }


        public string DownLoadPayrollPaySlip(int vEmpId, int vPeriodId, int VaccountId)
        {
            try
            {
               
                // Renders the payroll payslip report for one employee and period. Returns both the
                // physical file path and a full URL.
                rptMultiplePayslipsGrNew Reports = new rptMultiplePayslipsGrNew(VaccountId);
                Reports.EmpId = vEmpId.ToString();
                Reports.PeriodId = vPeriodId;
                Reports.CompanyLogoPath = (System.Web.Hosting.HostingEnvironment.MapPath("~\\Company\\"));


                // The file is named by employee and period. Employee 12, period 3 and account 5
                // give <site>\Payslip\5\12_3.pdf, overwriting any earlier render.
                string filename = Path.Combine(System.Web.Hosting.HostingEnvironment.MapPath("~\\Payslip\\"), VaccountId.ToString(), vEmpId + "_" + vPeriodId + ".pdf");
                ReportProcessor reportProcessor = new ReportProcessor();
                Telerik.Reporting.Processing.RenderingResult result = reportProcessor.RenderReport("PDF", Reports, null);
                MemoryStream memStream = new MemoryStream(result.DocumentBytes);
                memStream.Position = 0;
                FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                memStream.WriteTo(fs);
                fs.Close();
                memStream.Close();
                // The URL repeats the same relative path after the base address from GetURL, for
                // example <base>/Payslip/5/12_3.pdf.
                string vURL = objCommon.GetURL();
                vURL = vURL + "/Payslip/" + VaccountId + "/" + vEmpId + "_" + vPeriodId + ".pdf";

                Dictionary<string, object> ResultList = new Dictionary<string, object>();
                ResultList.Add("FilePath", filename);
                ResultList.Add("FileURL", vURL);
                return giveJson(ResultList);


            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DownLoadPayrollPaySlip: " + ex.Message;
                return this.vErrorLog;
            }
        }

        public string DownLoadP45(int pEmpId, int VaccountId)
        {
            try
            {
               
                // The P45 report takes employees as an XML id list, here holding a single id.
                string xmlEmpId = "<Emp><id>" + pEmpId.ToString() + "</id></Emp>";
                RptP45MultiEmp Reports = new RptP45MultiEmp(VaccountId);
                Reports.EmpId = xmlEmpId;
                // Unlike the payslip methods, the logo path points at the site's images folder.
                Reports.CompanyLogoPath = (System.Web.Hosting.HostingEnvironment.MapPath("~\\images\\"));


                // P45 files are named by employee id only and are not split into account folders,
                // so each render replaces the previous file for that employee.
                string filename = Path.Combine(System.Web.Hosting.HostingEnvironment.MapPath("~\\P45\\"), pEmpId + ".pdf");
                ReportProcessor reportProcessor = new ReportProcessor();
                Telerik.Reporting.Processing.RenderingResult result = reportProcessor.RenderReport("PDF", Reports, null);
                MemoryStream memStream = new MemoryStream(result.DocumentBytes);
                memStream.Position = 0;
                FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
                memStream.WriteTo(fs);
                fs.Close();
                memStream.Close();
                string vURL = objCommon.GetURL();
                // The URL mirrors the file location under P45, for example <base>/P45/12.pdf.
                vURL = vURL + "/P45/" + pEmpId + ".pdf";

                Dictionary<string, object> ResultList = new Dictionary<string, object>();
                ResultList.Add("FilePath", filename);
                ResultList.Add("FileURL", vURL);
                return giveJson(ResultList);


            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DownLoadP45: " + ex.Message;
                return this.vErrorLog;
            }
        }
    }
}
