/*
 * Tests the quick-process dispatcher operation from end to end. SetupAsync gives each test its own
 * tax year, weekly periods, branch and logged-in user. The test then calls one Func through
 * App.CallAsync and checks substrings of the decrypted JSON answer. Where the operation writes,
 * the rows are read straight back with Host.ScalarAsync. The unique year and branch keep one test
 * from matching rows that another test left in the shared database. The last test uses a client
 * that never logged in, to check the session guard.
 */
using Xunit;

namespace GaldaLia.Tests;

public class QuickProcessTests
{
    const string Svc = "wcfQuickProcess.svc/QuickProcess1";
    /// <summary>
    /// Starts at 2100 plus ten times the process id modulo 500. For process 1234 that is 2100 + 234
    /// × 10 = 4440. Each SetupAsync takes the next year through Interlocked.Increment.
    /// </summary>
    static int nextYear = 2100 + Environment.ProcessId % 500 * 10;

    // a tax year of its own with weekly periods 1 and 2 (period 1 submitted); the user's employee paid weekly in a branch of its own
    static async Task<(User user, HttpClient client, int year, long period1, long period2, long branch)> SetupAsync()
    {
        // Every later row of the setup is keyed to this year, so the assertions can look for it in
        // answers that list all years or periods.
        int year = Interlocked.Increment(ref nextYear);
        var user = await User.NewAsync();
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES (@n, 'QP')", ("@n", "Quick " + year));
        // Moves the new employee into the new branch, so a branch query finds this employee
        // without the head-office staff.
        await Host.InsertAsync("UPDATE tblEmployee SET Branch_Id=@b WHERE Id=@e", ("@b", branch), ("@e", user.EmpId));
        // PayFreq 1 matches PayFreqId 1 of the periods below. Its 20 contract hours at 12.5 give
        // the 250.00 salary asserted in LoadQuickPaymentPeriod.
        await Host.InsertAsync("INSERT INTO tblEmpPayrollDetail(EmpId, PayFreq, PayPatternId, PayRate, ContractHours, HrlyRate) VALUES (@e, 1, 1, 12.5, 20, 12.5)", ("@e", user.EmpId));
        // Period 1 has Status 1, and only it has a PayDate.
        long p1 = await Host.InsertAsync("INSERT INTO tblPayPeriod(TaxYear, PayFreqId, WMNo, FromDate, ToDate, PayDate, Status) VALUES (@y, 1, 1, '2026-04-06', '2026-04-12', '2026-04-17', 1)", ("@y", year));
        // Period 2 is still open (Status 0) and has no PayDate. getWeekMonth then answers its
        // ToDate as the PayDate.
        long p2 = await Host.InsertAsync("INSERT INTO tblPayPeriod(TaxYear, PayFreqId, WMNo, FromDate, ToDate, Status) VALUES (@y, 1, 2, '2026-04-13', '2026-04-19', 0)", ("@y", year));
        // Logs in last, once the employee and its data exist.
        return (user, await user.LoginAsync(), year, p1, p2, branch);
    }

    [Fact]
    public async Task FillTaxYear_ListsTaxYears()
    {
        var (_, client, year, _, _, _) = await SetupAsync();
        // A tax-year row with the test's own year and name, so the answer can be matched exactly.
        await Host.InsertAsync("INSERT INTO tblTaxYear(TaxYear, TaxYearName, FromDate, ToDate) VALUES (@y, @n, '2026-04-06', '2027-04-05')", ("@y", year), ("@n", "TY" + year));

        string answer = await App.CallAsync(client, Svc, new { Func = "filltaxyr" });

        // This operation formats dates with dashes, while getWeekMonth uses slashes.
        Assert.Contains($"\"TaxYear\":\"{year}\",\"TaxYearName\":\"TY{year}\",\"FromDate\":\"06-04-2026\"", answer);
    }

    [Fact]
    public async Task GetWeekMonth_ListsPeriodsOfTaxYearAndFrequency()
    {
        var (_, client, year, p1, p2, _) = await SetupAsync();

        string answer = await App.CallAsync(client, Svc, new { Func = "getWeekMonth", TaxYear = year, MWFlag = 1 });

        Assert.Contains($"{{\"PeriodId\":\"{p1}\",\"FromDate\":\"06/04/2026\",\"ToDate\":\"12/04/2026\",\"WMNo\":\"1\",\"TaxYear\":\"{year}\",\"PayDate\":\"17/04/2026\"}}", answer);
        // p2 was stored without a PayDate, so 19/04/2026, its ToDate, is expected here.
        Assert.Contains($"{{\"PeriodId\":\"{p2}\",\"FromDate\":\"13/04/2026\",\"ToDate\":\"19/04/2026\",\"WMNo\":\"2\",\"TaxYear\":\"{year}\",\"PayDate\":\"19/04/2026\"}}", answer);
    }

    [Fact]
    public async Task LoadQuickPaymentPeriod_ListsBranchEmployeesWithSalaryElement()
    {
        var (user, client, year, _, p2, branch) = await SetupAsync();

        string answer = await App.CallAsync(client, Svc, new { Func = "LoadQuickPaymentPeriod", PeriodId = p2, BranchId = branch, Limit = 10, PageNo = 1, Mode = "", SearchString = "", TaxYear = year });

        Assert.Contains($"\"SelectedPeriod\":\"{p2}\"", answer);
        // A weekly period answers MonthNo 0.
        Assert.Contains($"\"WeekNo\":\"2\",\"MonthNo\":\"0\",\"TaxYear\":\"{year}\",\"BranchName\":\"Quick {year}\"", answer);
        // The employee code is "E" plus the same number that follows "user" in the user name.
        Assert.Contains($"\"Id\":\"{user.EmpId}\",\"EmpCode\":\"{user.UserName.Replace("user", "E")}\"", answer);
        Assert.Contains("\"Sal_Hrs\":\"20.00\",\"Sal_Rate\":\"12.50\",\"Sal_Amt\":\"250.00\"", answer);
        // The call also stores the salary element: 20 hours × 12.50 = 250.
        Assert.Equal(250m, await Host.ScalarAsync("SELECT SalaryAmt FROM tblEmpSalaryElement WHERE Emp_Id=@e AND Period_Id=@p", ("@e", user.EmpId), ("@p", p2)));
    }

    [Fact]
    public async Task GetPayment_AnswersEmployeePaymentsOfPeriod()
    {
        var (user, client, _, _, p2, _) = await SetupAsync();
        long el = await Host.InsertAsync("INSERT INTO tblPayElement(Element, Element_Type) VALUES ('Bonus', 'P')");
        // The amount is stored as 0 with 4 hours at rate 10. The expected 40.00 shows the amount
        // is worked out from hours × rate.
        await Host.InsertAsync("INSERT INTO tblEmpPayDeduction(Emp_Id, Period_Id, Element_Id, Hours, Rate, Amount) VALUES (@e, @p, @el, 4, 10, 0)", ("@e", user.EmpId), ("@p", p2), ("@el", el));

        string answer = await App.CallAsync(client, Svc, new { Func = "getPayment", EmpId = user.EmpId, PeriodId = p2 });

        Assert.Contains($"\"ElementId\":\"{el}\",\"Amount\":\"40.00\"", answer);
        Assert.Contains("\"TotalPayment\":\"40.00\"", answer);
        Assert.Contains($"\"EmpCode\":\"{user.UserName.Replace("user", "E")}\"", answer);
        // getPayment writes exactly one submission row for this employee and period.
        Assert.Equal(1L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblPayrollSubmission WHERE Emp_Id=@e AND Period_Id=@p", ("@e", user.EmpId), ("@p", p2)));
    }

    [Fact]
    public async Task SavePayDeduction_StoresDeductionReadBackByGetPayment()
    {
        var (user, client, _, _, p2, _) = await SetupAsync();
        long el = await Host.InsertAsync("INSERT INTO tblPayElement(Element, Element_Type) VALUES ('Uniform', 'D')");
        // A single line of 15.5 with no hours or rate, for an element of type D.
        string json = $"[{{\"RecId\":0,\"ElementId\":{el},\"Hours\":0,\"Rate\":0,\"Amt\":15.5,\"InUse\":1,\"WeekNo\":2}}]";

        string saved = await App.CallAsync(client, Svc, new { Func = "SavePayDeduction", CurrentJson = json, EmpId = user.EmpId, PeriodId = p2, HrAmt = 1, Process = "Quick" });
        string answer = await App.CallAsync(client, Svc, new { Func = "getPayment", EmpId = user.EmpId, PeriodId = p2 });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", saved);
        Assert.Contains($"\"ElementId\":\"{el}\",\"Amount\":\"15.50\"", answer);
        // The D element is counted into TotalDeductions.
        Assert.Contains("\"TotalDeductions\":\"15.50\"", answer);
        // The Process value passed to SavePayDeduction is kept on the stored row.
        Assert.Equal("Quick", await Host.ScalarAsync("SELECT Process FROM tblEmpPayDeduction WHERE Emp_Id=@e AND Element_Id=@el", ("@e", user.EmpId), ("@el", el)));

        // a batch whose later line fails stores none of its lines
        json = $"[{{\"RecId\":0,\"ElementId\":{el},\"Amt\":4,\"InUse\":1}},{{\"RecId\":0,\"ElementId\":{el},\"Hours\":\"7:30\",\"Rate\":10,\"InUse\":1}}]";
        // The second line gives Hours as the text "7:30", which makes the batch fail.
        saved = await App.CallAsync(client, Svc, new { Func = "SavePayDeduction", CurrentJson = json, EmpId = user.EmpId, PeriodId = p2, HrAmt = 1, Process = "Quick" });

        Assert.StartsWith("{\"Result\":\"False\"", saved);
        // The count is still 1: only the line from the first save exists, and the failed batch's
        // first line was not kept.
        Assert.Equal(1L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblEmpPayDeduction WHERE Emp_Id=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task GetPayment_PreviousPeriodOpen_AsksToSubmitIt()
    {
        var (user, client, year, _, p2, _) = await SetupAsync();
        // Period 3 follows p2, which is still open, so getPayment on p3 is refused.
        long p3 = await Host.InsertAsync("INSERT INTO tblPayPeriod(TaxYear, PayFreqId, WMNo, FromDate, ToDate) VALUES (@y, 1, 3, '2026-04-20', '2026-04-26')", ("@y", year));

        string answer = await App.CallAsync(client, Svc, new { Func = "getPayment", EmpId = user.EmpId, PeriodId = p3 });

        Assert.Contains("Please Submit Previous Period Process...", answer);
    }

    [Fact]
    public async Task QuickProcess_WithoutSession_AnswersInvalidSession()
    {
        // A new client carries no session cookie.
        string answer = await App.CallAsync(Host.NewClient(), Svc, new { Func = "filltaxyr" });

        Assert.Equal("Invalid Session", answer);
    }
}
