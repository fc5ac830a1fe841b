using System.Net;
using System.Text;
using MySqlConnector;
using Xunit;

// One program serves every test: the classes run one after another (shared settings, no races on its locks).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaldaLia.Tests;

// What every test shares: the started program's address, its database and its working folder.
public static class Host
{
    /// <summary>
    /// GALDALIA_PORT_OFFSET shifts both ports so a second copy of the program and its database can
    /// run beside the first. Unset means 0, and a non-numeric value makes int.Parse throw when the
    /// class is first used.
    /// </summary>
    static readonly int Offset = int.Parse(Environment.GetEnvironmentVariable("GALDALIA_PORT_OFFSET") ?? "0");
    /// <summary>
    /// With offset 3 the program is on port 8083 and MySQL on 3310.
    /// </summary>
    public static readonly string BaseUrl = $"http://127.0.0.1:{8080 + Offset}/";
    public static readonly string Db = $"Server=127.0.0.1;Port={3307 + Offset};User ID=root;Password=;Database=galdalia;AllowUserVariables=true";

    public static readonly string RunDir = Path.Combine(FindRoot(), "run");
    // the application root the program runs from (a second copy runs from its own copy in run/web)
    public static readonly string WebDir = Offset == 0 ? Path.Combine(FindRoot(), "web") : Path.Combine(RunDir, "web");

    static string FindRoot()
    {
        // Walks up from the test output folder to the project folder. If no parent holds
        // GaldaLia.csproj, dir turns null and the loop throws.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "GaldaLia.csproj"))) dir = dir.Parent;
        return dir.FullName;
    }

    /// <summary>
    /// Each client has its own cookie jar, so a login on one never carries over to another.
    /// </summary>
    public static HttpClient NewClient() =>
        new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };

    public static async Task<long> InsertAsync(string sql, params (string, object)[] args)
    {
        await using var con = new MySqlConnection(Db);
        await con.OpenAsync();
        // Each call opens its own connection, so LAST_INSERT_ID() sees only this sql's inserts. It
        // gives the id of its last insert, or 0 when nothing was inserted (an UPDATE, or an
        // ignored INSERT IGNORE).
        var cmd = new MySqlCommand(sql + "; SELECT LAST_INSERT_ID();", con);
        foreach (var (n, v) in args) cmd.Parameters.AddWithValue(n, v);
        return Convert.ToInt64(await cmd.ExecuteScalarAsync());
    }

    public static async Task<object> ScalarAsync(string sql, params (string, object)[] args)
    {
        await using var con = new MySqlConnection(Db);
        await con.OpenAsync();
        var cmd = new MySqlCommand(sql, con);
        foreach (var (n, v) in args) cmd.Parameters.AddWithValue(n, v);
        return await cmd.ExecuteScalarAsync();
    }
}

// How the app talks to the dispatchers: AES-128-CBC (key = IV = the Web.config key) over base64, in {"encryptedJson": ...}.
public static class App
{
    static readonly byte[] Key = Encoding.UTF8.GetBytes("GaldaLiaKey2026!");

    public static string Encrypt(string plain)
    {
        using var aes = System.Security.Cryptography.Aes.Create();
        // Aes.Create defaults to CBC with PKCS7 padding. The 16 key bytes make this AES-128, and
        // the same bytes serve as the IV.
        aes.Key = Key; aes.IV = Key;
        var bytes = Encoding.UTF8.GetBytes(plain);
        return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
    }

    public static string Decrypt(string cipher)
    {
        using var aes = System.Security.Cryptography.Aes.Create();
        aes.Key = Key; aes.IV = Key;
        var bytes = Convert.FromBase64String(cipher);
        return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
    }

    // Posts a DTO as JSON and returns the JSON string the operation answers (still encrypted for dispatchers).
    public static async Task<string> PostAsync(HttpClient client, string path, object dto)
    {
        var res = await client.PostAsync(path, new StringContent(System.Text.Json.JsonSerializer.Serialize(dto), Encoding.UTF8, "application/json"));
        var text = await res.Content.ReadAsStringAsync();
        Assert.True(res.IsSuccessStatusCode, path + ": " + text);
        // The operation's body is itself a JSON string, so one Deserialize<string> unwraps it.
        return System.Text.Json.JsonSerializer.Deserialize<string>(text);
    }

    // Calls a dispatcher operation with an encrypted request and returns its decrypted answer.
    public static async Task<string> CallAsync(HttpClient client, string path, object request, object dtoFields = null)
    {
        var dto = new Dictionary<string, object>();
        if (dtoFields != null)
            foreach (var p in dtoFields.GetType().GetProperties()) dto[p.Name] = p.GetValue(dtoFields);
        // Set after the copied fields, so it wins over a dtoFields property of the same name.
        dto["encryptedJson"] = Encrypt(System.Text.Json.JsonSerializer.Serialize(request));
        return Decrypt(await PostAsync(client, path, dto));
    }
}

// A user of account 1 with an employee record, made fresh for a test; LoginAsync opens its session.
public record User(int EmpId, int UserId, string UserName, string Password, int Pin, int RoleId)
{
    /// <summary>
    /// Each process starts its names at its own thousand. Pid 4321 gives 321000, so its first user
    /// is user321001 with code E321001.
    /// </summary>
    static int next = Environment.ProcessId % 1000 * 1000;

    public static async Task<User> NewAsync(int roleId = 1)
    {
        int n = Interlocked.Increment(ref next);
        await Host.InsertAsync("INSERT IGNORE INTO tblAccount(AccountId, AccountName) VALUES (1, 'Test account')");
        await Host.InsertAsync("INSERT IGNORE INTO tblBranch(Id, Branch_Name, Branch_Code) VALUES (1, 'Head office', 'HO')");
        long empId = await Host.InsertAsync("INSERT INTO tblEmployee(Emp_Code, FirstName, LastName, Branch_Id, DOB, DOJ, Email) VALUES (@c, 'Test', @l, 1, '1990-05-01', '2020-01-06', 'test@example.com')",
            ("@c", "E" + n), ("@l", "User" + n));
        string password = "pw" + n;
        // The password is stored as base64 of its SHA-256 digest. The PIN is the fixed 1234 that
        // the record returns and LoginAsync sends.
        long userId = await Host.InsertAsync("INSERT INTO tblUser(AccountId, UserName, Password, Emp_Id, Role_Id, Pin) VALUES (1, @u, TO_BASE64(UNHEX(SHA2(@p, 256))), @e, @r, 1234)",
            ("@u", "user" + n), ("@p", password), ("@e", empId), ("@r", roleId));
        return new User((int)empId, (int)userId, "user" + n, password, 1234, roleId);
    }

    // Logs in with the PIN the way the app does; the session cookie stays on the client.
    public async Task<HttpClient> LoginAsync()
    {
        var client = Host.NewClient();
        await App.CallAsync(client, "wcfLogin.svc/Login",
            new { Func = "CheckUserMPinValid", AccountId = 1, UserId = EmpId.ToString(), Pin = Pin.ToString(), RoleId = RoleId });
        return client;
    }
}
