/*
 * Builds JSON-ready data for several callers: a day's time records paired with shift records, an
 * hourly pay rate, ACL function and module lists, an employee edit save, and a weekly schedule
 * view. Most methods follow one pattern. They call a data-access object (objdatahelper, objBranch,
 * ShowTime or a controller class). They treat a null, zero, -1 or sentinel return together with
 * that object's ErrorFlag as failure and rethrow its ErrorLog, and the catch sets the class error
 * flag and log. Every public method except SaveEmpDetails calls ClearErrors first, so the flag
 * afterward reflects that call; the two private helpers never clear it. On failure several methods
 * return the error text itself, so callers must check the error flag rather than the returned
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Data;
using System.Globalization;

using Jayrock.Json;

using Common;
using Organization;
using ErrorHandler;
using Employees;
using Payroll;
using Systems;
using Controller;
using DashBoards;
using ShowTime;
using Leaves;
using CheckACL;
using ACLI;
using Attendance;
using TimeManagerReport;
using Validations;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        /// <summary>
        /// Turns one employee's time-record rows (TRRow) and shift-time rows (STRRow) into a
        /// dictionary with two parallel lists, TR and ST. Rows are paired by position: the n-th TR
        /// row takes the next unused ST row. Once ST rows run out, a placeholder ST entry carrying
        /// the passed designation (vDesId, vDesgName) and the transfer text is used instead. Each
        /// iteration appends exactly one entry to each list, so both lists end with TRRow.Length
        /// entries, and ST rows beyond that count are ignored.
        /// </summary>
        private Dictionary<string, object> CreateTimeRecordNodeWMA(string vFDate, DataRow[] TRRow, int vMBranchId, DataRow[] STRRow, int vDesId, string vDesgName, string vTransferN, int vEmpId)
        {
            try
            {
                // vST_Count is the index of the next ST row to pair; it advances only when that
                // row is actually consumed, not on every iteration.
                int vTR_Count = 0;
                int vST_Count = 0;
                // vPDate and vCDate hold the next-day date for the TR in and out punches. The
                // flags say whether that date applies to the current row and are reset at the top
                // of every iteration.
                DateTime vPDate = new DateTime(1900, 1, 1);
                DateTime vCDate = new DateTime(1900, 1, 1);
                bool vPFlag = false;
                bool vCFlag = false;

                // vPSDate, vCSDate and their flags play the same role for the paired ST row's
                // rostered in and out times.
                DateTime vPSDate = new DateTime(1900, 1, 1);
                DateTime vCSDate = new DateTime(1900, 1, 1);
                bool vPSFlag = false;
                bool vCSFlag = false;
                int vSTRowLenth = 0;
                vSTRowLenth = STRRow.Length;
                int vTrRowLenth = 0;
                vTrRowLenth = TRRow.Length;

                // These become the TR and ST lists of the result; entry n of one always
                // corresponds to entry n of the other.
                List<Dictionary<string, object>> TrArray = new List<Dictionary<string, object>>();
                List<Dictionary<string, object>> stArray = new List<Dictionary<string, object>>();


                Dictionary<string, object> arrayItemTR = null;
                Dictionary<string, object> objInTr = null;
                Dictionary<string, object> objOutTr = null;

                Dictionary<string, object> objST = null;
                Dictionary<string, object> objInST = null;
                Dictionary<string, object> objOutST = null;


                // Fresh dictionaries are created for every row because each one is added to the
                // result lists by reference; reusing them would make every entry show the last
                // row's values.
                foreach (DataRow TitleRow in TRRow)
                {
                    objInST = new Dictionary<string, object>();
                    objOutST = new Dictionary<string, object>();
                    objST = new Dictionary<string, object>();
                    arrayItemTR = new Dictionary<string, object>();
                    objInTr = new Dictionary<string, object>();
                    objOutTr = new Dictionary<string, object>();
                    vPFlag = false;
                    vCFlag = false;
                    vPSFlag = false;
                    vCSFlag = false;

                    vTR_Count = vTR_Count + 1;

                    int vTRId = Convert.ToInt32(TitleRow["TRId"]);
                    int vShiftId = Convert.ToInt32(TitleRow["ShiftId"]);

                    // Formatting to text and parsing back drops the time part of TRDate and any
                    // fraction of a second from the punch times, so later comparisons work on
                    // whole days and seconds.
                    DateTime vTRDate = Convert.ToDateTime(Convert.ToDateTime(TitleRow["TRDate"]).ToString("yyyy/MM/dd"));
                    DateTime vTRInTime = Convert.ToDateTime(Convert.ToDateTime(TitleRow["InTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                    DateTime vTROutTime = Convert.ToDateTime(Convert.ToDateTime(TitleRow["OutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                    // A DBNull remark becomes empty and a DBNull branch becomes 0, which later
                    // yields an empty AuxBranch.
                    String vRemark = TitleRow["Remark"] is DBNull ? string.Empty : TitleRow["Remark"].ToString();
                    int vTRBranchId = Convert.ToInt32(TitleRow["BranchId"] is DBNull ? 0 : TitleRow["BranchId"]);

                    int vTSInFlag = 0;
                    int vTSOutFlag = 0;

                    // A row remarked Delete gets no keys, but its empty dictionary is still
                    // appended to TR, which keeps TR aligned with ST.
                    if (vRemark != "Delete")
                    {
                        // A date part of 1900/01/01 marks a missing punch and gives flag 0.
                        // Otherwise a punch whose day of month differs from TRDate counts as next
                        // day. For example, TRDate on day 14 with an in-time on day 15 gives PD 1
                        // and a PDDate of TRDate plus one day.
                        if (vTRInTime.ToString("yyyy/MM/dd") == "1900/01/01")
                            vTSInFlag = 0;
                        else
                        {
                            if ((vTRInTime.Day - vTRDate.Day) == 0)
                                vTSInFlag = 0;
                            else
                            {
                                vPDate = vTRDate.AddDays(+1);
                                vPFlag = true;
                                vTSInFlag = 1;
                            }
                        }


                        // Out punches use the same rule. A record on day 14 running from 22:00 to
                        // 06:00 on day 15 gets OUT PD 1 with PDDate for day 15, while IN stays PD
                        // 0.
                        if (vTROutTime.ToString("yyyy/MM/dd") == "1900/01/01")
                            vTSOutFlag = 0;
                        else
                        {
                            if ((vTROutTime.Day - vTRDate.Day) == 0)
                                vTSOutFlag = 0;
                            else
                            {
                                vCDate = vTRDate.AddDays(+1);
                                vCFlag = true;
                                vTSOutFlag = 1;
                            }
                        }

                        // Every value in these entries is written as a string, so the JSON carries
                        // text rather than numbers; TrBrID is always 0 here.
                        arrayItemTR.Add("TRId", vTRId.ToString());
                        arrayItemTR.Add("ShiftID", vShiftId.ToString());
                        arrayItemTR.Add("TrBrID", "0");

                        // When the record's branch differs from the main branch vMBranchId, the
                        // branch is looked up and AuxBranch becomes A- plus its code. The code of
                        // the last returned row is kept, so code B7 yields A-B7. Branch id 0 still
                        // gives an empty AuxBranch even after the lookup.
                        if (vMBranchId != vTRBranchId)
                        {
                            DataTable dt = objBranch.GetBranchInfoAll(vTRBranchId);
                            // A null table with the branch object's ErrorFlag set aborts the whole
                            // method through the catch; a null table without the flag leaves
                            // AuxBranch unset for this entry.
                            if (dt == null)
                            {
                                if (objBranch.ErrorFlag == true)
                                    throw new Exception(objBranch.ErrorLog);
                            }
                            else
                            {
                                if (vTRBranchId == 0)
                                {
                                    arrayItemTR.Add("AuxBranch", "");
                                }
                                else
                                {
                                    String vBrCode = String.Empty;

                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        vBrCode = Convert.ToString(dr["BranchCode"]);
                                    }
                                    arrayItemTR.Add("AuxBranch", "A-" + vBrCode);
                                }
                            }
                        }
                        else
                        {
                            arrayItemTR.Add("AuxBranch", "");
                        }

                        // Only the full sentinel 1900/01/01 00:00:00 shows as an empty TS; any
                        // other value shows as HH:mm, such as 22:05.
                        if (vTRInTime.ToString("yyyy/MM/dd HH:mm:ss") == "1900/01/01 00:00:00")
                        {
                            objInTr.Add("TS", "");
                        }
                        else
                        {
                            objInTr.Add("TS", vTRInTime.ToString("HH:mm"));
                        }

                        // When the flag is false, vTSInFlag is also 0 on this path, so the entry
                        // reads PD 0 with an empty PDDate.
                        if (vPFlag == false)
                        {
                            objInTr.Add("PDDate", "");
                            objInTr.Add("PD", vTSInFlag.ToString());
                        }
                        else
                        {
                            objInTr.Add("PD", "1");
                            objInTr.Add("PDDate", vPDate.ToString("dd-MM-yyyy"));
                        }

                        // IN and OUT are nested objects, each with TS, PD and PDDate keys.
                        arrayItemTR.Add("IN", objInTr);

                        //Punch Out
                        if (vTROutTime.ToString("yyyy/MM/dd HH:mm:ss") == "1900/01/01 00:00:00")
                        {
                            objOutTr.Add("TS", "");
                        }
                        else
                        {
                            objOutTr.Add("TS", vTROutTime.ToString("HH:mm"));
                        }

                        if (vCFlag == false)
                        {
                            objOutTr.Add("PDDate", "");
                            objOutTr.Add("PD", vTSOutFlag.ToString());
                        }
                        else
                        {
                            objOutTr.Add("PDDate", vCDate.ToString("dd-MM-yyyy"));
                            objOutTr.Add("PD", "1");
                        }

                        arrayItemTR.Add("OUT", objOutTr);
                    }

                    // ----  Add in loop
                    if (vST_Count < vSTRowLenth)
                    {
                        DataRow STitleRow = STRRow[vST_Count];
                        // A row with no columns is not consumed. vST_Count stays put, so the next
                        // TR row looks at the same ST row, and this TR row gets the inner
                        // placeholder.
                        if (STitleRow.ItemArray.Length > 0)
                        {
                            vST_Count = vST_Count + 1;

                            int vSTRId = Convert.ToInt32(STitleRow["TRId"]);
                            int vSTShiftId = Convert.ToInt32(STitleRow["ShiftId"]);

                            DateTime vSTRDate = Convert.ToDateTime(Convert.ToDateTime(STitleRow["TRDate"]).ToString("yyyy/MM/dd"));
                            // ST rows carry rostered times in RInTime and ROutTime rather than the
                            // InTime and OutTime columns that TR rows use.
                            DateTime vSTRInTime = Convert.ToDateTime(Convert.ToDateTime(STitleRow["RInTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                            DateTime vSTROutTime = Convert.ToDateTime(Convert.ToDateTime(STitleRow["ROutTime"]).ToString("yyyy/MM/dd HH:mm:ss"));
                            String vSRemark = STitleRow["Remark"] is DBNull ? string.Empty : STitleRow["Remark"].ToString();
                            int vSTRBranchId = Convert.ToInt32(STitleRow["BranchId"] is DBNull ? 0 : STitleRow["BranchId"]);
                            String vShiftName = STitleRow["ShiftName"] is DBNull ? string.Empty : Convert.ToString(STitleRow["ShiftName"]);

                            int vSTSInFlag = 0;
                            int vSTSOutFlag = 0;
                            int vDesignationId = 0;
                            String vDesignation = "";

                            // For a shift named Variable, the passed designation is used as-is.
                            // For any other shift, the job role is looked up by employee, ST date
                            // and shift, and the first returned row supplies JobRoleId and
                            // RoleName. With no rows, JobRoleId stays 0 and JobRoleName stays
                            // empty.
                            if (vShiftName == "Variable")
                            {
                                vDesignationId = vDesId;
                                vDesignation = vDesgName;
                            }
                            else
                            {
                                DataTable datajob = objdatahelper.GetEmpShiftJobRoleName(vEmpId, vSTRDate, vSTShiftId);
                                if (datajob == null)
                                {
                                    if (objdatahelper.ErrorFlag == true)
                                        throw new Exception(objdatahelper.ErrorLog);
                                }
                                if (datajob.Rows.Count > 0)
                                {
                                    vDesignationId = Convert.ToInt32(datajob.Rows[0]["JobRoleId"]);
                                    vDesignation = Convert.ToString(datajob.Rows[0]["RoleName"]);
                                }
                            }

                            // As with TR rows, a Delete remark leaves objST empty, but it is still
                            // appended to ST because vST_Count has already advanced.
                            if (vSRemark != "Delete")
                            {
                                // The same next-day rule as for TR punches applies here, comparing
                                // the rostered times against the ST row's own date.
                                if (vSTRInTime.ToString("yyyy/MM/dd") == "1900/01/01")
                                    vSTSInFlag = 0;
                                else
                                {
                                    if ((vSTRInTime.Day - vSTRDate.Day) == 0)
                                        vSTSInFlag = 0;
                                    else
                                    {
                                        vPSDate = vSTRDate.AddDays(+1);
                                        vPSFlag = true;
                                        vSTSInFlag = 1;
                                    }
                                }


                                if (vSTROutTime.ToString("yyyy/MM/dd") == "1900/01/01")
                                    vSTSOutFlag = 0;
                                else
                                {
                                    if ((vSTROutTime.Day - vSTRDate.Day) == 0)
                                        vSTSOutFlag = 0;
                                    else
                                    {
                                        vCSDate = vSTRDate.AddDays(+1);
                                        vCSFlag = true;
                                        vSTSOutFlag = 1;
                                    }
                                }

                                objST.Add("TRId", vSTRId.ToString());
                                objST.Add("ShiftID", vSTShiftId.ToString());
                                objST.Add("JobRoleId", vDesignationId.ToString());
                                objST.Add("JobRoleName", vDesignation);

                                // Transfer copies vTransferN unchanged, so an empty transfer stays
                                // empty.
                                if (vTransferN == "")
                                {
                                    objST.Add("Transfer", "");
                                }
                                else
                                {
                                    objST.Add("Transfer", vTransferN);
                                }


                                // AuxBranch for the ST entry follows the TR rule, A- plus the last
                                // returned branch code, keyed on the ST row's own branch id.
                                if (vMBranchId != vSTRBranchId)
                                {
                                    DataTable dt = objBranch.GetBranchInfoAll(vSTRBranchId);
                                    if (dt == null)
                                    {
                                        if (objBranch.ErrorFlag == true)
                                            throw new Exception(objBranch.ErrorLog);
                                    }
                                    else
                                    {
                                        if (vSTRBranchId == 0)
                                        {
                                            objST.Add("AuxBranch", "");
                                        }
                                        else
                                        {
                                            String vBrCode = String.Empty;

                                            foreach (DataRow dr in dt.Rows)
                                            {
                                                vBrCode = Convert.ToString(dr["BranchCode"]);
                                            }
                                            objST.Add("AuxBranch", "A-" + vBrCode);
                                        }
                                    }
                                }
                                else
                                {
                                    objST.Add("AuxBranch", "");
                                }


                                //Punch In
                                if (vSTRInTime.ToString("yyyy/MM/dd HH:mm:ss") == "1900/01/01 00:00:00")
                                {
                                    objInST.Add("TS", "");
                                }
                                else
                                {
                                    objInST.Add("TS", vSTRInTime.ToString("HH:mm"));
                                }

                                if (vPSFlag == false)
                                {
                                    objInST.Add("PDDate", "");
                                    objInST.Add("PD", vSTSInFlag.ToString());
                                }
                                else
                                {
                                    objInST.Add("PDDate", vPSDate.ToString("dd-MM-yyyy"));
                                    objInST.Add("PD", "1");
                                }

                                objST.Add("IN", objInST);

                                //Punch Out
                                if (vSTROutTime.ToString("yyyy/MM/dd HH:mm:ss") == "1900/01/01 00:00:00")
                                {
                                    objOutST.Add("TS", "");
                                }
                                else
                                {
                                    objOutST.Add("TS", vSTROutTime.ToString("HH:mm"));
                                }

                                if (vCSFlag == false)
                                {
                                    objOutST.Add("PDDate", "");
                                    objOutST.Add("PD", vSTSOutFlag.ToString());
                                }
                                else
                                {
                                    objOutST.Add("PDDate", vCSDate.ToString("dd-MM-yyyy"));
                                    objOutST.Add("PD", "1");
                                }

                                objST.Add("OUT", objOutST);
                            }
                        }
                        else
                        {
                            // Placeholder for an ST row with no columns: empty ids and punch
                            // times, plus the passed designation. The next-day flags were reset
                            // for this TR row and are not set on this path, so both punches read
                            // PD 0 with an empty PDDate.
                            objST.Add("TRId", "");
                            objST.Add("ShiftID", "");
                            objST.Add("JobRoleId", vDesId.ToString());
                            objST.Add("JobRoleName", vDesgName);
                            objST.Add("AuxBranch", "");
                            if (vTransferN == "")
                            {
                                objST.Add("Transfer", "");
                            }
                            else
                            {
                                objST.Add("Transfer", vTransferN);
                            }

                            //Punch In
                            objInST.Add("TS", "");
                            if (vPSFlag == false)
                            {
                                objInST.Add("PDDate", "");
                                objInST.Add("PD", "0");
                            }
                            else
                            {
                                objInST.Add("PDDate", vPSDate.ToString("dd-MM-yyyy"));
                                objInST.Add("PD", "1");
                            }

                            //Punch Out
                            objOutST.Add("TS", "");
                            if (vCSFlag == false)
                            {
                                objOutST.Add("PDDate", "");
                                objOutST.Add("PD", "0");
                            }
                            else
                            {
                                objOutST.Add("PDDate", vCSDate.ToString("dd-MM-yyyy"));
                                objOutST.Add("PD", "1");
                            }

                            objST.Add("IN", objInST);
                            objST.Add("OUT", objOutST);
                        }
                        // objST is appended whether it was filled, left empty by a Delete remark,
                        // or built as a placeholder.
                        stArray.Add(objST);
                    }
                    else
                    {
                        // Placeholder used once all ST rows are consumed. It has the inner
                        // placeholder's fields plus an extra empty SHIftTRDIc key, and its flags
                        // were reset for this row, so both punches read TS empty, PD 0 and an
                        // empty PDDate.
                        objST.Add("TRId", "");
                        objST.Add("SHIftTRDIc", "");
                        objST.Add("ShiftID", "");
                        objST.Add("JobRoleId", vDesId.ToString());
                        objST.Add("JobRoleName", vDesgName);
                        if (vTransferN == "")
                        {
                            objST.Add("Transfer", "");
                        }
                        else
                        {
                            objST.Add("Transfer", vTransferN);
                        }
                        objST.Add("AuxBranch", "");
                        //Punch In
                        objInST.Add("TS", "");
                        if (vPSFlag == false)
                        {
                            objInST.Add("PDDate", "");
                            objInST.Add("PD", "0");
                        }
                        else
                        {
                            objInST.Add("PDDate", vPSDate.ToString("dd-MM-yyyy"));
                            objInST.Add("PD", "1");
                        }

                        //Punch Out
                        objOutST.Add("TS", "");
                        if (vCSFlag == false)
                        {
                            objOutST.Add("PDDate", "");
                            objOutST.Add("PD", "0");
                        }
                        else
                        {
                            objOutST.Add("PDDate", vCSDate.ToString("dd-MM-yyyy"));
                            objOutST.Add("PD", "1");
                        }

                        objST.Add("IN", objInST);
                        objST.Add("OUT", objOutST);
                        stArray.Add(objST);
                    }
                    //----- End

                    TrArray.Add(arrayItemTR);

                }

                // The result has exactly two keys, TR and ST, holding the parallel lists.
                Dictionary<string, object> TRESTItem = new Dictionary<string, object>();
                TRESTItem.Add("TR", TrArray);
                TRESTItem.Add("ST", stArray);
                return TRESTItem;
            }
            catch (Exception ex)
            {

                // On any failure the error state is set and an empty dictionary with no TR or ST
                // keys is returned, so callers must check the error flag rather than look for
                // partial data.
                vErrorFlag = true;
                Dictionary<string, object> TRESTItem = new Dictionary<string, object>();
                vErrorLog = "CreateTimeRecordNodeWMA " + ex.Message;
                return TRESTItem;
            }
        }


        /// <summary>
        /// Chooses the rate by pay pattern. Hourly passes fixedPayRate through unchanged. Fixed
        /// divides it by 52 and by the contracted weekly hours, rounded to two places. Any other
        /// pattern takes a minimum wage rate from Employees.Employee for the branch, employee and
        /// date of birth. Returns -1 with the error state set on failure.
        /// </summary>
        private double getHourlyFromFix(int vAccountId, int vEmpId, double fixedPayRate, string vPayPattern, int vEmpBranchId, DateTime vDOB)
        {
            // Calculates the hourly rate from the fixed pay rate
            try
            {
                Double vFinalPayRate = 0;
                if (vPayPattern == "Hourly")
                {
                    vFinalPayRate = fixedPayRate;
                }
                else if (vPayPattern == "Fixed")
                {
                    // A zero result is ambiguous: it is an error only when the data helper's
                    // ErrorFlag is set; otherwise zero means no contracted hours, and the divisor
                    // falls back to 8.
                    Double vHrWeek = objdatahelper.GetEEmployeeContract(vEmpId);
                    if (vHrWeek == 0)
                    {
                        if (objdatahelper.ErrorFlag == true)
                        {
                            throw new Exception(objdatahelper.ErrorLog);
                        }
                    }
                    if (vHrWeek == 0)
                    {
                        vHrWeek = 8;

                    }
                    Double pay = fixedPayRate;
                    // Worked example: 20800 with 40 contracted hours gives 20800 / 52 = 400, then
                    // 400 / 40 = 10.00; with the fallback of 8 hours, 400 / 8 = 50.00.
                    vFinalPayRate = Math.Round((pay / 52 / vHrWeek), 2);
                }
                else
                {
                    Employees.Employee objEmpl = new Employees.Employee(vAccountId);
                    vFinalPayRate = objEmpl.GetMinimumWageRate(vEmpBranchId, vEmpId, 3, vDOB);

                }
                return vFinalPayRate;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "getHourlyFromFix :-" + ex.Message;
                return -1;
            }
        }



        /// <summary>
        /// Maps each function name to its id for the role and joins the ids with underscores, so
        /// names resolving to 4 and 9 give 4_9. Null array entries are skipped, and a name
        /// resolving to 0 without a helper error is left out. On failure the error text is returned
        /// in place of the list, so only the error flag tells the two apart.
        /// </summary>
        public string GetAccessibleFunction(int vRoleId, int vModuleId, string[] vFucntionsArr)
        {
            try
            {
                ClearErrors();
                string vFunctionIdOutput = string.Empty;
                string vFunction = string.Empty;

                for (int nCount = 0; nCount < vFucntionsArr.Length; nCount++)
                {
                    if (vFucntionsArr[nCount] != null)
                    {
                        vFunction = vFucntionsArr[nCount];


                        // Double quotes are stripped and surrounding whitespace trimmed, so a name
                        // sent with quotes and spaces around it is looked up by its bare text.
                        string vTrimmedFunction = vFunction.Replace("\"", string.Empty).Trim();
                        string result = vTrimmedFunction.Replace("\"", "");

                        int vFunctionId = objdatahelper.GetAccessFunctinName(vRoleId, result);
                        if (vFunctionId == 0)
                        {
                            if (objdatahelper.ErrorFlag == true)
                            {
                                throw new Exception(objdatahelper.ErrorLog);
                            }
                        }
                        else
                        {
                            // The first id is written bare and each later id is prefixed with an
                            // underscore, so the string never starts or ends with a separator.
                            if (vFunctionIdOutput == string.Empty)
                            {
                                vFunctionIdOutput = vFunctionIdOutput + vFunctionId;
                            }
                            else
                            {
                                vFunctionIdOutput = vFunctionIdOutput + "_" + vFunctionId;
                            }
                        }
                    }
                }

                return vFunctionIdOutput;
            }
            catch (Exception e)
            {
                vErrorFlag = true;
                vErrorLog = "GetAccessibleFunction :" + e.Message;
                return vErrorLog;
            }
        }


        /// <summary>
        /// Returns the role's module table from the data helper, or null with the error state set
        /// when the helper returns null.
        /// </summary>
        public DataTable GetModulesJson(int vRoleId)
        {
            try
            {
                ClearErrors();
                DataTable dt = objdatahelper.GetAclFIXModules(vRoleId);

                if (dt == null)
                { throw new Exception(objdatahelper.ErrorLog); }


                return dt;
            }
            catch (Exception e)
            {
                vErrorFlag = true;
                vErrorLog = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Fetches the role's function rows for a module and turns them into an underscore-joined
        /// id string. An empty string is valid for a module with no functions and counts as failure
        /// only when the error flag is set. MOduleFunctionJson clears errors itself, so that flag
        /// reflects only the join.
        /// </summary>
        public string GetFunctionJson(int vRoleId, int vModuleId)
        {
            try
            {
                ClearErrors();
                DataTable dt = objdatahelper.GetAclFixFunction(vRoleId, vModuleId);

                if (dt == null)
                { throw new Exception(objdatahelper.ErrorLog); }
                string strCData = MOduleFunctionJson(dt, vModuleId);
                if (strCData == string.Empty)
                {
                    if (ErrorFlag)
                    {
                        throw new Exception(ErrorLog);
                    }
                }

                return strCData;
            }
            catch (Exception e)
            {
                vErrorFlag = true;
                vErrorLog = "GetAclFunctionJson :" + e.Message;
                return string.Empty;
            }
        }


        /// <summary>
        /// Joins the FunctionId column of every row with underscores in table order, so rows 3, 7
        /// and 12 give 3_7_12 and an empty table gives an empty string. A FunctionId that
        /// Convert.ToInt32 cannot convert lands in the catch, which returns an empty string with
        /// the error state set.
        /// </summary>
        public string MOduleFunctionJson(DataTable tblFunction, int vModuleId)
        {
            try
            {
                ClearErrors();
                string vFunctionIdOutput = string.Empty;


                foreach (DataRow dr in tblFunction.Rows)
                {
                    int vFunctionId = Convert.ToInt32(dr["FunctionId"]);
                    if (vFunctionIdOutput == string.Empty)
                    {
                        vFunctionIdOutput = Convert.ToString(vFunctionId);
                    }
                    else
                    {
                        vFunctionIdOutput = vFunctionIdOutput + "_" + Convert.ToString(vFunctionId);
                    }
                }



                return vFunctionIdOutput;
            }
            catch (Exception e)
            {
                vErrorFlag = true;
                vErrorLog = "FunctionJson :" + e.Message;
                return string.Empty;
            }
        }



        /// <summary>
        /// Builds the JSON menu for a role: each module with its groups. The My Details group is
        /// expanded into its functions, and the Attendance module lists a fixed set of named
        /// functions. On success the serialized JSON is returned; on failure the error text is
        /// returned instead.
        /// </summary>
        public string GetModuleListXML(int vRoleId, int vAccountId)
        {
            try
            {
                ClearErrors();
                Dictionary<string, object> MyModules = null;
                Dictionary<string, object> arrayItemModules = null;
                Dictionary<string, object> groupItemModules = null;
                List<Dictionary<string, object>> Modules = null;
                List<Dictionary<string, object>> Groups = null;
                // All module, group and function data for the menu comes from this ShowTime
                // object, created for the account.
                ShowTime.cShowTime objShowTime = new ShowTime.cShowTime(vAccountId);
                int vSModuleId = 0;
                string vSModuleName = "";
                DataTable dtMyModules = objShowTime.GetShowTimeModules(vRoleId);
                int vVal = 0;
                // The row with ModuleId 32 is taken out of the table, and its id and name are kept
                // from columns 0 and 1 by position; vVal 1 records that it was found. Only the
                // first match is removed.
                DataRow[] foundRows = dtMyModules.Select("ModuleId='32'");
                if (foundRows.Length != 0)
                {
                    foreach (DataRow drow in foundRows)
                    {
                        vSModuleId = Convert.ToInt32(drow[0]);
                        vSModuleName = Convert.ToString(drow[1]);
                    }
                    dtMyModules.Rows.Remove(foundRows[0]);
                    vVal = 1;
                }

                MyModules = new Dictionary<string, object>();
                Modules = new List<Dictionary<string, object>>();
                foreach (DataRow drow in dtMyModules.Rows)
                {
                    int vModuleId = Convert.ToInt32(drow["ModuleId"]);
                    arrayItemModules = new Dictionary<string, object>();

                    // When vVal is 1, the held-back module is emitted just before the row now at
                    // index 1. Rows A, 32, B, C therefore come out as A, 32, B, C, and rows 32, A,
                    // B as A, 32, B. With fewer than two rows left, index 1 is never reached and
                    // the module is not emitted.
                    int id = dtMyModules.Rows.IndexOf(drow);
                    if ((id == 1) && (vVal == 1))
                    {
                        arrayItemModules.Add("ModuleId", Convert.ToString(vSModuleId));
                        arrayItemModules.Add("ModuleName", vSModuleName);
                        DataTable dtGroups = objShowTime.GetShowTimeGroup(vRoleId, vSModuleId);
                        // The held-back module's groups come from GetShowTimeGroup with its own
                        // id, and each group row maps to a GroupId and GroupName pair.
                        if (dtGroups.Rows.Count > 0 && (drow["ModuleName"].ToString() != "Reports"))
                        {
                            Groups = new List<Dictionary<string, object>>();
                            if (dtGroups.Rows.Count > 0)
                            {
                                foreach (DataRow drgroup in dtGroups.Rows)
                                {
                                    groupItemModules = new Dictionary<string, object>();
                                    groupItemModules.Add("GroupId", drgroup["ModuleId"].ToString());
                                    groupItemModules.Add("GroupName", drgroup["ModuleName"].ToString());
                                    Groups.Add(groupItemModules);
                                }
                            }
                            arrayItemModules.Add("Groups", Groups);
                        }
                        else
                        {
                            if (drow["ModuleName"].ToString() != "Attendance")
                            {
                                Groups = new List<Dictionary<string, object>>();
                                arrayItemModules.Add("Groups", Groups);
                            }
                        }
                        Modules.Add(arrayItemModules);
                        // A new dictionary is needed because the held-back entry was already added
                        // to Modules by reference.
                        arrayItemModules = new Dictionary<string, object>();
                    }

                    // Module id and name are read by column positions 0 and 1, so the module
                    // table's column order matters. The entry joins Modules before its Groups are
                    // set; later additions still appear because the list holds a reference.
                    arrayItemModules.Add("ModuleId", Convert.ToString(drow[0]));
                    arrayItemModules.Add("ModuleName", Convert.ToString(drow[1]));
                    Modules.Add(arrayItemModules);

                    DataTable dtGroups1 = objShowTime.GetShowTimeGroup(vRoleId, vModuleId);
                    // Modules with group rows list them unless the module is named Reports.
                    // Otherwise an empty Groups list is added, except for Attendance, which is
                    // left without one so its function list can be attached afterward.
                    if (dtGroups1.Rows.Count > 0 && (drow["ModuleName"].ToString() != "Reports"))
                    {
                        Groups = new List<Dictionary<string, object>>();
                        if (dtGroups1.Rows.Count > 0)
                        {
                            foreach (DataRow drgroup in dtGroups1.Rows)
                            {
                                // A My Details group is expanded: its functions with a non-zero
                                // FunctionId come first, then the group itself. Functions 5 and 6
                                // under group 20 therefore yield 5, 6, 20.
                                if (drgroup["ModuleName"].ToString() == "My Details")
                                {
                                    int vOMId = Convert.ToInt32(drgroup["ModuleId"]);
                                    DataTable dtOptions = objShowTime.GetShowTimeFunctions(vRoleId, vOMId);
                                    if (dtOptions.Rows.Count > 0)
                                    {
                                        foreach (DataRow droption in dtOptions.Rows)
                                        {
                                            groupItemModules = new Dictionary<string, object>();
                                            if (Convert.ToInt32(droption["FunctionId"]) == 0)
                                            {
                                            }
                                            else
                                            {
                                                groupItemModules.Add("GroupId", droption["FunctionId"].ToString());
                                                groupItemModules.Add("GroupName", droption["FunctionName"].ToString());

                                                Groups.Add(groupItemModules);
                                            }
                                        }
                                    }

                                    groupItemModules = new Dictionary<string, object>();
                                    groupItemModules.Add("GroupId", drgroup["ModuleId"].ToString());
                                    groupItemModules.Add("GroupName", drgroup["ModuleName"].ToString());
                                    Groups.Add(groupItemModules);
                                }
                                else
                                {
                                    groupItemModules = new Dictionary<string, object>();
                                    groupItemModules.Add("GroupId", drgroup["ModuleId"].ToString());
                                    groupItemModules.Add("GroupName", drgroup["ModuleName"].ToString());
                                    Groups.Add(groupItemModules);
                                }
                            }
                        }
                        arrayItemModules.Add("Groups", Groups);
                    }
                    else
                    {
                        if (drow["ModuleName"].ToString() != "Attendance")
                        {
                            Groups = new List<Dictionary<string, object>>();
                            arrayItemModules.Add("Groups", Groups);
                        }
                    }
                    // Attendance gets a fresh Groups list built from its functions rather than
                    // from group rows.
                    if (drow["ModuleName"].ToString() == "Attendance")
                    {
                        Groups = new List<Dictionary<string, object>>();
                        int vOModuleId = Convert.ToInt32(drow["ModuleId"]);
                        DataTable dtOptions = objShowTime.GetShowTimeFunctions(vRoleId, vOModuleId);

                        if (dtOptions.Rows.Count > 0)
                        {
                            // The filter keeps nine exactly named Attendance functions and sorts
                            // them by FunctionId ascending.
                            DataRow[] foundRowsO = dtOptions.Select("FunctionName = 'Branch Hours' OR FunctionName = 'Attendance Hours'  OR FunctionName = 'Weekly Attendance' OR FunctionName = 'Manual Attendance'  OR FunctionName = 'Daily Attendance'  OR FunctionName = 'Lock Attendance' OR FunctionName = 'Daily TM'  OR FunctionName = 'Weekly TM' OR FunctionName = 'Mobile Attendance'", "FunctionId");

                            // Request rows are added at the start of the list, reading columns 3
                            // and 4 by position; the first one is then removed from the table and
                            // vVal is set to 1. vVal may already be 1 from the held-back module
                            // step.
                            DataRow[] foundRow = dtOptions.Select("FunctionName='Request'");
                            int vMFunctionId = 0;
                            String vMFunctionName = "";
                            if (foundRow.Length != 0)
                            {
                                foreach (DataRow drow1 in foundRow)
                                {

                                    vMFunctionId = Convert.ToInt32(drow1[3]);
                                    vMFunctionName = Convert.ToString(drow1[4]);
                                    groupItemModules = new Dictionary<string, object>();

                                    groupItemModules.Add("GroupId", Convert.ToString(vMFunctionId));
                                    groupItemModules.Add("GroupName", vMFunctionName);
                                    Groups.Add(groupItemModules);

                                }
                                dtOptions.Rows.Remove(foundRow[0]);
                                vVal = 1;

                            }

                            // Rows with FunctionId 0 are dropped, except Daily Attendance, which
                            // is always added.
                            foreach (DataRow droption in foundRowsO)
                            {
                                int id1 = dtOptions.Rows.IndexOf(droption);

                                if (droption["FunctionName"].ToString() == "Daily Attendance")
                                {
                                    groupItemModules = new Dictionary<string, object>();

                                    groupItemModules.Add("GroupId", droption["FunctionId"].ToString());
                                    groupItemModules.Add("GroupName", droption["FunctionName"].ToString());
                                    Groups.Add(groupItemModules);


                                    // When vVal is 1, a further entry built from the last Request
                                    // id and name read is placed right after Daily Attendance.
                                    if (vVal == 1)
                                    {
                                        groupItemModules = new Dictionary<string, object>();

                                        groupItemModules.Add("GroupId", vMFunctionId.ToString());
                                        groupItemModules.Add("GroupName", vMFunctionName);
                                        Groups.Add(groupItemModules);
                                    }
                                }
                                else
                                {
                                    if (Convert.ToInt32(droption["FunctionId"]) == 0)
                                    {

                                    }
                                    else
                                    {

                                        groupItemModules = new Dictionary<string, object>();

                                        groupItemModules.Add("GroupId", droption["FunctionId"].ToString());
                                        groupItemModules.Add("GroupName", droption["FunctionName"].ToString());
                                        Groups.Add(groupItemModules);
                                    }

                                }

                            }
                            // The Groups list is attached only when Attendance has at least one
                            // function row.
                            arrayItemModules.Add("Groups", Groups);
                        }
                    }
                }
                // Result is always True on this path, because failures return the error text
                // instead of JSON.
                MyModules.Add("Result", "True");
                MyModules.Add("Modules", Modules);

                return giveJson(MyModules);
            }
            catch (Exception er)
            {
                vErrorFlag = true;
                vErrorLog = "GetModuleListXML:-" + er.Message;
                return vErrorLog;
            }

        }

        /// <summary>
        /// Looks up role rows for an employee code and password through the data helper. A null
        /// table is a failure and yields null with the error state set; an empty table is returned
        /// as is.
        /// </summary>
        public DataTable GetEmpRole(string vEmpCode, string vPassword)
        {
            try
            {
                ClearErrors();
                DataTable dt = objdatahelper.GetEmpRole(vEmpCode, vPassword);

                if (dt == null)
                { throw new Exception(objdatahelper.ErrorLog); }

                return dt;

            }
            catch (Exception e)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpRole :" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Saves an employee edit by handing the current JSON to EmployeeControllerI in Edit mode,
        /// together with a temp directory and a unique file path. Returns JSON with Result and
        /// ErrorMessage, where ErrorMessage is the controller's returned text and a return of -1 is
        /// reported with Result False.
        /// </summary>
        public string SaveEmpDetails(int vAccountId, string CurrentJson, int ModuleId, int UserId, int RoleId)
        {
            //SaveEmployee CurrentJson, Module Id, UserId, Role Id
            try
            {
                string vTempDir = HostingEnvironment.MapPath("~\\Temp\\");
                EmployeeControllerI objEmpController = new EmployeeControllerI(vAccountId);
                // The file name joins a day stamp with a new GUID, so separate saves get distinct
                // paths; the existence check only clears a leftover file with the same name.
                string vFilePath = Path.Combine(vTempDir, DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString("N") + ".xml");
                if (File.Exists(vFilePath))
                {
                    File.Delete(vFilePath);
                }
                string vStaus = "15";
                string vErrorMsg = objEmpController.EmployeeCommonEntryPoint(UserId, vTempDir, 0, vFilePath, "", CurrentJson, "", UserId.ToString(), 0, 0, "", "", 0, "Edit", RoleId, ModuleId, vStaus);

                // The temp file is removed before the result is checked; File.Delete does not
                // throw when the file is absent, so this step holds whether or not the controller
                // created the file.
                File.Delete(vFilePath);

                if (vErrorMsg == "-1")
                {
                    throw new Exception(objEmpController.ErrorLog);
                }
                // The success reply pairs Result True with the controller's message, which the
                // caller reads as ErrorMessage.
                Dictionary<String, String> EMPRole = new Dictionary<string, string>();
                EMPRole.Add("Result", "True");
                EMPRole.Add("ErrorMessage", vErrorMsg);

                return giveJson(EMPRole);
            }
            catch (Exception ex)
            {
                // This catch sets ErrorFlag and ErrorLog and still returns JSON, with Result False
                // and the message prefixed SaveEmpDetails#.
                ErrorFlag = true; ErrorLog = "SaveEmpDetails# " + ex.Message;
                Dictionary<String, String> EMPRole = new Dictionary<string, string>();
                EMPRole.Add("Result", "False");
                EMPRole.Add("ErrorMessage", ErrorLog);

                return giveJson(EMPRole);
            }
        }

        /// <summary>
        /// Returns the weekly My Schedule view for a user after ACL and branch checks. The
        /// employee's branch, or the user's top first branch when that is 0, must be accessible to
        /// pUserId. The week for pDate, or the current week when vFlag is 0, is then resolved and
        /// passed to EmployeeViewForMySch. Paging, sort, search and width are forwarded unchanged,
        /// and failures return text prefixed LoadSchWeekData rather than view data.
        /// </summary>
        public string LoadSchMonthDataForMySch(int vFlag, int vAccountId, int vUserId, string pDate, int pOffset, string pMode, string pDetails, int pModeId, string pFuncId,
            int pRoleId, string pType, int pUserId, int pLimit, int pWinWidth, int pView, int pSort, int pWise, int pPageNo, string pSearch = "")
        {
            try
            {
                ClearErrors();
                int vBranchId = objEmpI.GetBranchIdByEmpId(vUserId);
                DateTime vDStartDate = new DateTime(1900, 1, 1);
                DateTime vDEndDate = new DateTime(1900, 1, 1);
                DateTime vPMonStartdate = new DateTime(1900, 1, 1);
                DateTime vPMonOverStartdate = new DateTime(1900, 1, 1);

                if (vFlag == 0)
                {
                    // With vFlag 0, the caller's pDate is replaced by the current week's start;
                    // InvalidDay is the failure sentinel.
                    pDate = GetStartDateOfWeek();
                    if (pDate == "InvalidDay")
                    {
                        throw new Exception(ObjSys.ErrorLog);
                    }
                }

                // Offset and limit are stored in class fields as well as passed on, so later
                // methods on this instance see them.
                cOffset = pOffset;
                cLimit = pLimit;
                CheckACL.ACLCheck objACLCheck = new CheckACL.ACLCheck(vAccountId);
                Systems.UserManagement objUserManagement = new Systems.UserManagement(vAccountId);
                ACLI.Acl aclObj = new ACLI.Acl(vAccountId);
                bool reqAcl = objACLCheck.CheckRoleAcl(pRoleId, pModeId, pType, pFuncId);
                if (reqAcl == true)
                {
                    //-----------------Do if Acl == true -------------------//
                    if (vBranchId == 0)
                    {
                        // A branch id of 0 falls back to the user's top first branch. A return of
                        // -1 is a failure, reported with the user management log when its error
                        // flag is set.
                        int vTopFirstBranchId = objUserManagement.GetUserTopFirstBranch(pUserId);
                        if (vTopFirstBranchId == -1)
                        {
                            if (objUserManagement.ErrorFlag == true)
                            {
                                throw new Exception(objUserManagement.ErrorLog);
                            }
                            else
                            {
                                throw new Exception("Unknown Exception in GetUserTopBranch");
                            }
                        }
                        vBranchId = vTopFirstBranchId;
                    }


                    // The access check returns -1 for a lookup error and 0 for no access; any
                    // other value allows access. Both 0 and a failed role ACL end in Access
                    // Denied.
                    int vuserBranchAccess = aclObj.CheckUserBranchAccess(pUserId, vBranchId);
                    if (vuserBranchAccess == -1)
                    {
                        if (aclObj.ErrorFlag == true)
                        {
                            throw new Exception(aclObj.ErrorLog);
                        }
                        else
                        {
                            throw new Exception("Unknown Exception in CheckUserBranchAccess");
                        }
                    }

                    if (vuserBranchAccess == 0) // no branch  access
                    {
                        throw new Exception("Access Denied");
                    }
                    SystemParameter.SystemParam objSys = new SystemParameter.SystemParam(cAccountId);
                    DateTime vfirstdate = new DateTime(1, 1, 1);
                    // pDate is parsed with the en-CA culture and passed to
                    // GetStartDateOfSelectedWeek, whose InvalidDay result is a failure.
                    vfirstdate = DateTime.Parse(pDate, CultureInfo.CreateSpecificCulture("en-CA"));
                    string vFirstDateOfWeek = objSys.GetStartDateOfSelectedWeek(vfirstdate);

                    if (vFirstDateOfWeek == "InvalidDay")
                    {
                        if (objSys.ErrorFlag)
                        {
                            throw new Exception(objSys.ErrorLog);
                        }
                        else
                        {
                            throw new Exception("Unknown Exception in GetStartDateOfSelectedWeek");
                        }
                    }

                    bool vCommonData;

                    int vLoopCount = 0;

                    // pView is set to Weekly before the branches are tested, so the range is
                    // always seven days: loop count 6 puts the end six days after the start.
                    pView = (int)CreateJsonClass.View.Weekly;
                    if (pView == (int)CreateJsonClass.View.Weekly)
                    {
                        vLoopCount = 6;

                    }
                    else if (pView == (int)CreateJsonClass.View.Daily)
                    {
                        vLoopCount = 0;
                    }
                    else if (pView == (int)CreateJsonClass.View.TwoWeekly)
                    {
                        vLoopCount = 13;
                    }
                    else if (pView == (int)CreateJsonClass.View.FourWeekly)
                    {
                        vLoopCount = 27;
                    }

                    // For a week starting on day 8, the range runs from day 8 to day 14,
                    // vPMonStartdate is day 7 and vPMonOverStartdate is day 15.
                    vDStartDate = objCommon.StoreDate(vFirstDateOfWeek);
                    vDEndDate = vDStartDate.Date.AddDays(vLoopCount);
                    vPMonStartdate = vDStartDate.Date.AddDays(-1);
                    vPMonOverStartdate = vDEndDate.Date.AddDays(1);

                    // SetSchWeekCommonData runs for the range, branch and user before the view is
                    // built. The view then receives the class-level cAvailInTime, cNightPay,
                    // cNightInTime, cNightOutTime and cBranchNightFlag values, and a false return
                    // aborts with its error log.
                    vCommonData = SetSchWeekCommonData(vDStartDate, vDEndDate, vBranchId, pUserId);
                    if (vCommonData == false)
                    {
                        if (ErrorFlag == true)
                        {
                            throw new Exception(ErrorLog);
                        }
                        else
                        {
                            throw new Exception("Unknown Exception in SetSchWeekCommonData");
                        }
                    }
                    string gData = EmployeeViewForMySch(vBranchId, pLimit, pMode, pOffset, pUserId, vDStartDate, vDEndDate,
                        vPMonStartdate, vPMonOverStartdate, pWinWidth, pSort, cAvailInTime, cNightPay, cNightInTime,
                        cNightOutTime, cBranchNightFlag, pPageNo, pSearch);
                    // An empty string from the view counts as failure and is reported with the
                    // view's error log when its flag is set.
                    if (gData == "")
                    {
                        if (ErrorFlag == true)
                        {
                            throw new Exception(ErrorLog);
                        }
                        else
                        {
                            throw new Exception("Unknown Exception in EmployeeView");
                        }
                    }
                    return gData;
                }
                else
                    throw new Exception("Access Denied");
            }
            catch (Exception ex)
            {
                // The catch returns the error text as the result, so callers cannot tell it from
                // view data without checking the error flag.
                ErrorFlag = true;
                ErrorLog = "LoadSchWeekData  : " + ex.Message;
                return ErrorLog;
            }
        }
    }
}
