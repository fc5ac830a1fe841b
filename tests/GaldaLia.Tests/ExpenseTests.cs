/*
 * Integration tests drive one expense service endpoint. Each request carries a Func field that
 * picks the operation, and each test checks both the JSON answer and, through direct SQL via Host,
 * the rows that were written. Every test logs in a fresh user and builds its own claims, cars,
 * fuel claims, cards and bank requests through the service. Approver links are the one thing
 * inserted straight into tblExpApprover. TeamAsync combines these into an employee with both kinds
 * of claim plus an approver, and approver views only work after those links exist, so creation
 * always comes before the query under test.
 */
using System.Text;
using System.Text.Json;
using Xunit;

namespace GaldaLia.Tests;

public class ExpenseTests
{
    /// <summary>
    /// Relative service path that every call in the class posts to.
    /// </summary>
    const string Svc = "wcfExpense.svc/ExpenseProcess";

    /// <summary>
    /// Parses the raw answer text as JSON, so plain answers come back as JSON strings or numbers;
    /// tests read refusals with GetString. The extra AccountId object is passed on every call, and
    /// the last tests show an empty AccountId being answered with an error.
    /// </summary>
    static async Task<JsonElement> Call(HttpClient client, object request) =>
        JsonDocument.Parse(await App.CallAsync(client, Svc, request, new { AccountId = "1" })).RootElement;

    /// <summary>
    /// A new user per test keeps grids and counts from seeing other tests' data, which is what the
    /// Assert.Single checks depend on. The answer pairs that user with its logged-in client.
    /// </summary>
    static async Task<(User, HttpClient)> LoginAsync()
    {
        var user = await User.NewAsync();
        return (user, await user.LoginAsync());
    }

    // A claim of two items (12.50 + 30.00) made through the service; answers its ExpId and item ids.
    static async Task<JsonElement> AddExpenseAsync(HttpClient client, int empId, int reqType = 1, long cardId = 0) =>
        await Call(client, new
        {
            Func = "AddExpJson", EmpId = empId, ReqType = reqType, ModuleId = 4,
            CurrentJson = JsonSerializer.Serialize(new
            {
                Title = "Trip " + empId, ClaimDate = "03-02-2026", CreditCardId = cardId,
                Items = new[] { new { ItemName = "Taxi", ItemDate = "03-02-2026", Amount = 12.5 }, new { ItemName = "Hotel", ItemDate = "03-02-2026", Amount = 30.0 } }
            })
        });

    /// <summary>
    /// The car's RatePerMile of 0.5 sets every fuel amount below, and the registration built from
    /// the employee id makes each car unique per user.
    /// </summary>
    static async Task<long> AddCarAsync(HttpClient client, int empId) =>
        (await Call(client, new { Func = "AddCarDetails", EmpId = empId, ModuleId = 4,
            CurrentJson = JsonSerializer.Serialize(new { RegNo = "GL" + empId, Make = "Ford", Model = "Focus", RatePerMile = 0.5 }) })).GetProperty("CarId").GetInt64();

    // A fuel claim with one 10-mile journey at the car's 0.50 a mile.
    static async Task<long> AddFuelAsync(HttpClient client, int empId, long carId, long cardId = 0) =>
        (await Call(client, new { Func = "AddFuelJson", EmpId = empId, ModuleId = 4,
            CurrentJson = JsonSerializer.Serialize(new { CarId = carId, CreditCardId = cardId, Title = "Site visits", ClaimDate = "04-02-2026",
                Journeys = new[] { new { FromPlace = "Leeds", ToPlace = "York", Miles = 10, JourneyDate = "04-02-2026" } } }) })).GetProperty("FuelId").GetInt64();

    /// <summary>
    /// Writes one approver row per request type, all at once through Task.WhenAll; passing no types
    /// writes nothing. The tests use 1 for expense claims, 2 for fuel claims and 3 for card
    /// requests.
    /// </summary>
    static Task ApproverAsync(int empId, int approverId, params int[] reqTypes) =>
        Task.WhenAll(reqTypes.Select(t => Host.InsertAsync("INSERT INTO tblExpApprover(EmpId, ApproverId, ReqType) VALUES (@e, @a, @t)", ("@e", empId), ("@a", approverId), ("@t", t))));

    /// <summary>
    /// Cards are sent with ReqType 3, and the card number is built from the employee id so each
    /// user's card differs.
    /// </summary>
    static async Task<long> AddCardAsync(HttpClient client, int empId) =>
        (await Call(client, new { Func = "AddCreditCard", EmpId = empId, ReqType = 3,
            CurrentJson = JsonSerializer.Serialize(new { CardNo = "4111" + empId, CardName = "Company Visa", ExpiryDate = "31-12-2028", CardLimit = 2000 }) })).GetProperty("CreditCardId").GetInt64();

    static async Task<object> Db(string sql, long id) => await Host.ScalarAsync(sql, ("@id", id));

    static string[] Titles(JsonElement rows) => rows.EnumerateArray().Select(r => r.GetProperty("Title").GetString()).ToArray();

    [Fact]
    public async Task AddExpJson_CreatesClaimWithItems()
    {
        var (u, c) = await LoginAsync();
        var answer = await AddExpenseAsync(c, u.EmpId);

        long expId = answer.GetProperty("ExpId").GetInt64();
        // The total is the sum of the two items sent, 12.5 + 30.0 = 42.5.
        Assert.Equal(42.5, answer.GetProperty("Amount").GetDouble());
        Assert.Equal(2, answer.GetProperty("ItemIds").GetArrayLength());
        // CONCAT_WS packs several columns into one string so a single assert checks them all. The
        // stored amount reads 42.50 with two decimals, status 0 marks a new claim, and module 4 is
        // the one sent.
        Assert.Equal($"{u.EmpId}|42.50|0|4", await Db("SELECT CONCAT_WS('|', EmpId, Amount, Status, ModuleId) FROM tblExpense WHERE ExpId=@id", expId));
    }

    [Fact]
    public async Task AddExpItemDetails_AddsItemAndTotal()
    {
        var (u, c) = await LoginAsync();
        long expId = (await AddExpenseAsync(c, u.EmpId)).GetProperty("ExpId").GetInt64();
        // Here the amount goes in as the string "7.5", and the claim total rises from 42.5 to 50.
        var answer = await Call(c, new { Func = "AddExpItemDetails", ExpId = expId, CurrentJson = "{\"ItemName\":\"Parking\",\"Amount\":\"7.5\"}" });

        Assert.Equal(50.0, answer.GetProperty("Amount").GetDouble());
        Assert.Equal("Parking", await Db("SELECT ItemName FROM tblExpItemDetails WHERE ExpItemDetId=@id", answer.GetProperty("ExpItemDetId").GetInt64()));
    }

    [Fact]
    public async Task DeleteExpItemDetails_RemovesItemAndLowersTotal()
    {
        var (u, c) = await LoginAsync();
        var claim = await AddExpenseAsync(c, u.EmpId);
        // ItemIds[0] is the 12.50 taxi item, so deleting it should leave the 30.00 hotel item as
        // the whole total.
        long expId = claim.GetProperty("ExpId").GetInt64(), itemId = claim.GetProperty("ItemIds")[0].GetInt64();
        var answer = await Call(c, new { Func = "DeleteExpItemDetails", ExpId = expId, ExpItemDetId = itemId });

        Assert.Equal(30.0, answer.GetProperty("Amount").GetDouble());
        // The expected value is a long because Assert.Equal on object compares boxed values, and a
        // boxed int would not equal a boxed long.
        Assert.Equal(0L, await Db("SELECT COUNT(*) FROM tblExpItemDetails WHERE ExpItemDetId=@id", itemId));
    }

    [Fact]
    public async Task DeleteExpItemDetails_OfApprovedClaim_AnswersWhy()
    {
        var (u, c) = await LoginAsync();
        var claim = await AddExpenseAsync(c, u.EmpId);
        long expId = claim.GetProperty("ExpId").GetInt64();
        // Setting Status to 1 straight in the table makes the claim approved without going through
        // the approval call, which is what should lock its items.
        await Db("UPDATE tblExpense SET Status=1 WHERE ExpId=@id", expId);
        var answer = await Call(c, new { Func = "DeleteExpItemDetails", ExpId = expId, ExpItemDetId = claim.GetProperty("ItemIds")[0].GetInt64() });

        Assert.Contains("no longer editable", answer.GetString());
        // Both items are still there, so the refused delete changed nothing.
        Assert.Equal(2L, await Db("SELECT COUNT(*) FROM tblExpItemDetails WHERE ExpId=@id", expId));
    }

    [Fact]
    public async Task GetEmpExpenseDetailsJson_AnswersClaimAndItems()
    {
        var (u, c) = await LoginAsync();
        long expId = (await AddExpenseAsync(c, u.EmpId)).GetProperty("ExpId").GetInt64();
        // The claim is asked for in "View" mode by its own employee.
        var answer = await Call(c, new { Func = "GetEmpExpenseDetailsJson", ExpId = expId, EmpId = u.EmpId, Mode = "View" });

        Assert.Equal("Trip " + u.EmpId, answer.GetProperty("Expense").GetProperty("Title").GetString());
        Assert.Equal("03-02-2026", answer.GetProperty("Expense").GetProperty("ClaimDate").GetString());
        // Items come back in the order they were added.
        Assert.Equal(new[] { "Taxi", "Hotel" }, answer.GetProperty("Items").EnumerateArray().Select(i => i.GetProperty("ItemName").GetString()));
    }

    [Fact]
    public async Task GetExpItemDetailsJson_AnswersItems()
    {
        var (u, c) = await LoginAsync();
        long expId = (await AddExpenseAsync(c, u.EmpId)).GetProperty("ExpId").GetInt64();
        var items = (await Call(c, new { Func = "GetExpItemDetailsJson", ExpId = expId, EmpId = u.EmpId })).GetProperty("Items");

        Assert.Equal(2, items.GetArrayLength());
        // The first item is the 12.5 taxi item, which matches that same order.
        Assert.Equal(12.5, items[0].GetProperty("Amount").GetDouble());
    }

    [Fact]
    public async Task AddCarDetails_CreatesCar()
    {
        var (u, c) = await LoginAsync();
        long carId = await AddCarAsync(c, u.EmpId);

        // The rate is stored as 0.50.
        Assert.Equal($"{u.EmpId}|GL{u.EmpId}|0.50", await Db("SELECT CONCAT_WS('|', EmpId, RegNo, RatePerMile) FROM tblCar WHERE CarId=@id", carId));
    }

    [Fact]
    public async Task GetCarGridsJson_ListsOwnCars()
    {
        var (u, c) = await LoginAsync();
        await AddCarAsync(c, u.EmpId);
        // No EmpId is sent, so the list is limited by the logged-in session, and a fresh user with
        // one car sees exactly that car.
        var cars = (await Call(c, new { Func = "GetCarGridsJson", ModuleId = 4 })).GetProperty("Cars");

        Assert.Equal("GL" + u.EmpId, Assert.Single(cars.EnumerateArray()).GetProperty("RegNo").GetString());
    }

    [Fact]
    public async Task GetCarDetailJSON_AnswersCarWithClaimCount()
    {
        var (u, c) = await LoginAsync();
        long carId = await AddCarAsync(c, u.EmpId);
        await AddFuelAsync(c, u.EmpId, carId);
        var car = await Call(c, new { Func = "GetCarDetailJSON", CarId = carId, EmpId = u.EmpId, ModuleId = 4 });

        Assert.Equal("Focus", car.GetProperty("Model").GetString());
        // One fuel claim against the car gives a claim count of 1.
        Assert.Equal(1, car.GetProperty("FuelClaims").GetInt32());
    }

    [Fact]
    public async Task AddFuelJson_PricesJourneysAtCarRate()
    {
        var (u, c) = await LoginAsync();
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId));

        // The single 10-mile journey at 0.50 a mile gives 10 × 0.5 = 5.00.
        Assert.Equal($"{u.EmpId}|10.00|5.00|4", await Db("SELECT CONCAT_WS('|', EmpId, Miles, Amount, ModuleId) FROM tblFuel WHERE FuelId=@id", fuelId));
    }

    [Fact]
    public async Task AddFuelItemsDetails_AddsJourneyToClaim()
    {
        var (u, c) = await LoginAsync();
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId));
        // The added 30-mile journey has no date. Totals become 10 + 30 = 40 miles and 40 × 0.5 =
        // 20.
        var answer = await Call(c, new { Func = "AddFuelItemsDetails", EmpId = u.EmpId,
            CurrentJson = JsonSerializer.Serialize(new { FuelId = fuelId, Journeys = new[] { new { FromPlace = "York", ToPlace = "Hull", Miles = 30 } } }) });

        Assert.Equal(40.0, answer.GetProperty("Miles").GetDouble());
        Assert.Equal(20.0, answer.GetProperty("Amount").GetDouble());
        // The claim now holds two journey rows, the original one and the added one.
        Assert.Equal(2L, await Db("SELECT COUNT(*) FROM tblFuelItemDetails WHERE FuelId=@id", fuelId));
    }

    [Fact]
    public async Task GetEmpFuelDetailsJson_AnswersClaimCarAndJourneys()
    {
        var (u, c) = await LoginAsync();
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId));
        var answer = await Call(c, new { Func = "GetEmpFuelDetailsJson", FuelId = fuelId, EmpId = u.EmpId });

        Assert.Equal("GL" + u.EmpId, answer.GetProperty("Fuel").GetProperty("RegNo").GetString());
        Assert.Equal("York", answer.GetProperty("Journeys")[0].GetProperty("ToPlace").GetString());
        // The viewer is the claimant, and no approver row exists, so CanApprove is 0.
        Assert.Equal(0, answer.GetProperty("CanApprove").GetInt32());
    }

    [Fact]
    public async Task GetFuelDetailsJson_AnswersJourneys()
    {
        var (u, c) = await LoginAsync();
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId));
        var journey = Assert.Single((await Call(c, new { Func = "GetFuelDetailsJson", FuelId = fuelId, EmpId = u.EmpId })).GetProperty("Journeys").EnumerateArray());

        Assert.Equal("Leeds", journey.GetProperty("FromPlace").GetString());
        // Each journey carries the car's rate of 0.5.
        Assert.Equal(0.5, journey.GetProperty("Rate").GetDouble());
    }

    // An employee with an expense claim and a fuel claim, and a logged-in approver of both kinds.
    static async Task<(User emp, long expId, long fuelId, User boss, HttpClient bc)> TeamAsync()
    {
        var (u, c) = await LoginAsync();
        long expId = (await AddExpenseAsync(c, u.EmpId)).GetProperty("ExpId").GetInt64();
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId));
        var (boss, bc) = await LoginAsync();
        // The approver is linked for types 1 and 2 only, so card requests of type 3 stay outside
        // the boss's rights.
        await ApproverAsync(u.EmpId, boss.EmpId, 1, 2);
        return (u, expId, fuelId, boss, bc);
    }

    [Fact]
    public async Task GetExpenseGridsJson_ApproverSeesTeamExpenses()
    {
        var (u, expId, _, _, bc) = await TeamAsync();
        // The boss approves only this one employee, so exactly one pending expense row is counted.
        var grid = await Call(bc, new { Func = "GetExpenseGridsJson", Limit = 10, PageNo = 1, Status = 0, SearchString = "User" });

        Assert.Equal(1, grid.GetProperty("TotalRows").GetInt32());
        Assert.Equal(expId, grid.GetProperty("Rows")[0].GetProperty("ReqId").GetInt64());
    }

    [Fact]
    public async Task GetFuelGridsJson_ApproverSeesTeamFuelClaims()
    {
        // The fuel row shows 5.0, from the 10 miles at 0.5.
        var (u, _, fuelId, _, bc) = await TeamAsync();
        var row = Assert.Single((await Call(bc, new { Func = "GetFuelGridsJson", Limit = 10, PageNo = 1, Status = 0 })).GetProperty("Rows").EnumerateArray());

        Assert.Equal(fuelId, row.GetProperty("ReqId").GetInt64());
        Assert.Equal(5.0, row.GetProperty("Amount").GetDouble());
    }

    [Fact]
    public async Task GetEmpExpenseGridsJson_ListsEmployeeExpensesPaged()
    {
        var (u, c) = await LoginAsync();
        await AddExpenseAsync(c, u.EmpId);
        await AddExpenseAsync(c, u.EmpId);
        // There are two claims and a page size of 1. TotalRows counts every match while page 2
        // holds just one row, and with Status -1 both status-0 claims are counted.
        var grid = await Call(c, new { Func = "GetEmpExpenseGridsJson", EmpId = u.EmpId, Status = -1, Limit = 1, PageNo = 2 });

        Assert.Equal(2, grid.GetProperty("TotalRows").GetInt32());
        Assert.Equal(1, grid.GetProperty("Rows").GetArrayLength());
    }

    [Fact]
    public async Task GetEmpFuelGridsJson_ListsEmployeeFuelClaims()
    {
        var (u, c) = await LoginAsync();
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId));
        var row = Assert.Single((await Call(c, new { Func = "GetEmpFuelGridsJson", EmpId = u.EmpId, Status = 0, Limit = 10, PageNo = 1 })).GetProperty("Rows").EnumerateArray());

        Assert.Equal(fuelId, row.GetProperty("ReqId").GetInt64());
        // A fuel claim lists with ReqType 2.
        Assert.Equal(2, row.GetProperty("ReqType").GetInt32());
    }

    [Fact]
    public async Task GetEmpExpenseFuelGridsJson_ListsBothKinds()
    {
        var (u, _, _, _, _) = await TeamAsync();
        // TeamAsync does not return the employee's client, so the employee logs in again here.
        var (_, c) = (u, await u.LoginAsync());
        var rows = (await Call(c, new { Func = "GetEmpExpenseFuelGridsJson", EmpId = u.EmpId, Status = 0, Limit = 10, PageNo = 1 })).GetProperty("Rows");

        // Row order is not part of the check, so the types are sorted before they are compared.
        Assert.Equal(new[] { 1, 2 }, rows.EnumerateArray().Select(r => r.GetProperty("ReqType").GetInt32()).OrderBy(t => t));
    }

    [Fact]
    public async Task StoreExpFuelCorrection_ReturnsClaimForCorrection()
    {
        var (_, expId, _, boss, bc) = await TeamAsync();
        // Calls App.CallAsync directly so the raw answer text "1" can be compared. Status 3 with a
        // remark sends the claim back, and ActionBy records the boss.
        var answer = await App.CallAsync(bc, Svc, new { Func = "StoreExpFuelCorrection",
            CurrentJson = JsonSerializer.Serialize(new { ReqType = 1, ReqId = expId, Status = 3, Remark = "Receipt missing" }) });

        Assert.Equal("1", answer);
        Assert.Equal($"3|Receipt missing|{boss.EmpId}", await Db("SELECT CONCAT_WS('|', Status, Remark, ActionBy) FROM tblExpense WHERE ExpId=@id", expId));
        // A claim already at status 3 can still be moved on to status 1 by the same call.
        Assert.Equal("1", await App.CallAsync(bc, Svc, new { Func = "StoreExpFuelCorrection", CurrentJson = JsonSerializer.Serialize(new { ReqType = 1, ReqId = expId, Status = 1 }) }));
        Assert.Equal(1, await Db("SELECT Status FROM tblExpense WHERE ExpId=@id", expId));
    }

    [Fact]
    public async Task StoreExpFuelCorrection_ByNonApprover_IsRefused()
    {
        var (u, c) = await LoginAsync();
        long expId = (await AddExpenseAsync(c, u.EmpId)).GetProperty("ExpId").GetInt64();
        // An employee who is not their own approver is refused, and the claim stays at status 0.
        var answer = await Call(c, new { Func = "StoreExpFuelCorrection", CurrentJson = JsonSerializer.Serialize(new { ReqType = 1, ReqId = expId, Status = 1 }) });

        Assert.Contains("No pending claim found that you approve", answer.GetString());
        Assert.Equal(0, await Db("SELECT Status FROM tblExpense WHERE ExpId=@id", expId));
    }

    [Fact]
    public async Task GetExpenseFuelGridsJson_PendingThenApprovedByMe()
    {
        var (_, expId, fuelId, _, bc) = await TeamAsync();
        // Before any decision, the boss's pending grid holds two rows, the expense claim and the
        // fuel claim.
        var pending = await Call(bc, new { Func = "GetExpenseFuelGridsJson", Status = 0, Limit = 10, PageNo = 1 });
        // Approving only the fuel claim (ReqType 2) should make it the single row in the approved
        // grid.
        await Call(bc, new { Func = "StoreExpFuelCorrection", CurrentJson = JsonSerializer.Serialize(new { ReqType = 2, ReqId = fuelId, Status = 1 }) });
        var approved = await Call(bc, new { Func = "GetExpenseFuelGridsJson", Status = 1, Limit = 10, PageNo = 1 });

        Assert.Equal(2, pending.GetProperty("TotalRows").GetInt32());
        Assert.Equal(fuelId, Assert.Single(approved.GetProperty("Rows").EnumerateArray()).GetProperty("ReqId").GetInt64());
    }

    [Fact]
    public async Task GetExpFuelCorrectionJson_AnswersDecisionWithClaim()
    {
        var (_, expId, _, boss, bc) = await TeamAsync();
        await Call(bc, new { Func = "StoreExpFuelCorrection", CurrentJson = JsonSerializer.Serialize(new { ReqType = 1, ReqId = expId, Status = 2, Remark = "Not business" }) });
        // The decision is kept in tblExpFuelCorrection under its request type and claim id.
        // Convert.ToInt64 turns the boxed scalar into a long whatever numeric type the driver
        // hands back.
        long reqId = Convert.ToInt64(await Db("SELECT ExpFuelReqId FROM tblExpFuelCorrection WHERE ReqType=1 AND ReqId=@id", expId));
        var answer = await Call(bc, new { Func = "GetExpFuelCorrectionJson", ExpFuelReqId = reqId });

        Assert.Equal("Not business", answer.GetProperty("Remark").GetString());
        Assert.Equal(2, answer.GetProperty("Status").GetInt32());
        // The answer carries the claim's total of 42.5 along with the decision.
        Assert.Equal(42.5, answer.GetProperty("Amount").GetDouble());
    }

    [Fact]
    public async Task GetExpApprovalFlag_AnswersWhetherUserApproves()
    {
        var (u, _, _, _, bc) = await TeamAsync();
        // The boss approves fuel claims of type 2 for this employee but not card requests of type
        // 3, so the flags come back 1 and 0.
        var fuel = await Call(bc, new { Func = "GetExpApprovalFlag", EmpId = u.EmpId, ReqType = 2 });
        var card = await Call(bc, new { Func = "GetExpApprovalFlag", EmpId = u.EmpId, ReqType = 3 });

        Assert.Equal(1, fuel.GetProperty("ApprovalFlag").GetInt32());
        Assert.Equal(0, card.GetProperty("ApprovalFlag").GetInt32());
    }

    [Fact]
    public async Task GetEmpLikeWise_FindsEmployeesByName()
    {
        var (u, c) = await LoginAsync();
        // The search pattern is "User" followed by the user name from its fifth character on, and
        // it should match only this fresh user.
        var emp = Assert.Single((await Call(c, new { Func = "GetEmpLikeWise", EmpLike = "User" + u.UserName[4..] })).GetProperty("Employees").EnumerateArray());

        Assert.Equal(u.EmpId, emp.GetProperty("EmpId").GetInt32());
    }

    [Fact]
    public async Task GetEmpExpFuelTotalJson_TotalsPerEmployee()
    {
        var (u, _, _, _, bc) = await TeamAsync();
        // With EmpId 0 the answer lists totals for each employee the boss covers. Here that is one
        // row: 42.5 in expenses and 5.0 in fuel.
        var row = Assert.Single((await Call(bc, new { Func = "GetEmpExpFuelTotalJson", EmpId = 0, Limit = 10, PageNo = 1 })).GetProperty("Rows").EnumerateArray());

        Assert.Equal(u.EmpId, row.GetProperty("EmpId").GetInt32());
        Assert.Equal(42.5, row.GetProperty("ExpenseTotal").GetDouble());
        Assert.Equal(5.0, row.GetProperty("FuelTotal").GetDouble());
    }

    [Fact]
    public async Task GetEmployeeExpFuelJson_ListsClaimsWithApproverFlag()
    {
        var (u, _, _, boss, bc) = await TeamAsync();
        // UserId is sent as a string, and the boss approves both claims, so each of them is
        // flagged CanApprove 1.
        var claims = (await Call(bc, new { Func = "GetEmployeeExpFuelJson", EmpId = u.EmpId, UserId = boss.EmpId.ToString(), ModuleId = 4 })).GetProperty("Claims");

        Assert.Equal(2, claims.GetArrayLength());
        Assert.All(claims.EnumerateArray(), r => Assert.Equal(1, r.GetProperty("CanApprove").GetInt32()));
    }

    [Fact]
    public async Task DeletePendingRequest_DeletesPendingClaim()
    {
        var (u, c) = await LoginAsync();
        long expId = (await AddExpenseAsync(c, u.EmpId)).GetProperty("ExpId").GetInt64();
        // The request is deleted twice. The first call sets the claim inactive but keeps its row,
        // and the second no longer finds it pending.
        await Call(c, new { Func = "DeletePendingRequest", CurrentJson = JsonSerializer.Serialize(new { ReqType = 1, ReqId = expId }) });
        var again = await Call(c, new { Func = "DeletePendingRequest", CurrentJson = JsonSerializer.Serialize(new { ReqType = 1, ReqId = expId }) });

        Assert.Equal(0, await Db("SELECT IsActive FROM tblExpense WHERE ExpId=@id", expId));
        Assert.Contains("No pending request found", again.GetString());
    }

    [Fact]
    public async Task StoreExpFuelDoc_TwoPieces_WritesFileAndNamesItems()
    {
        var (u, c) = await LoginAsync();
        var claim = await AddExpenseAsync(c, u.EmpId);
        long expId = claim.GetProperty("ExpId").GetInt64(), itemId = claim.GetProperty("ItemIds")[1].GetInt64();
        // The base64 text is split after 8 characters, a multiple of four, and sent as parts "1/2"
        // and "2/2" of one document.
        string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("hotel receipt"));
        object Piece(string part, string text) => new { Func = "StoreExpFuelDoc", EmpId = u.EmpId, ExpId = expId, ReqType = 1, FileType = "png",
            DocName = "hotel" + expId, IdString = itemId.ToString(), ImagePart = part, BaseImage = text };
        // The first part's answer reports how many parts to expect. The last part's answer reports
        // how many items named in IdString got the file name, which here is the hotel item.
        var first = await Call(c, Piece("1/2", b64[..8]));
        var last = await Call(c, Piece("2/2", b64[8..]));

        Assert.Equal(2, first.GetProperty("Parts").GetInt32());
        Assert.Equal(1, last.GetProperty("Items").GetInt32());
        // The file is written under WebDir, then ExpFuelDoc, the request type, the employee id,
        // and DocName with FileType as its extension.
        string file = Path.Combine(Host.WebDir, "ExpFuelDoc", "1", u.EmpId.ToString(), $"hotel{expId}.png");
        Assert.Equal("hotel receipt", File.ReadAllText(file));
        Assert.Equal($"hotel{expId}.png", await Db("SELECT FileName FROM tblExpItemDetails WHERE ExpItemDetId=@id", itemId));
        // With no IdString sent, a single-part fuel document names no items, so Items is 0.
        var fuel = await Call(c, new { Func = "StoreExpFuelDoc", EmpId = u.EmpId, ExpId = expId * 1000, ReqType = 2, FileType = "png", DocName = "fuel" + expId, ImagePart = "1/1", BaseImage = b64 });
        Assert.Equal(0, fuel.GetProperty("Items").GetInt32());
    }

    [Fact]
    public async Task StoreExpFuelDoc_FileTypeAsMediaType_WritesFileInEmployeeFolder()
    {
        var (u, c) = await LoginAsync();
        var claim = await AddExpenseAsync(c, u.EmpId);
        long expId = claim.GetProperty("ExpId").GetInt64(), itemId = claim.GetProperty("ItemIds")[0].GetInt64();
        // FileType sent as the media type "image/png" still yields a .png file name.
        var answer = await Call(c, new { Func = "StoreExpFuelDoc", EmpId = u.EmpId, ExpId = expId, ReqType = 1, FileType = "image/png", DocName = "taxi" + expId,
            IdString = itemId.ToString(), ImagePart = "1/1", BaseImage = Convert.ToBase64String(Encoding.UTF8.GetBytes("taxi receipt")) });

        Assert.Equal($"taxi{expId}.png", answer.GetProperty("FileName").GetString());
        Assert.Equal("taxi receipt", File.ReadAllText(Path.Combine(Host.WebDir, "ExpFuelDoc", "1", u.EmpId.ToString(), $"taxi{expId}.png")));
    }

    [Fact]
    public async Task AddCreditCard_CreatesCard()
    {
        var (u, c) = await LoginAsync();
        long cardId = await AddCardAsync(c, u.EmpId);

        // A new card is stored active, with ReqType 3.
        Assert.Equal($"{u.EmpId}|4111{u.EmpId}|3|1", await Db("SELECT CONCAT_WS('|', EmpId, CardNo, ReqType, IsActive) FROM tblCreditCard WHERE CreditCardId=@id", cardId));
    }

    [Fact]
    public async Task GetEmpCreditCardData_ListsCardsWithSpent()
    {
        var (u, c) = await LoginAsync();
        long cardId = await AddCardAsync(c, u.EmpId);
        // This expense is made with ReqType 3 against the card, and its 42.5 total shows up as the
        // card's spent amount.
        await AddExpenseAsync(c, u.EmpId, 3, cardId);
        var card = Assert.Single((await Call(c, new { Func = "GetEmpCreditCardData", EmpId = u.EmpId, Status = 1 })).GetProperty("Cards").EnumerateArray());

        Assert.Equal(cardId, card.GetProperty("CreditCardId").GetInt64());
        Assert.Equal(42.5, card.GetProperty("Spent").GetDouble());
    }

    [Fact]
    public async Task GetEmpCreditCardDetails_AnswersCardAndItsClaims()
    {
        var (u, c) = await LoginAsync();
        long cardId = await AddCardAsync(c, u.EmpId);
        long expId = (await AddExpenseAsync(c, u.EmpId, 3, cardId)).GetProperty("ExpId").GetInt64();
        // A fuel claim is also made on the card, yet only the expense named by ExpId is expected
        // among the claims.
        await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId), cardId);
        var answer = await Call(c, new { Func = "GetEmpCreditCardDetails", CreditCardId = cardId, EmpId = u.EmpId, Status = 0, ExpId = expId, Mode = "" });

        Assert.Equal("Company Visa", answer.GetProperty("Card").GetProperty("CardName").GetString());
        Assert.Equal(expId, Assert.Single(answer.GetProperty("Claims").EnumerateArray()).GetProperty("ReqId").GetInt64());
    }

    [Fact]
    public async Task GetEmpCompInCompCreditData_SplitsClaimsByDocuments()
    {
        var (u, c) = await LoginAsync();
        long cardId = await AddCardAsync(c, u.EmpId);
        await AddExpenseAsync(c, u.EmpId, 3, cardId);
        long fuelId = await AddFuelAsync(c, u.EmpId, await AddCarAsync(c, u.EmpId), cardId);
        // Giving the fuel claim a file name puts it in the complete list. The card expense has no
        // file, so it lands in the incomplete list and shows its ReqType of 3.
        await Db("UPDATE tblFuel SET FileName='pump.png' WHERE FuelId=@id", fuelId);
        var complete = await Call(c, new { Func = "GetEmpCompInCompCreditData", CreditCardId = cardId, Status = 1 });
        var incomplete = await Call(c, new { Func = "GetEmpCompInCompCreditData", CreditCardId = cardId, Status = 0 });

        Assert.Equal(2, Assert.Single(complete.GetProperty("Claims").EnumerateArray()).GetProperty("ReqType").GetInt32());
        Assert.Equal(3, Assert.Single(incomplete.GetProperty("Claims").EnumerateArray()).GetProperty("ReqType").GetInt32());
    }

    /// <summary>
    /// BPNumber defaults to null and is then sent as a JSON null, which makes the call a
    /// bank-detail request with no number assigned yet.
    /// </summary>
    static Task<JsonElement> RequestBPAsync(HttpClient c, int empId, string bpNumber = null) =>
        Call(c, new { Func = "AddBPNumber", EmpId = empId,
            CurrentJson = JsonSerializer.Serialize(new { BankName = "Northern Bank", AccountName = "T User", AccountNo = "1234" + empId, SortCode = "20-00-00", BPNumber = bpNumber }) });

    [Fact]
    public async Task AddBPNumber_StoresRequestThenAssignedNumber()
    {
        var (u, c) = await LoginAsync();
        var requested = await RequestBPAsync(c, u.EmpId);
        // The second call sends only BPNumber. Status moves from 0 to 1, and the account number
        // from the first request is kept.
        var assigned = await Call(c, new { Func = "AddBPNumber", EmpId = u.EmpId, CurrentJson = "{\"BPNumber\":\"BP77\"}" });

        Assert.Equal(0, requested.GetProperty("Status").GetInt32());
        Assert.Equal(1, assigned.GetProperty("Status").GetInt32());
        Assert.Equal($"BP77|1234{u.EmpId}", await Db("SELECT CONCAT_WS('|', BPNumber, AccountNo) FROM tblEmpBPNumber WHERE EmpId=@id", u.EmpId));
    }

    [Fact]
    public async Task GetEXPBpNumber_AnswersAssignedNumber()
    {
        var (u, c) = await LoginAsync();
        // Here the number is supplied in the first and only request.
        await RequestBPAsync(c, u.EmpId, "BP" + u.EmpId);
        var answer = await Call(c, new { Func = "GetEXPBpNumber", EmpId = u.EmpId });

        Assert.Equal("BP" + u.EmpId, answer.GetProperty("BPNumber").GetString());
    }

    [Fact]
    public async Task GetEmpBankData_AnswersPayrollAccount()
    {
        var (u, c) = await LoginAsync();
        // The payroll row is inserted directly, because the service only reads it here.
        await Host.InsertAsync("INSERT INTO tblEmpPayrollDetail(EmpId, AccountNo, AccountName, SortCode) VALUES (@e, '99887766', 'T User', '40-11-22')", ("@e", u.EmpId));
        var answer = await Call(c, new { Func = "GetEmpBankData", EmpId = u.EmpId });

        Assert.Equal("99887766", answer.GetProperty("AccountNo").GetString());
        Assert.Equal("40-11-22", answer.GetProperty("SortCode").GetString());
    }

    [Fact]
    public async Task GetBPNEmpBankData_AnswersRequestedAccount()
    {
        var (u, c) = await LoginAsync();
        await RequestBPAsync(c, u.EmpId);
        var answer = await Call(c, new { Func = "GetBPNEmpBankData", EmpId = u.EmpId });

        Assert.Equal("Northern Bank", answer.GetProperty("BankName").GetString());
        Assert.Equal("1234" + u.EmpId, answer.GetProperty("AccountNo").GetString());
    }

    [Fact]
    public async Task GetBPNumberReq_ApproverSeesTeamRequests()
    {
        var (u, c) = await LoginAsync();
        await RequestBPAsync(c, u.EmpId);
        var (boss, bc) = await LoginAsync();
        // Linking the boss for type 1 alone is enough for the request to show up in the boss's
        // list.
        await ApproverAsync(u.EmpId, boss.EmpId, 1);
        var request = Assert.Single((await Call(bc, new { Func = "GetBPNumberReq", Status = 0 })).GetProperty("Requests").EnumerateArray());

        Assert.Equal(u.EmpId, request.GetProperty("EmpId").GetInt32());
    }

    [Fact]
    public async Task ExpenseProcess_WithoutSession_AnswersInvalidSession()
    {
        using var client = Host.NewClient();
        // A client that never logged in is answered "Invalid Session".
        Assert.Equal("Invalid Session", await App.CallAsync(client, Svc, new { Func = "GetCarGridsJson" }, new { AccountId = "1" }));
    }

    [Fact]
    public async Task ExpenseProcess_EmptyAccountId_AnswersError()
    {
        using var client = Host.NewClient();
        // An empty AccountId is answered with an error whose text contains "correct format".
        Assert.Contains("correct format", await App.CallAsync(client, Svc, new { Func = "GetCarGridsJson" }, new { AccountId = "" }));
    }

    [Fact]
    public async Task ExpenseProcess_UnknownFunc_AnswersEmpty()
    {
        var (_, c) = await LoginAsync();
        // A Func the service does not handle is answered with empty text.
        Assert.Equal("", await App.CallAsync(c, Svc, new { Func = "NoSuchFunc" }, new { AccountId = "1" }));
    }
}
