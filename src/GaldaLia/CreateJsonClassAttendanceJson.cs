/*
 * Builds attendance-hours JSON for a date range, either for one employee (mode "WMA") or for every
 * row of the employee table (mode "DMA"). For each employee it walks every date from vFromDate
 * through vToDate. Each day's object combines the scheduled shifts, the attendance-register
 * status, the raw time records, the shift time records with their break rules, any included leave
 * hours and transfer information. Minute totals are rendered through GetHHmmStringFromMin, and the
 * scheduled shifts and their total are gathered once per employee. The method clears the shared
 * ErrorFlag and ErrorLog first, rethrows any helper's error, and on failure sets them and returns
 * the bare exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using Jayrock.Json;
using System.Security.Cryptography;
using Telerik.Reporting;
using Telerik.Reporting.Processing;

using Organization;
using Core;
using CommonXMLS;
using System.Data.SqlClient;

using KZShift;
using ErrorHandler;

using Payroll;
using Controller;
using LeaveRules;
using ShowTime;
using Employees;
using CheckACL;

using System.ServiceModel.Web;
using System.ServiceModel;
using Validations;
using Logins;
using Common;
using Systems;



namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        /// <summary>
        /// Column names in tblEmployee depend on the mode. "WMA" rows use Emp_Id, Emp_Name, DesId,
        /// DOJ and per-role FromDate/ToDate. "DMA" rows use EmpId, FirstName, LastName,
        /// DesignationId and JoiningDate. Both need DeptId and DeptName. Any other vAtteMode leaves
        /// the working table empty and yields an empty DisplayData object.
        /// </summary>
        private string GenerateAttHoursJson(int vAccountId,
            DateTime vFromDate, DateTime vToDate, DataTable tblComment, DataTable tblEmployee,
            DataTable tblAttendanceRegister, DataTable tblTimeRecord, DataTable tblAccess,
            int vwidth, int vLoggedInId, DataTable tblSTR, string vAtteMode, string vBranchTotalHour,
            int vRoleId, DataTable tblBranch)
        {
            // Declared outside the loops so that, in WMA mode, the per-day role lookup can replace
            // them and the last match carries over to later days.
            int vDesId = 0; string vDesName = "";

            // Reset for each day and filled only on days with a register row and a status other
            // than WO, H or L. Its "TR" and "ST" entries become TimeRecord and ShiftTimeRecord.
            Dictionary<string, object> jsonTRData = null;
            Dictionary<string, object> jsonSch = new Dictionary<string, object>();
            Dictionary<string, object> jsonEmp = new Dictionary<string, object>();
            Dictionary<string, object> jsonDatewise = null;
            Dictionary<string, object> jsonData = new Dictionary<string, object>();
            Dictionary<string, object> jsonResult = null;
            List<Dictionary<string, object>> jsonEmpList = new List<Dictionary<string, object>>();
            try
            {
                ClearErrors();

                int vEmpId = 0; int vBranchId = 0;
                string vEmpName = "", vEmpCode = "", vBranchName = "", vBranchCode = "";

                DateTime vDOJ = new DateTime(1900, 1, 1);
                DataTable tblShifts = new DataTable();

                string vEmpImage = "";

                // Clone copies only the schema. In WMA mode only the first row is imported, so one
                // employee is output even when tblEmployee holds several job-role rows; the full
                // table is still searched per day for the role in effect. In DMA mode every row is
                // copied.
                DataTable tblEmployeeTemp = tblEmployee.Clone();

                if (vAtteMode == "WMA")
                {
                    if (tblEmployee.Rows.Count > 0)
                    {
                        tblEmployeeTemp.ImportRow(tblEmployee.Rows[0]);
                    }
                }
                else if (vAtteMode == "DMA")
                {
                    tblEmployeeTemp = tblEmployee.Copy();
                }

                // A false result from CheckRoleAcl stops the method only when ACLCheck also set
                // its ErrorFlag; a plain denial lets processing continue.
                objACLclass = new CheckACL.ACLCheck(vAccountId);
                bool flag = objACLclass.CheckRoleAcl(vRoleId, 25, "Add", "2"); // if (1) it means got acl
                if (flag == false)
                {
                    if (objACLclass.ErrorFlag)
                    {
                        throw new Exception(objACLclass.ErrorLog);
                    }
                }

                if (tblEmployeeTemp.Rows.Count > 0)
                {
                    jsonResult = new Dictionary<string, object>();
                    foreach (DataRow dr in tblEmployeeTemp.Rows)
                    {
                        // Per-employee dictionaries are recreated on each pass so that employees
                        // in the DMA list do not share objects.
                        jsonTRData = new Dictionary<string, object>();
                        jsonEmp = new Dictionary<string, object>();
                        jsonData = new Dictionary<string, object>();
                        if (vAtteMode == "WMA")
                        {
                            vEmpId = Convert.ToInt32(dr["Emp_Id"]);
                            vEmpName = dr["Emp_Name"].ToString();
                            vEmpCode = dr["Emp_Code"].ToString();
                            vBranchId = Convert.ToInt32(dr["Branch_Id"]);
                            vBranchName = Convert.ToString(dr["Branch_Name"]);
                            vBranchCode = Convert.ToString(dr["Branch_Code"]);
                            vDesName = Convert.ToString(dr["DesName"]);
                            vEmpImage = Convert.ToString(dr["EmpImage"]);
                            vDOJ = Convert.ToDateTime(dr["DOJ"]);
                            vDesId = Convert.ToInt32(dr["DesId"]);

                        }
                        else if (vAtteMode == "DMA")
                        {
                            vEmpId = Convert.ToInt32(dr["EmpId"]);
                            vEmpName = dr["FirstName"].ToString() + " " + dr["LastName"].ToString();
                            vEmpCode = dr["EmpCode"].ToString();
                            vBranchId = Convert.ToInt32(dr["BranchId"]);
                            vBranchName = Convert.ToString(dr["BranchName"]);
                            vBranchCode = Convert.ToString(dr["BranchCode"]);
                            vDesName = Convert.ToString(dr["Designation"]);
                            vEmpImage = Convert.ToString(dr["Photo"]);
                            vDOJ = Convert.ToDateTime(dr["JoiningDate"]);
                            vDesId = Convert.ToInt32(dr["DesignationId"]);
                        }

                        // An employee code of "0" is replaced by the helper's lookup. An empty
                        // lookup aborts only when the helper flagged an error; otherwise the code
                        // is emitted as empty.
                        if (vEmpCode == "0")
                        {
                            vEmpCode = objdatahelper.GetChangeEmpCodeByEmpId(vEmpId);
                            if (vEmpCode == string.Empty)
                            {
                                if (objdatahelper.ErrorFlag)
                                {
                                    throw new Exception(objdatahelper.ErrorLog);
                                }
                            }
                        }
                        string vDeptId = Convert.ToString(dr["DeptId"]);
                        string vDeptName = Convert.ToString(dr["DeptName"]);
                        // 1 January 1900 is the "no birth date" result. It counts as a failure
                        // only when the helper's ErrorFlag is also set; otherwise the employee is
                        // processed with age 0 further down.
                        DateTime vDefaultDOB = new DateTime(1900, 1, 1, 0, 0, 0);
                        DateTime vDOB1 = objdatahelper.GetDOBUsingEmpId(vEmpId);
                        if (vDOB1.Date == vDefaultDOB.Date)
                        {
                            if (objdatahelper.ErrorFlag)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                        }

                        // A null list aborts only when this class's ErrorFlag is set. Otherwise
                        // null is stored under MultipleJobRoles.
                        List<Dictionary<string, object>> vMultiJRAttlist = GetMultiJRJSONForAttList(vEmpId, vDOB1,vFromDate,vToDate);
                        if (vMultiJRAttlist == null)
                        {
                            if (ErrorFlag)
                            {
                                throw new Exception(ErrorLog);
                            }
                        }
                        jsonData.Add("MultipleJobRoles", vMultiJRAttlist);
                        
                        jsonEmp.Add("EmpId", vEmpId.ToString());
                        jsonEmp.Add("EmpName", vEmpName);

                        if (vEmpCode == "")
                        {
                            jsonEmp.Add("EmpCode", "");
                        }
                        else
                        {
                            jsonEmp.Add("EmpCode", vEmpCode);
                        }
                        jsonEmp.Add("BranchId", vBranchId.ToString());
                        jsonEmp.Add("BranchName", vBranchName);
                        jsonEmp.Add("BranchCode", vBranchCode);
                        jsonEmp.Add("DeptID", vDeptId);
                        jsonEmp.Add("DeptName", vDeptName);
                        jsonEmp.Add("DesId", Convert.ToString(vDesId));
                        jsonEmp.Add("DesName", vDesName);
                        jsonEmp.Add("DOJ", vDOJ.ToString("yyyy-MM-dd"));

                        jsonData.Add("Employee", jsonEmp);

                        double vTotHour = 0;
                        DateTime vToDate1 = new DateTime(1900, 1, 1);
                        DateTime vFromDate1 = new DateTime(1900, 1, 1);

                        // Both modes set the loop end to the day after vToDate, so the while loop
                        // covers vFromDate through vToDate inclusive. For example, the 1st to the
                        // 7th runs seven days. The loop tests with !=, so vFromDate must not be
                        // later than vToDate.
                        if (vAtteMode == "WMA")
                        {
                            vToDate1 = vToDate.AddDays(1);
                            vFromDate1 = vFromDate;
                        }
                        else if (vAtteMode == "DMA")
                        {
                            vToDate1 = vToDate;
                            vToDate1 = vToDate1.AddDays(1);
                            vFromDate1 = vFromDate;
                        }

                        // Shifts for the whole range are fetched once per employee and filtered
                        // per day below. The string round-trip drops the time part of both dates.
                        tblShifts = tblEmpShiftAll(vEmpId, Convert.ToDateTime(vFromDate.ToString("yyyy-MM-dd")), Convert.ToDateTime(vToDate.ToString("yyyy-MM-dd")));
                        if (tblShifts == null)
                        {
                            throw new Exception(ErrorLog);
                        }

                        
                        // Leave types listed in this table count toward hours. It is fetched once
                        // per employee, although the query takes no employee.
                        DataTable tblLeaveInclusion = objdatahelper.GetLeaveInclusion();
                        if (tblLeaveInclusion == null)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }

                        // A holiday show flag of 1 turns on counting included leave hours for L
                        // and POH days. A 0 result aborts only when the helper flagged an error.
                        int vHolidayShowFlag = objdatahelper.GetHolidayShowFlag();
                        if (vHolidayShowFlag == 0)
                        {
                            if (objdatahelper.ErrorFlag)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                        }


                        List<Dictionary<string, object>> jsonshifts = null;
                        List<Dictionary<string, object>> jsonDateList = new List<Dictionary<string, object>>();

                        // totSchHour and jsonshifts accumulate across every day of the employee,
                        // giving one scheduled-shift list and one scheduled total per employee,
                        // not per day.
                        int totSchHour = 0;
                        jsonshifts = new List<Dictionary<string, object>>();
                        while (vFromDate1.Date != vToDate1.Date)
                        {
                            jsonDatewise = new Dictionary<string, object>();
                            jsonTRData = new Dictionary<string, object>();
                            // A result of -1 means the helper failed; 1 marks the day as locked.
                            int vLockFlag = objdatahelper.CheckAttLockStatus(vBranchId, vFromDate1, vFromDate1, 1);
                            if (vLockFlag == -1)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }

                            // A day is disabled when it is after today, before the joining date,
                            // or locked. For example, with a joining date on the 10th, the 9th is
                            // disabled and the 10th is enabled if it is not locked and not in the
                            // future.
                            DateTime vDateNow = System.DateTime.Now.Date;
                            int Result = System.DateTime.Compare(vFromDate1.Date, vDateNow.Date);
                            int Result2 = System.DateTime.Compare(vDOJ.Date, vFromDate1.Date);
                            if (!(Result <= 0 && Result2 <= 0) || vLockFlag == 1)
                            {
                                jsonDatewise.Add("Disable", "1");
                            }
                            else
                            {
                                jsonDatewise.Add("Disable", "0");
                            }
                            if (vAtteMode == "WMA")
                            {
                                // In WMA mode, tblEmployee rows are job-role periods. The first
                                // row whose FromDate..ToDate covers this day sets vDesId and
                                // vDesName; with no match, the previous values carry over. The
                                // Employee node above was already written with the starting role.
                                DataRow[] dr1 = tblEmployee.Select("FromDate<='" + vFromDate1.ToString("yyyy-MM-dd") + "' And ToDate>='" + vFromDate1.ToString("yyyy-MM-dd") + "'");
                                if (dr1.Length != 0)
                                {
                                    vDesId = Convert.ToInt32(dr1[0]["DesId"]);
                                    vDesName = dr1[0]["DesName"].ToString();

                                }
                            }

                            // DayName is the full day name in the current culture.
                            jsonDatewise.Add("DisplayDate", vFromDate1.ToString("dd-MM-yyyy"));
                            jsonDatewise.Add("DayName", vFromDate1.ToString("dddd"));
                            DataRow[] drShifts;
                            drShifts = tblShifts.Select("EmpId='" + vEmpId + "' And FromDate='" + vFromDate1.ToString("yyyy-MM-dd") + "'");

                            if (drShifts.Length != 0)
                            {
                                Dictionary<string, object> jsonshiftInner = null;

                                foreach (DataRow dr1 in drShifts)
                                {
                                    jsonshiftInner = new Dictionary<string, object>();
                                    jsonshiftInner.Add("Shift", dr1["ShiftName"].ToString());
                                    jsonshifts.Add(jsonshiftInner);


                                    // The string round-trip drops fractions of a second. PlusDate
                                    // 1 moves the out time to the next day for shifts that cross
                                    // midnight, such as 22:00 to 06:00.
                                    DateTime vShiftInTime = Convert.ToDateTime(Convert.ToDateTime(dr1["InTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    DateTime vShiftOutTime = Convert.ToDateTime(Convert.ToDateTime(dr1["OutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                    int vPlusDate = Convert.ToInt32(dr1["PlusDate"].ToString());

                                    if (vPlusDate == 1)
                                    {
                                        vShiftOutTime = Convert.ToDateTime(vShiftOutTime.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss"));
                                    }

                                    // A shift with either time at the 1900-01-01 00:00:00 default
                                    // is still listed but adds nothing to totSchHour. The single &
                                    // evaluates both sides, with the same result as &&.
                                    if (vShiftInTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & vShiftOutTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                    {
                                        totSchHour += CalculateInOutTime(Convert.ToDateTime(vShiftInTime.ToString("yyyy/MM/dd HH:mm:ss")), Convert.ToDateTime(vShiftOutTime.ToString("yyyy/MM/dd HH:mm:ss")));
                                    }
                                }

                            }



                            DataRow[] drAttReg;
                            drAttReg = tblAttendanceRegister.Select("EmpId='" + vEmpId + "' And Attendance_Date='" + vFromDate1.ToString("yyyy-MM-dd") + "'");
                            string status = string.Empty;
                            // With no register row, the day reports status "WO", zero hours, ATRId
                            // "0" and no comments. No leave or time-record lookup happens.
                            if (drAttReg.Length == 0)
                            {
                                jsonDatewise.Add("ATRId", "0");

                                jsonDatewise.Add("status", "WO");
                                jsonDatewise.Add("LateEarlyStatus", "0");
                                jsonDatewise.Add("Comments", "");
                                double vEmpHour = 0;
                                jsonDatewise.Add("EmpHour", GetHHmmStringFromMin(vEmpHour));
                                vTotHour += vEmpHour;
                            }
                            else
                            {
                                int vATRId = 0, vLateEarlyStatus = 0;
                                // With several register rows for the day, the last row's id,
                                // status and late/early code are kept.
                                foreach (DataRow dr2 in drAttReg)
                                {
                                    vATRId = Convert.ToInt32(dr2["AttRegId"]);
                                    status = dr2["AttStatus"].ToString();
                                    
                                    vLateEarlyStatus = Convert.ToInt32(dr2["Late_Early_Status"]);

                                    // Odd late/early codes 1 through 11 are replaced by
                                    // GetStatusFromLateEarlyAction for the logged-in user; a 0
                                    // result aborts only if the helper flagged an error. Every
                                    // other code passes through unchanged.
                                    switch (vLateEarlyStatus)
                                    {
                                        case 1: case 3: case 5: case 7: case 9: case 11: 
                                    {
                                    vLateEarlyStatus = objdatahelper.GetStatusFromLateEarlyAction(vLoggedInId, vATRId);
                                    if (vLateEarlyStatus == 0)
                                    {
                                        if (objdatahelper.ErrorFlag)
                                        {
                                            throw new Exception(objdatahelper.ErrorLog);
                                        }
                                    }
                                }
                                break;
                                        default: break;
                                    }

                                  
                                }
                                jsonDatewise.Add("ATRId", vATRId.ToString());
                                jsonDatewise.Add("status", status);

                                int vLeaveId = 0;
                                double vExtraLeaveHourPerDay = 0;
                                bool vLeaveInclude = false;
                                // For L and POH days, the leave record for the day gives a per-day
                                // share of its hours: Hours divided by the inclusive day count,
                                // rounded to 5 places. For example, 16 hours over a two-day leave
                                // gives 8 per day. If several leave rows come back, the last one's
                                // values are used.
                                if (status == "L" || status == "POH")
                                {
                                    DataTable tblPaidLeaveDetails = objdatahelper.GetEmpLeaveDetailsDate(vFromDate1, vEmpId);
                                    if (tblPaidLeaveDetails == null)
                                    {
                                        throw new Exception(objdatahelper.ErrorLog);
                                    }
                                    string vLeaveCode = string.Empty, vPLName = string.Empty;
                                    foreach (DataRow drLeave in tblPaidLeaveDetails.Rows)
                                    {
                                        vLeaveId = Convert.ToInt32(drLeave["LeaveId"]);
                                        vLeaveCode = Convert.ToString(drLeave["LeaveCode"]);
                                        vPLName = Convert.ToString(drLeave["LeaveName"]);
                                        DateTime vFromDate2 = Convert.ToDateTime(drLeave["FromDate"]);
                                        DateTime vToDate2 = Convert.ToDateTime(drLeave["ToDate"]);
                                        Double vHours = Convert.ToDouble(drLeave["Hours"]);
                                        TimeSpan t = vToDate2.Date.Subtract(vFromDate2.Date);
                                        int vTotalDays = t.Days + 1;
                                        vExtraLeaveHourPerDay = Math.Round(vHours / vTotalDays, 5);
                                    }
                                    // vLeaveInclude is true only when that leave id appears in
                                    // tblLeaveInclusion. With no leave rows, vLeaveId stays 0 and
                                    // is looked up as is.
                                    DataRow[] dr3 = tblLeaveInclusion.Select("LeaveId='" + vLeaveId + "'");
                                    if (dr3.Length != 0)
                                    {
                                        vLeaveInclude = true;
                                    }
                                    else
                                    {
                                        vLeaveInclude = false;
                                    }
                                }
                                
                                jsonDatewise.Add("LateEarlyStatus", vLateEarlyStatus.ToString());
                                Dictionary<string, object> jsonCommentInner = null;
                                List<Dictionary<string, object>> vListComment = new List<Dictionary<string, object>>();
                                DataRow[] drComments;
                                // Comments are matched by register id. Each entry joins the
                                // comment text and user name with no separator, then adds " - ",
                                // the timestamp and ";". For example, comment X by user Y at time
                                // T gives "XY - T;".
                                drComments = tblComment.Select("AttId='" + vATRId + "'");
                                if (drComments.Length != 0)
                                {
                                    foreach (DataRow dr3 in drComments)
                                    {
                                        jsonCommentInner = new Dictionary<string, object>();
                                        string vComment = dr3["Comment"].ToString();
                                        string vCommentBy = dr3["UserName"].ToString();
                                        string vCommentOn = dr3["CommentTS"].ToString();
                                        jsonCommentInner.Add("Comment", vComment + vCommentBy + " - " + vCommentOn + ";");
                                        vListComment.Add(jsonCommentInner);
                                    }
                                }
                                else
                                {
                                    vListComment = new List<Dictionary<string, object>>();
                                }
                                jsonDatewise.Add("Comments", vListComment);



                                // WO, H and L days read no time records, so their hours are 0. The
                                // exception is an L day with the holiday flag at 1 and an included
                                // leave type, which shows the per-day leave hours times 60 in both
                                // EmpHour and EmpRoundedHour. For example, 7.5 leave hours show as
                                // 450 minutes.
                                if (status == "WO" || status == "H" || status == "L")
                                {
                                    double vEmpHour = 0;
                                    if (vHolidayShowFlag == 1)
                                    {
                                        if (status == "L")
                                        {
                                            if (vLeaveInclude)
                                            {
                                                jsonDatewise.Add("EmpHour", GetHHmmStringFromMin(vExtraLeaveHourPerDay*60));
                                                jsonDatewise.Add("EmpRoundedHour", GetHHmmStringFromMin(vExtraLeaveHourPerDay * 60));
                                            }
                                            else {
                                                jsonDatewise.Add("EmpHour", GetHHmmStringFromMin(vEmpHour));
                                                jsonDatewise.Add("EmpRoundedHour", "0");
                                            }
                                        }
                                        else {
                                            jsonDatewise.Add("EmpHour", GetHHmmStringFromMin(vEmpHour));
                                            jsonDatewise.Add("EmpRoundedHour", "0");
                                        }
                                    }
                                    else {
                                        jsonDatewise.Add("EmpHour", GetHHmmStringFromMin(vEmpHour));
                                        jsonDatewise.Add("EmpRoundedHour", "0");
                                    }
                                    // These statuses never report a rounded break or an
                                    // actual-rounded flag.
                                    jsonDatewise.Add("EmpRoundedBreakHour", "0");
                                    jsonDatewise.Add("ActualRoundedFlag", "0");
                                    // The day total follows the same rule as the displayed hours:
                                    // only an included L day with the holiday flag at 1 adds leave
                                    // minutes.
                                    if (vHolidayShowFlag == 1)
                                    {
                                        if (status == "L")
                                        {
                                            if (vLeaveInclude)
                                            {
                                                vTotHour += (vEmpHour+(vExtraLeaveHourPerDay*60));
                                            }
                                            else
                                            {
                                                vTotHour += vEmpHour;
                                            }
                                        }
                                        else {
                                            vTotHour += vEmpHour;
                                        }
                                    }
                                    else
                                    {
                                        vTotHour += vEmpHour;
                                    }
                                }
                                else
                                {
                                    // All other statuses sum this register entry's raw time
                                    // records. Rows with Remark "Delete", and rows with either
                                    // time at the 1900-01-01 default, are skipped.
                                    DataRow[] dr1;

                                    dr1 = tblTimeRecord.Select("EmpId='" + vEmpId + "' And AttRegId='" + vATRId + "'");
                                    double vEmpHour = 0;
                                    foreach (DataRow dr2 in dr1)
                                    {
                                        DateTime vTRInTime = Convert.ToDateTime(Convert.ToDateTime(dr2["InTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                        DateTime vTROutTime = Convert.ToDateTime(Convert.ToDateTime(dr2["OutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                        string Remark = (dr2["Remark"] is DBNull ? string.Empty : dr2["Remark"].ToString());
                                        if (Remark != "Delete")
                                        {
                                            if (vTRInTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & vTROutTime.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                            {
                                                vEmpHour += CalculateInOutTime(Convert.ToDateTime(vTRInTime.ToString("yyyy/MM/dd HH:mm:ss")), Convert.ToDateTime(vTROutTime.ToString("yyyy/MM/dd HH:mm:ss")));
                                            }
                                        }
                                    }
                                    // For POH days with the holiday flag at 1, included leave
                                    // minutes are added to worked minutes. With the flag off,
                                    // worked minutes are replaced by the leave minutes if the
                                    // leave is included, or by 0. For example, 240 worked minutes
                                    // and 4 leave hours give 480 with the flag on and 240 with it
                                    // off.
                                    if (status == "POH")
                                    {
                                        if (vHolidayShowFlag == 1)
                                        {
                                            if (vLeaveInclude)
                                            {
                                                vEmpHour += (vExtraLeaveHourPerDay * 60);
                                            }
                                        }
                                        else {
                                            if (vLeaveInclude)
                                            {
                                                vEmpHour = (vExtraLeaveHourPerDay * 60);
                                            }
                                            else
                                            {
                                                vEmpHour = 0;
                                            }
                                        }
                                       
                                    }
                                    jsonDatewise.Add("EmpHour", GetHHmmStringFromMin(vEmpHour));
                                    // Written as "0" for now and overwritten by index once the
                                    // rounded total is known.
                                    jsonDatewise.Add("EmpRoundedHour", "0");


                                    DataRow[] drShiftTR;
                                    // Shift time records for this employee and day carry the
                                    // rounded in and out times used for the rounded total.
                                    drShiftTR = tblSTR.Select("EmpId='" + vEmpId + "' And TRDate='" + vFromDate1.ToString("yyyy-MM-dd") + "'");
                                    double vEmpRoundedHour = 0; int vActualRoundedFlag = 0;
                                    double vEmpTotalUnPaidBreakTime = 0;
                                    // Age is the current year minus the birth year, ignoring month
                                    // and day, so someone is counted a year older before their
                                    // birthday. A default birth date without a helper error leaves
                                    // age 0.
                                    int vAge = 0;
                                    vDOB1 = objdatahelper.GetDOBUsingEmpId(vEmpId);

                                    if (vDOB1.Date == vDefaultDOB.Date)
                                    {
                                        if (objdatahelper.ErrorFlag)
                                        {
                                            throw new Exception(objdatahelper.ErrorLog);
                                        }
                                    }
                                    else
                                    {
                                        int vBYear = vDOB1.Year;
                                        int vTYear = vDateNow.Year;
                                        vAge = vTYear - vBYear;
                                    }
                                    // Break rules with age groups are loaded again for every
                                    // worked day. A null table aborts with the shift object's
                                    // ErrorLog.
                                    KZShift.Shift objshift = new KZShift.Shift(vAccountId);
                                    DataTable objBreakRulesWithAgeGroup = objshift.GetBreakRulesWithAgeGroup();
                                    if (objBreakRulesWithAgeGroup == null)
                                    {
                                        throw new Exception(objshift.ErrorLog);
                                    }

                                    foreach (DataRow dr2 in drShiftTR)
                                    {
                                        
                                        DateTime vRSTRInTime2 = Convert.ToDateTime(Convert.ToDateTime(dr2["RInTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                        DateTime vRSTROutTime2 = Convert.ToDateTime(Convert.ToDateTime(dr2["ROutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                                        int vTRId = Convert.ToInt32(dr2["TRId"]);
                                        string vShiftName2 = dr2["ShiftName"].ToString();
                                        int vShiftId2 = Convert.ToInt32(dr2["ShiftId"]);

                                        // Shift records not named "Variable" are rounded records.
                                        // They set vActualRoundedFlag, look up the job role's
                                        // ignore-break setting, and have the unpaid break
                                        // deducted. "Variable" records add their rounded in-to-out
                                        // span with no break deduction.
                                        if (vShiftName2 != "Variable")
                                        {

                                            vActualRoundedFlag = 1;
                                            DataTable objJobRoleEmpIdShId = objdatahelper.GetJobRoleEmpIdShId(vEmpId, vShiftId2, vFromDate1.Date);
                                            if (objJobRoleEmpIdShId == null)
                                            {
                                                throw new Exception(objdatahelper.ErrorLog);
                                            }
                                            // If several job-role rows match, the last one's
                                            // IgnorBreak is used. No rows leaves 0, so breaks are
                                            // not ignored.
                                            int vJobRoleId = 0; int vIgnoreBrk = 0;
                                            if (objJobRoleEmpIdShId.Rows.Count > 0)
                                            {
                                                foreach (DataRow jrdr in objJobRoleEmpIdShId.Rows)
                                                {
                                                    vJobRoleId = Convert.ToInt32(jrdr["JobRoleId"]);
                                                    vIgnoreBrk = Convert.ToInt32(jrdr["IgnorBreak"]);
                                                }
                                            }
                                            int vRTotalHour = 0;
                                            if (vRSTRInTime2.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & vRSTROutTime2.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                            {
                                                vRTotalHour = CalculateInOutTime(vRSTRInTime2, vRSTROutTime2);
                                            }
                                            // Selects break rules whose age range contains the
                                            // employee's age and whose hour range contains the
                                            // rounded total. If several match, the last one's
                                            // UnPaid is used; none leaves 0.
                                            string vFilter2 = "FromAge <= " + vAge + " and ToAge >=" + vAge + " and FromEmpHours <=" + vRTotalHour + " and ToEmpHours >=" + vRTotalHour + "";
                                            DataRow[] dr_Age_Hour = objBreakRulesWithAgeGroup.Select(vFilter2);
                                            int vUnPaid = 0;
                                            if (dr_Age_Hour.Length != 0)
                                            {
                                                foreach (DataRow drAgeHour in dr_Age_Hour)
                                                {
                                                    vUnPaid = Convert.ToInt32(drAgeHour["UnPaid"].ToString());
                                                }
                                            }
                                            // The recorded breaks of this shift record are summed
                                            // below.
                                            DataTable objBRByShTr = objdatahelper.GetBrTRByShTr(vTRId);
                                            if (objBRByShTr == null)
                                            {
                                                throw new Exception(objdatahelper.ErrorLog);
                                            }
                                            int totalUnPaidBreak = 0;

                                            foreach (DataRow dr3 in objBRByShTr.Rows)
                                            {
                                                DateTime vBOutTime = Convert.ToDateTime(dr3["BOutTime"]);
                                                DateTime vBInTime = Convert.ToDateTime(dr3["BInTime"]);

                                                // Each break is measured from BOutTime to BInTime,
                                                // the span spent away.
                                                totalUnPaidBreak += CalculateInOutTime(vBOutTime, vBInTime);
                                            }
                                            // Only account 250 applies the job role's ignore-break
                                            // flag; when set, both break values are zeroed and
                                            // nothing is deducted. Otherwise, and for every other
                                            // account, the deduction is the larger of the recorded
                                            // break and the rule's unpaid minimum. With a rule of
                                            // 30, a recorded 20 deducts 30 and a recorded 45
                                            // deducts 45; with no rule, the recorded total is
                                            // deducted. A zero rounded total stays at zero.
                                            if (vAccountId == 250)
                                            {

                                                
                                                if (vIgnoreBrk == 0)
                                                {

                                                    if (vUnPaid != 0)
                                                    {
                                                        if (totalUnPaidBreak >= vUnPaid)
                                                        {
                                                            if (vRTotalHour != 0)
                                                            {
                                                                vRTotalHour -= totalUnPaidBreak;
                                                            }
                                                        }

                                                        else
                                                        {
                                                            if (vRTotalHour != 0)
                                                            {
                                                                vRTotalHour -= vUnPaid;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (vRTotalHour != 0)
                                                        {
                                                            vRTotalHour -= totalUnPaidBreak;
                                                        }

                                                    }
                                                }
                                                else {
                                                    totalUnPaidBreak = 0;
                                                    vUnPaid = 0;
                                                }

                                            }

                                            else
                                            {
                                                if (vUnPaid != 0)
                                                {
                                                    if (totalUnPaidBreak >= vUnPaid)
                                                    {
                                                        if (vRTotalHour != 0)
                                                        {
                                                            vRTotalHour -= totalUnPaidBreak;
                                                        }
                                                    }

                                                    else
                                                    {
                                                        if (vRTotalHour != 0)
                                                        {
                                                            vRTotalHour -= vUnPaid;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (vRTotalHour != 0)
                                                    {
                                                        vRTotalHour -= totalUnPaidBreak;
                                                    }

                                                }
                                            }
                                            // The reported break is the same larger value. It
                                            // accumulates across the day's shift records even when
                                            // the rounded total was zero.
                                            vEmpRoundedHour += vRTotalHour;
                                            if (totalUnPaidBreak >= vUnPaid)
                                            {
                                                vEmpTotalUnPaidBreakTime += totalUnPaidBreak;
                                            }
                                            else
                                            {
                                                vEmpTotalUnPaidBreakTime += vUnPaid;
                                            }
                                        }

                                        else
                                        {
                                            if (vRSTRInTime2.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00" & vRSTROutTime2.ToString("yyyy/MM/dd HH:mm:ss") != "1900/01/01 00:00:00")
                                            {
                                                // Variable shifts with both times set add their full
                                                // span, so breaks are not removed from them.
                                                vEmpRoundedHour += CalculateInOutTime(vRSTRInTime2, vRSTROutTime2);
                                            }

                                        }
                                    }

                                    // Included leave minutes are applied to the rounded total with
                                    // the same POH rule used for the raw hours.
                                    if (status == "POH")
                                    {
                                        if (vHolidayShowFlag == 1)
                                        {
                                            if (vLeaveInclude)
                                            {
                                                vEmpRoundedHour += (vExtraLeaveHourPerDay * 60);
                                            }
                                        }
                                        else
                                        {
                                            if (vLeaveInclude)
                                            {
                                                vEmpRoundedHour = (vExtraLeaveHourPerDay * 60);
                                            }
                                            else {
                                                vEmpRoundedHour = 0;
                                            }
                                        }
                                    }
                                    // Replaces the "0" written earlier for this day.
                                    jsonDatewise["EmpRoundedHour"] = GetHHmmStringFromMin(vEmpRoundedHour);

                                    // With the holiday flag off, POH days report no rounded break
                                    // and ActualRoundedFlag "0", matching their hours being leave
                                    // only.
                                    if (status == "POH")
                                    {
                                        if (vHolidayShowFlag == 1)
                                        {
                                            jsonDatewise.Add("EmpRoundedBreakHour", GetHHmmStringFromMin(vEmpTotalUnPaidBreakTime));
                                            jsonDatewise.Add("ActualRoundedFlag", vActualRoundedFlag.ToString());
                                        }
                                        else {
                                            jsonDatewise.Add("EmpRoundedBreakHour", GetHHmmStringFromMin(0));
                                            jsonDatewise.Add("ActualRoundedFlag", "0");
                                        }
                                    }
                                    else
                                    {
                                        jsonDatewise.Add("EmpRoundedBreakHour", GetHHmmStringFromMin(vEmpTotalUnPaidBreakTime));
                                        jsonDatewise.Add("ActualRoundedFlag", vActualRoundedFlag.ToString());
                                    }


                                    // When the employee has a transfer, each transfer row's
                                    // Old_BranchId is looked up and the branch code of the last
                                    // non-zero id is kept for the time-record node. A false or
                                    // null result aborts only when ErrorFlag is set. The transfer
                                    // lookup uses vFromDate, the range start, not the current day.
                                    bool vIsTransferAvailble = IsTransferAvailble(vEmpId);
                                    string vTranBranchCode = "";
                                    if (vIsTransferAvailble == false)
                                    {
                                        if (vErrorFlag == true)
                                        {
                                            throw new Exception(ErrorLog);
                                        }
                                    }
                                    else {
                                        DataTable tblEmpTransfer = GetEmpTransferDetail(vFromDate, vEmpId);
                                        if (tblEmpTransfer == null)
                                        {
                                            if (ErrorFlag)
                                            {
                                                throw new Exception(ErrorLog);
                                            }
                                        }
                                        else
                                        {
                                            objBranch = new Organization.Branch(vAccountId);
                                            
                                            if (tblEmpTransfer.Rows.Count > 0)
                                            {
                                                foreach (DataRow drTransfer in tblEmpTransfer.Rows)
                                                {
                                                    int vBranch_id = Convert.ToInt32(drTransfer["Old_BranchId"]);
                                                    DataTable tblBranchMaster = objBranch.GetBranchMasterInfo(vBranch_id);
                                                    if (tblBranchMaster == null)
                                                    {
                                                        if (objBranch.ErrorFlag)
                                                        {
                                                            throw new Exception(objBranch.ErrorLog);
                                                        }
                                                    }
                                                    else {
                                                        if (vBranch_id != 0)
                                                        {
                                                            vTranBranchCode = tblBranchMaster.Rows[0]["BranchCode"].ToString();
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    // Builds the node from this day's raw time records (dr1) and
                                    // shift time records. It is passed the range start formatted
                                    // as ddMMyyyy rather than the current day.
                                    jsonTRData = CreateTimeRecordNodeWMA(vFromDate.ToString("ddMMyyyy"), dr1, vBranchId, drShiftTR, vDesId, vDesName, vTranBranchCode, vEmpId);

                                    //Add TotalEmpRoundedHour for break
                                    
                                        if (vActualRoundedFlag == 1)
                                        {
                                            vTotHour += vEmpRoundedHour;
                                        }
                                        else
                                        {

                                            vTotHour += vEmpHour;
                                        }
                                }
                            }

                            // For days with a register row, breaks are the gaps between
                            // consecutive time records, each running from one row's OutTime to the
                            // next row's InTime. For example, records of 09:00-12:00 and
                            // 12:30-17:00 give 30 minutes. Rows are taken in the order returned,
                            // and a single record gives 0.
                            if (drAttReg.Length != 0)
                            {
                                DataTable tblCheckMaTR = GetEmployeeTimeRecord(vEmpId, vFromDate1, vFromDate1);
                                double vTotBreakHour = 0;
                                if (tblCheckMaTR == null)
                                {
                                    throw new Exception(ErrorLog);
                                }

                                DateTime oTime1; DateTime oTime2;
                                if (tblCheckMaTR.Rows.Count > 1)
                                {
                                    for (int i = 0; i < tblCheckMaTR.Rows.Count - 1; i++)
                                    {
                                        oTime1 = Convert.ToDateTime(tblCheckMaTR.Rows[i]["OutTime"]);
                                        oTime2 = Convert.ToDateTime(tblCheckMaTR.Rows[i + 1]["InTime"]);
                                        TimeSpan oTime = oTime2 - oTime1;
                                        vTotBreakHour += oTime.TotalMinutes;
                                    }
                                    // POH days with the holiday flag off report no break.
                                    if (status == "POH")
                                    {
                                        if (vHolidayShowFlag == 1)
                                        {
                                            jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(vTotBreakHour));
                                        }
                                        else {
                                            jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(0));
                                        }
                                    }
                                    else {
                                        jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(vTotBreakHour));
                                    }
                                }
                                else
                                {
                                    if (status == "POH")
                                    {
                                        if (vHolidayShowFlag == 1)
                                        {
                                            jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(vTotBreakHour));
                                        }
                                        else
                                        {
                                            jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(0));
                                        }
                                    }
                                    else {
                                        jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(vTotBreakHour));
                                    }
                                }

                                // Both modes advance one day. Skipping this step would leave the
                                // while loop on the same date.
                                if (vAtteMode == "WMA")
                                {
                                    vFromDate1 = vFromDate1.AddDays(1);
                                }
                                else
                                {
                                    vFromDate1 = vFromDate1.AddDays(1);
                                }
                            }
                            else
                            {
                                // Without a register row the status is empty, so the POH branch is
                                // not taken and the break is 0.
                                double vTotBreakHour = 0;
                                if (status == "POH")
                                {
                                    if (vHolidayShowFlag == 1)
                                    {
                                        jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(vTotBreakHour));
                                    }
                                    else {
                                        jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(0));
                                    }
                                }
                                else {
                                    jsonDatewise.Add("EmpBreakHr", GetHHmmStringFromMin(vTotBreakHour));
                                }
                                // Same one-day advance as the branch above; it keeps the loop
                                // moving toward the end date.
                                if (vAtteMode == "WMA")
                                {
                                    vFromDate1 = vFromDate1.AddDays(1);
                                }
                                else
                                {
                                    vFromDate1 = vFromDate1.AddDays(1);
                                }
                            }
                            // jsonTRData stays empty on WO, H and L days and on days with no
                            // register row, which then get empty TimeRecord and ShiftTimeRecord
                            // lists. Otherwise the node's "TR" and "ST" entries are copied, so the
                            // node must contain both keys.
                            if (jsonTRData.Count != 0)
                            {
                                jsonDatewise.Add("TimeRecord", jsonTRData["TR"]);

                                jsonDatewise.Add("ShiftTimeRecord", jsonTRData["ST"]);




                            }
                            else
                            {
                                List<Dictionary<string, object>> jsonEmptyList = new List<Dictionary<string, object>>();
                                jsonDatewise.Add("TimeRecord", jsonEmptyList);

                                jsonDatewise.Add("ShiftTimeRecord", jsonEmptyList);



                            }

                            // One entry is added per calendar day, so the list length equals the
                            // number of days in the range.
                            jsonDateList.Add(jsonDatewise);
                        }

                        // Shifts and ShiftsTotalHour are per employee and cover every day in the
                        // range.
                        jsonData.Add("Shifts", jsonshifts);
                        jsonData.Add("ShiftsTotalHour", GetHHmmStringFromMin(totSchHour));
                        jsonData.Add("Date", jsonDateList);
                        jsonEmpList.Add(jsonData);
                    }
                    // DMA wraps every employee in a list, while WMA stores its single employee
                    // object directly, so DisplayData has a different JSON shape in each mode.
                    if (vAtteMode == "DMA")
                    {
                        jsonSch.Add("DisplayData", jsonEmpList);
                    }
                    else
                    {
                        jsonSch.Add("DisplayData", jsonData);
                    }

                }
                else
                {
                    // With no employees to show, DisplayData is an empty object.
                    Dictionary<string, object> jsonDateList = new Dictionary<string, object>();
                    jsonSch.Add("DisplayData", jsonDateList);

                }

                return giveJson(jsonSch);

            }
            catch (Exception ex)
            {
                // Unlike the profile methods, this returns the bare exception message, while
                // ErrorLog carries the "GenrateEmpAttXML " prefix.
                vErrorFlag = true;
                vErrorLog = "GenrateEmpAttXML " + ex.Message;
                return ex.Message;
            }

        }
    }
}
