/*
 * Checks which dictionary script the history page links for each mix of lang query, language
 * cookie, Accept-Language and CF-IPCountry headers. Each row is sent as one request, and the
 * returned HTML is searched for the chosen locale's script path.
 */
namespace SpeedtestPortal.Tests;

public sealed class LocaleSelectionTests(PortalFactory factory) : IClassFixture<PortalFactory>
{
    /// <summary>
    /// Rows expect, in order: the query beats everything, the cookie beats the header, auto and
    /// unknown codes are ignored, q=0 entries are skipped, the country is the fallback, and vi when
    /// nothing is sent.
    /// </summary>
    [Theory]
    [InlineData("?lang=en", "vi", "vi", "VN", "en")]
    [InlineData("", "en", "vi", null, "en")]
    [InlineData("?lang=auto", "en", "fr, zh-TW;q=0.8", null, "zh-Hant")]
    [InlineData("?lang=xx", null, "no;q=0.5, zh;q=0", null, "nb")]
    [InlineData("", null, "fr", "PH", "fil")]
    [InlineData("", null, null, null, "vi")]
    public async Task The_page_loads_the_dictionary_of_the_chosen_locale(string query, string? cookie, string? acceptLanguage, string? country, string expected)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, "/history" + query);
        if (cookie is not null) request.Headers.Add("Cookie", "speedtest-language=" + cookie);
        if (acceptLanguage is not null) request.Headers.Add("Accept-Language", acceptLanguage);
        if (country is not null) request.Headers.Add("CF-IPCountry", country);
        var page = await (await factory.CreateClient().SendAsync(request)).Content.ReadAsStringAsync();
        Assert.Contains($"src=\"/localization/{expected}.js\"", page);
    }
}
