/*
 * Reads and stores holiday-hour data for one account: contract hours, earned and spent hours,
 * holiday requests and entitlement changes. Most methods call a stored procedure through
 * LeaveData. A few pass the work to GaldaLia.CreateJsonDataHelper and turn its reported failure
 * into an exception. Each public method clears the error state, catches any exception into
 * ErrorFlag and an ErrorLog prefixed with its own name, and returns a fallback: 0, an empty
 * string, null, false or an early fixed DateTime. The JSON methods build nested dictionaries and
 * serialize them once with LeaveData.Json.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Core;

namespace Leaves
{
    public class HolidayHours
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        LeaveData objData;
        /// <summary>
        /// Leave id for holiday; every request lookup in this class filters on it.
        /// </summary>
        const int HolidayLeaveId = 1;

        public HolidayHours(int AccountId)
        {
            vAccountId = AccountId;
            objSql = new ClsSQLHelper(AccountId);
            objData = new LeaveData(objSql);
        }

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

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        public double GetBranchContractHour(int vbranchId)
        {
            try
            {
                ClearErrors();
                object vResult = objData.Scalar("spGetBranchContractHour", LeaveData.Param("@BranchId", SqlDbType.Int, vbranchId));
                // A missing or DBNull result becomes 0, so 0 comes back both for no value and on
                // error; only ErrorFlag tells them apart.
                return vResult == null || vResult == DBNull.Value ? 0 : Convert.ToDouble(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBranchContractHour:- " + ex.Message;
                return 0;
            }
        }

        public double GetContractedHoursByType(int vEmpId)
        {
            try
            {
                ClearErrors();
                object vResult = objData.Scalar("spGetContractedHoursByType", LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId));
                // Same handling as GetBranchContractHour: null or DBNull gives 0.
                return vResult == null || vResult == DBNull.Value ? 0 : Convert.ToDouble(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetContractedHoursByType:- " + ex.Message;
                return 0;
            }
        }

        public string GetDayOfWeek()
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                string vDay = objDataHelper.GetDayOfWeek();
                // The helper reports failure through its own flag rather than by throwing, so the
                // failure is turned into an exception to reach the catch.
                if (objDataHelper.ErrorFlag)
                    throw new Exception(objDataHelper.ErrorLog);
                return vDay;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetDayOfWeek:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetEmpTotalEarnHoursByEmp(int vEmpId)
        {
            try
            {
                ClearErrors();
                return objData.Table("spGetEmpTotalEarnHoursByEmp", LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpTotalEarnHoursByEmp:- " + ex.Message;
                return null;
            }
        }

        // Start of the week (week starting on day index IsDaysIdx, Sunday = 0) that contains Now.
        public DateTime GetEndDateOfWeek(int IsDaysIdx, DateTime Now)
        {
            try
            {
                ClearErrors();
                int vIs = (int)Now.DayOfWeek;
                // Days before the start index wrap into the previous week. With IsDaysIdx 1 and
                // Now a Sunday (0), vIs becomes 7 and Now moves back six days; on a Wednesday (3)
                // it moves back two. Now's time of day is kept.
                if (vIs < IsDaysIdx)
                    vIs = vIs + 7;
                return Now.AddDays(-(vIs - IsDaysIdx));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEndDateOfWeek:- " + ex.Message;
                return new DateTime(1900, 1, 1);
            }
        }

        public string GetHolidayHoursJson(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable dtHours = objData.Table("spGetEmpHolidayHoursByUser", LeaveData.Param("@UserId", SqlDbType.Int, vUserId));
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                // With no hours row, the HolidayHours key is left out rather than set to an empty
                // object.
                if (dtHours.Rows.Count > 0)
                {
                    DataRow dr = dtHours.Rows[0];
                    Dictionary<string, object> vHours = LeaveData.Row(dr);
                    // AvailableHours is earned minus spent, rounded to two places: 112 earned and
                    // 40.5 spent give 71.5.
                    vHours.Add("AvailableHours", Math.Round(Convert.ToDouble(dr["TotalEarnHour"]) - Convert.ToDouble(dr["SpentEarnHour"]), 2));
                    vRoot.Add("HolidayHours", vHours);
                }
                List<Dictionary<string, object>> vBooked = new List<Dictionary<string, object>>();
                List<Dictionary<string, object>> vSpent = new List<Dictionary<string, object>>();
                // Statuses "1,3" are the ones Leave maps from "approved". They are split by start
                // date: a request starting after today is booked, and one starting today or
                // earlier is spent.
                foreach (DataRow dr in HolidayRequests(vUserId, "1,3", 0).Rows)
                {
                    if (Convert.ToDateTime(dr["FromDate"]).Date > DateTime.Now.Date)
                        vBooked.Add(LeaveData.Row(dr));
                    else
                        vSpent.Add(LeaveData.Row(dr));
                }
                vRoot.Add("BookedHoliday", vBooked);
                vRoot.Add("SpentHoliday", vSpent);
                // Status "0" is the list Leave maps from "pending".
                vRoot.Add("PendingHoliday", LeaveData.Rows(HolidayRequests(vUserId, "0", 0)));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetHolidayHoursJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetRegionELPByBranch(int vEmpBranchId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetRegionELPByBranch(vEmpBranchId);
                // A null table is the helper's failure signal, and its ErrorLog becomes the
                // exception message.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetRegionELPByBranch:- " + ex.Message;
                return null;
            }
        }

        public string GetTop1EmpHHJson(int vUserId)
        {
            try
            {
                ClearErrors();
                // An empty status list and request id 0 are passed; only the first returned row is
                // kept, or an empty object when there is none.
                DataTable dt = HolidayRequests(vUserId, "", 0);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Holiday", dt.Rows.Count > 0 ? LeaveData.Row(dt.Rows[0]) : new Dictionary<string, object>());
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTop1EmpHHJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string RequestDetailForHolidayJson(int vLeaveReqId, int EmpId)
        {
            try
            {
                ClearErrors();
                // Looked up by employee and request id with UserId 0, unlike the user-based
                // lookups in HolidayRequests.
                DataTable dt = objData.Table("spGetEmpLeaveRequests",
                    LeaveData.Param("@EmpId", SqlDbType.Int, EmpId),
                    LeaveData.Param("@UserId", SqlDbType.Int, 0),
                    LeaveData.Param("@LeaveId", SqlDbType.Int, HolidayLeaveId),
                    LeaveData.Param("@Statuses", SqlDbType.NVarChar, ""),
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId));
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Request", dt.Rows.Count > 0 ? LeaveData.Row(dt.Rows[0]) : new Dictionary<string, object>());
                // GetEmpTotalEarnHoursByEmp clears and sets the same error fields. On null its
                // vErrorLog is rethrown, so the final log reads RequestDetailForHolidayJson:-
                // GetEmpTotalEarnHoursByEmp:- followed by the original message.
                DataTable dtHours = GetEmpTotalEarnHoursByEmp(EmpId);
                if (dtHours == null)
                    throw new Exception(vErrorLog);
                vRoot.Add("HolidayHours", dtHours.Rows.Count > 0 ? LeaveData.Row(dtHours.Rows[0]) : new Dictionary<string, object>());
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "RequestDetailForHolidayJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public bool StoreHolidaysEntitle(int vEmpId, double CurrentHours, double NewHours, DateTime EffFrom, int vCreatedBy)
        {
            try
            {
                ClearErrors();
                // The double arguments are sent as Decimal parameters; true only means that no
                // exception was thrown.
                objData.NonQuery("spStoreHolidaysEntitle",
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@CurrentHours", SqlDbType.Decimal, CurrentHours),
                    LeaveData.Param("@NewHours", SqlDbType.Decimal, NewHours),
                    LeaveData.Param("@EffFrom", SqlDbType.DateTime, EffFrom),
                    LeaveData.Param("@CreatedBy", SqlDbType.Int, vCreatedBy));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "StoreHolidaysEntitle:- " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// No try/catch here: failures reach the calling method's catch, which labels them with
        /// that method's name.
        /// </summary>
        DataTable HolidayRequests(int vUserId, string vStatuses, int vLeaveReqId)
        {
            return objData.Table("spGetEmpLeaveRequests",
                LeaveData.Param("@EmpId", SqlDbType.Int, 0),
                LeaveData.Param("@UserId", SqlDbType.Int, vUserId),
                LeaveData.Param("@LeaveId", SqlDbType.Int, HolidayLeaveId),
                LeaveData.Param("@Statuses", SqlDbType.NVarChar, vStatuses),
                LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId));
        }
    }
}
