/*
 * Resolves a client IP string to location and network details by layering local MaxMind database
 * readers with HTTP geolocation providers. LookupAsync returns an empty result for unparsable
 * addresses or ones NodeEndpoint.IsPublic rejects, answers from the cache when it can, and
 * otherwise runs the lookup under one of 32 semaphores chosen by address hash. Each later source
 * runs only while the result is still incomplete: the local databases first, then the keyed
 * provider if an API key is set, then the two keyless providers if they are allowed. Results are
 * cached by address text, for 12 hours when complete and 3 minutes otherwise.
 */
using MaxMind.Db;
using MaxMind.GeoIP2;
using MaxMind.GeoIP2.Exceptions;
using Microsoft.Extensions.Caching.Memory;
using System.Net;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text.Json.Serialization;

namespace SpeedtestPortal.Services;

public sealed class GeoIpService : IDisposable
{
    private readonly DatabaseReader? _network;
    private readonly DatabaseReader? _city;
    private readonly MemoryCache _cache;
    private readonly SemaphoreSlim[] _locks;
    private readonly IHttpClientFactory _clients;
    private readonly string? _apiKey;
    private readonly bool _allowFree;

    public GeoIpService(
        IConfiguration configuration,
        IWebHostEnvironment environment,
        ILogger<GeoIpService> logger,
        IHttpClientFactory clients)
    {
        _cache = new(new MemoryCacheOptions { SizeLimit = 4096 });
        // The gates are striped, not per address, so two different addresses that hash to the same
        // slot also wait on each other.
        _locks = Enumerable.Range(0, 32).Select(_ => new SemaphoreSlim(1)).ToArray();
        _clients = clients;
        _apiKey = configuration["GeoIP:FallbackApiKey"];
        // Keyless providers stay enabled unless this setting is explicitly false.
        _allowFree = configuration.GetValue("GeoIP:UseKeylessProviders", true);

        _network = Open("GeoIP:NetworkDatabase");
        _city = Open("GeoIP:CityDatabase");

        // A relative path resolves against the content root. A missing setting or a failed open
        // leaves that reader null, and lookups carry on without it.
        DatabaseReader? Open(string setting)
        {
            var path = configuration[setting];
            if (string.IsNullOrWhiteSpace(path)) return null;
            try { return new DatabaseReader(Path.GetFullPath(path, environment.ContentRootPath), FileAccessMode.MemoryMapped); }
            catch (Exception ex) { logger.LogError(ex, "Unable to open {GeoIpSetting}", setting); return null; }
        }
    }

    public async Task<GeoIpLocation> LookupAsync(string? ip)
    {
        if (!IPAddress.TryParse(ip, out var address) || !NodeEndpoint.IsPublic(address)) return new();
        var cacheKey = address.ToString();
        if (_cache.TryGetValue(cacheKey, out GeoIpLocation? cached) && cached is not null) return cached;
        // The cast to uint keeps the index non-negative: a hash of -5 becomes 4294967291, and
        // 4294967291 % 32 = 27.
        var gate = _locks[(uint)address.GetHashCode() % _locks.Length];
        // If the gate is not acquired within 3 seconds, only the local databases are consulted,
        // and that result is neither cached nor enriched remotely.
        if (!await gate.WaitAsync(TimeSpan.FromSeconds(3))) return LookupLocal(address);
        try
        {
            // Another request for the same address may have completed while this
            // request waited, so check the cache again before doing more work.
            if (_cache.TryGetValue(cacheKey, out cached) && cached is not null) return cached;
            var value = LookupLocal(address);
            if (!value.Complete && !string.IsNullOrWhiteSpace(_apiKey)) value = value.Fill(await LookupPublicAsync(address, _apiKey));
            if (!value.Complete && _allowFree) value = value.Fill(await LookupFreeAsync(address, "ipwho-free"));
            if (!value.Complete && _allowFree) value = value.Fill(await LookupFreeAsync(address, "ipin"));
            // When no source gave an ISP name, the autonomous-system owner stands in for it.
            value = value with { Isp = value.Isp ?? value.NetworkOwner };
            // The short expiry for partial results lets a later request retry the remote providers
            // soon.
            _cache.Set(cacheKey, value, new MemoryCacheEntryOptions().SetSize(1).SetAbsoluteExpiration(value.Complete ? TimeSpan.FromHours(12) : TimeSpan.FromMinutes(3)));
            return value;
        }
        finally { gate.Release(); }
    }

    private GeoIpLocation LookupLocal(IPAddress address)
    {
        string? isp = null, asn = null, city = null, country = null, owner = null;
        double? latitude = null, longitude = null;
        try
        {
            // Only a database whose type ends in "-ISP" supports Isp(), which also yields an ISP
            // name. Any other network database is queried as ASN data.
            if (_network?.Metadata.DatabaseType.EndsWith("-ISP", StringComparison.Ordinal) == true)
            {
                var response = _network.Isp(address);
                isp = response.Isp;
                owner = response.AutonomousSystemOrganization;
                asn = response.AutonomousSystemNumber is { } value ? $"AS{value}" : null;
            }
            else
            {
                var response = _network?.Asn(address);
                if (response is not null)
                {
                    owner = response.AutonomousSystemOrganization;
                    asn = response.AutonomousSystemNumber is { } value ? $"AS{value}" : null;
                }
            }
        }
        catch (Exception ex) when (ex is AddressNotFoundException or InvalidOperationException) { }

        try
        {
            var response = _city?.City(address);
            // When there is no city name, the most specific subdivision's name is used instead.
            city = response?.City.Name ?? response?.MostSpecificSubdivision.Name;
            country = response?.Country.IsoCode;
            latitude = response?.Location.Latitude;
            longitude = response?.Location.Longitude;
        }
        catch (Exception ex) when (ex is AddressNotFoundException or InvalidOperationException) { }

        // Every text field is length-capped through Bound. Coordinates pass through unchanged.
        return new(Bound(isp, 200), Bound(asn, 50), Bound(city, 100), Bound(country, 100), latitude, longitude, Bound(owner, 200));
    }

    private async Task<GeoIpLocation> LookupPublicAsync(IPAddress address, string apiKey)
    {
        using var client = _clients.CreateClient("ipwho");
        // The relative URI resolves against the named client's base address, and escaping keeps
        // IPv6 colons path-safe.
        using var request = new HttpRequestMessage(HttpMethod.Get, "ip/" + Uri.EscapeDataString(address.ToString()));
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        try
        {
            using var response = await client.SendAsync(request);
            if (!response.IsSuccessStatusCode) return new();
            var result = await response.Content.ReadFromJsonAsync<ProviderResponse>();
            // Both the provider's success flag and a data object are required, otherwise the
            // result is empty.
            if (result?.Success != true || result.Data is not { } data) return new();
            var isp = Bound(data.Connection?.Isp, 200);
            // Only positive numbers are formatted, so 15169 becomes "AS15169" while 0 or null
            // gives null.
            var asn = data.Connection?.Asn is > 0 and var number ? $"AS{number}" : null;
            // City falls back to region, and the country code falls back to the country name.
            return new(isp, asn, Bound(data.Location?.City ?? data.Location?.Region, 100), Bound(data.Location?.CountryCode ?? data.Location?.Country, 100), data.Location?.Latitude, data.Location?.Longitude, Bound(data.Connection?.Organization, 200));
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException or NotSupportedException) { return new(); }
    }

    /// <summary>
    /// The provider name picks both the named HTTP client and the response shape. Any name other
    /// than "ipwho-free" is read in the ipin format.
    /// </summary>
    private async Task<GeoIpLocation> LookupFreeAsync(IPAddress address, string provider)
    {
        using var client = _clients.CreateClient(provider);
        var lookup = Uri.EscapeDataString(address.ToString());
        try
        {
            if (provider == "ipwho-free")
            {
                var result = await client.GetFromJsonAsync<FreeIpWho>(lookup);
                if (result?.Success != true) return new();
                return new(Bound(result.Connection?.Isp, 200), Asn(result.Connection?.Asn), Bound(result.City, 100), Bound(result.CountryCode, 100), result.Latitude, result.Longitude, Bound(result.Connection?.Org, 200));
            }
            var record = await client.GetFromJsonAsync<Ipin>($"api/{lookup}");
            if (record is null) return new();
            // IPIN supplies network ownership through its "asn" field.
            return new(null, Asn(record.AsnNumber), Bound(record.City, 100), Bound(record.CountryCode, 100), record.Latitude, record.Longitude, Bound(record.Organization, 200));
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException or NotSupportedException) { return new(); }
    }

    /// <summary>
    /// Zero, negative or null numbers give null, so no "AS0" is ever produced.
    /// </summary>
    private static string? Asn(long? number) => number is > 0 ? $"AS{number}" : null;
    /// <summary>
    /// The value is truncated before it is trimmed, so the result can be shorter than the limit: "
    /// abcdef" bounded to 4 becomes "  ab", then "ab". Blank input gives null.
    /// </summary>
    private static string? Bound(string? value, int length) => string.IsNullOrWhiteSpace(value) ? null : value[..Math.Min(value.Length, length)].Trim();

    /// <summary>
    /// Only the parsed address family is used. An IPv4-mapped IPv6 address therefore reports
    /// "IPv6", and unparsable input reports "Unknown".
    /// </summary>
    public static string DetectConnectionType(string? ip) => IPAddress.TryParse(ip, out var address)
        ? address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "IPv6" : "IPv4" : "Unknown";

    /// <summary>
    /// The readers may be null when their databases were never configured or failed to open.
    /// </summary>
    public void Dispose()
    {
        _cache.Dispose();
        foreach (var gate in _locks) gate.Dispose();
        _network?.Dispose();
        _city?.Dispose();
    }

    // Keyless providers supply city-level metadata; the existing MaxMind network database remains the primary source.
    private record FreeIpWho(bool Success, string? City, [property: JsonPropertyName("country_code")] string? CountryCode, double? Latitude, double? Longitude, FreeConnection? Connection);
    /// <summary>
    /// Properties without an explicit JSON name rely on the web serializer defaults, which match
    /// names case-insensitively.
    /// </summary>
    private record FreeConnection(string? Isp, string? Org, long? Asn);
    private record Ipin(string? City, [property: JsonPropertyName("iso_code")] string? CountryCode, [property: JsonPropertyName("lat")] double? Latitude, [property: JsonPropertyName("lon")] double? Longitude, [property: JsonPropertyName("asn_number")] long? AsnNumber, [property: JsonPropertyName("asn")] string? Organization);
    private record ProviderResponse(bool Success, ProviderData? Data);
    /// <summary>
    /// The location object is read from "geo_location" rather than a property named after the
    /// record member.
    /// </summary>
    private record ProviderData(ProviderConnection? Connection, [property: JsonPropertyName("geo_location")] ProviderLocation? Location);
    private record ProviderConnection(string? Isp, [property: JsonPropertyName("asn_org")] string? Organization, [property: JsonPropertyName("asn_number")] long? Asn);
    private record ProviderLocation(string? City, string? Region, string? Country, double? Latitude, double? Longitude, [property: JsonPropertyName("country_code")] string? CountryCode);
}
