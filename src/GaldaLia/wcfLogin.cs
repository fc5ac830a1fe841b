/*
 * Serves login, password and PIN requests for a WCF service hosted with ASP.NET session state.
 * Login is the encrypted entry point: it decrypts and validates the request, picks a private
 * handler by the function name in the payload, and encrypts that handler's JSON reply. The
 * handlers read their inputs from the shared ocVerification object, not from the UserInfo
 * argument. The public methods take plain UserInfo values and report failure through a sentinel
 * return plus objUser.ErrorLog. Login and PIN checks write AccountId, Emp_Id and Role_Id into the
 * session, and CheckSessionUser compares against those values before a password or PIN is changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ErrorHandler;
using Jayrock.Json.Conversion;
using System.Net.Mail;
using System.Reflection;
using System.ServiceModel.Activation;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Web.SessionState;

namespace GaldaLia
{
    /// <summary>
    /// Required makes activation fail unless the host runs in ASP.NET compatibility mode. That mode
    /// gives the constructor an HttpContext and gives the handlers a session to read and write.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class wcfLogin : IwcfLogin, IRequiresSessionState
    {
        #region "Declaration"
        /// <summary>
        /// Writes exception messages to the error log. The catch blocks call it with the method
        /// name as a prefix, and some handlers also pass the account id as text.
        /// </summary>
        ErrorHandlerClass objWEL = new ErrorHandlerClass();
        /// <summary>
        /// Account, employee and role ids that the PIN, fingerprint and tab handlers copy out of
        /// the session. They start at 0, so the Varification built in Login gets 0 unless an
        /// earlier call on this same instance changed SAccountId.
        /// </summary>
        int SAccountId = 0, SUserId = 0, SRoleId = 0;
        /// <summary>
        /// Created on each Login call and shared with every private handler. The handlers read
        /// Func, AccountId, UserId, RoleId, Password, Pin and the other request values from it, so
        /// they can only run after Login has built and validated it.
        /// </summary>
        Varification ocVerification;
        /// <summary>
        /// Receives the session's AccountId as it stood before a login overwrites it with the
        /// matched user's account.
        /// </summary>
        int cAccountid;
        /// <summary>
        /// Captured once when the instance is built. All session reads and writes through this
        /// field use the request that was current at construction.
        /// </summary>
        readonly HttpContext context;
        #endregion
        #region "Methods"


        /// <summary>
        /// HttpContext.Current must be available at this point for the session calls below to work,
        /// which the compatibility requirement on the class provides for requests routed through
        /// ASP.NET.
        /// </summary>
        public wcfLogin()
        {
            context = HttpContext.Current;
        }

        /// <summary>
        /// Generic method to get login or set login credentials
        /// </summary>
        public string Login(UserInfo objUser)
        {
            try
            {
                // Stays empty when Func matches no case below. The empty string is then encrypted
                // and returned as the reply.
                string result = string.Empty;
                ocVerification = new Varification(SAccountId);
                Dictionary<string, string> objResult = new Dictionary<string, string>();
                string strFuntionName = string.Empty;
                // A null result means decryption failed. ErrorFlag then separates a reported
                // error, whose ErrorLog text is appended to the message, from an unexplained one.
                string DecrypJson = ocVerification.DecryptCipherText(objUser.Encryptedjson);
                if (DecrypJson == null)
                {
                    if (ocVerification.ErrorFlag)
                    {
                        throw (new Exception("DecryptCipherText" + ocVerification.ErrorLog));
                    }
                    else
                    {
                        throw (new Exception("Unknown Exception in GetEncryptedJson"));
                    }

                }
                else
                {
                    // Validation fills the Varification values the handlers read, Func among them.
                    // A false result becomes an exception that carries ErrorLog when ErrorFlag is
                    // set.
                    bool chk = ocVerification.CheckAndValidateJson(DecrypJson);
                    if (chk == false)
                    {
                        if (ocVerification.ErrorFlag)
                        {
                            throw (new Exception("CheckAndValidateJson" + ocVerification.ErrorLog));
                        }
                        else
                        {
                            throw (new Exception("Unknown Exception in CheckAndValidateJson"));
                        }
                    }
                    else
                    {
                        //Calling Proper Function According to the Function Name value come from Encrypted Json
                        switch (ocVerification.Func)
                        {
                            // Each case hands back JSON text that its handler has already built.
                            // The switch compares strings exactly, so the payload's Func must
                            // match a case name letter for letter, including the spelling
                            // CheckPinGeneraete.
                            case "CheckLogin":
                                result = CheckLogin(objUser);
                                break;
                            case "FirstLoginReset":
                                result = FirstLoginReset(objUser);
                                break;
                            case "CheckPinGeneraete":
                                result = CheckPinGeneraete(objUser);
                                break;
                            case "AddUserMPin":
                                result = AddUserMPin(objUser);
                                break;
                            case "CheckUserMPinValid":
                                result = CheckUserMPinValid(objUser);
                                break;
                            case "UpdateMPin":
                                result = UpdateMPin(objUser);
                                break;
                            case "ForgetPassword":
                                result = ForgetPassword(objUser);
                                break;
                            case "GetFunctionIdForTab":
                                result = GetFunctionIdForTab(objUser);
                                break;
                            case "CheckUserFinger":
                                result = CheckUserFinger(objUser);
                                break;

                        }
                    }
                    // The handler's JSON and the catch block's error reply are both encrypted with
                    // this same object, so callers must decrypt success and error replies alike.
                    string EncryptedJson = ocVerification.GetEncryptedJson(result);
                    if (EncryptedJson == null)
                    {
                        if (ocVerification.ErrorFlag)
                        {
                            throw (new Exception("GetEncryptedJson" + ocVerification.ErrorLog));
                        }
                        else
                        {
                            throw (new Exception("Unknown Exception in GetEncryptedJson"));
                        }

                    }
                    //Encrypt The JSON and Pass to the Calling Page
                    return EncryptedJson;
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, string> objResult = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                // Any exception from decryption, validation, a handler or encryption ends up here.
                // giveJson turns the bare message into a quoted JSON string rather than a Result
                // object, and that string is encrypted and returned.
                JsonResult = giveJson(ex.Message);
                return ocVerification.GetEncryptedJson(JsonResult);
            }
        }
        /// <summary>
        /// Check User login password
        /// </summary>
        public string CheckUserPass(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                // Looks up the employee with the password exactly as passed in, without the
                // hashing that CheckLogin applies. On a match it returns Emp_Id and Role_Id joined
                // by an underscore; for example, Emp_Id 12 and Role_Id 3 give "12_3".
                DataTable dt = obj.GetEmpRole(objUser.UserId, objUser.Password);
                // A null table means the query failed. An empty table means no user matched, which
                // returns "2". Any exception returns "false" and copies its message into
                // objUser.ErrorLog.
                if (dt == null)
                {
                    throw (new Exception(obj.ErrorLog));
                }
                else
                {
                    if (dt.Rows.Count > 0)
                    {
                        // Reads the previous AccountId before the Add calls below replace the
                        // session values with the matched user's.
                        cAccountid = Convert.ToInt32(context.Session["AccountId"]);
                        // HttpSessionState.Add overwrites an existing key, so a second login in
                        // the same session replaces the earlier user's ids.
                        context.Session.Add("AccountId", objUser.AccountId);
                        context.Session.Add("Emp_Id", dt.Rows[0]["Emp_Id"].ToString());
                        context.Session.Add("Role_Id", dt.Rows[0]["Role_Id"].ToString());
                        string str = dt.Rows[0]["Emp_Id"].ToString() + "_" + dt.Rows[0]["Role_Id"].ToString();
                        return str;
                    }
                    else
                    {
                        return "2";
                    }
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("CheckUserPass :" + ex.Message, "");
                objUser.ErrorLog = ex.Message;
                return "false";
            }
        }

        /// <summary>
        /// Get the Module List Json According to the RoleId
        /// </summary>
        public string GetModuleJson(UserInfo objUser)
        {
            try
            {
                ShowTime.cShowTime obj = new ShowTime.cShowTime(Convert.ToInt32(objUser.AccountId));
                string Arr = obj.GetAclModulesJson(Convert.ToInt32(objUser.RoleId));
                // An empty string counts as failure only when ErrorFlag is set. Otherwise an empty
                // module list is returned as it is.
                if (Arr == string.Empty)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }

                }
                return Arr;
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetModuleJson :" + ex.Message, "");
                objUser.ErrorLog = "GetModuleJson :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        ///  Get the Function List Json According to the RoleId and ModuleId
        /// </summary>
        public string GetFunctionJson(UserInfo objUser)
        {
            try
            {
                ShowTime.cShowTime obj = new ShowTime.cShowTime(Convert.ToInt32(objUser.AccountId));
                // RoleId and ModuleId both go through Convert.ToInt32, so a non-numeric value
                // throws. The catch then returns an empty string with ErrorLog prefixed by the
                // method name.
                string Arr = obj.GetAclFunctionJson(Convert.ToInt32(objUser.RoleId), Convert.ToInt32(objUser.ModuleId));
                if (Arr == string.Empty)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                }
                return Arr;

            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetFunctionJson :" + ex.Message, "");
                objUser.ErrorLog = "GetFunctionJson :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        ///  Get the Branch List Json According to the UserId
        /// </summary>
        public string GetUserBranchJson(UserInfo objUser)
        {
            try
            {
                Systems.UserManagement obj = new Systems.UserManagement(Convert.ToInt32(objUser.AccountId));
                // Follows the same pattern. An empty result with ErrorFlag set becomes an
                // exception, an empty result without it is returned unchanged, and any failure
                // yields an empty string.
                string Arr = obj.GetUserBranchJson(Convert.ToInt32(objUser.UserId));
                if (Arr == string.Empty)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                }
                return Arr;

            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetUserBranchJson :" + ex.Message, "");
                objUser.ErrorLog = "GetUserBranchJson :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Resets the password using the employee code and client IP from objUser. A false result
        /// without ErrorFlag returns plain false and leaves ErrorLog untouched. A flagged failure
        /// also records the message.
        /// </summary>
        public bool ForgetPasswordReset(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                bool res = obj.ForgetPasswordReset(objUser.vEmpCode, objUser.vIpAdd);
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("ForgetPasswordReset :" + ex.Message, "");
                objUser.ErrorLog = "ForgetPasswordReset :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// check account id at the time of application start up 
        /// if it is known then application visibles the login page
        /// else one page to enter account Id will be shown to the user at the time of login
        /// </summary>
        public bool CheckAccId(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                // The account id is both the constructor argument and the value checked. A
                // non-numeric AccountId therefore throws before the check runs and returns false
                // with ErrorLog set.
                bool res = obj.CheckAccId(Convert.ToInt32(objUser.AccountId));
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("CheckAccId :" + ex.Message, "");
                objUser.ErrorLog = "CheckAccId :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Insert logo info of user mean from where user logged in.. ..For maintaining Audit trail
        /// </summary>
        public bool AddLoginLogs(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                // Records the user id and the IP address from objUser as an audit entry. The same
                // true, false or flagged-error convention applies as in the methods above.
                bool res = obj.AddLoginLogs(Convert.ToInt32(objUser.UserId), objUser.vIpAdd);
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("AddLoginLogs :" + ex.Message, "");
                objUser.ErrorLog = "AddLoginLogs :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Function to get Emp_Id and RoleId by Emp Code...
        /// </summary>
        public string GetUserRoleAndIDFromCode(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                // Finds the user by employee code alone, with no password. It writes the same
                // three session keys as a password login, so later CheckSessionUser calls accept
                // this user.
                DataTable dt = obj.GetUserRoleAndIDFromCode(objUser.vEmpCode);
                if (dt == null)
                {
                    throw (new Exception(obj.ErrorLog));
                }
                else
                {
                    // Uses the same return convention as CheckUserPass: "Emp_Id_Role_Id" on a
                    // match, "2" when no row matches, and "false" on any exception.
                    if (dt.Rows.Count > 0)
                    {
                        context.Session.Add("AccountId", objUser.AccountId);
                        context.Session.Add("Emp_Id", dt.Rows[0]["Emp_Id"].ToString());
                        context.Session.Add("Role_Id", dt.Rows[0]["Role_Id"].ToString());
                        string str = dt.Rows[0]["Emp_Id"].ToString() + "_" + dt.Rows[0]["Role_Id"].ToString();
                        return str;
                    }
                    else
                    {
                        return "2";
                    }
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("GetUserRoleAndIDFromCode :" + ex.Message, "");
                objUser.ErrorLog = ex.Message;
                return "false";
            }
        }
        /// <summary>
        /// Reports whether the user in objUser already has a PIN. A non-numeric UserId throws
        /// inside the try, so the method returns false with ErrorLog set.
        /// </summary>
        public bool CheckPinGenerated(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                bool res = obj.CheckPinGenerated(Convert.ToInt32(objUser.UserId));
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("CheckPinGenerated :" + ex.Message, "");
                objUser.ErrorLog = "CheckPinGenerated :" + ex.Message;
                return false;
            }
        }
        public bool CheckUserPinValid(UserInfo objUser)
        {
            try
            {
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                // vPin goes through Convert.ToInt32, so a PIN reaches the check as a number. For
                // example, "0042" becomes 42, and a non-numeric PIN throws into the catch.
                bool res = obj.CheckUserPinValid(Convert.ToInt32(objUser.UserId), Convert.ToInt32(objUser.vPin));
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("CheckUserPinValid :" + ex.Message, "");
                objUser.ErrorLog = "CheckUserPinValid :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Rejects the call with "Invalid Session" unless the session's AccountId and Emp_Id equal
        /// the request's. That exception lands in the catch, which returns false with ErrorLog set,
        /// before any PIN is stored.
        /// </summary>
        public bool AddUserPin(UserInfo objUser)
        {
            try
            {
                CheckSessionUser(Convert.ToInt32(objUser.AccountId), Convert.ToInt32(objUser.UserId));
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                bool res = obj.AddUserPin(Convert.ToInt32(objUser.UserId), Convert.ToInt32(objUser.vPin));
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("AddUserPin :" + ex.Message, "");
                objUser.ErrorLog = "AddUserPin :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// For User Forget Pin
        /// </summary>
        public bool UpdatePin(UserInfo objUser)
        {
            try
            {
                // The session ownership check comes before the update, so a mismatch never reaches
                // UpdatePin on the Login object.
                CheckSessionUser(Convert.ToInt32(objUser.AccountId), Convert.ToInt32(objUser.UserId));
                Logins.Login obj = new Logins.Login(Convert.ToInt32(objUser.AccountId));
                bool res = obj.UpdatePin(Convert.ToInt32(objUser.UserId), Convert.ToInt32(objUser.vPin));
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                objWEL.GetErrorMessage("UpdatePin :" + ex.Message, "");
                objUser.ErrorLog = "UpdatePin :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Replies with a JSON object holding Result, RoleId, ErrorMessage, EmpName and EmpCode.
        /// Result is "3" when the account check fails without an error, "2" when no employee
        /// matches the name and password hash, "1" for a match whose Forgot_flag is "0", "4" for a
        /// match with any other Forgot_flag, and "False" with the exception text when anything
        /// throws.
        /// </summary>
        private string CheckLogin(UserInfo objUser)
        {
            try
            {
                string result = string.Empty;
                Dictionary<string, object> Dr = new Dictionary<string, object>();
                string JsonResult = string.Empty;
                Logins.Login obj = new Logins.Login(ocVerification.AccountId);
                // The account id comes from the decrypted payload, not from objUser, as do the
                // user name and password used below.
                bool Check = obj.CheckAccId(ocVerification.AccountId);
                if (Check == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    else
                    {
                        Dr.Add("Result", "3");
                        Dr.Add("RoleId", "");
                        Dr.Add("ErrorMessage", "");
                        Dr.Add("EmpName", "");
                        Dr.Add("EmpCode", "");
                        JsonResult = giveJson(Dr);
                    }
                }
                else
                {
                    // A fresh Login object is used for the rest of the path, so the ErrorFlag read
                    // after GetEmpJobRole belongs to a new object.
                    obj = new Logins.Login(ocVerification.AccountId);
                    Common.clsComman cc = new Common.clsComman(ocVerification.AccountId);
                    // The password is hashed here, and the employee row is looked up by user name
                    // and that hash, so the stored value has to be in the same hash form for a
                    // match.
                    string hashPass = cc.CreateHash(ocVerification.Password);

                    CreateJsonClass objres = new CreateJsonClass(ocVerification.AccountId);
                    DataTable dt = objres.GetEmpRole(ocVerification.UserName, hashPass);
                    if (dt == null)
                    {
                        throw (new Exception(objres.ErrorLog));
                    }
                    else
                    {
                        if (dt.Rows.Count > 0)
                        {
                            // Runs only after a row matched. From here the session carries the
                            // payload's account and the matched employee's ids, which
                            // CheckSessionUser and CheckUserFinger later compare against.
                            cAccountid = Convert.ToInt32(context.Session["AccountId"]);
                            context.Session.Add("AccountId", ocVerification.AccountId);
                            context.Session.Add("Emp_Id", dt.Rows[0]["Emp_Id"].ToString());
                            context.Session.Add("Role_Id", dt.Rows[0]["Role_Id"].ToString());
                            int EmpId = Convert.ToInt32(dt.Rows[0]["Emp_Id"].ToString());
                            // RoleId in the reply is "Emp_Id_Role_Id"; for example, Emp_Id 12 and
                            // Role_Id 3 give "12_3". The separate EmpId is parsed from the same
                            // column for the job role check and the audit entry.
                            result = dt.Rows[0]["Emp_Id"].ToString() + "_" + dt.Rows[0]["Role_Id"].ToString();
                            int AccId = ocVerification.AccountId;
                            string EmpName = dt.Rows[0]["EmpName"].ToString();
                            string EmpCode = dt.Rows[0]["EmpCode"].ToString();
                            // Forgot_flag is compared as text. Only "0" counts as a normal login
                            // that checks the job role and writes an audit entry; any other value
                            // answers "4" without either step.
                            if (dt.Rows[0]["Forgot_flag"].ToString() == "0")
                            {
                                int BranchIdAdmin = obj.GetEmpJobRole(EmpId);
                                // A zero from GetEmpJobRole aborts the login only when ErrorFlag
                                // is set.
                                if (BranchIdAdmin == 0)
                                {
                                    if (obj.ErrorFlag)
                                    {
                                        throw (new Exception(obj.ErrorLog));
                                    }

                                }
                                // The audit entry uses the client address ASP.NET reports for this
                                // request. A failed write aborts with Result "False", although the
                                // session ids were already set above.
                                string vIpAdd = context.Request.UserHostAddress;
                                obj = new Logins.Login(AccId);
                                bool res = obj.AddLoginLogs(EmpId, vIpAdd);
                                if (!res) { throw (new Exception(obj.ErrorLog)); }
                                Dr.Add("Result", "1");
                                Dr.Add("RoleId", result);
                                Dr.Add("ErrorMessage", "");
                                Dr.Add("EmpName", EmpName);
                                Dr.Add("EmpCode", EmpCode);
                                JsonResult = giveJson(Dr);
                            }
                            else
                            {
                                Dr.Add("Result", "4");
                                Dr.Add("RoleId", result);
                                Dr.Add("ErrorMessage", "");
                                Dr.Add("EmpName", EmpName);
                                Dr.Add("EmpCode", EmpCode);
                                JsonResult = giveJson(Dr);
                            }
                        }
                        else
                        {
                            Dr.Add("Result", "2");
                            Dr.Add("RoleId", "");
                            Dr.Add("ErrorMessage", "");
                            Dr.Add("EmpName", "");
                            Dr.Add("EmpCode", "");
                            JsonResult = giveJson(Dr);
                        }

                    }
                }
                return JsonResult;
            }
            catch (Exception ex)
            {
                string JsonResult = string.Empty;
                // The error is logged with the payload's account id. The reply keeps the same five
                // keys as the success paths, so the caller can read one fixed shape.
                objWEL.GetErrorMessage("CheckLogin:- " + ex.Message, ocVerification.AccountId.ToString());
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                Dr.Add("Result", "False");
                Dr.Add("RoleId", "");
                Dr.Add("ErrorMessage", ex.Message);
                Dr.Add("EmpName", "");
                Dr.Add("EmpCode", "");
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// First checks that the session belongs to the payload's account and user, then stores
        /// ocVerification.Password unchanged for that user. The reply holds only Result ("True" or
        /// "False") and ErrorMessage.
        /// </summary>
        private string FirstLoginReset(UserInfo objUser)
        {
            try
            {
                string JsonResult = string.Empty;
                Dictionary<string, object> Dr = new Dictionary<string, object>();
                Systems.System ocSystem = new Systems.System(ocVerification.AccountId);
                // Runs after ocSystem is built but before the update. A session mismatch therefore
                // throws "Invalid Session" and leaves the password as it was.
                CheckSessionUser(ocVerification.AccountId, Convert.ToInt32(ocVerification.UserId));
                bool Check = ocSystem.UpdateEmpPassword(Convert.ToInt32(ocVerification.UserId), ocVerification.Password);
                if (Check == false)
                {
                    if (ocSystem.ErrorFlag)
                    {
                        Dr.Add("Result", "False");
                        Dr.Add("ErrorMessage", "UpdateEmpPassword:" + ocSystem.ErrorLog);
                        JsonResult = giveJson(Dr);
                    }
                    else
                    {
                        Dr.Add("Result", "False");
                        Dr.Add("ErrorMessage", "Unknown Exception in UpdateEmpPassword");
                        JsonResult = giveJson(Dr);
                    }
                }
                else
                {
                    Dr.Add("Result", "True");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }
                return JsonResult;
            }
            catch (Exception ex)
            {
                string JsonResult = string.Empty;
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                Dr.Add("Result", "False");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// Reports whether the payload's user already has a PIN. It answers "True", or "False" with
        /// an empty message, or "False" with the error text when the check raises ErrorFlag.
        /// </summary>
        private string CheckPinGeneraete(UserInfo objUser)
        {
            try
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Logins.Login obj = new Logins.Login(ocVerification.AccountId);
                bool res = obj.CheckPinGenerated(Convert.ToInt32(ocVerification.UserId));
                if (res == false)
                {
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception(obj.ErrorLog));
                    }
                    Dr.Add("Result", "False");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);

                }
                else
                {
                    Dr.Add("Result", "True");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }
                return JsonResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// A failure that raises no exception gives "False" with an empty ErrorMessage, and
        /// ErrorLog is not read. Only exceptions, such as "Invalid Session" or a non-numeric Pin,
        /// put text into ErrorMessage.
        /// </summary>
        private string AddUserMPin(UserInfo objUser)
        {
            try
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                CheckSessionUser(ocVerification.AccountId, Convert.ToInt32(ocVerification.UserId));
                Logins.Login obj = new Logins.Login(ocVerification.AccountId);
                // Stores the PIN as the integer Convert.ToInt32 yields, under the account and user
                // already confirmed against the session.
                bool res = obj.AddUserPin(Convert.ToInt32(ocVerification.UserId), Convert.ToInt32(ocVerification.Pin));

                if (res == false)
                {
                    Dr.Add("Result", "False");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }
                else
                {
                    Dr.Add("Result", "True");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }
                return JsonResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// On a valid PIN the session is filled from the payload's ids, and the reply is the module
        /// list text itself rather than a Result object. On any failure the reply is a JSON object
        /// with Result "False", an empty GetModule and the message.
        /// </summary>
        private string CheckUserMPinValid(UserInfo objUser)
        {
            try
            {
                string result = string.Empty;
                Dictionary<string, object> Dr = null;
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                string JsonResult = string.Empty;
                Logins.Login obj = new Logins.Login(ocVerification.AccountId);
                bool res = obj.CheckUserPinValid(Convert.ToInt32(ocVerification.UserId), Convert.ToInt32(ocVerification.Pin));
                if (res == false)
                {
                    // Both branches throw the same "Invalid Pin.." text, so the reply does not
                    // tell a wrong PIN from a failed check, and ErrorLog is not passed on.
                    if (obj.ErrorFlag)
                    {
                        throw (new Exception("Invalid Pin.."));
                    }
                    else
                    {

                        throw (new Exception("Invalid Pin.."));

                    }
                }
                // Unlike CheckUserFinger, nothing is compared with the session first. A correct
                // PIN alone sets the session to the payload's account, user and role.
                context.Session.Add("AccountId", ocVerification.AccountId);
                context.Session.Add("Emp_Id", ocVerification.UserId);
                context.Session.Add("Role_Id", ocVerification.RoleId);
                // Reading back through Convert.ToInt32 gives the integer ids used for the module
                // lookup, whatever type the payload values had.
                SAccountId = Convert.ToInt32(HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32(HttpContext.Current.Session["Emp_Id"]);
                SRoleId = Convert.ToInt32(HttpContext.Current.Session["Role_Id"]);
                CreateJsonClass objres = new CreateJsonClass(SAccountId);
                string ModuleList = objres.GetModuleListXML(SRoleId, SAccountId);
                // An empty module list counts as failure even when no error was flagged.
                if (ModuleList == "")
                {
                    if (objres.ErrorFlag)
                    {
                        throw (new Exception("GetModuleListXML" + objres.ErrorLog));
                    }
                    else
                    {
                        throw (new Exception("Unknown Exception in GetModuleListXML"));
                    }
                }
                return ModuleList;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("GetModule", "");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                // Logged with SAccountId, which holds the value from the last session read on this
                // instance, or 0 if there was none.
                objWEL.GetErrorMessage("CheckUserMPinValid:- " + ex.Message, SAccountId.ToString());
                return JsonResult;
            }
        }
        /// <summary>
        /// Refreshes the S fields from the session before the ownership check, but the update
        /// itself uses the payload's account, user and Pin.
        /// </summary>
        private string UpdateMPin(UserInfo objUser)
        {
            try
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                SAccountId = Convert.ToInt32(HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32(HttpContext.Current.Session["Emp_Id"]);
                SRoleId = Convert.ToInt32(HttpContext.Current.Session["Role_Id"]);
                CheckSessionUser(ocVerification.AccountId, Convert.ToInt32(ocVerification.UserId));
                Logins.Login obj = new Logins.Login(ocVerification.AccountId);
                bool res = obj.UpdatePin(Convert.ToInt32(ocVerification.UserId), Convert.ToInt32(ocVerification.Pin));
                // On failure ErrorMessage carries obj.ErrorLog, whereas AddUserMPin leaves it
                // empty.
                if (res == false)
                {
                    Dr.Add("Result", "False");
                    Dr.Add("ErrorMessage", obj.ErrorLog);
                    JsonResult = giveJson(Dr);
                }
                else
                {
                    Dr.Add("Result", "True");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }
                return JsonResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// Resets the password by the payload's UserName and IpAddress with no session check, so it
        /// can run before any login in the session.
        /// </summary>
        private string ForgetPassword(UserInfo objUser)
        {
            try
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Logins.Login obj = new Logins.Login(ocVerification.AccountId);
                // A false result puts the Login object's ErrorLog into the reply whether or not
                // ErrorFlag is set.
                bool res = obj.ForgetPasswordReset(ocVerification.UserName, ocVerification.IpAddress);
                if (res == false)
                {
                    Dr.Add("Result", "False");
                    Dr.Add("ErrorMessage", obj.ErrorLog);
                    JsonResult = giveJson(Dr);

                }
                else
                {
                    Dr.Add("Result", "True");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }
                return JsonResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// Role and account come from the session, while ModuleId and the function list come from
        /// the payload. The reply carries the accessible function id, or Result "False" with an
        /// empty FunctionId when none is found.
        /// </summary>
        private string GetFunctionIdForTab(UserInfo objUser)
        {
            try
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                SAccountId = Convert.ToInt32(HttpContext.Current.Session["AccountId"]);
                SRoleId = Convert.ToInt32(HttpContext.Current.Session["Role_Id"]);
                ShowTime.cShowTime obj = new ShowTime.cShowTime(SAccountId);
                // Sized by splitting on ',' and ']', which gives one slot more than the number of
                // ids for a bracketed list. For example, "[12,15]" splits into "[12", "15" and "",
                // giving three slots.
                string[] Result = new string[ocVerification.FunctionArr.Split(',', ']').Length];
                string Arr = ocVerification.FunctionArr;
                int cnt = 0;
                string s = string.Empty;
                // Walks the text one character at a time. '[' is skipped, other characters build
                // the current id, and ',' or ']' stores it and moves to the next slot. Tracing
                // "[12,15]" stores "12" and "15" in slots 0 and 1 and leaves slot 2 null. Text
                // after the last comma with no closing ']' is not stored, and spaces stay part of
                // an id.
                for (int i = 0; i <= (Arr.Length - 1); i++)
                {
                    if (Arr[i].ToString() != "[")
                    {
                        if (Arr[i].ToString() != "]")
                        {
                            if (Arr[i].ToString() != ",")
                            {
                                s = s + Arr[i].ToString();
                            }
                            else
                            {
                                Result[cnt] = s;
                                s = string.Empty;
                                cnt = cnt + 1;
                            }
                        }
                        else
                        {
                            Result[cnt] = s;
                            s = string.Empty;
                            cnt = cnt + 1;
                        }
                    }
                }
                CreateJsonClass result = new CreateJsonClass(SAccountId);
                // The array passed on can hold trailing null slots, as traced above, alongside the
                // id strings.
                string fId = result.GetAccessibleFunction(SRoleId, ocVerification.ModuleId, Result);
                if (fId == "")
                {
                    Dr.Add("Result", "False");
                    Dr.Add("FunctionId", "");
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);

                }
                else
                {
                    Dr.Add("Result", "True");
                    Dr.Add("FunctionId", fId);
                    Dr.Add("ErrorMessage", "");
                    JsonResult = giveJson(Dr);
                }

                return JsonResult;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("FunctionId", "");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                return JsonResult;
            }
        }
        /// <summary>
        /// Takes no PIN. It accepts the request only when all three session ids already equal the
        /// payload's, so it depends on a session opened earlier by a login or PIN check. It returns
        /// the same module list, or the same error object, as CheckUserMPinValid.
        /// </summary>
        private string CheckUserFinger(UserInfo objUser)
        {
            try
            {
                string result = string.Empty;
                Dictionary<string, object> Dr = null;
                List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
                // Session values go through Convert.ToInt32, which gives 0 for a missing key.
                // Unlike CheckSessionUser, this check also compares Role_Id.
                if (Convert.ToInt32(context.Session["AccountId"]) != ocVerification.AccountId || Convert.ToInt32(context.Session["Emp_Id"]) != Convert.ToInt32(ocVerification.UserId) || Convert.ToInt32(context.Session["Role_Id"]) != ocVerification.RoleId)
                {
                    throw (new Exception("Invalid Session"));
                }
                // These Add calls write back the ids that were just compared equal.
                context.Session.Add("AccountId", ocVerification.AccountId);
                context.Session.Add("Emp_Id", ocVerification.UserId);
                context.Session.Add("Role_Id", ocVerification.RoleId);
                SAccountId = Convert.ToInt32(System.Web.HttpContext.Current.Session["AccountId"]);
                SUserId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Emp_Id"]);
                SRoleId = Convert.ToInt32(System.Web.HttpContext.Current.Session["Role_Id"]);
                CreateJsonClass objres = new CreateJsonClass(SAccountId);
                // Same lookup as in CheckUserMPinValid, keyed by the role and account read back
                // from the session.
                string ModuleList = objres.GetModuleListXML(SRoleId, SAccountId);
                if (ModuleList == "")
                {
                    if (objres.ErrorFlag)
                    {
                        throw (new Exception("GetModuleListXML" + objres.ErrorLog));
                    }
                    else
                    {
                        throw (new Exception("Unknown Exception in GetModuleListXML"));
                    }
                }
                return ModuleList;

            }
            catch (Exception ex)
            {
                Dictionary<string, string> Dr = new Dictionary<string, string>();
                string JsonResult = string.Empty;
                Dr.Add("Result", "False");
                Dr.Add("GetModule", "");
                Dr.Add("ErrorMessage", ex.Message);
                JsonResult = giveJson(Dr);
                objWEL.GetErrorMessage("CheckUserFinger:- " + ex.Message, SAccountId.ToString());
                return JsonResult;
            }

        }
        // a password or PIN is changed only for the user the session was opened for (by CheckLogin, CheckUserPass or the PIN)
        private void CheckSessionUser(int pAccountId, int pUserId)
        {
            // Missing keys convert to 0. With a session holding AccountId 5 and Emp_Id 12, a call
            // for (5, 12) passes and (5, 13) throws "Invalid Session", which each caller's catch
            // turns into a failure reply. Role_Id is not compared.
            if (Convert.ToInt32(context.Session["AccountId"]) != pAccountId || Convert.ToInt32(context.Session["Emp_Id"]) != pUserId)
            {
                throw (new Exception("Invalid Session"));
            }
        }
        private string giveJson(Object convertme)
        {
            // Jayrock serializes a Dictionary as a JSON object and a plain string, as passed from
            // Login's catch, as a quoted JSON string.
            string result = JsonConvert.ExportToString(convertme);
            return result;
        }

        #endregion
    }
}
