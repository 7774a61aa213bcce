using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpeedtestPortal.Tests;

/// <summary>The real app in-process, with an admin key and room for many requests a minute.</summary>
public sealed class PortalFactory : WebApplicationFactory<Program>
{
    public const string AdminKey = "test-key-1234";

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("Speedtest:NodeAdminKey", AdminKey);
        builder.UseSetting("RateLimits:NodeRegistration", "10000");
        builder.UseSetting("RateLimits:NodeAdmin", "10000");
        builder.UseSetting("RateLimits:Results", "5");
        // The test server has no peer address; a loopback peer lets X-Forwarded-For name the client.
        builder.ConfigureServices(services => services.AddSingleton<IStartupFilter, LoopbackPeer>());
    }

    private sealed class LoopbackPeer : IStartupFilter
    {
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            app.Use((context, nextMiddleware) =>
            {
                context.Connection.RemoteIpAddress = IPAddress.Loopback;
                return nextMiddleware(context);
            });
            next(app);
        };
    }

    public HttpClient CreateAdminClient()
    {
        var client = CreateClient();
        client.DefaultRequestHeaders.Add("X-Node-Admin-Key", AdminKey);
        return client;
    }
}
