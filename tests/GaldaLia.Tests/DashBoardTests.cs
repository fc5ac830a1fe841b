/*
 * Drives the wcfDashBoard.svc/DashBoard endpoint. Each test makes a new user, writes the rows it
 * needs straight into the database through Host, logs in and posts one Func, then checks the JSON
 * text that comes back, either whole or by substring. Widget and branch names carry the user's
 * EmpId, so rows that other tests leave in the same database cannot match the asserted titles.
 * Dates the service works out from today are rebuilt here through WeekStart, so the expected text
 * follows the day the tests run.
 */
using Xunit;

namespace GaldaLia.Tests;

public class DashBoardTests
{
    /// <summary>
    /// Every call in this class goes to the same endpoint and the Func in the request object picks
    /// the operation. A client that never logged in gets Invalid Session, as the last test checks.
    /// </summary>
    static Task<string> CallAsync(HttpClient client, object request) => App.CallAsync(client, "wcfDashBoard.svc/DashBoard", request);

    /// <summary>
    /// Every widget gets 2 tiles. The type string, column or pie, is later expected back as "type"
    /// in the chart JSON.
    /// </summary>
    static Task<long> WidgetAsync(string name, string type) =>
        Host.InsertAsync("INSERT INTO tblWidgetMaster(Name, No_Of_Tiles, Type) VALUES (@n, 2, @t)", ("@n", name), ("@t", type));

    static Task<long> BranchAsync(string name) =>
        Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code, TimeZone) VALUES (@n, @n, 'GMT Standard Time')", ("@n", name));

    /// <summary>
    /// Monday of the current week. DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of
    /// days since Monday: Wednesday 3 gives 2 days back and Sunday 0 gives 6, never a day ahead.
    /// </summary>
    static DateTime WeekStart => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

    [Fact]
    public async Task GetDashBoard_ListsTheEmployeesWidgetsWithTheirSettings()
    {
        var user = await User.NewAsync();
        long wg = await WidgetAsync("Sales " + user.EmpId, "column");
        await Host.InsertAsync("INSERT INTO tblEmpDashBoard(Emp_Id, Wg_Id, Tiles, Setting) VALUES (@e, @w, '3,2,1', '30,1,1')", ("@e", user.EmpId), ("@w", wg));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "GetDashBoard" });

        Assert.Contains($"\"WidgetNo\":{wg}", answer);
        Assert.Contains($"\"Title\":\"Sales {user.EmpId}\"", answer);
        // The Setting '30,1,1' stored above must come back as RefRate 30000, its first number
        // times 1000.
        Assert.Contains("\"RefRate\":30000", answer);
        Assert.Contains("\"BranchName\":\"Head office\"", answer);
        // FromDate is expected as dd-MM-yyyy here, while StartDateOFWeek answers yyyy-MM-dd.
        Assert.Contains($"\"FromDate\":\"{WeekStart:dd-MM-yyyy}\"", answer);
        Assert.Contains("\"TotalRows\":2", answer);
    }

    [Fact]
    public async Task GenerateWeeklyAttendance_CountsTheBranchsLiveAttendance()
    {
        var user = await User.NewAsync();
        long branch = await BranchAsync("Live " + user.EmpId);
        long wg = await WidgetAsync("Weekly " + user.EmpId, "column");
        var day = new DateTime(2026, 3, 4);
        // Three employees are scheduled on the day. The first gets an in and out time, the second
        // only an in time and the third no attendance row. That gives the expected Present 2 and
        // Absent 1, and InBranch 1 for the one with no OutTime.
        string[] outTimes = { "2026-03-04 17:00", null, null };
        for (int i = 0; i < 3; i++)
        {
            long emp = await Host.InsertAsync("INSERT INTO tblEmployee(FirstName, Branch_Id) VALUES ('Live', @b)", ("@b", branch));
            await Host.InsertAsync("INSERT INTO tblEmpShift(EmpId, ShiftDate) VALUES (@e, @d)", ("@e", emp), ("@d", day));
            if (i < 2)
                await Host.InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime, OutTime) VALUES (@e, @b, @d, '2026-03-04 09:00', @o)",
                    ("@e", emp), ("@b", branch), ("@d", day), ("@o", outTimes[i]));
        }

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "GenerateWeeklyAttendance", FromDate = "04-03-2026", BranchId = branch, WGId = wg });

        Assert.Contains("\"InBranch\":1,\"Scheduled\":3,\"Present\":2,\"Absent\":1", answer);
        Assert.Contains($"\"Title\":\"Weekly {user.EmpId}\",\"BranchName\":\"Live {user.EmpId}\",\"Period\":\"Today - 04 Mar\"", answer);
        Assert.Contains("\"type\":\"column\"", answer);
    }

    [Fact]
    public async Task GenerateEmpPieChart_CountsTheEmployeesDaysByStatus()
    {
        var user = await User.NewAsync();
        long wg = await WidgetAsync("Pie " + user.EmpId, "pie");
        // Four statuses fall inside the requested month and one P falls after it. The expected
        // Present 2, Absent 1 and Holiday 1 show that the later row is left out.
        foreach (var (date, status) in new[] { ("2026-02-02", "P"), ("2026-02-03", "P"), ("2026-02-04", "A"), ("2026-02-05", "H"), ("2026-03-01", "P") })
            await Host.InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Attendance_Date, AttStatus) VALUES (@e, @d, @s)", ("@e", user.EmpId), ("@d", date), ("@s", status));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "GenerateEmpPieChart", FromDate = "01-02-2026", ToDate = "28-02-2026", WGId = wg });

        Assert.Contains($"\"FooterFor\":\"Pie {user.EmpId}\",\"Present\":2,\"Absent\":1,\"Holiday\":1,\"EmpName\":\"Test User", answer);
        Assert.Contains("{\"label\":\"Present\",\"y\":2,", answer);
        Assert.Contains("\"type\":\"pie\"", answer);
    }

    [Fact]
    public async Task GetLABranchJson_ListsTheEmployeesLiveAttendanceBranches()
    {
        var user = await User.NewAsync();
        long branch = await BranchAsync("Followed " + user.EmpId);
        await Host.InsertAsync("INSERT INTO tblLASetting(Emp_Id, Branch_Id) VALUES (@e, @b)", ("@e", user.EmpId), ("@b", branch));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "GetLABranchJson" });

        // Branch_Name and Branch_Code were both set from @n, so BranchCode and BranchName are
        // expected to be the same text. The whole answer is compared, so only this one branch may
        // appear.
        Assert.Equal($"{{\"Branches\":[{{\"BranchId\":\"{branch}\",\"BranchCode\":\"Followed {user.EmpId}\",\"BranchName\":\"Followed {user.EmpId}\"}}]}}", answer);
    }

    [Fact]
    public async Task DeleteEmpWidget_RemovesTheWidgetFromTheEmployeesDashBoard()
    {
        var user = await User.NewAsync();
        long wg = await WidgetAsync("Gone " + user.EmpId, "column");
        await Host.InsertAsync("INSERT INTO tblEmpDashBoard(Emp_Id, Wg_Id, Tiles, Setting) VALUES (@e, @w, '1,1,1', '30,0,1')", ("@e", user.EmpId), ("@w", wg));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "DeleteEmpWidget", WGId = wg });

        Assert.Equal("{\"Result\":\"True\",\"Error\":\"\"}", answer);
        Assert.Equal(0L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblEmpDashBoard WHERE Emp_Id=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task AddLASettingsFromJson_ReplacesTheEmployeesBranches()
    {
        var user = await User.NewAsync();
        long first = await BranchAsync("A" + user.EmpId), second = await BranchAsync("B" + user.EmpId);
        // A row for branch 1 exists before the call. The list expected afterwards holds only the
        // two new branches, so the call must remove the old row, not just add to it.
        await Host.InsertAsync("INSERT INTO tblLASetting(Emp_Id, Branch_Id) VALUES (@e, 1)", ("@e", user.EmpId));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "AddLASettingsFromJson", BranchCSV = $"{first},{second}" });

        Assert.Equal("{\"Result\":\"True\",\"Error\":\"\"}", answer);
        // first was inserted before second and GROUP_CONCAT orders by Branch_Id, which gives the
        // text first,second.
        Assert.Equal($"{first},{second}", await Host.ScalarAsync("SELECT GROUP_CONCAT(Branch_Id ORDER BY Branch_Id) FROM tblLASetting WHERE Emp_Id=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task StartDateOFWeek_AnswersTheFirstDayOfThisWeek()
    {
        var user = await User.NewAsync();

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "StartDateOFWeek" });

        // Data and StData both hold the Monday of this week, written as yyyy-MM-dd.
        Assert.Equal($"{{\"Result\":\"1\",\"Data\":\"{WeekStart:yyyy-MM-dd}\",\"StData\":\"{WeekStart:yyyy-MM-dd}\"}}", answer);
    }

    [Fact]
    public async Task DashBoard_WithoutSession_AnswersInvalidSession_AndUnknownFuncAnswersNothing()
    {
        Assert.Equal("Invalid Session", await CallAsync(Host.NewClient(), new { Func = "GetDashBoard" }));
        // an account id that is not a number: the error, encrypted
        Assert.Contains("format", await App.CallAsync(Host.NewClient(), "wcfDashBoard.svc/DashBoard", new { Func = "GetDashBoard" }, new { AccountId = "A1" }));
        var user = await User.NewAsync();
        // An unknown Func gets an empty body rather than an error text.
        Assert.Equal("", await CallAsync(await user.LoginAsync(), new { Func = "NoSuchFunc" }));
    }
}
