/*
 * Records one attendance scan for an employee and replies with a small JSON object, and also
 * reports the employee's latest scan of the current day. StoreProcessAttendance finds the branch
 * in one of two ways. For the fixed mobile key it uses the employee's record, and for any other
 * key it treats the key as a branch QR code. It then stores the scan twice through
 * CreateJsonDataHelper and hands the matching employees and a date window to ProcessHandler for
 * reprocessing. GetLastEmpQrScan reads today's attendance register and its last in/out pair. Both
 * public methods reset the shared error state first; on an exception they set ErrorFlag, put the
 * JSON error into ErrorLog and return an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using ErrorHandler;
using Organization;
using Core;

namespace GaldaLia
{
    public class ProcessAttendance
    {


        /// <summary>
        /// Receives every rejection and exception message, prefixed with the method name, together
        /// with the account id.
        /// </summary>
        private ErrorHandlerClass objWEL = new ErrorHandlerClass();

        /// <summary>
        /// Set to true only by the catch blocks of the two public methods, and cleared by
        /// ClearErrors.
        /// </summary>
        private bool vErrorFlag;
        public bool ErrorFlag
        {
            get { return vErrorFlag; }
            set { vErrorFlag = value; }
        }


        /// <summary>
        /// After a failed call this holds the JSON error object, while the method itself returns an
        /// empty string.
        /// </summary>
        private string vErrorLog;
        public string ErrorLog
        {
            get { return vErrorLog; }
            set { vErrorLog = value; }
        }

        /// <summary>
        /// Called first in both public methods so that an earlier failure does not carry over into
        /// the next result.
        /// </summary>
        public void ClearErrors()
        {
            this.vErrorFlag = false;
            this.vErrorLog = string.Empty;
        }

        private int cAccountId;
        /// <summary>
        /// Shared by both methods for all database reads and writes. Its ErrorFlag and ErrorLog are
        /// checked after calls whose return value alone cannot tell a failure from an empty result.
        /// </summary>
        private CreateJsonDataHelper objdatahelper;

        public ProcessAttendance(int AccountId)
        {
            cAccountId = AccountId;

            objdatahelper = new CreateJsonDataHelper(AccountId);
        }

        /// <summary>
        /// On success returns JSON with Result 1, the branch name under ErrorMessage, and the scan
        /// time as dd-MM-yyyy HH:mm. An unknown employee or QR code returns Result 0 with a
        /// message, and any exception returns an empty string.
        /// </summary>
        public string StoreProcessAttendance(int vEmpId, string vHashKey, DateTime vTimestamp, string vLogitude, string vLatitude)
        {

            try
            {
                ClearErrors();




                int AttendDeviceType = 0;
                string AttendDeviceDesc = string.Empty;


                DataTable tblEmpBranch = new DataTable();

                // This literal key marks a mobile scan: the branch comes from the employee and the
                // scan is typed 3/HW. Any other key is looked up as a branch QR code and typed
                // 1/QR.
                if (vHashKey == "MobileAttendKey")
                {


                    tblEmpBranch = objdatahelper.GetEmpBranchByEmpId(vEmpId);

                    // A null table means the lookup itself failed, while zero rows below means no
                    // match and gets its own Result 0 reply.
                    if (tblEmpBranch == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    if (tblEmpBranch.Rows.Count == 0)
                    {

                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        string json_res = string.Empty;
                        objWEL.GetErrorMessage("StoreProcessAttendance :Employee is not found", Convert.ToString(this.cAccountId));
                        dict.Add("Result", "0");
                        dict.Add("ErrorMessage", "Employee is not found");
                        dict.Add("Timestamp", "");
                        json_res = giveJson(dict);
                        return json_res;
                    }

                    AttendDeviceType = 3;
                    AttendDeviceDesc = "HW";
                }
                else
                {


                    // The hash key must resolve to a branch row; unlike the mobile path, the
                    // employee is not looked up here.
                    tblEmpBranch = objdatahelper.GetBranchIdByHashKey(vHashKey);

                    if (tblEmpBranch == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    if (tblEmpBranch.Rows.Count == 0)
                    {

                        Dictionary<string, string> dict = new Dictionary<string, string>();

                        string json_res = string.Empty;
                        objWEL.GetErrorMessage("StoreProcessAttendance :QrCode is invalid", Convert.ToString(this.cAccountId));
                        dict.Add("Result", "0");
                        dict.Add("ErrorMessage", "QrCode is invalid");
                        dict.Add("Timestamp", "");
                        json_res = giveJson(dict);
                        return json_res;
                    }

                    AttendDeviceType = 1;
                    AttendDeviceDesc = "QR";
                }






                int BranchId = 0;
                string BranchCode = string.Empty;
                string BranchName = string.Empty;


                // If several rows come back, the values of the last row are used.
                foreach (DataRow dr in tblEmpBranch.Rows)
                {
                    BranchId = Convert.ToInt32(dr["BranchId"]);
                    BranchCode = Convert.ToString(dr["BranchCode"]);
                    BranchName = Convert.ToString(dr["BranchName"]);
                }

                int DUID = 0;
                // A DUID of zero does not stop processing by itself; it aborts only when the
                // helper has also raised its ErrorFlag.
                DUID = objdatahelper.GetEmployeeDUID(vEmpId);
                if (DUID == 0)
                {
                    if (this.objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }



                // First store of the scan, keyed by employee and branch and carrying the
                // coordinates and the QR/HW description.
                bool isSuccessStoreQRAndAttend = objdatahelper.StoreQRRawAttend(vEmpId, BranchId, vTimestamp, vLogitude, vLatitude, AttendDeviceDesc);

                if (isSuccessStoreQRAndAttend == false)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }



                DateTime FromDate = new DateTime(1900, 01, 01);
                DateTime ToDate;


                // The branch's last download timestamp is read before the raw log is stored, so it
                // marks where the reprocessing window starts. A 1900-01-01 result aborts only if
                // the helper's ErrorFlag is set.
                ToDate = objdatahelper.GetLastDownLoadTS(BranchId);
                if (ToDate.ToString("yyyy-MM-dd") == "1900-01-01")
                {
                    if (this.objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }

                // Holds the distinct employees to reprocess. It is filled from the employees
                // mapped to this DUID at the branch, or, when there are none, from the auxiliary
                // mapping.
                DataTable tblEmpList = new DataTable();

                tblEmpList.Columns.Add("EmpId", typeof(int));
                tblEmpList.Columns.Add("BranchId");


                DataTable tblEmp = objdatahelper.GetEmpIdByFID(DUID, BranchId);
                if (tblEmp == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }
                if (tblEmp.Rows.Count > 0)
                {

                    foreach (DataRow dr in tblEmp.Rows)
                    {
                        int empid = Convert.ToInt32(dr["EmpId"]);
                        int branchid = Convert.ToInt32(dr["BranchId"]);

                        // Skips an EmpId that was already added, so each employee is reprocessed
                        // once; the branch from its first row is kept.
                        DataRow[] drExisting = tblEmpList.Select("EmpId='" + empid + "'");
                        if (drExisting.Length == 0)
                        {
                            tblEmpList.Rows.Add(empid, branchid);
                        }
                    }
                }
                else
                {
                    // Fallback used only when no regular employee matches the DUID at this branch.
                    DataTable tblauxemp = objdatahelper.GetAuxEmpIdByFID(DUID, BranchId);
                    if (tblauxemp == null)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                    foreach (DataRow dr in tblauxemp.Rows)
                    {
                        int empid = Convert.ToInt32(dr["EmpId"]);
                        int branchid = Convert.ToInt32(dr["BranchId"]);

                        DataRow[] drExisting = tblEmpList.Select("EmpId='" + empid + "'");
                        if (drExisting.Length == 0)
                        {
                            tblEmpList.Rows.Add(empid, branchid);
                        }
                    }
                }



                // Second store of the same scan, this time keyed by DUID with the device type and
                // description chosen above.
                bool isSuccessStore = objdatahelper.StoreRawAttendanceLog(BranchId, DUID, AttendDeviceType, vTimestamp, AttendDeviceDesc);

                if (isSuccessStore == false)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }


                // The window starts at whichever is earlier, the previous download time or the
                // scan time, so a back-dated scan still falls inside. For example, a last download
                // at 10:00 and a scan stamped 09:30 give a start of 09:30.
                FromDate = ToDate;
                if (FromDate > vTimestamp)
                {
                    FromDate = vTimestamp;
                }

                // A false result aborts only when the helper has flagged an error.
                bool TimeSuccess = objdatahelper.LastUpdateTimeStamp(BranchId);
                if (TimeSuccess == false)
                {
                    if (this.objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }


                DateTime TodToDate;

                // Re-reads the timestamp just updated and uses it as the window's end. Only the
                // dates of both ends are passed on, so whole days are reprocessed.
                TodToDate = objdatahelper.GetLastDownLoadTS(BranchId);
                if (TodToDate.ToString("yyyy-MM-dd") == "1900-01-01")
                {
                    if (this.objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }

                // Reprocessing runs only if the DUID resolved to at least one employee.
                if (tblEmpList.Rows.Count > 0)
                {
                    ProcessHandler objProcess = new ProcessHandler(this.cAccountId);
                    bool isProcessSuccess = objProcess.ReporcessEmployeeData(tblEmpList, FromDate.Date, TodToDate.Date, BranchId);
                    if (isProcessSuccess == false)
                    {
                        throw new Exception(objProcess.ErrorLog);
                    }
                }
                // The branch timestamp is updated a second time, after reprocessing, under the
                // same error rule.
                bool TimeSuccess2 = objdatahelper.LastUpdateTimeStamp(BranchId);
                if (TimeSuccess2 == false)
                {
                    if (this.objdatahelper.ErrorFlag)
                    {
                        throw new Exception(objdatahelper.ErrorLog);
                    }
                }


                // The success reply puts the branch name in the ErrorMessage field.
                Dictionary<string, string> dicts = new Dictionary<string, string>();

                string jsons = string.Empty;
                dicts.Add("Result", "1");
                dicts.Add("ErrorMessage", BranchName);
                dicts.Add("Timestamp", vTimestamp.ToString("dd-MM-yyyy HH:mm"));
                jsons = giveJson(dicts);
                return jsons;
            }
            catch (Exception ex)
            {
                // Exceptions thrown above carry the helper's or ProcessHandler's ErrorLog as their
                // message. The caller gets an empty string and must read ErrorFlag and ErrorLog to
                // see the JSON error.
                Dictionary<string, string> dict = new Dictionary<string, string>();

                string json_res = string.Empty;
                objWEL.GetErrorMessage("StoreProcessAttendance :" + ex.Message, Convert.ToString(this.cAccountId));
                dict.Add("Result", "0");
                dict.Add("ErrorMessage", "StoreProcessAttendance :" + ex.Message);
                dict.Add("Timestamp", "");
                json_res = giveJson(dict);
                vErrorFlag = true;
                vErrorLog = json_res;
                return string.Empty;
            }
        }


        /// <summary>
        /// Returns Result 2 when today has no register row, or when the row's status is 3 or 5.
        /// Otherwise it returns Result 1 with the branch name and a time, and an empty string on an
        /// exception. Its replies use the key TimeStamp, unlike StoreProcessAttendance.
        /// </summary>
        public string GetLastEmpQrScan(int vEmpId)
        {
            try
            {

                ClearErrors();
                #region LastScan
                Dictionary<string, string> dict = new Dictionary<string, string>();

                String jsonres = string.Empty;



                // "Today" is the local date of the machine running this code.
                DataTable tbl = objdatahelper.GetEmpAttendanceData(vEmpId, DateTime.Now.Date);

                if (tbl == null)
                {
                    throw new Exception(objdatahelper.ErrorLog);
                }

                if (tbl.Rows.Count == 0)
                {
                    dict.Add("Result", "2");
                    dict.Add("ErrorMessage", "No Last Scanning");
                    dict.Add("TimeStamp", "");
                    jsonres = giveJson(dict);
                }

                else
                {

                    int tbl_AttRegId = 0;
                    DateTime tbl_AttDate = new DateTime(1900, 01, 01);
                    int tbl_AttStatus = 0;
                    int tbl_BranchId = 0;

                    // If several register rows come back, the last one decides the status and the
                    // register id.
                    foreach (DataRow dr in tbl.Rows)
                    {
                        tbl_AttRegId = Convert.ToInt32(dr["AttRegId"]);
                        tbl_AttDate = Convert.ToDateTime(dr["AttDate"]);
                        tbl_AttStatus = Convert.ToInt32(dr["AttStatus"]);
                        tbl_BranchId = Convert.ToInt32(dr["BranchId"]);
                    }

                    #region IrregulerCheck
                    if (tbl_AttStatus == 3 || tbl_AttStatus == 5)
                    {
                        dict.Add("Result", "2");
                        dict.Add("ErrorMessage", "No Last Scanning");
                        dict.Add("TimeStamp", "");
                        jsonres = giveJson(dict);
                    }
                    else
                    {
                        #endregion

                        // Reads the last in/out pair for the register row found above.
                        DataTable tbl2 = objdatahelper.GetLastTRPair(vEmpId, tbl_AttRegId, DateTime.Now.Date);

                        if (tbl2 == null)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }

                        DateTime InTime = new DateTime(1900, 01, 01);
                        DateTime OutTime = new DateTime(1900, 01, 01);
                        int branchid = 0;
                        string branchcode = string.Empty;
                        string branchname = string.Empty;


                        // If no pair row comes back, both times stay at 1900-01-01 and the branch
                        // name stays empty. The reply is then Result 1 with that default formatted
                        // as the time.
                        foreach (DataRow dr in tbl2.Rows)
                        {
                            InTime = Convert.ToDateTime(dr["InTime"]);
                            OutTime = Convert.ToDateTime(dr["OutTime"]);
                            branchid = Convert.ToInt32(dr["BranchId"]);
                            branchcode = Convert.ToString(dr["BranchCode"]);
                            branchname = Convert.ToString(dr["BranchName"]);
                        }






                        // An out time on 1900-01-01 is treated as missing, so the in time is
                        // reported; otherwise the out time is the last scan.
                        if (OutTime.ToString("yyyy-MM-dd") == "1900-01-01")
                        {
                            dict.Add("Result", "1");
                            dict.Add("ErrorMessage", branchname);
                            dict.Add("TimeStamp", InTime.ToString("dd-MM-yyyy HH:mm"));
                            jsonres = giveJson(dict);
                        }
                        else
                        {
                            dict.Add("Result", "1");
                            dict.Add("ErrorMessage", branchname);
                            dict.Add("TimeStamp", OutTime.ToString("dd-MM-yyyy HH:mm"));
                            jsonres = giveJson(dict);
                        }
                    }
                }
                return jsonres;
                #endregion
            }
            catch (Exception ex)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                string json_res = string.Empty;
                objWEL.GetErrorMessage("GetLastEmpQrScan:- " + ex.Message, Convert.ToString(this.cAccountId));
                dict.Add("Result", "0");
                dict.Add("ErrorMessage", "GetLastEmpQrScan :" + ex.Message);
                dict.Add("TimeStamp", "");
                json_res = giveJson(dict);
                vErrorFlag = true;
                vErrorLog = json_res;
                return string.Empty;
            }
        }






        /// <summary>
        /// Jayrock exports the dictionary as a JSON object with one string member per key.
        /// </summary>
        private string giveJson(Object convertme)
        {
            string jsonise = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return jsonise;
        }




    }
}
