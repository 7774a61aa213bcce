// A stand-in for the three GeoIP web providers behind GeoIpService's HttpClients "ipwho" (paid,
// Bearer key), "ipwho-free" and "ipin", used on machines that can't reach them. It answers each
// provider's JSON shape under /ipwho/, /ipwho-free/ and /ipin/ by longest-prefix match over the
// networks in networks.json. Default address http://127.0.0.1:5081 (change with --urls).
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5081");
var app = builder.Build();

var networks = JsonSerializer.Deserialize<Network[]>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "networks.json")),
    JsonSerializerOptions.Web)!;

Network? Find(string ip)
{
    if (!IPAddress.TryParse(ip, out var address)) return null;
    if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
    var bytes = address.GetAddressBytes();
    Network? best = null;
    foreach (var network in networks)
    {
        var (prefix, length) = network.Prefix;
        if (prefix.AddressFamily == address.AddressFamily && (best is null || length > best.Prefix.Length) && Matches(prefix.GetAddressBytes(), bytes, length)) best = network;
    }
    return best;
}

app.MapGet("/ipwho/ip/{ip}", (string ip, HttpRequest request) =>
{
    var authorization = request.Headers.Authorization.ToString();
    // Any non-blank Bearer value is accepted and never checked against an account, unlike the paid
    // provider, which rejects unknown keys.
    if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(authorization[7..])) return Results.Unauthorized();
    if (Find(ip) is not { } n) return Results.Json(new { success = false });
    return Results.Json(new
    {
        success = true,
        data = new
        {
            connection = new { isp = n.Isp, asn_org = n.Org, asn_number = n.Asn },
            geo_location = new { city = n.City, region = n.Region, country = n.Country, latitude = n.Latitude, longitude = n.Longitude, country_code = n.CountryCode },
        },
    });
});

app.MapGet("/ipwho-free/{ip}", (string ip) => Find(ip) is { } n
    ? Results.Json(new { success = true, city = n.City, country_code = n.CountryCode, latitude = n.Latitude, longitude = n.Longitude, connection = new { isp = n.Isp, org = n.Org, asn = n.Asn } })
    : Results.Json(new { success = false }));

app.MapGet("/ipin/api/{ip}", (string ip) => Find(ip) is { } n
    ? Results.Json(new { city = n.City, iso_code = n.CountryCode, lat = n.Latitude, lon = n.Longitude, asn_number = n.Asn, asn = n.Org })
    : Results.NotFound());

app.Run();

static bool Matches(byte[] prefix, byte[] address, int length)
{
    for (var i = 0; i < length; i++)
    {
        var mask = 0x80 >> (i % 8);
        if ((prefix[i / 8] & mask) != (address[i / 8] & mask)) return false;
    }
    return true;
}

record Network(string Cidr, string? Isp, string? Org, long? Asn, string? City, string? CountryCode, string? Country, string? Region, double? Latitude, double? Longitude)
{
    public (IPAddress Address, int Length) Prefix { get; } = (IPAddress.Parse(Cidr.Split('/')[0]), int.Parse(Cidr.Split('/')[1]));
}
