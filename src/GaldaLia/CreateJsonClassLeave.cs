/*
 * Builds JSON strings for leave and holiday screens: a team leave request grid, one employee's
 * spent and booked leave, an earned-holiday-hours summary and a per-branch timesheet hours list.
 * Each public string method pulls DataTables through objdatahelper or a helper object, walks the
 * rows into nested dictionaries and hands the top dictionary to giveJson. Failures follow one
 * pattern: a helper that returns null raises an exception carrying that helper's ErrorLog, and the
 * catch sets vErrorFlag and a method-prefixed vErrorLog. String methods then return that log text
 * in place of JSON, and DataTable methods return null. Two week-window computations share
 * GetDayOfWeek, GetDayIndex and GetEndDateOfWeek, and getActiveHoliEarnLeaves reads objCommon,
 * which GetHolidayHoursJson assigns before reaching it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Security.Cryptography;
using GaldaLia;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {

        #region Leave Request

        /// <summary>
        /// Returns one employee's team leave requests as JSON, holding the employee's id, name and
        /// code plus a Request list, or the prefixed error text if the lookup fails. Both outcomes
        /// are strings, so callers must check vErrorFlag to tell them apart. The paging, search and
        /// ordering arguments go straight to PopulateTeamRequest together with the XML that
        /// Generate_EmpXml builds from vEmpId.
        /// </summary>
        public string PopulateLeaveRequestGrid(int vEmpId, int vFlag, int vLRId, int vlimit, string vMode, string vSearchString, string vOrderCol)
        {
            string strJson = string.Empty;
            try
            {
                // A null table means the helper failed; its ErrorLog becomes the exception
                // message, which the catch below prefixes with this method's name.
                DataTable dt = objdatahelper.PopulateTeamRequest(vLRId, vlimit, vMode, vSearchString, vOrderCol, Generate_EmpXml(Convert.ToString(vEmpId)), vFlag);
                if (dt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                Dictionary<string, object> dicLeaveRequest;
                List<Dictionary<string, object>> getReqList = new List<Dictionary<string, object>>();
                // These are overwritten on every row, so the name and code reported are those of
                // the last row. They are only added to the output when at least one row exists.
                String LReqEmpName = string.Empty;
                String LReqEmpCode = string.Empty;

                Dictionary<string, object> dicEmpDetail = new Dictionary<string, object>();

                // With no rows the result holds only an empty Request list and no EmpId, EmpName
                // or EmpCode keys, so the client must tolerate those keys being absent.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Int32 pLeaveId = Convert.ToInt32(dr["LeaveId"]);
                        Int32 pLRequestId = Convert.ToInt32(dr["LRID"]);
                        String pLeaveName = dr["LeaveName"].ToString();
                        // Dates are fixed to day/month/year here, unlike
                        // GetLeaveSpentAndBookSpent, which formats them through the account's
                        // locale settings.
                        String pFromDate = Convert.ToDateTime(dr["FromDate"]).ToString("dd/MM/yyyy");
                        String pToDate = Convert.ToDateTime(dr["ToDate"]).ToString("dd/MM/yyyy");
                        Double pDays = Convert.ToDouble(dr["Days"]);
                        Int32 pStatus = Convert.ToInt32(dr["Status"]);
                        String pRemark = dr["Remarks"].ToString();
                        String sStatus = String.Empty;
                        String chngStatus = String.Empty;
                        LReqEmpName = Convert.ToString(dr["EmpName"]);
                        LReqEmpCode = Convert.ToString(dr["EmpCode"]);
                        String LeaveCode = Convert.ToString(dr["LeaveCode"]);

                        // Status codes map to labels: 1 is Approved, 2 is Declined, 3 is Modified,
                        // and any other value, including 0, falls to Pending.
                        if (pStatus == 1)
                        {
                            sStatus = "Approved";
                            chngStatus = "images/comment_green.png";
                        }
                        else if (pStatus == 2)
                        {
                            sStatus = "Declined";
                            chngStatus = "images/coment_red.png";
                        }
                        else if (pStatus == 3)
                        {
                            sStatus = "Modified";
                        }
                        else
                        {
                            sStatus = "Pending";
                            chngStatus = "images/comment_gray (2).png";

                        }

                        String spentORbook = "";

                        // Leave type 1 is measured in hours and every other type in days. A row
                        // with LeaveId 1 and Days 7.5 yields "7.5 Hours", while LeaveId 2 with
                        // Days 2 yields "2 Days". The double is concatenated with default
                        // formatting, so no rounding is applied.
                        if (pLeaveId == 1)
                        {
                            spentORbook = pDays + " Hours";
                        }
                        else
                        {
                            spentORbook = pDays + " Days";
                        }


                        dicLeaveRequest = new Dictionary<string, object>();

                        dicLeaveRequest.Add("LeaveId", pLeaveId);
                        dicLeaveRequest.Add("LeaveName", pLeaveName);
                        dicLeaveRequest.Add("FromDate", pFromDate);
                        dicLeaveRequest.Add("ToDate", pToDate);
                        dicLeaveRequest.Add("Days/Hours", (spentORbook));
                        dicLeaveRequest.Add("Status", pStatus);
                        dicLeaveRequest.Add("StrStatus", sStatus);
                        dicLeaveRequest.Add("LeaveCode", LeaveCode);
                        dicLeaveRequest.Add("Remark", pRemark);
                        // The request id is emitted as a string, while LeaveId and Status stay
                        // numeric in the JSON.
                        dicLeaveRequest.Add("LeaveRequestId", Convert.ToString(pLRequestId));


                        getReqList.Add(dicLeaveRequest);
                    }
                    dicEmpDetail.Add("EmpId", vEmpId);
                    dicEmpDetail.Add("EmpName", LReqEmpName);
                    dicEmpDetail.Add("EmpCode", LReqEmpCode);
                    dicEmpDetail.Add("Request", getReqList);
                }
                else
                {
                    dicEmpDetail.Add("Request", getReqList);
                }

                return giveJson(dicEmpDetail);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "PopulateLeaveRequestGrid : " + ex.Message;
                // The caller receives the same prefixed text that is stored in vErrorLog, so an
                // error message can reach a client that expects JSON unless it checks the flag.
                return vErrorLog;
            }
        }

        /// <summary>
        /// Thin wrapper over the data helper that returns the raw leave request table, or null with
        /// vErrorFlag and vErrorLog set; vFlag is forwarded unchanged.
        /// </summary>
        public DataTable GetLeaveRequestData(int vEmpId, int vFlag)
        {
            try
            {
                ClearErrors();
                DataTable dt = objdatahelper.GetLeaveRequestData(vEmpId, vFlag);

                if (dt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveRequestData:- " + ex.Message;
                return null;
            }
        }

        #endregion

        #region Leave Spent

        /// <summary>
        /// Returns JSON describing one employee's leave of a given type. Each request goes to
        /// BookedHoliday if it starts today or later, or to SpentHoliday if it started before
        /// today, and the caller's delete access for the role and module is added. The account id
        /// selects the Common, ShowTime, Systems and Leave objects created here, and those
        /// instances are stored in shared fields of this class.
        /// </summary>
        public string GetLeaveSpentAndBookSpent(int vAccountId, int vEmpId, int vLeaveId, int vRoleId, int vModuleId)
        {
            try
            {
                ClearErrors();
                // objCommon is replaced for this account before use; GetDateFormate and every
                // DisplayDateFormate call below depend on it and on the shared vLocaleId.
                objCommon = new Common.clsComman(vAccountId);

                String vDateSavingFormat = objCommon.GetDateFormate(vLocaleId);

                // A null date format is treated as a failure and reported with objCommon's error
                // text.
                if (vDateSavingFormat == null)
                {
                    throw new Exception(objCommon.ErrorLog);
                }

                string vLeaveCommentText = "";

                // This goes through this class's GetLeaveSpentDetails, which has already set
                // vErrorLog on failure, so that text is rethrown here.
                DataTable dt = GetLeaveSpentDetails(vEmpId, vLeaveId);
                if (dt == null)
                {
                    throw new Exception(vErrorLog);
                }
                objShowTime = new ShowTime.cShowTime(vAccountId);
                String chkAccess = objShowTime.CheckDeleteAccess(vRoleId, vModuleId);
                // A "0" result is only an error when ShowTime also raised its error flag.
                // Otherwise "0" is a valid no-access answer and is passed on to the client as
                // ChkAccess.
                if (chkAccess == "0")
                {
                    if (objShowTime.ErrorFlag)
                    {
                        throw new Exception(objShowTime.ErrorLog);
                    }
                }
                // These three are reassigned on every row, so the output reports the leave id,
                // code and name of the last row, or 0 and empty strings when the table has no
                // rows.
                Int32 leaveId = 0;
                String Code = string.Empty;
                String LeaveName = string.Empty;


                Dictionary<string, object> dicLeaveGrid = new Dictionary<string, object>();
                Dictionary<string, object> holidayRequestedmainBlock = new Dictionary<string, object>();
                Dictionary<string, object> holidaySpentmainBlock = new Dictionary<string, object>();

                Dictionary<string, object> dichistory;
                List<Dictionary<string, object>> getReqList = new List<Dictionary<string, object>>();


                dichistory = new Dictionary<string, object>();

                Dictionary<string, object> dicREQ;
                List<Dictionary<string, object>> getREQList = new List<Dictionary<string, object>>();


                dicREQ = new Dictionary<string, object>();


                // HolidaySwitch is always written as 0; nothing in this method changes it.
                Int32 HolidaySwitch = 0;

                ocSys = new Systems.System(vAccountId);

                Int32 daysLeaveHoursStatus = ocSys.getJRLeaveDayHourStatus(vEmpId);

                objLeave = new Leaves.Leave(vAccountId);

                foreach (DataRow dr in dt.Rows)
                {

                    leaveId = Convert.ToInt32(dr["LeaveId"]);
                    Code = Convert.ToString(dr["Code"]);
                    LeaveName = Convert.ToString(dr["LeaveName"]);

                    String LReqId = Convert.ToString(dr["LeaveReqId"]);

                    DateTime Fromdate = Convert.ToDateTime(dr["FromDate"]);
                    DateTime ToDate = Convert.ToDateTime(dr["ToDate"]);


                    Double Days = Convert.ToDouble(dr["Days"]);
                    String AllocatedBy = Convert.ToString(dr["AllocatedBy"]);
                    String RequestOn = Convert.ToString(dr["RequestOn"]);
                    Int32 CreatedById = Convert.ToInt32(dr["CreatedById"]);
                    String CreatedByName = Convert.ToString(dr["CreatedByName"]);


                    int vLeaveReqId = Convert.ToInt32(LReqId);

                    // Remarks are fetched with one GetAllRemarks call per row, so the number of
                    // extra lookups grows with the number of requests.
                    vLeaveCommentText = objLeave.GetAllRemarks(vLeaveReqId);



                    // The comparison uses dates only. A request starting today counts as booked,
                    // and one that started yesterday counts as spent even if its ToDate is still
                    // in the future.
                    if (Fromdate.Date >= DateTime.Now.Date)
                    {
                        string FromDate = objCommon.DisplayDateFormate(vLocaleId, vDateSavingFormat, Fromdate);

                        string ToDate2 = objCommon.DisplayDateFormate(vLocaleId, vDateSavingFormat, ToDate);

                        dichistory = new Dictionary<string, object>();

                        dichistory.Add("FromDate", FromDate);
                        dichistory.Add("ToDate", ToDate2);
                        // Booked entries carry Days as a two-decimal string, so 4 becomes "4.00",
                        // whereas spent entries below keep the raw number. Clients must handle
                        // both types under the same key.
                        dichistory.Add("Days/Hour", Days.ToString("0.00"));
                        dichistory.Add("LeaveRequestId", vLeaveReqId);
                        dichistory.Add("Note", vLeaveCommentText);

                        getReqList.Add(dichistory);
                    }
                    else
                    {
                        string FromDate = objCommon.DisplayDateFormate(vLocaleId, vDateSavingFormat, Fromdate);

                        string ToDate2 = objCommon.DisplayDateFormate(vLocaleId, vDateSavingFormat, ToDate);

                        dicREQ = new Dictionary<string, object>();

                        dicREQ.Add("FromDate", FromDate);
                        dicREQ.Add("ToDate", ToDate2);
                        dicREQ.Add("Days/Hour", Days);
                        dicREQ.Add("LeaveRequestId", vLeaveReqId);
                        dicREQ.Add("Note", vLeaveCommentText);

                        getREQList.Add(dicREQ);
                    }

                }


                // getREQList, the past requests, goes under SpentHoliday and getReqList, today and
                // later, under BookedHoliday. Each block wraps its list under a Holiday key.
                holidaySpentmainBlock.Add("Holiday", getREQList);
                holidayRequestedmainBlock.Add("Holiday", getReqList);

                Dictionary<string, object> dicFinalHoliday = new Dictionary<string, object>();
                dicFinalHoliday.Add("SpentHoliday", holidaySpentmainBlock);
                dicFinalHoliday.Add("BookedHoliday", holidayRequestedmainBlock);


                dicLeaveGrid.Add("AccountId", vAccountId);
                dicLeaveGrid.Add("HolidaySwitch", HolidaySwitch);
                dicLeaveGrid.Add("LeaveId", leaveId);
                dicLeaveGrid.Add("LeaveName", LeaveName);
                dicLeaveGrid.Add("LeaveCode", Code);
                dicLeaveGrid.Add("ChkAccess", chkAccess);
                dicLeaveGrid.Add("RequestHoliday", dicFinalHoliday);


                return giveJson(dicLeaveGrid);

            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveSpentAndBookSpent :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Returns the spent-leave rows for one employee and leave type, or null with the error
        /// flag and a prefixed log when the helper fails; GetLeaveSpentAndBookSpent rethrows that
        /// log text.
        /// </summary>
        public DataTable GetLeaveSpentDetails(int vEmpId, int vLeaveId)
        {
            try
            {
                ClearErrors();

                DataTable dt = objdatahelper.GetLeaveSpentDetails(vEmpId, vLeaveId);

                if (dt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveSpentDetails :" + ex.Message;
                return null;
            }
        }

        #endregion

        #region Holiday Hours In JSON

        /// <summary>
        /// Builds an earned-holiday summary for one employee. It resolves the branch and reads the
        /// branch region's earn-leave percentage and working hours. It picks contracted hours,
        /// using the employee value and falling back to the branch value, then reads earned, spent
        /// and contracted-earned totals and derives entitlement and availability from them. Pay
        /// rate, name and code are added, and the result is returned as JSON or as the prefixed
        /// error text.
        /// </summary>
        public string GetHolidayHoursJson(int vEmpId, int vAccountId)
        {
            try
            {
                ClearErrors();

                Dictionary<string, object> dicholidays = new Dictionary<string, object>();

                Double Earn_Hours = 0;
                Double Spent_Hours = 0;
                Double Con_Hours = 0;

                objEmp = new Employees.Employee(vAccountId);

                int vbranchId = objEmp.GetBranchIdByEmpId(vEmpId);
                // A branch id of 0 is only fatal when the employee object reports an error;
                // otherwise 0 is carried into the region lookup.
                if (vbranchId == 0)
                {
                    if (objEmp.ErrorFlag)
                    {
                        throw new Exception(objEmp.ErrorLog);
                    }
                }


                // The region lookup uses this class's wrapper, so its error text is read from this
                // class's ErrorLog.
                DataTable dtregion = GetRegionELPByBranch(vbranchId);
                if (dtregion == null)
                {
                    throw new Exception(ErrorLog);
                }



                Double For_ela = 0;  //ELP
                Double For_wh = 0;   //working hour

                // If several region rows come back, the last one wins. With no rows both values
                // stay 0, which later makes the hours-to-days division yield infinity or NaN
                // rather than throw.
                foreach (DataRow dtrregion in dtregion.Rows)
                {
                    For_ela = Convert.ToDouble(dtrregion["EarnLeavePersentage"]);
                    For_wh = Convert.ToDouble(dtrregion["WorkingHours"]);
                }


                // An empty day name without an error flag is accepted; GetDayIndex then maps it to
                // 0, the same index as Sunday.
                string CurrentDate = GetDayOfWeek();

                if (CurrentDate == "")
                {
                    if (ErrorFlag)
                    {
                        throw new Exception(ErrorLog);
                    }
                }

                DateTime vStart_TimeSheet = new DateTime(1900, 1, 1, 00, 00, 00);       //For Earn Hours ( Start )
                DateTime vEnd_TimeSheet = new DateTime(1900, 1, 1, 00, 00, 00);         //For Earn Hours ( End )


                string vStart_TS;

                vStart_TS = DateTime.Now.ToString("dddd");      // This is for finding the day of week of current day ( like Monday )

                // When today already is the configured weekday, the window is anchored on today.
                // Otherwise GetEndDateOfWeek finds the most recent date that fell on that weekday,
                // and the other end of the window lies six days after it.
                if (vStart_TS == CurrentDate)
                {
                    vEnd_TimeSheet = DateTime.Now.Date;
                    vStart_TimeSheet = DateTime.Now.Date.AddDays(6);
                }
                else
                {
                    int DayIndex = GetDayIndex(CurrentDate);

                    vEnd_TimeSheet = GetEndDateOfWeek(DayIndex, DateTime.Now.Date);
                    vStart_TimeSheet = vEnd_TimeSheet.AddDays(6);

                }


                Double payrate = objEmp.GetEmployeePayRate(vEmpId);
                // A zero pay rate is valid on its own and only aborts when the employee object
                // flags an error; the contracted-hours lookups below use the same
                // zero-then-check-the-flag pattern.
                if (payrate == 0)
                {
                    if (objEmp.ErrorFlag)
                    {
                        throw new Exception(objEmp.ErrorLog);
                    }
                }

                // objCommon must be assigned before fillgvActiveHoliEarnLeave runs further down,
                // because getActiveHoliEarnLeaves calls objCommon.FindMonthNum to turn a month
                // name into a number.
                objCommon = new Common.clsComman(vAccountId);

                DateTime startDateofYear = objCommon.GetStartDateOfYear();

                // The year start is compared with 1 January 1900, and that date only aborts the
                // method when this class's own ErrorFlag is set.
                if (startDateofYear.ToString("yyyy-MM-dd") == "1900-01-01")
                {
                    if (ErrorFlag)
                    {
                        throw new Exception(ErrorLog);
                    }
                }


                Double BrancContractHour = 0;

                objHolHour = new Leaves.HolidayHours(vAccountId);

                Double EmpconHr = objHolHour.GetContractedHoursByType(vEmpId);
                if (EmpconHr == 0)
                {
                    if (objHolHour.ErrorFlag)
                    {
                        throw new Exception(objHolHour.ErrorLog);
                    }
                }


                // Branch contracted hours are fetched only when the employee has none, so an
                // employee value of 0 falls back to the branch. If both are 0, conHour stays 0,
                // the entitlement figures below come out as 0, and Available becomes minus the
                // spent hours.
                if (EmpconHr == 0)
                {
                    BrancContractHour = objHolHour.GetBranchContractHour(vbranchId);
                    if (BrancContractHour == 0)
                    {
                        if (objHolHour.ErrorFlag)
                        {
                            throw new Exception(objHolHour.ErrorLog);
                        }
                    }
                }

                Double conHour = 0;

                if (EmpconHr == 0)
                {
                    conHour = BrancContractHour;
                }
                else
                {
                    conHour = EmpconHr;
                }

                DataTable dt = objHolHour.GetEmpTotalEarnHoursByEmp(vEmpId);
                if (dt == null)
                {
                    throw new Exception(objHolHour.ErrorLog);
                }



                foreach (DataRow dr in dt.Rows)
                {
                    // Each column is converted through its string form. With several rows the last
                    // one supplies all three totals, and with none they remain 0.
                    Earn_Hours = Convert.ToDouble(dr["TotalEarnHour"].ToString());       // @param : To  bind Earn Hour
                    Spent_Hours = Convert.ToDouble(dr["SpentEarnHour"].ToString());      // @param : To  bind Spent Hour
                    Con_Hours = Convert.ToDouble(dr["TotalConEarnHours"].ToString());      // @param : To  bind Contracted Earn Hour
                }


                int wrkperwk = 329;

                // Worked example: conHour 40 and an earn-leave percentage of 12 give 4.8. Then
                // perday is 4.8 / 7 = 0.686 after rounding to three places, and perweek is 0.686 *
                // 329 = 225.69. With 25 spent hours, Available is 200.69. Each step rounds its own
                // result, so the rounding compounds.
                double annulEntitle = Math.Round(((conHour * For_ela / 100)), 3);
                double perday = Math.Round(((annulEntitle / 7)), 3);
                double perweek = Math.Round((perday) * (wrkperwk), 2);
                double available = Math.Round((perweek - Spent_Hours), 2);


                Dictionary<string, object> dicholidaysperiod = new Dictionary<string, object>();

                List<Dictionary<string, object>> holidayslistAnnual = new List<Dictionary<string, object>>();



                // AnnualEntitlement reports perweek, not annulEntitle, and Accrued reports the
                // contracted-earned total read from the table; all four values are sent as
                // strings.
                dicholidaysperiod.Add("AnnualEntitlement", Convert.ToString(perweek));
                dicholidaysperiod.Add("Accrued", Convert.ToString(Con_Hours));
                dicholidaysperiod.Add("Spent", Convert.ToString(Spent_Hours));
                dicholidaysperiod.Add("Available", Convert.ToString(available));
                holidayslistAnnual.Add(dicholidaysperiod);


                // A null table from this helper makes the loop below throw, which the catch turns
                // into the usual prefixed error text.
                DataTable dtEarnLeave = fillgvActiveHoliEarnLeave(vEmpId);

                Dictionary<string, object> bookedHoliday;
                List<Dictionary<string, object>> HolidayslistUpcoming = new List<Dictionary<string, object>>();
                List<Dictionary<string, object>> HolidayslistBooked = new List<Dictionary<string, object>>();


                foreach (DataRow drELeave in dtEarnLeave.Rows)
                {
                    string HolidayFrom = Convert.ToString(drELeave["From"]);
                    string HolidayTo = Convert.ToString(drELeave["To"]);
                    Double HolidayHour = Convert.ToDouble((drELeave["Hours"]));

                    // Hours are turned into days using the region's working hours; for example, 15
                    // hours with 7.5 working hours gives 2 days.
                    Double HolidayDay = Math.Round(((HolidayHour / For_wh)), 2);

                    Dictionary<string, object> holidays;



                    // The From column is parsed as a date and compared with today by date only.
                    // Today's and later holidays go to the upcoming list and earlier ones to the
                    // booked list.
                    if (Convert.ToDateTime(HolidayFrom).Date >= DateTime.Now.Date)
                    {
                        holidays = new Dictionary<string, object>();

                        holidays.Add("FromDate", HolidayFrom);
                        holidays.Add("ToDate", HolidayTo);
                        holidays.Add("Hours", Convert.ToString(HolidayHour));
                        holidays.Add("Days", Convert.ToString(HolidayDay));
                        HolidayslistUpcoming.Add(holidays);

                    }
                    else
                    {
                        bookedHoliday = new Dictionary<string, object>();

                        bookedHoliday.Add("FromDate", HolidayFrom);
                        bookedHoliday.Add("ToDate", HolidayTo);
                        bookedHoliday.Add("Hours", Convert.ToString(HolidayHour));
                        bookedHoliday.Add("Days", Convert.ToString(HolidayDay));
                        HolidayslistBooked.Add(bookedHoliday);
                    }

                }


                // Employee details are read last. If more than one row returns, the last row's id,
                // code and first plus last name are used; with no rows, EmpId is reported as "0".
                DataTable dt1 = objEmp.GetEmployeeDetails(vEmpId);

                if (dt1 == null)
                {
                    throw new Exception(objEmp.ErrorLog);

                }




                int EmpId = 0;
                String EmpCode = string.Empty;
                String EmpName = string.Empty;

                foreach (DataRow drAct in dt1.Rows)
                {
                    EmpId = Convert.ToInt32(drAct["EmpId"]);
                    EmpCode = Convert.ToString(drAct["EmpCode"]);
                    EmpName = Convert.ToString(drAct["FirstName"]) + " " + Convert.ToString(drAct["LastName"]);

                }


                // EmpId and PayRate are sent as strings while WorkHour stays a number; Holidays
                // holds a one-element list with the entitlement summary.
                dicholidays.Add("EmpId", Convert.ToString(EmpId));
                dicholidays.Add("EmpName", EmpName);
                dicholidays.Add("EmpCode", EmpCode);
                dicholidays.Add("PayRate", (payrate).ToString());
                dicholidays.Add("WorkHour", For_wh);
                dicholidays.Add("Holidays", holidayslistAnnual);
                


                return giveJson(dicholidays);


            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetHolidayHoursJson :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Returns the region rows holding earn-leave percentage and working hours for a branch, or
        /// null with the error flag and a prefixed log.
        /// </summary>
        public DataTable GetRegionELPByBranch(int vBranchId)
        {
            try
            {
                ClearErrors();

                DataTable dt = objdatahelper.GetRegionELPByBranch(vBranchId);

                if (dt == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetRegionELPByBranch :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the configured weekday name from the data helper. An empty or null answer is
        /// passed back as is unless the helper raised its error flag. An exception yields an empty
        /// string with vErrorFlag set.
        /// </summary>
        public string GetDayOfWeek()
        {
            try
            {
                ClearErrors();
                String day = objdatahelper.GetDayOfWeek();

                if (String.IsNullOrEmpty(day))
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }

                return day;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetDayOfWeek : " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps a full English weekday name to the numbering of System.DayOfWeek (Sunday 0 through
        /// Saturday 6), which GetEndDateOfWeek compares against. Matching is case-sensitive, and
        /// any other text, including an empty string or "monday", also returns 0 and is treated as
        /// Sunday.
        /// </summary>
        private int GetDayIndex(string vDayName)      // Taking Day_Name for converting it into Day_index
        {
            switch (vDayName)
            {
                case "Monday":
                    return 1;

                case "Tuesday":
                    return 2;

                case "Wednesday":
                    return 3;

                case "Thursday":
                    return 4;

                case "Friday":
                    return 5;

                case "Saturday":
                    return 6;

                case "Sunday":
                    return 0;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the latest date on or before ProcDate that falls on weekday vDayIndex, keeping
        /// ProcDate's time part. Example: ProcDate is a Wednesday (3) and vDayIndex is 5 for
        /// Friday. Since 3 is less than 5, daysago becomes 10 and diff is 5, so the Friday five
        /// days earlier is returned. If ProcDate is a Friday, diff is 0 and ProcDate itself comes
        /// back.
        /// </summary>
        public DateTime GetEndDateOfWeek(int vDayIndex, DateTime ProcDate)
        {
            int daysago = Convert.ToInt32((ProcDate.DayOfWeek));   // Take the Current days and convert it into index ( like Monday is 1 ) 

            if (daysago < vDayIndex)   // the configured day is later in the week than the current day
            {
                // Adding a week keeps diff between 0 and 6, so the result never lies after
                // ProcDate.
                daysago += 7;
            }

            int diff = daysago - vDayIndex;  // Get the difference between current day and Attendance Day entry

            DateTime PreEndDate;

            PreEndDate = ProcDate.AddDays(-diff);

            return PreEndDate;
        }


        //Code for getting value of each row
        private DataTable fillgvActiveHoliEarnLeave(int vEid)
        {
            // Returns whatever getActiveHoliEarnLeaves returned, so a null table comes back as
            // null whether or not an error flag was set. Only a flagged error goes through the
            // catch, which rewrites vErrorLog with this method's prefix.
            DataTable dt = new DataTable();
            try
            {
                dt = getActiveHoliEarnLeaves(vEid);
                if (dt == null)
                {
                    if (ErrorFlag)
                    {
                        throw new Exception(ErrorLog);
                    }

                    return dt;
                }
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "fillgvActiveHoliEarnLeave : " + ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Works out the current leave year from the data helper's settings and returns the
        /// employee's active earned-leave holidays within that year. It relies on objCommon already
        /// being assigned, because the month name is resolved through objCommon.FindMonthNum.
        /// </summary>
        public DataTable getActiveHoliEarnLeaves(int vEmpId)
        {
            DataTable dt = new DataTable();
            try
            {
                ClearErrors();
                DataTable dt1;
                dt1 = objdatahelper.FindLeaveDate();

                if (dt1 == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        vErrorFlag = true;
                        vErrorLog = objdatahelper.ErrorLog;
                    }
                    return null;
                }


                string StartDate = string.Empty;
                string LeaveYear = string.Empty;
                DateTime StartDateYearWise = new DateTime(1900, 1, 1, 00, 00, 00);

                // Only the last row's StartDate and LeaveYear are kept.
                foreach (DataRow dr in dt1.Rows)
                {
                    StartDate = dr["StartDate"].ToString();
                    LeaveYear = dr["LeaveYear"].ToString();
                }
                // StartDate is read as a day number, a comma, then a month name. A value with no
                // comma makes date[1] throw IndexOutOfRangeException, and a non-numeric day or
                // year throws FormatException; both end in the catch and return null.
                string[] date = StartDate.Split(',');
                Int32 xDate = Convert.ToInt32(date[0]);
                Int32 xMonth = objCommon.FindMonthNum(date[1]);
                Int32 xYear = Convert.ToInt32(LeaveYear);

                // The DateTime constructor throws if that day does not exist in that month and
                // year, which also ends in the catch.
                StartDateYearWise = new DateTime(xYear, xMonth, xDate);




                // The helper receives the end of the window first and the start second, with the
                // end set to the start plus 365 days.
                dt = objdatahelper.getActiveHoliEarnLeaves(vEmpId, Convert.ToDateTime(StartDateYearWise.AddDays(365).ToString("yyyy/MM/dd")), Convert.ToDateTime(StartDateYearWise.ToString("yyyy/MM/dd")));


                // A null result is returned as null, and vErrorFlag is set only if the helper
                // flagged an error, so a caller may receive null with no error recorded.
                if (dt == null)
                {
                    if (objdatahelper.ErrorFlag)
                    {
                        vErrorFlag = true;
                        vErrorLog = objdatahelper.ErrorLog;
                    }
                    return null;
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "getActiveHoliEarnLeaves : -" + ex.Message;
                return null;
            }
        }



        #endregion

        #region Branch Timesheet

        /// <summary>
        /// Returns JSON that lists, for one page of branches, each branch's id, code, name, region
        /// and total hours in the date range, plus the range itself. When IsFirst is 0 the passed
        /// dates are ignored and replaced by the current configured week; any other value uses
        /// vFromDate and vToDate as given.
        /// </summary>
        public String GetBranchTHDateWiseXML(Int32 vAccountId, DateTime vFromDate, DateTime vToDate, Int32 vBranchid, Int32 vLimit, string vMode, string vSearchString, string vOrderCol, Int32 vUserId, Int32 IsFirst)
        {
            try
            {
                // The account id is stored in the shared cAccountId field before any lookups run.
                cAccountId = vAccountId;


                if (IsFirst == 0)
                {
                    String vValue = string.Empty;

                    vValue = objdatahelper.GetDayOfWeek();
                    // Only an empty string is checked here. A null value without an error flag
                    // reaches GetDayIndex, whose default case returns 0.
                    if (vValue == string.Empty)
                    {
                        if (objdatahelper.ErrorFlag)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }
                    }

                    DateTime vStart_TimeSheet = new DateTime(1900, 1, 1, 00, 00, 00);
                    DateTime vEnd_TimeSheet = new DateTime(1900, 1, 1, 00, 00, 00);

                    string vStart_TS;

                    vStart_TS = DateTime.Now.ToString("dddd");      // This is for finding the day of week of current day ( like Monday )

                    // Example: with Monday configured and today a Wednesday, DayIndex is 1,
                    // GetEndDateOfWeek steps back two days to Monday, and the range runs from that
                    // Monday to the following Sunday. If today is Monday, the range starts today.
                    if (vStart_TS == vValue)
                    {
                        vStart_TimeSheet = DateTime.Now.Date;
                        vEnd_TimeSheet = DateTime.Now.Date.AddDays(6);
                    }
                    else
                    {
                        int DayIndex = GetDayIndex(vValue);

                        vStart_TimeSheet = GetEndDateOfWeek(DayIndex, DateTime.Now.Date);
                        vEnd_TimeSheet = vStart_TimeSheet.AddDays(6);

                    }

                    vFromDate = vStart_TimeSheet;
                    vToDate = vEnd_TimeSheet;
                }


                List<Dictionary<string, object>> datebranchlist = new List<Dictionary<string, object>>();
                Dictionary<string, object> calDatabranchEmp = new Dictionary<string, object>();

                objCommon = new Common.clsComman(vAccountId);
                objBranch = new Organization.Branch(vAccountId);

                string vDateSavingFormat = objCommon.GetDateFormate(vLocaleId);


                int vTotalSearchCount = 0;

                // An empty search string uses the plain branch total, and any other string uses
                // the filtered total.
                if (vSearchString == "")
                {
                    vTotalSearchCount = objBranch.TotalBranchCount(1, vUserId);

                }
                else
                {
                    vTotalSearchCount = objBranch.TotalSearchBranchCount(1, vSearchString, vUserId);
                }

                ClearErrors();

                List<Dictionary<string, object>> GetBranchesList = new List<Dictionary<string, object>>();
                Dictionary<string, object> Getdic = null;

                // One page of branches is fetched with the same limit, mode, search and order
                // arguments; a null table aborts with the branch object's error text.
                DataTable dt = objBranch.GetGridBranches(1, vBranchid, vLimit, vMode, vSearchString, vOrderCol, vUserId);

                if (dt == null)
                {
                    throw new Exception(objBranch.ErrorLog);
                }




                foreach (DataRow dr in dt.Rows)
                {
                    int branchId = Convert.ToInt32(dr["BranchId"]);
                    string pBranchCode = dr["BranchCode"].ToString();
                    string branchName = dr["BranchName"].ToString();
                    int regionId = Convert.ToInt32(dr["RegionId"]);
                    string vRegion = dr["Region"].ToString();
                    string pLatitude = Convert.ToString(dr["Latitude"]);
                    string pLogitude = Convert.ToString(dr["Logitude"]);
                    int atttendanceId = Convert.ToInt32(dr["ManagerId"]);
                    string attendanceName = Convert.ToString(dr["ManagerName"]);

                    // Hours are fetched through GetBranchHourDateWiseTable once for each branch on
                    // the page. A null result aborts the whole list with the vErrorLog that method
                    // left.
                    DataTable db = GetBranchHourDateWiseTable(vFromDate, vToDate, branchId, vUserId);

                    if (db == null)
                    {
                        throw new Exception(vErrorLog);
                    }

                    Getdic = new Dictionary<string, object>();

                    Getdic.Add("BranchId", branchId.ToString());
                    Getdic.Add("BranchCode", pBranchCode);
                    Getdic.Add("BranchName", branchName);
                    // Region id and name are emitted under the DeptId and DeptName keys.
                    Getdic.Add("DeptId", regionId.ToString());
                    Getdic.Add("DeptName", vRegion);

                    Double vTotalHours = 0;
                    DateTime DayDate;

                    // Only the last row's TotalHours survives the loop. With no rows, the branch
                    // reports 0 hours formatted through GetHHmmFromDoubleTS.
                    foreach (DataRow dr1 in db.Rows)
                    {
                        DayDate = Convert.ToDateTime(dr1["DayDate"]);

                        vTotalHours = Convert.ToDouble(dr1["TotalHours"]);

                    }

                    Getdic.Add("TotalHour", GetHHmmFromDoubleTS(vTotalHours));
                    GetBranchesList.Add(Getdic);

                }

                // The range is written as dd-MM-yyyy whichever dates were used, the passed ones or
                // the computed week.
                calDatabranchEmp.Add("FromDate", vFromDate.ToString("dd-MM-yyyy"));
                calDatabranchEmp.Add("ToDate", vToDate.ToString("dd-MM-yyyy"));
                calDatabranchEmp.Add("Branch", GetBranchesList);

                return giveJson(calDatabranchEmp);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBranchTHDateWiseXML :" + ex.Message;
                return vErrorLog;
            }
        }

        #endregion
    }
}
