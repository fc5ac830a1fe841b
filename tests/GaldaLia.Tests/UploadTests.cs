/*
 * Tests the three upload operations of the expense-document service. Each test posts a raw body as
 * application/octet-stream without logging in. It then checks the answer text, the file written
 * under the run folder, and the FileName column of the item's row. Body builds the app's own part
 * layout, while the Theory sends the standard layouts. Other cases cover two parts in one body,
 * accented names, names carrying a client folder, and a body with no delimiter line. Each test
 * inserts its own row and puts the row id in its file names, so files and rows from different
 * tests never share a name.
 */
using System.Text;
using Xunit;

namespace GaldaLia.Tests;

public class UploadTests
{
    /// <summary>
    /// Opens each part. With "--" appended it closes the body.
    /// </summary>
    const string Delimiter = "--GaldaLiaPart";

    // A body the way the app sends it and MyParser reads it: the delimiter on the first line,
    // lower-case headers, the file name in name="...", content-disposition last.
    static byte[] Body(params (string name, string content)[] files)
    {
        // Each part is the delimiter, a line break, the two headers, a blank line, then the
        // content and a line break.
        var sb = new StringBuilder();
        foreach (var (name, content) in files)
            sb.Append(Delimiter).Append("\r\ncontent-type: image/png\r\ncontent-disposition: form-data; name=\"")
              .Append(name).Append("\"\r\n\r\n").Append(content).Append("\r\n");
        sb.Append(Delimiter).Append("--\r\n");
        // Encoded as UTF-8, accented characters take more bytes than characters. The accented-name
        // test depends on the parts still being cut at the right byte positions.
        return Encoding.UTF8.GetBytes(sb.ToString());
    }

    static async Task<string> PostAsync(string op, byte[] body)
    {
        // A fresh client without a session; these operations answer without a login.
        using var client = Host.NewClient();
        var content = new ByteArrayContent(body);
        // Sent as octet-stream, not multipart, so the server reads the raw bytes itself.
        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
        var res = await client.PostAsync("wcfUploadExpDoc.svc/" + op, content);
        var text = await res.Content.ReadAsStringAsync();
        Assert.True(res.IsSuccessStatusCode, text);
        return text;
    }

    /// <summary>
    /// Builds where the program writes a file: its storage path joined to the run folder, then the
    /// account, employee and file name. The slash placement in folder differs per operation and
    /// must match the path that operation builds.
    /// </summary>
    static string Stored(string folder, int accountId, int empId, string name) =>
        Path.Combine(Host.RunDir, "C:\\tmo\\SYSTARAS\\" + folder, accountId.ToString(), empId.ToString(), name);

    [Fact]
    public async Task UploadExpDoc_WritesFileAndStoresNameOnItem()
    {
        // Both inserts run in one command, and LAST_INSERT_ID returns the id of the item row.
        long id = await Host.InsertAsync("INSERT INTO tblExpense(EmpId) VALUES (0); INSERT INTO tblExpItemDetails(ExpId, ItemName, Amount) VALUES (LAST_INSERT_ID(), 'Taxi', 12.5)");
        string answer = await PostAsync($"UploadExpDoc?UserId=1&EmpId=7&AccountId=1&ExpItemDetId={id}", Body(($"taxi{id}.png", "taxi receipt")));

        Assert.Contains("\"Success\":\"1\"", answer);
        // The answer holds the file's address, built from the account and employee ids with
        // doubled slashes.
        Assert.Contains($"https://sys1.files.example/Expense//1//7//taxi{id}.png", answer);
        Assert.Equal("taxi receipt", File.ReadAllText(Stored("\\Expense", 1, 7, $"taxi{id}.png")));
        Assert.Equal($"taxi{id}.png", await Host.ScalarAsync("SELECT FileName FROM tblExpItemDetails WHERE ExpItemDetId=@id", ("@id", id)));
    }

    // Parts as standard clients write them: a field name and the file's name in filename=, headers in either case and order.
    [Theory]
    [InlineData("content-type: image/png\r\ncontent-disposition: form-data; name=\"file\"; filename=\"{0}\"")]
    [InlineData("Content-Disposition: form-data; name=\"file\"; filename=\"{0}\"\r\nContent-Type: image/png")]
    public async Task UploadExpDoc_PartWithFilename_StoresFilename(string headers)
    {
        long id = await Host.InsertAsync("INSERT INTO tblExpense(EmpId) VALUES (0); INSERT INTO tblExpItemDetails(ExpId, ItemName) VALUES (LAST_INSERT_ID(), 'Taxi')");
        // Here the file's name is in filename= and the field name is "file".
        string name = $"bus{id}.png", body = $"{Delimiter}\r\n{string.Format(headers, name)}\r\n\r\nbus ticket\r\n{Delimiter}--\r\n";
        string answer = await PostAsync($"UploadExpDoc?UserId=1&EmpId=7&AccountId=1&ExpItemDetId={id}", Encoding.UTF8.GetBytes(body));

        // The stored name is the filename= value, not the field name.
        Assert.Contains($"Expense//1//7//{name}\"", answer);
        Assert.Equal("bus ticket", File.ReadAllText(Stored("\\Expense", 1, 7, name)));
        Assert.Equal(name, await Host.ScalarAsync("SELECT FileName FROM tblExpItemDetails WHERE ExpItemDetId=@id", ("@id", id)));
    }

    [Fact]
    public async Task UploadFuelDoc_TwoFilesInOneBody_WritesBoth()
    {
        long id = await Host.InsertAsync("INSERT INTO tblFuel(Amount) VALUES (40)");
        string answer = await PostAsync($"UploadFuelDoc?UserId=1&EmpId=8&AccountId=1&FuelId={id}",
            Body(($"pump{id}.png", "first"), ($"mile{id}.png", "second file")));

        Assert.Contains($"Fuel//1//8//pump{id}.png", answer);
        Assert.Contains($"Fuel//1//8//mile{id}.png", answer);
        Assert.Equal("first", File.ReadAllText(Stored("Fuel\\", 1, 8, $"pump{id}.png")));
        Assert.Equal("second file", File.ReadAllText(Stored("Fuel\\", 1, 8, $"mile{id}.png")));
        // With two parts, the row keeps the second file's name.
        Assert.Equal($"mile{id}.png", await Host.ScalarAsync("SELECT FileName FROM tblFuel WHERE FuelId=@id", ("@id", id)));
    }

    [Fact]
    public async Task UploadFuelDoc_AccentedNameBeforeAPart_CutsBothFilesRight()
    {
        long id = await Host.InsertAsync("INSERT INTO tblFuel(Amount) VALUES (40)");
        await PostAsync($"UploadFuelDoc?UserId=1&EmpId=8&AccountId=1&FuelId={id}", Body(($"reçu{id}.png", "first"), ($"péage{id}.png", "second file")));

        // Both contents must come back whole, which shows the first part ended and the second
        // began at the right place.
        Assert.Equal("first", File.ReadAllText(Stored("Fuel\\", 1, 8, $"reçu{id}.png")));
        Assert.Equal("second file", File.ReadAllText(Stored("Fuel\\", 1, 8, $"péage{id}.png")));
    }

    [Fact]
    public async Task UploadCrediCardDoc_WritesFileAndStoresNameOnCard()
    {
        long id = await Host.InsertAsync("INSERT INTO tblCreditCard(CardNo) VALUES ('4111')");
        string answer = await PostAsync($"UploadCrediCardDoc?UserId=1&EmpId=9&AccountId=1&CreditCard={id}", Body(($"card{id}.png", "statement")));

        Assert.Contains($"CreditCard//1//9//card{id}.png", answer);
        Assert.Equal("statement", File.ReadAllText(Stored("CreditCard\\", 1, 9, $"card{id}.png")));
        Assert.Equal($"card{id}.png", await Host.ScalarAsync("SELECT FileName FROM tblCreditCard WHERE CreditCardId=@id", ("@id", id)));
    }

    [Fact]
    public async Task Uploads_NameWithClientFolder_WriteFileInEmployeeFolder()
    {
        long item = await Host.InsertAsync("INSERT INTO tblExpense(EmpId) VALUES (0); INSERT INTO tblExpItemDetails(ExpId, ItemName) VALUES (LAST_INSERT_ID(), 'Taxi')");
        long fuel = await Host.InsertAsync("INSERT INTO tblFuel(Amount) VALUES (40)");
        long card = await Host.InsertAsync("INSERT INTO tblCreditCard(CardNo) VALUES ('4111')");
        // The names carry a client-side folder, and only the last segment is used for the file.
        await PostAsync($"UploadExpDoc?UserId=1&EmpId=7&AccountId=1&ExpItemDetId={item}", Body(($"/sdcard/DCIM/taxi{item}.png", "taxi")));
        await PostAsync($"UploadFuelDoc?UserId=1&EmpId=8&AccountId=1&FuelId={fuel}", Body(($"/sdcard/DCIM/pump{fuel}.png", "pump")));
        await PostAsync($"UploadCrediCardDoc?UserId=1&EmpId=9&AccountId=1&CreditCard={card}", Body(($"/sdcard/DCIM/card{card}.png", "card")));

        Assert.Equal("taxi", File.ReadAllText(Stored("\\Expense", 1, 7, $"taxi{item}.png")));
        Assert.Equal("pump", File.ReadAllText(Stored("Fuel\\", 1, 8, $"pump{fuel}.png")));
        Assert.Equal("card", File.ReadAllText(Stored("CreditCard\\", 1, 9, $"card{card}.png")));
        // The stored name has the folder stripped as well.
        Assert.Equal($"taxi{item}.png", await Host.ScalarAsync("SELECT FileName FROM tblExpItemDetails WHERE ExpItemDetId=@id", ("@id", item)));
    }

    [Fact]
    public async Task UploadExpDoc_BodyWithoutDelimiterLine_StoresNothing()
    {
        long id = await Host.InsertAsync("INSERT INTO tblExpense(EmpId) VALUES (0); INSERT INTO tblExpItemDetails(ExpId, ItemName) VALUES (LAST_INSERT_ID(), 'Hotel')");
        string answer = await PostAsync($"UploadExpDoc?UserId=1&EmpId=7&AccountId=1&ExpItemDetId={id}", Encoding.UTF8.GetBytes("no delimiter line here"));

        Assert.DoesNotContain("Success", answer);
        // FileName stays NULL, so no name was stored for a body the parser could not split.
        Assert.Equal(DBNull.Value, await Host.ScalarAsync("SELECT FileName FROM tblExpItemDetails WHERE ExpItemDetId=@id", ("@id", id)));
    }
}
