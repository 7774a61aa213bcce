/*
 * Configures and starts the portal: it registers the singletons, the rate-limit cleanup worker,
 * one named HttpClient for each GeoIP provider, two per-address rate-limit policies and forwarded
 * headers, then builds the middleware pipeline in order.
 */
using System.Threading.RateLimiting;
using Microsoft.AspNetCore.HttpOverrides;
using SpeedtestPortal.Middleware;
using SpeedtestPortal.Services;

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;

builder.Services.AddControllersWithViews();
builder.Services.AddSingleton<DatabaseService>();
builder.Services.AddSingleton<LocaleCatalog>();
builder.Services.AddSingleton<HostContentFilter>();
builder.Services.AddSingleton<GeoIpService>();
builder.Services.AddSingleton<PublicHostVerifier>();
builder.Services.AddHostedService<RateLimitCleanupService>();
builder.Services.AddDataProtection();
builder.Services.AddHttpClient();
foreach (var provider in new[] { "ipwho", "ipwho-free", "ipin" })
{
    builder.Services.AddHttpClient(provider, client =>
    {
        // This delegate runs when a client of that name is created, so a missing GeoIP:Providers
        // setting fails at first use, not at startup.
        client.BaseAddress = new Uri(configuration[$"GeoIP:Providers:{provider}"]!);
        client.Timeout = TimeSpan.FromSeconds(5);
    });
}
builder.Services.AddRateLimiter(options =>
{
    options.RejectionStatusCode = StatusCodes.Status429TooManyRequests;
    // Endpoints opt in by policy name; when RateLimits:<setting> is missing the limit is 30 a
    // minute, and requests with no remote address share one empty-string partition.
    foreach (var (policy, setting) in new[] { ("node-registration", "NodeRegistration"), ("node-admin", "NodeAdmin") })
    {
        // Each client address gets its own window of the configured number of requests a minute.
        options.AddPolicy(policy, context => RateLimitPartition.GetFixedWindowLimiter(
            context.Connection.RemoteIpAddress?.ToString() ?? "",
            _ => new FixedWindowRateLimiterOptions
            {
                PermitLimit = configuration.GetValue($"RateLimits:{setting}", 30),
                Window = TimeSpan.FromMinutes(1)
            }));
    }
});
builder.Services.Configure<ForwardedHeadersOptions>(options =>
    options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto);

var app = builder.Build();

// Runs first so that the rate limiter and the later middleware see the forwarded client address
// and scheme; by default only headers from a loopback proxy are applied.
app.UseForwardedHeaders();
app.UseMiddleware<SecurityHeadersMiddleware>();
app.Use((context, next) =>
{
    // LocaleCatalog.Select falls back to the visitor's country, which the CDN sends in CF-IPCountry.
    if (context.Request.Headers["CF-IPCountry"].ToString() is { Length: > 0 } country)
    {
        context.Items["CloudflareCountry"] = country;
    }
    return next(context);
});
app.UseStaticFiles();
app.UseRouting();
// Placed after UseRouting so that the matched endpoint's named policy is known when the limiter
// runs.
app.UseRateLimiter();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}");

app.Run();

public partial class Program;
