/*
 * Plain data holders: per-ISP aggregate test figures with nullable averages and maxima, and a
 * result paired with its list of samples.
 */
namespace SpeedtestPortal.Models;

public class AnalyticsSummary
{
    public string Isp { get; set; } = "";
    public int TestCount { get; set; }
    public decimal? AvgDownloadMbps { get; set; }
    public decimal? MaxDownloadMbps { get; set; }
    public decimal? AvgUploadMbps { get; set; }
    public decimal? MaxUploadMbps { get; set; }
    public decimal? AvgPingMs { get; set; }
    public decimal? AvgJitterMs { get; set; }
    public decimal? AvgPacketLoss { get; set; }
}

public sealed record ResultPage(SpeedTestResult Result, List<SpeedSample> Samples);
