/*
 * Handles public node registration in three steps. Normalize turns a URL into an endpoint with
 * public addresses. Check validates a full form, probes the endpoint through PublicHostVerifier
 * and issues a data-protected proof that expires after ten minutes. Submit re-validates, requires
 * the terms consent, and accepts only a proof that decrypts to the same normalized endpoint. It
 * then stores the node as Pending. So Check must succeed for that endpoint shortly before Submit.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

public sealed class PartnerInput
{
    public string? SponsorName { get; set; }
    public string? SponsorUrl { get; set; }
    public string? Contact { get; set; }
    public string? Name { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    public decimal? Latitude { get; set; }
    public decimal? Longitude { get; set; }
    public string? Endpoint { get; set; }
    public bool AgreesToTerms { get; set; }
    /// <summary>
    /// Carries the proof token returned by Check back into Submit.
    /// </summary>
    public string? ConnectionProof { get; set; }
}

[ApiController]
[Route("api/node-registrations")]
[EnableRateLimiting("node-registration")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public partial class NodeRegistrationsController(
    HostContentFilter filter,
    PublicHostVerifier hostVerifier,
    IDataProtectionProvider protection) : ControllerBase
{
    /// <summary>
    /// The purpose string isolates these tokens, so only a protector created with the same purpose
    /// can unprotect them.
    /// </summary>
    private readonly ITimeLimitedDataProtector _connectionProof = protection
        .CreateProtector("SpeedWAN.HostRegistration.Connection.v1")
        .ToTimeLimitedDataProtector();

    [HttpPost("normalize")]
    [RequestSizeLimit(8 * 1024)]
    public async Task<IActionResult> Normalize(
        [FromBody] NodeAddress input,
        CancellationToken cancellationToken)
    {
        var endpoint = await NormalizePublicAsync(input.Url, cancellationToken);
        return endpoint is null
            ? Invalid("endpoint", "invalidPartnerEndpoint")
            : Ok(new { endpoint });
    }

    [HttpPost("check")]
    [RequestSizeLimit(16 * 1024)]
    public async Task<IActionResult> Check(
        [FromBody] PartnerInput input,
        CancellationToken cancellationToken)
    {
        var (field, code) = Validate(input);
        if (field is not null) return Invalid(field, code!);
        var endpoint = await NormalizePublicAsync(input.Endpoint, cancellationToken);
        if (endpoint is null) return Invalid("endpoint", "invalidPartnerEndpoint");
        if (!await hostVerifier.VerifyAsync(endpoint, cancellationToken)) return Invalid("endpoint", "nodeProbeFailed");
        return Ok(new
        {
            endpoint,
            proof = _connectionProof.Protect(endpoint, lifetime: TimeSpan.FromMinutes(10))
        });
    }

    [HttpPost]
    [RequestSizeLimit(16 * 1024)]
    public async Task<IActionResult> Submit(
        [FromBody] PartnerInput input,
        [FromServices] DatabaseService database)
    {
        var (field, code) = Validate(input);
        if (field is not null) return Invalid(field, code!);
        if (!input.AgreesToTerms) return Invalid("agreesToTerms", "partnerConsentRequired");
        // Validate has already confirmed that the endpoint and sponsor URL normalize, which the
        // null-forgiving uses below rely on.
        _ = NodeEndpoint.TryNormalize(input.Endpoint, out var endpoint);
        if (!HasValidProof(input.ConnectionProof, endpoint!))
        {
            return Invalid("endpoint", "partnerCheckRequired");
        }
        _ = NodeEndpoint.TrySponsorUrl(input.SponsorUrl, out var sponsorUrl);
        var (id, status) = await database.RegisterNodeAsync(new(
            0,
            input.SponsorName!.Trim(),
            sponsorUrl,
            input.Contact!.Trim(),
            input.Name!.Trim(),
            input.City!.Trim(),
            input.Country!.Trim(),
            input.Latitude!.Value,
            input.Longitude!.Value,
            endpoint!,
            "Pending",
            default), true);
        // A non-positive id from RegisterNodeAsync is reported as a duplicate endpoint conflict.
        return id <= 0
            ? Conflict(new { field = "endpoint", code = "registrationDuplicate" })
            : Ok(new { id, status, verificationPending = false });
    }

    private BadRequestObjectResult Invalid(string field, string code) =>
        BadRequest(new { field, code });

    /// <summary>
    /// Empty or over-2048-character proofs fail at once. Tampered or expired tokens make Unprotect
    /// throw CryptographicException, which maps to false.
    /// </summary>
    private bool HasValidProof(string? proof, string endpoint)
    {
        if (string.IsNullOrEmpty(proof) || proof.Length > 2048) return false;
        try
        {
            return string.Equals(_connectionProof.Unprotect(proof), endpoint, StringComparison.Ordinal);
        }
        catch (CryptographicException)
        {
            return false;
        }
    }

    /// <summary>
    /// Fields are checked in a fixed order, and the first failure is returned, so a client learns
    /// about one bad field at a time.
    /// </summary>
    private (string? Field, string? Code) Validate(PartnerInput input)
    {
        foreach (var (field, value, cap) in new[]
        {
            ("sponsorName", input.SponsorName, 200),
            ("sponsorUrl", input.SponsorUrl, 500),
            ("contact", input.Contact, 254),
            ("name", input.Name, 200),
            ("city", input.City, 100),
            ("country", input.Country, 100),
            ("latitude", input.Latitude?.ToString(CultureInfo.InvariantCulture), 0),
            ("longitude", input.Longitude?.ToString(CultureInfo.InvariantCulture), 0),
            ("endpoint", input.Endpoint, 500)
        })
        {
            if (string.IsNullOrWhiteSpace(value)) return (field, "partnerRequired");
            // A cap of 0 marks the coordinates. It skips both the length limit and the
            // prohibited-content filter.
            if (cap > 0 && value.Length > cap) return (field, "partnerTooLong");
            var item = value.Trim();
            string? found = field switch
            {
                "sponsorUrl" => ExplicitHttps(item) && NodeEndpoint.TrySponsorUrl(item, out _) ? null : "partnerHttps",
                "endpoint" => !ExplicitHttps(item) ? "partnerHttps" : NodeEndpoint.TryNormalize(item, out _) ? null : "invalidPartnerEndpoint",
                "contact" => ValidContact(item) ? null : "invalidContact",
                "latitude" => ValidCoordinate(input.Latitude, 90) ? null : "partnerLatitude",
                "longitude" => ValidCoordinate(input.Longitude, 180) ? null : "partnerLongitude",
                _ => null
            };
            if (found is not null) return (field, found);
            if ((field is "sponsorUrl" or "endpoint") && Uri.TryCreate(item, UriKind.Absolute, out var uri))
            {
                try
                {
                    var host = uri.HostNameType == UriHostNameType.Dns
                        ? new IdnMapping().GetUnicode(uri.IdnHost)
                        : uri.Host;
                    item = host + " " + Uri.UnescapeDataString(uri.PathAndQuery + uri.Fragment);
                }
                catch (ArgumentException)
                {
                    return (field, "partnerHttps");
                }
            }
            if (cap > 0 && filter.ContainsProhibitedContent(item)) return (field, "partnerProhibited");
        }
        return (null, null);
    }

    private static bool ValidCoordinate(decimal? value, int bound)
    {
        // Accepts a value within ±bound that has at most six decimal places. For example 10.123456
        // passes and 10.1234567 fails, because rounding changes it.
        return value is { } number && Math.Abs(number) <= bound && Math.Round(number, 6) == number;
    }

    private static bool ValidContact(string value)
    {
        // An email passes only if it matches the shape regex and MailAddress parses it back to
        // exactly the input.
        if (EmailShape().IsMatch(value) &&
            MailAddress.TryCreate(value, out var mail) &&
            mail.Address == value)
        {
            return true;
        }
        if (Telegram().IsMatch(value)) return true;
        // A phone number must match the character pattern and contain 7–15 digits. "+84 (28)
        // 123-4567" has 11 digits and passes.
        if (!Phone().IsMatch(value)) return false;
        var digits = value.Count(char.IsAsciiDigit);
        return digits >= 7 && digits <= 15;
    }

    private static bool ExplicitHttps(string url) =>
        url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
        Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
        uri.Host.Length > 0 && uri.UserInfo.Length == 0 &&
        !url.Any(char.IsWhiteSpace) && !url.Contains('\\');

    /// <summary>
    /// Returns the normalized endpoint only when it passes the https check, normalization and
    /// NodeEndpoint.HasPublicAddressesAsync. Otherwise it returns null.
    /// </summary>
    private static async Task<string?> NormalizePublicAsync(string? input, CancellationToken cancellationToken)
    {
        if (!ExplicitHttps(input!.Trim()) ||
            !NodeEndpoint.TryNormalize(input, out var endpoint) ||
            !await NodeEndpoint.HasPublicAddressesAsync(endpoint, cancellationToken))
        {
            return null;
        }
        return endpoint;
    }

    [GeneratedRegex(@"\A[^\s<>@]+@[\p{L}\p{N}](?:[\p{L}\p{N}-]*[\p{L}\p{N}])?(?:\.[\p{L}\p{N}](?:[\p{L}\p{N}-]*[\p{L}\p{N}])?)+\z")]
    private static partial Regex EmailShape();
    [GeneratedRegex(@"\A@[a-zA-Z0-9_]{5,32}\z")]
    private static partial Regex Telegram();
    [GeneratedRegex(@"\A\+?[0-9][0-9 ().-]{5,24}\z")]
    private static partial Regex Phone();
}
