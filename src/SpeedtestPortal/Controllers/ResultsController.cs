using System.ComponentModel.DataAnnotations;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using SpeedtestPortal.Models;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

[ApiController]
[Route("api/results")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class ResultsController(DatabaseService database, GeoIpService geoIp, IConfiguration configuration) : ControllerBase
{
    [HttpPost]
    public async Task<IActionResult> Save(ResultSubmission input)
    {
        var clientIp = ClientIp();
        if (await database.GetAndIncrementRateLimitAsync(clientIp) > configuration.GetValue("RateLimits:Results", 30))
        {
            await database.LogAuditAsync("ResultRateLimited", clientIp, null);
            return StatusCode(StatusCodes.Status429TooManyRequests);
        }

        // A repeated key and token answer the first result, so a retried upload saves once.
        var tokenHash = HashToken(input.Token);
        if (await database.FindSubmissionAsync(input.IdempotencyKey, tokenHash) is { } existing)
        {
            return Ok(new { resultId = existing });
        }

        var node = await database.GetNodeIdentityAsync(input.ServerId);
        if (node.Name is null)
        {
            return BadRequest(new { error = "unknownNode" });
        }

        var location = await geoIp.LookupAsync(clientIp);
        var result = new SpeedTestResult
        {
            ResultId = Guid.NewGuid(),
            TestToken = tokenHash,
            IdempotencyKey = input.IdempotencyKey,
            ClientIp = clientIp,
            ClientIpv6 = HttpContext.Connection.RemoteIpAddress?.AddressFamily == AddressFamily.InterNetworkV6 ? clientIp : null,
            Isp = location.Isp,
            Asn = location.Asn,
            City = location.City,
            Country = location.Country,
            ConnectionType = GeoIpService.DetectConnectionType(clientIp),
            UserAgent = Request.Headers.UserAgent.ToString() is { Length: > 0 } agent ? agent[..Math.Min(agent.Length, 500)] : null,
            ServerId = input.ServerId,
            ServerName = node.Name,
            SponsorName = node.Sponsor,
            SponsorUrl = node.SponsorUrl,
            TestMode = input.TestMode,
            ConnectionCount = input.ConnectionCount,
            PingMinMs = input.PingMinMs,
            PingMedianMs = input.PingMedianMs,
            PingMaxMs = input.PingMaxMs,
            JitterMs = input.JitterMs,
            PacketLossPercent = input.PacketLossPercent,
            DownloadSpeedMbps = input.DownloadSpeedMbps,
            DownloadSpeedMegabytesPerSecond = input.DownloadSpeedMegabytesPerSecond,
            UploadSpeedMbps = input.UploadSpeedMbps,
            UploadSpeedMegabytesPerSecond = input.UploadSpeedMegabytesPerSecond,
            LoadedLatencyMs = input.LoadedLatencyMs,
            UploadLatencyMs = input.UploadLatencyMs,
            TestStartedAt = input.TestStartedAt,
            TestCompletedAt = input.TestCompletedAt,
            DurationMs = input.DurationMs
        };
        try
        {
            // Samples follow in their own request once the page has the result's id.
            return Ok(new { resultId = await database.SaveResultAsync(result, []) });
        }
        catch (DuplicateIdempotencyException)
        {
            // A concurrent twin with the same token won the insert; another token is refused.
            if (await database.FindSubmissionAsync(input.IdempotencyKey, tokenHash) is { } first)
            {
                return Ok(new { resultId = first });
            }
            await database.LogAuditAsync("ResultDuplicateKey", clientIp, input.IdempotencyKey);
            return Conflict();
        }
    }

    [HttpPost("{resultId:guid}/samples")]
    public async Task<IActionResult> SaveSamples(Guid resultId, SampleSubmission input) =>
        await database.SaveSamplesAsync(resultId, HashToken(input.Token), ClientIp(), input.Samples) ? Ok() : NotFound();

    private string ClientIp()
    {
        var address = HttpContext.Connection.RemoteIpAddress;
        return (address?.IsIPv4MappedToIPv6 == true ? address.MapToIPv4() : address)?.ToString() ?? "";
    }

    private static string HashToken(string token) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token)));
}

public class ResultSubmission
{
    [Required, StringLength(128, MinimumLength = 16)]
    public string Token { get; set; } = "";

    [Required, StringLength(128, MinimumLength = 8)]
    public string IdempotencyKey { get; set; } = "";

    public int ServerId { get; set; }

    [Required, RegularExpression("single|multi")]
    public string TestMode { get; set; } = "";

    [Range(1, 32)]
    public int? ConnectionCount { get; set; }

    public decimal? PingMinMs { get; set; }
    public decimal? PingMedianMs { get; set; }
    public decimal? PingMaxMs { get; set; }
    public decimal? JitterMs { get; set; }
    public decimal? PacketLossPercent { get; set; }
    public decimal? DownloadSpeedMbps { get; set; }
    public decimal? DownloadSpeedMegabytesPerSecond { get; set; }
    public decimal? UploadSpeedMbps { get; set; }
    public decimal? UploadSpeedMegabytesPerSecond { get; set; }
    public decimal? LoadedLatencyMs { get; set; }
    public decimal? UploadLatencyMs { get; set; }
    public DateTime TestStartedAt { get; set; }
    public DateTime TestCompletedAt { get; set; }
    public int? DurationMs { get; set; }
}

public class SampleSubmission
{
    [Required, StringLength(128, MinimumLength = 16)]
    public string Token { get; set; } = "";

    [MaxLength(1000)]
    public List<SampleDto> Samples { get; set; } = [];
}
