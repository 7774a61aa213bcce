/*
 * Two shapes of a test server: ServerNode, a mutable listing with an active flag, sort order and
 * optional sponsor, and NodeRegistration, an immutable record of a submitted node with its
 * contact, coordinates, endpoint and status.
 */
namespace SpeedtestPortal.Models;

public class ServerNode
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string City { get; set; } = "";
    public string Country { get; set; } = "";
    public string Url { get; set; } = "";
    public decimal? Lat { get; set; }
    public decimal? Lng { get; set; }
    public bool IsActive { get; set; }
    public int SortOrder { get; set; }
    public string? SponsorName { get; set; }
    public string? SponsorUrl { get; set; }
}

public sealed record NodeRegistration(
    int Id,
    string SponsorName,
    string? SponsorUrl,
    string Contact,
    string Name,
    string City,
    string Country,
    decimal Latitude,
    decimal Longitude,
    string Endpoint,
    string Status,
    DateTime CreatedAt);
