namespace SpeedtestPortal.Models;

/// <summary>One sample as the browser sends it.</summary>
public class SampleDto
{
    public string Phase { get; set; } = "";
    public int TimestampMs { get; set; }
    public decimal SpeedMbps { get; set; }
}

public class SpeedSample : SampleDto
{
    public Guid ResultId { get; set; }
}
