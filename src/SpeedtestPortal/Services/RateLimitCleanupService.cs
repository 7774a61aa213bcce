/*
 * A background loop that calls CleanupRateLimitsAsync once per tick of RateLimits:CleanupMinutes
 * (10 when unset), with the first run one interval after start. A failed cleanup is logged and the
 * loop continues, while cancellation is not caught, so host shutdown ends the loop.
 */
namespace SpeedtestPortal.Services;

/// <summary>Clears ended rate-limit windows at the interval RateLimits:CleanupMinutes sets.</summary>
public sealed class RateLimitCleanupService(DatabaseService database, IConfiguration configuration, ILogger<RateLimitCleanupService> logger) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromMinutes(configuration.GetValue("RateLimits:CleanupMinutes", 10)));
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            try
            {
                await database.CleanupRateLimitsAsync();
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogError(ex, "Rate-limit cleanup failed");
            }
        }
    }
}
