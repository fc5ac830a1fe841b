/*
 * Exercises the manual attendance dispatcher. SetupAsync builds one employee with a Chef job role,
 * pay rate 11 and 30 contract hours in a branch the same user may see, and returns a logged-in
 * client. Tests add daily hours with DailyHoursAsync, then call GetEmpsForManualAttendance,
 * GetEmpsHrsManAtt or SaveManualAttendance. They match exact JSON fragments, or rows in
 * tblEmpDailyHours and tblEmpWeeklyHours. The last tests check that a branch outside the user's,
 * another user's id and a missing session are refused.
 */
using Xunit;

namespace GaldaLia.Tests;

public class ManualAttendanceTests
{
    /// <summary>
    /// Every test posts to this one dispatcher and names the operation in Func.
    /// </summary>
    const string Svc = "wcfManualAttendance.svc/ManualAttendance";

    // the user's employee, a chef on 11.00 an hour with 30 contract hours, alone in a branch the user may see
    static async Task<(User user, HttpClient client, long branch, long jobRole)> SetupAsync()
    {
        var user = await User.NewAsync();
        // The branch name includes the employee id, which keeps branches apart across tests and is
        // matched as BranchName in the answer.
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES (@n, 'MA')", ("@n", "Manual " + user.EmpId));
        await Host.InsertAsync("UPDATE tblEmployee SET Branch_Id=@b WHERE Id=@e", ("@b", branch), ("@e", user.EmpId));
        // This tblUserBranch row puts the branch among the user's branches; the access-denied
        // tests below rely on it being absent.
        await Host.InsertAsync("INSERT INTO tblUserBranch(Emp_Id, Branch_Id) VALUES (@e, @b)", ("@e", user.EmpId), ("@b", branch));
        long jobRole = await Host.InsertAsync("INSERT INTO tblJobRole(JobRoleName) VALUES ('Chef')");
        await Host.InsertAsync("INSERT INTO tblEmpJobRole(Emp_Id, JobRole_Id, PayRate) VALUES (@e, @j, 11)", ("@e", user.EmpId), ("@j", jobRole));
        await Host.InsertAsync("INSERT INTO tblEmpPayrollDetail(EmpId, CategoryLetter, PayFreq, ContractHours, HrlyRate) VALUES (@e, 'A', 1, 30, 11)", ("@e", user.EmpId));
        // LoginAsync gives the client the user's session, which the calls here need.
        return (user, await user.LoginAsync(), branch, jobRole);
    }

    /// <summary>
    /// day is a yyyy-MM-dd string, and hours may be fractional, such as 7.5.
    /// </summary>
    static Task DailyHoursAsync(User user, long branch, string day, double hours) =>
        Host.InsertAsync("INSERT INTO tblEmpDailyHours(EmpId, BranchId, WorkDate, Hours) VALUES (@e, @b, @d, @h)", ("@e", user.EmpId), ("@b", branch), ("@d", day), ("@h", hours));

    [Fact]
    public async Task GetEmpsForManualAttendance_ListsBranchEmployeesForWeekOfDate()
    {
        var (user, client, branch, jobRole) = await SetupAsync();
        // The hours fall on a day of the week that holds FromDate, so WeekPayHrs reads 7.5.
        await DailyHoursAsync(user, branch, "2026-03-03", 7.5);

        string answer = await App.CallAsync(client, Svc, new { Func = "GetEmpsForManualAttendance", FromDate = "04-03-2026", Mode = "First", BranchId = branch, Limit = 10, PageNo = 1, SearchString = "" });

        // A mid-week FromDate in dd-MM-yyyy is answered with the Monday and Sunday of its week, in
        // dd/MM/yyyy form.
        Assert.Contains($"\"WeekPayHrs\":\"7.5\",\"FromDate\":\"02/03/2026\",\"ToDate\":\"08/03/2026\",\"BranchId\":\"{branch}\",\"BranchName\":\"Manual {user.EmpId}\"", answer);
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\",\"EmpName\":\"Test User", answer);
        // The expected figures follow from the 7.5 hours: WeeklyHrs 450 is 7.5 × 60, and WeeklyAmt
        // 82.5 is 7.5 × 11.
        Assert.Contains("\"JobRole\":\"Chef\",\"ContractHrs\":\"30\",\"WeeklyHrs\":\"450\",\"WeeklyAmt\":\"82.5\",\"PayRate\":\"11\"", answer);
        Assert.Contains($"\"JobRoleoId\":\"{jobRole}\"", answer);
    }

    [Fact]
    public async Task GetEmpsForManualAttendance_SearchByName_ListsTheWeek()
    {
        var (user, client, branch, _) = await SetupAsync();

        // SearchString 'Test' matches the start of the generated employee name.
        string answer = await App.CallAsync(client, Svc, new { Func = "GetEmpsForManualAttendance", FromDate = "04-03-2026", Mode = "First", BranchId = branch, Limit = 10, PageNo = 1, SearchString = "Test" });

        Assert.Contains($"\"EmpId\":\"{user.EmpId}\",\"EmpName\":\"Test User", answer);
    }

    [Fact]
    public async Task GetEmpsHrsManAtt_DayView_AnswersDailyHoursOfWeek()
    {
        var (user, client, branch, _) = await SetupAsync();
        await DailyHoursAsync(user, branch, "2026-03-04", 6);

        // FlagHrs 3 asks for the day view. Each day of the week comes with its hours: Wednesday's
        // 6 hours at rate 11 give Amt 66, and a day with no row reads Hours 0.
        string answer = await App.CallAsync(client, Svc, new { Func = "GetEmpsHrsManAtt", FlagHrs = 3, EmpId = user.EmpId, FromDate = "02-03-2026", ToDate = "08-03-2026", BranchId = branch });

        Assert.Contains("\"StartDayName\":\"Monday\"", answer);
        Assert.Contains("{\"DayName\":\"Wednesday\",\"Date\":\"2026-03-04\",\"DisplayDate600\":\"04-03-2026\",\"EmpDayStatus\":\"1\",\"Hours\":\"6\",\"Amt\":\"66\",\"PayRate\":\"11\"}", answer);
        Assert.Contains("{\"DayName\":\"Thursday\",\"Date\":\"2026-03-05\",\"DisplayDate600\":\"05-03-2026\",\"EmpDayStatus\":\"1\",\"Hours\":\"0\"", answer);
    }

    [Fact]
    public async Task SaveManualAttendance_WeeklyHours_ReadBackByGetEmpsHrsManAtt()
    {
        var (user, client, branch, jobRole) = await SetupAsync();
        await DailyHoursAsync(user, branch, "2026-02-24", 8); // the previous week's hours; the Monday of the week shown is not of it
        await DailyHoursAsync(user, branch, "2026-03-02", 2);
        // MAData is a JSON string with Delete and Add lists; each Add entry gives an employee's
        // Hours and Rate for one week.
        string maData = $"{{\"MAData\":{{\"Delete\":[],\"Add\":[{{\"EmpId\":{user.EmpId},\"Hours\":37.5,\"Rate\":11,\"FromDate\":\"2026-03-02\",\"ToDate\":\"2026-03-08\",\"Flag\":1}},"
            + $"{{\"EmpId\":{user.EmpId},\"Hours\":20,\"Rate\":11,\"FromDate\":\"2026-03-09\",\"ToDate\":\"2026-03-15\",\"Flag\":1}}]}}}}";

        // FlagHrs 2 saves weekly hours, and the JobroleId sent is stored on the saved rows.
        string saved = await App.CallAsync(client, Svc, new { Func = "SaveManualAttendance", FlagHrs = 2, BranchId = branch, JobroleId = jobRole, MAData = maData });
        string answer = await App.CallAsync(client, Svc, new { Func = "GetEmpsHrsManAtt", FlagHrs = 2, EmpId = user.EmpId, FromDate = "02-03-2026", ToDate = "08-03-2026", BranchId = branch, UserId = user.EmpId.ToString() });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", saved);
        // For the shown week, 37.5 hours give WeeklyHrs 2250 (37.5 × 60) and WeeklyAmt 412.5 (37.5
        // × 11). PrevWeeklyHrs 480 is the previous week's 8 hours × 60 on their own.
        Assert.Contains($"\"JobRoleId\":\"{jobRole}\",\"ContractHrs\":\"30\",\"WeeklyHrs\":\"2250\",\"WeeklyAmt\":\"412.5\",\"PayRate\":\"11\",\"PrevWeeklyHrs\":\"480\"", answer);
        Assert.Equal(jobRole, Convert.ToInt64(await Host.ScalarAsync("SELECT JobRoleId FROM tblEmpWeeklyHours WHERE EmpId=@e AND BasicHr=37.5", ("@e", user.EmpId))));
        Assert.Equal(20m, await Host.ScalarAsync("SELECT BasicHr FROM tblEmpWeeklyHours WHERE EmpId=@e AND FromDate='2026-03-09'", ("@e", user.EmpId))); // every entry of the list is saved
    }

    [Fact]
    public async Task SaveManualAttendance_SameAsPrevious_CopiesLastWeeksDailyHours()
    {
        var (user, client, branch, _) = await SetupAsync();
        await DailyHoursAsync(user, branch, "2026-02-24", 6);
        var other = await User.NewAsync(); // a second employee of the branch: every entry of the list is copied
        await Host.InsertAsync("UPDATE tblEmployee SET Branch_Id=@b WHERE Id=@e", ("@b", branch), ("@e", other.EmpId));
        await DailyHoursAsync(other, branch, "2026-02-25", 4);
        string maData = $"{{\"MAData\":{{\"Delete\":[],\"Add\":[{{\"EmpId\":{user.EmpId},\"FromDate\":\"2026-03-02\",\"ToDate\":\"2026-03-08\"}},"
            + $"{{\"EmpId\":{other.EmpId},\"FromDate\":\"2026-03-02\",\"ToDate\":\"2026-03-08\"}}]}}}}";

        // FlagHrs 1 copies the previous week, so each Add entry needs only the employee and the
        // week.
        string saved = await App.CallAsync(client, Svc, new { Func = "SaveManualAttendance", FlagHrs = 1, BranchId = branch, MAData = maData });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", saved);
        // Each day's hours land seven days later, and the copied total also becomes BasicHr of the
        // week's row.
        Assert.Equal(6m, await Host.ScalarAsync("SELECT Hours FROM tblEmpDailyHours WHERE EmpId=@e AND WorkDate='2026-03-03'", ("@e", user.EmpId)));
        Assert.Equal(6m, await Host.ScalarAsync("SELECT BasicHr FROM tblEmpWeeklyHours WHERE EmpId=@e AND FromDate='2026-03-02'", ("@e", user.EmpId)));
        Assert.Equal(4m, await Host.ScalarAsync("SELECT Hours FROM tblEmpDailyHours WHERE EmpId=@e AND WorkDate='2026-03-04'", ("@e", other.EmpId)));
    }

    [Fact]
    public async Task SaveManualAttendance_SameAsPrevious_DayRefused_AnswersFalse()
    {
        var (user, client, branch, _) = await SetupAsync();
        await DailyHoursAsync(user, branch, "2026-02-24", 6);
        // the database refuses the employee's copied day (as a closed period would)
        await Host.InsertAsync($"CREATE TRIGGER trgRefuseDay{user.EmpId} BEFORE INSERT ON tblEmpDailyHours FOR EACH ROW IF NEW.EmpId = {user.EmpId} AND NEW.WorkDate >= '2026-03-02' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Day closed'; END IF");
        string maData = $"{{\"MAData\":{{\"Delete\":[],\"Add\":[{{\"EmpId\":{user.EmpId},\"FromDate\":\"2026-03-02\",\"ToDate\":\"2026-03-08\"}}]}}}}";

        string saved = await App.CallAsync(client, Svc, new { Func = "SaveManualAttendance", FlagHrs = 1, BranchId = branch, MAData = maData });

        // The answer carries the operation's prefix, followed by the database message raised by
        // the trigger.
        Assert.StartsWith("{\"Result\":\"False\",\"ErrorMessage\":\"SaveSameAsPrev  : ", saved);
        Assert.Contains("Day closed", saved);
    }

    [Fact]
    public async Task GetEmpsForManualAttendance_BranchOutsideUsersBranches_AccessDenied()
    {
        var (_, client, _, _) = await SetupAsync();
        // A new branch with no tblUserBranch row for the user.
        long other = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES ('Elsewhere', 'EW')");

        string answer = await App.CallAsync(client, Svc, new { Func = "GetEmpsForManualAttendance", FromDate = "04-03-2026", Mode = "First", BranchId = other, Limit = 10, PageNo = 1, SearchString = "" });

        Assert.Equal("\"GetEmpsForManAttGetEmpsForManAtt :Access Denied\"", answer);
    }

    [Fact]
    public async Task GetEmpsHrsManAtt_WeekView_OtherUsersId_AccessDenied()
    {
        var (user, _, branch, _) = await SetupAsync();
        var other = await User.NewAsync(); // a user of no branch, sending the id of a user of the branch
        // The client carries other's session, so the refusal shows the branch check follows the
        // logged-in user, not the UserId in the request.
        var client = await other.LoginAsync();

        string answer = await App.CallAsync(client, Svc, new { Func = "GetEmpsHrsManAtt", FlagHrs = 2, EmpId = user.EmpId, FromDate = "02-03-2026", ToDate = "08-03-2026", BranchId = branch, UserId = user.EmpId.ToString() });

        Assert.Equal("\"GetEmpsForManAttGetEmpsForManAtt :Access Denied\"", answer);
    }

    [Fact]
    public async Task ManualAttendance_WithoutSession_AnswersInvalidSession()
    {
        // A client that never logged in gets the plain text 'Invalid Session' instead of JSON,
        // even with no other fields sent.
        string answer = await App.CallAsync(Host.NewClient(), Svc, new { Func = "GetEmpsForManualAttendance" });

        Assert.Equal("Invalid Session", answer);
    }
}
