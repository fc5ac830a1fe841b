/*
 * Reads attendance rows from stored procedures and turns them into JSON text, and writes or
 * approves attendance records from mobile input. The read methods load a table through LoadTable,
 * shape each row into a dictionary with TimeText and HHmm, sum the minutes into a total, and
 * export the whole with Jayrock. The save path parses loose JSON into shift objects, reads their
 * fields with Field, IntField and TimeField, and saves each shift with a separate scalar call.
 * Every public method clears the error fields first and, on failure, sets ErrorFlag and ErrorLog
 * and answers an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Core;
using Jayrock.Json;
using Jayrock.Json.Conversion;
using static Core.ClsSQLHelper;

namespace Attendance
{
    public class Att
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        /// <summary>
        /// Formats are tried in order by ParseDate; the time-only entries yield the current day,
        /// which TimeField then replaces with the attendance date.
        /// </summary>
        static readonly string[] DateFormats = { "dd-MM-yyyy", "yyyy-MM-dd", "dd/MM/yyyy", "yyyy/MM/dd", "dd-MM-yyyy HH:mm", "yyyy-MM-dd HH:mm",
            "dd/MM/yyyy HH:mm", "yyyy/MM/dd HH:mm", "dd-MM-yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "HH:mm", "HH:mm:ss" };

        public Att(int SAccountId)
        {
            vAccountId = SAccountId;
            objSql = new ClsSQLHelper(SAccountId);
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
        /// Each call opens and closes its own connection inside ExecuteDataTable.
        /// </summary>
        DataTable LoadTable(string SPName, SqlParameter[] spars)
        {
            return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPName, spars);
        }

        /// <summary>
        /// Rounds to whole minutes, then splits into hours and minutes with no wrap at a day: 135
        /// gives "02:15" and 1500 gives "25:00". Convert.ToInt32 rounds halves to even, so 90.5
        /// becomes 90.
        /// </summary>
        static string HHmm(double vMinutes)
        {
            int vMin = Convert.ToInt32(vMinutes);
            return (vMin / 60).ToString("00") + ":" + (vMin % 60).ToString("00");
        }

        static string TimeText(object vTime)
        {
            // DBNull becomes an empty string; otherwise only the time of day is kept and the date
            // part is dropped.
            return vTime == DBNull.Value ? "" : Convert.ToDateTime(vTime).ToString("HH:mm");
        }

        public string GetEmpDailyHourJson(DateTime FromDate, int BranchId, int EmpId, int Limit, string Mode, string vSearch, string vOrderCol, int vStatus, int SUserId)
        {
            try
            {
                ClearErrors();
                // Parameter names differ from the argument names: EmpId is sent as @LastEmpId and
                // Limit as @vLimit.
                DataTable dt = LoadTable("spAttGetEmpDailyHours", new SqlParameter[] {
                    Param("@AttDate", SqlDbType.DateTime, FromDate), Param("@BranchId", SqlDbType.Int, BranchId),
                    Param("@LastEmpId", SqlDbType.Int, EmpId), Param("@vLimit", SqlDbType.Int, Limit),
                    Param("@Mode", SqlDbType.NVarChar, Mode), Param("@Search", SqlDbType.NVarChar, vSearch),
                    Param("@OrderCol", SqlDbType.NVarChar, vOrderCol), Param("@Status", SqlDbType.Int, vStatus),
                    Param("@UserId", SqlDbType.Int, SUserId) });
                List<Dictionary<string, object>> EmpList = new List<Dictionary<string, object>>();
                double vTotalMinutes = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    double vMinutes = Convert.ToDouble(dr["TotalMinutes"]);
                    // The unrounded minutes are summed, so TotalHours can differ from the sum of
                    // the rows: two rows of 30.4 each show "00:30", while the total of 60.8 shows
                    // "01:01".
                    vTotalMinutes += vMinutes;
                    Dictionary<string, object> dicEmp = new Dictionary<string, object>();
                    dicEmp.Add("EmpId", Convert.ToString(dr["EmpId"]));
                    dicEmp.Add("EmpCode", Convert.ToString(dr["EmpCode"]));
                    dicEmp.Add("EmpName", Convert.ToString(dr["EmpName"]));
                    dicEmp.Add("BranchId", Convert.ToString(dr["BranchId"]));
                    dicEmp.Add("BranchName", Convert.ToString(dr["BranchName"]));
                    dicEmp.Add("InTime", TimeText(dr["InTime"]));
                    dicEmp.Add("OutTime", TimeText(dr["OutTime"]));
                    dicEmp.Add("Hours", HHmm(vMinutes));
                    dicEmp.Add("AttStatus", Convert.ToString(dr["AttStatus"]));
                    EmpList.Add(dicEmp);
                }
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                retValue.Add("Date", FromDate.ToString("dd-MM-yyyy"));
                retValue.Add("TotalHours", HHmm(vTotalMinutes));
                retValue.Add("Employees", EmpList);
                // With no rows, the answer still carries Date, TotalHours "00:00" and an empty
                // Employees list.
                return JsonConvert.ExportToString(retValue);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpDailyHourJson:- " + ex.Message;
                return string.Empty;
            }
        }

        public string MyAttendanceJson(int SUserId, DateTime FromDate, DateTime ToDate)
        {
            try
            {
                ClearErrors();
                // SUserId is sent as the employee id @EmpId.
                DataTable dt = LoadTable("spAttGetMyAttendance", new SqlParameter[] {
                    Param("@EmpId", SqlDbType.Int, SUserId), Param("@FromDate", SqlDbType.DateTime, FromDate),
                    Param("@ToDate", SqlDbType.DateTime, ToDate) });
                List<Dictionary<string, object>> AttList = new List<Dictionary<string, object>>();
                double vTotalMinutes = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    double vMinutes = Convert.ToDouble(dr["TotalMinutes"]);
                    vTotalMinutes += vMinutes;
                    Dictionary<string, object> dicAtt = new Dictionary<string, object>();
                    dicAtt.Add("AttRegId", Convert.ToString(dr["AttRegId"]));
                    // AttDate must not be DBNull: Convert.ToDateTime would throw and the whole
                    // call would answer an empty string.
                    dicAtt.Add("Date", Convert.ToDateTime(dr["AttDate"]).ToString("dd-MM-yyyy"));
                    dicAtt.Add("InTime", TimeText(dr["InTime"]));
                    dicAtt.Add("OutTime", TimeText(dr["OutTime"]));
                    dicAtt.Add("Hours", HHmm(vMinutes));
                    dicAtt.Add("AttStatus", Convert.ToString(dr["AttStatus"]));
                    dicAtt.Add("ApproveStatus", Convert.ToString(dr["ApproveStatus"]));
                    dicAtt.Add("BranchId", Convert.ToString(dr["BranchId"]));
                    dicAtt.Add("BranchName", Convert.ToString(dr["BranchName"]));
                    dicAtt.Add("ShiftId", Convert.ToString(dr["ShiftId"]));
                    dicAtt.Add("JobRoleId", Convert.ToString(dr["JobRoleId"]));
                    dicAtt.Add("JobRoleName", Convert.ToString(dr["JobRoleName"]));
                    AttList.Add(dicAtt);
                }
                Dictionary<string, object> retValue = new Dictionary<string, object>();
                retValue.Add("FromDate", FromDate.ToString("dd-MM-yyyy"));
                retValue.Add("ToDate", ToDate.ToString("dd-MM-yyyy"));
                retValue.Add("TotalHours", HHmm(vTotalMinutes));
                retValue.Add("Attendance", AttList);
                return JsonConvert.ExportToString(retValue);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "MyAttendanceJson:- " + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// A boxed DateTime passes through unchanged. Text is tried against DateFormats first, then
        /// DateTime.Parse with the invariant culture, which throws on failure; null converts to ""
        /// and so also throws.
        /// </summary>
        static DateTime ParseDate(object vValue)
        {
            if (vValue is DateTime)
                return (DateTime)vValue;
            string vText = Convert.ToString(vValue);
            DateTime vDate;
            if (DateTime.TryParseExact(vText, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out vDate))
                return vDate;
            return DateTime.Parse(vText, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Answers null for an absent key, letting the callers below treat missing and empty alike.
        /// </summary>
        static object Field(JsonObject vShift, string vName)
        {
            return vShift.Contains(vName) ? vShift[vName] : null;
        }

        static int IntField(JsonObject vShift, string vName, int vDefault)
        {
            object vValue = Field(vShift, vName);
            // Missing or empty gives the default. Any other text must be an integer, or
            // Convert.ToInt32 throws and the whole save fails.
            return (vValue == null || Convert.ToString(vValue) == "") ? vDefault : Convert.ToInt32(vValue);
        }

        /// <summary>
        /// Missing or empty gives DBNull, sent as NULL. Text of at most eight characters, such as
        /// "09:30" or "09:30:00", is taken as a time only and moved onto the attendance date.
        /// Longer text in a form such as dd-MM-yyyy HH:mm keeps its own day.
        /// </summary>
        static object TimeField(JsonObject vShift, string vName, DateTime vAttDate)
        {
            object vValue = Field(vShift, vName);
            if (vValue == null || Convert.ToString(vValue) == "")
                return DBNull.Value;
            DateTime vTime = ParseDate(vValue);
            if (Convert.ToString(vValue).Length <= 8)
                vTime = vAttDate.Date + vTime.TimeOfDay;
            return vTime;
        }

        // Shift: one shift or a list of shifts {EmpId, Date, BranchId, ShiftId, JobRoleId, InTime, OutTime}; answers the saved AttRegIds.
        public string SaveAttendanceWithShiftJBForMobile(object Shift, int SUserId, int SRoleId)
        {
            try
            {
                ClearErrors();
                object vParsed = Shift;
                // Input already parsed by Jayrock is used as is; anything else is turned into text
                // and imported, so a JSON string and a JsonObject both work.
                if (!(Shift is JsonObject) && !(Shift is JsonArray))
                    vParsed = JsonConvert.Import<object>(Convert.ToString(Shift));
                List<JsonObject> listShift = new List<JsonObject>();
                if (vParsed is JsonArray)
                {
                    // Each array item must be an object; any other item throws an
                    // InvalidCastException before any shift is saved.
                    foreach (object item in (JsonArray)vParsed)
                        listShift.Add((JsonObject)item);
                }
                else
                    listShift.Add((JsonObject)vParsed);

                List<string> listAttRegId = new List<string>();
                foreach (JsonObject vShift in listShift)
                {
                    // A missing or unreadable Date throws here and fails the call.
                    DateTime vAttDate = ParseDate(Field(vShift, "Date")).Date;
                    object vInTime = TimeField(vShift, "InTime", vAttDate);
                    object vOutTime = TimeField(vShift, "OutTime", vAttDate);
                    // An out time earlier than the in time is taken as past midnight: in 22:00 and
                    // out 06:00 makes out 06:00 on the next day. This is checked only when both
                    // times are present.
                    if (vInTime is DateTime && vOutTime is DateTime && (DateTime)vOutTime < (DateTime)vInTime)
                        vOutTime = ((DateTime)vOutTime).AddDays(1);
                    // Each shift is saved on its own connection with no shared transaction, so
                    // shifts saved before a failing one stay saved while the call answers an empty
                    // string. EmpId defaults to the calling user; BranchId, ShiftId and JobRoleId
                    // default to 0.
                    object vAttRegId = objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spAttSaveAttendanceWithShiftJB", new SqlParameter[] {
                        Param("@EmpId", SqlDbType.Int, IntField(vShift, "EmpId", SUserId)),
                        Param("@BranchId", SqlDbType.Int, IntField(vShift, "BranchId", 0)),
                        Param("@AttDate", SqlDbType.DateTime, vAttDate),
                        Param("@ShiftId", SqlDbType.Int, IntField(vShift, "ShiftId", 0)),
                        Param("@JobRoleId", SqlDbType.Int, IntField(vShift, "JobRoleId", 0)),
                        Param("@InTime", SqlDbType.DateTime, vInTime),
                        Param("@OutTime", SqlDbType.DateTime, vOutTime),
                        Param("@UserId", SqlDbType.Int, SUserId) });
                    // A null or DBNull scalar converts to "", which leaves an empty slot in the
                    // list, such as "12,,14".
                    listAttRegId.Add(Convert.ToString(vAttRegId));
                }
                // An empty array also answers "", with ErrorFlag false, so only ErrorFlag tells
                // this case from a failure.
                return string.Join(",", listAttRegId.ToArray());
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "SaveAttendanceWithShiftJBForMobile:- " + ex.Message;
                return string.Empty;
            }
        }

        public string ActionLiveAttendanceApproveInManualAttendance(int EmpId, int SUserId, object AttRegId, int vUserId, int vManualFlag, int Status)
        {
            try
            {
                ClearErrors();
                // SUserId is sent as @ActionBy and vUserId as @UserId. AttRegId passes through
                // Convert.ToInt32, so null becomes 0 and non-numeric text fails the call.
                object vResult = objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spAttApproveLiveAttendance", new SqlParameter[] {
                    Param("@EmpId", SqlDbType.Int, EmpId), Param("@ActionBy", SqlDbType.Int, SUserId),
                    Param("@AttRegId", SqlDbType.Int, Convert.ToInt32(AttRegId)), Param("@UserId", SqlDbType.Int, vUserId),
                    Param("@ManualFlag", SqlDbType.Int, vManualFlag), Param("@Status", SqlDbType.Int, Status) });
                // A null or DBNull result also gives "", so ErrorFlag is what marks a failure.
                return Convert.ToString(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "ActionLiveAttendanceApproveInManualAttendance:- " + ex.Message;
                return string.Empty;
            }
        }
    }
}
