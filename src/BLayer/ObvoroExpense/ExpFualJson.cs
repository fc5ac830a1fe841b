/*
 * Turns requests on expense and fuel claims into stored-procedure calls, and the results into JSON
 * text. Each public method clears the error state and builds parameters through the static ExpData
 * helpers. It then reads one row or a table through objData, which wraps this account's
 * ClsSQLHelper, and serializes a dictionary of named parts. Any exception is routed to Failed.
 * Single-record lookups pass through Found, so a missing row becomes an error message instead of
 * JSON. StoreExpFuelDoc also works on the file system: it gathers a document in a part file over
 * several calls, then writes the file and records its name on the claim.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Core;
using Jayrock.Json;

namespace ObvoroExpense
{
    // Expense and fuel claims as JSON: adding expenses, claim details, grids, approvers' decisions, documents, cars,
    // company cards and BP numbers; string.Empty (false) with ErrorFlag/ErrorLog on error.
    public class ExpFualJson
    {
        /// <summary>
        /// The account id is also used as the first folder level under vImgPath when documents are
        /// stored.
        /// </summary>
        int vAccountId;
        /// <summary>
        /// Every public method resets this flag and the log before it works, so after a call they
        /// describe that call only.
        /// </summary>
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        /// <summary>
        /// Built on objSql in the constructor; every database call in this class goes through it.
        /// </summary>
        ExpData objData;

        public ExpFualJson(int AccountId)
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
        /// Sets the error state with a log of the form "Method:- message". For example, a failed
        /// lookup in GetEmpExpenseDetailsJson logs "GetEmpExpenseDetailsJson:- Expense claim not
        /// found.". It returns an empty string so that string methods can return it directly.
        /// </summary>
        string Failed(string vMethod, Exception ex)
        {
            vErrorFlag = true;
            vErrorLog = vMethod + ":- " + ex.Message;
            return string.Empty;
        }

        /// <summary>
        /// Wraps all rows of a table under one key, e.g. {"Items": [...]}, so list endpoints share
        /// one JSON shape.
        /// </summary>
        string Listed(string vName, DataTable dt)
        {
            Dictionary<string, object> vRoot = new Dictionary<string, object>();
            vRoot.Add(vName, ExpData.Rows(dt));
            return ExpData.Json(vRoot);
        }

        /// <summary>
        /// Turns a null row into an exception whose message, "&lt;vWhat&gt; not found.", reaches
        /// ErrorLog through the caller's catch.
        /// </summary>
        DataRow Found(DataRow dr, string vWhat)
        {
            if (dr == null)
                throw new Exception(vWhat + " not found.");
            return dr;
        }

        // CurrentJson: Title, ClaimDate, CreditCardId (ReqType 3), Remark and the claim's Items (ItemName, ItemDate, Amount, Description)
        public string AddExpense(string CurrentJson, int SUserId, int EmpId, int ModuleId, int ReqType)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                // The claim header is created first; the ExpId read from its first row is the key
                // that every item in the loop below is attached to.
                long vExpId = Convert.ToInt64(objData.First("spAddExpense",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@ReqType", SqlDbType.Int, ReqType),
                    ExpData.Param("@ModuleId", SqlDbType.Int, ModuleId),
                    ExpData.Param("@CreditCardId", SqlDbType.BigInt, ExpData.Number(vJson, "CreditCardId")),
                    ExpData.Param("@Title", SqlDbType.NVarChar, ExpData.Text(vJson, "Title")),
                    ExpData.Param("@ClaimDate", SqlDbType.DateTime, ExpData.Date(vJson, "ClaimDate")),
                    ExpData.Param("@Remark", SqlDbType.NVarChar, ExpData.Text(vJson, "Remark")),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId))["ExpId"]);
                List<object> vItemIds = new List<object>();
                double vAmount = 0;
                // Each element of Items is stored against the new ExpId. The returned ExpItemDetId
                // values are collected in the order the items were sent, so the caller can match
                // ids to its own items.
                foreach (JsonObject vItem in ExpData.Items(vJson, "Items"))
                {
                    DataRow dr = objData.AddExpItem(vExpId, vItem, SUserId);
                    vItemIds.Add(dr["ExpItemDetId"]);
                    // The reply's Amount is the Amount column of the row returned for the last
                    // item; with an empty Items array it stays 0.
                    vAmount = Convert.ToDouble(dr["Amount"]);
                }
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("ExpId", vExpId);
                vRoot.Add("Amount", vAmount);
                vRoot.Add("ItemIds", vItemIds);
                return ExpData.Json(vRoot);
            }
            catch (Exception ex)
            {
                return Failed("AddExpense", ex);
            }
        }

        // Mode "Last": the employee's latest claim instead of ExpId
        public string GetEmpExpenseDetailsJson(int ExpId, string Mode, int EmpId)
        {
            try
            {
                ClearErrors();
                // A null Mode is sent as "", so the procedure always receives a string.
                DataRow dr = Found(objData.First("spGetEmpExpenseDetails",
                    ExpData.Param("@ExpId", SqlDbType.BigInt, ExpId),
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@Mode", SqlDbType.NVarChar, Mode ?? "")), "Expense claim");
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Expense", ExpData.Row(dr));
                // Items are read by the ReqId of the row actually found, not by the ExpId
                // argument, so with Mode "Last" they belong to the claim that was returned.
                vRoot.Add("Items", ExpData.Rows(ExpItems(Convert.ToInt32(dr["ReqId"]), EmpId)));
                return ExpData.Json(vRoot);
            }
            catch (Exception ex)
            {
                return Failed("GetEmpExpenseDetailsJson", ex);
            }
        }

        /// <summary>
        /// Shared by the detail and items-only endpoints, so both return the same item columns.
        /// </summary>
        DataTable ExpItems(int ExpId, int EmpId)
        {
            return objData.Table("spGetExpItemDetails", ExpData.Param("@ExpId", SqlDbType.BigInt, ExpId), ExpData.Param("@EmpId", SqlDbType.Int, EmpId));
        }

        public string GetExpItemDetailsJson(int ExpId, int EmpId)
        {
            try
            {
                ClearErrors();
                return Listed("Items", ExpItems(ExpId, EmpId));
            }
            catch (Exception ex)
            {
                return Failed("GetExpItemDetailsJson", ex);
            }
        }

        DataTable FuelItems(int FuelId, int EmpId)
        {
            return objData.Table("spGetFuelItemDetails", ExpData.Param("@FuelId", SqlDbType.BigInt, FuelId), ExpData.Param("@EmpId", SqlDbType.Int, EmpId));
        }

        // the claim with its car and journeys, and whether SUserId approves the employee's fuel claims
        public string GetEmpFuelDetailsJson(int FuelId, int SUserId, int EmpId)
        {
            try
            {
                ClearErrors();
                DataRow dr = Found(objData.First("spGetEmpFuelDetails",
                    ExpData.Param("@FuelId", SqlDbType.BigInt, FuelId), ExpData.Param("@EmpId", SqlDbType.Int, EmpId)), "Fuel claim");
                // Asks, for fuel claims (ReqType 2), whether SUserId approves this employee.
                // CanApprove carries ApprovalFlag converted to an int, so callers receive a number
                // rather than a boolean.
                DataRow drFlag = objData.First("spGetExpApprovalFlag", ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId), ExpData.Param("@ReqType", SqlDbType.Int, 2));
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Fuel", ExpData.Row(dr));
                vRoot.Add("Journeys", ExpData.Rows(FuelItems(FuelId, EmpId)));
                vRoot.Add("CanApprove", Convert.ToInt32(drFlag["ApprovalFlag"]));
                return ExpData.Json(vRoot);
            }
            catch (Exception ex)
            {
                return Failed("GetEmpFuelDetailsJson", ex);
            }
        }

        public string GetFuelDetailsJson(int FuelId, int EmpId)
        {
            try
            {
                ClearErrors();
                // Returns only the journeys, using the same query that GetEmpFuelDetailsJson uses.
                return Listed("Journeys", FuelItems(FuelId, EmpId));
            }
            catch (Exception ex)
            {
                return Failed("GetFuelDetailsJson", ex);
            }
        }

        // ReqTypes "1,3" expenses, "2" fuel; EmpId 0: the claims of the employees SUserId approves; Status -1 any; ActedBy 0 anyone
        string Grid(string vMethod, string ReqTypes, int EmpId, int SUserId, int Status, int ActedBy, int Limit, int PageNo, string SearchString, string Mode)
        {
            try
            {
                ClearErrors();
                // Every grid endpoint shares this one procedure; vMethod only names the caller in
                // ErrorLog. Null SearchString and Mode become "", and PageNo goes both to the
                // procedure and to ExpData.Grid.
                return ExpData.Json(ExpData.Grid(objData.Table("spGetExpFuelGrids",
                    ExpData.Param("@ReqTypes", SqlDbType.NVarChar, ReqTypes),
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId),
                    ExpData.Param("@Status", SqlDbType.Int, Status),
                    ExpData.Param("@ActedBy", SqlDbType.Int, ActedBy),
                    ExpData.Param("@vLimit", SqlDbType.Int, Limit),
                    ExpData.Param("@PageNo", SqlDbType.Int, PageNo),
                    ExpData.Param("@SearchString", SqlDbType.NVarChar, SearchString ?? ""),
                    ExpData.Param("@Mode", SqlDbType.NVarChar, Mode ?? "")), PageNo));
            }
            catch (Exception ex)
            {
                return Failed(vMethod, ex);
            }
        }

        public string GetExpenseGridsJson(int Limit, int PageNo, int Status, int SUserId, string SearchString, string Mode)
        {
            // Approver-side grids pass EmpId 0 with SUserId. The employee-side grids below do the
            // reverse and send no search text or Mode.
            return Grid("GetExpenseGridsJson", "1,3", 0, SUserId, Status, 0, Limit, PageNo, SearchString, Mode);
        }

        public string GetFuelGridsJson(int Limit, int PageNo, int Status, int SUserId, string SearchString, string Mode)
        {
            return Grid("GetFuelGridsJson", "2", 0, SUserId, Status, 0, Limit, PageNo, SearchString, Mode);
        }

        public string GetEmpExpenseGridsJson(int EmpId, int Status, int Limit, int PageNo)
        {
            // SUserId 0 leaves the grid scoped by EmpId alone.
            return Grid("GetEmpExpenseGridsJson", "1,3", EmpId, 0, Status, 0, Limit, PageNo, "", "");
        }

        public string GetEmpFuelGridsJson(int EmpId, int Status, int Limit, int PageNo)
        {
            return Grid("GetEmpFuelGridsJson", "2", EmpId, 0, Status, 0, Limit, PageNo, "", "");
        }

        public string GetEmpExpenseFuelGridsJson(int EmpId, int Status, int Limit, int PageNo, string SearchString)
        {
            return Grid("GetEmpExpenseFuelGridsJson", "1,2,3", EmpId, 0, Status, 0, Limit, PageNo, SearchString, "");
        }

        // claims waiting for SUserId's decision
        public string GetPendingExpenseFuelGrids(int Limit, int PageNo, int Status, int SUserId, string SearchString, string Mode)
        {
            return Grid("GetPendingExpenseFuelGrids", "1,2,3", 0, SUserId, Status, 0, Limit, PageNo, SearchString, Mode);
        }

        // claims SUserId approved
        public string GetApprovalExpenseFuelGrids(int Limit, int PageNo, int Status, int SUserId, string SearchString, string Mode)
        {
            // Passing SUserId again as ActedBy narrows the approver's grid to claims this user
            // acted on; the pending grid passes 0 there.
            return Grid("GetApprovalExpenseFuelGrids", "1,2,3", 0, SUserId, Status, SUserId, Limit, PageNo, SearchString, Mode);
        }

        public string GetExpenseFuelGridsJson(int Limit, int PageNo, int Status, int SUserId, string SearchString, string Mode)
        {
            // Sends the same arguments as GetPendingExpenseFuelGrids; only the method name written
            // to ErrorLog differs.
            return Grid("GetExpenseFuelGridsJson", "1,2,3", 0, SUserId, Status, 0, Limit, PageNo, SearchString, Mode);
        }

        public string GetEmpLikeWise(string EmpLike)
        {
            try
            {
                ClearErrors();
                // A null search text is sent as "", and the matches are returned under
                // "Employees".
                return Listed("Employees", objData.Table("spGetEmpLikeWise", ExpData.Param("@EmpLike", SqlDbType.NVarChar, EmpLike ?? "")));
            }
            catch (Exception ex)
            {
                return Failed("GetEmpLikeWise", ex);
            }
        }

        // expense and fuel totals per employee: EmpId, or (EmpId 0) the employees SUserId approves
        public string GetEmpExpFuelTotalJson(int EmpId, int Limit, int PageNo, int SUserId, string SearchString, string Mode)
        {
            try
            {
                ClearErrors();
                // Totals use their own procedure but the same paging arguments and the same
                // ExpData.Grid shaping as the claim grids.
                return ExpData.Json(ExpData.Grid(objData.Table("spGetEmpExpFuelTotal",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@vLimit", SqlDbType.Int, Limit),
                    ExpData.Param("@PageNo", SqlDbType.Int, PageNo),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId),
                    ExpData.Param("@SearchString", SqlDbType.NVarChar, SearchString ?? ""),
                    ExpData.Param("@Mode", SqlDbType.NVarChar, Mode ?? "")), PageNo));
            }
            catch (Exception ex)
            {
                return Failed("GetEmpExpFuelTotalJson", ex);
            }
        }

        public string GetEmployeeExpFuelJson(int EmpId, int UserId, int ModuleId)
        {
            try
            {
                ClearErrors();
                // An unpaged list for one employee, user and module, returned under "Claims".
                return Listed("Claims", objData.Table("spGetEmployeeExpFuel",
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@UserId", SqlDbType.Int, UserId),
                    ExpData.Param("@ModuleId", SqlDbType.Int, ModuleId)));
            }
            catch (Exception ex)
            {
                return Failed("GetEmployeeExpFuelJson", ex);
            }
        }

        // CurrentJson: ReqType, ReqId, Status (1 approve, 2 decline, 3 correction) and Remark of the approver SUserId
        public bool StoreExpFuelCorrection(string CurrentJson, int SUserId)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                // The procedure's row is not read. Success means only that no exception was
                // raised; ReqType, ReqId and Status come from the JSON through ExpData.Number.
                objData.First("spStoreExpFuelCorrection",
                    ExpData.Param("@ReqType", SqlDbType.Int, ExpData.Number(vJson, "ReqType")),
                    ExpData.Param("@ReqId", SqlDbType.BigInt, ExpData.Number(vJson, "ReqId")),
                    ExpData.Param("@Status", SqlDbType.Int, ExpData.Number(vJson, "Status")),
                    ExpData.Param("@Remark", SqlDbType.NVarChar, ExpData.Text(vJson, "Remark")),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId));
                return true;
            }
            catch (Exception ex)
            {
                // Failed's empty string is discarded; the caller sees false and reads the reason
                // from ErrorLog.
                Failed("StoreExpFuelCorrection", ex);
                return false;
            }
        }

        public string GetExpFuelCorrectionJson(int ExpFuelReqId)
        {
            try
            {
                ClearErrors();
                // One correction record by its request id; no row gives "Correction not found.".
                return ExpData.Json(ExpData.Row(Found(objData.First("spGetExpFuelCorrection",
                    ExpData.Param("@ExpFuelReqId", SqlDbType.BigInt, ExpFuelReqId)), "Correction")));
            }
            catch (Exception ex)
            {
                return Failed("GetExpFuelCorrectionJson", ex);
            }
        }

        // CurrentJson: ReqType and ReqId of a claim still pending
        public string DeletePendingRequest(string CurrentJson)
        {
            try
            {
                ClearErrors();
                JsonObject vJson = ExpData.Request(CurrentJson);
                // Unlike the lookups, this result is not passed through Found: whatever row the
                // delete procedure yields is serialized as it is.
                return ExpData.Json(ExpData.Row(objData.First("spDeletePendingRequest",
                    ExpData.Param("@ReqType", SqlDbType.Int, ExpData.Number(vJson, "ReqType")),
                    ExpData.Param("@ReqId", SqlDbType.BigInt, ExpData.Number(vJson, "ReqId")))));
            }
            catch (Exception ex)
            {
                return Failed("DeletePendingRequest", ex);
            }
        }

        // A document sent as base64 in ImagePart "k/N" pieces, kept under vImgPath/<account>/<EmpId>/; with the last piece
        // it is written as DocName.FileType and named on the fuel claim ExpId (ReqType 2) or on the items IdString of expense claim ExpId.
        public string StoreExpFuelDoc(int EmpId, int ExpId, int ReqType, int SUserId, string FileType, string DocName, string IdString,
            string ImagePart, string BaseImage, string vImgPath)
        {
            try
            {
                ClearErrors();
                // ImagePart is split on '/'. A null or empty value is treated as "1/1", a single
                // piece, and a value without a total such as "2" counts its total as 1, which
                // makes that piece the last.
                string[] vPart = (string.IsNullOrEmpty(ImagePart) ? "1/1" : ImagePart).Split('/');
                int vPartNo = Convert.ToInt32(vPart[0]), vParts = vPart.Length > 1 ? Convert.ToInt32(vPart[1]) : 1;
                // Path.GetFileName drops any folder part of DocName and FileType, and a leading
                // dot on FileType is trimmed. DocName "Receipt" with FileType ".pdf" gives
                // "Receipt.pdf".
                string vFileName = Path.GetFileName(DocName) + "." + Path.GetFileName((FileType ?? "").TrimStart('.'));
                string vFolder = Path.Combine(vImgPath, vAccountId.ToString(), EmpId.ToString());
                string vPartFile = Path.Combine(vFolder, vFileName + ".part");
                // Creates the account and employee folders on first use; it does nothing when they
                // already exist.
                Directory.CreateDirectory(vFolder);
                // Piece 1, or any number below it, restarts the part file and later pieces append
                // to it. Pieces must therefore arrive in order: "1/3", then "2/3", then "3/3".
                if (vPartNo <= 1)
                    File.WriteAllText(vPartFile, BaseImage ?? "");
                else
                    File.AppendAllText(vPartFile, BaseImage ?? "");
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                // Before the last piece the reply only echoes progress, e.g. {"Part":2,"Parts":3};
                // nothing is decoded or recorded yet.
                if (vPartNo < vParts)
                {
                    vRoot.Add("Part", vPartNo);
                    vRoot.Add("Parts", vParts);
                    return ExpData.Json(vRoot);
                }
                // On the last piece the whole accumulated text is decoded at once. Text that is
                // not valid base64 throws FormatException, which skips the delete and leaves the
                // part file in place.
                File.WriteAllBytes(Path.Combine(vFolder, vFileName), Convert.FromBase64String(File.ReadAllText(vPartFile)));
                File.Delete(vPartFile);
                int vItems;
                // Fuel claims (ReqType 2) record the name on the claim, and Items is the value
                // NonQuery returns. Any other ReqType records it on the expense items listed in
                // IdString, and the count comes from the procedure's Items column.
                if (ReqType == 2)
                    vItems = objData.NonQuery("spUpdateFuelFileName", ExpData.Param("@FuelId", SqlDbType.BigInt, ExpId),
                        ExpData.Param("@FileName", SqlDbType.NVarChar, vFileName));
                else
                    vItems = Convert.ToInt32(objData.First("spUpdateExpItemsFileName", ExpData.Param("@ExpId", SqlDbType.BigInt, ExpId),
                        ExpData.Param("@IdString", SqlDbType.NVarChar, IdString ?? ""), ExpData.Param("@FileName", SqlDbType.NVarChar, vFileName))["Items"]);
                vRoot.Add("FileName", vFileName);
                vRoot.Add("ReqType", ReqType);
                vRoot.Add("ExpId", ExpId);
                vRoot.Add("Items", vItems);
                return ExpData.Json(vRoot);
            }
            catch (Exception ex)
            {
                return Failed("StoreExpFuelDoc", ex);
            }
        }

        // SUserId's cars (the caller passes the session user as the employee)
        public string GetCarGridsJson(int EmpId, int ModuleId, int SUserId)
        {
            try
            {
                ClearErrors();
                // Cars are selected by EmpId and ModuleId; SUserId is not sent to the procedure.
                return Listed("Cars", objData.Table("spGetCarGrids", ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@ModuleId", SqlDbType.Int, ModuleId)));
            }
            catch (Exception ex)
            {
                return Failed("GetCarGridsJson", ex);
            }
        }

        public string GetCarDetailJSON(int CarId, int EmpId, int ModuleId, int SUserId)
        {
            try
            {
                ClearErrors();
                // One car by CarId, EmpId and ModuleId; no row gives "Car not found.".
                return ExpData.Json(ExpData.Row(Found(objData.First("spGetCarDetail", ExpData.Param("@CarId", SqlDbType.BigInt, CarId),
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId), ExpData.Param("@ModuleId", SqlDbType.Int, ModuleId)), "Car")));
            }
            catch (Exception ex)
            {
                return Failed("GetCarDetailJSON", ex);
            }
        }

        public string GetEXPBpNumber(int EmpId)
        {
            try
            {
                ClearErrors();
                // No row for the employee gives "Employee not found." in ErrorLog.
                return ExpData.Json(ExpData.Row(Found(objData.First("spGetEXPBpNumber", ExpData.Param("@EmpId", SqlDbType.Int, EmpId)), "Employee")));
            }
            catch (Exception ex)
            {
                return Failed("GetEXPBpNumber", ex);
            }
        }

        public string GetBPNoReq(int Status, int SUserId)
        {
            try
            {
                ClearErrors();
                // BP number requests with the given Status for this user, returned under
                // "Requests".
                return Listed("Requests", objData.Table("spGetBPNoReq", ExpData.Param("@Status", SqlDbType.Int, Status),
                    ExpData.Param("@UserId", SqlDbType.Int, SUserId)));
            }
            catch (Exception ex)
            {
                return Failed("GetBPNoReq", ex);
            }
        }

        // the employee's cards in use (Status 1) or not (0)
        public string GetEmpCreditCardDataJson(int EmpId, int Status)
        {
            try
            {
                ClearErrors();
                return Listed("Cards", objData.Table("spGetEmpCreditCardData", ExpData.Param("@EmpId", SqlDbType.Int, EmpId),
                    ExpData.Param("@Status", SqlDbType.Int, Status)));
            }
            catch (Exception ex)
            {
                return Failed("GetEmpCreditCardDataJson", ex);
            }
        }

        // the card with the claims charged to it: of Status (-1 any), ExpId only when given, Mode "Asc" oldest first
        public string GetEmpCreditCardDetails(int CreditCardId, int SUserId, string Mode, int EmpId, int Status, int ExpId)
        {
            try
            {
                ClearErrors();
                // The card is read first with CreditCardId and EmpId. If that yields no row, the
                // call fails with "Card not found." before any claims are read.
                DataRow dr = Found(objData.First("spGetCreditCard", ExpData.Param("@CreditCardId", SqlDbType.BigInt, CreditCardId),
                    ExpData.Param("@EmpId", SqlDbType.Int, EmpId)), "Card");
                Dictionary<string, object> vRoot = new Dictionary<string, object>();
                vRoot.Add("Card", ExpData.Row(dr));
                // The claims query is keyed by CreditCardId only; Status, ExpId and Mode (null
                // sent as "") filter it.
                vRoot.Add("Claims", ExpData.Rows(objData.Table("spGetCreditCardClaims",
                    ExpData.Param("@CreditCardId", SqlDbType.BigInt, CreditCardId),
                    ExpData.Param("@Status", SqlDbType.Int, Status),
                    ExpData.Param("@ExpId", SqlDbType.BigInt, ExpId),
                    ExpData.Param("@Mode", SqlDbType.NVarChar, Mode ?? ""))));
                return ExpData.Json(vRoot);
            }
            catch (Exception ex)
            {
                return Failed("GetEmpCreditCardDetails", ex);
            }
        }

        // the claims charged to the card whose documents are complete (Status 1) or not (0)
        public string GetCredCardCompInComDataJson(int CreditCardId, int Status)
        {
            try
            {
                ClearErrors();
                // Claims charged to the card, filtered by Status and returned under "Claims".
                return Listed("Claims", objData.Table("spGetCredCardCompInComData", ExpData.Param("@CreditCardId", SqlDbType.BigInt, CreditCardId),
                    ExpData.Param("@Status", SqlDbType.Int, Status)));
            }
            catch (Exception ex)
            {
                return Failed("GetCredCardCompInComDataJson", ex);
            }
        }
    }
}
