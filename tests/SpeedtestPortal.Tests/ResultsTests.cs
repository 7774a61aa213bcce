/*
 * Posts speed-test results as a chosen client address and reads them back. It covers the stored
 * record with node and lookup fields, the rule for idempotency key and token, the per-address
 * limit, unknown nodes, and sample uploads that need the result's token and address. Each test
 * makes its own node and a fresh address from TestData, so counters and rows from one test never
 * touch another sharing the fixture.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace SpeedtestPortal.Tests;

public sealed class ResultsTests(PortalFactory factory) : IClassFixture<PortalFactory>
{
    [Fact]
    public async Task A_posted_result_is_stored_with_its_node_location_and_samples()
    {
        var node = await TestData.CreateNodeAsync(factory, "Results node");
        var ip = TestData.NewClientIp();
        var id = await TestData.SaveResultAsync(factory, ip, TestData.Result(node, 95.125m));
        // The token is the default one TestData.Result sent with the result, which the samples
        // call has to repeat.
        var samples = new
        {
            token = "0123456789abcdef0123456789abcdef",
            samples = new[] { new { phase = "download", timestampMs = 250, speedMbps = 90.5m }, new { phase = "upload", timestampMs = 250, speedMbps = 40.25m } }
        };
        using var request = new HttpRequestMessage(HttpMethod.Post, $"/api/results/{id}/samples") { Content = JsonContent.Create(samples) };
        // The samples call must come from the same address as the result, given through the
        // forwarded header.
        request.Headers.Add("X-Forwarded-For", ip);
        Assert.Equal(HttpStatusCode.OK, (await factory.CreateClient().SendAsync(request)).StatusCode);

        var result = await factory.CreateClient().GetFromJsonAsync<JsonElement>($"/api/history/{id}");
        Assert.Equal("Results node", result.GetProperty("serverName").GetString());
        Assert.Equal("Sponsor Results node", result.GetProperty("sponsorName").GetString());
        Assert.Equal(ip, result.GetProperty("clientIp").GetString());
        // The posted body carries no ISP, ASN or country, so these values come from the server's
        // handling of the 14.x client address.
        Assert.Equal("VNPT", result.GetProperty("isp").GetString());
        Assert.Equal("AS45899", result.GetProperty("asn").GetString());
        Assert.Equal("VN", result.GetProperty("country").GetString());
        Assert.Equal("IPv4", result.GetProperty("connectionType").GetString());
        // This is the User-Agent that PostResultAsync sets, stored with the result.
        Assert.Equal("PortalTests/1.0", result.GetProperty("userAgent").GetString());
        Assert.Equal(95.125m, result.GetProperty("downloadSpeedMbps").GetDecimal());
        // History must not hand back the raw token that was posted.
        Assert.NotEqual("0123456789abcdef0123456789abcdef", result.GetProperty("testToken").GetString());
        var page = await factory.CreateClient().GetStringAsync($"/result/{id}");
        // The test expects one polyline per phase. Split gives one more piece than matches, so two
        // lines produce three pieces and the count is 2.
        Assert.Equal(2, page.Split("<polyline").Length - 1);
    }

    [Fact]
    public async Task The_same_key_and_token_answer_the_first_result_and_another_token_is_refused()
    {
        var node = await TestData.CreateNodeAsync(factory, "Repeat node");
        var ip = TestData.NewClientIp();
        var key = Guid.NewGuid().ToString();
        var first = await TestData.SaveResultAsync(factory, ip, TestData.Result(node, 10m, key));
        // Repeating both key and token returns the first result's id instead of storing another.
        // The same key with a different token gets 409.
        Assert.Equal(first, await TestData.SaveResultAsync(factory, ip, TestData.Result(node, 10m, key)));
        var other = await TestData.PostResultAsync(factory, ip, TestData.Result(node, 10m, key, "fedcba9876543210fedcba9876543210"));
        Assert.Equal(HttpStatusCode.Conflict, other.StatusCode);
    }

    [Fact]
    public async Task Results_past_the_limit_of_an_address_are_refused()
    {
        var node = await TestData.CreateNodeAsync(factory, "Limit node");
        var ip = TestData.NewClientIp();
        // Five results from one address pass and the sixth gets 429. A different address then
        // still saves at once, so the limit is per address.
        for (var i = 0; i < 5; i++) await TestData.SaveResultAsync(factory, ip, TestData.Result(node, 10m));
        Assert.Equal(HttpStatusCode.TooManyRequests, (await TestData.PostResultAsync(factory, ip, TestData.Result(node, 10m))).StatusCode);
        await TestData.SaveResultAsync(factory, TestData.NewClientIp(), TestData.Result(node, 10m));
    }

    [Fact]
    public async Task An_unknown_node_is_refused()
    {
        // int.MaxValue serves as a server id that no created node has.
        var response = await TestData.PostResultAsync(factory, TestData.NewClientIp(), TestData.Result(int.MaxValue, 10m));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task Samples_need_the_token_and_the_address_of_the_result()
    {
        var node = await TestData.CreateNodeAsync(factory, "Samples node");
        var ip = TestData.NewClientIp();
        var id = await TestData.SaveResultAsync(factory, ip, TestData.Result(node, 10m));
        // The two tries are a wrong token from the right address and the right token from another
        // address. Both get 404, the same answer as for a missing result.
        foreach (var (token, address) in new[] { ("fedcba9876543210fedcba9876543210", ip), ("0123456789abcdef0123456789abcdef", TestData.NewClientIp()) })
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, $"/api/results/{id}/samples")
            {
                Content = JsonContent.Create(new { token, samples = new[] { new { phase = "download", timestampMs = 250, speedMbps = 1m } } })
            };
            request.Headers.Add("X-Forwarded-For", address);
            Assert.Equal(HttpStatusCode.NotFound, (await factory.CreateClient().SendAsync(request)).StatusCode);
        }
    }
}
