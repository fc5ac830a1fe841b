/*
 * Writes rows for a new user straight into the database through Host, posts one Func to the
 * MyRecord endpoint, and checks the answer text, the rows the call leaves behind, or the PDF files
 * it writes to disk. Helper methods build the larger setups, such as a finished pay period, a QR
 * branch with scans, worked days at a new branch and a costed shift with a break, and several
 * tests share each one. Most names in the test data carry the user's EmpId or a random suffix, so
 * rows left by other tests in the same database cannot match. Expected dates follow the service's
 * formats, mostly dd-MM-yyyy, with dd/MM/yyyy in some answers.
 */
using System.Text.Json;
using Xunit;

namespace GaldaLia.Tests;

// wcfEmployee.svc/MyRecord: one test a Func, as the logged-in user of account 1.
public class EmployeeTests
{
    /// <summary>
    /// A brand-new user for every call, so no two tests work on the same employee.
    /// </summary>
    static async Task<(User user, HttpClient client)> LoginAsync()
    {
        var user = await User.NewAsync();
        return (user, await user.LoginAsync());
    }

    /// <summary>
    /// AccountId 1 is sent as the extra object on every call from here. The session tests send a
    /// non-numeric AccountId in its place.
    /// </summary>
    static Task<string> CallAsync(HttpClient client, object request) =>
        App.CallAsync(client, "wcfEmployee.svc/MyRecord", request, new { AccountId = "1" });

    static Task<long> InsertAsync(string sql, User user) => Host.InsertAsync(sql, ("@e", user.EmpId));

    /// <summary>
    /// The employee code the tests expect: E plus the user name from its fifth character on. For
    /// example, a UserName of user42 gives E42.
    /// </summary>
    static string Code(User user) => "E" + user.UserName[4..];

    // the PDFs land in the application root the program runs from (run/web for a second copy)
    static string WebPath(string relative) =>
        Path.Combine(Host.WebDir, relative);

    /// <summary>
    /// Latin1 maps each byte to exactly one character, so any PDF bytes decode without loss and the
    /// text written into the file can be searched as a string.
    /// </summary>
    static string PdfText(string path) => System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(path));

    // a payslip of 30-04-2025 (tax year 2025, ended) with a payment and a deduction line; returns its pay period
    static async Task<long> PayslipAsync(User user)
    {
        // Gives the NI number, tax code and account number that GetEmpDetails and the P60 later
        // echo back.
        await InsertAsync("INSERT INTO tblEmpPayrollDetail(EmpId, NINumber, TaxCode, AccountNo) VALUES (@e, 'QQ123456C', '1257L', '31926819')", user);
        // The tax year row is shared across tests, so the NOT EXISTS guard means repeated calls
        // insert 2025 at most once.
        await Host.InsertAsync("INSERT INTO tblTaxYear(TaxYear, FromDate, ToDate) SELECT 2025, '2025-04-06', '2026-04-05' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tblTaxYear WHERE TaxYear = 2025)");
        long period = await Host.InsertAsync("INSERT INTO tblPayPeriod(TaxYear, WMNo, FromDate, ToDate) VALUES (2025, 1, '2025-04-06', '2025-05-05')");
        // The totals agree with each other: gross 2000 less deductions 400 is net 1600, and the
        // tax of 300 is one of the deductions. The P45 and P60 checks read TotalPay 2000.00 and
        // TotalTax 300.00 from this row.
        long payslip = await Host.InsertAsync("INSERT INTO tblPayslip(Emp_Id, Period_Id, PayslipDate, TaxCode, GrossPay, TotalDeduction, NetPay, TaxPaid) VALUES (@e, @p, '2025-04-30', '1257L', 2000, 400, 1600, 300)",
            ("@e", user.EmpId), ("@p", period));
        // Two lines. The payment is 160 hours at 12.5, so 160 × 12.5 = 2000. The deduction has
        // NULL hours and rate, which the report is expected to answer as empty strings.
        await Host.InsertAsync("INSERT INTO tblPayslipLine(PayslipId, LineType, Description, Hours, Rate, Amount) VALUES (@s, 'P', 'Basic pay', 160, 12.5, 2000), (@s, 'D', 'PAYE tax', NULL, NULL, 300)", ("@s", payslip));
        return period;
    }

    [Fact]
    public async Task PersonalDetailsJson_GivesOwnDetailsAndEmergencyContact()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblEmpEmergencyContact(Emp_Id, ContactName, Mobile) VALUES (@e, 'Rita Moss', '07700900123')", user);

        string answer = await CallAsync(client, new { Func = "PersonalDetailsJson" });

        Assert.Contains($"\"EmpId\":\"{user.EmpId}\"", answer);
        // EmpLName is the user name with user capitalised, so user42 gives User42.
        Assert.Contains($"\"EmpLName\":\"{user.UserName.Replace("user", "User")}\"", answer);
        Assert.Contains("\"ContactName\":\"Rita Moss\"", answer);
        Assert.Contains("\"MobileNum\":\"07700900123\"", answer);
        // A new user is expected at branch 1, Head office, and many tests below rely on that.
        Assert.Contains("\"Branch_Id\":\"1\",\"Branch_Name\":\"Head office\"", answer);
    }

    [Fact]
    public async Task WorkDetailsJson_GivesBranchPayrollAndContract()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblEmpPayrollDetail(EmpId, NINumber, AccountNo) VALUES (@e, 'QQ123456C', '31926819')", user);
        await InsertAsync("INSERT INTO tblEmpWorkInfo(Emp_Id, PayrollNo, ContractName, ContractFrom) VALUES (@e, 'PR-77', 'Permanent', '2021-02-01')", user);
        // UPDATE rather than INSERT, because the employee row already exists. The answer gives DOL
        // back day first, as dd-MM-yyyy.
        await InsertAsync("UPDATE tblEmployee SET DOL='2026-03-31' WHERE Id=@e", user);

        string answer = await CallAsync(client, new { Func = "WorkDetailsJson" });

        Assert.Contains("\"Branch_Name\":\"Head office\"", answer);
        Assert.Contains("\"NINo\":\"QQ123456C\"", answer);
        Assert.Contains("\"AccNo\":\"31926819\"", answer);
        Assert.Contains("\"PayrollNo\":\"PR-77\"", answer);
        Assert.Contains("\"ContractStartDate\":\"01-02-2021\"", answer);
        Assert.Contains("\"DOL\":\"31-03-2026\"", answer);
    }

    [Fact]
    public async Task BranchesDetailsJson_ListsMainAndAuxiliaryBranches()
    {
        var (user, client) = await LoginAsync();
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES ('North yard', 'NY')");
        await Host.InsertAsync("INSERT INTO tblEmpMultiBranch(Emp_Id, Branch_Id, FromDate) VALUES (@e, @b, '2024-01-01')", ("@e", user.EmpId), ("@b", branch));

        string answer = await CallAsync(client, new { Func = "BranchesDetailsJson" });

        // The main branch comes with an empty ToDate and MainBranch 1. Its FromDate is the user's
        // join date, which other tests read as DOJ 2020-01-06.
        Assert.Contains("\"BranchName\":\"Head office\",\"FromDate\":\"06-01-2020\",\"ToDate\":\"\",\"MainBranch\":\"1\"", answer);
        Assert.Contains($"\"BranchId\":\"{branch}\",\"BranchCode\":\"NY\",\"BranchName\":\"North yard\",\"FromDate\":\"01-01-2024\"", answer);
    }

    [Fact]
    public async Task EmpimmiDetailsGrp_GivesPassportDetails()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblEmpImmigration(Emp_Id, WorkPermit, PassNo, IssueCountry) VALUES (@e, 1, 'P998877', 'France')", user);

        string answer = await CallAsync(client, new { Func = "EmpimmiDetailsGrp" });

        Assert.Contains("\"WorkPermit\":\"1\"", answer);
        Assert.Contains("\"PassNumber\":\"P998877\"", answer);
        Assert.Contains("\"PassIssueCountry\":\"France\"", answer);
    }

    [Fact]
    public async Task DeviceDetailsJson_GivesDeviceUserAndCard()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblEmpBioDetails(Emp_Id, DUID, RFIDCard, DisplayName) VALUES (@e, 4321, 'RF-55', 'Tess')", user);

        string answer = await CallAsync(client, new { Func = "DeviceDetailsJson" });

        Assert.Contains($"\"EmpId\":\"{user.EmpId}\",\"DuId\":\"4321\",\"RFId\":\"RF-55\"", answer);
        Assert.Contains("\"DisplayName\":\"Tess\"", answer);
    }

    [Fact]
    public async Task TransferDetailsJson_ListsTransfers()
    {
        var (user, client) = await LoginAsync();
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES ('Dock road', 'DR')");
        await Host.InsertAsync("INSERT INTO tblEmpTransfer(Emp_Id, TransferDate, Old_BranchId, New_BranchId, New_DUID, TransferBy) VALUES (@e, '2025-03-01', 1, @b, 77, @u)",
            ("@e", user.EmpId), ("@b", branch), ("@u", user.UserId));
        // This transfer has ApprovedOn set and no New_DUID. Its Status must show the approval date
        // as dd/MM/yyyy, while the first transfer, with no ApprovedOn, shows Pending.
        await Host.InsertAsync("INSERT INTO tblEmpTransfer(Emp_Id, TransferDate, Old_BranchId, New_BranchId, TransferBy, ApprovedOn) VALUES (@e, '2024-07-01', @b, 1, @u, '2024-06-20')",
            ("@e", user.EmpId), ("@b", branch), ("@u", user.UserId));

        string answer = await CallAsync(client, new { Func = "TransferDetailsJson" });

        Assert.Contains("\"TransferDate\":\"01-03-2025\",\"FromBranch\":\"Head office\",\"ToBranch\":\"Dock road\"", answer);
        Assert.Contains($"\"NewDUID\":\"77\",\"TransferBy\":\"{user.UserName}\",\"Status\":\"Pending\"", answer);
        Assert.Contains("\"TransferDate\":\"01-07-2024\",\"FromBranch\":\"Dock road\"", answer);
        Assert.Contains("\"Status\":\"20/06/2024\"", answer);
    }

    [Fact]
    public async Task EmpComplienceDetailsGrp_GivesRightToWorkCheck()
    {
        var (user, client) = await LoginAsync();
        // The id returned here must come back as ComplianceId. The LAS3 and S2CS1 columns are read
        // back as ListAQues3 and Step2Ques1.
        long id = await InsertAsync("INSERT INTO tblEmpCompliance(Emp_Id, DOC, LAS3, S2CS1) VALUES (@e, '2025-01-01', 1, 1)", user);

        string answer = await CallAsync(client, new { Func = "EmpComplienceDetailsGrp" });

        Assert.Contains($"\"ComplianceId\":\"{id}\"", answer);
        Assert.Contains("\"ListAQues3\":\"1\"", answer);
        Assert.Contains("\"Step2Ques1\":\"1\"", answer);
    }

    [Fact]
    public async Task GetEmployees_ListsEmployeesWithTheirBranch()
    {
        var (user, client) = await LoginAsync();

        string answer = await CallAsync(client, new { Func = "GetEmployees" });

        // EmpName is Test User plus the tail of the user name, and EmpCode is E plus the same
        // tail, as Code(user) builds it.
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\",\"EmpName\":\"Test User{user.UserName[4..]}\",\"EmpCode\":\"E{user.UserName[4..]}\",\"BranchId\":\"1\",\"BranchName\":\"Head office\"", answer);
    }

    [Fact]
    public async Task GetJsonBranchName_FindsBranchesByName()
    {
        var (_, client) = await LoginAsync();
        // A random six-hex-digit suffix keeps the name apart from other branches. The search sends
        // the first 8 characters (Quay, a space and three hex digits), and since the answer is
        // compared whole, the test expects this branch alone.
        string name = "Quay " + Guid.NewGuid().ToString("N")[..6];
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES (@n, 'QY')", ("@n", name));

        string answer = await CallAsync(client, new { Func = "GetJsonBranchName", SearchString = name[..8] });

        Assert.Equal($"[{{\"value\":\"{branch}_QY\",\"label\":\"{name}\"}}]", answer);
    }

    [Fact]
    public async Task GetJsonEmpName_FindsEmployeesOfBranchByCode()
    {
        var (user, client) = await LoginAsync();
        string code = "E" + user.UserName[4..];

        // Searches branch 1, the new user's branch, by the full employee code.
        string answer = await CallAsync(client, new { Func = "GetJsonEmpName", SearchString = code, BranchId = 1 });

        Assert.Contains($"{{\"EmpId\":\"{user.EmpId}\",\"EmpCode\":\"{code}\",\"EmpName\":\"Test User{user.UserName[4..]}\"}}", answer);
    }

    [Fact]
    public async Task SaveEmployeeDetails_StoresPersonalDetails()
    {
        var (user, client) = await LoginAsync();
        // CurrentJson is itself a JSON string inside the request and holds only a Personal
        // section. The first name and mobile from it must land in tblEmployee.
        string json = JsonSerializer.Serialize(new { Personal = new { EmpFName = "Ann", EmpMob = "07700900456" } });

        string answer = await CallAsync(client, new { Func = "SaveEmployeeDetails", CurrentJson = json, ModuleId = 1 });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", answer);
        Assert.Equal("Ann", await Host.ScalarAsync("SELECT FirstName FROM tblEmployee WHERE Id=@e", ("@e", user.EmpId)));
        Assert.Equal("07700900456", await Host.ScalarAsync("SELECT Mobile FROM tblEmployee WHERE Id=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task MyRequestJson_ListsOwnRequestsOfAStatus()
    {
        var (user, client) = await LoginAsync();
        // Status 0. The call asks for ReqStatus 1, so this request, and its Beach remark, must not
        // appear.
        await InsertAsync("INSERT INTO tblLeaveRequest(EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, RequestOn) VALUES (@e, 1, '2026-08-03', '2026-08-04', 16, 'Beach', 0, NOW())", user);
        long id = await InsertAsync("INSERT INTO tblLeaveRequest(EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, RequestOn) VALUES (@e, 1, '2026-09-03', '2026-09-03', 8, 'Dentist', 1, NOW())", user);
        // a newer request whose id has a digit more (e.g. 57 then 100)
        await Host.InsertAsync("INSERT INTO tblLeaveRequest(LeaveReqId, EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, RequestOn) VALUES (@i, @e, 1, '2026-10-05', '2026-10-05', 8, 'Clinic', 1, NOW())",
            ("@i", (long)Math.Pow(10, id.ToString().Length)), ("@e", user.EmpId));

        string answer = await CallAsync(client, new { Func = "MyRequestJson", ReqStatus = 1, LRId = 0, Limit = 10, Mode = "First", SearchString = "", OrderCol = "" });

        Assert.Contains($"\"EmpId\":{user.EmpId},", answer);
        // Days 8 is shown as 8 Hours and status 1 as Approved. Leave 1 carries the code HOL.
        Assert.Contains($"\"FromDate\":\"03/09/2026\",\"ToDate\":\"03/09/2026\",\"Days/Hours\":\"8 Hours\",\"Status\":1,\"StrStatus\":\"Approved\",\"LeaveCode\":\"HOL\",\"Remark\":\"Dentist\",\"LeaveRequestId\":\"{id}\"", answer);
        Assert.DoesNotContain("Beach", answer);
        // Clinic must come before Dentist, so the request with the larger id, which also has more
        // digits, is listed first. Ordering the ids as text would reverse this, because "57" sorts
        // after "100" when descending.
        Assert.InRange(answer.IndexOf("Clinic"), 0, answer.IndexOf("Dentist"));
    }

    [Fact]
    public async Task AddLeaveRequest_StoresTheRequest()
    {
        var (user, client) = await LoginAsync();

        string answer = await CallAsync(client, new { Func = "AddLeaveRequest", FromDate = "2027-03-01", ToDate = "2027-03-02", LeaveId = 1, EmpId = user.EmpId, Days = 16, Remark = "Trip", AdminStatus = 0 });

        // The answer is Leave approved even with AdminStatus 0. The stored row must name the user
        // as CreatedBy.
        Assert.Equal("{\"Result\":\"Leave approved.\"}", answer);
        Assert.Equal("Trip", await Host.ScalarAsync("SELECT Remarks FROM tblLeaveRequest WHERE EmpId=@e AND FromDate='2027-03-01' AND Days=16 AND CreatedBy=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task GetMyLeave_GivesOwnHolidayAllowance()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblEmpHolidayHours(EmpId, TotalEarnHour, SpentEarnHour) VALUES (@e, 120, 24)", user);

        string answer = await CallAsync(client, new { Func = "GetMyLeave" });

        Assert.Contains($"\"EmpId\":\"{user.EmpId}\"", answer);
        // Available 96 is TotalEarnHour 120 less SpentEarnHour 24. Leave 1 is named Holiday with
        // code HOL.
        Assert.Contains("\"LeaveId\":\"1\",\"LeaveName\":\"Holiday\",\"LeaveCode\":\"HOL\",\"AllocDay\":\"120\",\"SpentDays\":\"24\",\"Available\":\"96\"", answer);
    }

    [Fact]
    public async Task GetJRLeaveDayHourStatus_GivesTheJobRoleSetting()
    {
        var (user, client) = await LoginAsync();
        long role = await Host.InsertAsync("INSERT INTO tblJobRole(JobRoleName, LeaveDayHour) VALUES ('Driver', 2)");
        await Host.InsertAsync("INSERT INTO tblEmpJobRole(Emp_Id, JobRole_Id) VALUES (@e, @r)", ("@e", user.EmpId), ("@r", role));

        // The job role's LeaveDayHour of 2 comes back as the Result text.
        Assert.Equal("{\"Result\":\"2\",\"ErrorMessage\":\"\"}", await CallAsync(client, new { Func = "getJRLeaveDayHourStatus" }));
    }

    [Fact]
    public async Task GetLeaveSpentAndBookSpent_GivesRequestsOfTheLeaveForTheAccount()
    {
        var (user, client) = await LoginAsync();
        long id = await InsertAsync("INSERT INTO tblLeaveRequest(EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, RequestOn) VALUES (@e, 1, '2026-02-03', '2026-02-04', 16, 'Ski', 1, NOW())", user);

        string answer = await CallAsync(client, new { Func = "GetLeaveSpentAndBookSpent", EmpId = user.EmpId, LeaveId = 1, ModuleId = 1 });

        // Result holds a second JSON document as a string, so its quotes arrive escaped and the
        // assertions match \" sequences. Days 16 is answered as 16.0.
        Assert.StartsWith("{\"Result\":\"{\\\"AccountId\\\":1,", answer);
        Assert.Contains($"{{\\\"FromDate\\\":\\\"03/02/2026\\\",\\\"ToDate\\\":\\\"04/02/2026\\\",\\\"Days/Hour\\\":16.0,\\\"LeaveRequestId\\\":{id},\\\"Note\\\":\\\"Ski\\\"}}", answer);
        // taken leave is spent, leave to come is booked
        Assert.Contains("SpentHoliday\\\":{\\\"Holiday\\\":[{\\\"FromDate\\\":\\\"03/02/2026", answer);
    }

    [Fact]
    public async Task GetMyHolidayHourDetails_GivesAccruedAndSpentHours()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblEmpHolidayHours(EmpId, TotalEarnHour, SpentEarnHour, TotalConEarnHours) VALUES (@e, 120, 24, 56)", user);

        // Result is a JSON string, so it is unwrapped with JsonDocument before the search. Accrued
        // must come from TotalConEarnHours 56, not from TotalEarnHour 120.
        string result = JsonDocument.Parse(await CallAsync(client, new { Func = "GetMyHolidayHourDetails" })).RootElement.GetProperty("Result").GetString();

        Assert.Contains($"\"EmpId\":\"{user.EmpId}\"", result);
        Assert.Contains("\"Accrued\":\"56\",\"Spent\":\"24\"", result);
    }

    [Fact]
    public async Task DeletePenMyRequest_DeletesAPendingRequest()
    {
        var (user, client) = await LoginAsync();
        long id = await InsertAsync("INSERT INTO tblLeaveRequest(EmpId, LeaveId, FromDate, ToDate, Days, Status, RequestOn) VALUES (@e, 1, '2027-05-03', '2027-05-03', 8, 0, NOW())", user);

        string answer = await CallAsync(client, new { Func = "DeletePenMyRequest", LeaveReqId = id });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", answer);
        // The row stays in the table with Status 8 rather than being removed.
        Assert.Equal(8, Convert.ToInt32(await Host.ScalarAsync("SELECT Status FROM tblLeaveRequest WHERE LeaveReqId=@id", ("@id", id))));
    }

    [Fact]
    public async Task GetEmpDetails_GivesPayrollDetailsOfTheEmployee()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "GetEmpDetails", EmpId = user.EmpId });

        // Id and EmpCode belong to the user from this test, and the payroll fields below come from
        // the row PayslipAsync wrote.
        Assert.Contains($"\"Id\":\"{user.EmpId}\",\"EmpCode\":\"{Code(user)}\"", answer);
        Assert.Contains("\"NINO\":\"QQ123456C\"", answer);
        Assert.Contains("\"TaxCode\":\"1257L\"", answer);
        Assert.Contains("\"AccNO\":\"31926819\"", answer);
        Assert.Contains("\"DOB\":\"01-05-1990\"", answer); // born 1 May 1990
    }

    [Fact]
    public async Task GetCompDetails_GivesEmployerOfTheLatestTaxYear()
    {
        var (_, client) = await LoginAsync();
        // Tax year 2090 is later than any other year these tests insert, so this company is the
        // latest. Fields that were never set come back as empty strings in the whole-answer
        // comparison.
        await Host.InsertAsync("INSERT INTO tblPayrollCompDetails(TaxYear, CompanyName, PayeRef, Acc_No) VALUES (2090, 'Acme Ltd', '123/AB456', '55667788')");

        string answer = await CallAsync(client, new { Func = "GetCompDetails" });

        Assert.Equal("{\"CompanyName\":\"Acme Ltd\",\"Address\":\"\",\"PayeRef\":\"123/AB456\",\"AORef\":\"\",\"AccName\":\"\",\"AccNo\":\"55667788\",\"SortCode\":\"\"}", answer);
    }

    [Fact]
    public async Task MyPaySlip_ListsOwnPayslips()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "MyPaySlip" });

        // Compared whole: the one payslip of the seeded period, with its date as dd-MM-yyyy.
        Assert.Equal($"{{\"EmpId\":\"{user.EmpId}\",\"EmpCode\":\"{Code(user)}\",\"PaySlip\":[{{\"PaySlipDate\":\"30-04-2025\"}}]}}", answer);
    }

    [Fact]
    public async Task MyPaySlipDownload_WritesThePayslipPdf()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "MyPaySlipDownload", FromDate = "2025-04-30", EmpCode = Code(user) });

        // The answer names a folder relative to the web root and a file named after the employee
        // code. The file is then read from disk and its text lines checked, with amounts to two
        // decimals.
        Assert.Equal($"{{\"FolderName\":\"Payslip/1\",\"FileName\":\"{Code(user)}.pdf\"}}", answer);
        string pdf = PdfText(WebPath($"Payslip/1/{Code(user)}.pdf"));
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains($"EmpCode: {Code(user)}", pdf);
        Assert.Contains("Description: Basic pay  Hours: 160.00  Rate: 12.50  Amount: 2000.00", pdf);
        Assert.Contains("NetPay: 1600.00", pdf);
    }

    [Fact]
    public async Task MyPaySlipDownload_EmpCodeWithAFolder_WritesIntoThePayslipFolder()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        // The EmpCode carries a ../ prefix. The answer and the file must still be
        // Payslip/1/<code>.pdf, and no file may appear one folder up in the web root.
        string answer = await CallAsync(client, new { Func = "MyPaySlipDownload", FromDate = "2025-04-30", EmpCode = "../" + Code(user) });

        Assert.Equal($"{{\"FolderName\":\"Payslip/1\",\"FileName\":\"{Code(user)}.pdf\"}}", answer);
        Assert.True(File.Exists(WebPath($"Payslip/1/{Code(user)}.pdf")));
        Assert.False(File.Exists(WebPath($"{Code(user)}.pdf")));
    }

    [Fact]
    public async Task MyPayrollPaySlip_Flag1_ListsPayslipsOfTheTaxYear()
    {
        var (user, client) = await LoginAsync();
        long period = await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "MyPayrollPaySlip", Flag = 1, EmpId = user.EmpId, TaxYear = 2025 });

        // Flag 1 lists the payslips of TaxYear 2025 together with their period ids.
        Assert.Contains($"\"PaySlip\":[{{\"PaySlipDate\":\"30-04-2025\",\"PeriodId\":\"{period}\"}}],\"TaxYear\":2025", answer);
        Assert.Contains($"\"EmpCode\":\"{Code(user)}\"", answer);
    }

    [Fact]
    public async Task MyPayrollPaySlip_Flag2_WritesTheP45Pdf()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "MyPayrollPaySlip", Flag = 2, EmpId = user.EmpId });

        // Flags 2 and 3 answer with a FilePath to read, named after the EmpId. The totals come
        // from the single seeded payslip: pay 2000.00 and tax 300.00.
        string path = JsonDocument.Parse(answer).RootElement.GetProperty("FilePath").GetString();
        Assert.EndsWith($"{user.EmpId}.pdf", path);
        string pdf = PdfText(path);
        Assert.Contains("(P45)", pdf);
        Assert.Contains($"EmpCode: {Code(user)}", pdf);
        Assert.Contains("TaxYear: 2025  TotalPay: 2000.00  TotalTax: 300.00", pdf);
    }

    [Fact]
    public async Task MyPayrollPaySlip_Flag3_WritesTheP60Pdf()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "MyPayrollPaySlip", Flag = 3, EmpId = user.EmpId });

        string path = JsonDocument.Parse(answer).RootElement.GetProperty("FilePath").GetString();
        string pdf = PdfText(path);
        Assert.Contains("(P60)", pdf);
        // The P60 header line puts the code, name and NI number together on one line.
        Assert.Contains($"EmpCode: {Code(user)}  EmpName: Test User{user.UserName[4..]}  NINumber: QQ123456C", pdf);
        Assert.Contains("TaxYear: 2025  TotalPay: 2000.00  TotalTax: 300.00", pdf);
    }

    [Fact]
    public async Task MyPayrollPaySlipDownload_WritesThePeriodPayslipPdf()
    {
        var (user, client) = await LoginAsync();
        long period = await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "MyPayrollPaySlipDownload", EmpId = user.EmpId, PeriodId = period });

        string path = JsonDocument.Parse(answer).RootElement.GetProperty("FilePath").GetString();
        // The path ends in folder 1 and EmpId_PeriodId.pdf. For example, employee 42 and period 7
        // give 1/42_7.pdf.
        Assert.EndsWith($"1/{user.EmpId}_{period}.pdf", path);
        string pdf = PdfText(path);
        Assert.Contains($"Payslips of period {period}", pdf);
        Assert.Contains($"EmpCode: {Code(user)}", pdf);
        Assert.Contains("Description: PAYE tax", pdf);
    }

    // another employee's payroll details and payslips: refused to an employee, given to a user whose role has
    // the right on the screen's function and who has access to the employee's branch
    [Fact]
    public async Task PayrollCases_AnotherEmployee_NeedTheRoleRightAndBranchAccess()
    {
        var (_, client) = await LoginAsync();
        var other = await User.NewAsync();
        long period = await PayslipAsync(other);

        // Every request names the other employee. The plain user has no role right, so each one
        // must answer Access Denied and none may carry a file name ending in the other's
        // EmpId.pdf.
        foreach (object request in new object[] {
            new { Func = "GetEmpDetails", EmpId = other.EmpId },
            new { Func = "MyPayrollPaySlip", Flag = 1, EmpId = other.EmpId, TaxYear = 2025 },
            new { Func = "MyPayrollPaySlip", Flag = 2, EmpId = other.EmpId },
            new { Func = "MyPayrollPaySlip", Flag = 3, EmpId = other.EmpId },
            new { Func = "MyPayrollPaySlipDownload", EmpId = other.EmpId, PeriodId = period },
            new { Func = "GeneratePayslipJson", EmpId = other.EmpId },
            new { Func = "GeneratePayslipReport", EmpId = other.EmpId, FromDate = "2025-04-30", DocName = "April" } })
        {
            string answer = await CallAsync(client, request);
            Assert.Contains("Access Denied", answer);
            Assert.DoesNotContain(other.EmpId + ".pdf", answer);
        }

        int role = (int)await Host.InsertAsync("INSERT INTO tblRole(RoleName) VALUES ('Payroll manager')");
        // role * 10 + 8 gives each new role its own module and function id, for example 38 for
        // role 3. Different roles never share a function, so repeated runs do not reuse ids an
        // earlier run inserted.
        int function = role * 10 + 8;
        await Host.InsertAsync($"INSERT INTO tblModule(ModuleId, ModuleName) VALUES ({function}, 'Payroll')");
        await Host.InsertAsync($"INSERT INTO tblFunction(FunctionId, ModuleId, FunctionName) VALUES ({function}, {function}, 'Payslips')");
        // The role gets Access and cView on that function. Adding branch 1 to tblUserBranch then
        // lets the manager reach the other employee, who is at branch 1.
        await Host.InsertAsync($"INSERT INTO tblRoleAcl(Role_Id, FunctionId, Access, cView) VALUES ({role}, {function}, 1, 1)");
        var manager = await User.NewAsync(role);
        await InsertAsync("INSERT INTO tblUserBranch(Emp_Id, Branch_Id) VALUES (@e, 1)", manager);

        // ModuleId and FunctionId name the function whose right is checked. The manager gets the
        // payslip list that the plain user was refused.
        string payslips = await CallAsync(await manager.LoginAsync(), new { Func = "MyPayrollPaySlip", Flag = 1, EmpId = other.EmpId, TaxYear = 2025, ModuleId = function, FunctionId = function });

        Assert.Contains($"\"PaySlip\":[{{\"PaySlipDate\":\"30-04-2025\",\"PeriodId\":\"{period}\"}}]", payslips);
    }

    [Fact]
    public async Task SaveEmpDetails_Payroll_StoresContactAndBankDetails()
    {
        var (user, client) = await LoginAsync();
        // Dob is sent empty, and the stored birth date must stay as it was. Address, email and
        // mobile go to tblEmployee, and the bank fields go to tblEmpPayrollDetail.
        string json = JsonSerializer.Serialize(new
        {
            BasicDetails = new { HomeAddress = "1 Mill Lane", Email = "ann@example.com", Mobile = "07700900789", Dob = "" },
            BankDetails = new { AccNo = "12345678", AccName = "A Smith", SortCode = "11-22-33" },
            PayDetails = new { PayFrequency = 1 }
        });

        Assert.Equal("Success", await CallAsync(client, new { Func = "SaveEmpDetails_Payroll", EmpId = user.EmpId, Json = json }));
        Assert.Equal("1 Mill Lane", await Host.ScalarAsync("SELECT Per_Address FROM tblEmployee WHERE Id=@e AND Mobile='07700900789' AND Email='ann@example.com' AND DOB='1990-05-01'", ("@e", user.EmpId)));
        Assert.Equal("11-22-33", await Host.ScalarAsync("SELECT SortCode FROM tblEmpPayrollDetail WHERE EmpId=@e AND AccountNo='12345678' AND AccountName='A Smith'", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task SaveEmpDetails_Payroll_BankDetailsNotStoredOrAnotherEmployee_AnswersUnSuccess()
    {
        var (user, client) = await LoginAsync();
        var other = await User.NewAsync();
        // an IBAN is longer than the account numbers the bank details hold
        string iban = JsonSerializer.Serialize(new { BasicDetails = new { Mobile = "07700900789" }, BankDetails = new { AccNo = "GB29NWBK60161331926819", SortCode = "60-16-13" }, PayDetails = new { } });
        string json = JsonSerializer.Serialize(new { BasicDetails = new { Mobile = "07700900111" }, BankDetails = new { AccNo = "87654321", SortCode = "11-22-33" }, PayDetails = new { } });

        // Both calls must answer UnSuccess. The first is refused over the IBAN, the second because
        // EmpId names another employee, whose mobile and account rows must stay absent.
        Assert.Equal("UnSuccess", await CallAsync(client, new { Func = "SaveEmpDetails_Payroll", EmpId = user.EmpId, Json = iban }));
        Assert.Equal("UnSuccess", await CallAsync(client, new { Func = "SaveEmpDetails_Payroll", EmpId = other.EmpId, Json = json }));
        Assert.Null(await Host.ScalarAsync("SELECT Id FROM tblEmployee WHERE Id=@e AND Mobile='07700900111'", ("@e", other.EmpId)));
        Assert.Null(await Host.ScalarAsync("SELECT AccountNo FROM tblEmpPayrollDetail WHERE EmpId=@e", ("@e", other.EmpId)));
    }

    [Fact]
    public async Task GeneratePayslipJson_ListsPayslipTotals()
    {
        var (user, client) = await LoginAsync();
        long period = await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "GeneratePayslipJson", EmpId = user.EmpId });

        // Amounts are answered as strings with two decimals.
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\",\"PeriodId\":\"{period}\",\"PayslipDate\":\"30-04-2025\",\"GrossPay\":\"2000.00\",\"TotalDeduction\":\"400.00\",\"NetPay\":\"1600.00\"", answer);
    }

    [Fact]
    public async Task GeneratePayslipReport_GivesPayslipLines()
    {
        var (user, client) = await LoginAsync();
        await PayslipAsync(user);

        string answer = await CallAsync(client, new { Func = "GeneratePayslipReport", EmpId = user.EmpId, FromDate = "2025-04-30", DocName = "April" });

        Assert.Contains($"\"DocName\":\"April\",\"EmpId\":\"{user.EmpId}\",\"EmpCode\":\"{Code(user)}\"", answer);
        // Lines are split by LineType into Payments and Deductions. The deduction's NULL hours and
        // rate come back as empty strings.
        Assert.Contains("\"Payments\":[{\"Description\":\"Basic pay\",\"Hours\":\"160.00\",\"Rate\":\"12.50\",\"Amount\":\"2000.00\"}]", answer);
        Assert.Contains("\"Deductions\":[{\"Description\":\"PAYE tax\",\"Hours\":\"\",\"Rate\":\"\",\"Amount\":\"300.00\"}]", answer);
    }

    [Fact]
    public async Task SaveShiftForAtt_StoresAttendanceOfTheShift()
    {
        var (user, client) = await LoginAsync();
        string shift = JsonSerializer.Serialize(new { Date = "2026-12-01", InTime = "09:00", OutTime = "17:30", BranchId = 1 });

        string answer = await CallAsync(client, new { Func = "SaveShiftForAtt", Shift = shift });

        object id = await Host.ScalarAsync("SELECT AttRegId FROM tblAttendanceRegister WHERE Emp_Id=@e AND Attendance_Date='2026-12-01' AND InTime='2026-12-01 09:00' AND OutTime='2026-12-01 17:30'", ("@e", user.EmpId));
        // Shift is a JSON string. Its date and times must combine into the InTime and OutTime
        // datetimes, and the answer's Result is the AttRegId of the new row.
        Assert.Equal($"{{\"Result\":\"{id}\",\"ErrorMessage\":\"\"}}", answer);
    }

    [Fact]
    public async Task MyAttendance_ListsOwnAttendanceOfThePeriod()
    {
        var (user, client) = await LoginAsync();
        long id = await InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime, OutTime) VALUES (@e, 1, '2026-12-02', '2026-12-02 08:00', '2026-12-02 16:15')", user);

        string answer = await CallAsync(client, new { Func = "MyAttendance", FromDate = "2026-12-01", ToDate = "2026-12-07" });

        // 08:00 to 16:15 is 8 hours 15 minutes, answered as 08:15 both for the row's Hours and for
        // the TotalHours of the period, with AttStatus P.
        Assert.Contains("\"TotalHours\":\"08:15\"", answer);
        Assert.Contains($"{{\"AttRegId\":\"{id}\",\"Date\":\"02-12-2026\",\"InTime\":\"08:00\",\"OutTime\":\"16:15\",\"Hours\":\"08:15\",\"AttStatus\":\"P\"", answer);
    }

    [Fact]
    public async Task GetTotalHours_GivesDailyHoursOfBranchEmployees()
    {
        var (user, client) = await LoginAsync();
        await InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime, OutTime) VALUES (@e, 1, '2026-11-20', '2026-11-20 10:00', '2026-11-20 14:30')", user);

        // Result is a JSON string. EmpId is the one just below the user's, and with Mode Next and
        // Limit 1 the single employee expected on the page is the user.
        string result = JsonDocument.Parse(await CallAsync(client, new { Func = "GetTotalHours", FromDate = "2026-11-20", BranchId = 1, EmpId = user.EmpId - 1, Limit = 1, Mode = "Next" }))
            .RootElement.GetProperty("Result").GetString();

        Assert.Contains("\"Date\":\"20-11-2026\"", result);
        Assert.Contains($"{{\"EmpId\":\"{user.EmpId}\",\"EmpCode\":\"{Code(user)}\"", result);
        // 10:00 to 14:30 gives Hours 04:30.
        Assert.Contains("\"InTime\":\"10:00\",\"OutTime\":\"14:30\",\"Hours\":\"04:30\",\"AttStatus\":\"P\"", result);
    }

    [Fact]
    public async Task LateEarlyAttendance_ApprovesTheAttendance()
    {
        var (user, client) = await LoginAsync();
        long id = await InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime, OutTime) VALUES (@e, 1, '2026-12-03', '2026-12-03 09:40', '2026-12-03 17:00')", user);

        string answer = await CallAsync(client, new { Func = "LateEarlyAttendance", EmpId = user.EmpId, AttRegId = id, Status = 1 });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", answer);
        // Approving with Status 1 must set ApproveStatus 1 and record the caller as ApprovedBy.
        // Here the caller is the employee itself.
        Assert.Equal(user.EmpId, Convert.ToInt32(await Host.ScalarAsync("SELECT ApprovedBy FROM tblAttendanceRegister WHERE AttRegId=@id AND ApproveStatus=1", ("@id", id))));
    }

    [Fact]
    public async Task ProcessQrAttendanceData_TwoScansMakeAnInOutPairAtTheQrBranch()
    {
        var (user, client) = await LoginAsync();
        string key = "QR" + user.EmpId;
        // The branch's QrHashKey is what a scan sends as Hashkey, and building it from EmpId keeps
        // it unique to this user.
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code, QrHashKey) VALUES ('Canal site', 'CS', @k)", ("@k", key));
        await Host.InsertAsync("INSERT INTO tblEmpMultiBranch(Emp_Id, Branch_Id) VALUES (@e, @b)", ("@e", user.EmpId), ("@b", branch));
        // The device id EmpId + 100000 gives each test user a DUID of its own.
        await InsertAsync("INSERT INTO tblEmpBioDetails(Emp_Id, DUID) VALUES (@e, @e + 100000)", user);
        // Today's date, because the first answer's Timestamp is compared against DateTime.Now.
        string day = DateTime.Now.ToString("yyyy-MM-dd");

        string first = await CallAsync(client, new { Func = "ProcessQrAttendanceData", EmpId = user.EmpId, Hashkey = key, cTimeStamp = day + " 07:05:00", Logitude = "-0.12", Latitude = "51.50" });
        string second = await CallAsync(client, new { Func = "ProcessQrAttendanceData", EmpId = user.EmpId, Hashkey = key, cTimeStamp = day + " 15:35:00", Logitude = "-0.12", Latitude = "51.50" });

        // On success the answer carries Result 1, the branch name in ErrorMessage, and the scan
        // time as dd-MM-yyyy HH:mm.
        Assert.Equal($"{{\"Result\":\"1\",\"ErrorMessage\":\"Canal site\",\"Timestamp\":\"{DateTime.Now:dd-MM-yyyy} 07:05\"}}", first);
        Assert.Contains("15:35", second);
        // The two scans must form one row. 425 minutes after midnight is 07:05 (7 × 60 + 5) and
        // 935 is 15:35 (15 × 60 + 35).
        Assert.Equal(1L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblAttendanceRegister WHERE Emp_Id=@e AND Branch_Id=@b AND InTime=@d + INTERVAL 425 MINUTE AND OutTime=@d + INTERVAL 935 MINUTE",
            ("@e", user.EmpId), ("@b", branch), ("@d", day)));
        // The raw scan is also kept, with its coordinates and IOMode QR.
        Assert.Equal("51.50", await Host.ScalarAsync("SELECT Latitude FROM tblQRRawAttend WHERE EmpId=@e AND IOMode='QR' LIMIT 1", ("@e", user.EmpId)));
    }

    // a 24-hour QR branch the user works at (punches pair across midnight); the scans of the user at it
    static async Task<long> QrScansAsync(User user, HttpClient client, params string[] scans)
    {
        string key = "QR" + user.EmpId;
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code, QrHashKey) VALUES ('Canal site', 'CS', @k)", ("@k", key));
        // The Branch_Operation row with v24Hours 1 lets an in and an out on different days pair
        // into one row.
        await Host.InsertAsync("INSERT INTO Branch_Operation(BranchId, v24Hours) VALUES (@b, 1)", ("@b", branch));
        await Host.InsertAsync("INSERT INTO tblEmpMultiBranch(Emp_Id, Branch_Id) VALUES (@e, @b)", ("@e", user.EmpId), ("@b", branch));
        await InsertAsync("INSERT INTO tblEmpBioDetails(Emp_Id, DUID) VALUES (@e, @e + 100000)", user);
        // Each scan must be accepted with Result 1 before the caller counts rows.
        foreach (string scan in scans)
            Assert.StartsWith("{\"Result\":\"1\"", await CallAsync(client, new { Func = "ProcessQrAttendanceData", EmpId = user.EmpId, Hashkey = key, cTimeStamp = scan }));
        return branch;
    }

    /// <summary>
    /// &lt;=&gt; is MariaDB's null-safe equality. Passing null for outTime, sent as DBNull.Value,
    /// therefore counts rows whose OutTime is NULL, which = would never match.
    /// </summary>
    static async Task<long> AttRowsAsync(User user, long branch, string inTime, string outTime) =>
        (long)await Host.ScalarAsync("SELECT COUNT(*) FROM tblAttendanceRegister WHERE Emp_Id=@e AND Branch_Id=@b AND InTime=@i AND OutTime <=> @o",
            ("@e", user.EmpId), ("@b", branch), ("@i", inTime), ("@o", (object)outTime ?? DBNull.Value));

    [Fact]
    public async Task ProcessQrAttendanceData_AfterANightShiftAtA24HourBranchTheNextScanStartsAPair()
    {
        var (user, client) = await LoginAsync();
        long branch = await QrScansAsync(user, client, "2026-11-12 22:00:00", "2026-11-13 06:00:00", "2026-11-13 18:00:00");

        // 22:00 and 06:00 the next morning pair into one row across midnight. The 18:00 scan then
        // opens a new row with no OutTime, two rows in all.
        Assert.Equal(1L, await AttRowsAsync(user, branch, "2026-11-12 22:00", "2026-11-13 06:00"));
        Assert.Equal(1L, await AttRowsAsync(user, branch, "2026-11-13 18:00", null));
        Assert.Equal(2L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblAttendanceRegister WHERE Emp_Id=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task ProcessQrAttendanceData_UnknownQrCode_StoresNothing()
    {
        var (user, client) = await LoginAsync();

        string answer = await CallAsync(client, new { Func = "ProcessQrAttendanceData", EmpId = user.EmpId, Hashkey = "no-such-key", cTimeStamp = "2026-12-01 09:00:00" });

        // An unknown Hashkey answers Result 0 with an empty Timestamp, and no raw scan is stored.
        Assert.Equal("{\"Result\":\"0\",\"ErrorMessage\":\"QrCode is invalid\",\"Timestamp\":\"\"}", answer);
        Assert.Equal(0L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblQRRawAttend WHERE EmpId=@e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task EmpLastQrCodeScan_GivesTheLastScanOfToday()
    {
        var (user, client) = await LoginAsync();
        string day = DateTime.Now.ToString("yyyy-MM-dd");
        await InsertAsync($"INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime) VALUES (@e, 1, '{day}', '{day} 06:50')", user);

        string answer = await CallAsync(client, new { Func = "EmpLastQrCodeScan", EmpId = user.EmpId });

        // Today's last in time, 06:50, comes back with the branch name in ErrorMessage. The key is
        // TimeStamp with a capital S, unlike the Timestamp of ProcessQrAttendanceData.
        Assert.Equal($"{{\"Result\":\"1\",\"ErrorMessage\":\"Head office\",\"TimeStamp\":\"{DateTime.Now:dd-MM-yyyy} 06:50\"}}", answer);
    }

    // the user moved to a branch of its own, with 4h30 worked on 17-11-2026 (shift-less) and 6h on 18-11-2026 on a shift with a 30 minute break
    static async Task<(long branch, string name)> BranchWeekAsync(User user)
    {
        string name = "Mill " + Guid.NewGuid().ToString("N")[..6];
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES (@n, 'ML')", ("@n", name));
        await Host.InsertAsync("UPDATE tblEmployee SET Branch_Id=@b WHERE Id=@e", ("@b", branch), ("@e", user.EmpId));
        long shift = await Host.InsertAsync("INSERT INTO tblShift(ShiftName, StartTime, EndTime, BreakMinutes) VALUES ('Early', '1900-01-01 08:00', '1900-01-01 14:00', 30)");
        await Host.InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime, OutTime) VALUES (@e, @b, '2026-11-17', '2026-11-17 09:00', '2026-11-17 13:30')",
            ("@e", user.EmpId), ("@b", branch));
        // 6 hours on the shift less its 30 minute break makes 05:30. Added to the 04:30 of the day
        // without a shift, the week totals 10:00.
        await Host.InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, Shift_Id, InTime, OutTime) VALUES (@e, @b, '2026-11-18', @s, '2026-11-18 08:00', '2026-11-18 14:00')",
            ("@e", user.EmpId), ("@b", branch), ("@s", shift));
        return (branch, name);
    }

    [Fact]
    public async Task GetBranchAttendance_GivesTheBranchHoursOfTheWeek()
    {
        var (user, client) = await LoginAsync();
        var (branch, name) = await BranchWeekAsync(user);

        // BranchId 0 with SearchString set to the branch's unique name narrows the list to this
        // one branch, and the whole answer is compared.
        string answer = await CallAsync(client, new { Func = "GetBranchAttendance", FromDate = "2026-11-16", ToDate = "2026-11-22", BranchId = 0, Limit = 10, Mode = "First", SearchString = name, OrderCol = "", IsFirst = 1 });

        Assert.Equal($"{{\"FromDate\":\"16-11-2026\",\"ToDate\":\"22-11-2026\",\"Branch\":[{{\"BranchId\":\"{branch}\",\"BranchCode\":\"ML\",\"BranchName\":\"{name}\",\"DeptId\":\"0\",\"DeptName\":\"\",\"TotalHour\":\"10:00\"}}]}}", answer);
    }

    [Fact]
    public async Task GetEmpAttJson_GivesTheEmployeeHoursDayByDay()
    {
        var (user, client) = await LoginAsync();
        var (branch, name) = await BranchWeekAsync(user);

        string answer = await CallAsync(client, new { Func = "GetEmpAttJson", FromDate = "2026-11-16", ToDate = "2026-11-22", BranchId = branch, EmpId = user.EmpId, Limit = 10, Mode = "First", SearchString = "", OrderCol = "", IsFirst = 1 });

        Assert.StartsWith($"{{\"FromDate\":\"16-11-2026\",\"ToDate\":\"22-11-2026\",\"BranchId\":\"{branch}\",\"BranchCode\":\"ML\",\"BranchName\":\"{name}\",\"Employee\":[{{\"EmpId\":\"{user.EmpId}\"", answer);
        Assert.Contains("{\"Date\":\"17-11-2026\",\"Day\":\"Tuesday\",\"AttStatus\":\"P\",\"Hours\":\"04:30\"}", answer);
        Assert.Contains("{\"Date\":\"18-11-2026\",\"Day\":\"Wednesday\",\"AttStatus\":\"P\",\"Hours\":\"05:30\"}", answer);
        Assert.EndsWith("\"TotalHour\":\"10:00\"}]}", answer);

        // A second employee of the same branch. Searching for Other with Limit 1 must give that
        // employee and not the user.
        long other = await Host.InsertAsync("INSERT INTO tblEmployee(Emp_Code, FirstName, LastName, Branch_Id, DOJ) VALUES ('X1', 'Other', 'Cook', @b, '2020-01-06')", ("@b", branch));
        answer = await CallAsync(client, new { Func = "GetEmpAttJson", FromDate = "2026-11-16", ToDate = "2026-11-22", BranchId = branch, EmpId = 0, Limit = 1, Mode = "First", SearchString = "Other", OrderCol = "", IsFirst = 1 });

        Assert.Contains($"\"Employee\":[{{\"EmpId\":\"{other}\"", answer);
        Assert.DoesNotContain($"\"EmpId\":\"{user.EmpId}\"", answer);
    }

    // the user moved to a branch of its own as a cook (12.00 an hour), on the early shift (08:00-16:00, 30 minute break) of 08-12-2026,
    // worked 08:10-16:00 with a 30 minute break taken
    static async Task<long> ShiftDayAsync(User user)
    {
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES ('Quay kitchen', 'QK')");
        await Host.InsertAsync("UPDATE tblEmployee SET Branch_Id=@b WHERE Id=@e", ("@b", branch), ("@e", user.EmpId));
        long role = await Host.InsertAsync("INSERT INTO tblJobRole(JobRoleName) VALUES ('Cook')");
        // Pay rate 12 on the default job role, so the costs below are hours × 12.
        await Host.InsertAsync("INSERT INTO tblEmpJobRole(Emp_Id, JobRole_Id, PayRate) VALUES (@e, @r, 12)", ("@e", user.EmpId), ("@r", role));
        // An 8-hour shift with a 30 minute break: 07:30 scheduled, which costs 90.00 at 12 an
        // hour.
        long shift = await Host.InsertAsync("INSERT INTO tblShift(ShiftName, StartTime, EndTime, BreakMinutes) VALUES ('Early', '1900-01-01 08:00', '1900-01-01 16:00', 30)");
        await Host.InsertAsync("INSERT INTO tblEmpShift(EmpId, ShiftDate, ShiftId, JobRoleId, BranchId) VALUES (@e, '2026-12-08', @s, @r, @b)",
            ("@e", user.EmpId), ("@s", shift), ("@r", role), ("@b", branch));
        // Worked 08:10 to 16:00, which is 7 hours 50 minutes, or 07:20 once the 30 minute break
        // recorded next is taken off.
        long att = await Host.InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, Shift_Id, InTime, OutTime) VALUES (@e, @b, '2026-12-08', @s, '2026-12-08 08:10', '2026-12-08 16:00')",
            ("@e", user.EmpId), ("@b", branch), ("@s", shift));
        await Host.InsertAsync("INSERT INTO tblBreakRecord(AttRegId, BreakOut, BreakIn) VALUES (@a, '2026-12-08 12:00', '2026-12-08 12:30')", ("@a", att));
        return branch;
    }

    [Fact]
    public async Task MySchedule_GivesTheWeekScheduleOfTheBranch()
    {
        long role = await Host.InsertAsync("INSERT INTO tblRole(RoleName) VALUES ('Scheduler')");
        // INSERT IGNORE because module and function 0 are shared across runs, and a row already
        // there is left as it is.
        await Host.InsertAsync("INSERT IGNORE INTO tblModule(ModuleId, ModuleName) VALUES (0, 'Schedule')");
        await Host.InsertAsync("INSERT IGNORE INTO tblFunction(FunctionId, ModuleId, FunctionName) VALUES (0, 0, 'My schedule')");
        await Host.InsertAsync("INSERT INTO tblRoleAcl(Role_Id, FunctionId, Access) VALUES (@r, 0, 1)", ("@r", role));
        var user = await User.NewAsync((int)role);
        var client = await user.LoginAsync();
        long branch = await ShiftDayAsync(user);
        await InsertAsync($"INSERT INTO tblUserBranch(Emp_Id, Branch_Id) VALUES (@e, {branch})", user);

        // OffSet is set to the user's EmpId. ModuleId 0 is the function the role has access to.
        string answer = await CallAsync(client, new { Func = "MySchedule", IsFirst = 1, FromDate = "2026-12-08", OffSet = user.EmpId, ModuleId = 0 });

        // Scheduled time is 8 hours less the 30 minute break, 07:30, and 7.5 × 12 = 90.00.
        Assert.Contains("\"Scheduled\":{\"Hours\":\"07:30\",\"Cost\":\"90.00\"", answer);
        Assert.Contains($"\"EmpId\":\"{user.EmpId}\"", answer);
        Assert.Contains("\"Date\":\"08-12-2026\",\"DisplayDate600\":\"08-12-2026\",\"EmpDayStatus\":\"6\",\"Shift\":[{", answer);
        Assert.Contains($"\"Branch\":{{\"BranchId\":\"{branch}\",\"BranchName\":\"Quay kitchen\",\"BranchCode\":\"QK\"}}", answer);
    }

    [Fact]
    public async Task EmpDailyWeeklyAttendanceJson_GivesTheDayHoursOfTheBranchEmployees()
    {
        var (user, client) = await LoginAsync();
        long branch = await ShiftDayAsync(user);

        string answer = await CallAsync(client, new { Func = "EmpDailyWeeklyAttendanceJson", FromDate = "2026-12-08", ToDate = "2026-12-08", BranchId = branch, EmpId = 0, LastRecId = 0, Limit = 10, Mode = "First", AttMOde = "DMA" });

        Assert.StartsWith("{\"FromDate\":\"08-12-2026\",\"ToDate\":\"08-12-2026\",", answer);
        // TotalHour 07:20 is the 7 hours 50 worked less the 30 minute break. RecId is expected to
        // equal EmpId.
        Assert.EndsWith($"\"Branch\":[{{\"EmpId\":\"{user.EmpId}\",\"EmpCode\":\"{Code(user)}\",\"RecId\":\"{user.EmpId}\"," +
            $"\"EmpName\":\"Test {user.UserName.Replace("user", "User")}\",\"EmpBranchId\":\"{branch}\",\"BranchName\":\"Quay kitchen\",\"BranchCode\":\"QK\",\"DeptID\":\"\",\"DeptName\":\"\"," +
            "\"DOJ\":\"2020-01-06\",\"TotalHour\":\"07:20\",\"WeekDetails\":[{\"Date\":\"08-12-2026\",\"Day\":\"Tuesday\",\"Hours\":\"07:20\"}]}]}", answer);
    }

    [Fact]
    public async Task GetSchForAtt_GivesTheShiftsOfTheDayWithTheirCost()
    {
        var (user, client) = await LoginAsync();
        long branch = await ShiftDayAsync(user);

        string answer = await CallAsync(client, new { Func = "GetSchForAtt", FromDate = "2026-12-08", EmpId = user.EmpId, EmpName = "", BranchId = branch });

        Assert.StartsWith($"{{\"StartDate\":\"08-12-2026\",\"SLock\":\"0\",\"EmpId\":\"{user.EmpId}\"", answer);
        // DayHours and DayCost use the full shift with no break taken off: 8 hours × 12 = 96.00.
        Assert.Contains("\"ShiftJobRoleName\":\"Cook\",\"ShiftPayRate\":\"12\",\"In\":\"08:00\",\"Out\":\"16:00\"}],\"DayHours\":\"08:00\",\"DayCost\":\"96.00\"", answer);
        Assert.Contains($"\"BranchId\":\"{branch}\",\"BranchName\":\"Quay kitchen\"", answer);
    }

    [Fact]
    public async Task GetSchForAtt_ShiftOfASecondJobRoleOrOverridden_CostsTheShift()
    {
        var (user, client) = await LoginAsync();
        long branch = await ShiftDayAsync(user);
        long waiter = await Host.InsertAsync("INSERT INTO tblJobRole(JobRoleName) VALUES ('Waiter')");
        // A second job role, not the default, at 10 an hour. Moving the shift onto it must cost 8
        // × 10 = 80.00.
        await Host.InsertAsync("INSERT INTO tblEmpJobRole(Emp_Id, JobRole_Id, PayRate, IsDefault) VALUES (@e, @r, 10, 0)", ("@e", user.EmpId), ("@r", waiter));
        await Host.InsertAsync("UPDATE tblEmpShift SET JobRoleId=@r WHERE EmpId=@e", ("@e", user.EmpId), ("@r", waiter));
        var request = new { Func = "GetSchForAtt", FromDate = "2026-12-08", EmpId = user.EmpId, EmpName = "", BranchId = branch };

        string answer = await CallAsync(client, request);

        Assert.Contains("\"ShiftJobRoleName\":\"Waiter\",\"ShiftPayRate\":\"10\",\"In\":\"08:00\",\"Out\":\"16:00\"}],\"DayHours\":\"08:00\",\"DayCost\":\"80.00\"", answer);

        // With OverrideStatus 1 the role fields drop out of the shift entry and the cost goes back
        // to 96.00, which is 8 hours at the default rate of 12.
        await Host.InsertAsync("UPDATE tblEmpShift SET OverrideStatus=1 WHERE EmpId=@e", ("@e", user.EmpId));
        answer = await CallAsync(client, request);

        Assert.Contains("\"Shift\":[{\"PlusDay\":\"0\",\"OverrideStatus\":\"1\",\"In\":\"08:00\",\"Out\":\"16:00\"}],\"DayHours\":\"08:00\",\"DayCost\":\"96.00\"", answer);
    }

    [Fact]
    public async Task GetSchForAtt_TakesTheJobRolesNewestFirst()
    {
        var (user, client) = await LoginAsync();
        long branch = await ShiftDayAsync(user);
        // a waiter too, from 05-01-2026: newer than the cook (from 06-01-2020), though "05/01/2026" sorts before "06/01/2020" as text
        long role = await Host.InsertAsync("INSERT INTO tblJobRole(JobRoleName, IgnoreBreak) VALUES ('Waiter', 1)");
        await Host.InsertAsync("INSERT INTO tblEmpJobRole(Emp_Id, JobRole_Id, PayRate, IsDefault, FromDate) VALUES (@e, @r, 11, 0, '2026-01-05')", ("@e", user.EmpId), ("@r", role));

        // The waiter's IgnoreBreak is 1, so a 1 in the footer would mean the waiter came last in
        // the list.
        string answer = await CallAsync(client, new { Func = "GetSchForAtt", FromDate = "2026-12-08", EmpId = user.EmpId, EmpName = "", BranchId = branch });

        // the footer keeps the last job role of the list, newest first: the cook
        Assert.Contains("\"CostExcludeState\":\"0\",\"IgnoreBreak\":\"0\"", answer);
    }

    [Fact]
    public async Task DailyAdjustmentToatlHours_GivesTheWeekTimeRecordsOfTheEmployee()
    {
        var (user, client) = await LoginAsync();
        long branch = await ShiftDayAsync(user);
        // Locks the branch for the shift day only. That day must answer Disable 1 and the day
        // before Disable 0.
        await Host.InsertAsync("INSERT INTO tblAttendanceLock(Branch_Id, FromDate, ToDate) VALUES (@b, '2026-12-08', '2026-12-08')", ("@b", branch));

        string answer = await CallAsync(client, new { Func = "DailyAdjustmentToatlHours", FromDate = "2026-12-07", ToDate = "2026-12-13", BranchId = branch, EmpId = user.EmpId, Limit = 10, Mode = "First", AttMOde = "WMA" });

        Assert.Contains($"\"Employee\":{{\"EmpId\":\"{user.EmpId}\"", answer);
        Assert.Contains("\"Disable\":\"0\",\"DisplayDate\":\"07-12-2026\"", answer);
        Assert.Contains("\"Disable\":\"1\",\"DisplayDate\":\"08-12-2026\",\"DayName\":\"Tuesday\"", answer);
        // LateEarlyStatus 1 on the day worked from 08:10 on a shift that starts at 08:00.
        Assert.Contains("\"status\":\"P\",\"LateEarlyStatus\":\"1\"", answer);
        // EmpHour is the raw 08:10 to 16:00, which is 07:50. The rounded hour takes the 30 minute
        // break off, giving 07:20.
        Assert.Contains("\"EmpHour\":\"07:50\",\"EmpRoundedHour\":\"07:20\",\"EmpRoundedBreakHour\":\"00:30\"", answer);
        Assert.Contains("\"JobRoleName\":\"Cook\",\"Transfer\":\"\",\"AuxBranch\":\"\",\"IN\":{\"TS\":\"08:10\"", answer);
        // The next day has neither a shift nor attendance, so it answers status WO, zero hours and
        // an empty TimeRecord list.
        Assert.Contains("\"DisplayDate\":\"09-12-2026\",\"DayName\":\"Wednesday\",\"ATRId\":\"0\",\"status\":\"WO\",\"LateEarlyStatus\":\"0\",\"Comments\":\"\",\"EmpHour\":\"00:00\",\"EmpBreakHr\":\"00:00\",\"TimeRecord\":[]", answer);
    }

    [Fact]
    public async Task DailyAdjustmentToatlHours_NextDayPunchesOfATimeRecordStayOffTheShiftEntries()
    {
        var (user, client) = await LoginAsync();
        long shift = await Host.InsertAsync("INSERT INTO tblShift(ShiftName, StartTime, EndTime) VALUES ('Day', '1900-01-01 08:00', '1900-01-01 12:00')");
        // 03-11: a shift worked 08:00-12:00 and a time record of 00:30-04:00 the next day; 05-11: only such a time record
        await InsertAsync($"INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, Shift_Id, InTime, OutTime) VALUES (@e, 1, '2026-11-03', {shift}, '2026-11-03 08:00', '2026-11-03 12:00')", user);
        await InsertAsync("INSERT INTO tblAttendanceRegister(Emp_Id, Branch_Id, Attendance_Date, InTime, OutTime) VALUES (@e, 1, '2026-11-03', '2026-11-04 00:30', '2026-11-04 04:00'), " +
            "(@e, 1, '2026-11-05', '2026-11-06 00:30', '2026-11-06 04:00')", user);

        string answer = await CallAsync(client, new { Func = "DailyAdjustmentToatlHours", FromDate = "2026-11-02", ToDate = "2026-11-08", BranchId = 1, EmpId = user.EmpId, Limit = 10, Mode = "First", AttMOde = "WMA" });

        // The time record from after midnight shows its in time with PD 1 and the date it fell on.
        // The shift's own entry keeps 08:00-12:00 with PD 0, and the day that has only such a
        // record gets an empty shift entry.
        Assert.Contains("\"IN\":{\"TS\":\"00:30\",\"PD\":\"1\",\"PDDate\":\"04-11-2026\"}", answer);
        Assert.Contains("\"IN\":{\"TS\":\"08:00\",\"PDDate\":\"\",\"PD\":\"0\"},\"OUT\":{\"TS\":\"12:00\",\"PDDate\":\"\",\"PD\":\"0\"}", answer);
        Assert.Contains("\"IN\":{\"TS\":\"\",\"PDDate\":\"\",\"PD\":\"0\"},\"OUT\":{\"TS\":\"\",\"PDDate\":\"\",\"PD\":\"0\"}", answer);
    }

    [Fact]
    public async Task DailyAdjustmentToatlHours_DayModeGivesEachEmployeeOfTheBranch()
    {
        var (user, client) = await LoginAsync();
        long branch = await ShiftDayAsync(user);
        long other = await Host.InsertAsync("INSERT INTO tblEmployee(Emp_Code, FirstName, LastName, Branch_Id, DOJ) VALUES ('X2', 'Other', 'Cook', @b, '2020-01-06')", ("@b", branch));

        // DMA mode over one day with EmpId 0 must list every employee of the branch, here both of
        // them.
        string answer = await CallAsync(client, new { Func = "DailyAdjustmentToatlHours", FromDate = "2026-12-08", ToDate = "2026-12-08", BranchId = branch, EmpId = 0, Limit = 10, Mode = "First", AttMOde = "DMA" });

        Assert.Contains($"\"Employee\":{{\"EmpId\":\"{user.EmpId}\"", answer);
        Assert.Contains($"\"Employee\":{{\"EmpId\":\"{other}\"", answer);
    }

    [Fact]
    public async Task MyRecord_WithoutSession_AnswersInvalidSession()
    {
        using var client = Host.NewClient();

        // A client that never logged in gets the plain text Invalid Session.
        Assert.Equal("Invalid Session", await CallAsync(client, new { Func = "PersonalDetailsJson" }));
        // an account id that is not a number: the error, encrypted
        Assert.Contains("format", await App.CallAsync(client, "wcfEmployee.svc/MyRecord", new { Func = "PersonalDetailsJson" }, new { AccountId = "A1" }));
    }

    [Fact]
    public async Task MyRecord_FuncTheServiceLacks_AnswersEmpty()
    {
        var (_, client) = await LoginAsync();

        // A Func the service does not know answers an empty body.
        Assert.Equal("", await CallAsync(client, new { Func = "NoSuchFunc" }));
    }
}
