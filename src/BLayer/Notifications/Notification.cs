/*
 * Reads and updates one account's notifications through stored procedures. It can list a user's
 * notifications for a role, count them, dismiss one or all, and mark one as read. The three writes
 * go through the private NonQuery helper, which clears errors, runs the procedure and turns an
 * exception into ErrorFlag plus a message prefixed with the caller's name. The reads follow the
 * same error pattern and return null or 0 on failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;
using static Core.ClsSQLHelper;

namespace Notifications
{
    public class Notification
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Notification(int AccountId)
        {
            vAccountId = AccountId;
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

        /// <summary>
        /// vName is only used as the ErrorLog prefix, so each public wrapper passes its own method
        /// name.
        /// </summary>
        bool NonQuery(string SPName, SqlParameter[] spars, string vName)
        {
            try
            {
                ClearErrors();
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, SPName, spars);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return false;
            }
        }

        public DataTable GetNotificationDetails(int SUserId, int SRoleId)
        {
            // Declared outside try so finally can pass it to CloseDatabaseConncetion on every
            // path; it is still null if opening throws.
            SqlConnection objSqlCon = null;
            try
            {
                ClearErrors();
                SqlParameter[] spars = new SqlParameter[2];
                // Param comes from the static import of ClsSQLHelper.
                spars[0] = Param("@UserId", SqlDbType.Int, SUserId);
                spars[1] = Param("@RoleId", SqlDbType.Int, SRoleId);
                objSqlCon = objSql.OpenDatabaseConnection();
                DataTable dt = new DataTable();
                // DataTable.Load reads all rows from the reader here, before finally closes the
                // connection, so the returned table does not depend on that connection.
                dt.Load(objSql.ExecuteReader(objSqlCon, CommandType.StoredProcedure, "spGetNotificationDetails", spars));
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetNotificationDetails:- " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(objSqlCon);
            }
        }

        public int GetNotiCount(int vUserId)
        {
            try
            {
                ClearErrors();
                object vResult = objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spGetNotificationCount",
                    new SqlParameter[] { Param("@UserId", SqlDbType.Int, vUserId) });
                // A missing or NULL count is reported as 0, the same value as a failed call.
                return (vResult == null || vResult == DBNull.Value) ? 0 : Convert.ToInt32(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetNotiCount:- " + ex.Message;
                return 0;
            }
        }

        public bool DismissNoty(int NotificationId)
        {
            return NonQuery("spDismissNotification", new SqlParameter[] { Param("@NotificationId", SqlDbType.Int, NotificationId) }, "DismissNoty");
        }

        public bool DismissAllNotifications(int SUserId)
        {
            return NonQuery("spDismissAllNotifications", new SqlParameter[] { Param("@UserId", SqlDbType.Int, SUserId) }, "DismissAllNotifications");
        }

        public bool SetNotificationReadFlag(int NotificationId)
        {
            return NonQuery("spSetNotificationReadFlag", new SqlParameter[] { Param("@NotificationId", SqlDbType.Int, NotificationId) }, "SetNotificationReadFlag");
        }
    }
}
