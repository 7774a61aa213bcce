/*
 * One stored test run: database Id, public ResultId, test token and idempotency key, then the
 * client's address and network details, the server and sponsor, and the measurements. Every
 * measurement is nullable, and each speed is held both in Mbps and in megabytes per second.
 */
namespace SpeedtestPortal.Models;

public class SpeedTestResult
{
    public long Id { get; set; }
    public Guid ResultId { get; set; }
    public string TestToken { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public string ClientIp { get; set; } = "";
    public string? ClientIpv6 { get; set; }
    public string? Isp { get; set; }
    public string? Asn { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    public string? ConnectionType { get; set; }
    public string? UserAgent { get; set; }
    /// <summary>
    /// The server's name and sponsor are stored on the result itself rather than reached through
    /// ServerId, which may be null.
    /// </summary>
    public int? ServerId { get; set; }
    public string? ServerName { get; set; }
    public string? SponsorName { get; set; }
    public string? SponsorUrl { get; set; }
    public string TestMode { get; set; } = "";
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
    public DateTime CreatedAt { get; set; }
}
