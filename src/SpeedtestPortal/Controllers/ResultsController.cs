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

        var node = await database.GetNodeIdentityAsync(input.ServerId ?? 0);
        if (node.Name is null)
        {
            return BadRequest(new { error = "unknownNode" });
        }

        // Everything the server knows better than the browser is set here, whatever was sent.
        var location = await geoIp.LookupAsync(clientIp);
        input.ResultId = Guid.NewGuid();
        input.TestToken = tokenHash;
        input.ClientIp = clientIp;
        input.ClientIpv6 = HttpContext.Connection.RemoteIpAddress?.AddressFamily == AddressFamily.InterNetworkV6 ? clientIp : null;
        (input.Isp, input.Asn, input.City, input.Country) = (location.Isp, location.Asn, location.City, location.Country);
        input.ConnectionType = GeoIpService.DetectConnectionType(clientIp);
        input.UserAgent = Request.Headers.UserAgent.ToString() is { Length: > 0 } agent ? agent[..Math.Min(agent.Length, 500)] : null;
        (input.ServerName, input.SponsorName, input.SponsorUrl) = node;
        try
        {
            // Samples follow in their own request once the page has the result's id.
            return Ok(new { resultId = await database.SaveResultAsync(input, []) });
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

/// <summary>A result as the browser sends it, with the raw token that proves it is the sender's.</summary>
public class ResultSubmission : SpeedTestResult
{
    [Required, StringLength(128, MinimumLength = 16)]
    public string Token { get; set; } = "";
}

public class SampleSubmission
{
    [Required, StringLength(128, MinimumLength = 16)]
    public string Token { get; set; } = "";

    [MaxLength(1000)]
    public List<SampleDto> Samples { get; set; } = [];
}
