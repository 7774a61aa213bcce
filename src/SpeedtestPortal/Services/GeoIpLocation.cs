namespace SpeedtestPortal.Services;

/// <summary>Normalized visitor location and IP ownership information.</summary>
public sealed record GeoIpLocation(
    string? Isp = null,
    string? Asn = null,
    string? City = null,
    string? Country = null,
    double? Latitude = null,
    double? Longitude = null,
    string? NetworkOwner = null)
{
    /// <summary>True once every value a result stores is known, so no further source is asked.</summary>
    public bool Complete => (Isp ?? NetworkOwner) is not null && Asn is not null && City is not null && Country is not null;

    /// <summary>Copies missing values from the next source asked.</summary>
    public GeoIpLocation Fill(GeoIpLocation next) =>
        new(Isp ?? next.Isp,
            Asn ?? next.Asn,
            City ?? next.City,
            Country ?? next.Country,
            Latitude ?? next.Latitude,
            Longitude ?? next.Longitude,
            NetworkOwner ?? next.NetworkOwner);
}
