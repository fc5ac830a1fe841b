/*
 * Builds JSON strings of attendance for employees over a date range and wraps several attendance
 * lookups from objdatahelper. GenrateEmpAttXML walks each employee row and then each day from the
 * from-date to the to-date. For each day it reads the attendance register, time records, shift
 * time records and leave details from the passed tables and from objdatahelper, and adds the
 * worked minutes to a per-day "Hours" string and a per-employee "TotalHour". The helpers share one
 * error convention: on failure they set vErrorFlag and vErrorLog and return null, an empty string,
 * false or the error text. Callers therefore check the error flag after any such sentinel return.
 * AttendanceLoadFirstWeekData gathers the employees, an employee count and shifts for one date,
 * then passes them to AttendanceChangeWeek, whose non-empty result it returns.
 */
using Common;
using Employees;
using Jayrock.Json;
using Organization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CheckACL;
using Notifications;
using Logins;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        #region "For Attendance Data"
        /// <summary>
        /// Despite its name, this returns JSON produced by giveJson, not XML. In "WMA" mode only
        /// the first employee row is used and columns such as Emp_Id and Emp_Name are read. In
        /// "DMA" mode every row is one employee and columns such as EmpId and FirstName/LastName
        /// are read. With any other vAtteMode the working table stays an empty clone, so the root
        /// gets an empty "Branch" list. On any exception the method returns the error text itself
        /// rather than JSON, so callers must check ErrorFlag to tell the two apart.
        /// </summary>
        private string GenrateEmpAttXML(int vAccountId, DateTime vFromDate, DateTime vToDate, System.Data.DataTable tblComment,
           System.Data.DataTable tblEmployee, System.Data.DataTable tblAttendanceRegister,
           System.Data.DataTable tblTimeRecord, DataTable tblAccess, int vwidth, int vLoggedInId,
           DataTable tblSTR, string vAtteMode, string vBranchTotalHour, int vRoleId, DataTable tblBranch,
           int vEmployeeId)
        {
            try
            {
                // Error state is cleared first because later steps decide whether a sentinel
                // return (empty string, 0, default date) is a failure by reading ErrorFlag, which
                // must reflect only this call.
                ClearErrors();
                // desId and desDesc are set from the employee row and, in WMA mode, replaced day
                // by day from the designation period that covers the day.
                int desId=0;
                string desDesc="";
                // Day-wise entries and their list
                Dictionary<string, object> objDayJSON;
                // ListWeekDetails collects one dictionary per day for the current employee and is
                // recreated for each employee.
                List<Dictionary<string, object>> ListWeekDetails;

                // Create the root dictionary object and list of employeeJSON
                Dictionary<string, object> objRoot = new Dictionary<string, object>();
                List<Dictionary<string, object>> ListBranchJSONEmployee = new List<Dictionary<string, object>>();

                // Create the root employee object and list of employeeJSON
                Dictionary<string, object> objEmployeeJSON;
                // ListEmployeeJSON ends up under the root key "Branch" and holds one dictionary
                // per employee.
                List<Dictionary<string, object>> ListEmployeeJSON = new List<Dictionary<string, object>>();


                #region "Employee Data"

                // Create Employee tags for root object
                objRoot.Add("FromDate", vFromDate.ToString("dd-MM-yyyy"));
                // The root's range dates use dd-MM-yyyy, while the employee's "DOJ" below uses
                // yyyy-MM-dd.
                objRoot.Add("ToDate", vToDate.ToString("dd-MM-yyyy"));

                // Dictionary.Add throws ArgumentException on a repeated key, so a second row in
                // tblAccess ends the method through the catch below. With no rows the root has no
                // "Access" key at all.
                foreach (DataRow dr in tblAccess.Rows)
                {
                    objRoot.Add("Access", Convert.ToString(dr["Access"]));
                }

                //Create common used parameter out of loops
                int TRecordId = 0;
                int empId = 0;
                int vBranchId = 0;
                string BranchCode = "";
                // 1900-01-01 serves throughout this code as the "no date" value; vDOJ keeps it
                // only if neither mode branch runs.
                DateTime vDOJ = new DateTime(1900, 1, 1);
                string BranchName = "";

                string vEmpName = "";

                DataTable tblEmpShift = new DataTable();
                string vEmpCode = "";
                string vDeptName = "";
                string ImageName = "";

                // Clone copies the schema without rows, so the working table starts empty whatever
                // the mode.
                DataTable tblEmployeeTemp = tblEmployee.Clone();
                if (vAtteMode == "WMA")
                {
                    // In WMA mode tblEmployee holds rows for one employee, one per designation
                    // period (the day loop filters it by FromDate/ToDate). Importing only the
                    // first row makes the employee loop run once.
                    if (tblEmployee.Rows.Count > 0)
                    {
                        tblEmployeeTemp.ImportRow(tblEmployee.Rows[0]);
                    }
                }
                else if (vAtteMode == "DMA")
                {
                    // In DMA mode each row is a separate employee, so the full copy keeps them
                    // all.
                    tblEmployeeTemp = tblEmployee.Copy();
                }

              
                CheckACL.ACLCheck clCheck = new ACLCheck(vAccountId);
                // A false result stops the method only when the ACL object also reports an error;
                // a plain denial lets processing continue.
                bool IsLeave = clCheck.CheckRoleAcl(vRoleId, 25, "Add","2");
                if (IsLeave == false)
                {
                    if (clCheck.ErrorFlag)
                    {
                        throw (new Exception(clCheck.ErrorLog));
                    }
                }
                // With no employee rows the else branch still adds an empty "Branch" list, so the
                // JSON shape stays the same.
                if (tblEmployeeTemp.Rows.Count > 0)
                {
                    foreach (DataRow drEmployee in tblEmployeeTemp.Rows)
                    {
                        #region"week Attendance List"
                        // Both containers are created fresh per employee so days and fields of one
                        // employee never reach the next.
                        ListWeekDetails = new List<Dictionary<string, object>>();
                        objEmployeeJSON = new Dictionary<string, object>();
                        if (vAtteMode == "WMA")
                        {
                            // RecId from the row is reported only when no single employee was
                            // requested (vEmployeeId 0); otherwise "RecId" is written as 0.
                            if (vEmployeeId == 0)
                            {
                                TRecordId = Convert.ToInt32(drEmployee["RecId"]);
                            }
                            else
                            {
                                TRecordId = 0;
                            }
                            empId = Convert.ToInt32(drEmployee["Emp_Id"]);
                            vEmpName = drEmployee["Emp_Name"].ToString();
                            vEmpCode = drEmployee["Emp_Code"].ToString();
                            vBranchId = Convert.ToInt32(drEmployee["Branch_Id"]);
                            BranchName = Convert.ToString(drEmployee["Branch_Name"]);
                            BranchCode = Convert.ToString(drEmployee["Branch_Code"]);
                            desDesc = Convert.ToString(drEmployee["DesName"]);
                            ImageName = Convert.ToString(drEmployee["EmpImage"]);
                            vDOJ = Convert.ToDateTime(drEmployee["DOJ"]);
                            desId = Convert.ToInt32(drEmployee["DesId"]);
                        }
                        else if (vAtteMode == "DMA")
                        {
                            TRecordId = Convert.ToInt32(drEmployee["RecId"]);
                            empId = Convert.ToInt32(drEmployee["EmpId"]);
                            vEmpName = drEmployee["FirstName"].ToString() + " " + drEmployee["LastName"].ToString();
                            vEmpCode = drEmployee["EmpCode"].ToString();
                            vBranchId = Convert.ToInt32(drEmployee["BranchId"]);
                            BranchName = Convert.ToString(drEmployee["BranchName"]);
                            BranchCode = Convert.ToString(drEmployee["BranchCode"]);
                            desDesc = Convert.ToString(drEmployee["Designation"]);
                            ImageName = Convert.ToString(drEmployee["Photo"]);
                            vDOJ = Convert.ToDateTime(drEmployee["JoiningDate"]);
                            desId = Convert.ToInt32(drEmployee["DesignationId"]);
                        }

                        // An employee code of "0" is replaced by a lookup. An empty lookup result
                        // is treated as a failure only when objdatahelper has raised its error
                        // flag; otherwise the empty code is kept.
                        if (vEmpCode == "0")
                        {
                            vEmpCode = objdatahelper.GetChangeEmpCodeByEmpId(empId);
                            if (vEmpCode == string.Empty)
                            {
                                if (objdatahelper.ErrorFlag)
                                {
                                    throw new Exception(objdatahelper.ErrorLog);
                                }
                            }
                        }

                        // DeptId and DeptName use the same column names in both modes.
                        string vDeptId = Convert.ToString(drEmployee["DeptId"]);
                        vDeptName = Convert.ToString(drEmployee["DeptName"]);
                        DateTime vDefaultDob = new DateTime(1900, 1, 1, 0, 0, 0);
                        // A date of birth equal to 1900-01-01 is the helper's "not found" value.
                        // It becomes an exception only if the helper's error flag is set, so an
                        // employee with no stored birth date still proceeds.
                        DateTime vDob = objdatahelper.GetDOBUsingEmpId(empId);
                        if (vDob.Date == vDefaultDob.Date)
                        {
                            if (objdatahelper.ErrorFlag)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                        }
                        objEmployeeJSON.Add("EmpId", empId.ToString());
                        if (vEmpCode == "")
                        {
                            objEmployeeJSON.Add("EmpCode", "");
                        }
                        else
                        {
                            objEmployeeJSON.Add("EmpCode", vEmpCode);
                        }

                        // GetMultiJRJSONForAtt returns an empty string on failure and sets
                        // ErrorFlag in its catch, which is what this check relies on.
                        string vMultiJobRoleJson = GetMultiJRJSONForAtt(empId, vDob, vFromDate, vToDate);
                        if (vMultiJobRoleJson == string.Empty)
                        {
                            if (ErrorFlag)
                            {   
                                throw new Exception(ErrorLog);
                            }
                        }
                        objEmployeeJSON.Add("RecId", TRecordId.ToString());
                        objEmployeeJSON.Add("EmpName", vEmpName);
                        objEmployeeJSON.Add("EmpBranchId", vBranchId.ToString());
                        objEmployeeJSON.Add("BranchName", BranchName);
                        objEmployeeJSON.Add("BranchCode", BranchCode);
                        objEmployeeJSON.Add("DeptID", vDeptId);
                        objEmployeeJSON.Add("DeptName", vDeptName);
                        // DOJ is written as yyyy-MM-dd, unlike the dd-MM-yyyy day dates.
                        objEmployeeJSON.Add("DOJ", vDOJ.ToString("yyyy-MM-dd"));
                        // totalHours accumulates minutes for the whole range despite its name; it
                        // is formatted through GetHHmmStringFromMin at the end.
                        double totalHours = 0;
                        DateTime vDayRange = new DateTime(1900, 1, 1);
                        DateTime vMonthDate = new DateTime(1900, 1, 1);
                        if (vAtteMode == "WMA")
                        {
                            // vDayRange is set one day past vToDate because the loop stops on
                            // equality, making both ends inclusive. For example, 01-05 to 07-05
                            // gives seven iterations. The loop needs vFromDate on or before
                            // vToDate, since only equality ends it.
                            vDayRange = vToDate.AddDays(1);
                            vMonthDate = vFromDate;

                        }
                        else if (vAtteMode == "DMA")
                        {
                            vDayRange = vToDate;
                            vDayRange = vDayRange.AddDays(1);
                            vMonthDate = vFromDate;
                        }

                        // Formatting to yyyy-MM-dd and parsing back drops the time of day, so the
                        // shift lookup works on whole dates.
                        tblEmpShift = tblEmpShiftAll(empId, Convert.ToDateTime(vFromDate.ToString("yyyy-MM-dd")),
                                                        Convert.ToDateTime(vToDate.ToString("yyyy-MM-dd")));

                        if (tblEmpShift == null)
                        {
                            if (ErrorFlag)
                            {
                                throw new Exception(ErrorLog);
                            }
                        }
                        // The leave inclusion table lists leave ids whose hours are counted into
                        // worked totals. It is read once per employee and used to set vLShow.
                        System.Data.DataTable tblLeaveInclusion = objdatahelper.GetLeaveInclusion();
                        if (tblLeaveInclusion == null)
                        {
                            throw (new Exception(objdatahelper.ErrorLog));
                        }

                        int vBrHolidayShowFlag = 0;
                        // 0 is both a valid flag value and the failure return, so only the
                        // helper's error flag separates them. A value of 1 lets leave hours be
                        // added on leave and partial-leave days.
                        vBrHolidayShowFlag = objdatahelper.GetHolidayShowFlag();
                        if (vBrHolidayShowFlag == 0)
                        {
                            if (objdatahelper.ErrorFlag)
                            {
                                throw (new Exception(objdatahelper.ErrorLog));

                            }
                        }
                        // Runs once per calendar day. vMonthDate is advanced by one day at the end
                        // of every pass, on both branches below.
                        while (!vMonthDate.Date.Equals(vDayRange.Date))
                        {
                            #region "Daywise Loop"
                            objDayJSON = new Dictionary<string, object>();
                            // Each day entry carries "Date", "Day" (full weekday name from the
                            // current culture) and "Hours".
                            objDayJSON.Add("Date", vMonthDate.ToString("dd-MM-yyyy"));
                            objDayJSON.Add("Day", vMonthDate.ToString("dddd"));

                            int vLockFlag = objdatahelper.CheckAttLockStatus(vBranchId, vFromDate, vFromDate, 1);
                            // -1 is the helper's failure return.
                            if (vLockFlag == -1)
                            {
                                throw (new Exception(objdatahelper.ErrorLog));
                            }
                            // Today's date is used further down to compute the employee's age in
                            // years for break rules.
                            DateTime vSystemDate = System.DateTime.Now.Date;
                            if (vAtteMode == "WMA")
                            {
                                // The designation for this day comes from the tblEmployee rows
                                // whose FromDate..ToDate span covers the day, compared as
                                // yyyy-MM-dd strings. The first match wins, and when none matches
                                // the previous day's values are kept.
                                DataRow[] rowDesignation = tblEmployee.Select("FromDate<='" + vMonthDate.ToString("yyyy-MM-dd") + "' And ToDate>='" + vMonthDate.ToString("yyyy-MM-dd") + "'");
                                if (rowDesignation.Length != 0)
                                {
                                    desId = Convert.ToInt32(rowDesignation[0]["DesId"]);
                                    desDesc = rowDesignation[0]["DesName"].ToString();
                                }
                            }

                            #region"total worked hour"
                            // Shift rows are matched by employee and by the day written as
                            // yyyy-MM-dd.
                            DataRow[] drEmpShift = tblEmpShift.Select("EmpId='" + empId + "' And FromDate='" + vMonthDate.ToString("yyyy-MM-dd") + "'");
                            if (drEmpShift.Length != 0)
                            {
                                int vShiftMinutes = 0;
                                foreach (DataRow drShift in drEmpShift)
                                {
                                    DateTime vShiftIn = Convert.ToDateTime(Convert.ToDateTime(drShift["InTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    DateTime vShiftOut = Convert.ToDateTime(Convert.ToDateTime(drShift["OutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    // PlusDate 1 marks a shift that ends on the next day, so the
                                    // out time is moved forward one day. For example, in 22:00 and
                                    // out 06:00 become a span ending at 06:00 the following
                                    // morning, 480 minutes.
                                    int vPlusDate = Convert.ToInt32(drShift["PlusDate"].ToString());
                                    if (vPlusDate == 1)
                                    {
                                        vShiftOut = Convert.ToDateTime(vShiftOut.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss"));
                                    }
                                    // A time equal to 1900/01/01 00:00:00 means "not recorded", so
                                    // a shift is only counted when both ends are real times.
                                    if (vShiftIn.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & vShiftOut.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                    {
                                        vShiftMinutes += CalculateInOutTime(Convert.ToDateTime(vShiftIn.ToString("yyyy/MM/dd HH:mm:ss")), Convert.ToDateTime(vShiftOut.ToString("yyyy/MM/dd HH:mm:ss")));
                                    }
                                }
                            }

                            #endregion

                            #region "day wise attendance status"
                            // If several register rows match the day, the last one decides RecId
                            // and AttStatus. With none, AttStatus stays empty and RecId stays 0,
                            // so the time-record lookups below match nothing.
                            DataRow[] dtAttendance = tblAttendanceRegister.Select("EmpId='" + empId + "' And Attendance_Date='" + vMonthDate.ToString("yyyy-MM-dd") + "'");
                            string AttStatus = string.Empty;
                            int RecId = 0;
                            int vLateEarly = 0;
                            foreach (DataRow drAttendance in dtAttendance)
                            {
                                RecId = Convert.ToInt32(drAttendance["AttRegId"]);
                                AttStatus = drAttendance["AttStatus"].ToString();
                                vLateEarly = Convert.ToInt32(drAttendance["Late_Early_Status"]);
                                // Late/early codes 1, 3, 5, 7, 9 and 11 are replaced by the status
                                // returned from GetStatusFromLateEarlyAction for the logged-in
                                // user and this register row. A 0 result is an error only when the
                                // helper's error flag is set.
                                if (vLateEarly == 1 || vLateEarly ==3 || vLateEarly == 5
                                    || vLateEarly == 7 || vLateEarly == 9 || vLateEarly == 11)
                                {
                                    vLateEarly = objdatahelper.GetStatusFromLateEarlyAction(vLoggedInId, RecId);
                                    if (vLateEarly == 0)
                                    {
                                        if (objdatahelper.ErrorFlag)
                                        {
                                            throw new Exception(objdatahelper.ErrorLog);
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region"Leave hours conisedration"
                            int vLId = 0;
                            double vleavQuaterHour = 0;
                            bool vLShow = false;
                            // Leave details are loaded only for days marked "L" or "POH"; for any
                            // other status vleavQuaterHour stays 0 and vLShow stays false.
                            if (AttStatus == "L" || AttStatus == "POH")
                            {
                                DataTable dtLeave = objdatahelper.GetEmpLeaveDetailsDate(vMonthDate, empId);
                                if (dtLeave == null)
                                {
                                    throw (new Exception(objdatahelper.ErrorLog));
                                }
                                string vLCode = string.Empty;
                                string vLName = string.Empty;
                                foreach (DataRow drLeave in dtLeave.Rows)
                                {
                                    vLId = Convert.ToInt32(drLeave["LeaveId"]);
                                    vLCode = Convert.ToString(drLeave["LeaveCode"]);
                                    vLName = Convert.ToString(drLeave["LeaveName"]);
                                    DateTime fromdate = Convert.ToDateTime(drLeave["FromDate"]);
                                    DateTime todate = Convert.ToDateTime(drLeave["ToDate"]);
                                    double leaveHours = Convert.ToDouble(drLeave["Hours"]);
                                    // A leave's hours are spread evenly over its inclusive day
                                    // count and rounded to five decimals. For example, FromDate
                                    // 03-05, ToDate 04-05 and Hours 16 give 2 days and 8 hours per
                                    // day. If several leave rows are returned, the last one
                                    // decides the id and the per-day hours.
                                    TimeSpan leavedays = todate.Date.Subtract(fromdate.Date);
                                    int leaveday = leavedays.Days + 1;
                                    vleavQuaterHour = Math.Round((leaveHours / leaveday), 5);
                                }
                                // vLShow is true only when the leave id appears in the inclusion
                                // table. With no leave rows vLId stays 0 and the lookup is done
                                // for id 0.
                                DataRow[] rowLeaves = tblLeaveInclusion.Select("LeaveId='" + vLId + "'");
                                if (rowLeaves.Length != 0)
                                {
                                    vLShow = true;

                                }
                                else
                                {
                                    vLShow = false;
                                }


                            }

                            #endregion

                          

                            #region"Comments of attendances"

                            DataRow[] rowCommnet = tblComment.Select("AttId='" + RecId + "'");
                            if (rowCommnet.Length != 0)
                            {
                                foreach (DataRow drCommment in rowCommnet)
                                {
                                    string vComment = drCommment["Comment"].ToString();
                                    string vUserName = drCommment["UserName"].ToString();
                                    string vCommentTS = drCommment["CommentTS"].ToString();
                                }
                            }
                            #endregion

                            #region"In Out Time"
                            // Week-off, holiday and full-leave days always show "Hours" as zero.
                            // The range total gains leave minutes only when the holiday flag is 1,
                            // the status is "L" and the leave type is included. For example, an
                            // 8-hour leave day adds 480 minutes to totalHours while the day itself
                            // shows 00:00.
                            if (AttStatus == "WO" | AttStatus == "H" | AttStatus == "L")
                            {
                                #region"Weekoff/Holiday/Leave without OD"
                                double TotalHHmmIns = 0;
                                if (vBrHolidayShowFlag == 1)
                                {
                                    if (AttStatus == "L")
                                    {
                                        if (vLShow)
                                        {
                                            totalHours += TotalHHmmIns + (vleavQuaterHour * 60);
                                        }
                                        else
                                        {
                                            totalHours += TotalHHmmIns + 0;
                                        }
                                    }
                                    else
                                    {
                                        totalHours += TotalHHmmIns + 0;
                                    }
                                }
                                else
                                {
                                    totalHours += TotalHHmmIns + 0;
                                }
                                objDayJSON.Add("Hours", GetHHmmStringFromMin(0));
                                #endregion

                            }
                            else
                            {
                                // Time records are tied to the day through the register row's
                                // AttRegId, so they are found only when a register row exists.
                                DataRow[] dtTime = tblTimeRecord.Select("EmpId='" + empId + "' And AttRegId='" + RecId + "'");
                                double TaotalHHmm = 0;
                                foreach (DataRow drTime in dtTime)
                                {
                                    DateTime vIntime = Convert.ToDateTime(Convert.ToDateTime(drTime["InTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    DateTime vOutTime = Convert.ToDateTime(Convert.ToDateTime(drTime["OutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    // A DBNull remark is read as empty, so only rows explicitly
                                    // marked "Delete" are skipped.
                                    string vRemark = drTime["Remark"] is DBNull ? string.Empty : drTime["Remark"].ToString();
                                    if (vRemark != "Delete")
                                    {
                                        // A pair counts only when both in and out differ from the
                                        // 1900-01-01 "not recorded" value, so an open punch with
                                        // no out time adds nothing.
                                        if (vIntime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & vOutTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                        {
                                            TaotalHHmm += CalculateInOutTime(Convert.ToDateTime(vIntime.ToString("yyyy/MM/dd HH:mm:ss")), Convert.ToDateTime(vOutTime.ToString("yyyy/MM/dd HH:mm:ss")));
                                        }
                                    }
                                }
                                #region"In Out Leave Check"
                                // For a partial-leave day, a holiday flag of 1 adds included leave
                                // minutes to the worked minutes. A flag of 0 replaces the worked
                                // minutes with the leave minutes, or with 0 when the leave is not
                                // included. For example, with 240 worked minutes and 4 leave
                                // hours, flag 1 gives 480 and flag 0 gives 240.
                                if (AttStatus == "POH")
                                {
                                    if (vBrHolidayShowFlag == 1)
                                    {
                                        if (vLShow)
                                        {
                                            TaotalHHmm += vleavQuaterHour * 60;
                                        }
                                    }
                                    else
                                    {
                                        if (vLShow)
                                        {
                                            TaotalHHmm = (vleavQuaterHour) * 60;
                                        }
                                        else
                                        {
                                            TaotalHHmm = 0;
                                        }
                                    }
                                }
                                #endregion



                                #region"hhmm"

                                // Shift time records for the day drive a second calculation. If
                                // any of them is a non-"Variable" shift, vSingle becomes 1 and the
                                // day reports BreakHHMM instead of TaotalHHmm.
                                DataRow[] dtSTimeRecord = tblSTR.Select("EmpId='" + empId + "' And TRDate='" + vMonthDate.ToString("yyyy-MM-dd") + "'");
                                double BreakHHMM = 0;
                                int vSingle = 0;
                                int TotInRule = 0;
                                int vYears = 0;
                                // Age is the plain difference of calendar years, so a birthday
                                // later in the year is not considered. For example, born
                                // 1990-12-31 and checked on 2024-01-01 gives 34. With the default
                                // birth date, vYears stays 0.
                                vDob = objdatahelper.GetDOBUsingEmpId(empId);
                                if (vDob.Date == vDefaultDob.Date)
                                {
                                    if (objdatahelper.ErrorFlag)
                                    {
                                        throw new Exception(objdatahelper.ErrorLog);
                                    }
                                }
                                else
                                {
                                    int rtYear = vDob.Year;
                                    int vTodayYear = vSystemDate.Year;
                                    vYears = vTodayYear - rtYear;
                                }
                                KZShift.Shift objShift = new KZShift.Shift(vAccountId);
                                // Break rules are fetched again for every day that reaches this
                                // branch; a null table is the failure return.
                                System.Data.DataTable dtBreakRules = objShift.GetBreakRulesWithAgeGroup();
                                if (dtBreakRules == null)
                                {
                                    throw (new Exception(objShift.ErrorLog));
                                }
                                foreach (DataRow dr in dtSTimeRecord)
                                {
                                    DateTime strInTime = Convert.ToDateTime(Convert.ToDateTime(dr["RInTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    DateTime strOutTime = Convert.ToDateTime(Convert.ToDateTime(dr["ROutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    int vstrId = Convert.ToInt32(dr["TRId"]);
                                    string vShiftName = dr["ShiftName"].ToString();
                                    int vShiftId = Convert.ToInt32(dr["ShiftId"]);
                                    // Fixed shifts get break deduction; "Variable" shifts fall to
                                    // the else branch, which counts their full span with no
                                    // deduction.
                                    if (vShiftName != "Variable")
                                    {
                                        vSingle = 1;
                                        DataTable dtJobRole = objdatahelper.GetJobRoleEmpIdShId(empId, vShiftId, vMonthDate.Date);
                                        if (dtJobRole == null)
                                        {
                                            throw (new Exception(objdatahelper.ErrorLog));
                                        }
                                        int vJobRole = 0;
                                        int IgnoreBreak = 0;
                                        if (dtJobRole.Rows.Count > 0)
                                        {
                                            // If several job-role rows are returned, the last one
                                            // decides IgnorBreak.
                                            foreach (DataRow dtRow in dtJobRole.Rows)
                                            {
                                                vJobRole = Convert.ToInt32(dtRow["JobRoleId"]);
                                                IgnoreBreak = Convert.ToInt32(dtRow["IgnorBreak"]);
                                            }
                                        }
                                        int vTimeRec = 0;
                                        if (strInTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & strOutTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                        {
                                            // vTimeRec stays 0 when either rostered time is the
                                            // 1900-01-01 value. The checks below then leave it at
                                            // 0 instead of deducting a break from nothing.
                                            vTimeRec = CalculateInOutTime(strInTime, strOutTime);
                                        }
                                        // The break rule is matched on age range and on rostered
                                        // minutes range. When several rules match, the UnPaid
                                        // value of the last one is used; when none match, vUnpaid
                                        // stays 0.
                                        string qry = "FromAge <= " + vYears + " and ToAge >=" + vYears + " and FromEmpHours <=" + vTimeRec + " and ToEmpHours >=" + vTimeRec;
                                        DataRow[] vRowFilter;
                                        vRowFilter = dtBreakRules.Select(qry);
                                        int vUnpaid = 0;
                                        if (vRowFilter.Length != 0)
                                        {
                                            foreach (DataRow drIns in vRowFilter)
                                            {
                                                vUnpaid = Convert.ToInt32(drIns["UnPaid"].ToString());
                                            }
                                        }
                                        DataTable dtBreakRecords = objdatahelper.GetBrTRByShTr(vstrId);
                                        if (dtBreakRecords == null)
                                        {
                                            throw (new Exception(objdatahelper.ErrorLog));
                                        }
                                        int vTotHours = 0;
                                        foreach (DataRow dtBrRow in dtBreakRecords.Rows)
                                        {
                                            DateTime vBOutTime = Convert.ToDateTime(dtBrRow["BOutTime"]);
                                            DateTime vBInTime = Convert.ToDateTime(dtBrRow["BInTime"]);
                                            // Break minutes run from BOutTime (leaving for break)
                                            // to BInTime (returning), summed over all break
                                            // records of this shift time record.
                                            vTotHours += CalculateInOutTime(vBOutTime, vBInTime);
                                        }
                                        // For account 250 a job role with IgnorBreak set skips
                                        // deduction entirely and zeroes both break figures. Every
                                        // other account deducts regardless of IgnorBreak. In both
                                        // paths the deduction is the unpaid allowance when the
                                        // breaks taken are shorter, else the breaks taken. For
                                        // example, 480 rostered minutes with 30 unpaid gives 450
                                        // after a 20-minute break and 435 after a 45-minute break.
                                        if (vAccountId == 250)
                                        {
                                            if (IgnoreBreak == 0)
                                            {

                                                if (vUnpaid != 0)
                                                {
                                                    if (vTotHours < vUnpaid)
                                                    {
                                                        if (vTimeRec != 0)
                                                        {
                                                            vTimeRec = vTimeRec - vUnpaid;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (vTimeRec != 0)
                                                        {
                                                            vTimeRec = vTimeRec - vTotHours;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (vTimeRec != 0)
                                                    {
                                                        vTimeRec = vTimeRec - vTotHours;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                vTotHours = 0;
                                                vUnpaid = 0;
                                            }

                                        }
                                        else
                                        {
                                            if (vUnpaid != 0)
                                            {
                                                if (vTotHours < vUnpaid)
                                                {
                                                    if (vTimeRec != 0)
                                                    {
                                                        vTimeRec = vTimeRec - vUnpaid;
                                                    }
                                                }
                                                else
                                                {
                                                    if (vTimeRec != 0)
                                                    {
                                                        vTimeRec = vTimeRec - vTotHours;
                                                    }
                                                }


                                            }
                                            else
                                            {
                                                if (vTimeRec != 0)
                                                {
                                                    vTimeRec = vTimeRec - vTotHours;
                                                }
                                            }
                                        }
                                        // BreakHHMM sums the net minutes of every fixed-shift
                                        // record of the day, while TotInRule adds the smaller of
                                        // the breaks taken and the unpaid allowance.
                                        BreakHHMM += vTimeRec;
                                        if (vTotHours < vUnpaid)
                                        {
                                            TotInRule += vTotHours;
                                        }
                                        else
                                        {

                                            TotInRule += vUnpaid;

                                        }






                                    }
                                    else
                                    {
                                        if (strInTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & strOutTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                        {
                                            BreakHHMM += CalculateInOutTime(strInTime, strOutTime);
                                        }
                                    }

                                }
                                // Applies the same partial-leave rule as for TaotalHHmm, so
                                // whichever figure the day reports already includes or replaces
                                // leave minutes the same way.
                                if (AttStatus == "POH")
                                {
                                    if (vBrHolidayShowFlag == 1)
                                    {
                                        if (vLShow)
                                        {
                                            BreakHHMM += vleavQuaterHour * 60;
                                        }
                                    }
                                    else
                                    {
                                        if (vLShow)
                                        {
                                            BreakHHMM = (vleavQuaterHour) * 60;
                                        }
                                        else
                                        {
                                            BreakHHMM = 0;
                                        }
                                    }
                                }
                                #endregion

                                #region"transfer emp v2"

                                // false is both "no transfer" and the failure return, so
                                // vErrorFlag decides whether to throw.
                                bool vTransfer = IsTransferAvailble(empId);
                                string vTransBranchDesc = "";

                                if (vTransfer == false)
                                {
                                    if (vErrorFlag)
                                    {
                                        throw (new Exception(ErrorLog));
                                    }

                                }
                                else
                                {
                                    #region"Transfer Details"
                                    // Transfer details are looked up for the range start date, not
                                    // the current day. A null result without an error flag is
                                    // passed over quietly.
                                    DataTable tblTransfer = GetEmpTransferDetail(vFromDate, empId);
                                    if (tblTransfer == null)
                                    {
                                        if (ErrorFlag)
                                        {
                                            throw (new Exception(ErrorLog));
                                        }
                                    }
                                    else
                                    {
                                        objBranch = new Branch(vAccountId);
                                        if (tblTransfer.Rows.Count > 0)
                                        {
                                            foreach (DataRow drTransfer in tblTransfer.Rows)
                                            {
                                                int vOldBranch = Convert.ToInt32(drTransfer["Old_BranchId"]);
                                                DataTable tblBranchGroup = objBranch.GetBranchMasterInfo(vOldBranch);
                                                if (tblBranchGroup == null)
                                                {
                                                    if (objBranch.ErrorFlag)
                                                    {
                                                        throw (new Exception(objBranch.ErrorLog));
                                                    }

                                                }
                                                else
                                                {
                                                    // Old branch id 0 leaves the description empty;
                                                    // otherwise the branch code is taken from the first
                                                    // row of the old branch's master info.
                                                    if (vOldBranch == 0)
                                                    {
                                                    }
                                                    else
                                                    {
                                                        vTransBranchDesc = tblBranchGroup.Rows[0]["BranchCode"].ToString();

                                                    }

                                                }

                                            }
                                        }
                                    }
                                    #endregion

                                }
                                #endregion
                                #region"daywise total"
                                // A day with at least one fixed shift reports shift-record minutes
                                // after breaks; otherwise it reports the punch minutes from the
                                // time records.
                                if (vSingle == 1)
                                {
                                    totalHours = totalHours + BreakHHMM;
                                }
                                else
                                {
                                    totalHours = totalHours + TaotalHHmm;
                                }
                                #endregion
                                #region"hhmm"
                                if (vSingle == 1)
                                {
                                    objDayJSON.Add("Hours", GetHHmmStringFromMin(BreakHHMM));
                                }
                                else
                                {
                                    objDayJSON.Add("Hours", GetHHmmStringFromMin(TaotalHHmm));
                                }
                                #endregion

                            }
                            #endregion
                           

                           

                            // When a register row exists, the employee's time records for the day
                            // are read again, and the gaps between each out time and the next in
                            // time are summed. For example, out 12:00 and next in 12:30 add 30
                            // minutes. Both branches then advance vMonthDate by one day, which the
                            // loop condition depends on.
                            if (dtAttendance.Length != 0)
                            {
                               
                                DataTable tblEmpTimeRecord = GetEmployeeTimeRecord(empId, vMonthDate, vMonthDate);
                                double vInOut = 0;
                                DateTime vBefIn = new DateTime(1900, 1, 1, 0, 0, 0);
                                DateTime vBefOut = new DateTime(1900, 1, 1, 0, 0, 0);
                                if (tblEmpTimeRecord == null)
                                {
                                    // A null time record table is the failure return; ErrorLog
                                    // carries its message.
                                    throw (new Exception(ErrorLog));
                                }
                                if (tblEmpTimeRecord.Rows.Count > 1)
                                {

                                    for (int chk = 0; chk < tblEmpTimeRecord.Rows.Count - 1; chk++)
                                    {
                                        vBefOut = Convert.ToDateTime(tblEmpTimeRecord.Rows[chk]["OutTime"]);
                                        vBefIn = Convert.ToDateTime(tblEmpTimeRecord.Rows[chk + 1]["InTime"]);
                                        vInOut += (vBefIn - vBefOut).TotalMinutes;
                                    }
                                }
                                if (vAtteMode == "WMA")
                                {
                                    vMonthDate = vMonthDate.AddDays(1);

                                }
                                else
                                {
                                    vMonthDate = vMonthDate.AddDays(1);
                                }
                            }
                            else
                            {
                                if (vAtteMode == "WMA")
                                {
                                    vMonthDate = vMonthDate.AddDays(1);

                                }
                                else
                                {
                                    vMonthDate = vMonthDate.AddDays(1);
                                }
                            }
                            // Add the day's entry to the week list


                            ListWeekDetails.Add(objDayJSON);
                            #endregion
                        }
                        #endregion
                        // The range total, in minutes, is formatted as hours and minutes alongside
                        // the list of day entries.
                        objEmployeeJSON.Add("TotalHour", GetHHmmStringFromMin(totalHours));
                        objEmployeeJSON.Add("WeekDetails", ListWeekDetails);
                        ListEmployeeJSON.Add(objEmployeeJSON);
                    }

                    // The root key "Branch" holds the list of employee entries, not branch data.
                    objRoot.Add("Branch", ListEmployeeJSON);
                }
                else
                {
                    List<Dictionary<string, object>> ListEmployeeJSON1 = new List<Dictionary<string, object>>();


                    objRoot.Add("Branch", ListEmployeeJSON1);
                }

                #endregion
                
                // giveJson serialises the nested dictionaries and lists into the returned JSON
                // string.
                return giveJson(objRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // The method name is prefixed so the message shows where it came from; the same
                // text is returned in place of JSON.
                vErrorLog = "GenrateEmpAttXML " + ex.Message;
               
                return vErrorLog;
            }
        }
        /// <summary>
        /// Turns each job-role row into a dictionary of column name to string value and wraps the
        /// list under the key "MJobRole" before serialising it. An empty table gives an empty
        /// "MJobRole" list, not an empty string. On failure it returns string.Empty with the error
        /// flag set, which is how GenrateEmpAttXML tells failure apart.
        /// </summary>
        public string GetMultiJRJSONForAtt(int vEmpId, DateTime vDob, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                Dictionary<string, object> objMJobRole;
                List<Dictionary<string, object>> ListMJobRole;
                objMJobRole = new Dictionary<string, object>();
                ListMJobRole = new List<Dictionary<string, object>>();
                DataTable tblMultiJobRole = objdatahelper.GetMultipleJobRoleInfoForDailyWeekly(vEmpId, vDob, vFromDate, vToDate);
                if (tblMultiJobRole == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                foreach (DataRow drMJobRole in tblMultiJobRole.Rows)
                {
                    Dictionary<string, object> objMJR = new Dictionary<string, object>();
                    foreach (DataColumn column in tblMultiJobRole.Columns)
                    {
                        string key = column.ColumnName;
                        string value = drMJobRole[column].ToString();
                        // Only the first value for a given key is kept, so Add cannot throw on a
                        // repeated column name.
                        if (!(objMJR.ContainsKey(key)))
                        {
                            objMJR.Add(key, value);
                        }
                    }
                    ListMJobRole.Add(objMJR);
                }
                objMJobRole.Add("MJobRole", ListMJobRole);
                return giveJson(objMJobRole);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetMultiJRJSONForAtt :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Same row-to-dictionary mapping as GetMultiJRJSONForAtt, but it returns the list itself
        /// for the caller to embed, and null on failure. FromDate and ToDate are reformatted as
        /// dd-MM-yyyy. A DBNull in either column makes Convert.ToDateTime throw, so the whole call
        /// returns null with the error logged.
        /// </summary>
        public List<Dictionary<string, object>> GetMultiJRJSONForAttList(int vEmpId, DateTime vDob, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                Dictionary<string, object> objMJobRole;
                List<Dictionary<string, object>> ListMJobRole;
                objMJobRole = new Dictionary<string, object>();
                ListMJobRole = new List<Dictionary<string, object>>();
                DataTable tblMultiJobRole = objdatahelper.GetMultipleJobRoleInfoForDailyWeekly(vEmpId, vDob, vFromDate, vToDate);
                if (tblMultiJobRole == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                foreach (DataRow drMJobRole in tblMultiJobRole.Rows)
                {
                    Dictionary<string, object> objMJR = new Dictionary<string, object>();
                    foreach (DataColumn column in tblMultiJobRole.Columns)
                    {
                        string key = column.ColumnName;
                        string value = drMJobRole[column].ToString();
                        if (key == "FromDate")
                        {
                            value = Convert.ToDateTime(drMJobRole[column]).ToString("dd-MM-yyyy");
                        }
                        if (key == "ToDate")
                        {
                            value = Convert.ToDateTime(drMJobRole[column]).ToString("dd-MM-yyyy");
                        }
                        if (!(objMJR.ContainsKey(key)))
                        {
                            objMJR.Add(key, value);
                        }
                    }
                    ListMJobRole.Add(objMJR);
                }
                return ListMJobRole;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetMultiJRJSONForAttList :" + ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Passes the weekly attendance query through to objdatahelper after clearing errors. It
        /// returns null with the error prefixed by the method name when the helper returns null.
        /// </summary>
        public System.Data.DataTable GetEmpWeeklyAttDetail(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                ClearErrors();
                DataTable tblWeeklyAtt = objdatahelper.GetEmpWeeklyAttDetail(vEmpId,
                    vFromDate, vToDate);
                if (tblWeeklyAtt == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                return tblWeeklyAtt;
            }
            catch (Exception ex)
            {

                vErrorFlag = true;
                vErrorLog = "GetEmpWeeklyAttDetail :" + ex.Message;
                return null;
            }
        }
        #endregion

       
        
        #region "Employee In/Out XML v2"
        /// <summary>
        /// Builds an XML list of employee ids from the EmpId column, for example two rows 5 and 9
        /// give &lt;Emp&gt;&lt;id&gt;5&lt;/id&gt;&lt;id&gt;9&lt;/id&gt;&lt;/Emp&gt;. An empty table
        /// gives &lt;Emp&gt;&lt;/Emp&gt;. Ids are written as they appear in the column.
        /// </summary>
        private string GenerateEMP_Xmlv2(DataTable vEmpIdTbl)
        {
            string vEmpCond = "<Emp>";
            foreach (DataRow dr in vEmpIdTbl.Rows)
            {
                vEmpCond = vEmpCond + "<id>" + Convert.ToString(dr["EmpId"]) + "</id>";
            }
            vEmpCond = vEmpCond + "</Emp>";
            return vEmpCond;

        }
        #endregion
        public void ClearLastEmpId()
        {
            vLastEmpIDOffset = string.Empty;
        }
       
       
        #region"Attendance Data Employee wise"
        /// <summary>
        /// Returns the shifts of one employee between the two dates, or null with the error
        /// recorded. The log prefix is "GetShiftsForAllEmp:-", so that is the text to look for when
        /// this call fails.
        /// </summary>
        public DataTable GetEmpShiftForSpecificEmp(DateTime FrmDate, DateTime EndDate, int vEmpId)
        {
            try
            {
                ClearErrors();
                DataTable tbl = objdatahelper.GetShiftsForSpecificEmp(FrmDate, EndDate, vEmpId);
                if (tbl == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                return tbl;

            }
            catch (Exception ex)
            {

                vErrorFlag = true;
                vErrorLog = "GetShiftsForAllEmp:-" + ex.Message;
                return null;

            }
        }
        #endregion
        #region"Leave Tbl"
        /// <summary>
        /// Reports only whether the leave list could be loaded: true when objdatahelper returns a
        /// table, otherwise false with the error logged. The table itself is not returned.
        /// </summary>
        public bool GetEmployeesLeaveXml(int vAccountId, int vStatus, int vlimit, string vMode, string vSearchString,
               string vOrderCol, int vUserId,int vLeaveId,int vPageNo)
        {
            try
            {
                ClearErrors();
                DataTable tblLeaveEmp = objdatahelper.GetEmployeesLeave(vStatus,vlimit, vMode,
                    vSearchString, vOrderCol, vLeaveId, vPageNo, vUserId);
                if (tblLeaveEmp == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                bool vReturn = true;
                return vReturn;
            }
            catch (Exception ex)
            {

                vErrorFlag = true;
                vErrorLog = "GetEmployeesLeaveXml :" + ex.Message;
                return false;
            }
        }
        #endregion

       

        #region "WEEK"

        /// <summary>
        /// Loads the employees to show (all visible to the user when vTBranchId is 0, otherwise
        /// those of that branch on the given date) and counts them. The count covers all employees
        /// or only the searched ones, depending on whether a search string was given. It then reads
        /// one employee's shifts for the start date and builds the result through
        /// AttendanceChangeWeek. On failure the error text is returned instead of the result, with
        /// ErrorFlag set.
        /// </summary>
        public string AttendanceLoadFirstWeekData(int vAccountId, string vDate, string vWeekDay,
         int Status, int vTEmpId, string vTSortCol, string vTSearch, string vTMode, int vTBranchId,
         string vDetails, int vUserId)
        {
            try
            {
                ClearErrors();
                Employees.Employee emp = new Employees.Employee(vAccountId);
                DateTime vMonthStartDate = new DateTime(1900, 1, 1);

                DateTime vMonthEndDate = new DateTime(1900, 1, 1);
                Common.clsComman mod = new Common.clsComman(vAccountId);

                // vDate is parsed by mod.StoreDate and used as both ends of the branch employee
                // query.
                DateTime vSingleDate = mod.StoreDate(vDate);

                DataTable dtAllEmp;
                if (vTBranchId == 0)
                {
                    dtAllEmp = new System.Data.DataTable();
                    dtAllEmp = emp.GetAllEmployeesForSchedule(Status, vTEmpId, vTMode, vTSearch, vTSortCol, vUserId);
                    if (dtAllEmp == null)
                    {
                        throw (new Exception(emp.ErrorLog));
                    }
                }
                else
                {
                    dtAllEmp = new DataTable();
                    dtAllEmp = emp.GetSchBranchForAllEmployees(Convert.ToString(vTBranchId),
                        vTEmpId, vTMode, vTSearch, vTSortCol, Status, vUserId, vSingleDate, vSingleDate);
                    if (dtAllEmp == null)
                    {
                        throw (new Exception(emp.ErrorLog));
                    }
                }

                int vEmpCount = 0;
                if (vTSearch == "")
                {
                    // A count of 0 is also the failure return, so only the employee object's error
                    // flag turns it into an exception.
                    vEmpCount = emp.TotalBEmployeesCount(Convert.ToString(vTBranchId), Status, vUserId);
                    if (vEmpCount == 0)
                    {
                        if (emp.ErrorFlag)
                        {
                            throw (new Exception(emp.ErrorLog));
                        }
                    }
                }
                else
                {
                    vEmpCount = emp.TotalBSearchedEmployees(Convert.ToString(vTBranchId), vTSearch,
                                                                                            Status, vUserId);
                    if (vEmpCount == 0)
                    {
                        if (emp.ErrorFlag)
                        {
                            throw (new Exception(emp.ErrorLog));
                        }
                    }
                }

                SystemParameter.SystemParam SP = new SystemParameter.SystemParam(vAccountId);
                string vSDate = vDate;
                // The literal "InvalidDay" leaves vMonthStartDate at 1900-01-01 unless the system
                // parameter object already reports an error, in which case the method stops.
                if (vSDate == "InvalidDay")
                {
                    if (SP.ErrorFlag)
                    {
                        throw (new Exception(SP.ErrorLog));
                    }
                }
                else
                {
                    vMonthStartDate = mod.StoreDate(vSDate);
                }

                // GetEmpShiftForSpecificEmp clears and then sets the error fields itself, so
                // throwing vErrorLog here carries its message. The outer catch prefixes it again.
                DataTable dbEmpShift = GetEmpShiftForSpecificEmp(vMonthStartDate, vMonthStartDate, vTEmpId);
                if (dbEmpShift == null)
                {
                    throw (new Exception(vErrorLog));
                }
                // The same start date is passed as the week day anchor and as both range bounds;
                // an empty result is treated as failure and its logged error is rethrown.
                string vChangeMonthXml = AttendanceChangeWeek(vAccountId, vMonthStartDate, vWeekDay, dtAllEmp, dbEmpShift,
                    vEmpCount, vMonthStartDate, vMonthStartDate, vTBranchId);

                if (vChangeMonthXml == "")
                {
                    throw (new Exception(vErrorLog));
                }
                return vChangeMonthXml;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AttendanceLoadFirstWeekData  : " + ex.Message;
                return vErrorLog;
            }
        }
        #endregion
    }
}
