/*
 * Serves encrypted expense, fuel, car, credit card, BP number and bank-data requests for the user
 * in the current ASP.NET session. ExpenseProcess checks the session, decrypts the request with a
 * Varification object, validates it, and uses its Func value to pick one handler method. Each
 * handler takes its parameters from that same verifier plus the session user id, calls either the
 * ExpFualJson or the Exp_Manager object built for the session account, and catches its own
 * failures as a labelled JSON string. ExpenseProcess then encrypts whatever the handler returned.
 * The verifier, both back-end objects and the session ids are instance fields set by
 * ExpenseProcess, so the handlers depend on it having run first on the same instance.
 */
using System;
using Jayrock.Json;
using System.Web;
using System.Collections.Generic;
using Telerik.Reporting;
using System.ServiceModel;

namespace GaldaLia
{
    /// <summary>
    /// Per-call state lives in fields, not parameters. A handler called directly on a fresh
    /// instance finds the back-end objects and the verifier still null; the NullReferenceException
    /// is caught by that handler and returned as a JSON error string.
    /// </summary>
    public class wcfExpense : IwcfExpense
    {
        /// <summary>
        /// Verifier for the current call. After decrypting and validating, it supplies Func and
        /// every request value the handlers read (EmpId, ExpId, Status, Limit, PageNo, CurrentJson
        /// and others), and it also encrypts the reply.
        /// </summary>
        Varification ocVerification;
        /// <summary>
        /// Back-end object for the session account behind most read calls and behind AddExpense,
        /// DeletePendingRequest, StoreExpFuelCorrection and StoreExpFuelDoc. It signals failure
        /// with an empty string (or false) and describes it through ErrorFlag and ErrorLog.
        /// </summary>
        ObvoroExpense.ExpFualJson ocExpFuel;
        /// <summary>
        /// Back-end object for the session account behind the Add calls (fuel, fuel items, credit
        /// card, BP number, item details, car details), item deletion, the approval flag and both
        /// bank-data reads. After an empty return, handlers read only its ErrorLog.
        /// </summary>
        ObvoroExpense.Exp_Manager ocExpMn;
        private readonly HttpContext context;
        /// <summary>
        /// Used only by GetBPNoReq, which logs the raw back-end result on every call.
        /// </summary>
        private ErrorHandler.ErrorHandlerClass objWEL = new ErrorHandler.ErrorHandlerClass();

        /// <summary>
        /// Ids copied from session by ExpenseProcess. They start at 0 and change only when a call
        /// passes the session check. The outer catch falls back to SAccountId when no verifier
        /// exists yet.
        /// </summary>
        private int SAccountId = 0, SUserId = 0, SRoleId = 0;
        
        public wcfExpense()
        {
            context = HttpContext.Current;
        }
        /// <summary>
        /// Runs session check, decrypt, validate, dispatch and encrypt, in that order. Failures
        /// caught here come back as an encrypted JSON error string rather than as an exception to
        /// the service client.
        /// </summary>
        public string ExpenseProcess(cExpenseProcess objER)
        {
            try
            {
                string finalResult = string.Empty;
                // Resolved against the current request path on every call, before the session
                // check, although only StoreExpFuelDoc uses it. If MapPath throws, the error goes
                // to the catch below.
                String fileNamePath = HttpContext.Current.Server.MapPath("ExpFuelDoc/");
                
                // The first verifier is keyed by the AccountId the client sent, so the Invalid
                // Session reply can still be encrypted. If this line throws, ocVerification keeps
                // its earlier value (null on a fresh instance).
                ocVerification = new Varification(Convert.ToInt32(objER.AccountId));
                // The condition is true whenever any one of AccountId, Emp_Id or Role_Id is null
                // in session. For example, a session holding AccountId and Emp_Id but no Role_Id
                // is rejected.
                if (!(HttpContext.Current.Session["AccountId"] != null && HttpContext.Current.Session["Emp_Id"] != null && HttpContext.Current.Session["Role_Id"] != null) || HttpContext.Current.Session["Role_Id"] == null)
                {
                    // This reply is the bare text encrypted, not passed through giveJson. Unlike
                    // the error replies below, it therefore carries no JSON quoting.
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }
                else
                {
                    // Session values are converted with Convert.ToInt32. A value that cannot be
                    // converted throws and is answered by the catch, using the verifier from the
                    // request's AccountId.
                    SAccountId = Convert.ToInt32(HttpContext.Current.Session["AccountId"]);
                    SUserId = Convert.ToInt32(HttpContext.Current.Session["Emp_Id"]);
                    SRoleId = Convert.ToInt32(HttpContext.Current.Session["Role_Id"]);
                }
                // All three objects are rebuilt for the session account, so decryption, back-end
                // calls and reply encryption use the session's AccountId from here on, not the one
                // in the request.
                ocVerification = new Varification(SAccountId);
                ocExpFuel = new ObvoroExpense.ExpFualJson(SAccountId);
                ocExpMn = new ObvoroExpense.Exp_Manager(SAccountId);
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string myfinalResult = string.Empty;
                // A null return means decryption failed. ErrorFlag tells whether the verifier
                // recorded a reason in ErrorLog, and that reason is appended directly to the step
                // name with no separator.
                string decryptedJson = ocVerification.DecryptCipherText(objER.encryptedJson);
                if (decryptedJson == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("DecryptCipherText" + ocVerification.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                    }
                }


                // The decrypted text must pass this check before Func and the other request values
                // are read from the verifier. A false result is turned into an exception using the
                // same ErrorFlag and ErrorLog pattern as decryption.
                bool IsJsonObject = ocVerification.CheckAndValidateJson(decryptedJson);
                if (!IsJsonObject)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in CheckAndValidateJson");
                    }
                }

                                               
                // Func is matched by exact, case-sensitive string comparison. If it matches no
                // case, finalResult keeps its string.Empty start value and that is what goes to
                // GetEncryptedJson, with no error raised.
                switch (ocVerification.Func)
                {
                    case "AddExpJson":
                        finalResult = AddExpJson();
                        break;
                    case "AddFuelJson":
                        finalResult = AddFuelJson();
                        break;
                    case "GetEmpExpenseDetailsJson":
                        finalResult = GetEmpExpenseDetailsJson();
                        break;
                    case "GetEmpFuelDetailsJson":
                        finalResult = GetEmpFuelDetailsJson();
                        break;
                    case "GetExpenseGridsJson":
                        finalResult = GetExpenseGridsJson();
                        break;
                    case "GetFuelGridsJson":
                        finalResult = GetFuelGridsJson();
                        break;
                    case "GetEmpExpenseGridsJson":
                        finalResult = GetEmpExpenseGridsJson();
                        break;
                    case "GetEmpFuelGridsJson":
                        finalResult = GetEmpFuelGridsJson();
                        break;
                    case "GetEmpLikeWise":
                        finalResult = GetEmpLikeWise();
                        break;
                    case "GetEmpExpFuelTotalJson":
                        finalResult = GetEmpExpFuelTotalJson();
                        break;
                    case "GetEmployeeExpFuelJson":
                        finalResult = GetEmployeeExpFuelJson();
                        break;
                    case "GetExpenseFuelGridsJson":
                        finalResult = GetExpenseFuelGridsJson();
                        break;
                    case "StoreExpFuelCorrection":
                        finalResult = StoreExpFuelCorrection();
                        break;
                    case "GetExpItemDetailsJson":
                        finalResult = GetExpItemDetailsJson();
                        break;
                    case "GetExpFuelCorrectionJson":
                        finalResult = GetExpFuelCorrectionJson();
                        break;
                    case "GetEmpExpenseFuelGridsJson":
                        finalResult = GetEmpExpenseFuelGridsJson();
                        break;
                    case "StoreExpFuelDoc":
                        // This is the only handler that takes an argument: the ExpFuelDoc folder
                        // path resolved at the start of the call.
                        finalResult = StoreExpFuelDoc(fileNamePath);
                        break;
                    case "GetFuelDetailsJson":
                        finalResult = GetFuelDetailsJson();
                        break;
                    case "GetCarGridsJson":
                        finalResult = GetCarGridsJson();
                        break;
                    case "GetCarDetailJSON":
                        finalResult = GetCarDetailJSON();
                        break;
                    case "AddCarDetails":
                        finalResult = AddCarDetails();
                        break;
                    case "AddExpItemDetails":
                        finalResult = AddExpItemDetails();
                        break;
                    case "DeleteExpItemDetails":
                        finalResult = DeleteExpItemDetails();
                        break;
                    case "GetEXPBpNumber":
                        finalResult = GetEXPBpNumber();
                        break;
                    case "GetEmpCreditCardData":
                        finalResult = GetEmpCreditCardData();
                        break;
                    case "DeletePendingRequest":
                        finalResult = DeletePendingRequest();
                        break;
                    case "AddBPNumber":
                        finalResult = AddBPNumber();
                        break;
                    case "GetEmpBankData":
                        finalResult = GetEmpBankData();
                        break;
                    case "GetBPNEmpBankData":
                        finalResult = GetBPNEmpBankData();
                        break;
                    case "GetBPNumberReq":
                        // The wire name GetBPNumberReq differs from the method it calls. Renaming
                        // the method must leave this label alone, or clients sending the old name
                        // fall through to the empty result.
                        finalResult = GetBPNoReq();
                        break;
                    case "GetExpApprovalFlag":
                        finalResult = GetExpApprovalFlag();
                        break;
                    case "GetEmpCreditCardDetails":
                        finalResult = GetEmpCreditCardDetails();
                        break;
                    case "AddCreditCard":
                        finalResult = AddCreditCard();
                        break;
                    case "GetEmpCompInCompCreditData":
                        finalResult = GetEmpCompInCompCreditData();
                        break;

                    case "AddFuelItemsDetails":
                        finalResult = AddFuelItemsDetails();
                        break;
                }

                // Every handler catches its own exceptions and returns either data or a JSON error
                // string. Both arrive here and are encrypted the same way, so the client tells
                // them apart only by content. A null from encryption becomes an exception for the
                // catch below.
                myfinalResult = ocVerification.GetEncryptedJson(finalResult);
                if (myfinalResult == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEncryptedJson");
                    }
                }
                return myfinalResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string myfinalResult = string.Empty;
                // The error text is serialized as a JSON string, so a message such as Invalid
                // Session becomes the quoted, escaped text "\"Invalid Session\"" before
                // encryption.
                myfinalResult = giveJson(ex.Message);
                // Uses this call's verifier when one exists. If none was ever assigned on this
                // instance, a new one is built from SAccountId, which is still 0 unless an earlier
                // call passed the session check.
                return (ocVerification ?? new Varification(SAccountId)).GetEncryptedJson(myfinalResult);
            }
        }


        /// <summary>
        /// Passes the decrypted JSON body, the EmpId from the request and the session user id. An
        /// empty result is treated as failure and ErrorLog becomes the message that the catch wraps
        /// as a JSON string.
        /// </summary>
        public string AddFuelItemsDetails()
        {
            try
            {
                // The argument order here is body, EmpId, then session user. Other Exp_Manager
                // calls put SUserId before EmpId, so keep each call's own order when editing.
                string result = ocExpMn.AddFuelItemsDetails(ocVerification.CurrentJson, ocVerification.EmpId, SUserId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddCarDetails :" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Reads CreditCardId and Status from the request. Unlike the grid handlers, it passes no
        /// session user id.
        /// </summary>
        public string GetEmpCompInCompCreditData()
        {
            try
            {
                string result = ocExpFuel.GetCredCardCompInComDataJson(ocVerification.CreditCardId, ocVerification.Status);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpCompInCompCreditData :" + ex.Message);
                return result;
            }
        }

        public string AddCreditCard()
        {
            try
            {
                // The two empty strings and the literal 1 are fixed at this call site, so the
                // request cannot set them; only the body, EmpId, session user and ReqType vary.
                string result = ocExpMn.AddCreditCard(ocVerification.CurrentJson, ocVerification.EmpId, SUserId, "", "", ocVerification.ReqType,1);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddCreditCard :" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Mixes request values (CreditCardId, Mode, EmpId, Status, ExpId) with the session user id
        /// in the second position.
        /// </summary>
        public string GetEmpCreditCardDetails()
        {
            try
            {
                string result = ocExpFuel.GetEmpCreditCardDetails(ocVerification.CreditCardId, SUserId, ocVerification.Mode, ocVerification.EmpId, ocVerification.Status, ocVerification.ExpId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpCreditCardDetails :" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// The approval flag depends on the requested EmpId, the session user and ReqType. An empty
        /// string is treated as failure, as in the other handlers.
        /// </summary>
        public string GetExpApprovalFlag()
        {
            try
            {
                string result = ocExpMn.GetExpApprovalFlag(ocVerification.EmpId, SUserId, ocVerification.ReqType);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetExpApprovalFlag :" + ex.Message);
                return result;
            }
        }

        public string GetBPNoReq()
        {
            try
            {
                // The raw result is written to the error logger before the empty check, so
                // successful results are logged too.
                string result = ocExpFuel.GetBPNoReq(ocVerification.Status, SUserId);
                objWEL.GetErrorMessage("vGetBPNoReq  : " + result, "ExpenseApp");
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetBPNoReq :" + ex.Message);
                return result;
            }
        }

        public string GetBPNEmpBankData()
        {
            try
            {
                // Only the requested EmpId reaches the back end; the session user is not passed,
                // so any restriction by caller has to come from elsewhere.
                string result = ocExpMn.GetBPNEmpBankData(ocVerification.EmpId); 
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetBPNEmpBankData :" + ex.Message);
                return result;
            }
        }

        public string GetEmpBankData()
        {
            try
            {
                // Same shape as GetBPNEmpBankData, calling the other bank-data method on
                // Exp_Manager with only EmpId.
                string result = ocExpMn.GetEmpBankData(ocVerification.EmpId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpBankData :" + ex.Message);
                return result;
            }
        }

        public string AddBPNumber()
        {
            try
            {
                // Here the session user comes before EmpId, the reverse of AddFuelItemsDetails and
                // AddCreditCard.
                string result = ocExpMn.AddBPNumber(ocVerification.CurrentJson, SUserId, ocVerification.EmpId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddBPNumber :" + ex.Message);
                return result;
            }
        }

        public string DeletePendingRequest()
        {
            try
            {
                // Only the whole decrypted body is passed, so which pending request is removed is
                // decided by ExpFualJson from that JSON, not by any id read here.
                string result = ocExpFuel.DeletePendingRequest(ocVerification.CurrentJson);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("DeletePendingRequest :" + ex.Message);
                return result;
            }
        }

        public string GetEmpCreditCardData()
        {
            try
            {
                // Reads EmpId and Status from the request and returns the credit card data for
                // that employee as text.
                string result = ocExpFuel.GetEmpCreditCardDataJson(ocVerification.EmpId, ocVerification.Status);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpCreditCardData :" + ex.Message);
                return result;
            }
        }
        public string GetEXPBpNumber()
        {
            try
            {
                // Looks up by the requested EmpId alone.
                string result = ocExpFuel.GetEXPBpNumber(ocVerification.EmpId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEXPBpNumber :" + ex.Message);
                return result;
            }
        }
        public string DeleteExpItemDetails()
        {
            try
            {
                // Both ExpId and ExpItemDetId come from the request; the item is identified within
                // its expense by that pair.
                string result = ocExpMn.DeleteExpItemDetais(ocVerification.ExpId,ocVerification.ExpItemDetId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                } 
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("DeleteExpItemDetails :" + ex.Message);
                return result;
            }
        }

        public string AddExpItemDetails()
        {
            try
            {
                // The body is tied to the ExpId from the request, with the session user id between
                // them.
                string result = ocExpMn.AddExpItemDetails(ocVerification.CurrentJson, SUserId, ocVerification.ExpId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddCarDetails :" + ex.Message);
                return result;
            }
        }

        

        public string AddCarDetails()
        {
            try
            {
                // As with AddFuel, two empty strings are fixed positional arguments here. ModuleId
                // comes from the request.
                string result = ocExpMn.AddCarDetails(ocVerification.CurrentJson, SUserId, ocVerification.EmpId, "", "", ocVerification.ModuleId);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddCarDetails :" + ex.Message);
                return result;
            }
        }

        

        public string AddExpJson()
        {
            try
            {
                // This is the only Add call that goes to ExpFualJson rather than Exp_Manager, and
                // it takes both ModuleId and ReqType from the request.
                string result = ocExpFuel.AddExpense(ocVerification.CurrentJson, SUserId , ocVerification.EmpId,ocVerification.ModuleId,ocVerification.ReqType);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddExpJson :" + ex.Message);
                return result;
            }
        }

        public string AddFuelJson()
        {
            try
            {
                // Same fixed pattern as AddCarDetails (two empty strings) plus the literal 1 as
                // the last argument.
                string result = ocExpMn.AddFuel(ocVerification.CurrentJson, SUserId, ocVerification.EmpId, "", "", ocVerification.ModuleId,1);
                if (result == string.Empty)
                {
                    throw new Exception(ocExpMn.ErrorLog);
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("AddFuelJson :" + ex.Message);
                return result;
            }
        }
        public string GetCarGridsJson()
        {
            try
            {
                // The session user id is passed twice, as the first and third arguments, with
                // ModuleId from the request between them.
                string result = ocExpFuel.GetCarGridsJson(SUserId, ocVerification.ModuleId, SUserId);
                // From here on, handlers split failure into two messages: with ErrorFlag set the
                // step name is joined to ErrorLog, otherwise a fixed Unknown Exception text is
                // used. Both are caught just below and returned as a labelled JSON string.
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetCarGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpExpenseDetailsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpExpenseDetailsJson :" + ex.Message);
                return result;
            }
        }
        public string GetCarDetailJSON()
        {
            try
            {
                // Looks up one car by CarId for the requested EmpId and ModuleId, and also passes
                // the session user id.
                string result = ocExpFuel.GetCarDetailJSON(ocVerification.CarId,ocVerification.EmpId, ocVerification.ModuleId,SUserId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetCarGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpExpenseDetailsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpExpenseDetailsJson :" + ex.Message);
                return result;
            }
        }
        public string GetEmpExpenseDetailsJson()
        {
            try
            {
                // Mode from the request is passed through unchanged alongside ExpId and EmpId;
                // this handler does not check its values.
                string result = ocExpFuel.GetEmpExpenseDetailsJson(ocVerification.ExpId,ocVerification.Mode,ocVerification.EmpId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpExpenseDetailsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpExpenseDetailsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpExpenseDetailsJson :" + ex.Message);
                return result;
            }
        }
        
        
        public string GetEmpFuelDetailsJson()
        {
            try
            {
                // The session user id sits between FuelId and EmpId.
                string result = ocExpFuel.GetEmpFuelDetailsJson(ocVerification.FuelId, SUserId,ocVerification.EmpId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpFuelDetailsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpFuelDetailsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpFuelDetailsJson :" + ex.Message);
                return result;
            }
        }
        
        public string GetExpenseGridsJson()
        {
            try
            {
                // Limit and PageNo are passed through without range checks, so zero or negative
                // values reach the back end unchanged.
                string result = ocExpFuel.GetExpenseGridsJson(ocVerification.Limit,ocVerification.PageNo, ocVerification.Status, SUserId, ocVerification.SearchString, ocVerification.Mode);
                // Worked case: an empty result with ErrorFlag true and ErrorLog "X" throws
                // "GetExpenseGridsJsonX". The catch then returns the JSON string
                // "\"GetExpenseGridsJson :GetExpenseGridsJsonX\"", which ExpenseProcess encrypts.
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetExpenseGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetExpenseGridsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetExpenseGridsJson :" + ex.Message);
                return result;
            }
        }

        public string GetFuelGridsJson()
        {
            try
            {
                // Same arguments and error handling as GetExpenseGridsJson, but for the fuel list.
                string result = ocExpFuel.GetFuelGridsJson(ocVerification.Limit,ocVerification.PageNo, ocVerification.Status, SUserId, ocVerification.SearchString, ocVerification.Mode);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetFuelGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetFuelGridsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetFuelGridsJson :" + ex.Message);
                return result;
            }
        }
        
        public string GetEmpExpenseGridsJson()
        {
            try
            {
                // Paging for one employee: EmpId and Status first, then Limit and PageNo. No
                // session user id or search text is passed.
                string result = ocExpFuel.GetEmpExpenseGridsJson(ocVerification.EmpId,ocVerification.Status,ocVerification.Limit,ocVerification.PageNo);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpExpenseGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpExpenseGridsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpExpenseGridsJson :" + ex.Message);
                return result;
            }
        }

        public string GetEmpFuelGridsJson()
        {
            try
            {
                // Same argument order as GetEmpExpenseGridsJson, for that employee's fuel entries.
                string result = ocExpFuel.GetEmpFuelGridsJson(ocVerification.EmpId,ocVerification.Status,ocVerification.Limit,ocVerification.PageNo);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpFuelGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpFuelGridsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpFuelGridsJson :" + ex.Message);
                return result;
            }
        }
        
        
        public string GetEmpLikeWise()
        {
            try
            {
                // Only the EmpLike text from the request is passed, unchanged.
                string result = ocExpFuel.GetEmpLikeWise(ocVerification.EmpLike);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpLikeWise" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpLikeWise");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpLikeWise :" + ex.Message);
                return result;
            }
        }
        
        
        public string GetEmpExpFuelTotalJson()
        {
            try
            {
                // Combines one EmpId with paging, search text, Mode and the session user id.
                string result = ocExpFuel.GetEmpExpFuelTotalJson(ocVerification.EmpId,ocVerification.Limit,ocVerification.PageNo, SUserId, ocVerification.SearchString, ocVerification.Mode);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpExpFuelTotalJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpExpFuelTotalJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpExpFuelTotalJson :" + ex.Message);
                return result;
            }
        }
        
        
        public string GetEmployeeExpFuelJson()
        {
            try
            {
                // The user id here comes from the decrypted request and is converted with
                // Convert.ToInt32, not taken from session. A value that cannot be converted throws
                // and is caught below.
                string result = ocExpFuel.GetEmployeeExpFuelJson(ocVerification.EmpId, Convert.ToInt32(ocVerification.UserId), ocVerification.ModuleId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmployeeExpFuelJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmployeeExpFuelJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmployeeExpFuelJson :" + ex.Message);
                return result;
            }
        }
        
        public string GetExpenseFuelGridsJson()
        {
            try
            {

                string result = "";

                // Status picks the back-end method. For example, 0 calls
                // GetPendingExpenseFuelGrids, 1 calls GetApprovalExpenseFuelGrids, and any other
                // value such as 2 or -1 falls to GetExpenseFuelGridsJson. The same six arguments
                // are passed in every branch.
                if (ocVerification.Status == 0)
                {
                    result = ocExpFuel.GetPendingExpenseFuelGrids(ocVerification.Limit,ocVerification.PageNo, ocVerification.Status,this.SUserId, ocVerification.SearchString, ocVerification.Mode);
                }
                else if (ocVerification.Status == 1)
                {
                    result = ocExpFuel.GetApprovalExpenseFuelGrids(ocVerification.Limit,ocVerification.PageNo, ocVerification.Status,this.SUserId, ocVerification.SearchString, ocVerification.Mode);
                }
                else
                {
                    result = ocExpFuel.GetExpenseFuelGridsJson(ocVerification.Limit, ocVerification.PageNo, ocVerification.Status, this.SUserId, ocVerification.SearchString, ocVerification.Mode);
                }

                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetExpenseFuelGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetExpenseFuelGridsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetExpenseFuelGridsJson :" + ex.Message);
                return result;
            }
        }
        

        public string StoreExpFuelCorrection()
        {
            try
            {
                // The back end reports a bool here rather than a string, so success is turned into
                // the literal "1", and that value is what the client receives after encryption.
                bool result = ocExpFuel.StoreExpFuelCorrection(ocVerification.CurrentJson, SUserId);
                if (result == false)
                {
                    throw new Exception(ocExpFuel.ErrorLog);
                }
                else
                {
                    return "1";
                }

            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("StoreExpFuelCorrection :" + ex.Message);
                return result;
            }
        }
        
        public string GetExpItemDetailsJson()
        {
            try
            {
                // Lists the items of one expense, selected by ExpId together with EmpId.
                string result = ocExpFuel.GetExpItemDetailsJson(ocVerification.ExpId,ocVerification.EmpId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetExpItemDetailsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetExpItemDetailsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetExpItemDetailsJson :" + ex.Message);
                return result;
            }
        }

        public string GetFuelDetailsJson()
        {
            try
            {
                // Takes FuelId with EmpId, and unlike GetEmpFuelDetailsJson passes no session user
                // id.
                string result = ocExpFuel.GetFuelDetailsJson(ocVerification.FuelId, ocVerification.EmpId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetExpItemDetailsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetExpItemDetailsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetFuelDetailsJson :" + ex.Message);
                return result;
            }
        }

        public string GetExpFuelCorrectionJson()
        {
            try
            {
                // Looks up corrections by the single ExpFuelReqId from the request.
                string result = ocExpFuel.GetExpFuelCorrectionJson(ocVerification.ExpFuelReqId);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetExpFuelCorrectionJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetExpFuelCorrectionJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetExpFuelCorrectionJson :" + ex.Message);
                return result;
            }
        }
        
        
        public string GetEmpExpenseFuelGridsJson()
        {
            try
            {
                // The trailing empty string is a fixed argument, so this handler never sends
                // search text.
                string result = ocExpFuel.GetEmpExpenseFuelGridsJson(ocVerification.EmpId, ocVerification.Status, ocVerification.Limit, ocVerification.PageNo,"");
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("GetEmpExpenseFuelGridsJson" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in GetEmpExpenseFuelGridsJson");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("GetEmpExpenseFuelGridsJson :" + ex.Message);
                return result;
            }
        }
        
        public string StoreExpFuelDoc(string vImgPath)
        {
            try
            {
                // All document values (file type, name, id string, image part and base image) come
                // from the request. vImgPath is the server folder mapped at the start of
                // ExpenseProcess.
                string result = ocExpFuel.StoreExpFuelDoc(ocVerification.EmpId, ocVerification.ExpId, ocVerification.ReqType, SUserId,ocVerification.FileType, ocVerification.DocName,ocVerification.IdString, ocVerification.ImagePart,ocVerification.BaseImage,vImgPath);
                if (result == string.Empty)
                {
                    if (ocExpFuel.ErrorFlag)
                    {
                        throw new Exception("StoreExpFuelDoc" + ocExpFuel.ErrorLog);
                    }
                    else
                    {
                        throw new Exception("Unknown Exception in StoreExpFuelDoc");
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> myDictionary = new Dictionary<string, string>();
                string result = string.Empty;
                result = giveJson("StoreExpFuelDoc :" + ex.Message);
                return result;
            }
        }


        /// <summary>
        /// Serializes any value to JSON text with Jayrock. The handlers pass strings, which come
        /// out as quoted, escaped JSON string literals.
        /// </summary>
        private string giveJson(object convertme)
        {
            string result = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return result;
        }
        
        
    }
}
