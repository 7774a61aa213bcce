using System.Security.Cryptography;
using System.Text;

namespace SpeedtestPortal.Services;

public static class HostAdminKey
{
    /// <summary>Checks a host-only header key without storing them in a form or cookie.</summary>
    public static bool IsConfigured(string? key) =>
        key is { Length: >= 8 and <= 16 } && !string.IsNullOrWhiteSpace(key);

    /// <summary>Hashes both values so timing does not reveal the prefix length.</summary>
    public static bool Matches(HttpRequest request, string expected)
    {
        // A missing, repeated or out-of-range header fails before hashing. SHA-256 gives both
        // sides 32 bytes, which FixedTimeEquals needs for a full-length comparison.
        return IsConfigured(expected) &&
            request.Headers.TryGetValue("X-Node-Admin-Key", out var value) &&
            value.Count == 1 &&
            value[0] is { Length: >= 8 and <= 16 } actual &&
            CryptographicOperations.FixedTimeEquals(
                SHA256.HashData(Encoding.UTF8.GetBytes(expected)),
                SHA256.HashData(Encoding.UTF8.GetBytes(actual)));
    }
}
