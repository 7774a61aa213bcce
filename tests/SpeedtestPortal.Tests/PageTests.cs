/*
 * Renders portal pages through the shared test host and checks their markup: localized navigation
 * labels, the Content-Security-Policy nonce on every script tag, the embed's framing policy and
 * selected node, and each main page's root marker. One test drives RequestNonceTagHelper by hand
 * with a bare HttpContext, so it needs no running pipeline.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Razor.TagHelpers;
using SpeedtestPortal.Middleware;
using SpeedtestPortal.TagHelpers;

namespace SpeedtestPortal.Tests;

public sealed class PageTests(PortalFactory factory) : IClassFixture<PortalFactory>
{
    [Theory]
    [InlineData("vi", "Đo tốc độ", "Lịch sử", "Thống kê")]
    [InlineData("en", "Speed test", "History", "Statistics")]
    public async Task The_layout_localizes_its_navigation_and_gives_every_script_the_nonce(string lang, string test, string history, string statistics)
    {
        var response = await factory.CreateClient().GetAsync("/history?lang=" + lang);
        // Decoding first lets the Vietnamese labels match even where the page writes their letters
        // as HTML entities.
        var page = WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
        foreach (var label in new[] { test, history, statistics }) Assert.Contains($">{label}</span>", page);
        Assert.Contains("class=\"masthead\"", page);
        // The nonce is taken from this response's header rather than fixed, and every opening
        // script tag must carry exactly that value.
        var nonce = Regex.Match(response.Headers.GetValues("Content-Security-Policy").Single(), "'nonce-([^']+)'").Groups[1].Value;
        var scripts = Regex.Matches(page, "<script[^>]*>").Select(m => m.Value).ToList();
        // The lower bound keeps the check from passing on a page that renders few or no scripts.
        Assert.True(scripts.Count >= 12);
        Assert.All(scripts, script => Assert.Contains($"nonce=\"{nonce}\"", script));
    }

    [Fact]
    public void An_inline_script_marked_for_the_nonce_gets_it()
    {
        var http = new DefaultHttpContext();
        // The nonce goes into HttpContext.Items under SecurityHeadersMiddleware.NonceKey, the slot
        // the helper reads, so no middleware has to run.
        http.Items[SecurityHeadersMiddleware.NonceKey] = "abc";
        var helper = new RequestNonceTagHelper { AddNonce = true, ViewContext = new ViewContext { HttpContext = http } };
        var output = new TagHelperOutput("script", [], (_, _) => Task.FromResult<TagHelperContent>(new DefaultTagHelperContent()));
        helper.Process(new TagHelperContext([], new Dictionary<object, object>(), "id"), output);
        Assert.Equal("abc", output.Attributes["nonce"]?.Value);
    }

    [Fact]
    public async Task The_embed_has_no_masthead_and_credits_the_portal()
    {
        var node = await TestData.CreateNodeAsync(factory, "Embed node");
        // A node is created first so the embed's server list has an option whose value equals the
        // host parameter and is marked selected.
        var response = await factory.CreateClient().GetAsync($"/embed?theme=light&host={node}");
        var page = await response.Content.ReadAsStringAsync();
        Assert.DoesNotContain("class=\"masthead\"", page);
        Assert.Contains("<a href=\"http://localhost:5080\"", page);
        // Unlike the other pages, the embed's policy lets any site frame it.
        Assert.Contains("frame-ancestors *", response.Headers.GetValues("Content-Security-Policy").Single());
        Assert.Matches($"<option[^>]*value=\"{node}\"[^>]*selected", page);
    }

    [Theory]
    [InlineData("/", "id=\"speedtest\"")]
    [InlineData("/history", "history-page")]
    [InlineData("/analytics", "analytics-page")]
    [InlineData("/nodes", "nodes-page")]
    public async Task Each_page_renders(string path, string root)
    {
        var page = await factory.CreateClient().GetStringAsync(path);
        Assert.Contains(root, page);
    }
}
