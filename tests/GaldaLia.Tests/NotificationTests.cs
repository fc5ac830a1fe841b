/*
 * Tests the notification service two ways. CallAsync goes through the GetNotification dispatcher
 * with a logged-in client, and PostAsync posts to the direct operations, which answer plain JSON.
 * NotifyAsync inserts a pending leave notification for an employee with a fixed request time.
 * StateAsync reads back its read and dismissed flags, so each test can check what an operation
 * changed.
 */
using System.Text;
using Xunit;

namespace GaldaLia.Tests;

public class NotificationTests
{
    static Task<string> CallAsync(HttpClient client, object request) => App.CallAsync(client, "wcfNotification.svc/GetNotification", request);

    static Task<long> NotifyAsync(int toEmpId, string message, int requestBy = 0, int readFlag = 0) =>
        Host.InsertAsync("INSERT INTO tblNotification(ToEmpId, RequestBy, RequestFor, Message, Status, NotificationType, Remark, RequestedOn, ReadFlag) " +
            "VALUES (@t, @b, @t, @m, 'Pending', 'Leave', 'Annual', '2026-05-04 10:30:00', @r)", ("@t", toEmpId), ("@b", requestBy), ("@m", message), ("@r", readFlag));

    /// <summary>
    /// ReadFlag comes first, then Dismissed: '00' is untouched, '01' is dismissed and '10' is read.
    /// </summary>
    static Task<object> StateAsync(long id) => Host.ScalarAsync("SELECT CONCAT(ReadFlag, Dismissed) FROM tblNotification WHERE Id=@id", ("@id", id));

    // The operations without a dispatcher answer plain JSON (a string, a number or a boolean).
    static async Task<string> PostAsync(string op, object dto)
    {
        using var client = Host.NewClient();
        var res = await client.PostAsync("wcfNotification.svc/" + op, new StringContent(System.Text.Json.JsonSerializer.Serialize(dto), Encoding.UTF8, "application/json"));
        string text = await res.Content.ReadAsStringAsync();
        // The body is passed as the failure message, so a failing status shows the server's text.
        Assert.True(res.IsSuccessStatusCode, text);
        return text;
    }

    [Fact]
    public async Task GetEmployeeNotificationJson_ListsTheUsersNotificationsWithTheWidgetTitle()
    {
        var user = await User.NewAsync();
        var requester = await User.NewAsync();
        long id = await NotifyAsync(user.EmpId, "Leave request " + user.EmpId, requester.EmpId);
        // A dismissed row and a row for role 99 are added to show that the list leaves both out.
        await Host.InsertAsync("INSERT INTO tblNotification(ToEmpId, Message, Dismissed, ToRoleId) VALUES (@e, 'dismissed', 1, NULL), (@e, 'other role', 0, 99)", ("@e", user.EmpId));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "GetEmployeeNotificationJson", WGId = 2 });

        Assert.Contains($"\"Notification\":[{{\"NotificationId\":{id},\"ActionUrl\":\"\",\"Message\":\"Leave request {user.EmpId}\",\"RequstedBy\":{requester.EmpId}," +
            $"\"RequestedByName\":\"Test {requester.UserName.Replace("user", "User")}\"", answer);
        // RequestedOn comes back in dd-MM-yyyy HH:mm:ss form.
        Assert.Contains("\"Status\":\"Pending\",\"RequestedOn\":\"04-05-2026 10:30:00\",\"NotificationType\":\"Leave\",\"Remark\":\"Annual\"}]", answer);
        Assert.Contains("\"WGHeader\":{\"Title\":\"Notification\"", answer);
    }

    [Fact]
    public async Task GetNotificationCount_CountsTheUsersUnreadNotifications()
    {
        var user = await User.NewAsync();
        await NotifyAsync(user.EmpId, "one");
        await NotifyAsync(user.EmpId, "two");
        await NotifyAsync(user.EmpId, "read", readFlag: 1);
        // one for the user's role counts, one for another role does not (the list leaves it out)
        await Host.InsertAsync("INSERT INTO tblNotification(ToEmpId, Message, ToRoleId) VALUES (@e, 'my role', @r), (@e, 'other role', 99)", ("@e", user.EmpId), ("@r", user.RoleId));

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "GetNotificationCount" });

        // The count of 3 is the two unread rows plus the row for the user's role; the read row and
        // the role-99 row are not counted.
        Assert.Equal("{\"Result\":\"True\",\"Count\":\"3\",\"ErrorMessage\":\"\"}", answer);
    }

    [Fact]
    public async Task DismissNotification_DismissesTheNotification()
    {
        var user = await User.NewAsync();
        long id = await NotifyAsync(user.EmpId, "dismiss me");

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "DismissNotification", NotificationId = id });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", answer);
        // Dismissing sets Dismissed to 1 and leaves ReadFlag at 0.
        Assert.Equal("01", await StateAsync(id));
    }

    [Fact]
    public async Task ClearAll_DismissesEveryNotificationOfTheUser()
    {
        var user = await User.NewAsync();
        var other = await User.NewAsync();
        long first = await NotifyAsync(user.EmpId, "a"), second = await NotifyAsync(user.EmpId, "b"), kept = await NotifyAsync(other.EmpId, "c");

        string answer = await CallAsync(await user.LoginAsync(), new { Func = "ClearAll" });

        Assert.Equal("{\"Result\":\"True\",\"ErrorMessage\":\"\"}", answer);
        // Only the user's two notifications become '01'; the other employee's stays '00'.
        Assert.Equal(new object[] { "01", "01", "00" }, new[] { await StateAsync(first), await StateAsync(second), await StateAsync(kept) });
    }

    [Fact]
    public async Task PopulateNotification_AnswersAnEmptyString()
    {
        Assert.Equal("\"\"", await PostAsync("PopulateNotification", new { AccountId = "1" }));
    }

    [Fact]
    public async Task NotificationCount_CountsTheGivenUsersUnreadNotifications()
    {
        var user = await User.NewAsync();
        await NotifyAsync(user.EmpId, "x");
        await NotifyAsync(user.EmpId, "y");
        await Host.InsertAsync("INSERT INTO tblNotification(ToEmpId, Message, ToRoleId) VALUES (@e, 'other role', 99)", ("@e", user.EmpId));

        // The two unread rows are counted and the role-99 row is left out; the answer is a bare
        // number.
        Assert.Equal("2", await PostAsync("NotificationCount", new { AccountId = "1", vUserId = user.EmpId.ToString() }));
    }

    [Fact]
    public async Task NotificationDismiss_DismissesTheGivenNotification()
    {
        var user = await User.NewAsync();
        long id = await NotifyAsync(user.EmpId, "dismiss");

        // Answers a JSON string and sets Dismissed without touching ReadFlag.
        Assert.Equal("\"Sucess\"", await PostAsync("NotificationDismiss", new { AccountId = "1", NotificationId = id.ToString() }));
        Assert.Equal("01", await StateAsync(id));
    }

    [Fact]
    public async Task SetNotificationReadFlag_MarksTheNotificationRead()
    {
        var user = await User.NewAsync();
        long id = await NotifyAsync(user.EmpId, "read me");

        // Answers a bare true and sets ReadFlag, while Dismissed stays 0.
        Assert.Equal("true", await PostAsync("SetNotificationReadFlag", new { AccountId = "1", NotificationId = id.ToString() }));
        Assert.Equal("10", await StateAsync(id));
    }

    [Fact]
    public async Task GetNotification_WithoutSession_AnswersInvalidSession()
    {
        Assert.Equal("Invalid Session", await CallAsync(Host.NewClient(), new { Func = "GetNotificationCount" }));
    }

    [Fact]
    public async Task GetNotification_WithANonNumericAccountId_AnswersTheError()
    {
        // The extra argument to App.CallAsync sends AccountId 'A1', which cannot be read as a
        // number, and the answer carries the error text.
        string answer = await App.CallAsync(Host.NewClient(), "wcfNotification.svc/GetNotification", new { Func = "GetNotificationCount" }, new { AccountId = "A1" });
        Assert.Contains("format", answer);
    }

    [Fact]
    public async Task DismissNotification_OfAnUnknownNotification_AnswersFalse()
    {
        var user = await User.NewAsync();

        // 999999 is used as an id with no notification row; the answer starts with the operation
        // prefix and 'Notification not found'.
        string answer = await CallAsync(await user.LoginAsync(), new { Func = "DismissNotification", NotificationId = 999999 });

        Assert.StartsWith("{\"Result\":\"False\",\"ErrorMessage\":\"DismissNoty:- Notification not found", answer);
    }
}
