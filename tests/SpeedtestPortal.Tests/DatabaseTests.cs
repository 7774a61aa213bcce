/*
 * Drives the portal end to end over HTTP against one shared PortalFactory. Each test seeds its own
 * node and results through TestData, then checks one area: history paging and sorting, exports,
 * ISP analytics, node administration, host registrations, or the idempotency guard of
 * DatabaseService. Every test sees the same database, so most assertions filter by a freshly
 * created node id or a fresh value instead of counting all rows. A test that flips the shared
 * autoApprove setting sets it back to false before it ends.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using ClosedXML.Excel;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;
using SpeedtestPortal.Models;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Tests;

/// <summary>
/// IClassFixture builds PortalFactory once and hands the same instance to every Fact of this class,
/// so rows written by one test stay visible to the others, and xUnit runs the Facts of one class
/// one after another.
/// </summary>
public sealed class DatabaseTests(PortalFactory factory) : IClassFixture<PortalFactory>
{
    [Fact]
    public async Task History_filters_sorts_and_pages()
    {
        var node = await TestData.CreateNodeAsync(factory, "History node");
        // Speeds are saved out of order (30, 10, 20), so only real sorting can yield the orders
        // asserted below.
        foreach (var speed in new[] { 30m, 10m, 20m }) await TestData.SaveResultAsync(factory, TestData.NewClientIp(), TestData.Result(node, speed));
        var client = factory.CreateClient();
        // Ascending by download gives 10, 20, 30; with pageSize 2, page 2 holds only the third
        // row, 30, while totalCount still counts all 3 matching rows.
        var page = await client.GetFromJsonAsync<JsonElement>($"/api/history?serverId={node}&sortBy=DownloadSpeedMbps&sortDir=asc&pageSize=2&page=2");
        Assert.Equal(3, page.GetProperty("totalCount").GetInt32());
        Assert.Equal(30m, page.GetProperty("items").EnumerateArray().Single().GetProperty("downloadSpeedMbps").GetDecimal());
        var descending = await client.GetFromJsonAsync<JsonElement>($"/api/history?serverId={node}&sortBy=DownloadSpeedMbps&sortDir=desc");
        Assert.Equal([30m, 20m, 10m], descending.GetProperty("items").EnumerateArray().Select(i => i.GetProperty("downloadSpeedMbps").GetDecimal()));
        // A toDate long before the results were saved leaves none of this node's rows, so
        // totalCount is 0.
        var none = await client.GetFromJsonAsync<JsonElement>($"/api/history?serverId={node}&toDate=2000-01-01");
        Assert.Equal(0, none.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Servers_list_the_nodes_and_a_result_reads_back_by_id()
    {
        var active = await TestData.CreateNodeAsync(factory, "Listed node");
        var client = factory.CreateClient();
        var servers = await client.GetFromJsonAsync<JsonElement>("/api/history/servers");
        Assert.Contains(servers.EnumerateArray(), s => s.GetProperty("id").GetInt32() == active && s.GetProperty("name").GetString() == "Listed node");

        var id = await TestData.SaveResultAsync(factory, TestData.NewClientIp(), TestData.Result(active, 12.5m));
        // The Guid that SaveResultAsync returns is the resultId that the history endpoint reports
        // for that row.
        Assert.Equal(id, (await client.GetFromJsonAsync<JsonElement>($"/api/history/{id}")).GetProperty("resultId").GetGuid());
        // A random Guid matches no saved result, so both the JSON endpoint and the /result page
        // answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/history/{Guid.NewGuid()}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/result/{Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task Exports_carry_the_rows_in_the_visitor_time_zone()
    {
        // The double quotes in the node name are there to test CSV quote escaping below.
        var node = await TestData.CreateNodeAsync(factory, "Export \"node\"");
        var id = await TestData.SaveResultAsync(factory, TestData.NewClientIp(), TestData.Result(node, 50.5m));
        var client = factory.CreateClient();
        // createdAt is read back from the API rather than taken from the clock, so the expected
        // local times below are derived from the stored value.
        var createdAt = (await client.GetFromJsonAsync<JsonElement>($"/api/history/{id}")).GetProperty("createdAt").GetDateTime();

        // The alias Asia/Saigon comes back in the header as Asia/Ho_Chi_Minh, and row times are
        // createdAt plus 7 hours, since that zone has no daylight saving: 10:00 UTC becomes 17:00.
        var csv = await client.GetByteArrayAsync($"/api/history/export?format=csv&serverId={node}&zone=Asia/Saigon");
        // The file starts with the three-byte UTF-8 byte order mark, which is cut off before the
        // text is split into lines.
        Assert.Equal(Encoding.UTF8.GetPreamble(), csv[..3]);
        // Splitting on both CR and LF with RemoveEmptyEntries drops the empty piece between them,
        // leaving one entry per record.
        var lines = Encoding.UTF8.GetString(csv[3..]).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("ID,Date (Asia/Ho_Chi_Minh),IP,ISP,Server,Mode,Ping (ms),Jitter (ms),Loss (%),Download (Mbps),Upload (Mbps)", lines[0]);
        // Every field is quoted, and a row opens with the result id and then the local time in
        // yyyy-MM-dd HH:mm:ss.
        Assert.StartsWith($"\"{id}\",\"{createdAt.AddHours(7):yyyy-MM-dd HH:mm:ss}\",", lines[1]);
        // Embedded quotes are doubled, so the name Export "node" appears as "Export ""node"""
        // within its quoted field.
        Assert.Contains("\"Export \"\"node\"\"\"", lines[1]);

        // A plain offset of -330 minutes replaces a zone name: the header reads GMT-5:30, and each
        // time is createdAt minus 330 minutes, so 12:00 becomes 06:30.
        var xlsx = await client.GetByteArrayAsync($"/api/history/export?format=xlsx&serverId={node}&offsetMinutes=-330");
        using var workbook = new XLWorkbook(new MemoryStream(xlsx));
        var sheet = workbook.Worksheet("Results");
        Assert.Equal("Date (GMT-5:30)", sheet.Cell(1, 2).GetString());
        // The cell holds a real date value, compared to within 1 ms.
        Assert.Equal(createdAt.AddMinutes(-330), sheet.Cell(2, 2).GetDateTime(), TimeSpan.FromMilliseconds(1));
        // Column 10 follows the header order of the CSV, Download (Mbps), and holds a number, not
        // text.
        Assert.Equal(50.5, sheet.Cell(2, 10).GetDouble());
        // An empty row 3 shows that the serverId filter kept every other test's results out of the
        // sheet.
        Assert.True(sheet.Cell(3, 1).IsEmpty());
    }

    [Fact]
    public async Task Analytics_sums_up_each_isp_in_the_range()
    {
        var node = await TestData.CreateNodeAsync(factory, "Analytics node");
        // Both addresses lie in 27.64.x.x and are expected to count as Viettel, which gives an
        // average of (100 + 50) / 2 = 75 and a maximum of 100. The testCount of 2 holds only while
        // no other test saves an address that maps to that ISP.
        await TestData.SaveResultAsync(factory, "27.64.1.1", TestData.Result(node, 100m));
        await TestData.SaveResultAsync(factory, "27.64.1.2", TestData.Result(node, 50m));
        var client = factory.CreateClient();
        // No date range is passed, so the default range has to include results saved moments ago.
        var rows = await client.GetFromJsonAsync<JsonElement>("/api/analytics");
        var viettel = rows.EnumerateArray().Single(r => r.GetProperty("isp").GetString() == "Viettel");
        Assert.Equal(2, viettel.GetProperty("testCount").GetInt32());
        Assert.Equal(75m, viettel.GetProperty("avgDownloadMbps").GetDecimal());
        Assert.Equal(100m, viettel.GetProperty("maxDownloadMbps").GetDecimal());
        // One day in 2000 holds no results, so the analytics list is empty.
        var past = await client.GetFromJsonAsync<JsonElement>("/api/analytics?fromDate=2000-01-01&toDate=2000-01-02");
        Assert.Equal(0, past.GetArrayLength());
    }

    [Fact]
    public async Task Every_node_admin_action_works()
    {
        var client = factory.CreateAdminClient();
        // Normalizing lowercases the scheme and drops the trailing slash, while the host and port
        // stay as written.
        var normalized = await client.PostAsJsonAsync("/api/nodes/normalize", new { url = "HTTPS://127.0.0.1:9443/" });
        Assert.Equal("https://127.0.0.1:9443", (await normalized.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("url").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/nodes/normalize", new { url = "https://10.0.0.1" })).StatusCode);

        var id = await TestData.CreateNodeAsync(factory, "Admin node");
        // Posting with an existing id edits that node and returns the same id.
        var edit = await client.PostAsJsonAsync("/api/nodes", new { id, name = "Admin node 2", url = "https://127.0.0.1:9443", isActive = true, latitude = 21.5m, longitude = 105.25m });
        Assert.Equal(id, (await edit.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32());
        // This edit, with a one-letter name and a latitude but no longitude, is answered with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/nodes", new { id, name = "x", url = "https://127.0.0.1:9443", latitude = 1m })).StatusCode);
        var listed = (await client.GetFromJsonAsync<JsonElement>("/api/nodes")).EnumerateArray().Single(n => n.GetProperty("id").GetInt32() == id);
        Assert.Equal("Admin node 2", listed.GetProperty("name").GetString());
        // The node listing reports latitude under the key lat.
        Assert.Equal(21.5m, listed.GetProperty("lat").GetDecimal());

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync($"/api/nodes/{id}/state", new { isActive = false })).StatusCode);
        Assert.False((await client.GetFromJsonAsync<JsonElement>("/api/nodes")).EnumerateArray().Single(n => n.GetProperty("id").GetInt32() == id).GetProperty("isActive").GetBoolean());

        // The node is inactive by now, yet the result saved to it still counts: activity, keyed by
        // the id as an invariant-culture string, shows one completed test.
        await TestData.SaveResultAsync(factory, TestData.NewClientIp(), TestData.Result(id, 10m));
        var activity = await client.GetFromJsonAsync<JsonElement>("/api/nodes/activity");
        Assert.Equal(1, activity.GetProperty(id.ToString(CultureInfo.InvariantCulture)).GetProperty("completedTests").GetInt64());
        var statistics = await client.GetFromJsonAsync<JsonElement>($"/api/nodes/statistics?hostId={id}");
        Assert.Equal(1, statistics.GetProperty("total").GetInt64());
        // The node's single result falls into one place, so that place holds a share of 100.
        Assert.Equal(100m, statistics.GetProperty("places")[0].GetProperty("share").GetDecimal());
        // Without hostId the statistics span all nodes, so the total is at least this one result.
        Assert.True((await client.GetFromJsonAsync<JsonElement>("/api/nodes/statistics")).GetProperty("total").GetInt64() >= 1);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/nodes/statistics?hostId=0")).StatusCode);

        // Deleting twice gives OK and then 404, and editing the deleted id also gives 404 instead
        // of creating a new node.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"/api/nodes/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/nodes/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/api/nodes", new { id, name = "Gone", url = "https://127.0.0.1:9443" })).StatusCode);
        Assert.DoesNotContain((await client.GetFromJsonAsync<JsonElement>("/api/nodes")).EnumerateArray(), n => n.GetProperty("id").GetInt32() == id);
    }

    [Fact]
    public async Task Registrations_are_submitted_with_a_proof_and_reviewed()
    {
        var admin = factory.CreateAdminClient();
        // Turning autoApprove off first makes each submission below wait as Pending.
        await admin.PostAsJsonAsync("/api/nodes/settings", new { autoApprove = false });
        Assert.False((await admin.GetFromJsonAsync<JsonElement>("/api/nodes/settings")).GetProperty("autoApprove").GetBoolean());

        var ids = new List<int>();
        for (var i = 0; i < 3; i++)
        {
            // A fresh Guid in each host name keeps every endpoint unique, so none of these
            // submissions counts as a duplicate.
            var response = await SubmitAsync($"https://speed-{Guid.NewGuid():N}.example");
            var body = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal("Pending", body.GetProperty("status").GetString());
            ids.Add(body.GetProperty("id").GetInt32());
        }
        var pending = await admin.GetFromJsonAsync<JsonElement>($"/api/nodes/registrations?before={ids[2]}");
        // With before set to the newest id, the list runs newest first from ids[1] to ids[0]. Only
        // two entries are checked, since older pending registrations from other tests may follow.
        Assert.Equal([ids[1], ids[0]], pending.EnumerateArray().Select(r => r.GetProperty("id").GetInt32()).Take(2));

        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync($"/api/nodes/registrations/{ids[0]}/review", new { approve = true })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync($"/api/nodes/registrations/{ids[1]}/review", new { approve = false })).StatusCode);
        // A reviewed registration is no longer pending, so reviewing ids[1] a second time gives
        // 404.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.PostAsJsonAsync($"/api/nodes/registrations/{ids[1]}/review", new { approve = true })).StatusCode);
        var remaining = (await admin.GetFromJsonAsync<JsonElement>("/api/nodes/registrations")).EnumerateArray().Select(r => r.GetProperty("id").GetInt32()).ToList();
        Assert.DoesNotContain(ids[0], remaining);
        Assert.DoesNotContain(ids[1], remaining);
        Assert.Contains(ids[2], remaining);
        // The approved registration turns into a node named Acme Hanoi, the name the registration
        // input carries. Last is used because several nodes may have that name.
        var node = (await admin.GetFromJsonAsync<JsonElement>("/api/nodes")).EnumerateArray().Last(n => n.GetProperty("name").GetString() == "Acme Hanoi");
        Assert.True(node.GetProperty("isActive").GetBoolean());
        Assert.Equal("Approved", (await admin.GetFromJsonAsync<JsonElement>("/api/nodes/activity")).GetProperty(node.GetProperty("id").GetInt32().ToString(CultureInfo.InvariantCulture)).GetProperty("approvalStatus").GetString());

        await admin.PostAsJsonAsync("/api/nodes/settings", new { autoApprove = true });
        var endpoint = $"https://speed-{Guid.NewGuid():N}.example";
        // With autoApprove on, a submission is approved at once.
        Assert.Equal("Approved", (await (await SubmitAsync(endpoint)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("status").GetString());
        // Submitting the same endpoint again is refused with 409 and the code
        // registrationDuplicate.
        var duplicate = await SubmitAsync(endpoint);
        Assert.Equal(HttpStatusCode.Conflict, duplicate.StatusCode);
        Assert.Equal("registrationDuplicate", (await duplicate.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetString());
        // autoApprove goes back to false so later tests start from the same setting.
        await admin.PostAsJsonAsync("/api/nodes/settings", new { autoApprove = false });
    }

    [Fact]
    public async Task A_repeated_idempotency_key_is_a_duplicate()
    {
        var database = factory.Services.GetRequiredService<DatabaseService>();
        // Each call builds a result with a new ResultId but the same IdempotencyKey. GetHashCode
        // of this test-class instance ties the key to this run, keeping it apart from keys saved
        // by earlier runs in the same database.
        SpeedTestResult Result() => new()
        {
            ResultId = Guid.NewGuid(), TestToken = "hash", IdempotencyKey = "same-key-" + GetHashCode(), ClientIp = "14.190.0.1",
            TestMode = "single", TestStartedAt = DateTime.UtcNow, TestCompletedAt = DateTime.UtcNow
        };
        var first = Result();
        await database.SaveResultAsync(first, [new SampleDto { Phase = "download", TimestampMs = 250, SpeedMbps = 1.5m }]);
        var second = Result();
        // The second save throws DuplicateIdempotencyException and leaves neither its result nor
        // its sample behind: its id is not found, and the first result still has exactly one
        // sample.
        await Assert.ThrowsAsync<DuplicateIdempotencyException>(() => database.SaveResultAsync(second, [new SampleDto { Phase = "download", TimestampMs = 250, SpeedMbps = 2m }]));
        Assert.Null(await database.GetResultByIdAsync(second.ResultId));
        Assert.Single(await database.GetSamplesAsync(first.ResultId));
    }

    private async Task<HttpResponseMessage> SubmitAsync(string endpoint)
    {
        // The connection proof is the endpoint protected for 10 minutes under this purpose string,
        // using the factory's own data-protection provider. The portal can unprotect it only with
        // the same purpose and keys.
        var proof = factory.Services.GetRequiredService<IDataProtectionProvider>()
            .CreateProtector("SpeedWAN.HostRegistration.Connection.v1").ToTimeLimitedDataProtector()
            .Protect(endpoint, TimeSpan.FromMinutes(10));
        // The test starts from a valid registration and overrides only the endpoint and its proof.
        var input = PublicSurfaceTests.ValidRegistration();
        input["endpoint"] = endpoint;
        input["connectionProof"] = proof;
        return await factory.CreateClient().PostAsJsonAsync("/api/node-registrations", input);
    }
}
