/*
 * Serves leave requests for one account: adding them, checking them against allocations, deleting
 * them, updating spent leave, and building JSON views per employee, user, request or team. Nearly
 * every public method wraps one stored procedure call through LeaveData or one call to a GaldaLia
 * helper. Each clears the error state first and, on any exception, sets ErrorFlag and an ErrorLog
 * prefixed with its own name, returning a fallback such as an empty string, null, false or -1.
 * Request lookups share LeaveRequests and allocation lookups share LeaveSummary. Approved-request
 * lists are shaped by BookedSpentJson, which calls GetAllRemarks for each row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Core;

namespace Leaves
{
    public class Leave
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        /// <summary>
        /// Built on objSql in the constructor; every stored procedure call in this class goes
        /// through it.
        /// </summary>
        LeaveData objData;

        public Leave(int AccountId)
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

        public string AddLeaveRequest1(DateTime FromDate, int LeaveId, int EmpId, DateTime ToDate, double Days, string Remark, int SUserId, int AdminStatus, int ApplicationStatus)
        {
            try
            {
                ClearErrors();
                object vResult = objData.Scalar("spAddLeaveRequest1",
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, FromDate),
                    LeaveData.Param("@LeaveId", SqlDbType.Int, LeaveId),
                    LeaveData.Param("@EmpId", SqlDbType.Int, EmpId),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, ToDate),
                    LeaveData.Param("@Days", SqlDbType.Decimal, Days),
                    LeaveData.Param("@Remark", SqlDbType.NVarChar, Remark),
                    LeaveData.Param("@UserId", SqlDbType.Int, SUserId),
                    LeaveData.Param("@AdminStatus", SqlDbType.Int, AdminStatus),
                    LeaveData.Param("@ApplicationStatus", SqlDbType.Int, ApplicationStatus));
                // Convert.ToString turns a null or DBNull result into an empty string, the same
                // value returned on error, so check ErrorFlag to tell them apart.
                return Convert.ToString(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddLeaveRequest1:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable CheckEmpLeaveDataTable(DateTime vShiftDate, int vEmpId)
        {
            try
            {
                ClearErrors();
                // The table is returned as given; null comes back only when an exception was
                // caught.
                return objData.Table("spCheckEmpLeaveOnDate",
                    LeaveData.Param("@ShiftDate", SqlDbType.DateTime, vShiftDate),
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckEmpLeaveDataTable:- " + ex.Message;
                return null;
            }
        }

        // "1": the requested days fit in what is left of the allocation, "0": they don't, "-1": error.
        public string CompareAllocateLeaveHours(int vEmpId, int vLeaveId, double dDays, DateTime dFromDate, DateTime dToDate, int vLeaveReqId)
        {
            try
            {
                ClearErrors();
                object vResult = objData.Scalar("spCompareAllocateLeaveHours",
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@LeaveId", SqlDbType.Int, vLeaveId),
                    LeaveData.Param("@Days", SqlDbType.Decimal, dDays),
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, dFromDate),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, dToDate),
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId));
                // The scalar is converted to int first, so a null result reads as "0", while a
                // DBNull one throws and ends as "-1".
                return Convert.ToString(Convert.ToInt32(vResult));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CompareAllocateLeaveHours:- " + ex.Message;
                return "-1";
            }
        }

        public bool DeleteAllocatedHoliday(int LeaveId, int LeaveReqId, int EmpId, int vUserId, int ModuleId, int RoleId, double Days)
        {
            try
            {
                ClearErrors();
                GaldaLia.LeaveJson objLeaveJson = new GaldaLia.LeaveJson(vAccountId);
                string vResult = objLeaveJson.DeleteAllocatedHoliday(vAccountId, LeaveId, LeaveReqId, EmpId, vUserId, ModuleId, RoleId, Days);
                // The helper signals failure either with an empty result or with its ErrorFlag;
                // either becomes an exception that carries the helper's log.
                if (vResult == string.Empty || objLeaveJson.ErrorFlag)
                    throw new Exception(objLeaveJson.ErrorLog);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DeleteAllocatedHoliday:- " + ex.Message;
                return false;
            }
        }

        public bool DeletePenndingHolidayReq(int LRID, int vUserId)
        {
            try
            {
                ClearErrors();
                // True only means the procedure ran without an exception, not that a request was
                // removed.
                objData.NonQuery("spDeletePenndingHolidayReq",
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, LRID),
                    LeaveData.Param("@UserId", SqlDbType.Int, vUserId));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DeletePenndingHolidayReq:- " + ex.Message;
                return false;
            }
        }

        public int GetAdminStatus()
        {
            try
            {
                ClearErrors();
                // A null scalar converts to 0, so -1 is the only error value.
                return Convert.ToInt32(objData.Scalar("spGetLeaveAdminStatus", null));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAdminStatus:- " + ex.Message;
                return -1;
            }
        }

        public string GetAllRemarks(int vLReqId)
        {
            try
            {
                ClearErrors();
                object vResult = objData.Scalar("spGetLeaveAllRemarks", LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLReqId));
                // Null and DBNull become an empty string, which is also the error result; only
                // ErrorFlag separates "no remarks" from a failure.
                return vResult == null || vResult == DBNull.Value ? string.Empty : Convert.ToString(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAllRemarks:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetAllSpentLeaveJson(int EmpId)
        {
            try
            {
                ClearErrors();
                // The summary is looked up by employee with UserId 0; GetEmpLeaveJson does the
                // reverse.
                DataTable dt = LeaveSummary(EmpId, 0);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("EmpId", Convert.ToString(EmpId));
                vRoot.Add("Leave", LeaveData.Rows(dt));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAllSpentLeaveJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetApprovalRemarks(int vLeaveReqId)
        {
            try
            {
                ClearErrors();
                return objData.Table("spGetLeaveApprovalRemarks", LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetApprovalRemarks:- " + ex.Message;
                return null;
            }
        }

        public string GetEmpLeaveJson(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable dt = LeaveSummary(0, vUserId);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                // The root carries the account id, not an employee or user id.
                vRoot.Add("AccountId", Convert.ToString(vAccountId));
                vRoot.Add("Leave", LeaveData.Rows(dt));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpLeaveJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetEmpLeaveReqCountJson(int BranchId, int EmpId, int Limit, string Mode, string SearchString, string OrderCol, int vUserId)
        {
            try
            {
                ClearErrors();
                // A limit of 0 or less becomes int.MaxValue, so no row cap is applied; a null Mode
                // or SearchString is sent as an empty string.
                DataTable dt = objData.Table("spGetEmpLeaveReqCount",
                    LeaveData.Param("@BranchId", SqlDbType.Int, BranchId),
                    LeaveData.Param("@EmpId", SqlDbType.Int, EmpId),
                    LeaveData.Param("@RowLimit", SqlDbType.Int, Limit > 0 ? Limit : int.MaxValue),
                    LeaveData.Param("@Mode", SqlDbType.NVarChar, Mode ?? ""),
                    LeaveData.Param("@SearchString", SqlDbType.NVarChar, SearchString ?? ""),
                    LeaveData.Param("@UserId", SqlDbType.Int, vUserId));
                // Rows are reordered by OrderCol through LeaveData.Sorted after the query, so
                // LastEmpId below depends on that order.
                dt = LeaveData.Sorted(dt, OrderCol);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Employees", LeaveData.Rows(dt));
                // LastEmpId is the EmpId of the last sorted row; with no rows, the EmpId passed in
                // is echoed back.
                vRoot.Add("LastEmpId", dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[dt.Rows.Count - 1]["EmpId"]) : Convert.ToString(EmpId));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpLeaveReqCountJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetEmpPenddingRequest(int EmpId)
        {
            try
            {
                ClearErrors();
                // Status "0" is the list GetTeamLeaveReqStatusJson maps from "pending".
                DataTable dt = LeaveRequests(EmpId, 0, 0, "0", 0);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("EmpId", Convert.ToString(EmpId));
                vRoot.Add("PendingRequest", LeaveData.Rows(dt));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPenddingRequest:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetEmpSpentLeaveByLId(int EmpId, int LeaveId)
        {
            try
            {
                ClearErrors();
                // Statuses "1,3" are the list GetTeamLeaveReqStatusJson maps from "approved";
                // BookedSpentJson then splits them by start date.
                DataTable dt = LeaveRequests(EmpId, 0, LeaveId, "1,3", 0);
                return BookedSpentJson(dt, EmpId, LeaveId);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpSpentLeaveByLId:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetLeaveAllocationDetails(int vTeamEmpId, int Flag)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetLeaveAllocationDetails(vTeamEmpId, Flag);
                // A null table is the helper's failure signal, and its ErrorLog becomes the
                // message; GetLeaveRule, GetLeaveSpentDetails and GetRegionELPByBranch follow the
                // same pattern.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveAllocationDetails:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetLeaveRule()
        {
            try
            {
                ClearErrors();
                GaldaLia.LeaveJson objLeaveJson = new GaldaLia.LeaveJson(vAccountId);
                DataTable dt = objLeaveJson.GetLeaveRule();
                if (dt == null)
                    throw new Exception(objLeaveJson.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveRule:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetLeaveSpentDetails(int vEmpId, int vLeaveId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetLeaveSpentDetails(vEmpId, vLeaveId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveSpentDetails:- " + ex.Message;
                return null;
            }
        }

        public string GetLeaveSpentJson(int vUserId, int LeaveId)
        {
            try
            {
                ClearErrors();
                DataTable dt = LeaveRequests(0, vUserId, LeaveId, "1,3", 0);
                // The root's EmpId is read from the first row, or is 0 when the user has no
                // approved requests of this leave type.
                return BookedSpentJson(dt, dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["EmpId"]) : 0, LeaveId);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLeaveSpentJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetRegionELPByBranch(int vBranchId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetRegionELPByBranch(vBranchId);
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

        public string GetRequestDetailByIdJSon(int vLeaveReqId)
        {
            try
            {
                ClearErrors();
                // Looked up by request id alone, with the other filters passed as 0 or an empty
                // string.
                DataTable dt = LeaveRequests(0, 0, 0, "", vLeaveReqId);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Request", dt.Rows.Count > 0 ? LeaveData.Row(dt.Rows[0]) : new Dictionary<string, object>());
                // The remarks query is run directly rather than through GetApprovalRemarks, so a
                // failure is logged under this method's name and the error state is not reset
                // midway.
                vRoot.Add("Remarks", LeaveData.Rows(objData.Table("spGetLeaveApprovalRemarks", LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId))));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetRequestDetailByIdJSon:- " + ex.Message;
                return string.Empty;
            }
        }

        public DataTable GetRequestRemarks(int vLeaveReqId)
        {
            try
            {
                ClearErrors();
                return objData.Table("spGetLeaveRequestRemarks", LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetRequestRemarks:- " + ex.Message;
                return null;
            }
        }

        public string GetTeamLeaveReqStatusJson(int vUserId, int vLRId, int Limit, string Mode, string SearchString, string OrderCol, string Status)
        {
            try
            {
                ClearErrors();
                string vStatuses;
                // Matching is trimmed and case-insensitive, so " Approved" gives "1,3". Anything
                // unrecognised is passed through trimmed, so a raw list such as "0,2" also works,
                // and null ends as the same empty list as "all".
                switch ((Status ?? "").Trim().ToLower())
                {
                    case "pending": vStatuses = "0"; break;
                    case "approved": vStatuses = "1,3"; break;
                    case "declined": vStatuses = "2"; break;
                    case "all": vStatuses = ""; break;
                    default: vStatuses = (Status ?? "").Trim(); break;
                }
                DataTable dt = objData.Table("spGetTeamLeaveReqStatus",
                    LeaveData.Param("@UserId", SqlDbType.Int, vUserId),
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLRId),
                    LeaveData.Param("@RowLimit", SqlDbType.Int, Limit > 0 ? Limit : int.MaxValue),
                    LeaveData.Param("@Mode", SqlDbType.NVarChar, Mode ?? ""),
                    LeaveData.Param("@SearchString", SqlDbType.NVarChar, SearchString ?? ""),
                    LeaveData.Param("@Statuses", SqlDbType.NVarChar, vStatuses));
                dt = LeaveData.Sorted(dt, OrderCol);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Mode", Mode ?? "");
                vRoot.Add("TeamRequest", LeaveData.Rows(dt));
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTeamLeaveReqStatusJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetTop1BrEmpLeaveReqCount(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable dt = objData.Table("spGetTop1BrEmpLeaveReqCount", LeaveData.Param("@UserId", SqlDbType.Int, vUserId));
                // The first row itself is the JSON root, not wrapped in a key as in
                // GetTop1EmpLeaveJson.
                Dictionary<string, object> vRoot = dt.Rows.Count > 0 ? LeaveData.Row(dt.Rows[0]) : new Dictionary<string, object>();
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTop1BrEmpLeaveReqCount:- " + ex.Message;
                return string.Empty;
            }
        }

        public string GetTop1EmpLeaveJson(int vUserId)
        {
            try
            {
                ClearErrors();
                // Requests of any status for the user are fetched, and only the first row is kept.
                DataTable dt = LeaveRequests(0, vUserId, 0, "", 0);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Leave", dt.Rows.Count > 0 ? LeaveData.Row(dt.Rows[0]) : new Dictionary<string, object>());
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTop1EmpLeaveJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public DateTime GetYearStartDetails()
        {
            try
            {
                ClearErrors();
                // A null scalar converts to DateTime.MinValue rather than the fallback below; a
                // DBNull scalar throws and returns the fallback.
                return Convert.ToDateTime(objData.Scalar("spGetLeaveYearStart", null));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetYearStartDetails:- " + ex.Message;
                return new DateTime(1900, 1, 1);
            }
        }

        public DataTable PopulateAllLeave()
        {
            try
            {
                ClearErrors();
                return objData.Table("spPopulateAllLeave", null);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "PopulateAllLeave:- " + ex.Message;
                return null;
            }
        }

        public string RequestDetailForLeaveJson(int vLeaveReqId)
        {
            try
            {
                ClearErrors();
                DataTable dt = LeaveRequests(0, 0, 0, "", vLeaveReqId);
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                // When no request matches, the JSON is an empty object.
                if (dt.Rows.Count > 0)
                {
                    int vEmpId = Convert.ToInt32(dt.Rows[0]["EmpId"]);
                    int vLeaveId = Convert.ToInt32(dt.Rows[0]["LeaveId"]);
                    vRoot.Add("Request", LeaveData.Row(dt.Rows[0]));
                    // GetAllRemarks clears and may set the shared error fields while this method
                    // is still running; if it fails, Remark is empty and this method carries on.
                    vRoot.Add("Remark", GetAllRemarks(vLeaveReqId));
                    // The employee's whole allocation summary is fetched and then filtered in
                    // memory with DataTable.Select on the request's leave id; the first match, or
                    // an empty object, becomes Allocation.
                    DataRow[] vAlloc = LeaveSummary(vEmpId, 0).Select("LeaveId = " + vLeaveId);
                    vRoot.Add("Allocation", vAlloc.Length > 0 ? LeaveData.Row(vAlloc[0]) : new Dictionary<string, object>());
                }
                return LeaveData.Json(vRoot);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "RequestDetailForLeaveJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public bool UpdateEmpSpentEarnLeave(int vEmpId, double vDays)
        {
            try
            {
                ClearErrors();
                // Days are sent as a Decimal parameter; true only means that no exception was
                // thrown.
                objData.NonQuery("spUpdateEmpSpentEarnLeave",
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@Days", SqlDbType.Decimal, vDays));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "UpdateEmpSpentEarnLeave:- " + ex.Message;
                return false;
            }
        }

        public bool UpdateEmpSpentLeave(int vEmpId, int vLeaveId, double vDays, int vLRId)
        {
            try
            {
                ClearErrors();
                objData.NonQuery("spUpdateEmpSpentLeave",
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@LeaveId", SqlDbType.Int, vLeaveId),
                    LeaveData.Param("@Days", SqlDbType.Decimal, vDays));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "UpdateEmpSpentLeave:- " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Shared lookup for spGetEmpLeaveRequests, where callers pass 0 or an empty string for the
        /// filters they leave unset. It has no try/catch, so errors surface in the caller's catch
        /// with the caller's label.
        /// </summary>
        DataTable LeaveRequests(int vEmpId, int vUserId, int vLeaveId, string vStatuses, int vLeaveReqId)
        {
            return objData.Table("spGetEmpLeaveRequests",
                LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                LeaveData.Param("@UserId", SqlDbType.Int, vUserId),
                LeaveData.Param("@LeaveId", SqlDbType.Int, vLeaveId),
                LeaveData.Param("@Statuses", SqlDbType.NVarChar, vStatuses),
                LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId));
        }

        /// <summary>
        /// Called either by employee (GetAllSpentLeaveJson, RequestDetailForLeaveJson) or by user
        /// (GetEmpLeaveJson), with the other id set to 0.
        /// </summary>
        DataTable LeaveSummary(int vEmpId, int vUserId)
        {
            return objData.Table("spGetEmpLeaveSummary",
                LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                LeaveData.Param("@UserId", SqlDbType.Int, vUserId));
        }

        // Approved requests split into booked (not started yet) and spent.
        string BookedSpentJson(DataTable dt, int vEmpId, int vLeaveId)
        {
            // A request starting today counts as spent. Day totals follow the same split: a future
            // 2-day request and a past 1.5-day one give BookedDays 2 and SpentDays 1.5.
            List<Dictionary<string, object>> vBooked = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> vSpent = new List<Dictionary<string, object>>();
            double vBookedDays = 0, vSpentDays = 0;
            foreach (DataRow dr in dt.Rows)
            {
                Dictionary<string, object> vRow = LeaveData.Row(dr);
                // Each row triggers one GetAllRemarks query. Because that call resets the shared
                // error fields, a failed lookup leaves Notes empty, and its error state lasts only
                // until the next row's call clears it.
                vRow.Add("Notes", GetAllRemarks(Convert.ToInt32(dr["LeaveReqId"])));
                if (Convert.ToDateTime(dr["FromDate"]).Date > DateTime.Now.Date)
                {
                    vBooked.Add(vRow);
                    vBookedDays += Convert.ToDouble(dr["Days"]);
                }
                else
                {
                    vSpent.Add(vRow);
                    vSpentDays += Convert.ToDouble(dr["Days"]);
                }
            }
            Dictionary<string, object> vRoot = new Dictionary<string, object>();
            vRoot.Add("EmpId", Convert.ToString(vEmpId));
            vRoot.Add("LeaveId", Convert.ToString(vLeaveId));
            vRoot.Add("BookedDays", vBookedDays);
            vRoot.Add("SpentDays", vSpentDays);
            vRoot.Add("BookedLeave", vBooked);
            vRoot.Add("SpentLeave", vSpent);
            return LeaveData.Json(vRoot);
        }
    }
}
