/*
 * Drives the login web service over HTTP against a test database, one scenario per test. Each test
 * builds its own users, roles and menus through Host, then calls operations and checks both the
 * answers and the rows written. Requests go two ways: Login sends a Func-named request to the
 * Login dispatcher through App.CallAsync, while Op and PostRawAsync post a DTO straight to a named
 * operation. Several scenarios depend on call order on one client: a CheckLogin, a right pin or a
 * CheckUserPass comes first, so later calls on that same client act for that user.
 */
using System.Text.Json;
using Xunit;

namespace GaldaLia.Tests;

public class LoginTests
{
    /// <summary>
    /// Sends request to the dispatcher at wcfLogin.svc/Login through App.CallAsync; the Func
    /// property of the anonymous object names the operation run there.
    /// </summary>
    static Task<string> Login(HttpClient client, object request) => App.CallAsync(client, "wcfLogin.svc/Login", request);

    /// <summary>
    /// Posts dto to the operation named op under wcfLogin.svc through App.PostAsync, for the
    /// operations that are called directly rather than through the Func dispatcher.
    /// </summary>
    static Task<string> Op(HttpClient client, string op, object dto) => App.PostAsync(client, "wcfLogin.svc/" + op, dto);

    /// <summary>
    /// Parses an answer and returns its root element, so a test can read fields such as Result with
    /// GetProperty.
    /// </summary>
    static JsonElement Json(string text) => JsonDocument.Parse(text).RootElement;

    // A role with one menu: module "Leave" holding the functions "Holiday" and "Payslip"; returns the role id.
    static async Task<int> RoleWithMenuAsync()
    {
        // The module and function ids are derived from the new role id, so each role gets its own
        // block of ten ids. Role 7 gives module 70 with functions 71 and 72, and
        // CheckUserMPinValid adds ids up to 76 in the same block.
        int role = (int)await Host.InsertAsync("INSERT INTO tblRole(RoleName) VALUES ('Menu role')");
        int module = role * 10;
        await Host.InsertAsync($"INSERT INTO tblModule(ModuleId, ModuleName) VALUES ({module}, 'Leave')");
        await Host.InsertAsync($"INSERT INTO tblFunction(FunctionId, ModuleId, FunctionName) VALUES ({module + 1}, {module}, 'Holiday'), ({module + 2}, {module}, 'Payslip')");
        // Both functions get an ACL row with Access 1 for the role, and the menu and tab lookups
        // in the tests below find them through it.
        await Host.InsertAsync($"INSERT INTO tblRoleAcl(Role_Id, FunctionId, Access) VALUES ({role}, {module + 1}, 1), ({role}, {module + 2}, 1)");
        return role;
    }

    static async Task<object> UserColumn(User user, string column) =>
        await Host.ScalarAsync($"SELECT {column} FROM tblUser WHERE Emp_Id = @e", ("@e", user.EmpId));

    [Fact]
    public async Task CheckLogin_RightAndWrongPassword()
    {
        var user = await User.NewAsync();
        using var client = Host.NewClient();
        // A right password on account 1 answers Result 1, a RoleId of the form EmpId_RoleId and
        // the employee name. It also writes exactly one tblLoginLog row for this fresh employee.
        var ok = Json(await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = user.Password }));
        Assert.Equal("1", ok.GetProperty("Result").GetString());
        Assert.Equal($"{user.EmpId}_{user.RoleId}", ok.GetProperty("RoleId").GetString());
        Assert.Equal("Test " + user.UserName.Replace("user", "User"), ok.GetProperty("EmpName").GetString());
        Assert.Equal(1L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblLoginLog WHERE Emp_Id = @e", ("@e", user.EmpId)));

        // Result 2 means a wrong password on a known account; Result 3 comes back when AccountId
        // 999 names no account, even with the right password.
        var wrong = Json(await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = "wrong" }));
        Assert.Equal("2", wrong.GetProperty("Result").GetString());
        var noAccount = Json(await Login(client, new { Func = "CheckLogin", AccountId = 999, UserName = user.UserName, Password = user.Password }));
        Assert.Equal("3", noAccount.GetProperty("Result").GetString());
    }

    [Fact]
    public async Task ForgetPassword_ThenFirstLoginReset()
    {
        var user = await User.NewAsync();
        using var client = Host.NewClient();
        // ForgetPassword answers True, sets Forgot_flag to 1 and logs one row whose MailBody
        // carries the temporary password.
        var forgot = Json(await Login(client, new { Func = "ForgetPassword", AccountId = 1, UserName = user.UserName, IpAddress = "10.1.1.1" }));
        Assert.Equal("True", forgot.GetProperty("Result").GetString());
        Assert.Equal(1, Convert.ToInt32(await UserColumn(user, "Forgot_flag")));
        Assert.Equal(1L, await Host.ScalarAsync("SELECT COUNT(*) FROM tblForgetPasswordLog WHERE Emp_Id = @e", ("@e", user.EmpId)));
        // the app logs in with the mailed temporary password (Result 4), then sets a new one
        string temp = ((string)await Host.ScalarAsync("SELECT MailBody FROM tblForgetPasswordLog WHERE Emp_Id = @e", ("@e", user.EmpId))).Split(' ').Last();
        // The temporary password is taken as the last space-separated word of MailBody, and
        // logging in with it answers 4 instead of 1.
        Assert.Equal("4", Json(await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = temp })).GetProperty("Result").GetString());

        // FirstLoginReset runs on the same client right after the temporary login, for the user's
        // own id. The new password then logs in with Result 1.
        var reset = Json(await Login(client, new { Func = "FirstLoginReset", AccountId = 1, UserId = user.EmpId.ToString(), Password = "new-secret" }));
        Assert.Equal("True", reset.GetProperty("Result").GetString());
        var login = Json(await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = "new-secret" }));
        Assert.Equal("1", login.GetProperty("Result").GetString());
    }

    [Fact]
    public async Task FirstLoginReset_OfAnotherUser_Refused()
    {
        var user = await User.NewAsync();
        var other = await User.NewAsync();
        using var client = Host.NewClient();
        // The client is logged in as user, so the reset aimed at other's id is refused. Other's
        // original password still answers Result 1.
        await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = user.Password });
        var reset = Json(await Login(client, new { Func = "FirstLoginReset", AccountId = 1, UserId = other.EmpId.ToString(), Password = "taken" }));
        Assert.Equal("False", reset.GetProperty("Result").GetString());
        var login = Json(await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = other.UserName, Password = other.Password }));
        Assert.Equal("1", login.GetProperty("Result").GetString());
    }

    [Fact]
    public async Task PinCases_AddCheckUpdate()
    {
        var user = await User.NewAsync();
        // Clearing Pin first makes CheckPinGeneraete start at False; ScalarAsync is used here only
        // to run the UPDATE.
        await Host.ScalarAsync("UPDATE tblUser SET Pin = NULL WHERE Emp_Id = @e", ("@e", user.EmpId));
        using var client = Host.NewClient();
        // pin defaults to 0 for the check calls, which carry no pin; every request names this
        // user's own id.
        object Request(string func, int pin = 0) => new { Func = func, AccountId = 1, UserId = user.EmpId.ToString(), Pin = pin.ToString() };
        // The CheckLogin on this client comes first, so the pin calls below act for the logged-in
        // user.
        await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = user.Password });

        Assert.Equal("False", Json(await Login(client, Request("CheckPinGeneraete"))).GetProperty("Result").GetString());
        // AddUserMPin stores 4321, after which CheckPinGeneraete turns True; UpdateMPin then
        // replaces the pin with 8765.
        Assert.Equal("True", Json(await Login(client, Request("AddUserMPin", 4321))).GetProperty("Result").GetString());
        Assert.Equal(4321, Convert.ToInt32(await UserColumn(user, "Pin")));
        Assert.Equal("True", Json(await Login(client, Request("CheckPinGeneraete"))).GetProperty("Result").GetString());
        Assert.Equal("True", Json(await Login(client, Request("UpdateMPin", 8765))).GetProperty("Result").GetString());
        Assert.Equal(8765, Convert.ToInt32(await UserColumn(user, "Pin")));
    }

    [Fact]
    public async Task UpdateMPin_And_AddUserMPin_OfAnotherUser_Refused()
    {
        var other = await User.NewAsync();
        // The client belongs to a second new user, while every request below names other's id.
        using var client = await (await User.NewAsync()).LoginAsync();
        object Request(string func) => new { Func = func, AccountId = 1, UserId = other.EmpId.ToString(), Pin = "8765" };
        Assert.Equal("False", Json(await Login(client, Request("UpdateMPin"))).GetProperty("Result").GetString());
        Assert.Equal("False", Json(await Login(client, Request("AddUserMPin"))).GetProperty("Result").GetString());
        // Both refusals leave other's pin at 1234, the pin each new test user starts with here;
        // CheckUserMPinValid accepts the same pin.
        Assert.Equal(1234, Convert.ToInt32(await UserColumn(other, "Pin")));
    }

    [Fact]
    public async Task CheckUserMPinValid_RightPinGivesMenuAndSession_WrongPinRefused()
    {
        int role = await RoleWithMenuAsync();
        // module 32 ("Rota", with the group "Shifts") and a module "Payroll" too: the menu puts module 32 second
        await Host.InsertAsync("INSERT IGNORE INTO tblModule(ModuleId, ModuleName) VALUES (32, 'Rota')");
        // Shifts hangs under module 32 through ParentModuleId, so it shows up as a group of that
        // module. Payroll has no parent and becomes a top-level module. Each gets one function
        // with Access 1 for the role.
        await Host.InsertAsync($"INSERT INTO tblModule(ModuleId, ModuleName, ParentModuleId) VALUES ({role * 10 + 3}, 'Shifts', 32), ({role * 10 + 5}, 'Payroll', NULL)");
        await Host.InsertAsync($"INSERT INTO tblFunction(FunctionId, ModuleId, FunctionName) VALUES ({role * 10 + 4}, {role * 10 + 3}, 'Shift'), ({role * 10 + 6}, {role * 10 + 5}, 'Pay')");
        await Host.InsertAsync($"INSERT INTO tblRoleAcl(Role_Id, FunctionId, Access) VALUES ({role}, {role * 10 + 4}, 1), ({role}, {role * 10 + 6}, 1)");
        var user = await User.NewAsync(role);
        using var client = Host.NewClient();
        // No CheckLogin is made on this client. A wrong pin answers only the ErrorMessage 'Invalid
        // Pin..', and the right pin 1234 by itself answers the menu.
        var wrong = Json(await Login(client, new { Func = "CheckUserMPinValid", AccountId = 1, UserId = user.EmpId.ToString(), Pin = "1111", RoleId = role }));
        Assert.Equal("Invalid Pin..", wrong.GetProperty("ErrorMessage").GetString());

        string menu = await Login(client, new { Func = "CheckUserMPinValid", AccountId = 1, UserId = user.EmpId.ToString(), Pin = "1234", RoleId = role });
        Assert.Contains($"\"ModuleId\":\"{role * 10}\"", menu);
        Assert.Contains("\"ModuleName\":\"Leave\"", menu);
        var modules = Json(menu).GetProperty("Modules");
        // For role 7 the expected order is 70, 32, 75, with Shifts as the first group of the
        // second entry.
        Assert.Equal(new[] { $"{role * 10}", "32", $"{role * 10 + 5}" }, modules.EnumerateArray().Select(m => m.GetProperty("ModuleId").GetString()));
        Assert.Equal("Shifts", modules[1].GetProperty("Groups")[0].GetProperty("GroupName").GetString());

        // the session now holds the role: GetFunctionIdForTab finds the role's functions by name
        var tab = Json(await Login(client, new { Func = "GetFunctionIdForTab", FunctionArr = "[\"Holiday\",\"Payslip\"]", ModuleId = role * 10 }));
        // The ids that are found are joined with an underscore, so role 7 gives 71_72.
        Assert.Equal($"{role * 10 + 1}_{role * 10 + 2}", tab.GetProperty("FunctionId").GetString());
    }

    [Fact]
    public async Task GetFunctionIdForTab_WithoutSession_FindsNothing()
    {
        int role = await RoleWithMenuAsync();
        using var client = Host.NewClient();
        // This client had no prior pin or finger check, so even function names the role owns
        // answer Result False.
        var tab = Json(await Login(client, new { Func = "GetFunctionIdForTab", FunctionArr = "[\"Holiday\"]", ModuleId = role * 10 }));
        Assert.Equal("False", tab.GetProperty("Result").GetString());
    }

    [Fact]
    public async Task CheckUserFinger_GivesMenuAndSession()
    {
        int role = await RoleWithMenuAsync();
        var user = await User.NewAsync(role);
        using var client = Host.NewClient();
        // CheckUserFinger needs the CheckLogin before it on the same client. Its answer holds the
        // menu, and a single name in FunctionArr then yields a single id with no underscore.
        await Login(client, new { Func = "CheckLogin", AccountId = 1, UserName = user.UserName, Password = user.Password });
        string menu = await Login(client, new { Func = "CheckUserFinger", AccountId = 1, UserId = user.EmpId.ToString(), RoleId = role });
        Assert.Contains("\"ModuleName\":\"Leave\"", menu);
        var tab = Json(await Login(client, new { Func = "GetFunctionIdForTab", FunctionArr = "[\"Payslip\"]", ModuleId = role * 10 }));
        Assert.Equal($"{role * 10 + 2}", tab.GetProperty("FunctionId").GetString());
    }

    [Fact]
    public async Task CheckUserFinger_WithoutLogin_Refused()
    {
        int role = await RoleWithMenuAsync();
        var user = await User.NewAsync(role);
        using var client = Host.NewClient();
        // Without a CheckLogin first, the finger check answers False and sets up nothing, so the
        // tab lookup afterwards also answers False.
        var finger = Json(await Login(client, new { Func = "CheckUserFinger", AccountId = 1, UserId = user.EmpId.ToString(), RoleId = role }));
        Assert.Equal("False", finger.GetProperty("Result").GetString());
        var tab = Json(await Login(client, new { Func = "GetFunctionIdForTab", FunctionArr = "[\"Payslip\"]", ModuleId = role * 10 }));
        Assert.Equal("False", tab.GetProperty("Result").GetString());
    }

    [Fact]
    public async Task Login_UndecryptableRequest_AnswersTheError()
    {
        using var client = Host.NewClient();
        // Op posts a body whose encryptedJson is plain text. The answer is decrypted with
        // App.Decrypt and names the failing step, DecryptCipherText.
        string answer = App.Decrypt(await Op(client, "Login", new { encryptedJson = "not a cipher text" }));
        Assert.Contains("DecryptCipherText", answer);
    }

    [Fact]
    public async Task CheckUserPass_RightAndWrongPassword()
    {
        var user = await User.NewAsync();
        using var client = Host.NewClient();
        // CheckUserPass answers a bare string rather than JSON with a Result field: EmpId_RoleId
        // on success and 2 on a wrong password. AccountId goes as a string in these direct DTOs.
        Assert.Equal($"{user.EmpId}_{user.RoleId}", await Op(client, "CheckUserPass", new { AccountId = "1", UserId = user.UserName, Password = user.Password }));
        Assert.Equal("2", await Op(client, "CheckUserPass", new { AccountId = "1", UserId = user.UserName, Password = "wrong" }));
    }

    [Fact]
    public async Task GetModuleJson_And_GetFunctionJson_ListTheRolesMenu()
    {
        int role = await RoleWithMenuAsync();
        using var client = Host.NewClient();
        // These are only Contains checks: the module list must mention the module name and its id,
        // and the function list for that module must name both functions.
        string modules = await Op(client, "GetModuleJson", new { AccountId = "1", RoleId = role.ToString() });
        Assert.Contains("Leave", modules);
        Assert.Contains((role * 10).ToString(), modules);
        string functions = await Op(client, "GetFunctionJson", new { AccountId = "1", RoleId = role.ToString(), ModuleId = (role * 10).ToString() });
        Assert.Contains("Holiday", functions);
        Assert.Contains("Payslip", functions);
    }

    [Fact]
    public async Task GetUserBranchJson_ListsTheUsersBranches()
    {
        var user = await User.NewAsync();
        // The branch is tied to the user by a tblUserBranch row, and its name must appear in the
        // answer.
        long branch = await Host.InsertAsync("INSERT INTO tblBranch(Branch_Name, Branch_Code) VALUES ('Harbour', 'HB')");
        await Host.InsertAsync("INSERT INTO tblUserBranch(Emp_Id, Branch_Id) VALUES (@e, @b)", ("@e", user.EmpId), ("@b", branch));
        using var client = Host.NewClient();
        string branches = await Op(client, "GetUserBranchJson", new { AccountId = "1", UserId = user.EmpId.ToString() });
        Assert.Contains("Harbour", branches);
    }

    [Fact]
    public async Task ForgetPasswordReset_SetsTemporaryPassword()
    {
        var user = await User.NewAsync();
        using var client = Host.NewClient();
        // PostRawAsync is used because this operation answers a bare JSON true; the reset also
        // sets Forgot_flag, as ForgetPassword does.
        Assert.Equal("true", await PostRawAsync(client, "ForgetPasswordReset", new { AccountId = "1", Username = user.UserName, vIpAdd = "10.2.2.2" }));
        Assert.Equal(1, Convert.ToInt32(await UserColumn(user, "Forgot_flag")));
    }

    [Fact]
    public async Task CheckAccId_KnownAndUnknownAccount()
    {
        // A user is created first, so account 1 is checked with data present; account 999 must
        // answer false.
        await User.NewAsync();
        using var client = Host.NewClient();
        Assert.Equal("true", await PostRawAsync(client, "CheckAccId", new { AccountId = "1" }));
        Assert.Equal("false", await PostRawAsync(client, "CheckAccId", new { AccountId = "999" }));
    }

    [Fact]
    public async Task AddLoginLogs_StoresTheAddress()
    {
        var user = await User.NewAsync();
        using var client = Host.NewClient();
        Assert.Equal("true", await PostRawAsync(client, "AddLoginLogs", new { AccountId = "1", UserId = user.EmpId.ToString(), vIpAdd = "10.3.3.3" }));
        // The fresh employee never logged in, so the only tblLoginLog row is the one just added,
        // and the scalar query reads its address.
        Assert.Equal("10.3.3.3", await Host.ScalarAsync("SELECT IpAddress FROM tblLoginLog WHERE Emp_Id = @e", ("@e", user.EmpId)));
    }

    [Fact]
    public async Task GetUserRoleAndIDFromCode_GivesEmployeeAndRole()
    {
        var user = await User.NewAsync();
        // Reads the employee code the new user was created with. GetUserRoleAndIDFromCode answers
        // EmpId_RoleId for that code and 2 for an unknown one.
        string code = (string)await Host.ScalarAsync("SELECT Emp_Code FROM tblEmployee WHERE Id = @e", ("@e", user.EmpId));
        using var client = Host.NewClient();
        Assert.Equal($"{user.EmpId}_{user.RoleId}", await Op(client, "GetUserRoleAndIDFromCode", new { AccountId = "1", Username = code }));
        Assert.Equal("2", await Op(client, "GetUserRoleAndIDFromCode", new { AccountId = "1", Username = "no-such-code" }));
    }

    [Fact]
    public async Task PinOperations_AddCheckValidateUpdate()
    {
        var user = await User.NewAsync();
        await Host.ScalarAsync("UPDATE tblUser SET Pin = NULL WHERE Emp_Id = @e", ("@e", user.EmpId));
        using var client = Host.NewClient();
        object Dto(int pin = 0) => new { AccountId = "1", UserId = user.EmpId.ToString(), Pin = pin.ToString() };
        // CheckUserPass runs on the same client before the pin calls; it is the direct-operation
        // counterpart of the CheckLogin in PinCases_AddCheckUpdate.
        await Op(client, "CheckUserPass", new { AccountId = "1", UserId = user.UserName, Password = user.Password });

        // The sequence is: no pin (false), add 2468, pin present (true), right pin true, wrong pin
        // false, then update to 1357.
        Assert.Equal("false", await PostRawAsync(client, "CheckPinGenerated", Dto()));
        Assert.Equal("true", await PostRawAsync(client, "AddUserPin", Dto(2468)));
        Assert.Equal("true", await PostRawAsync(client, "CheckPinGenerated", Dto()));
        Assert.Equal("true", await PostRawAsync(client, "CheckUserPinValid", Dto(2468)));
        Assert.Equal("false", await PostRawAsync(client, "CheckUserPinValid", Dto(1357)));
        Assert.Equal("true", await PostRawAsync(client, "UpdatePin", Dto(1357)));
        Assert.Equal(1357, Convert.ToInt32(await UserColumn(user, "Pin")));

        var other = await User.NewAsync();
        // Pin calls for a different employee on this client answer false and leave that employee's
        // pin at 1234.
        Assert.Equal("false", await PostRawAsync(client, "UpdatePin", new { AccountId = "1", UserId = other.EmpId.ToString(), Pin = "1357" }));
        Assert.Equal("false", await PostRawAsync(client, "AddUserPin", new { AccountId = "1", UserId = other.EmpId.ToString(), Pin = "1357" }));
        Assert.Equal(1234, Convert.ToInt32(await UserColumn(other, "Pin")));
    }

    // The bool operations answer a bare JSON true/false.
    static async Task<string> PostRawAsync(HttpClient client, string op, object dto)
    {
        // Serialises dto to a UTF-8 JSON body and returns the response text as is, whatever the
        // status code, so callers compare it with true or false directly.
        var res = await client.PostAsync("wcfLogin.svc/" + op, new StringContent(JsonSerializer.Serialize(dto), System.Text.Encoding.UTF8, "application/json"));
        return await res.Content.ReadAsStringAsync();
    }
}
