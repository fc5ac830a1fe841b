/*
 * Runs the stored procedures behind leave handling, passing each one the values it needs. The
 * writes record an approval action, change a request's status, add notify-mail and action-message
 * details and request attendance reprocessing. The reads fetch leave types and priorities for a
 * job role or the defaults, and an employee's job role. Each data method clears the error state,
 * makes one call through a LeaveData wrapper built over this account's SQL helper, and catches any
 * exception. On an exception it sets ErrorFlag, writes "MethodName:- message" to ErrorLog and
 * returns false, null, 0 or an empty string. Callers must therefore check ErrorFlag after each
 * call, and it only ever describes the latest one.
 */
using System;
using System.Data;
using Core;
using Leaves;

namespace LeaveRules
{
    public class LeaveRule
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        LeaveData objData;

        public LeaveRule(int vAccountId)
        {
            this.vAccountId = vAccountId;
            objSql = new ClsSQLHelper(vAccountId);
            // LeaveData is given this instance's SQL helper, so every procedure below is issued
            // through the same account-bound helper.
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

        public bool AddLeaveApproval(int vLRId, int vUserId, int vActStatus)
        {
            try
            {
                ClearErrors();
                objData.NonQuery("spAddLeaveApproval",
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLRId),
                    LeaveData.Param("@UserId", SqlDbType.Int, vUserId),
                    LeaveData.Param("@ActStatus", SqlDbType.Int, vActStatus));
                // True only means the procedure ran without an exception; whatever NonQuery
                // returns is ignored.
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "AddLeaveApproval:- " + ex.Message;
                return false;
            }
        }

        public DataTable GetAllTypeAndPriority(int vJobRoleId)
        {
            try
            {
                ClearErrors();
                // The procedure's table is returned as is; null comes back only when the call
                // threw.
                return objData.Table("spGetAllTypeAndPriority", LeaveData.Param("@JobRoleId", SqlDbType.Int, vJobRoleId));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAllTypeAndPriority:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetDefAllTypeAndPriority()
        {
            try
            {
                ClearErrors();
                return objData.Table("spGetDefAllTypeAndPriority", null);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetDefAllTypeAndPriority:- " + ex.Message;
                return null;
            }
        }

        public int GetJobRoleId(int vEmpId)
        {
            try
            {
                ClearErrors();
                object vResult = objData.Scalar("spGetLeaveJobRoleId", LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId));
                // Here a missing job role counts as an error: ErrorFlag is set and 0 returned, so
                // 0 with ErrorFlag set covers both "no row" and "call failed".
                if (vResult == null || vResult == DBNull.Value)
                {
                    vErrorFlag = true;
                    vErrorLog = "GetJobRoleId:- No job role for employee " + vEmpId;
                    return 0;
                }
                return Convert.ToInt32(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetJobRoleId:- " + ex.Message;
                return 0;
            }
        }

        public bool ReprocessEmployeeAtt(int vEmpId, DateTime idate, string vAction)
        {
            try
            {
                ClearErrors();
                objData.NonQuery("spAddAttReprocess",
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@AttDate", SqlDbType.DateTime, idate.Date),
                    LeaveData.Param("@Action", SqlDbType.NVarChar, vAction));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ReprocessEmployeeAtt:- " + ex.Message;
                return false;
            }
        }

        public bool SendNotifyMail(int vLeaveReqId, int vLeaveId, int vEmpId, DateTime vFromDate, DateTime vToDate, double vDays, string vRemarks,
            int vMessageType, int vToEmpId)
        {
            try
            {
                ClearErrors();
                // The nine parameters are matched to the procedure by name, so their order here
                // does not have to follow the procedure's declaration.
                objData.NonQuery("spAddLeaveNotifyMail",
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLeaveReqId),
                    LeaveData.Param("@LeaveId", SqlDbType.Int, vLeaveId),
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, vFromDate),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, vToDate),
                    LeaveData.Param("@Days", SqlDbType.Decimal, vDays),
                    LeaveData.Param("@Remarks", SqlDbType.NVarChar, vRemarks),
                    LeaveData.Param("@MessageType", SqlDbType.Int, vMessageType),
                    LeaveData.Param("@ToEmpId", SqlDbType.Int, vToEmpId));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SendNotifyMail:- " + ex.Message;
                return false;
            }
        }

        public bool UpdateLeaveRequestStatus(int vLRId, int vStatus)
        {
            try
            {
                ClearErrors();
                objData.NonQuery("spUpdateLeaveRequestStatus",
                    LeaveData.Param("@LeaveReqId", SqlDbType.Int, vLRId),
                    LeaveData.Param("@Status", SqlDbType.Int, vStatus));
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "UpdateLeaveRequestStatus:- " + ex.Message;
                return false;
            }
        }

        public string getActionMessange(int vLeaveId, int vUserId, int vEmpId, DateTime vFromDate, DateTime vToDate, int vMessageType, int vToEmpId)
        {
            try
            {
                ClearErrors();
                // Convert.ToString turns a null or DBNull result into an empty string, so an empty
                // message cannot be told from a failure except through ErrorFlag.
                return Convert.ToString(objData.Scalar("spAddLeaveActionMessage",
                    LeaveData.Param("@LeaveId", SqlDbType.Int, vLeaveId),
                    LeaveData.Param("@UserId", SqlDbType.Int, vUserId),
                    LeaveData.Param("@EmpId", SqlDbType.Int, vEmpId),
                    LeaveData.Param("@FromDate", SqlDbType.DateTime, vFromDate),
                    LeaveData.Param("@ToDate", SqlDbType.DateTime, vToDate),
                    LeaveData.Param("@MessageType", SqlDbType.Int, vMessageType),
                    LeaveData.Param("@ToEmpId", SqlDbType.Int, vToEmpId)));
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "getActionMessange:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
