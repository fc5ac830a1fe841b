/*
 * Serves the quick payroll-processing endpoint through an encrypted request cycle. The session ids
 * are checked and stored first. Varification then decrypts and validates the payload, Func selects
 * one of five handlers, and the handler's string is encrypted for the reply. Each handler builds a
 * QuickProcess_Json for the session account and passes it values read from ocVerification. It
 * treats an empty reply as failure and returns the exception message as a JSON string. Several
 * steps also write trace messages through ErrorHandlerClass, which makes request inputs and raw
 * replies visible in its log.
 */
using System;
using System.Collections.Generic;

using ErrorHandler;
 
namespace GaldaLia
{
    public class wcfQuickProcess : IwcfQuickProcess
    {
        /// <summary>
        /// Created anew on every call to QuickProcess1. The handlers read period, tax year,
        /// employee, paging and flag values from it once validation has run.
        /// </summary>
        private Varification ocVerification;
        
        /// <summary>
        /// Captured at construction. The methods below read HttpContext.Current directly instead.
        /// </summary>
        private readonly System.Web.HttpContext context;
        ErrorHandler.ErrorHandlerClass objWEL = new ErrorHandler.ErrorHandlerClass();
        /// <summary>
        /// Filled from the session by QuickProcess1 and 0 until then. Every handler passes
        /// SAccountId to QuickProcess_Json, so they must run only after that step.
        /// </summary>
        private int SAccountId = 0;
        private int SUserId = 0;
        private int SRoleId = 0;

        public wcfQuickProcess()
        {
            context = System.Web.HttpContext.Current;
        }
        /// <summary>
        /// The first Varification uses a fixed account number so that "Invalid Session" can be
        /// encrypted before the session is read. The trace line that follows logs SAccountId, which
        /// on a new instance is still 0.
        /// </summary>
        public string QuickProcess1(cQuickProcess objER)
        {
            try
            {
                string vResult = string.Empty;
                ocVerification = new Varification(20);
              
                

                objWEL.GetErrorMessage("In QuickProcess1 : ", SAccountId.ToString());
                // Any missing session key stops the request here with an encrypted "Invalid
                // Session", before any payroll data is touched.
                if(!(System.Web.HttpContext.Current.Session["AccountId"] != null && System.Web.HttpContext.Current.Session["Emp_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null && System.Web.HttpContext.Current.Session["Role_Id"] != null) || System.Web.HttpContext.Current.Session["Role_Id"] == null)
                {
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }
                SAccountId = Convert.ToInt32(System.Web.HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Emp_Id"]);
                SRoleId= Convert.ToInt32(System.Web.HttpContext.Current.Session["Role_Id"]);
                // Rebuilt with the session's account, so decryption of the request and encryption
                // of the reply both use the logged-in account.
                ocVerification = new Varification(SAccountId);

                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vKey = string.Empty;
                // A null result means decryption failed. ErrorLog is appended only when ErrorFlag
                // is set.
                string decryptedJson = ocVerification.DecryptCipherText(objER.encryptedJson);
                if (decryptedJson == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEncryptedJson");
                }
                bool isValidJson = ocVerification.CheckAndValidateJson(decryptedJson);
                if (!isValidJson)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in CheckAndValidateJson");
                }
                // Func names do not all match handler names: getPayment runs getPaymentDeduction
                // and filltaxyr runs GetTaxYear. A name that matches no case leaves vResult empty,
                // and an encrypted empty string is returned.
                switch (ocVerification.Func)
                {
                    case "LoadQuickPaymentPeriod":
                        vResult = LoadQuickPaymentPeriod(objER);
                        break;
                    case "getWeekMonth":
                        vResult = getWeekMonth(objER);
                        break;
                    case "getPayment":
                        vResult = getPaymentDeduction(objER);
                        break;
                    case "SavePayDeduction":
                        vResult = SavePaymentDeduction(objER);
                        break;
                    case "filltaxyr":
                        vResult = GetTaxYear();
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
                // Exceptions from any step above become a JSON string of the message, encrypted
                // with whichever Varification instance was last assigned.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string vResult = string.Empty;
                vResult = giveJson(e.Message);
                return ocVerification.GetEncryptedJson(vResult);
            }
        }
        /// <summary>
        /// Gets the employee payroll-hours list, filtered by status, mode, search text, branch,
        /// period and tax year, with limit and page number for paging. The raw reply is logged
        /// before it is checked, so the log shows even empty replies.
        /// </summary>
        private string LoadQuickPaymentPeriod(cQuickProcess objER)
        {
            try
            {
                objWEL.GetErrorMessage("In LoadQuickPaymentPeriod : ", SAccountId.ToString());
                string vResult = string.Empty;
                QuickProcess_Json QuickProcess_JsonObj = new QuickProcess_Json(SAccountId);
                string vEmpPayrollHoursJson = QuickProcess_JsonObj.GetEmpPayrollHoursJson(ocVerification.Status, ocVerification.Limit, ocVerification.Mode, ocVerification.SearchString, SUserId, ocVerification.BranchId,ocVerification.PeriodId,ocVerification.PageNo,ocVerification.TaxYear);
                objWEL.GetErrorMessage("In vEMpDes : " + vEmpPayrollHoursJson, SAccountId.ToString());
                if (vEmpPayrollHoursJson == string.Empty)
                {
                    if (QuickProcess_JsonObj.ErrorFlag)
                    {
                        throw new Exception("GetEmpsForManAtt" + QuickProcess_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEmpsForManAtt");
                }
                vResult = vEmpPayrollHoursJson;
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
        /// Passes CurrentJson with the employee, period, session user, HrAmt, MWFlag, tax year and
        /// Process to SavePayDeduction. A non-empty reply is returned unchanged; an empty one
        /// becomes an error message.
        /// </summary>
        private string SavePaymentDeduction(cQuickProcess objER)
        {
            try
            {

                string vResult = string.Empty;
                QuickProcess_Json QuickProcess_JsonObj = new QuickProcess_Json(SAccountId);
                int taxYear=0;
                taxYear = ocVerification.TaxYear;
                string vSaveResult = QuickProcess_JsonObj.SavePayDeduction(ocVerification.CurrentJson, ocVerification.EmpId,ocVerification.PeriodId,SUserId,ocVerification.HrAmt,ocVerification.MWFlag,taxYear,ocVerification.Process);
                if (vSaveResult == string.Empty)
                {
                    if (QuickProcess_JsonObj.ErrorFlag)
                    {
                        throw new Exception("SavePayDeduction" + QuickProcess_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in SavePayDeduction");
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
        /// Lists the pay-calendar periods selected by MWFlag for the requested tax year, logging
        /// the tax year first.
        /// </summary>
        private string getWeekMonth(cQuickProcess objER)
        {
            try
            {
                string vResult = string.Empty;

                QuickProcess_Json QuickProcess_JsonObj = new QuickProcess_Json(SAccountId);

                objWEL.GetErrorMessage("taxyear : " + ocVerification.TaxYear, SAccountId.ToString());


                string vWeekMonthJson = QuickProcess_JsonObj.GetWeekMonthJsonFromPaycal(ocVerification.MWFlag,ocVerification.TaxYear);

                if (vWeekMonthJson == string.Empty)
                {
                    if (QuickProcess_JsonObj.ErrorFlag)
                    {
                        throw new Exception("GetEmpsForManAtt" + QuickProcess_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEmpsForManAtt");
                }
                vResult = vWeekMonthJson;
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
        /// Fetches one employee's payment and deduction JSON for a period, with the last two
        /// arguments fixed at 0. The trace lines log under ocVerification.AccountId rather than
        /// SAccountId.
        /// </summary>
        private string getPaymentDeduction(cQuickProcess objER)
        {
            try
            {
                string vResult = string.Empty;

                QuickProcess_Json QuickProcess_JsonObj = new QuickProcess_Json(SAccountId);
                objWEL.GetErrorMessage("EmpId:- " + ocVerification.EmpId, ocVerification.AccountId.ToString());
                objWEL.GetErrorMessage("PeriodId:- " + ocVerification.PeriodId, ocVerification.AccountId.ToString());

                string vEmpPayDeductionJson = QuickProcess_JsonObj.GetEmpPaymentsJsonNew(ocVerification.EmpId, ocVerification.PeriodId,0,0);
     
                objWEL.GetErrorMessage("GetEmpPaymentsJsonNew:- " + vEmpPayDeductionJson, ocVerification.AccountId.ToString());
                if (vEmpPayDeductionJson == string.Empty)
                {
                    if (QuickProcess_JsonObj.ErrorFlag)
                    {
                        throw new Exception("GetEmpPaymentsXML" + QuickProcess_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetEmpPaymentsXML");
                }
                vResult = vEmpPayDeductionJson;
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
        /// Uses no request values. The session account alone decides which tax years are returned.
        /// </summary>
        private string GetTaxYear()
        {
            try
            {
                string vResult = string.Empty;
                QuickProcess_Json QuickProcess_JsonObj = new QuickProcess_Json(SAccountId);
              
                string vTaxYearJson = QuickProcess_JsonObj.GetTaxYearJson();
                if (vTaxYearJson == string.Empty)
                {
                    if (QuickProcess_JsonObj.ErrorFlag)
                    {
                        throw new Exception("GetTaxYearJson" + QuickProcess_JsonObj.ErrorLog);
                    }
                    throw new Exception("Unknown Exception in GetTaxYearJson");
                }
                vResult = vTaxYearJson;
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
        /// Serializes any value with Jayrock. For an exception message this yields a quoted JSON
        /// string, which the entry point then encrypts.
        /// </summary>
        private string giveJson(object convertme)
        {
            string result = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return result;
        }
     
    }
}
