/*
 * Rebuilds processed attendance for one employee at one branch over a date range. ReStart reads
 * the raw punches, deletes the processed rows in the range, then walks the punches in the order
 * they are returned and writes each pair through AddPair. Subclasses only set vAcrossMidnight.
 * Failures come back through ErrorFlag and ErrorLog, not as exceptions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;
using static Core.ClsSQLHelper;

namespace TimeManager.AttendanceProcess
{
    // Turns an employee's raw punches at a branch into attendance register rows, one row an in/out pair.
    public abstract class AttendanceProcessor
    {
        protected int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        /// <summary>
        /// When true, a pair may close on a later day than it opened, and the fetch reaches two
        /// days past vToDate instead of one. When false, a change of date ends an open pair.
        /// </summary>
        bool vAcrossMidnight;

        protected AttendanceProcessor(int AccountId, bool AcrossMidnight)
        {
            vAccountId = AccountId;
            vAcrossMidnight = AcrossMidnight;
            objSql = new ClsSQLHelper(AccountId);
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

        DataTable GetRawPunches(uint EmployeeId, DateTime vFromDate, DateTime vToDate, int BranchId)
        {
            SqlConnection objSqlCon = null;
            try
            {
                objSqlCon = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                // The upper bound is vToDate plus one day, or plus two with vAcrossMidnight. For a
                // vToDate of the 10th, that sends the 11th or the 12th, so punches after the range
                // can close pairs opened inside it.
                dt.Load(objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, "spGetEmpRawPunches", new SqlParameter[] {
                    Param("@EmpId", SqlDbType.BigInt, EmployeeId), Param("@BranchId", SqlDbType.Int, BranchId),
                    Param("@FromDate", SqlDbType.DateTime, vFromDate.Date), Param("@ToDate", SqlDbType.DateTime, vToDate.Date.AddDays(vAcrossMidnight ? 2 : 1)) }));
                return dt;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        /// <summary>
        /// vOutTime is typed as object so a caller can pass DBNull.Value for a pair with no out
        /// punch. The row is dated by the in punch, so a pair from 22:00 to 06:00 counts on the
        /// first day.
        /// </summary>
        void AddPair(uint EmployeeId, int BranchId, DateTime vInTime, object vOutTime)
        {
            objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spAddProcessedAttendance", new SqlParameter[] {
                Param("@EmpId", SqlDbType.BigInt, EmployeeId), Param("@BranchId", SqlDbType.Int, BranchId),
                Param("@AttDate", SqlDbType.DateTime, vInTime.Date), Param("@InTime", SqlDbType.DateTime, vInTime),
                Param("@OutTime", SqlDbType.DateTime, vOutTime) });
        }

        public bool ReStart(uint EmployeeId, DateTime vFromDate, DateTime vToDate, int BranchId)
        {
            try
            {
                ClearErrors();
                // The punches are read before the delete, so a failed read leaves the existing
                // processed rows untouched.
                DataTable tblPunch = GetRawPunches(EmployeeId, vFromDate, vToDate, BranchId);
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, "spDeleteProcessedAttendance", new SqlParameter[] {
                    Param("@EmpId", SqlDbType.BigInt, EmployeeId), Param("@BranchId", SqlDbType.Int, BranchId),
                    Param("@FromDate", SqlDbType.DateTime, vFromDate.Date), Param("@ToDate", SqlDbType.DateTime, vToDate.Date) });
                DateTime? dtIn = null;
                foreach (DataRow dr in tblPunch.Rows)
                {
                    DateTime dtPunch = Convert.ToDateTime(dr["TimeStamp"]);
                    if (dtIn == null)
                    {
                        // A punch after vToDate can close a pair but never opens one, so the loop
                        // stops at the first such punch while no pair is open.
                        if (dtPunch.Date > vToDate.Date)
                        {
                            break;
                        }
                        dtIn = dtPunch;
                    }
                    else if (!vAcrossMidnight && dtPunch.Date != dtIn.Value.Date)
                    {
                        // Without vAcrossMidnight, an in at 09:00 followed by a punch at 08:00 the
                        // next day gives a row with no out time, and the 08:00 punch opens the
                        // next pair.
                        AddPair(EmployeeId, BranchId, dtIn.Value, DBNull.Value);
                        dtIn = dtPunch;
                    }
                    else
                    {
                        AddPair(EmployeeId, BranchId, dtIn.Value, dtPunch);
                        dtIn = null;
                    }
                }
                // An in punch still unmatched after the last row is saved with no out time.
                if (dtIn != null)
                {
                    AddPair(EmployeeId, BranchId, dtIn.Value, DBNull.Value);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure after the delete also ends here, and any pairs already written stay in
                // place.
                vErrorFlag = true;
                vErrorLog = "ReStart:- " + ex.Message;
                return false;
            }
        }
    }
}
