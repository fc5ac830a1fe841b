using System;
using System.Collections.Generic;
using System.ServiceModel;
using Jayrock.Json.Conversion;
using System.Web;
using Attendance;
using DashBoards;
using Common;
namespace GaldaLia
{
    public class wcfDashBoard : IwcfDashBoard
    {
        ErrorHandler.ErrorHandlerClass objWEL = new ErrorHandler.ErrorHandlerClass();
        int SAccountId = 0;
        int SUserId = 0;
        int SRoleId = 0;
        private Varification ocVerification;
        #region Dashboard
        public string DashBoard(EmpLiveAttendence ObjMLR)
        {
            /// This Function inputs Current User, Account Id, Role 
            try
            {
                string JsonString = string.Empty;
                ///Generate Verification Class and Decrypt Cipher Text                
                ocVerification = new Varification(Convert.ToInt32(ObjMLR.AccountId));
                ///Session Check
                if ((HttpContext.Current.Session["AccountId"] != null) && (HttpContext.Current.Session["Emp_Id"] != null) && (HttpContext.Current.Session["Role_Id"] != null))
                {
                    if (HttpContext.Current.Session["Role_Id"] == null)
                    {
                        return ocVerification.GetEncryptedJson("Invalid Session");
                    }
                    else
                    {
                        // Get Updated Data
                        SAccountId = Convert.ToInt32(HttpContext.Current.Session["AccountId"]);
                        SUserId = Convert.ToInt32(HttpContext.Current.Session["Emp_Id"]);
                        SRoleId = Convert.ToInt32(HttpContext.Current.Session["Role_Id"]);
                    }
                }
                else
                {
                    return ocVerification.GetEncryptedJson("Invalid Session");
                }
                ocVerification = new Varification(SAccountId);
                Dictionary<string, string> DashBoardData = new Dictionary<string, string>();
                string JsonData = string.Empty;
                string DecryptedJSON = ocVerification.DecryptCipherText(ObjMLR.Encryptedjson);
                if (DecryptedJSON == null)
                {
                    if (ocVerification.ErrorFlag) { throw new Exception("DecryptCipherText" + ocVerification.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEncryptedJson"); }
                }
                bool FlagStatus = ocVerification.CheckAndValidateJson(DecryptedJSON);
                if (FlagStatus == false)
                {
                    if (ocVerification.ErrorFlag) { throw new Exception("CheckAndValidateJson" + ocVerification.ErrorLog); }
                    else { throw new Exception("Unknown Exception in CheckAndValidateJson"); }
                }
                switch (ocVerification.Func)
                {
                    case "GetDashBoard":
                        JsonString = GetDashBoard(ObjMLR);
                        break;
                    case "GenerateWeeklyAttendance":
                        JsonString = GenerateWeeklyAttendance(ObjMLR);
                        break;
                    case "GenerateEmpPieChart":
                        JsonString = GenerateEmpPieChart(ObjMLR);
                        break;
                    case "GetLABranchJson":
                        JsonString = GetLABranchJson(ObjMLR);
                        break;
                    case "DeleteEmpWidget":
                        JsonString = DeleteEmpWidget(ObjMLR);
                        break;
                    case "AddLASettingsFromJson":
                        JsonString = AddLASettingsFromJson(ObjMLR);
                        break;
                    case "StartDateOFWeek":
                        JsonString = GetStartDateOfWeek(ObjMLR);
                        break;

                }
                string DashBoardIndex = ocVerification.GetEncryptedJson(JsonString);
                if (DashBoardIndex == null)
                {
                    if (ocVerification.ErrorFlag) { throw new Exception("GetEncryptedJson" + ocVerification.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEncryptedJson"); }
                }
                return DashBoardIndex;


            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);

                return (ocVerification ?? new Varification(SAccountId)).GetEncryptedJson(errorJsonString);
            }
        }
        #endregion

        private string giveJson(object convertme)
        {
            string Jsonized = Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
            return Jsonized;
        }


        public string GetDashBoard(EmpLiveAttendence ObjMLR)
        {
            try
            {
                string JsonData = string.Empty;
                /// Get Dashbaord Settings
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string GetDashBoardSettings = oDashBoard.GetEmpDashBoardInfo(SAccountId, SUserId);
                if (GetDashBoardSettings == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GetEmpDashBoardInfo" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpDashBoardInfo"); }
                }
                JsonData = GetDashBoardSettings;

                return JsonData;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }



        public string GenerateWeeklyAttendance(EmpLiveAttendence ObjMLR)
        {
            try
            {
                string JsonString = string.Empty;
                /// Get Dashbaord Settings
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string GetEmpDashBoardInfo = oDashBoard.GenerateWeeklyAttendanceChart(SAccountId,
                    ocVerification.FromDate, ocVerification.BranchId, ocVerification.WGId);
                if (GetEmpDashBoardInfo == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GenerateWeeklyAttendanceChart" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GenerateWeeklyAttendanceChart"); }
                }
                JsonString = GetEmpDashBoardInfo;

                return JsonString;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }

        public string GenerateEmpPieChart(EmpLiveAttendence ObjMLR)
        {
            try
            {
                string JsonString = string.Empty;
                /// Get Dashbaord Settings
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string GetEmpDashBoardInfo = oDashBoard.GenerateEmpAttPieChart(SAccountId, SUserId,
                    ocVerification.FromDate, ocVerification.ToDate, ocVerification.WGId);
                if (GetEmpDashBoardInfo == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GenerateEmpAttPieChart" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GenerateEmpAttPieChart"); }
                }
                JsonString = GetEmpDashBoardInfo;

                return JsonString;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }

        public string GetLABranchJson(EmpLiveAttendence ObjMLR)
        {
            try
            {
                string JsonString = string.Empty;
                /// Get Dashbaord Settings
                DashBoard oDashBoard = new DashBoard(SAccountId);
                string GetEmpDashBoardInfo = oDashBoard.GetEmpLABranchJson(SUserId);
                if (GetEmpDashBoardInfo == string.Empty)
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception("GetEmpLABranchJson" + oDashBoard.ErrorLog); }
                    else { throw new Exception("Unknown Exception in GetEmpLABranchJson"); }
                }
                JsonString = GetEmpDashBoardInfo;

                return JsonString;
            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                string errorJsonString = string.Empty;
                errorJsonString = giveJson(g_Exception.Message);
                return errorJsonString;
            }
        }


        public string DeleteEmpWidget(EmpLiveAttendence ObjMLR)
        {
            try
            {
                DashBoard oDashBoard = new DashBoard(SAccountId);
                bool oRes = oDashBoard.DeleteEmployeeDashBoards(SUserId, ocVerification.WGId);
                if (oRes == false)
                {
                    throw new Exception(oDashBoard.ErrorLog);
                }

                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                DashBoardTblError.Add("Result", "True");
                DashBoardTblError.Add("Error", "");

                return giveJson(DashBoardTblError);

            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                DashBoardTblError.Add("Result", "False");
                DashBoardTblError.Add("Error", g_Exception.Message);

                return giveJson(DashBoardTblError);
            }

        }



        public string AddLASettingsFromJson(EmpLiveAttendence ObjMLR)
        {
            try
            {
                DashBoard oDashBoard = new DashBoard(SAccountId);
                bool oRes = oDashBoard.AddLASettingsFromJson(SUserId, ocVerification.BranchCSV);
                if (oRes == false)
                {
                    throw new Exception(oDashBoard.ErrorLog);
                }

                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                DashBoardTblError.Add("Result", "True");
                DashBoardTblError.Add("Error", "");

                return giveJson(DashBoardTblError);

            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                DashBoardTblError.Add("Result", "False");
                DashBoardTblError.Add("Error", g_Exception.Message);

                return giveJson(DashBoardTblError);
            }

        }

        public string GetStartDateOfWeek(EmpLiveAttendence ObjMLR)
        {
            try
            {
                DashboardClass oDashBoard = new DashboardClass(SAccountId);
                string oRes = oDashBoard.GetStartDateOfWeek(SAccountId);
                if (oRes == "InvalidDay")
                {
                    if (oDashBoard.ErrorFlag) { throw new Exception(oDashBoard.ErrorLog); }
                }

                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                DashBoardTblError.Add("Result", "1");
                DashBoardTblError.Add("Data", oRes);
                clsComman ocomman = new clsComman(SAccountId);
                DateTime stdate = ocomman.StoreDate(oRes);
                DashBoardTblError.Add("StData", stdate.ToString("yyyy-MM-dd"));
                return giveJson(DashBoardTblError);

            }
            catch (Exception g_Exception)
            {
                Dictionary<string, string> DashBoardTblError = new Dictionary<string, string>();
                DashBoardTblError.Add("Result", "0");
                DashBoardTblError.Add("Data", "GetStartDateOfWeek :" + g_Exception.Message);
                DashBoardTblError.Add("StData", "");

                return giveJson(DashBoardTblError);
            }

        }


    }

}
