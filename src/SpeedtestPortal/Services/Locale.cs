namespace SpeedtestPortal.Services;

/// <summary>Localized metadata loaded from the shared locale catalog.</summary>
public sealed record Locale(string Code, string Country, string Name, bool Rtl);
