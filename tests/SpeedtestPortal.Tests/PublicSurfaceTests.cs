/*
 * Covers the endpoints open to anonymous callers: dictionary scripts, robots.txt and the sitemap,
 * the admin key gate, the per-address registration limit, and the registration validator's
 * refusals. Tests needing other settings build a derived host with WithWebHostBuilder and dispose
 * it, and the rest share the fixture's host. ValidRegistration supplies a body that passes the
 * field rules, and each refusal row breaks exactly one member of it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace SpeedtestPortal.Tests;

public sealed class PublicSurfaceTests(PortalFactory factory) : IClassFixture<PortalFactory>
{
    [Fact]
    public async Task Dictionary_script_serves_known_codes_only()
    {
        var client = factory.CreateClient();
        var script = await client.GetStringAsync("/localization/vi.js");
        Assert.StartsWith("window.SpeedWanWords = {", script);
        Assert.Contains("\"error.partnerRequired\"", script);
        // An unknown locale code gets 404 rather than a fallback dictionary.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/localization/xx.js")).StatusCode);
    }

    [Fact]
    public async Task Robots_and_sitemap_name_every_locale_with_x_default()
    {
        var client = factory.CreateClient();
        // The exact string pins both the LF line endings and the absolute base address the test
        // host is configured with.
        Assert.Equal("User-agent: *\nSitemap: http://localhost:5080/sitemap.xml\n", await client.GetStringAsync("/robots.txt"));
        var map = XDocument.Parse(await client.GetStringAsync("/sitemap.xml"));
        XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
        XNamespace html = "http://www.w3.org/1999/xhtml";
        var urls = map.Root!.Elements(ns + "url").ToList();
        // Twelve url entries are expected. The first is the root page in vi, with seven alternate
        // links.
        Assert.Equal(12, urls.Count);
        var first = urls[0];
        Assert.Equal("http://localhost:5080/?lang=vi", first.Element(ns + "loc")!.Value);
        var links = first.Elements(html + "link").ToList();
        Assert.Equal(7, links.Count);
        // x-default must point at the vi address, matching vi as the locale chosen when a request
        // names none.
        Assert.Equal("http://localhost:5080/?lang=vi", links.Single(l => (string?)l.Attribute("hreflang") == "x-default").Attribute("href")!.Value);
    }

    [Fact]
    public async Task Admin_api_needs_a_configured_key_then_the_right_one()
    {
        // An empty key counts as not configured, so the API answers 503 with error code
        // adminKeyConfigLength.
        using var unconfigured = factory.WithWebHostBuilder(b => b.UseSetting("Speedtest:NodeAdminKey", ""));
        var response = await unconfigured.CreateClient().GetAsync("/api/nodes");
        Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
        Assert.Equal("adminKeyConfigLength", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());

        var client = factory.CreateClient();
        // With the fixture's configured key in place, a wrong header value gets 401.
        client.DefaultRequestHeaders.Add("X-Node-Admin-Key", "wrong-key-99");
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/nodes")).StatusCode);
    }

    [Fact]
    public async Task Registrations_past_the_limit_of_an_address_are_refused()
    {
        // With the limit set to 1, the first call reaches validation and is refused with 400 for
        // its http URL. The second call from the same address gets 429, so refused requests still
        // count toward the limit.
        using var strict = factory.WithWebHostBuilder(b => b.UseSetting("RateLimits:NodeRegistration", "1"));
        var client = strict.CreateClient();
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/node-registrations/normalize", new { url = "http://x" })).StatusCode);
        Assert.Equal(HttpStatusCode.TooManyRequests, (await client.PostAsJsonAsync("/api/node-registrations/normalize", new { url = "http://x" })).StatusCode);
    }

    /// <summary>
    /// Each row gives the member to overwrite, its bad value, the field named in the error and the
    /// expected code. Prohibited words are tried in English, in Vietnamese with doubled spaces and
    /// in Chinese. The forged proof is reported against endpoint, not connectionProof.
    /// </summary>
    public static readonly TheoryData<string, object?, string, string> Refusals = new()
    {
        { "sponsorName", null, "sponsorName", "partnerRequired" },
        { "sponsorName", new string('a', 201), "sponsorName", "partnerTooLong" },
        { "sponsorUrl", "http://acme.example", "sponsorUrl", "partnerHttps" },
        { "contact", "123-45-6", "contact", "invalidContact" },
        { "sponsorName", "Casino!", "sponsorName", "partnerProhibited" },
        { "name", "CÁ-ĐỘ  bóng đá", "name", "partnerProhibited" },
        { "city", "赌博城", "city", "partnerProhibited" },
        { "latitude", 10.1234567m, "latitude", "partnerLatitude" },
        { "longitude", 181m, "longitude", "partnerLongitude" },
        { "endpoint", "https://user@speed.acme.example", "endpoint", "partnerHttps" },
        { "agreesToTerms", false, "agreesToTerms", "partnerConsentRequired" },
        { "connectionProof", "forged", "endpoint", "partnerCheckRequired" },
    };

    [Theory]
    [MemberData(nameof(Refusals))]
    public async Task Registration_is_refused_at_the_first_broken_rule(string member, object? value, string field, string code)
    {
        // Starting from a body that passes the field rules makes the single overwritten member the
        // first broken rule, so the response must name that member.
        var input = ValidRegistration();
        input[member] = value;
        var response = await factory.CreateClient().PostAsJsonAsync("/api/node-registrations", input);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var body = await response.Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(field, body.GetProperty("field").GetString());
        Assert.Equal(code, body.GetProperty("code").GetString());
    }

    [Fact]
    public async Task Check_refuses_an_endpoint_on_this_machine()
    {
        var input = ValidRegistration();
        // Only the endpoint changes, so the loopback address alone must cause the 400 with
        // invalidPartnerEndpoint.
        input["endpoint"] = "https://127.0.0.1:9443";
        var response = await factory.CreateClient().PostAsJsonAsync("/api/node-registrations/check", input);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("invalidPartnerEndpoint", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("code").GetString());
    }

    /// <summary>
    /// Decimals are sent as decimal so latitude and longitude keep their exact digits.
    /// connectionProof stays null, and every refusal row except the last expects an earlier field's
    /// code.
    /// </summary>
    public static Dictionary<string, object?> ValidRegistration() => new()
    {
        ["sponsorName"] = "Acme Net",
        ["sponsorUrl"] = "https://acme.example",
        ["contact"] = "ops@acme.example",
        ["name"] = "Acme Hanoi",
        ["city"] = "Hanoi",
        ["country"] = "VN",
        ["latitude"] = 21.0285m,
        ["longitude"] = 105.8542m,
        ["endpoint"] = "https://speed.acme.example",
        ["agreesToTerms"] = true,
        ["connectionProof"] = null
    };
}
