/*
 * Builds two JSON answers. The first is a week grid of a branch's employees, with each day's
 * attendance status and hours plus a week total. The second is a P60 PDF rendered to disk,
 * returned with its path and URL. Both record failures in vErrorFlag and vErrorLog and return that
 * error text in place of JSON, so a caller must check the flag to tell the two apart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Telerik.Reporting.Processing;
using TimeManagerReport;

namespace GaldaLia
{
    // Members wcfEmployee calls: the week detail of a branch's employees and the P60 download.
    public partial class CreateJsonClass
    {
        public string GenerateWeekDetailXML(int vAccountId, DateTime vFromDate, DateTime vToDate, int vBranchId, int vEmpId, int vLimit, string vMode, string vSearchString, string vOrderCol, int vUserId, int IsFirst)
        {
            try
            {
                ClearErrors();
                cAccountId = vAccountId;
                // With IsFirst 0, the passed dates are replaced. If today's full day name in the
                // current culture matches the stored day, the week starts today; otherwise
                // GetEndDateOfWeek picks the start. vToDate is then six days later, so a Monday
                // start ends on Sunday.
                if (IsFirst == 0)
                {
                    string vValue = objdatahelper.GetDayOfWeek();
                    // An empty value counts as a failure only when the helper's ErrorFlag is set.
                    if (vValue == string.Empty && objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    vFromDate = DateTime.Now.ToString("dddd") == vValue ? DateTime.Now.Date : GetEndDateOfWeek(GetDayIndex(vValue), DateTime.Now.Date);
                    vToDate = vFromDate.AddDays(6);
                }

                objBranch = new Organization.Branch(vAccountId);
                DataTable tblBranch = objBranch.GetBranchNameByBranchId(vBranchId);
                if (tblBranch == null)
                {
                    throw new Exception(objBranch.ErrorLog);
                }
                string vBranchCode = string.Empty;
                string vBranchName = string.Empty;
                // Only the last row's code and name are kept, and an empty table leaves both as
                // empty strings.
                foreach (DataRow dr in tblBranch.Rows)
                {
                    vBranchCode = Convert.ToString(dr["BranchCode"]);
                    vBranchName = Convert.ToString(dr["BranchName"]);
                }

                // Mode "Next": the employees after EmpId; otherwise from the first (EmpId 0) or EmpId alone
                DataTable tblEmp = objdatahelper.GetAttDAEmpsJobRoleWiseMix(vMode == "Next" ? vEmpId : 0, vFromDate, vBranchId, vLimit, vMode,
                    vSearchString, vOrderCol, 0, vUserId, string.Empty, vMode == "Next" ? 0 : vEmpId);
                // Each helper result is checked for null, and a null turns that helper's ErrorLog
                // into the exception message caught below.
                if (tblEmp == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                // The register rows for the listed employees over the range feed both hour
                // lookups, and both are matched by AttRegId.
                DataTable tblAtt = objdatahelper.AttendanceRegisterDataEmpXML(vFromDate, vToDate, GenerateEMP_Xml(tblEmp));
                if (tblAtt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                DataTable tblTotalHour = objdatahelper.GetEmpTotalHoursData(GenerateAttReg_Xml(tblAtt));
                if (tblTotalHour == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                DataTable tblShiftTotalHour = objdatahelper.GetEmpShiftTotalHoursData(GenerateAttReg_Xml(tblAtt));
                if (tblShiftTotalHour == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                List<Dictionary<string, object>> lstEmp = new List<Dictionary<string, object>>();
                foreach (DataRow drEmp in tblEmp.Rows)
                {
                    int iEmpId = Convert.ToInt32(drEmp["EmpId"]);
                    double dblWeekMinutes = 0;
                    List<Dictionary<string, object>> lstDay = new List<Dictionary<string, object>>();
                    // Both ends are inclusive, so a six-day gap gives seven day entries per
                    // employee. A day with no register row still gets an entry, with an empty
                    // status and zero hours.
                    for (DateTime dDay = vFromDate.Date; dDay <= vToDate.Date; dDay = dDay.AddDays(1))
                    {
                        double dblDayMinutes = 0;
                        string vAttStatus = string.Empty;
                        // Several register rows can fall on one day. Their hours add up, and the
                        // day's status is that of the last row.
                        foreach (DataRow drAtt in tblAtt.Select("EmpId = " + iEmpId + " AND Attendance_Date = '" + dDay.ToString("yyyy/MM/dd") + "'"))
                        {
                            vAttStatus = Convert.ToString(drAtt["AttStatus"]);
                            foreach (DataRow dd in tblTotalHour.Select("AttRegId = " + drAtt["AttRegId"]))
                            {
                                dblDayMinutes += Convert.ToDouble(dd["TotalHour"]);
                            }
                            foreach (DataRow dd in tblShiftTotalHour.Select("AttRegId = " + drAtt["AttRegId"]))
                            {
                                // A Default of "0" takes DeductedHour and anything else takes
                                // ActualHour. With Default 0, DeductedHour 450 and ActualHour 480,
                                // the day gains 450.
                                dblDayMinutes += Convert.ToString(dd["Default"]) == "0" ? Convert.ToDouble(dd["DeductedHour"]) : Convert.ToDouble(dd["ActualHour"]);
                            }
                        }
                        dblWeekMinutes += dblDayMinutes;
                        Dictionary<string, object> dictDay = new Dictionary<string, object>();
                        dictDay.Add("Date", dDay.ToString("dd-MM-yyyy"));
                        dictDay.Add("Day", dDay.DayOfWeek.ToString());
                        dictDay.Add("AttStatus", vAttStatus);
                        dictDay.Add("Hours", GetHHmmFromDoubleTS(dblDayMinutes));
                        lstDay.Add(dictDay);
                    }
                    Dictionary<string, object> dictEmp = new Dictionary<string, object>();
                    dictEmp.Add("EmpId", iEmpId.ToString());
                    dictEmp.Add("EmpCode", Convert.ToString(drEmp["EmpCode"]));
                    dictEmp.Add("EmpName", Convert.ToString(drEmp["FirstName"]) + " " + Convert.ToString(drEmp["LastName"]));
                    dictEmp.Add("Days", lstDay);
                    dictEmp.Add("TotalHour", GetHHmmFromDoubleTS(dblWeekMinutes));
                    lstEmp.Add(dictEmp);
                }

                Dictionary<string, object> dictWeek = new Dictionary<string, object>();
                dictWeek.Add("FromDate", vFromDate.ToString("dd-MM-yyyy"));
                dictWeek.Add("ToDate", vToDate.ToString("dd-MM-yyyy"));
                dictWeek.Add("BranchId", vBranchId.ToString());
                dictWeek.Add("BranchCode", vBranchCode);
                dictWeek.Add("BranchName", vBranchName);
                dictWeek.Add("Employee", lstEmp);
                // The JSON holds the week bounds as dd-MM-yyyy, the branch id, code and name, and
                // the Employee list.
                return giveJson(dictWeek);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GenerateWeekDetailXML :" + ex.Message;
                return vErrorLog;
            }
        }

        public string DownLoadP60(int pEmpId, int VaccountId, int vUserId)
        {
            try
            {
                RptP60MultiEmp Reports = new RptP60MultiEmp(VaccountId);
                // The report takes its employees as an XML list. Here it holds one id, so employee
                // 12 is sent as <Emp><id>12</id></Emp>.
                Reports.EmpId = "<Emp><id>" + pEmpId.ToString() + "</id></Emp>";
                Reports.CompanyLogoPath = System.Web.Hosting.HostingEnvironment.MapPath("~\\images\\");

                // The file is named by employee id alone, so each download overwrites that
                // employee's previous PDF, and vURL points at the same name under /P60/.
                string filename = Path.Combine(System.Web.Hosting.HostingEnvironment.MapPath("~\\P60\\"), pEmpId + ".pdf");
                ReportProcessor reportProcessor = new ReportProcessor();
                // The PDF bytes are built in memory before anything is written to disk.
                RenderingResult result = reportProcessor.RenderReport("PDF", Reports, null);
                File.WriteAllBytes(filename, result.DocumentBytes);
                string vURL = objCommon.GetURL() + "/P60/" + pEmpId + ".pdf";

                Dictionary<string, object> ResultList = new Dictionary<string, object>();
                ResultList.Add("FilePath", filename);
                ResultList.Add("FileURL", vURL);
                return giveJson(ResultList);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DownLoadP60: " + ex.Message;
                return vErrorLog;
            }
        }
    }
}
