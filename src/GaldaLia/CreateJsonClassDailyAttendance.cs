/*
 * Builds the JSON and XML payloads for one employee's compliance answers and for daily or weekly
 * attendance views, as part of the CreateJsonClass partial class. The compliance path reads the
 * employee's compliance rows through objdatahelper, copies the columns onto a Compliance object,
 * flattens them into a dictionary of strings and serializes it with Jayrock. The attendance path
 * first replaces a sentinel date range with one built from a system parameter. It then gathers
 * role access, branch, comment, employee, attendance, TR and shift tables and hands them all to
 * GenrateEmpAttXML. The public methods catch their own exceptions, record them in
 * ErrorFlag/ErrorLog or vErrorFlag/vErrorLog, and return the message text in place of JSON or XML,
 * so callers must check those flags rather than the returned string.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using Common;
using Employees;
using Jayrock.Json;
using Organization;

namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        //#####################################################Documents Json##################################
        #region EmployeeDocumentUpdateBySelective
        public string GetEmpComplianceJson(int vEmpId,int vAccountId)
        {
            try
            {
                Dictionary<string, object> vCompliance = new Dictionary<string, object>();
                DataTable objEmpDT = GetComplianceByEmpIdDt(vEmpId);
                // A null table means GetComplianceByEmpIdDt already caught the failure and wrote
                // ErrorLog. Rethrowing it makes the catch below prefix it again, giving messages
                // like "GetEmpComplianceJson# GetComplianceByEmpIdDt# ...".
                if (objEmpDT == null)
                {
                    throw (new Exception(ErrorLog));
                }
                Compliance objEmpCompliance = new Compliance(vAccountId);
                // Every row writes to the same Compliance object, so with several rows only the
                // last row's values reach the JSON. With no rows, the values are whatever the
                // Compliance constructor left.
                foreach (DataRow nRow in objEmpDT.Rows)
                {
                    // Convert.ToInt32 throws on DBNull or non-numeric column values, which sends
                    // the whole call to the catch block and returns error text instead of partial
                    // JSON.
                    objEmpCompliance.ComplianceId.vValue = Convert.ToInt32(nRow["Id"]);
                    objEmpCompliance.ListAQues1.vValue = Convert.ToInt32(nRow["ListAQues1"]);
                    objEmpCompliance.ListAQues2.vValue = Convert.ToInt32(nRow["ListAQues2"]);
                    objEmpCompliance.ListAQues3.vValue = Convert.ToInt32(nRow["ListAQues3"]);
                    objEmpCompliance.ListAQues4.vValue = Convert.ToInt32(nRow["ListAQues4"]);
                    objEmpCompliance.ListAQues5.vValue = Convert.ToInt32(nRow["ListAQues5"]);
                    objEmpCompliance.ListAQues6.vValue = Convert.ToInt32(nRow["ListAQues6"]);
                    objEmpCompliance.ListAQues7.vValue = Convert.ToInt32(nRow["ListAQues7"]);
                    objEmpCompliance.ListAQues8.vValue = Convert.ToInt32(nRow["ListAQues8"]);
                    objEmpCompliance.ListAQues9.vValue = Convert.ToInt32(nRow["ListAQues9"]);
                    objEmpCompliance.ListAQues10.vValue = Convert.ToInt32(nRow["ListAQues10"]);
                    //ListBG1
                    objEmpCompliance.ListBG1Ques1.vValue = Convert.ToInt32(nRow["ListBG1Ques1"]);
                    objEmpCompliance.ListBG1Ques2.vValue = Convert.ToInt32(nRow["ListBG1Ques2"]);
                    objEmpCompliance.ListBG1Ques3.vValue = Convert.ToInt32(nRow["ListBG1Ques3"]);
                    objEmpCompliance.ListBG1Ques4.vValue = Convert.ToInt32(nRow["ListBG1Ques4"]);
                    //ListBG2
                    objEmpCompliance.ListBG2Ques1.vValue = Convert.ToInt32(nRow["ListBG2Ques1"]);
                    objEmpCompliance.ListBG2Ques2.vValue = Convert.ToInt32(nRow["ListBG2Ques2"]);
                    objEmpCompliance.ListBG2Ques3.vValue = Convert.ToInt32(nRow["ListBG2Ques3"]);
                    //Step2
                    objEmpCompliance.Step2Ques1.vValue = Convert.ToInt32(nRow["Step2Ques1"]);
                    objEmpCompliance.Step2Ques2.vValue = Convert.ToInt32(nRow["Step2Ques2"]);
                    objEmpCompliance.Step2Ques3.vValue = Convert.ToInt32(nRow["Step2Ques3"]);
                    objEmpCompliance.Step2Ques4.vValue = Convert.ToInt32(nRow["Step2Ques4"]);
                    objEmpCompliance.Step2Ques5.vValue = Convert.ToInt32(nRow["Step2Ques5"]);
                    objEmpCompliance.Step2Ques6.vValue = Convert.ToInt32(nRow["Step2Ques6"]);

                    objEmpCompliance.chkStep3Copy1.vValue = Convert.ToInt32(nRow["chkStep3Copy1"]);
                    objEmpCompliance.chkStep3Copy2.vValue = Convert.ToInt32(nRow["chkStep3Copy2"]);
                    // The stored text must match the layout exactly with two-digit day and month,
                    // e.g. "05/03" followed by a four-digit year parses as the 5th of March. A
                    // value carrying a time part or any other layout throws FormatException.
                    objEmpCompliance.FollowUpDate.vValue =
                        DateTime.ParseExact(nRow["FollowUpDate"].ToString(), "dd/MM/yyyy",
                            CultureInfo.InvariantCulture);


                    objEmpCompliance.CompList.vValue = Convert.ToInt32(nRow["CompList"]);
                }
                // Every value is converted to a string, so the JSON carries all answers as string
                // values rather than numbers.
                vCompliance.Add("ComplianceId", objEmpCompliance.ComplianceId.vValue.ToString());
                vCompliance.Add("ListAQues1", objEmpCompliance.ListAQues1.vValue.ToString());
                vCompliance.Add("ListAQues2", objEmpCompliance.ListAQues2.vValue.ToString());
                vCompliance.Add("ListAQues3", objEmpCompliance.ListAQues3.vValue.ToString());
                vCompliance.Add("ListAQues4", objEmpCompliance.ListAQues4.vValue.ToString());
                vCompliance.Add("ListAQues5", objEmpCompliance.ListAQues5.vValue.ToString());
                vCompliance.Add("ListAQues6", objEmpCompliance.ListAQues6.vValue.ToString());
                vCompliance.Add("ListAQues7", objEmpCompliance.ListAQues7.vValue.ToString());
                vCompliance.Add("ListAQues8", objEmpCompliance.ListAQues8.vValue.ToString());
                vCompliance.Add("ListAQues9", objEmpCompliance.ListAQues9.vValue.ToString());
                vCompliance.Add("ListAQues10", objEmpCompliance.ListAQues10.vValue.ToString());
                //ListBG1
                vCompliance.Add("ListBG1Ques1", objEmpCompliance.ListBG1Ques1.vValue.ToString());
                vCompliance.Add("ListBG1Ques2", objEmpCompliance.ListBG1Ques2.vValue.ToString());
                vCompliance.Add("ListBG1Ques3", objEmpCompliance.ListBG1Ques3.vValue.ToString());
                vCompliance.Add("ListBG1Ques4", objEmpCompliance.ListBG1Ques4.vValue.ToString());
                //ListBG2
                vCompliance.Add("ListBG2Ques1", objEmpCompliance.ListBG2Ques1.vValue.ToString());
                vCompliance.Add("ListBG2Ques2", objEmpCompliance.ListBG2Ques2.vValue.ToString());
                vCompliance.Add("ListBG2Ques3", objEmpCompliance.ListBG2Ques3.vValue.ToString());
                //Step2
                vCompliance.Add("Step2Ques1", objEmpCompliance.Step2Ques1.vValue.ToString());
                vCompliance.Add("Step2Ques2", objEmpCompliance.Step2Ques2.vValue.ToString());
                vCompliance.Add("Step2Ques3", objEmpCompliance.Step2Ques3.vValue.ToString());
                vCompliance.Add("Step2Ques4", objEmpCompliance.Step2Ques4.vValue.ToString());
                vCompliance.Add("Step2Ques5", objEmpCompliance.Step2Ques5.vValue.ToString());
                vCompliance.Add("Step2Ques6", objEmpCompliance.Step2Ques6.vValue.ToString());

                vCompliance.Add("chkStep3Copy1", objEmpCompliance.chkStep3Copy1.vValue.ToString());
                vCompliance.Add("chkStep3Copy2", objEmpCompliance.chkStep3Copy2.vValue.ToString());
                // The date is written with its own ToString, so its output format follows that
                // call and not the dd/MM/yyyy layout it was parsed from.
                vCompliance.Add("FollowUpDate", objEmpCompliance.FollowUpDate.vValue.ToString());

                vCompliance.Add("CompList", objEmpCompliance.CompList.vValue.ToString());

                return giveJson(vCompliance);
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                // The error text is returned in place of JSON; callers can tell the two apart only
                // through ErrorFlag.
                ErrorLog = "GetEmpComplianceJson# " + ex.Message;
                return ErrorLog;
            }
        }

        #endregion
        /// <summary>
        /// Wraps the data helper call. On failure it copies the helper's ErrorLog into this class's
        /// ErrorLog and returns null instead of throwing, leaving the caller to decide how to
        /// report it.
        /// </summary>
        private DataTable GetComplianceByEmpIdDt(int pEmpId)
        {
            try
            {
                ClearErrors();
                DataTable DT = objdatahelper.GetComplianceByEmpIdDt(pEmpId);
                if (DT == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }
                return DT;
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = "GetComplianceByEmpIdDt# " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Serializes the object with Jayrock's JsonConvert; for the dictionary built above this
        /// yields one JSON object keyed by the dictionary keys. It does not catch, so a
        /// serialization error surfaces in the caller's catch block.
        /// </summary>
        private string giveJson(Object convertme)
        {
            string js = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return js;
        }

        #region "GenerateDailyXMLv2 and MRU"

        /// <summary>
        /// Resolves the date range, then delegates to GenerateDailyXMLv2 and passes its XML, or its
        /// error text, straight through.
        /// </summary>
        public string GenerateDailyXMLMRUv2(int vAccountId, DateTime vFromDate, int vBranchId, int vLastRecId, int vLimit, string vMode, string vSearchString, string vOrderCol, int vUserId, string vDetails, int vModeId, string vFuncId, int vRoleId, string vType, int vDefaulter, int vViewSts, int vEmpId, DateTime vToDate, string vAttMode)
        {
            try
            {
                ClearErrors();
                bool vFlag = true;
                DateTime tDateTime = new DateTime(1900, 1, 1);
                // Both comparisons return 0 only when vFromDate equals 1900-01-01 and vToDate
                // equals vFromDate, i.e. the caller sent the sentinel date for both ends. Any
                // other range is used as given.
                int vFromDbl_time = DateTime.Compare(vFromDate, tDateTime);
                int vToDbl_time = DateTime.Compare(vFromDate, vToDate);

                if (vFromDbl_time == 0 && vToDbl_time == 0)
                {
                    // For DMA the range collapses to a single day: both ends become StoreDate of
                    // the configured week-start value.
                    if (vAttMode == "DMA")
                    {
                        SystemParameter.SystemParam objSystemParam = new SystemParameter.SystemParam(vAccountId);
                        string vDay = objSystemParam.GetStartDateOfWeek();
                        // When the parameter is "InvalidDay" and ErrorFlag is not set, nothing is
                        // thrown and both dates stay at 1900-01-01.
                        if (vDay == "InvalidDay")
                        {
                            if (objSystemParam.ErrorFlag == true)
                            {
                                throw (new Exception(objSystemParam.ErrorLog));
                            }
                        }
                        else
                        {
                            Common.clsComman objCommon = new Common.clsComman(vAccountId);
                            vFromDate = objCommon.StoreDate(vDay);
                            vToDate = objCommon.StoreDate(vDay);
                        }
                    }
                    // A mode other than DMA or WMA leaves the sentinel dates unchanged.
                    if (vAttMode == "WMA")
                    {
                        SystemParameter.SystemParam objSystemParam = new SystemParameter.SystemParam(vAccountId);
                        string vDay = objSystemParam.GetStartDateOfWeek();
                        if (vDay == "InvalidDay")
                        {
                            if (objSystemParam.ErrorFlag == true)
                            {
                                throw (new Exception(objSystemParam.ErrorLog));
                            }
                        }
                        else
                        {
                            Common.clsComman objCommon = new Common.clsComman(vAccountId);
                            vFromDate = objCommon.StoreDate(vDay);
                            // WMA covers seven days inclusive, so a start on the 10th gives an end
                            // on the 16th, with the time part dropped by Date.
                            vToDate = vFromDate.Date.AddDays(6);
                        }
                    }
                }
                if (vFlag)
                {
                    string vXmlString = String.Empty;
                    // Arguments follow GenerateDailyXMLv2's own parameter order, in which
                    // vDefaulter, vRoleId and vFuncId come before vViewSts. vDetails, vModeId and
                    // vType are not forwarded.
                    vXmlString = GenerateDailyXMLv2(vAccountId, vFromDate, vBranchId, vLastRecId, vLimit, vMode, vSearchString, vOrderCol, vUserId, vDefaulter, vRoleId, vFuncId, vViewSts, vEmpId, vToDate, vAttMode);
                    // An empty result with ErrorFlag set becomes an exception carrying vErrorLog.
                    // A non-empty result, including an error message from GenerateDailyXMLv2's
                    // catch block, is returned unchanged.
                    if (vXmlString == "")
                    {
                        if (ErrorFlag)
                        {
                            throw (new Exception(vErrorLog));
                        }
                    }
                    else
                    {
                        // Assigns the class-level objCommon member, not a local variable.
                        objCommon = new Common.clsComman(vAccountId);
                        bool vLogFlag = true;
                        if (vLogFlag == false)
                        {
                            if (objCommon.ErrorFlag)
                            {
                                throw (new Exception(objCommon.ErrorLog));
                            }
                        }
                        else
                        {
                            return vXmlString;
                        }
                    }
                    return vXmlString;
                }
                else
                {
                    throw (new Exception("Access Denied"));
                }
            }
            catch (Exception ex)
            {
                // Unlike the compliance methods, this path records failures in vErrorFlag and
                // vErrorLog.
                vErrorFlag = true;
                vErrorLog = "GenerateDailyXMLMRUv2 :- " + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Gathers every table the attendance XML needs and returns GenrateEmpAttXML's output. In
        /// DMA mode it lists employees for one day; in WMA mode it loads one employee's detail over
        /// the range. It also sets vLastEmpIDOffset for the next request.
        /// </summary>
        public string GenerateDailyXMLv2(int vAccountId, DateTime vFromDate, int vBranchId, int vLastRecId, int vLimit, string vMode, string vSearchString, string vOrderCol, int vUserId, int vDefaulter, int vRoleId, string vFuncId, int vViewSts, int vEmpId, DateTime vToDate, string vAttMode)
        {
            try
            {
                ClearErrors();

                // vFuncId must be numeric text; otherwise Convert.ToInt32 throws and the call
                // returns the error message.
                DataTable tblFunctionAccess = objdatahelper.GetRoleFunctionAccess(vRoleId,Convert.ToInt32(vFuncId));
                if (tblFunctionAccess == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }

                Organization.Company objCompany = new Organization.Company(vAccountId);
                DataTable dt_region = objCompany.PopulateRegion();
                if (dt_region == null)
                {
                    throw (new Exception(objCompany.ErrorLog));
                }
                CommonXMLS.CommonXML objComXml = new CommonXMLS.CommonXML(vAccountId);
                DataTable dt_userbranch = objComXml.GetUserBranchTB(vUserId);
                if (dt_userbranch == null)
                {
                    throw (new Exception(objComXml.ErrorLog));
                }
                // A branch id of 0 falls back to the first branch assigned to the requesting user.
                // If the user has none, the id stays 0.
                if (vBranchId == 0 && dt_userbranch.Rows.Count > 0)
                {
                    vBranchId = Convert.ToInt32(dt_userbranch.Rows[0]["BranchId"]);
                }

                DataTable tblAttComment = objdatahelper.AttendanceComment();
                if (tblAttComment == null)
                {
                    throw (new Exception(objdatahelper.ErrorLog));
                }

                string sumHours = "0";
                DataTable tblBranchHours = new DataTable();
                if (vAttMode == "DMA")
                {
                    // Branch hours are read for vFromDate alone, with TotalHours in the first row
                    // treated as minutes and formatted by GetHHmmStringFromMin. An empty table
                    // throws here and aborts the whole call.
                    tblBranchHours = GetBranchHourDateWiseTable(vFromDate, vFromDate, vBranchId, vUserId);
                    sumHours = GetHHmmStringFromMin(Convert.ToDouble(tblBranchHours.Rows[0]["TotalHours"]));
                }
                else
                {
                    // WMA passes "0" and an empty tblBranchHours on to GenrateEmpAttXML.
                    sumHours = "0";
                }

                DataTable tblRowInfo = new DataTable();
                DataTable DTEmpsL = new DataTable();
                if (vAttMode == "DMA")
                {
                    // A branch id still 0 here means the requesting user had no branch. The branch
                    // of vEmpId is tried next, and if that also fails the call stops with "No
                    // Branch Found".
                    if (vBranchId == 0)
                    {
                        dt_userbranch = objComXml.GetUserBranchTB(vEmpId);
                        if (dt_userbranch == null)
                        {
                            throw (new Exception(objComXml.ErrorLog));
                        }

                        if (dt_userbranch.Rows.Count > 0)
                        {
                            DataRow rowVal = dt_userbranch.Rows[0];
                            vBranchId = Convert.ToInt32(rowVal["BranchId"]);
                        }
                        else
                        {
                            throw (new Exception("No Branch Found"));
                        }
                    }
                    var vJobRoleXML = objComXml.GetUserJobRoleXML(vUserId);
                    // The employee list is filtered by the user's job-role XML and receives
                    // vLastRecId and vLimit. Its last row's RecId later becomes the next offset.
                    tblRowInfo = objdatahelper.GetAttDAEmpsJobRoleWiseMix(vLastRecId, vFromDate, vBranchId, vLimit, vMode, vSearchString, vOrderCol, vViewSts, vUserId,vJobRoleXML, vEmpId);
                    if (tblRowInfo == null)
                    {
                        if (objdatahelper.ErrorFlag)
                        {
                            throw (new Exception(objdatahelper.ErrorLog));
                        }
                    }
                    if (tblRowInfo.Rows.Count > 0)
                    {
                        DataView view = new DataView(tblRowInfo);
                        // ToTable(true, ...) keeps only distinct EmpId values, so an employee
                        // listed on several rows appears once in the employee XML.
                        DTEmpsL = view.ToTable(true, "EmpId");
                    }
                }
                else if (vAttMode == "WMA")
                {
                    // Without an employee id, WMA takes the first employee from the same list
                    // query started at record 0. If that list is empty, vEmpId stays 0.
                    if (vEmpId == 0)
                    {
                        var vJobRoleXML = objComXml.GetUserJobRoleXML(vUserId);
                        tblRowInfo = objdatahelper.GetAttDAEmpsJobRoleWiseMix(0, vFromDate, vBranchId, vLimit, vMode,
                            vSearchString, vOrderCol, vViewSts, vUserId, vJobRoleXML, vEmpId);
                        if (tblRowInfo == null)
                        {
                            throw (new Exception(objdatahelper.ErrorLog));
                        }
                        if (tblRowInfo.Rows.Count > 0)
                        {
                            DataRow rowVal = tblRowInfo.Rows[0];
                            vEmpId = Convert.ToInt32(rowVal["EmpId"]);
                        }
                    }
                    // tblRowInfo is replaced by the chosen employee's detail from vFromDate
                    // through vToDate.
                    tblRowInfo = GetEmpWeeklyAttDetail(vEmpId, vFromDate, vToDate);
                    if (tblRowInfo == null)
                    {
                        if (ErrorFlag)
                        {
                            throw (new Exception(ErrorLog));
                        }
                    }
                    if (tblRowInfo.Rows.Count > 0)
                    {
                        DataView view = new DataView(tblRowInfo);
                        // The weekly detail names its column Emp_Id instead of EmpId, and
                        // GenerateEMP_Xmlv3 receives vAttMode alongside the table.
                        DTEmpsL = view.ToTable(true,"Emp_Id");
                    }
                }
                DataTable vDTempAtt = new DataTable();
                DataTable vDTempTR = new DataTable();
                DataTable vDTempShft;

                // On the normal path, attendance, TR and shift data cover the full range. Each
                // query is keyed by employee XML rebuilt from the distinct id table.
                if (vDefaulter == 0)
                {
                    vDTempAtt = objdatahelper.AttendanceRegisterDataEmpXML(vFromDate, vToDate, GenerateEMP_Xmlv3(DTEmpsL, vAttMode));
                    if (vDTempAtt == null)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }

                    vDTempTR = objdatahelper.GetEmpTRData(vFromDate, vToDate, GenerateEMP_Xmlv3(DTEmpsL, vAttMode));
                    if (vDTempTR == null)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }
                    vDTempShft = objdatahelper.GetShiftTimeRecordData(vFromDate, vToDate,GenerateEMP_Xmlv3(DTEmpsL, vAttMode));
                    if (vDTempShft == null)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }
                }
                else
                {
                    // On the defaulter path, all three queries use vFromDate as both start and
                    // end, and employees come from tblRowInfo rather than the distinct list.
                    vDTempAtt = objdatahelper.AttendanceRegisteDefaulterEmpXML(vFromDate, vFromDate, GenerateEMP_Xmlv2(tblRowInfo));
                    if (vDTempAtt == null)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }
                    // TR rows are looked up from the attendance register XML built from vDTempAtt,
                    // so this call must stay after the attendance query.
                    vDTempTR = objdatahelper.GetEmpTRAttData(vFromDate, vFromDate, GenerateAttReg_Xml(vDTempAtt));
                    if (vDTempTR == null)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }
                    vDTempShft = objdatahelper.GetShiftTimeRecordData(vFromDate, vFromDate, GenerateEMP_Xmlv2(tblRowInfo));
                    if (vDTempShft == null)
                    {
                        throw (new Exception(objdatahelper.ErrorLog));
                    }
                }

                ClearLastEmpId();

                // In DMA, the last row's RecId becomes the offset, e.g. rows with RecId 41 through
                // 60 leave "60". In WMA with rows, the offset stays as ClearLastEmpId left it.
                // With no rows, vLastRecId is echoed back.
                if (tblRowInfo.Rows.Count > 0)
                {
                    DataRow rowVals = tblRowInfo.Rows[tblRowInfo.Rows.Count - 1];
                    if (vAttMode == "DMA")
                    {
                        vLastEmpIDOffset = Convert.ToString(rowVals["RecId"]);
                    }
                }
                else
                {
                    vLastEmpIDOffset = vLastRecId.ToString();
                }

                string vXmlString = GenrateEmpAttXML(vAccountId, vFromDate, vToDate, tblAttComment, tblRowInfo, vDTempAtt, vDTempTR, tblFunctionAccess, 992, vUserId, vDTempShft, vAttMode, sumHours, vRoleId, tblBranchHours, vEmpId);
                // An empty XML string is treated as a failure and rethrown with vErrorLog, so the
                // catch below adds this method's prefix.
                if (vXmlString == "")
                    throw (new Exception(vErrorLog));
                return vXmlString;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GenerateDailyXMLv2 :- " + ex.Message;
                return vErrorLog;
            }
        }


        #endregion


    }

}
