using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;

namespace SpeedtestPortal.Services;

/// <summary>Canonical https node endpoints and the address rules they must pass.</summary>
public static class NodeEndpoint
{
    /// <summary>
    /// "Speed.Example.com:443/node/?a=1" gives "https://speed.example.com/node": https only, the
    /// scheme added when missing, host lower-cased and IDN to ASCII, default port, user info,
    /// query, fragment and trailing slash removed.
    /// </summary>
    public static bool TryNormalize(string? input, [NotNullWhen(true)] out string? endpoint)
    {
        endpoint = null;
        var value = input?.Trim();
        if (string.IsNullOrEmpty(value)) return false;
        if (!value.Contains("://", StringComparison.Ordinal)) value = "https://" + value;
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri) || uri.Scheme != Uri.UriSchemeHttps || uri.IdnHost.Length == 0)
        {
            return false;
        }
        var host = uri.HostNameType == UriHostNameType.IPv6 ? uri.Host : uri.IdnHost.ToLowerInvariant();
        var port = uri.IsDefaultPort ? "" : ":" + uri.Port;
        endpoint = "https://" + host + port + uri.AbsolutePath.TrimEnd('/');
        return true;
    }

    /// <summary>An absolute https URL as given; blank or anything else is false.</summary>
    public static bool TrySponsorUrl(string? input, [NotNullWhen(true)] out string? url)
    {
        url = null;
        if (string.IsNullOrWhiteSpace(input) ||
            !Uri.TryCreate(input.Trim(), UriKind.Absolute, out var uri) ||
            uri.Scheme != Uri.UriSchemeHttps || uri.Host.Length == 0)
        {
            return false;
        }
        url = uri.AbsoluteUri;
        return true;
    }

    /// <summary>True only when the host resolves and every address it resolves to is public.</summary>
    public static async Task<bool> HasPublicAddressesAsync(string endpoint, CancellationToken cancellationToken)
    {
        if (!Uri.TryCreate(endpoint, UriKind.Absolute, out var uri)) return false;
        try
        {
            var addresses = IPAddress.TryParse(uri.Host.Trim('[', ']'), out var literal)
                ? [literal]
                : await Dns.GetHostAddressesAsync(uri.IdnHost, cancellationToken);
            return addresses.Length > 0 && addresses.All(IsPublic);
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public static bool IsPublic(IPAddress address)
    {
        if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
        if (address.AddressFamily == AddressFamily.InterNetwork)
        {
            var b = address.GetAddressBytes();
            return !(b[0] is 0 or 10 or 127 || b[0] >= 224 ||
                b[0] == 100 && (b[1] & 0xC0) == 64 ||
                b[0] == 169 && b[1] == 254 ||
                b[0] == 172 && (b[1] & 0xF0) == 16 ||
                b[0] == 192 && b[1] == 168);
        }
        if (address.AddressFamily != AddressFamily.InterNetworkV6) return false;
        var bytes = address.GetAddressBytes();
        // fc00::/7 is the IPv6 private (unique local) range.
        return !(IPAddress.IPv6Loopback.Equals(address) || IPAddress.IPv6Any.Equals(address) ||
            address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || address.IsIPv6Multicast ||
            (bytes[0] & 0xFE) == 0xFC);
    }

    /// <summary>True when Speedtest:LocalNodes lists the endpoint, so a node on this machine can be added.</summary>
    public static bool IsAllowedLocal(string endpoint, IConfiguration configuration) =>
        (configuration.GetSection("Speedtest:LocalNodes").Get<string[]>() ?? [])
            .Any(local => TryNormalize(local, out var allowed) && allowed == endpoint);
}
