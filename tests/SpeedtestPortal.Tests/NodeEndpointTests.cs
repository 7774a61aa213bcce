/*
 * Calls the static NodeEndpoint checks directly, with no host: endpoint normalization, sponsor URL
 * parsing, classification of single IP addresses, host resolution and matching against configured
 * local nodes. Each theory row pairs one input with its expected answer, so changing a rule turns
 * specific rows red.
 */
using System.Net;
using Microsoft.Extensions.Configuration;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Tests;

public sealed class NodeEndpointTests
{
    /// <summary>
    /// Rows expect a bare host to gain https, the host to be lowercased, and surrounding spaces,
    /// credentials, the default port, query, fragment and trailing slash to be dropped. The path, a
    /// non-default port and a punycoded IDN host are kept, and http, ftp or blank input is refused.
    /// </summary>
    [Theory]
    [InlineData("Speed.Example.COM", "https://speed.example.com")]
    [InlineData(" https://user:pw@speed.example.com:443/node/?a=1#top ", "https://speed.example.com/node")]
    [InlineData("https://speed.example.com:8443/", "https://speed.example.com:8443")]
    [InlineData("https://bücher.example", "https://xn--bcher-kva.example")]
    [InlineData("http://speed.example.com", null)]
    [InlineData("ftp://speed.example.com", null)]
    [InlineData("   ", null)]
    public void TryNormalize_gives_one_canonical_https_endpoint(string input, string? expected)
    {
        // The bool and the out value are checked together, so a refused input must also leave the
        // endpoint null.
        Assert.Equal(expected is not null, NodeEndpoint.TryNormalize(input, out var endpoint));
        Assert.Equal(expected, endpoint);
    }

    [Theory]
    [InlineData("https://acme.example/about", true)]
    [InlineData("http://acme.example", false)]
    [InlineData("acme.example", false)]
    [InlineData("", false)]
    public void TrySponsorUrl_takes_absolute_https_only(string input, bool expected) =>
        Assert.Equal(expected, NodeEndpoint.TrySponsorUrl(input, out _));

    [Theory]
    [InlineData("8.8.8.8", true)]
    [InlineData("2001:4860:4860::8888", true)]
    [InlineData("127.0.0.1", false)]
    [InlineData("10.1.2.3", false)]
    [InlineData("172.16.0.1", false)]
    [InlineData("192.168.1.1", false)]
    [InlineData("169.254.1.1", false)]
    [InlineData("100.64.0.1", false)]
    [InlineData("100.128.0.1", true)]
    [InlineData("0.0.0.0", false)]
    [InlineData("224.0.0.1", false)]
    [InlineData("255.255.255.255", false)]
    [InlineData("::1", false)]
    [InlineData("::", false)]
    [InlineData("fe80::1", false)]
    [InlineData("fd00::1", false)]
    [InlineData("ff02::1", false)]
    [InlineData("::ffff:192.168.1.1", false)]
    [InlineData("::ffff:8.8.8.8", true)]
    public void IsPublic_refuses_every_non_public_kind(string address, bool expected) =>
        Assert.Equal(expected, NodeEndpoint.IsPublic(IPAddress.Parse(address)));

    /// <summary>
    /// A name under the reserved .invalid domain cannot resolve, and the test expects that to count
    /// as not public, the same as a loopback literal.
    /// </summary>
    [Fact]
    public async Task HasPublicAddresses_judges_literal_hosts()
    {
        Assert.True(await NodeEndpoint.HasPublicAddressesAsync("https://8.8.8.8", CancellationToken.None));
        Assert.False(await NodeEndpoint.HasPublicAddressesAsync("https://127.0.0.1:9443", CancellationToken.None));
        Assert.False(await NodeEndpoint.HasPublicAddressesAsync("https://no-such-host.invalid", CancellationToken.None));
    }

    [Fact]
    public void IsAllowedLocal_reads_the_listed_endpoints()
    {
        // The listed entry has a trailing slash and the checked one doesn't, so the match expects
        // both to be normalized alike. A different port must not match.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Speedtest:LocalNodes:0"] = "https://127.0.0.1:9443/"
        }).Build();
        Assert.True(NodeEndpoint.IsAllowedLocal("https://127.0.0.1:9443", configuration));
        Assert.False(NodeEndpoint.IsAllowedLocal("https://127.0.0.1:9444", configuration));
    }
}
