/*
 * Serves the manual-attendance endpoint. Each request needs a session holding account, employee
 * and role ids. A Varification object decrypts and validates the encrypted payload, and its Func
 * value then picks one of three handlers. Each handler asks a Man_Att_Json object for a JSON
 * string and treats an empty reply as a failure, returning the error message as JSON instead of
 * throwing. The entry point encrypts whatever string comes back, so successes and handler errors
 * reach the client in the same encrypted form. The session ids and the Varification instance live
 * in fields, which the entry point must set before any handler reads them.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ErrorHandler;

namespace GaldaLia
{
    public class wcfManualAttendance : IwcfManualAttendance
    {
        /// <summary>
        /// Created anew on every request in ManualAttendance. After CheckAndValidateJson has run,
        /// the handlers read their inputs (dates, branch, module, paging, flags) from its
        /// properties.
        /// </summary>
        private Varification ocVerification;
        
        /// <summary>
        /// Captured once when the service object is built. The methods below read
        /// HttpContext.Current directly rather than this field.
        /// </summary>
        private readonly System.Web.HttpContext context;
        ErrorHandler.ErrorHandlerClass objWEL = new ErrorHandler.ErrorHandlerClass();
        /// <summary>
        /// Session-derived ids are filled in by ManualAttendance and stay 0 until then. This is why
        /// the handlers must only be reached through that method.
        /// </summary>
        private int SAccountId = 0;
        private int SUserId = 0;
        private int SRoleId = 0;

        public wcfManualAttendance()
        {
            context = System.Web.HttpContext.Current;
        }
        /// <summary>
        /// Every path that reaches a return yields a string encrypted by Varification, whether it
        /// carries data, an error message or "Invalid Session". The steps must run in this order:
        /// session check, decrypt, validate, dispatch, encrypt. Each step depends on state set by
        /// the one before.
        /// </summary>
        public string ManualAttendance(cManualAttendance objER)
        {
            try
            {
                string vResult = string.Empty;
                // A Varification built with a fixed account number exists at this point only so
                // that the session-failure reply below can still be encrypted.
                ocVerification = new Varification(53);
                // All session keys must be present. If any is missing, no handler runs and an
                // encrypted "Invalid Session" is returned.
                if(!(System.Web.HttpContext.Current.Session["AccountId"] != null && System.Web.HttpContext.Current.Session["Emp_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null))
                {
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }
                SAccountId = Convert.ToInt32(System.Web.HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32 (System.Web.HttpContext.Current.Session["Emp_Id"]);
                SRoleId= Convert.ToInt32(System.Web.HttpContext.Current.Session["Role_Id"]);
                // Rebuilt with the session's own account, so decryption of the request and
                // encryption of the reply both use that account.
                ocVerification = new Varification(SAccountId);

                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vKey = string.Empty;
                string decryptedJson = ocVerification.DecryptCipherText(objER.encryptedJson);
                // A null result means decryption failed. ErrorLog is appended to the message only
                // when ErrorFlag is set.
                if (decryptedJson == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                // Validation must succeed before Func and the other request values are read below.
                bool isValidJson = ocVerification.CheckAndValidateJson(decryptedJson);
                if (!isValidJson)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in CheckAndValidateJson");
                }
                // A Func value that matches no case leaves vResult empty. An encrypted empty
                // string is then returned rather than an error.
                switch (ocVerification.Func)
                {
                    case "GetEmpsForManualAttendance":
                        vResult = GetEmpsForManualAttendance(objER);
                        break;
                    case "GetEmpsHrsManAtt":
                        vResult = GetEmpsHrsManAtt(objER);
                        break;
                    case "SaveManualAttendance":
                        vResult = SaveManualAttendance(objER);
                        break;
                }

                string encryptedJsonResult = ocVerification.GetEncryptedJson(vResult);
                if (encryptedJsonResult == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                return encryptedJsonResult;
            }
            catch (Exception e)
            {
                // Any exception above becomes a JSON string of its message and is encrypted with
                // whichever Varification instance was last assigned.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vResult = string.Empty;
                vResult = giveJson(e.Message);
                return ocVerification.GetEncryptedJson(vResult);
            }
        }
        /// <summary>
        /// Fetches the paged, searchable employee list for one date, passing the session user as a
        /// string. An empty reply from GetEmpsForManAtt counts as failure. The catch returns that
        /// failure message as JSON, so the caller encrypts it like a normal result.
        /// </summary>
        private string GetEmpsForManualAttendance(cManualAttendance objER)
        {
            try
            {
                string vResult = string.Empty;
                Man_Att_Json Man_Att_JsonObj = new Man_Att_Json(SAccountId);
                string vEmpJson = Man_Att_JsonObj.GetEmpsForManAtt(ocVerification.FromDate, ocVerification.Mode,ocVerification.BranchId,ocVerification.ModuleId,ocVerification.FunctionId,ocVerification.Limit,ocVerification.PageNo,ocVerification.SearchString,SUserId.ToString());
                if (vEmpJson == string.Empty)
                {
                    if (Man_Att_JsonObj.ErrorFlag)
                    {
                        throw new Exception("GetEmpsForManAtt" + Man_Att_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEmpsForManAtt");
                }
                vResult = vEmpJson;
                return vResult;
            }
            catch (Exception e)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vResult = string.Empty;
                vResult = giveJson(e.Message);
                return vResult;
            }
        }
        /// <summary>
        /// FlagHrs chooses the query. 1 or 2 go to GetEmpDetManAtt with the flag passed on; 3 goes
        /// to the per-day GetEmpDayDetManAtt. Both take the employee, the date range, the branch
        /// and the session user.
        /// </summary>
        private string GetEmpsHrsManAtt(cManualAttendance objER)
        {
            try
            {
                string vResult = string.Empty;
                Man_Att_Json Man_Att_JsonObj = new Man_Att_Json(SAccountId);
                if (ocVerification.FlagHrs == 1 || ocVerification.FlagHrs == 2)
                {
                    string vEmpHrsJson = Man_Att_JsonObj.GetEmpDetManAtt(ocVerification.EmpId, ocVerification.FromDate, ocVerification.ToDate, ocVerification.BranchId, SUserId.ToString(), ocVerification.FlagHrs);
                    if (vEmpHrsJson == string.Empty)
                    {
                        if (Man_Att_JsonObj.ErrorFlag)
                        {
                            throw new Exception("GetEmpsForManAtt" + Man_Att_JsonObj.ErrorLog);
                        }
                        throw new Exception("Unknown Exception in GetEmpsForManAtt");
                    }
                    vResult = vEmpHrsJson;
                    return vResult;
                }
                else if (ocVerification.FlagHrs == 3)
                {
                    string vEmpHrsJson = Man_Att_JsonObj.GetEmpDayDetManAtt(ocVerification.EmpId, ocVerification.FromDate, ocVerification.ToDate, ocVerification.BranchId, SUserId.ToString());
                    if (vEmpHrsJson == string.Empty)
                    {
                        if (Man_Att_JsonObj.ErrorFlag)
                        {
                            throw new Exception("GetEmpsForManAtt" + Man_Att_JsonObj.ErrorLog);
                        }
                        throw new Exception("Unknown Exception in GetEmpsForManAtt");
                    }
                    vResult = vEmpHrsJson;
                    return vResult;
                }
                // Reached only when FlagHrs is not 1, 2 or 3; the caller then encrypts an empty
                // string.
                return vResult;
            }
            catch (Exception e)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vResult = string.Empty;
                vResult = giveJson(e.Message);
                return vResult;
            }
        }

        /// <summary>
        /// Sends MAData together with the flag, branch, module, function, session user and job role
        /// to SaveManualAtt. A non-empty reply is passed through unchanged; an empty one is turned
        /// into an error message.
        /// </summary>
        private string SaveManualAttendance(cManualAttendance objER)
        {
            try
            {
                string vResult = string.Empty;
                Man_Att_Json Man_Att_JsonObj = new Man_Att_Json(SAccountId);
                string vSaveResult = Man_Att_JsonObj.SaveManualAtt(ocVerification.FlagHrs, ocVerification.BranchId,ocVerification.ModuleId,ocVerification.FunctionId,SUserId,ocVerification.JobroleId,ocVerification.MAData);
                if (vSaveResult == string.Empty)
                {
                    if (Man_Att_JsonObj.ErrorFlag)
                    {
                        throw new Exception("SaveManAtt" + Man_Att_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in SaveManAtt");
                }
                vResult = vSaveResult;
                return vResult;
            }
            catch (Exception e)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vResult = string.Empty;
                vResult = giveJson(e.Message);
                return vResult;
            }
        }

        /// <summary>
        /// Serializes any value with Jayrock. For an exception message this gives a quoted JSON
        /// string, so Bad input becomes "Bad input".
        /// </summary>
        private string giveJson(object convertme)
        {
            string result = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return result;
        }
    }

}
