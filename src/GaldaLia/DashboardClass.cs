/*
 * Builds JSON strings for dashboard widgets: the widget layout of one employee with the date range
 * of each widget, a column chart of a branch's attendance counts for a day, and a pie chart of one
 * employee's present, absent and holiday counts. Each public builder creates its data-access
 * objects on every call, puts the rows into nested dictionaries and lists, and serializes them
 * with Jayrock through giveJson. The helpers GetStartDateOfWeek and GetWidgetSettings signal
 * failure by returning "InvalidDay" or null and setting vErrorLog, and their callers turn that
 * into an exception. The public builders catch exceptions, log them through ObjError and return a
 * small JSON error object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Security;
using System.Web;
using System.ServiceModel;


using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace GaldaLia
{
    public class DashboardClass
    {
        #region Variables
        private bool vErrorFlag = false;
        /// <summary>
        /// This stays null until ClearErrors or a failing helper assigns it, so callers can see a
        /// null log before any error has happened.
        /// </summary>
        private string vErrorLog;

        private int cAccountId = 0;
        #endregion
        #region PROPERTIES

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
        #endregion

        /// <summary>
        /// These fields are reassigned by the methods that use them, so they only hold the objects
        /// from the latest call.
        /// </summary>
        private SystemParameter.SystemParam objSysParm = null;
        private Common.clsComman objCommon = null;
        private Organization.Branch ObjBranch = null;
        DashBoards.DashBoard objDashBoard = null;
        CreateJsonDataHelper objdatahelper = null;
        public DashboardClass(int AccountId)
        {
            cAccountId = AccountId;
            // The JSON helper is created once per instance for the account id passed to the
            // constructor.
            objdatahelper = new CreateJsonDataHelper(AccountId);
        }
        /// <summary>
        /// The catch blocks use this to log failures, passing the method name, the message and the
        /// account id.
        /// </summary>
        ErrorHandler.ErrorHandlerClass ObjError = new ErrorHandler.ErrorHandlerClass();

        /// <summary>
        /// Returns a JSON object with three members: TotalRows, WidgetSetting (one entry per widget
        /// row holding WidgetNo and WidgetProperties) and WGInfoList (widget names mapped to widget
        /// ids).
        /// </summary>
        public string GetEmpDashBoardInfo(int vAccountId, int vUserId)
        {
            try
            {
                objDashBoard = new DashBoards.DashBoard(vAccountId);
                
                string IsAttendanceOverview = "0";
                int vTotRows = 0;
                DataTable dtbl = objDashBoard.GetEmployeeDashBoardInfo(vUserId);
                // A null table is how DashBoard reports a failed query, so its own ErrorLog
                // becomes the message of the exception.
                if (dtbl == null)
                {
                    throw new Exception(objDashBoard.ErrorLog);
                }
                int vMaxRows = 0;
                Dictionary<string, object> Dictionary;
                Dictionary<string, object> Param;
                List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                string vStartDate = GetStartDateOfWeek(vAccountId);
                // GetStartDateOfWeek has already logged the failure and filled vErrorLog, and that
                // text is rethrown here to reach the catch block.
                if (vStartDate == "InvalidDay")
                {
                    throw new Exception(vErrorLog);
                }
                // Convert.ToDateTime parses the stored week start with the current culture. This
                // date is the anchor for the relative ranges worked out below.
                DateTime vWeekStartDate = Convert.ToDateTime(vStartDate);
                Dictionary<string, object> WGList = new Dictionary<string, object>();
                // vMaxRows and IsAttendanceOverview are collected across all rows. They are only
                // used after the loop, to size the grid.
                foreach (DataRow dr in dtbl.Rows)
                {
                    Param = new Dictionary<string, object>();
                    Dictionary = new Dictionary<string, object>();


                    Dictionary.Add("WidgetNo", Convert.ToInt32(dr["Wg_Id"]));
                    // Tiles is read as "block,count,start"; for example "3,2,1" means block 3, 2
                    // tiles, start position 1. Setting is read as "refresh seconds,branch
                    // id,period type". Fewer than three parts in either string throws, which sends
                    // the whole call to the catch block.
                    string[] tiles = dr["Tiles"].ToString().Split(',');
                    string[] settings = dr["Setting"].ToString().Split(',');
                    int DatePeriodType = Convert.ToInt32(settings[2]);
                    int vBlockNo = Convert.ToInt32(tiles[0]);
                    int vNoOfTiles = Convert.ToInt32(tiles[1]);
                    int vStartPos = Convert.ToInt32(tiles[2]);
                    // The highest block number seen decides TotalRows after the loop.
                    if (vBlockNo > vMaxRows)
                    {
                        vMaxRows = vBlockNo;
                    }
                    // Widget names are dictionary keys here, so two rows with the same name throw
                    // on Add and the whole call fails.
                    WGList.Add(dr["Name"].ToString(), Convert.ToInt32(dr["Wg_Id"]));

                    Param.Add("BlockNo", vBlockNo);
                    Param.Add("NoOfTiles", vNoOfTiles);
                    Param.Add("StartPosition", vStartPos);
                    Param.Add("Title", dr["Name"]);
                    Param.Add("Type", dr["Type"]);
                    // The refresh setting is turned from seconds into milliseconds, so 60 becomes
                    // 60000.
                    Param.Add("RefRate", Convert.ToInt32(settings[0]) * 1000);
                    // This is the server's local time at the moment the layout is built.
                    Param.Add("LastRef", System.DateTime.Now);
                    Param.Add("Show", "1");

                    // The widget name, matched exactly and with case, picks PeriodType and the
                    // date range. The ranges are counted in days from the week start.
                    if (dr["Name"].ToString() == "4 Weekly Hours")
                    {
                        Param.Add("PeriodType", "month");
                        // Period type 1 gives days -21 to +6, which is the four weeks ending with
                        // the current week. Any value other than 1 or 2 adds no FromDate or ToDate
                        // for this widget.
                        if (DatePeriodType == 1)
                        {
                            Param.Add("FromDate", vWeekStartDate.AddDays(-21).ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(+6).ToString("dd-MM-yyyy")));

                        }
                        else if (DatePeriodType == 2)
                        {

                            // Period type 2 starts one calendar month before the week start and
                            // runs 27 days on from there, so it also covers 28 days.
                            Param.Add("FromDate", vWeekStartDate.AddMonths(-1).ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddMonths(-1).AddDays(+27).ToString("dd-MM-yyyy")));
                        }
                    }
                    else if (dr["Name"].ToString() == "Notification")
                    {
                        Param.Add("FromDate", "");
                        Param.Add("ToDate", "");
                        Param.Add("PeriodType", "noti");
                    }
                    else if (dr["Name"].ToString() == "Passport Expiry" || dr["Name"].ToString() == "Visa Expiry" || dr["Name"].ToString() == "Birthday Notification")
                    {
                        Param.Add("FromDate", "");
                        Param.Add("ToDate", "");
                        Param.Add("PeriodType", "");
                    }
                    else if (dr["Name"].ToString() == "Attendance Status")
                    {
                        // The day range is today to today, taken from the server clock.
                        Param.Add("PeriodType", "day");
                        Param.Add("FromDate", System.DateTime.Now.ToString("dd-MM-yyyy"));
                        Param.Add("ToDate", System.DateTime.Now.ToString("dd-MM-yyyy"));
                    }
                    else if (dr["Name"].ToString() == "My Attendance")
                    {
                        Param.Add("PeriodType", "both");
                        // Type 1 is the current week (days 0 to +6), type 2 is the four weeks
                        // ending with it (days -21 to +6), and any other value sends empty
                        // strings.
                        if (DatePeriodType == 1)
                        {
                            Param.Add("FromDate", vWeekStartDate.ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(+6).ToString("dd-MM-yyyy")));

                        }
                        else if (DatePeriodType == 2)
                        {

                            Param.Add("FromDate", vWeekStartDate.AddDays(-21).ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(+6).ToString("dd-MM-yyyy")));
                        }
                        else
                        {
                            Param.Add("FromDate", "");
                            Param.Add("ToDate", "");
                        }
                    }
                    else if (dr["Name"].ToString() == "Quick Reports")
                    {
                        Param.Add("FromDate", "");
                        Param.Add("ToDate", "");
                        Param.Add("PeriodType", "qckrpt");
                    }
                    else if (dr["Name"].ToString() == "Quick Task")
                    {
                        Param.Add("FromDate", ""); Param.Add("ToDate", "");
                        Param.Add("PeriodType", "qcktask");
                    }
                    else if (dr["Name"].ToString() == "Recent Task")
                    {
                        Param.Add("FromDate", ""); Param.Add("ToDate", "");
                        Param.Add("PeriodType", "rcnttask");
                    }
                    else if (dr["Name"].ToString() == "In Time Analysis")
                    {
                        // The ranges match My Attendance, but an unmatched period type here adds
                        // no FromDate or ToDate key at all.
                        Param.Add("PeriodType", "both");
                        if (DatePeriodType == 1)
                        {
                            Param.Add("FromDate", vWeekStartDate.ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(+6).ToString("dd-MM-yyyy")));

                        }
                        else if (DatePeriodType == 2)
                        {

                            Param.Add("FromDate", vWeekStartDate.AddDays(-21).ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(+6).ToString("dd-MM-yyyy")));
                        }
                    }
                    else if (dr["Name"].ToString() == "Attendance Overview")
                    {
                        Param.Add("FromDate", "");
                        Param.Add("ToDate", "");
                        Param.Add("PeriodType", "PT");
                        // Having this widget can add an extra row to TotalRows after the loop.
                        IsAttendanceOverview = "1";
                    }
                    else if (dr["Name"].ToString() == "Live Attendance" || dr["Name"].ToString() == "Live AttendanceWTD")
                    {
                        Param.Add("PeriodType", "PT");
                        Param.Add("FromDate", System.DateTime.Now.ToString("dd-MM-yyyy"));
                        Param.Add("ToDate", System.DateTime.Now.ToString("dd-MM-yyyy"));
                    }
                    else
                    {
                        // Any name not matched above is a weekly widget. Type 1 is the current
                        // week (days 0 to +6) and type 2 is the previous week (days -7 to -1).
                        Param.Add("PeriodType", "week");
                        if (DatePeriodType == 1)
                        {
                            Param.Add("FromDate", vWeekStartDate.ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(+6).ToString("dd-MM-yyyy")));
                        }
                        else if (DatePeriodType == 2)
                        {
                            Param.Add("FromDate", vWeekStartDate.AddDays(-7).ToString("dd-MM-yyyy"));
                            Param.Add("ToDate", (vWeekStartDate.AddDays(-1).ToString("dd-MM-yyyy")));
                        }
                        else
                        {
                            Param.Add("FromDate", "");
                            Param.Add("ToDate", "");
                        }
                    }

                    // A new Branch object and a branch query are made for every widget row.
                    ObjBranch = new Organization.Branch(vAccountId);
                    int vBranchId = Convert.ToInt32(settings[1]);
                    string vBranchName = "";
                    DataTable tblBranch = ObjBranch.GetBranchNameByBranchId(vBranchId);
                    // The name is filled in only when the branch id is not 0 and the lookup
                    // returned at least one row. A branch id of 0 always gives an empty name.
                    if (vBranchId != 0 && tblBranch != null && tblBranch.Rows.Count != 0)
                    {
                        vBranchName = ObjBranch.GetBranchNameByBranchId(vBranchId).Rows[0]["BranchName"].ToString();
                    }

                    Param.Add("BranchId", vBranchId.ToString());
                    Param.Add("BranchName", vBranchName);

                    Param.Add("DatePeriodSelection", DatePeriodType);
                    Dictionary.Add("WidgetProperties", Param);


                    list.Add(Dictionary);
                }

                if (IsAttendanceOverview == "1")
                {
                    // TotalRows is half the highest block number, rounded up, plus one when an
                    // Attendance Overview widget exists and that highest block number is even. For
                    // example, a max of 3 gives 2 rows. A max of 4 gives 2 rows, or 3 with the
                    // overview.
                    if (vMaxRows % 2 == 0)
                    {
                        vTotRows = 1;
                    }
                }
                int vTotalRows = (vMaxRows + 1) / 2;
                vTotalRows = vTotalRows + vTotRows;
                Dictionary<string, object> RootObjectList = new Dictionary<string, object>();
                RootObjectList.Add("TotalRows", vTotalRows);
                RootObjectList.Add("WidgetSetting", list);
                RootObjectList.Add("WGInfoList", WGList);
                string json = giveJson(RootObjectList);

                return json;
            }
            catch (Exception ex)
            {
                // On failure the caller gets {"vResult":"UnSuccess","vPath":<message>} in place of
                // the layout.
                ObjError.GetErrorMessage("GetEmpDashBoardInfo :- " + ex.Message, vAccountId.ToString());
                Dictionary<string, string> list = new Dictionary<string, string>();
                list.Add("vResult", "UnSuccess");
                list.Add("vPath", ex.Message);
                return giveJson(list);
            }
        }

        /// <summary>
        /// Returns the week-start string from the account's system parameters. On any failure,
        /// including one in the constructor, it sets vErrorFlag and vErrorLog, logs the error and
        /// returns the sentinel "InvalidDay".
        /// </summary>
        public string GetStartDateOfWeek(int vAccountId)
        {
            try
            {
                objSysParm = new SystemParameter.SystemParam(vAccountId);
                string vResult = objSysParm.GetStartDateOfWeek();
                if (vResult == "InvalidDay")
                {
                    throw new Exception(objSysParm.ErrorLog);
                }
                return vResult;
            }
            catch (Exception ex)
            {

                vErrorFlag = true;
                vErrorLog = "GetStartDateOfWeek :" + ex.Message;
                ObjError.GetErrorMessage("GetStartDateOfWeek:- " + ex.Message, vAccountId.ToString());
                return "InvalidDay";
            }
        }

        /// <summary>
        /// Builds a column chart of the InBranch, Scheduled, Present and Absent counts for one
        /// branch and date, with a header and footer taken from the widget's master record.
        /// </summary>
        public string GenerateWeeklyAttendanceChart(int vAccountId, DateTime vFromDate, int vBranchId, int WGId)
        {
            try
            {
                objCommon = new Common.clsComman(vAccountId);
                DataTable dtbl = null;
                string vTimeZone = objCommon.GetTimeZoneUsingBranchId(vBranchId);
                // An empty time zone stops the chart. The message is objCommon's error log when it
                // flagged an error, otherwise a fixed text.
                if (vTimeZone == string.Empty)
                {
                    if (objCommon.ErrorFlag)
                    {
                        throw new Exception(objCommon.ErrorLog);
                    }
                    throw new Exception("No Timezone Available");
                }

                objDashBoard = new DashBoards.DashBoard(vAccountId);

                dtbl = objDashBoard.GetLASettingsByDate(vBranchId, vFromDate);
                if (dtbl == null)
                {
                    // This exception has no message of its own, so vPath in the error JSON holds
                    // the default exception text.
                    throw new Exception();
                }
                Dictionary<string, object> finalListToClient = new Dictionary<string, object>();
                List<Dictionary<string, object>> colCharts = new List<Dictionary<string, object>>();
                Dictionary<string, object> ColumnChart = new Dictionary<string, object>();
                List<Dictionary<string, object>> dataPoints = new List<Dictionary<string, object>>();

                Dictionary<string, object> WGSetting = new Dictionary<string, object>();
                WGSetting = GetWidgetSettings(vAccountId, WGId);
                if (WGSetting == null)
                {
                    // GetWidgetSettings returns null on failure and leaves the reason in
                    // vErrorLog, which is rethrown here.
                    throw new Exception(vErrorLog);
                }

                Dictionary<string, object> Present = null;
                Dictionary<string, object> Absent = null;
                Dictionary<string, object> InBranch = null;
                Dictionary<string, object> WGFooter = new Dictionary<string, object>();

                long vInBranchCount = 0;
                long vScheduled = 0;
                long vPresent = 0;
                long vAbsent = 0;
                // With no rows, dataPoints stays empty and every count stays 0, but the header and
                // footer are still sent with those zeros.
                if (dtbl.Rows.Count > 0)
                {
                    InBranch = new Dictionary<string, object>();
                    Present = new Dictionary<string, object>();
                    Absent = new Dictionary<string, object>();
                    Dictionary<string, object> Schedule = new Dictionary<string, object>();

                    // Only the first row is read, and any further rows are ignored.
                    vInBranchCount = Convert.ToInt64(dtbl.Rows[0]["InBranch"]);
                    vScheduled = Convert.ToInt64(dtbl.Rows[0]["Scheduled"]);
                    vPresent = Convert.ToInt64(dtbl.Rows[0]["Present"]);
                    vAbsent = Convert.ToInt64(dtbl.Rows[0]["Absent"]);

                    InBranch.Add("label", "");
                    InBranch.Add("color", "#14b9d5");
                    InBranch.Add("y", vInBranchCount);

                    Schedule.Add("label", "");
                    Schedule.Add("color", "#606d7e");
                    Schedule.Add("y", vScheduled);

                    Present.Add("label", "");
                    Present.Add("color", "#1fbba6");
                    Present.Add("y", vPresent);

                    Absent.Add("label", "");
                    Absent.Add("color", "#ee7936");
                    Absent.Add("y", vAbsent);

                    // The order of insertion sets the order of the bars: Absent, Present,
                    // Scheduled, then InBranch.
                    dataPoints.Add(Absent);
                    dataPoints.Add(Present);
                    dataPoints.Add(Schedule);
                    dataPoints.Add(InBranch);
                }
                string ClickData =  "function(e){alert(dataSeries Event => Type : e.dataSeries.type , dataPoint { x: e.dataPoint.x  , y:  e.dataPoint.y  });}," ;

                // The click handler text is stored as an ordinary string value, so the JSON
                // carries it as a string.
                ColumnChart.Add("click", ClickData);
                // The chart type comes from the Type column of the widget master record.
                ColumnChart.Add("type", WGSetting["Type"].ToString());
                ColumnChart.Add("toolTipContent", "Employees : {y}");
                ColumnChart.Add("color", "#14b9d5");
                ColumnChart.Add("gridThickness", 0);
                ColumnChart.Add("dataPoints", dataPoints);
                colCharts.Add(ColumnChart);

                WGFooter.Add("FooterFor", WGSetting["Title"]);
                WGFooter.Add("InBranch", vInBranchCount);
                WGFooter.Add("Scheduled", vScheduled);
                WGFooter.Add("Present", vPresent);
                WGFooter.Add("Absent", vAbsent);

                Dictionary<string, object> WGHeader = new Dictionary<string, object>();
                WGHeader.Add("Title", WGSetting["Title"]);
                // The branch name is empty when no settings row exists for the date.
                WGHeader.Add("BranchName", dtbl.Rows.Count > 0 ? Convert.ToString(dtbl.Rows[0]["BranchName"]) : "");
                // The period label is "Today - " followed by vFromDate as a two-digit day and a
                // short month name.
                WGHeader.Add("Period", "Today - " + vFromDate.ToString("dd MMM"));

                finalListToClient.Add("WGHeader", WGHeader);
                finalListToClient.Add("data", colCharts);
                finalListToClient.Add("WGFooter", WGFooter);

                string json = giveJson(finalListToClient);
                return (json);
            }
            catch (Exception ex)
            {
                ObjError.GetErrorMessage("GenerateWeeklyAttendanceChart :- " + ex.Message, vAccountId.ToString());
                Dictionary<string, string> list = new Dictionary<string, string>();
                list.Add("vResult", "UnSuccess");
                list.Add("vPath", ex.Message);
                return giveJson(list);
            }
        }

        /// <summary>
        /// Reads the widget master record and returns its Name as Title, No_Of_Tiles and Type. On a
        /// failed or empty lookup it sets vErrorFlag and vErrorLog and returns null.
        /// </summary>
        private Dictionary<string, object> GetWidgetSettings(int vAccountId, int vWidgetId)
        {
            try
            {
                objDashBoard = new DashBoards.DashBoard(vAccountId);

                DataTable dt = objDashBoard.GetWidgetMasterInfo(vWidgetId);

                if (dt == null || dt.Rows.Count == 0)
                {
                    // An empty result and a null result take the same path, so the message is
                    // whatever DashBoard left in its ErrorLog, which may be blank for an empty
                    // table.
                    throw new Exception(objDashBoard.ErrorLog);
                }
                Dictionary<string, object> Dictionary = new Dictionary<string, object>();
                Dictionary.Add("Title", dt.Rows[0]["Name"]);
                Dictionary.Add("NoOfTiles", dt.Rows[0]["No_Of_Tiles"]);
                Dictionary.Add("Type", dt.Rows[0]["Type"]);
                return Dictionary;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetWidgetSettings :" + ex.Message;
                return null;
            }

        }

        /// <summary>
        /// Builds a pie chart of one employee's present, absent and holiday counts over a date
        /// range, with a footer holding the counts and the employee's name and designation.
        /// </summary>
        public string GenerateEmpAttPieChart(int vAccountId, int vuserId, DateTime vFromDate, DateTime vToDate, int WGId)
        {
            try
            {
                objCommon = new Common.clsComman(vAccountId);
                Dictionary<string, object> RootObjectList = new Dictionary<string, object>();
                Dictionary<string, object> Dictionary = new Dictionary<string, object>();
                List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
                List<Dictionary<string, object>> dataPoints = new List<Dictionary<string, object>>();

                Dictionary<string, object> Param = null;

                Dictionary<string, object> WGSetting = new Dictionary<string, object>();
                WGSetting = GetWidgetSettings(vAccountId, WGId);
                if (WGSetting == null)
                {
                    throw new Exception(vErrorLog);
                }
                objDashBoard = new DashBoards.DashBoard(vAccountId);

                // The counts arrive as one comma-separated string read as
                // "present,absent,holiday", for example "10,2,1". Fewer than three parts or a
                // non-numeric part throws when indexed or converted below.
                string[] vResult = objDashBoard.GetEmpAttendDetailsCount(vuserId, vFromDate, vToDate).Split(',');

                Employees.Employee objEmp = new Employees.Employee(vAccountId);
                string vEmpJson = objEmp.GetEmpDetails(vuserId);

                // The employee details come back as JSON text and are parsed with Jayrock, then
                // read by key. A missing key gives an empty string through Convert.ToString.
                JsonObject objEmpJson = JsonConvert.Import<JsonObject>(vEmpJson);

                string vUserName = Convert.ToString(objEmpJson["EmpName"]);
                string vDesId = Convert.ToString(objEmpJson["DesId"]);
                string vDesName = Convert.ToString(objEmpJson["DesName"]);
                string vImgPath = Convert.ToString(objEmpJson["EmpImg"]);
                // The image path is cleared when no file exists at that path on the server.
                if (File.Exists(vImgPath) == false)
                    vImgPath = "";

                // Categories with a count of 0 get no slice, so the pie shows only non-zero
                // categories. The footer still reports all three counts.
                if (Convert.ToInt32(vResult[0]) != 0)
                {
                    Param = new Dictionary<string, object>();
                    Param.Add("label", "Present");
                    Param.Add("y", Convert.ToInt32(vResult[0]));
                    Param.Add("color", "#2cd4b3");
                    dataPoints.Add(Param);
                }
                if (Convert.ToInt32(vResult[1]) != 0)
                {
                    Param = new Dictionary<string, object>();
                    Param.Add("label", "Absent");
                    Param.Add("y", Convert.ToInt32(vResult[1]));
                    Param.Add("color", "#ff6448");
                    dataPoints.Add(Param);
                }
                if (Convert.ToInt32(vResult[2]) != 0)
                {
                    Param = new Dictionary<string, object>();
                    Param.Add("label", "Holiday");
                    Param.Add("y", Convert.ToInt32(vResult[2]));
                    Param.Add("color", "#6695ed");
                    dataPoints.Add(Param);
                }

                Dictionary = new Dictionary<string, object>();
                Dictionary.Add("type", WGSetting["Type"].ToString());
                Dictionary.Add("indexLabel", " {y}");
                Dictionary.Add("indexLabelPlacement", "outside");
                Dictionary.Add("indexLabelFontSize", 15);
                Dictionary.Add("indexLabelFontWeight", "bold");
                Dictionary.Add("toolTipContent", "{y} %");
                Dictionary.Add("startAngle", "180");
                Dictionary.Add("dataPoints", dataPoints);
                list.Add(Dictionary);

                Dictionary<string, object> WidgetHeader = new Dictionary<string, object>();
                WidgetHeader.Add("Title", WGSetting["Title"]);
                WidgetHeader.Add("ImgSetting", "");
                WidgetHeader.Add("ImgClose", "");

                Dictionary<string, object> Footer = new Dictionary<string, object>();
                Footer.Add("FooterFor", WGSetting["Title"]);
                Footer.Add("Present", Convert.ToInt32(vResult[0]));
                Footer.Add("Absent", Convert.ToInt32(vResult[1]));
                Footer.Add("Holiday", Convert.ToInt32(vResult[2]));
                Footer.Add("EmpName", vUserName);
                Footer.Add("EmpDesId", vDesId);
                Footer.Add("EmpDesName", vDesName);
                Footer.Add("EmpImage", "");

                RootObjectList.Add("WGHeader", WidgetHeader);
                RootObjectList.Add("data", list);
                RootObjectList.Add("WGFooter", Footer);
                string json = giveJson(RootObjectList);
                return json;
            }
            catch (Exception ex)
            {
                // Errors here use the keys Result="False" and Error. The other builders use
                // vResult and vPath, so callers must check different keys for this chart.
                ObjError.GetErrorMessage("GenerateEmpAttPieChart :- " + ex.Message, vAccountId.ToString());
                Dictionary<string, string> list = new Dictionary<string, string>();
                list.Add("Result", "False");
                list.Add("Error", ex.Message);
                return giveJson(list);
            }
        }

        /// <summary>
        /// Jayrock writes dictionaries as JSON objects and lists as arrays, which is how the nested
        /// structures above become the response text.
        /// </summary>
        private static string giveJson(object convertme)
        {
            string json = JsonConvert.ExportToString(convertme);
            return json;
        }



    }
}
