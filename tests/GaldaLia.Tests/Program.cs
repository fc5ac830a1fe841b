using System.Net;
using System.Text;
using MySqlConnector;

namespace GaldaLia.Tests;

// What every test shares: the started program's address, its database and its working folder.
public static class Host
{
    static readonly int Offset = int.Parse(Environment.GetEnvironmentVariable("GALDALIA_PORT_OFFSET") ?? "0");
    public static readonly string BaseUrl = $"http://127.0.0.1:{8080 + Offset}/";
    public static readonly string Db = $"Server=127.0.0.1;Port={3307 + Offset};User ID=root;Password=;Database=galdalia;AllowUserVariables=true";

    public static readonly string RunDir = Path.Combine(FindRoot(), "run");

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "GaldaLia.csproj"))) dir = dir.Parent;
        return dir.FullName;
    }

    public static HttpClient NewClient() =>
        new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(BaseUrl) };

    public static async Task<long> InsertAsync(string sql, params (string, object)[] args)
    {
        await using var con = new MySqlConnection(Db);
        await con.OpenAsync();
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
