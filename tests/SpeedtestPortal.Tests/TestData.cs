/*
 * Builds test data by calling the portal's HTTP endpoints, so nodes and results pass the same
 * validation as live traffic. CreateNodeAsync uses the admin client. PostResultAsync sends a
 * result with a chosen X-Forwarded-For address and a fixed User-Agent. SaveResultAsync wraps it,
 * throws on any non-success status and returns the new result id.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace SpeedtestPortal.Tests;

/// <summary>Nodes and results made through the app's own API.</summary>
public static class TestData
{
    /// <summary>
    /// Shared by every test class and bumped atomically, so parallel tests never draw the same
    /// address.
    /// </summary>
    private static int _address;

    /// <summary>A client address from the GeoIP stand-in's table (14.160.0.0/11) that no other test uses.</summary>
    public static string NewClientIp()
    {
        var n = Interlocked.Increment(ref _address);
        return $"14.{176 + n / 250}.{n % 250}.9";
    }

    public static async Task<int> CreateNodeAsync(PortalFactory factory, string name)
    {
        // The loopback node URL would fail the public registration check, so nodes are created
        // through the admin API, which must return success and the new id.
        var response = await factory.CreateAdminClient().PostAsJsonAsync("/api/nodes", new
        {
            name, city = "Hanoi", country = "VN", url = "https://127.0.0.1:9443", isActive = true,
            sponsorName = "Sponsor " + name, sponsorUrl = "https://sponsor.example"
        });
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
    }

    /// <summary>
    /// By default every call gets a fresh idempotency key and one fixed token. Megabytes per second
    /// is Mbps divided by 8, so a download of 95.125 gives 11.890625, and the upload's 40.5 gives
    /// 5.0625.
    /// </summary>
    public static object Result(int serverId, decimal download, string? key = null, string token = "0123456789abcdef0123456789abcdef") => new
    {
        token,
        idempotencyKey = key ?? Guid.NewGuid().ToString(),
        serverId,
        testMode = "multi",
        connectionCount = 4,
        pingMinMs = 9.5m, pingMedianMs = 11.25m, pingMaxMs = 20m, jitterMs = 1.5m, packetLossPercent = 0m,
        downloadSpeedMbps = download, downloadSpeedMegabytesPerSecond = download / 8,
        uploadSpeedMbps = 40.5m, uploadSpeedMegabytesPerSecond = 5.0625m,
        loadedLatencyMs = 30m, uploadLatencyMs = 35m,
        testStartedAt = DateTime.UtcNow.AddSeconds(-20), testCompletedAt = DateTime.UtcNow, durationMs = 20000
    };

    public static async Task<HttpResponseMessage> PostResultAsync(PortalFactory factory, string clientIp, object result)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, "/api/results") { Content = JsonContent.Create(result) };
        request.Headers.Add("X-Forwarded-For", clientIp);
        request.Headers.Add("User-Agent", "PortalTests/1.0");
        return await factory.CreateClient().SendAsync(request);
    }

    public static async Task<Guid> SaveResultAsync(PortalFactory factory, string clientIp, object result)
    {
        var response = await PostResultAsync(factory, clientIp, result);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("resultId").GetGuid();
    }
}
