/*
 * Saves and reads expense-module records for one account. It calls stored procedures through an
 * ExpData object built over the account's ClsSQLHelper and turns the first result row into a JSON
 * string. The write methods first parse the request JSON with ExpData.Request. They then pick
 * fields out with Text, Number and Date and pass each one as a typed parameter. A fuel claim is
 * saved in two steps: the claim row first, then one call per journey using the FuelId that row
 * returned. Every data method starts by clearing the shared error state, so ErrorFlag and ErrorLog
 * describe only the latest call. Any exception in that call is routed through Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Core;
using Jayrock.Json;

namespace ObvoroExpense
{
    // Saves fuel claims, cars, company cards, expense items and BP numbers; answers JSON, string.Empty on error.
    public class Exp_Manager
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        /// <summary>
        /// objData is built over objSql in the constructor, so every procedure it runs uses this
        /// account's ClsSQLHelper.
        /// </summary>
        ExpData objData;

        public Exp_Manager(int AccountId)
        {
            vAccountId = AccountId;
            objSql = new ClsSQLHelper(AccountId);
            objData = new ExpData(objSql);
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
        /// Shared catch path for every data method. It sets the flag and writes the method name,
        /// ":- " and the message, such as "AddFuel:- " followed by the exception text. The empty
        /// string it returns becomes the method's answer, so callers must check ErrorFlag rather
        /// than inspect the returned string.
        /// </summary>
        string Failed(string vMethod, Exception ex)
        {
            vErrorFlag = true;
            vErrorLog = vMethod + ":- " + ex.Message;
            return string.Empty;
        }

        // CurrentJson: CarId, CreditCardId, Title, ClaimDate, Remark and the claim's Journeys (FromPlace, ToPlace, JourneyDate, Miles, Purpose)
        public string AddFuel(string CurrentJson, int SUserId, int EmpId, string vRemark, string vFileName, int ModuleId, int vIsActive)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                // The Remark in the JSON takes priority. The vRemark argument is sent only when
                // Text gives DBNull.Value for that key.
                object vRemarkJson = ExpData.Text(vJson, "Remark");
                // The claim row has to be written before any journey, because the FuelId read from
                // its result row is the key every journey below is attached to.
                DataRow dr = objData.First("spAddFuel",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@CarId", SqlDbType.BigInt, ExpData.Number(vJson, "CarId")),
                    ExpData.Param("@ModuleId", SqlDbType.Int, ModuleId),
                    ExpData.Param("@CreditCardId", SqlDbType.BigInt, ExpData.Number(vJson, "CreditCardId")),
                    ExpData.Param("@Title", SqlDbType.NVarChar, ExpData.Text(vJson, "Title")),
                    ExpData.Param("@ClaimDate", SqlDbType.DateTime, ExpData.Date(vJson, "ClaimDate")),
                    ExpData.Param("@Remark", SqlDbType.NVarChar, vRemarkJson != DBNull.Value ? vRemarkJson : vRemark),
                    ExpData.Param("@FileName", SqlDbType.NVarChar, vFileName),
                    ExpData.Param("@IsActive", SqlDbType.Int, vIsActive),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId));
                object vFuelId = dr["FuelId"];
                // This default answer stands only when the request has no Journeys: the new FuelId
                // with Miles and Amount both 0.0.
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("FuelId", ExpData.JsonValue(vFuelId));
                vRoot.Add("Miles", 0.0);
                vRoot.Add("Amount", 0.0);
                // Each journey is saved under the same vFuelId, and the answer is replaced by the
                // row AddFuelItem returns. With two journeys, the JSON is the row from the second.
                // Nothing here undoes the saved claim if a journey throws; the exception just goes
                // to Failed.
                foreach (JsonObject vItem in ExpData.Items(vJson, "Journeys"))
                    vRoot = ExpData.Row(objData.AddFuelItem(vFuelId, EmpId, vItem, SUserId));
                return ExpData.Json(vRoot);
            }
            catch (Exception ex)
            {
                return Failed("AddFuel", ex);
            }
        }

        // CurrentJson: FuelId and the Journeys to add to that claim of the employee
        public string AddFuelItemsDetails(string CurrentJson, int EmpId, int SUserId)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                List<JsonObject> vItems = ExpData.Items(vJson, "Journeys");
                // An empty Journeys list is rejected up front. Without this check dr would stay
                // null and there would be no row to answer with.
                if (vItems.Count == 0)
                    throw new Exception("No journeys given.");
                DataRow dr = null;
                foreach (JsonObject vItem in vItems)
                    dr = objData.AddFuelItem(ExpData.Number(vJson, "FuelId"), EmpId, vItem, SUserId);
                return ExpData.Json(ExpData.Row(dr));
            }
            catch (Exception ex)
            {
                return Failed("AddFuelItemsDetails", ex);
            }
        }

        // CurrentJson: one item (ItemName, ItemDate, Amount, Description) for claim ExpId
        public string AddExpItemDetails(string CurrentJson, int SUserId, int ExpId)
        {
            try
            {
                ClearErrors();
                // Parsing and saving the single item under ExpId happen in one chained call, so a
                // failure at any step reaches the catch below.
                return ExpData.Json(ExpData.Row(objData.AddExpItem(ExpId, ExpData.Request(CurrentJson), SUserId)));
            }
            catch (Exception ex)
            {
                return Failed("AddExpItemDetails", ex);
            }
        }

        public string DeleteExpItemDetais(int ExpId, int ExpItemDetId)
        {
            try
            {
                ClearErrors();
                // The int ids are sent as BigInt parameters, and the first row the procedure
                // returns becomes the JSON answer.
                return ExpData.Json(ExpData.Row(objData.First("spDeleteExpItemDetails",
                    ExpData.Param("@ExpId", SqlDbType.BigInt, ExpId),
                    ExpData.Param("@ExpItemDetId", SqlDbType.BigInt, ExpItemDetId))));
            }
            catch (Exception ex)
            {
                return Failed("DeleteExpItemDetais", ex);
            }
        }

        // CurrentJson: CarId (0 or absent for a new car), RegNo, Make, Model, FuelType, EngineCC, RatePerMile, Remark
        public string AddCarDetails(string CurrentJson, int SUserId, int EmpId, string vRemark, string vFileName, int ModuleId)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                // Same Remark rule as AddFuel: the JSON value is preferred and vRemark is the
                // fallback.
                object vRemarkJson = ExpData.Text(vJson, "Remark");
                // The CarId from the JSON is passed straight through. EngineCC and RatePerMile are
                // both read with Number but sent as Int and Decimal parameters respectively.
                return ExpData.Json(ExpData.Row(objData.First("spAddCarDetails",
                    ExpData.Param("@CarId", SqlDbType.BigInt, ExpData.Number(vJson, "CarId")),
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@ModuleId", SqlDbType.Int, ModuleId),
                    ExpData.Param("@RegNo", SqlDbType.NVarChar, ExpData.Text(vJson, "RegNo")),
                    ExpData.Param("@Make", SqlDbType.NVarChar, ExpData.Text(vJson, "Make")),
                    ExpData.Param("@Model", SqlDbType.NVarChar, ExpData.Text(vJson, "Model")),
                    ExpData.Param("@FuelType", SqlDbType.NVarChar, ExpData.Text(vJson, "FuelType")),
                    ExpData.Param("@EngineCC", SqlDbType.Int, ExpData.Number(vJson, "EngineCC")),
                    ExpData.Param("@RatePerMile", SqlDbType.Decimal, ExpData.Number(vJson, "RatePerMile")),
                    ExpData.Param("@Remark", SqlDbType.NVarChar, vRemarkJson != DBNull.Value ? vRemarkJson : vRemark),
                    ExpData.Param("@FileName", SqlDbType.NVarChar, vFileName),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId))));
            }
            catch (Exception ex)
            {
                return Failed("AddCarDetails", ex);
            }
        }

        // CurrentJson: CardNo, CardName, ExpiryDate, CardLimit, Remark; ReqType 3 expense card, 2 fuel card
        public string AddCreditCard(string CurrentJson, int EmpId, int SUserId, string vRemark, string vFileName, int ReqType, int vIsActive)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                object vRemarkJson = ExpData.Text(vJson, "Remark");
                // ReqType and vIsActive come from the caller rather than the JSON and are sent
                // unchanged, beside the card fields read from the request.
                return ExpData.Json(ExpData.Row(objData.First("spAddCreditCard",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@CardNo", SqlDbType.NVarChar, ExpData.Text(vJson, "CardNo")),
                    ExpData.Param("@CardName", SqlDbType.NVarChar, ExpData.Text(vJson, "CardName")),
                    ExpData.Param("@ExpiryDate", SqlDbType.DateTime, ExpData.Date(vJson, "ExpiryDate")),
                    ExpData.Param("@CardLimit", SqlDbType.Decimal, ExpData.Number(vJson, "CardLimit")),
                    ExpData.Param("@ReqType", SqlDbType.Int, ReqType),
                    ExpData.Param("@Remark", SqlDbType.NVarChar, vRemarkJson != DBNull.Value ? vRemarkJson : vRemark),
                    ExpData.Param("@FileName", SqlDbType.NVarChar, vFileName),
                    ExpData.Param("@IsActive", SqlDbType.Int, vIsActive),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId))));
            }
            catch (Exception ex)
            {
                return Failed("AddCreditCard", ex);
            }
        }

        // CurrentJson: BankName, AccountName, AccountNo, SortCode of a request, BPNumber once it is assigned
        public string AddBPNumber(string CurrentJson, int SUserId, int EmpId)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                // BPNumber is read with Text like the bank fields. A request that doesn't carry it
                // yet is still sent, with whatever Text returns for a missing key.
                return ExpData.Json(ExpData.Row(objData.First("spAddBPNumber",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@BPNumber", SqlDbType.NVarChar, ExpData.Text(vJson, "BPNumber")),
                    ExpData.Param("@BankName", SqlDbType.NVarChar, ExpData.Text(vJson, "BankName")),
                    ExpData.Param("@AccountName", SqlDbType.NVarChar, ExpData.Text(vJson, "AccountName")),
                    ExpData.Param("@AccountNo", SqlDbType.NVarChar, ExpData.Text(vJson, "AccountNo")),
                    ExpData.Param("@SortCode", SqlDbType.NVarChar, ExpData.Text(vJson, "SortCode")),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId))));
            }
            catch (Exception ex)
            {
                return Failed("AddBPNumber", ex);
            }
        }

        // the payroll bank account, {} when the employee has none
        public string GetEmpBankData(int EmpId)
        {
            try
            {
                ClearErrors();
                // The answer is built from the first row of spGetEmpBankData for this employee.
                return ExpData.Json(ExpData.Row(objData.First("spGetEmpBankData", ExpData.Param("@EmpId", SqlDbType.Int, EmpId))));
            }
            catch (Exception ex)
            {
                return Failed("GetEmpBankData", ex);
            }
        }

        // the BP number request with its bank account, {} when there is none
        public string GetBPNEmpBankData(int EmpId)
        {
            try
            {
                ClearErrors();
                // Same shape as GetEmpBankData, but reading the BP number request through
                // spGetBPNEmpBankData.
                return ExpData.Json(ExpData.Row(objData.First("spGetBPNEmpBankData", ExpData.Param("@EmpId", SqlDbType.Int, EmpId))));
            }
            catch (Exception ex)
            {
                return Failed("GetBPNEmpBankData", ex);
            }
        }

        // ApprovalFlag 1 when SUserId approves EmpId's claims of ReqType
        public string GetExpApprovalFlag(int EmpId, int SUserId, int ReqType)
        {
            try
            {
                ClearErrors();
                // SUserId is sent as @UserId together with the employee and claim type, and the
                // first result row is returned as JSON.
                return ExpData.Json(ExpData.Row(objData.First("spGetExpApprovalFlag",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId),
                    ExpData.Param("@ReqType", SqlDbType.Int, ReqType))));
            }
            catch (Exception ex)
            {
                return Failed("GetExpApprovalFlag", ex);
            }
        }
    }
}
