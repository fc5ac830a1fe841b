/*
 * Integration tests for the leave and holiday web service, run against a live host and its
 * database. Each test seeds its own employees, leave types, allocations and requests through Host,
 * then calls the service in one of two ways and checks the returned text or the database rows.
 * Holiday goes through a logged-in client to a single dispatcher that picks the operation from the
 * Func property. Op posts to a named operation on a fresh client, and the body names the acting
 * user with vUserId. A static counter shared by the helpers keeps names, codes, module ids and
 * roles apart between tests and between runs.
 */
using System.Text.Json;
using Xunit;

namespace GaldaLia.Tests;

// Alone: some tests switch the holiday approval flow on (requests then wait for a manager), a setting every account shares.
[CollectionDefinition("Leave", DisableParallelization = true)]
public class LeaveCollection { }

/// <summary>
/// Joining this collection puts the class under the no-parallel rule defined above, so its tests
/// never overlap each other or other members of the collection.
/// </summary>
[Collection("Leave")]
public class LeaveTests
{
    /// <summary>
    /// Each process starts its counter in its own block of a thousand. For example, process id
    /// 12345 gives 345 * 1000 = 345000, so the first N() returns 345001. Runs from different
    /// processes against the same database then get differing suffixes unless their ids match
    /// modulo 1000.
    /// </summary>
    static int next = Environment.ProcessId % 1000 * 1000;
    /// <summary>
    /// Interlocked.Increment makes each call return a distinct, increasing number even when called
    /// from several threads.
    /// </summary>
    static int N() => Interlocked.Increment(ref next);
    /// <summary>
    /// Both dates are fixed once, when the class is first used, as yyyy-MM-dd strings. Tests use
    /// Past where an approved request must count as spent and Future where it must count as booked.
    /// </summary>
    static readonly string Past = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd");
    static readonly string Future = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");

    /// <summary>
    /// The request object carries Func and that operation's arguments, and AccountId "1" goes
    /// alongside it. Without a logged-in client the dispatcher answers "Invalid Session", as the
    /// last tests show.
    /// </summary>
    static Task<string> Holiday(HttpClient client, object request) =>
        App.CallAsync(client, "wcfLeave.svc/Holiday", request, new { AccountId = "1" });

    /// <summary>
    /// Op has no login: every call gets a new client from Host, and the dto itself carries
    /// AccountId and, for most operations, vUserId.
    /// </summary>
    static Task<string> Op(string op, object dto) => App.PostAsync(Host.NewClient(), "wcfLeave.svc/" + op, dto);

    /// <summary>
    /// Creates a leave type and, when emp is positive, gives that employee an allocation of it. The
    /// default emp of 0 yields a type with no allocation.
    /// </summary>
    static async Task<long> LeaveType(int emp = 0, double allocated = 0, double spent = 0)
    {
        // Arguments evaluate left to right, so the code reuses the number N() just produced for
        // the name. A type named Annual345001 therefore gets code AL345001. Tests in this class
        // run one at a time, so nothing moves next in between.
        long id = await Host.InsertAsync("INSERT INTO tblLeave (Name, Code, ColorCode) VALUES (@n, @c, '#AA0000')", ("@n", "Annual" + N()), ("@c", "AL" + next));
        // Several tests expect the service to report the available days as allocated minus spent.
        // For example, 10 allocated and 2 spent should show 8.
        if (emp > 0)
            await Host.InsertAsync("INSERT INTO tblLeaveAllocation (EmpId, LeaveId, AllocatedDays, SpentDays) VALUES (@e, @l, @a, @s)",
                ("@e", emp), ("@l", id), ("@a", allocated), ("@s", spent));
        return id;
    }

    /// <summary>
    /// While the HolidayApproval flow row exists with Status 1, new requests stay pending (status
    /// 0) until someone acts on them.
    /// </summary>
    static async Task WithApprovalFlow(Func<Task> test)
    {
        await Host.InsertAsync("INSERT INTO tblApprovalFlow (FlowName, Status) VALUES ('HolidayApproval', 1)");
        // The finally block removes every row of that flow name even when the test throws, so
        // later tests in the collection start with the flow off.
        try { await test(); }
        finally { await Host.ScalarAsync("DELETE FROM tblApprovalFlow WHERE FlowName = 'HolidayApproval'"); }
    }

    /// <summary>
    /// Writes a request straight into the table, bypassing the service. ToDate is FromDate plus
    /// days minus one, so a one-day request starts and ends on the same date, and two days from
    /// 2026-03-10 end on 2026-03-11. ApprovedOn stays NULL only for status 0. The tests use 0 for
    /// pending, 1 for approved, 2 for declined, and read 4 after a deletion. For holiday-hour
    /// requests under LeaveId 1, the Days column holds hours.
    /// </summary>
    static Task<long> Request(int emp, long leaveId, string from, double days, int status, string remark = "trip") =>
        Host.InsertAsync("INSERT INTO tblLeaveRequest (EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, RequestOn, ApprovedOn, CreatedBy) " +
            "VALUES (@e, @l, @f, @f + INTERVAL (@d - 1) DAY, @d, @r, @s, NOW(), IF(@s = 0, NULL, NOW()), @e)",
            ("@e", emp), ("@l", leaveId), ("@f", from), ("@d", days), ("@r", remark), ("@s", status));

    /// <summary>
    /// The inner insert runs first and yields the new branch's id, which then becomes the
    /// employee's Branch_Id. InsertAsync is used here to run an UPDATE, and its result is
    /// discarded.
    /// </summary>
    static async Task ToNewBranch(int emp) =>
        await Host.InsertAsync("UPDATE tblEmployee SET Branch_Id = @b WHERE Id = @e",
            ("@b", await Host.InsertAsync("INSERT INTO tblBranch (Branch_Name, Branch_Code) VALUES ('Depot', 'DP')")), ("@e", emp));

    /// <summary>
    /// Reads the stored status code back so a test can check what the service did to the row.
    /// </summary>
    static async Task<int> Status(long leaveReqId) =>
        Convert.ToInt32(await Host.ScalarAsync("SELECT Status FROM tblLeaveRequest WHERE LeaveReqId = @id", ("@id", leaveReqId)));

    /// <summary>
    /// Reads SpentDays of one employee's allocation, which approvals raise and deletions lower.
    /// </summary>
    static async Task<double> Spent(int emp, long leaveId) =>
        Convert.ToDouble(await Host.ScalarAsync("SELECT SpentDays FROM tblLeaveAllocation WHERE EmpId = @e AND LeaveId = @l", ("@e", emp), ("@l", leaveId)));

    // A role with the delete right on a module of its own (the holiday screens' access check).
    static async Task<int> ModuleWithDeleteRight(int roleId, string function = "DeleteHoliday")
    {
        // The module id is 9000 plus a fresh counter value. The same number then serves as the
        // function's FunctionId and ModuleId, and as the FunctionId in the role's ACL row, which
        // grants Access and cDelete. Callers pass the returned value as ModuleId.
        int module = 9000 + N();
        await Host.InsertAsync("INSERT INTO tblModule (ModuleId, ModuleName) VALUES (@m, 'Holiday')", ("@m", module));
        await Host.InsertAsync("INSERT INTO tblFunction (FunctionId, ModuleId, FunctionName) VALUES (@m, @m, @f)", ("@m", module), ("@f", function));
        await Host.InsertAsync("INSERT INTO tblRoleAcl (Role_Id, FunctionId, Access, cDelete) VALUES (@r, @m, 1, 1)", ("@r", roleId), ("@m", module));
        return module;
    }

    /// <summary>
    /// A logged-in user of any role can list the leave types.
    /// </summary>
    [Fact]
    public async Task FillLeaveSpiner_ListsLeaveTypes()
    {
        var client = await (await User.NewAsync()).LoginAsync();
        long leave = await LeaveType();
        string answer = await Holiday(client, new { Func = "FillLeaveSpiner" });
        // Only the "Annual" prefix is matched because the full name ends in the counter value. The
        // dispatcher returns numbers as quoted strings.
        Assert.Contains($"{{\"LeaveId\":\"{leave}\",\"LeaveName\":\"Annual", answer);
    }

    [Fact]
    public async Task GetEmployeeHolidayGrid_ListsBranchEmployeesWithAllocation()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 10, 2);
        string answer = await Holiday(await user.LoginAsync(),
            new { Func = "GetEmployeeHolidayGrid", Status = 1, Limit = 1000, Mode = "First", LeaveId = leave, PageNo = 1 });
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\"", answer);
        // Allocated 10 and spent 2 give 8 available.
        Assert.Contains("\"AllocatedDays\":\"10\",\"SpentDays\":\"2\",\"AvailableDays\":\"8\"", answer);
    }

    [Fact]
    public async Task GetAccessForFunctionArray_ListsAccessibleFunctionsByName()
    {
        // N() % 400 keeps the role id between 500 and 899. For example, 345003 gives 500 + 203 =
        // 703.
        int role = 500 + N() % 400;
        var user = await User.NewAsync(role);
        // Only AddHoliday is granted under this module, so of the two names asked for in the JSON
        // array, the answer is checked for AddHoliday.
        int module = await ModuleWithDeleteRight(role, "AddHoliday");
        string answer = await Holiday(await user.LoginAsync(),
            new { Func = "GetAccessForFunctionArray", ModuleId = module, EmployeeHolidayTab = "[\"AddHoliday\",\"EditHoliday\"]" });
        Assert.Contains($"\"FunctionId\":\"{module}\",\"FunctionName\":\"AddHoliday\"", answer);
    }

    [Fact]
    public async Task GetEmployeeLeave_GivesEmployeeAndAllocations()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 12, 4);
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetEmployeeLeave", EmpId = user.EmpId });
        // The expected display name is "Test " followed by the login name with "user" changed to
        // "User", the form these tests expect for employees from User.NewAsync.
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\",\"EmpName\":\"Test {user.UserName.Replace("user", "User")}\"", answer);
        Assert.Contains($"\"LeaveId\":\"{leave}\"", answer);
        // 12 allocated minus 4 spent leaves 8 available.
        Assert.Contains("\"AllocDay\":\"12\",\"SpentDays\":\"4\",\"Available\":\"8\"", answer);
    }

    [Fact]
    public async Task GetHolidaySpinner_ListsLeaveWithAvailableDays()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 5, 1.5);
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetHolidaySpinner", EmpId = user.EmpId, Flag = 0 });
        Assert.Contains($"\"LeaveId\":\"{leave}\"", answer);
        // 5 allocated minus 1.5 spent leaves 3.5, so fractional days come back with their decimal
        // part.
        Assert.Contains("\"AvailableDays\":\"3.5\"", answer);
    }

    [Fact]
    public async Task GetJRLeaveDayHourStatus_ComesFromTheJobRole()
    {
        var user = await User.NewAsync();
        // The value the service returns is the job role's LeaveDayHour, reached through the
        // employee's job-role link.
        long role = await Host.InsertAsync("INSERT INTO tblJobRole (JobRoleName, LeaveDayHour) VALUES ('Chef', 2)");
        await Host.InsertAsync("INSERT INTO tblEmpJobRole (Emp_Id, JobRole_Id) VALUES (@e, @r)", ("@e", user.EmpId), ("@r", role));
        string answer = await Holiday(await user.LoginAsync(), new { Func = "getJRLeaveDayHourStatus", EmpId = user.EmpId });
        Assert.Equal("{\"Result\":\"2\",\"ErrorMessage\":\"\"}", answer);
    }

    [Fact]
    public async Task ValidateLeaveHours_MoreThanLeftIsRefused()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 5, 2);
        // 5 allocated minus 2 spent leaves 3, and asking for 4 gives Result 0, a refusal.
        string answer = await Holiday(await user.LoginAsync(),
            new { Func = "ValidateLeaveHours", EmpId = user.EmpId, LeaveId = leave, Hours = 4, FromDate = Future, ToDate = Future });
        Assert.Equal("{\"Result\":\"0\"}", answer);
    }

    [Fact]
    public async Task ValidateLeaveDays_WithinAllocationIsAccepted()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 5, 2);
        // Asking for exactly the 3 days left gives Result 1, so a request equal to the remainder
        // is accepted.
        string answer = await Holiday(await user.LoginAsync(), new { Func = "ValidateLeaveDays", EmpId = user.EmpId, LeaveId = leave, Hours = 3 });
        Assert.Equal("{\"Result\":\"1\"}", answer);
    }

    // AddLeaveRequest, RequestAprroveOrDecline, GetLeaveRequest and GetSpentLeave: the request's way through.
    [Fact]
    public Task AddLeaveRequest_ThenApproved_IsListedAndSpent() => WithApprovalFlow(async () =>
    {
        // The whole request cycle runs under the approval flow, so the new request has to wait as
        // pending until the manager acts.
        var staff = await User.NewAsync();
        var manager = await User.NewAsync();
        long leave = await LeaveType(staff.EmpId, 10, 0);
        var managerClient = await manager.LoginAsync();
        string added = await Holiday(await staff.LoginAsync(),
            new { Func = "AddLeaveRequest", EmpId = staff.EmpId, LeaveId = leave, FromDate = Past, ToDate = Past, Days = 1, Remark = "dentist" });
        Assert.Equal("{\"Result\":\"Leave request sent.\"}", added);
        // A new employee has no other requests, so the highest id for that employee is the one
        // just added.
        long id = Convert.ToInt64(await Host.ScalarAsync("SELECT MAX(LeaveReqId) FROM tblLeaveRequest WHERE EmpId = @e", ("@e", staff.EmpId)));
        Assert.Equal(0, await Status(id));

        string pending = await Holiday(managerClient, new { Func = "GetLeaveRequest", Limit = 1000, Mode = "First", ReqStatus = 0 });
        Assert.Contains($"\"LRId\":\"{id}\",\"LeaveId\":\"{leave}\"", pending);
        string approved = await Holiday(managerClient,
            new { Func = "RequestAprroveOrDecline", Status = 1, LRId = id, EmpId = staff.EmpId, LeaveId = leave, Remark = "ok" });
        Assert.Equal("{\"Result\":\"Success\"}", approved);
        Assert.Equal(1, await Status(id));
        // Approving the one-day request raises SpentDays from 0 to 1.
        Assert.Equal(1, await Spent(staff.EmpId, leave));

        Assert.Contains($"\"LRId\":\"{id}\"", await Holiday(managerClient, new { Func = "GetLeaveRequest", Limit = 1000, Mode = "First", ReqStatus = 1 }));
        string spent = await Holiday(managerClient, new { Func = "GetSpentLeave", EmpId = staff.EmpId, LeaveId = leave, ModuleId = 1 });
        // Notes joins the employee's remark and the approver's remark with a comma: "dentist, ok".
        Assert.Contains($"\"LeaveReqId\":\"{id}\",\"Notes\":\"dentist, ok\"", spent);
    });

    [Fact]
    public async Task GetLeaveRequest_NewestFirstByRequestId()
    {
        var staff = await User.NewAsync();
        long leave = await LeaveType();
        // The older request is declined (status 2), matching the ReqStatus filter used below.
        long older = await Request(staff.EmpId, leave, Future, 1, 2, "older");
        // a newer request whose id has a digit more (e.g. 57 then 101)
        await Host.ScalarAsync("INSERT INTO tblLeaveRequest (LeaveReqId, EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, RequestOn) " +
            "SELECT POW(10, LENGTH(MAX(LeaveReqId))) + 1, @e, @l, @f, @f, 1, 'newer', 2, NOW() FROM tblLeaveRequest", ("@e", staff.EmpId), ("@l", leave), ("@f", Future));
        // A plain INSERT … SELECT returns no new id, so the row is found again by its remark.
        long newer = Convert.ToInt64(await Host.ScalarAsync("SELECT LeaveReqId FROM tblLeaveRequest WHERE EmpId = @e AND Remarks = 'newer'", ("@e", staff.EmpId)));
        string answer = await Holiday(await (await User.NewAsync()).LoginAsync(), new { Func = "GetLeaveRequest", Limit = 1000, Mode = "First", ReqStatus = 2 });
        // InRange passes only if the newer id is found and appears no later than the older one.
        // Its upper bound is the older id's position, and -1 for a missing newer id falls below 0.
        // Because the newer id has one more digit, a text sort would put it after the older, so
        // the check requires numeric order.
        Assert.InRange(answer.IndexOf($"\"LRId\":\"{newer}\""), 0, answer.IndexOf($"\"LRId\":\"{older}\""));
    }

    // A manager whose job role approves in the default rule sees the requests of the job roles it covers, in every branch.
    [Fact]
    public async Task GetLeaveRequest_DefaultRuleSearchNextPagesOn()
    {
        var staff = await User.NewAsync();
        var manager = await User.NewAsync();
        // The staff member is moved to a new branch, so the manager can only see the request
        // through the job-role rule, not through sharing a branch.
        await ToNewBranch(staff.EmpId);
        // Each of the two employees gets a fresh "Porter" job role of their own.
        foreach (var emp in new[] { staff.EmpId, manager.EmpId })
            await Host.InsertAsync("INSERT INTO tblEmpJobRole (Emp_Id, JobRole_Id) VALUES (@e, @r)",
                ("@e", emp), ("@r", await Host.InsertAsync("INSERT INTO tblJobRole (JobRoleName) VALUES ('Porter')")));
        // The rule's ApprovedBy is taken from the manager's job-role link, with priority 1.
        long rule = await Host.InsertAsync("INSERT INTO tblLeaveApprovalPriority (ApprovedBy, Priority) SELECT JobRole_Id, 1 FROM tblEmpJobRole WHERE Emp_Id = @e", ("@e", manager.EmpId));
        // The rule is deleted in finally so that it does not widen what other managers see in
        // later tests.
        try
        {
            long leave = await LeaveType();
            long older = await Request(staff.EmpId, leave, Future, 1, 0);
            long newer = await Request(staff.EmpId, leave, Future, 1, 0);
            // In "SNext" mode, LeaveId acts as the paging cursor: requests after the newer id's
            // position are returned, and the cursor row itself is left out. SearchString filters
            // by the staff member's display name.
            string answer = await Holiday(await manager.LoginAsync(), new { Func = "GetLeaveRequest", Limit = 10, Mode = "SNext", LeaveId = newer,
                SearchString = staff.UserName.Replace("user", "User"), ReqStatus = 0 });
            Assert.Contains($"\"LRId\":\"{older}\"", answer);
            Assert.DoesNotContain($"\"LRId\":\"{newer}\"", answer);
        }
        finally { await Host.ScalarAsync("DELETE FROM tblLeaveApprovalPriority WHERE Id = @id", ("@id", rule)); }
    }

    [Fact]
    public async Task DelAllocatedHoliday_DeletesApprovedLeaveAndGivesDaysBack()
    {
        // The user's role gets the delete right on a private module, which is what the delete
        // operation checks.
        int role = 500 + N() % 400;
        var user = await User.NewAsync(role);
        int module = await ModuleWithDeleteRight(role);
        long leave = await LeaveType(user.EmpId, 10, 3);
        // An approved 3-day future request, matching the 3 days already marked spent on the
        // allocation.
        long id = await Request(user.EmpId, leave, Future, 3, 1);
        string answer = await Holiday(await user.LoginAsync(),
            new { Func = "DelAllocatedHoliday", LeaveId = leave, LRId = id, EmpId = user.EmpId, ModuleId = module, Days = 3 });
        // Deleting sets the request to status 4 and takes the 3 days off SpentDays, leaving 0.
        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", answer);
        Assert.Equal(4, await Status(id));
        Assert.Equal(0, await Spent(user.EmpId, leave));
        // A second delete of the same request is refused and SpentDays stays at 0, so the days are
        // not given back twice.
        answer = await Holiday(await user.LoginAsync(),
            new { Func = "DelAllocatedHoliday", LeaveId = leave, LRId = id, EmpId = user.EmpId, ModuleId = module, Days = 3 });
        Assert.Contains("\"Result\":\"False\"", answer);
        Assert.Equal(0, await Spent(user.EmpId, leave));
    }

    [Fact]
    public async Task GetAccruedHoliday_GivesHolidayHoursAndBookedHoliday()
    {
        var user = await User.NewAsync();
        // Holiday hours are kept per employee: 100 earned, 20 spent, 30 in TotalConEarnHours.
        await Host.InsertAsync("INSERT INTO tblEmpHolidayHours (EmpId, TotalEarnHour, SpentEarnHour, TotalConEarnHours) VALUES (@e, 100, 20, 30)", ("@e", user.EmpId));
        // Leave id 1 carries holiday-hour requests, so this 8 stands for 8 hours.
        long id = await Request(user.EmpId, 1, Future, 8, 1);
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetAccruedHoliday", EmpId = user.EmpId, ModuleId = 1 });
        // Available hours are 100 earned minus 20 spent, giving 80. AccruedHours reports the
        // TotalConEarnHours value.
        Assert.Contains("\"ActualHours\":\"100\",\"ActualAvailableHours\":\"80\",\"AccruedHours\":\"30\",\"SpentHours\":\"20\"", answer);
        // An approved request in the future lands in BookedHoliday, with its date formatted
        // dd/MM/yyyy, and SpentHoliday stays empty.
        Assert.Contains($"\"SpentHoliday\":[],\"BookedHoliday\":[{{\"FromDate\":\"{DateTime.Today.AddDays(30):dd/MM/yyyy}\"", answer);
        Assert.Contains($"\"Hours\":\"8\",\"LRID\":\"{id}\"", answer);
    }

    [Fact]
    public async Task CheckAdminOverRide_AcceptsTheUsersPassword()
    {
        var user = await User.NewAsync();
        var client = await user.LoginAsync();
        // The override check accepts the logged-in user's own password.
        Assert.Equal("{\"Result\":\"True\"}", await Holiday(client, new { Func = "CheckAdminOverRide", Password = user.Password }));
    }

    [Fact]
    public async Task GetCalenderForHoliday_MarksApprovedLeaveDays()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        // A fixed date is used, so the expected calendar cells do not depend on today. Two days
        // from 2026-03-10 cover the 10th and the 11th.
        await Request(user.EmpId, leave, "2026-03-10", 2, 1);
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetCalenderForHoliday", EmpId = user.EmpId, Month = 3, Year = 2026, Flag = 0 });
        Assert.Contains("\"MonthName\":\"March\"", answer);
        // The 11th carries the leave id, while the 12th, past ToDate, has an empty LeaveId.
        // Calendar dates use dd-MM-yyyy.
        Assert.Contains($"\"Date\":\"11-03-2026\",\"DateVal\":\"11\",\"LeaveId\":\"{leave}\"", answer);
        Assert.Contains("\"Date\":\"12-03-2026\",\"DateVal\":\"12\",\"LeaveId\":\"\"", answer);
    }

    [Fact]
    public async Task GetHolidayHistory_ListsActionsOnTheEmployeesLeave()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        long id = await Request(user.EmpId, leave, Past, 1, 1);
        // The approval action is written directly. ActStatus 1 is expected to be reported as
        // "Approved".
        long action = await Host.InsertAsync("INSERT INTO tblLeaveApproval (LeaveReqId, UserId, ActStatus, ActionDate) VALUES (@id, @e, 1, NOW())",
            ("@id", id), ("@e", user.EmpId));
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetHolidayHistory", EmpId = user.EmpId, Limit = 10, Mode = "First" });
        Assert.Contains($"\"HistoryId\":\"{action}\"", answer);
        Assert.Contains("\"Action\":\"Approved\"", answer);
        // With a single action, LastHistoryId, the cursor for the next page, equals that action's
        // id.
        Assert.Contains($"\"LastHistoryId\":\"{action}\"", answer);
    }

    [Fact]
    public async Task GetLeaveRequestOfEmp_GivesTheRequestWithRemarks()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        long id = await Request(user.EmpId, leave, Future, 2, 0, "wedding");
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetLeaveRequestOfEmp", LRId = id });
        Assert.Contains($"\"LReqId\":\"{id}\",\"EmpId\":\"{user.EmpId}\"", answer);
        // Day comes back with two decimals, while Status is an unquoted number.
        Assert.Contains("\"Day\":\"2.00\",\"Status\":0", answer);
        Assert.Contains("\"Remark\":\"wedding\"", answer);
        Assert.Contains("\"LeaveName\":\"Annual", answer);
        Assert.Contains("\"LeaveCode\":\"AL", answer);
    }

    [Fact]
    public async Task GetJsonForEmployeeName_FindsEmployeesByName()
    {
        var user = await User.NewAsync();
        string last = user.UserName.Replace("user", "User");
        string answer = await Holiday(await user.LoginAsync(), new { Func = "GetJsonForEmployeeName", SearchString = last });
        // The expected value joins the EmpId, an "E" followed by the name from its fifth character
        // on, and the display name, separated by underscores. The label is the display name alone.
        Assert.Equal($"[{{\"value\":\"{user.EmpId}_E{last.Substring(4)}_Test {last}\",\"label\":\"Test {last}\"}}]", answer);
    }

    [Fact]
    public async Task MyLeaveJson_GivesTheUsersAllocations()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 7, 2);
        string answer = await Op("MyLeaveJson", new { AccountId = "1", vUserId = user.EmpId.ToString() });
        // Answers from the named operations give numbers unquoted, with whole doubles written as
        // 7.0.
        Assert.Contains($"\"LeaveId\":{leave}", answer);
        Assert.Contains("\"AllocatedDays\":7.0,\"SpentDays\":2.0,\"AvailableDays\":5.0", answer);
    }

    [Fact]
    public async Task GetEmpLeaveSpentDetails_SplitsBookedAndSpent()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 7, 3);
        long past = await Request(user.EmpId, leave, Past, 1, 1);
        long future = await Request(user.EmpId, leave, Future, 2, 1);
        string answer = await Op("GetEmpLeaveSpentDetails", new { AccountId = "1", vUserId = user.EmpId.ToString(), LeaveId = leave });
        // The approved past day counts as spent (1) and the approved future days as booked (2).
        Assert.Contains("\"BookedDays\":2.0,\"SpentDays\":1.0", answer);
        Assert.Contains($"\"LeaveReqId\":{future}", answer);
        Assert.Contains($"\"LeaveReqId\":{past}", answer);
    }

    [Fact]
    public async Task MyRequestJson_ListsTheUsersApprovedRequests()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        long id = await Request(user.EmpId, leave, Future, 2, 1, "move");
        string answer = await Op("MyRequestJson", new { AccountId = "1", vUserId = user.EmpId.ToString() });
        Assert.Contains($"\"Days/Hours\":\"2 Days\",\"Status\":1,\"StrStatus\":\"Approved\"", answer);
        Assert.Contains($"\"Remark\":\"move\",\"LeaveRequestId\":\"{id}\"", answer);
    }

    [Fact]
    public Task StoreLeaveRequest_StoresAPendingRequest() => WithApprovalFlow(async () =>
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 5, 0);
        // Under the approval flow the stored request stays pending. The answer is plain text, not
        // JSON.
        string answer = await Op("StoreLeaveRequest", new { AccountId = "1", vUserId = user.EmpId.ToString(), EmpId = user.EmpId, LeaveId = leave,
            FromDate = Future, ToDate = Future, Day = 1, Remark = "course" });
        Assert.Equal("Leave request sent.", answer);
        Assert.Equal("course", await Host.ScalarAsync("SELECT Remarks FROM tblLeaveRequest WHERE EmpId = @e AND LeaveId = @l AND Status = 0",
            ("@e", user.EmpId), ("@l", leave)));
    });

    [Fact]
    public Task StoreHolidayRequest_StoresHolidayHours() => WithApprovalFlow(async () =>
    {
        var user = await User.NewAsync();
        string answer = await Op("StoreHolidayRequest", new { AccountId = "1", vUserId = user.EmpId.ToString(), EmpId = user.EmpId,
            FromDate = Future, ToDate = Future, Hours = 7.5, Remark = "beach" });
        Assert.Equal("Leave request sent.", answer);
        // Hours are stored in the Days column under leave id 1. The scalar comes back as a
        // decimal, hence 7.5m.
        Assert.Equal(7.5m, await Host.ScalarAsync("SELECT Days FROM tblLeaveRequest WHERE EmpId = @e AND LeaveId = 1 AND Status = 0", ("@e", user.EmpId)));
    });

    [Fact]
    public async Task MyHolidayHoursJson_GivesHoursAndHolidays()
    {
        var user = await User.NewAsync();
        await Host.InsertAsync("INSERT INTO tblEmpHolidayHours (EmpId, TotalEarnHour, SpentEarnHour) VALUES (@e, 50, 12.5)", ("@e", user.EmpId));
        long id = await Request(user.EmpId, 1, Future, 4, 0);
        string answer = await Op("MyHolidayHoursJson", new { AccountId = "1", vUserId = user.EmpId.ToString() });
        Assert.Contains("\"TotalEarnHour\":50.0,\"SpentEarnHour\":12.5", answer);
        // 50 earned minus 12.5 spent leaves 37.5 available.
        Assert.Contains("\"AvailableHours\":37.5", answer);
        // The request has status 0, so it appears under PendingHoliday.
        Assert.Contains($"\"PendingHoliday\":[{{\"LeaveReqId\":{id}", answer);
    }

    [Fact]
    public async Task GetEmpLeaveReqCountJson_CountsRequestsByStatus()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        await Request(user.EmpId, leave, Past, 1, 0);
        await Request(user.EmpId, leave, Future, 1, 2);
        string answer = await Op("GetEmpLeaveReqCountJson", new { AccountId = "1", vUserId = user.EmpId.ToString(), BranchId = "1", EmpId = user.EmpId, Limit = 10, Mode = "" });
        Assert.Contains($"\"EmpId\":{user.EmpId}", answer);
        // One pending and one declined request give Pending 1, Approved 0, Declined 1 and Total 2.
        // Total is an integer, while the per-status counts are doubles.
        Assert.Contains("\"Pending\":1.0,\"Approved\":0.0,\"Declined\":1.0,\"Total\":2", answer);
    }

    [Fact]
    public async Task GetEmpLeaveReqCountJson_OnlyBranchesOfTheUser()
    {
        var staff = await User.NewAsync();
        var other = await User.NewAsync();
        // The asking user now belongs only to the new branch, so employees of branch 1 fall
        // outside that user's branches.
        await ToNewBranch(other.EmpId);
        await Request(staff.EmpId, await LeaveType(), Future, 1, 0);
        string answer = await Op("GetEmpLeaveReqCountJson", new { AccountId = "1", vUserId = other.EmpId.ToString(), BranchId = "1", EmpId = staff.EmpId, Limit = 10, Mode = "" });
        Assert.StartsWith("{\"Employees\":[]", answer);
    }

    [Fact]
    public async Task GetEmpPendingRequest_ListsPendingRequests()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        long pending = await Request(user.EmpId, leave, Future, 1, 0);
        long approved = await Request(user.EmpId, leave, Past, 1, 1);
        // This operation takes only AccountId and EmpId, with no vUserId.
        string answer = await Op("GetEmpPendingRequest", new { AccountId = "1", EmpId = user.EmpId });
        Assert.Contains($"\"LeaveReqId\":{pending}", answer);
        // The approved request is filtered out and only status 0 is listed.
        Assert.DoesNotContain($"\"LeaveReqId\":{approved}", answer);
    }

    [Fact]
    public async Task LeaveActionRequest_ApprovesAndSpendsTheDays()
    {
        var staff = await User.NewAsync();
        var manager = await User.NewAsync();
        long leave = await LeaveType(staff.EmpId, 10, 1);
        long id = await Request(staff.EmpId, leave, Future, 2, 0);
        // The status travels as the string "1" here, unlike the number used by the dispatcher.
        string answer = await Op("LeaveActionRequest", new { AccountId = "1", vUserId = manager.EmpId.ToString(), Status = "1", LRId = id,
            EmpId = staff.EmpId, LeaveId = leave, Remark = "fine" });
        Assert.Equal("{\"Result\":\"Success\"}", answer);
        Assert.Equal(1, await Status(id));
        // Approving the 2-day request adds to the 1 day already spent, giving 3.
        Assert.Equal(3, await Spent(staff.EmpId, leave));
    }

    [Fact]
    public async Task HolidayActionRequest_DeclinesTheHoliday()
    {
        var staff = await User.NewAsync();
        var manager = await User.NewAsync();
        await Host.InsertAsync("INSERT INTO tblEmpHolidayHours (EmpId, TotalEarnHour) VALUES (@e, 40)", ("@e", staff.EmpId));
        long id = await Request(staff.EmpId, 1, Future, 8, 0);
        // Status "2" declines the request, and the manager's remark is stored on the approval row.
        string answer = await Op("HolidayActionRequest", new { AccountId = "1", vUserId = manager.EmpId.ToString(), Status = "2", LRId = id,
            EmpId = staff.EmpId, LeaveId = 1, Remark = "busy week" });
        Assert.Equal("{\"Result\":\"Success\"}", answer);
        Assert.Equal(2, await Status(id));
        Assert.Equal("busy week", await Host.ScalarAsync("SELECT Remarks FROM tblLeaveApproval WHERE LeaveReqId = @id AND ActStatus = 2", ("@id", id)));
    }

    [Fact]
    public async Task EmployeeSpentLeave_GivesAllAllocations()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 9, 4);
        string answer = await Op("EmployeeSpentLeave", new { AccountId = "1", EmpId = user.EmpId });
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\"", answer);
        Assert.Contains($"\"LeaveId\":{leave}", answer);
        Assert.Contains("\"AllocatedDays\":9.0,\"SpentDays\":4.0", answer);
    }

    [Fact]
    public async Task EmployeeLeaveDetails_GivesSpentLeaveOfAType()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 9, 2);
        long id = await Request(user.EmpId, leave, Past, 2, 1, "flu");
        string answer = await Op("EmployeeLeaveDetails", new { AccountId = "1", EmpId = user.EmpId, LeaveId = leave });
        // The approved request lies in the past, so both days count as spent and none as booked.
        Assert.Contains("\"BookedDays\":0.0,\"SpentDays\":2.0", answer);
        Assert.Contains($"\"LeaveReqId\":{id}", answer);
        Assert.Contains("\"Notes\":\"flu\"", answer);
    }

    [Fact]
    public async Task TeamLeaveRequestJson_ListsPendingRequestsOfTheTeam()
    {
        var staff = await User.NewAsync();
        var manager = await User.NewAsync();
        long leave = await LeaveType();
        long pending = await Request(staff.EmpId, leave, Future, 1, 0);
        long approved = await Request(staff.EmpId, leave, Past, 1, 1);
        // The approved request must not show up, so only pending requests of the team are listed.
        string answer = await Op("TeamLeaveRequestJson", new { AccountId = "1", vUserId = manager.EmpId.ToString(), Limit = 1000, Mode = "First" });
        Assert.Contains($"\"LeaveReqId\":{pending},\"EmpId\":{staff.EmpId}", answer);
        Assert.DoesNotContain($"\"LeaveReqId\":{approved}", answer);
    }

    [Fact]
    public async Task TeamLeaveReqStatusJson_PagesByRequestId()
    {
        var staff = await User.NewAsync();
        var manager = await User.NewAsync();
        long leave = await LeaveType();
        long older = await Request(staff.EmpId, leave, Past, 1, 2);
        long newer = await Request(staff.EmpId, leave, Future, 1, 2);
        // In "Next" mode, LRId is the paging cursor: only the older declined request is listed,
        // and the cursor row itself is left out. Status is passed as a word.
        string answer = await Op("TeamLeaveReqStatusJson", new { AccountId = "1", vUserId = manager.EmpId.ToString(), LRId = newer, Limit = 1000,
            Mode = "Next", Status = "Declined" });
        Assert.Contains($"\"LeaveReqId\":{older},", answer);
        Assert.DoesNotContain($"\"LeaveReqId\":{newer},", answer);
    }

    [Fact]
    public async Task RequestDetailForLeaveJson_GivesRequestAndAllocation()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 6, 1);
        long id = await Request(user.EmpId, leave, Future, 2, 0, "visit");
        string answer = await Op("RequestDetailForLeaveJson", new { AccountId = "1", LRId = id });
        Assert.Contains($"\"Request\":{{\"LeaveReqId\":{id},\"EmpId\":{user.EmpId}", answer);
        Assert.Contains("\"Remark\":\"visit\"", answer);
        Assert.Contains($"\"Allocation\":{{\"LeaveId\":{leave},", answer);
        // Available stays at 6 minus 1, giving 5, because the pending request has not been added
        // to SpentDays.
        Assert.Contains("\"AvailableDays\":5.0", answer);
    }

    [Fact]
    public async Task RequestDetailForHolidayJson_GivesRequestAndHolidayHours()
    {
        var user = await User.NewAsync();
        await Host.InsertAsync("INSERT INTO tblEmpHolidayHours (EmpId, TotalEarnHour, SpentEarnHour) VALUES (@e, 40, 8)", ("@e", user.EmpId));
        long id = await Request(user.EmpId, 1, Future, 6, 0);
        string answer = await Op("RequestDetailForHolidayJson", new { AccountId = "1", LRId = id, EmpId = user.EmpId });
        Assert.Contains($"\"Request\":{{\"LeaveReqId\":{id}", answer);
        // The holiday-hours part comes from the employee's tblEmpHolidayHours row.
        Assert.Contains("\"HolidayHours\":{\"TotalEarnHour\":40.0,\"SpentEarnHour\":8.0", answer);
    }

    [Fact]
    public async Task Top1EmpLeaveJson_GivesTheNewestRequest()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType();
        await Request(user.EmpId, leave, Past, 1, 1);
        // Newest is judged by request id, whatever the status: a pending request still beats an
        // earlier approved one.
        long newest = await Request(user.EmpId, leave, Future, 1, 0);
        string answer = await Op("Top1EmpLeaveJson", new { AccountId = "1", vUserId = user.EmpId.ToString() });
        Assert.StartsWith($"{{\"Leave\":{{\"LeaveReqId\":{newest},", answer);
    }

    [Fact]
    public async Task Top1EmpHHJson_GivesTheNewestHoliday()
    {
        var user = await User.NewAsync();
        long id = await Request(user.EmpId, 1, Future, 7, 1);
        string answer = await Op("Top1EmpHHJson", new { AccountId = "1", vUserId = user.EmpId.ToString() });
        Assert.StartsWith($"{{\"Holiday\":{{\"LeaveReqId\":{id},", answer);
    }

    [Fact]
    public async Task GetTop1BrLeaveReqCount_CountsTheBranchsRequests()
    {
        var user = await User.NewAsync();
        await Request(user.EmpId, await LeaveType(), Future, 1, 0);
        // Other tests also leave pending requests in branch 1, so the expected count is read from
        // the database rather than fixed.
        using var doc = JsonDocument.Parse(await Op("GetTop1BrLeaveReqCount", new { AccountId = "1", vUserId = user.EmpId.ToString() }));
        Assert.Equal(1, doc.RootElement.GetProperty("BranchId").GetInt32());
        Assert.Equal(Convert.ToInt32(await Host.ScalarAsync("SELECT COUNT(*) FROM tblLeaveRequest r JOIN tblEmployee e ON e.Id = r.EmpId WHERE e.Branch_Id = 1 AND r.Status = 0")),
            doc.RootElement.GetProperty("Pending").GetDouble());
    }

    [Fact]
    public async Task GetRequestDetailByIdJSon_GivesRequestAndApprovalRemarks()
    {
        var user = await User.NewAsync();
        long id = await Request(user.EmpId, await LeaveType(), Past, 1, 1);
        await Host.InsertAsync("INSERT INTO tblLeaveApproval (LeaveReqId, UserId, ActStatus, Remarks, ActionDate) VALUES (@id, @e, 1, 'enjoy', NOW())",
            ("@id", id), ("@e", user.EmpId));
        string answer = await Op("GetRequestDetailByIdJSon", new { AccountId = "1", LRId = id });
        Assert.Contains($"\"Request\":{{\"LeaveReqId\":{id}", answer);
        // The approval row's UserName is shown as the acting employee's display name, next to the
        // action's status and remark.
        Assert.Contains($"\"UserName\":\"Test {user.UserName.Replace("user", "User")}\",\"ActStatus\":1,\"Remarks\":\"enjoy\"", answer);
    }

    [Fact]
    public async Task DeleteAllocatedHoliday_DeletesTheApprovedRequest()
    {
        int role = 500 + N() % 400;
        var user = await User.NewAsync(role);
        int module = await ModuleWithDeleteRight(role);
        long leave = await LeaveType(user.EmpId, 8, 2);
        long id = await Request(user.EmpId, leave, Future, 2, 1);
        // The operation is posted as raw JSON so that RoleId can be set per call, and the bare
        // true/false answer is read as text.
        async Task<string> Delete(int roleId) => await (await Host.NewClient().PostAsync("wcfLeave.svc/DeleteAllocatedHoliday", new StringContent(JsonSerializer.Serialize(
            new { AccountId = "1", vUserId = user.EmpId.ToString(), LRId = id, EmpId = user.EmpId, LeaveId = leave, Day = 2, RoleId = roleId, ModuleId = module }),
            System.Text.Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
        // Role + 1 has no ACL row for this fresh module, so the delete is refused and the request
        // stays approved.
        Assert.Equal("false", await Delete(role + 1));
        Assert.Equal(1, await Status(id));
        Assert.Equal("true", await Delete(role));
        // With the granting role, the request moves to status 4 and its 2 spent days are given
        // back.
        Assert.Equal(4, await Status(id));
        Assert.Equal(0, await Spent(user.EmpId, leave));
    }

    [Fact]
    public async Task Holiday_WithoutSession_IsInvalidSession()
    {
        // A client that never logged in gets the plain text "Invalid Session" rather than JSON.
        Assert.Equal("Invalid Session", await Holiday(Host.NewClient(), new { Func = "FillLeaveSpiner" }));
    }

    [Fact]
    public async Task Holiday_UnknownFunc_AnswersEmpty()
    {
        var client = await (await User.NewAsync()).LoginAsync();
        // An unrecognised Func gets an empty body, not an error message.
        Assert.Equal("", await Holiday(client, new { Func = "NoSuchFunc" }));
    }

    [Fact]
    public async Task RequestAprroveOrDecline_ProcessedRequestIsRefused()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 5, 1);
        // The request is already approved, so a later decline is refused and the status stays 1.
        long id = await Request(user.EmpId, leave, Future, 1, 1);
        string answer = await Holiday(await user.LoginAsync(),
            new { Func = "RequestAprroveOrDecline", Status = 2, LRId = id, EmpId = user.EmpId, LeaveId = leave, Remark = "no" });
        Assert.Equal("{\"Result\":\"Holiday request has already been processed\"}", answer);
        Assert.Equal(1, await Status(id));
    }

    [Fact]
    public async Task RequestAprroveOrDecline_LockedPeriodIsRefused()
    {
        var user = await User.NewAsync();
        long leave = await LeaveType(user.EmpId, 5, 0);
        // The day falls 200 to 299 days ahead and moves with the counter, so different runs are
        // likely to lock different days.
        string day = DateTime.Today.AddDays(200 + N() % 100).ToString("yyyy-MM-dd");
        long id = await Request(user.EmpId, leave, day, 1, 0);
        // The lock covers that one day for branch 1, so approving the pending request is refused
        // and its status stays 0.
        await Host.InsertAsync("INSERT INTO tblHolidayLock (BranchId, FromDate, ToDate) VALUES (1, @d, @d)", ("@d", day));
        string answer = await Holiday(await user.LoginAsync(),
            new { Func = "RequestAprroveOrDecline", Status = 1, LRId = id, EmpId = user.EmpId, LeaveId = leave, Remark = "ok" });
        Assert.Equal("{\"Result\":\"Holiday locked for this period\"}", answer);
        Assert.Equal(0, await Status(id));
    }
}
