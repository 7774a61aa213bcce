/*
 * Exposes an admin JSON API under api/nodes for server nodes, host registrations, the host
 * auto-approval setting and host statistics, all backed by DatabaseService. Every action first
 * calls AuthorizationError and returns its result unchanged when it is not null, so no database
 * call runs for a rejected request. Save and Normalize share ValidateEndpointAsync, so Normalize
 * applies the same URL check that Save applies before storing. Responses are marked no-store and
 * pass through the node-admin rate-limit policy.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

/// <summary>
/// With ApiController, input models bind automatically and a DataAnnotations failure on them
/// returns 400 before the action body, and so before the admin key check.
/// </summary>
[ApiController]
[Route("api/nodes")]
[EnableRateLimiting("node-admin")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class NodesApiController(DatabaseService database, IConfiguration configuration, IWebHostEnvironment environment) : ControllerBase
{
    [HttpGet]
    public async Task<IActionResult> List()
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        var nodes = await database.GetServerNodesAsync(true);

        return Ok(nodes);
    }

    [HttpGet("activity")]
    public async Task<IActionResult> Activity()
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        var activity = await database.GetHostDirectoryActivityAsync();

        return Ok(activity);
    }

    [HttpGet("settings")]
    public async Task<IActionResult> Settings()
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        var autoApprove = await database.AutoApproveHostsAsync();

        return Ok(new { autoApprove });
    }

    /// <summary>
    /// The stored flag is echoed back as the request body itself, not re-read from the database.
    /// </summary>
    [HttpPost("settings")]
    public async Task<IActionResult> SetSettings(HostApproval input)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        await database.SetHostApprovalAsync(input.AutoApprove);

        return Ok(input);
    }

    [HttpGet("statistics")]
    public async Task<IActionResult> Statistics(int? hostId = null)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        // A missing hostId fails this pattern and reaches the database as null; hostId=0 or -3
        // gives 400.
        if (hostId is <= 0)
        {
            return BadRequest();
        }

        var statistics = await database.GetHostStatisticsAsync(hostId);

        return Ok(statistics);
    }

    [HttpPost]
    public async Task<IActionResult> Save(NodeInput input, CancellationToken cancellationToken)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        var endpoint = await ValidateEndpointAsync(input.Url, cancellationToken);
        if (endpoint is null)
        {
            return BadRequest(new { error = "invalidNodeUrl" });
        }

        // Since && binds tighter than ||, this rejects exactly one coordinate (Latitude 10 with no
        // Longitude) or a non-blank sponsor URL that TrySponsorUrl refuses; blank sponsor URLs
        // pass.
        if (input.Latitude.HasValue != input.Longitude.HasValue || !string.IsNullOrWhiteSpace(input.SponsorUrl) && !NodeEndpoint.TrySponsorUrl(input.SponsorUrl, out _))
        {
            return BadRequest(new { error = "invalidNodeDetails" });
        }

        // Text fields are trimmed, missing City and Country become empty strings, and SponsorUrl
        // stores the value TrySponsorUrl returns, or null when it declines.
        var id = await database.SaveNodeAsync(new SpeedtestPortal.Models.ServerNode
        {
            Id = input.Id,
            Name = input.Name.Trim(),
            City = input.City?.Trim() ?? "",
            Country = input.Country?.Trim() ?? "",
            Url = endpoint,
            IsActive = input.IsActive,
            SortOrder = input.SortOrder,
            Lat = input.Latitude,
            Lng = input.Longitude,
            SponsorName = string.IsNullOrWhiteSpace(input.SponsorName) ? null : input.SponsorName.Trim(),
            SponsorUrl = NodeEndpoint.TrySponsorUrl(input.SponsorUrl, out var sponsor) ? sponsor : null
        });

        // A null id from SaveNodeAsync is reported as 404.
        return id is { } savedId ? Ok(new { id = savedId }) : NotFound();
    }

    [HttpPost("normalize")]
    public async Task<IActionResult> Normalize(NodeAddress input, CancellationToken cancellationToken)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        var endpoint = await ValidateEndpointAsync(input.Url, cancellationToken);

        return endpoint is null ? BadRequest(new { error = "invalidNodeUrl" }) : Ok(new { url = endpoint });
    }

    /// <summary>
    /// The min(1) constraint keeps id 0 or negative from matching this route, so routing answers
    /// before the action runs.
    /// </summary>
    [HttpPost("{id:int:min(1)}/state")]
    public async Task<IActionResult> SetState(int id, NodeState input)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        return await database.SetNodeStateAsync(id, input.IsActive, false) ? Ok(new { id }) : NotFound();
    }

    /// <summary>
    /// Removal goes through the same SetNodeStateAsync call as SetState, with inactive and the last
    /// argument true instead of false; a false result becomes 404 in both.
    /// </summary>
    [HttpDelete("{id:int:min(1)}")]
    public async Task<IActionResult> Remove(int id)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        return await database.SetNodeStateAsync(id, false, true) ? Ok(new { id }) : NotFound();
    }

    /// <summary>
    /// When before is omitted, int.MaxValue is passed to GetRegistrationsAsync.
    /// </summary>
    [HttpGet("registrations")]
    public async Task<IActionResult> Registrations(int before = int.MaxValue)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        var registrations = await database.GetRegistrationsAsync(before);

        return Ok(registrations);
    }

    [HttpPost("registrations/{id:int:min(1)}/review")]
    public async Task<IActionResult> Review(int id, RegistrationReview input)
    {
        if (AuthorizationError() is { } error)
        {
            return error;
        }

        return await database.ReviewRegistrationAsync(id, input.Approve) ? Ok(new { id }) : NotFound();
    }

    /// <summary>
    /// Returns the normalized URL or null; IsAllowedLocal is checked first, so the address lookup
    /// in HasPublicAddressesAsync runs only for endpoints not allowed locally and is cancelled with
    /// the request.
    /// </summary>
    private async Task<string?> ValidateEndpointAsync(string url, CancellationToken cancellationToken)
    {
        if (!NodeEndpoint.TryNormalize(url, out var endpoint))
        {
            return null;
        }

        return NodeEndpoint.IsAllowedLocal(endpoint, configuration) || await NodeEndpoint.HasPublicAddressesAsync(endpoint, cancellationToken) ? endpoint : null;
    }

    /// <summary>
    /// Checks run in a fixed order: plain HTTP outside Development gives 403, a key that fails
    /// IsConfigured gives 503, and a request that fails Matches gives 401; null means authorized.
    /// </summary>
    private IActionResult? AuthorizationError()
    {
        if (!Request.IsHttps && !environment.IsDevelopment())
        {
            return StatusCode(StatusCodes.Status403Forbidden, new { error = "adminHttpsRequired" });
        }

        var key = configuration["Speedtest:NodeAdminKey"];
        if (!HostAdminKey.IsConfigured(key))
        {
            return StatusCode(StatusCodes.Status503ServiceUnavailable, new { error = "adminKeyConfigLength" });
        }

        if (!HostAdminKey.Matches(Request, key))
        {
            return Unauthorized();
        }

        return null;
    }
}

public record NodeAddress([Required, StringLength(500)] string Url);

public record NodeState(bool IsActive);

public record RegistrationReview(bool Approve);

public record HostApproval(bool AutoApprove);

/// <summary>
/// Range and length limits are enforced by model validation; pairing of Latitude with Longitude is
/// checked in Save.
/// </summary>
public class NodeInput
{
    [Range(0, int.MaxValue)]
    public int Id { get; set; }

    [Required]
    [StringLength(200)]
    public string Name { get; set; } = "";

    [StringLength(100)]
    public string? City { get; set; }

    [StringLength(100)]
    public string? Country { get; set; }

    [Required]
    [StringLength(500)]
    public string Url { get; set; } = "";

    public bool IsActive { get; set; }

    public int SortOrder { get; set; }

    [Range(-90, 90)]
    public decimal? Latitude { get; set; }

    [Range(-180, 180)]
    public decimal? Longitude { get; set; }

    [StringLength(200)]
    public string? SponsorName { get; set; }

    [StringLength(500)]
    public string? SponsorUrl { get; set; }
}
