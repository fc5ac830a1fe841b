/*
 * Sends one action on a leave request to a single stored procedure through LeaveData. The action
 * carries its status fields, remarks, day counts, the new leave id and dates, and who created it,
 * seventeen values in all. Errors follow the same pattern as the other data classes. The state is
 * cleared first, and an exception sets ErrorFlag, logs "AddActLeaveReq:- " plus the message and
 * returns false.
 */
using System;
using System.Data;
using Core;

namespace Leaves
{
    public class LeaveRequest
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        LeaveData objData;

        public LeaveRequest(int vAccountId)
        {
            this.vAccountId = vAccountId;
            objSql = new ClsSQLHelper(vAccountId);
            // LeaveData uses this instance's own SQL helper, so the request runs under the account
            // id given to the constructor.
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

        public bool AddActLeaveReq(int vLeaveReqId, int vUserId, int vActStatus, string vRemarks, int vIsApproveAll, int vStatus, double vDays,
            int vEmpId, int vLeaveId, int vNewLeaveId, DateTime vNewFromDate, DateTime vNewToDate, double vNewDays, DateTime vRequestOn,
            int vCreatedBy, int vAdminStatus, int vApprovalStatus)
        {
            try
            {
                ClearErrors();
                // Dates go as given, time of day included, unlike ReprocessEmployeeAtt, which
                // sends only the date. Both double day counts are sent under the Decimal type.
                objData.NonQuery("spAddActLeaveReq",
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId),
                    LeaveData.Param("@UserId", SqlDbType.Int, vUserId),
                    LeaveData.Param("@ActStatus", SqlDbType.Int, vActStatus),
                    LeaveData.Param("@Remarks", SqlDbType.NVarChar, vRemarks),
                    LeaveData.Param("@IsApproveAll", SqlDbType.Int, vIsApproveAll),
                    LeaveData.Param("@Status", SqlDbType.Int, vStatus),
                    LeaveData.Param("@Days", SqlDbType.Decimal, vDays),
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@LeaveId", SqlDbType.Int, vLeaveId),
                    LeaveData.Param("@NewLeaveId", SqlDbType.Int, vNewLeaveId),
                    LeaveData.Param("@NewFromDate", SqlDbType.DateTime, vNewFromDate),
                    LeaveData.Param("@NewToDate", SqlDbType.DateTime, vNewToDate),
                    LeaveData.Param("@NewDays", SqlDbType.Decimal, vNewDays),
                    LeaveData.Param("@RequestOn", SqlDbType.DateTime, vRequestOn),
                    LeaveData.Param("@CreatedBy", SqlDbType.Int, vCreatedBy),
                    LeaveData.Param("@AdminStatus", SqlDbType.Int, vAdminStatus),
                    LeaveData.Param("@ApprovalStatus", SqlDbType.Int, vApprovalStatus));
                // True means only that no exception was thrown; the procedure's result is not
                // looked at.
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddActLeaveReq:- " + ex.Message;
                return false;
            }
        }
    }
}
