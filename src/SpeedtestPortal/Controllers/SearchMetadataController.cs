/*
 * Serves per-locale word dictionaries as a script, a robots.txt pointing to the sitemap, and an
 * XML sitemap, all built from LocaleCatalog addresses under the request's path base.
 */
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;
using SpeedtestPortal.Services;

namespace SpeedtestPortal.Controllers;

public sealed class SearchMetadataController(LocaleCatalog catalog) : Controller
{
    [HttpGet("localization/{code}.js")]
    public IActionResult Dictionary(string code)
    {
        var locale = catalog.Find(code);
        if (locale is null)
        {
            return NotFound();
        }

        // An unknown code gives 404; otherwise the serialized words are assigned to
        // window.SpeedWanWords.
        return Content("window.SpeedWanWords = " + JsonSerializer.Serialize(catalog.Words(locale)) + ";", "application/javascript");
    }

    [HttpGet("robots.txt")]
    public IActionResult Robots()
    {
        return Content("User-agent: *\nSitemap: " + catalog.Address(Request.PathBase, "/sitemap.xml", null) + "\n", "text/plain");
    }

    [HttpGet("sitemap.xml")]
    public IActionResult Sitemap()
    {
        XNamespace map = "http://www.sitemaps.org/schemas/sitemap/0.9";
        XNamespace html = "http://www.w3.org/1999/xhtml";
        // Each route is paired with each locale; with two routes and three locales this yields six
        // url entries, each carrying three alternate links plus an x-default link to the vi
        // address.
        var urls = from route in new[] { "/", "/analytics" }
                   from locale in catalog.All
                   select new XElement(map + "url",
                       new XElement(map + "loc", catalog.Address(Request.PathBase, route, locale)),
                       catalog.All.Select(other => Alternate(other.Code, catalog.Address(Request.PathBase, route, other))),
                       Alternate("x-default", catalog.Address(Request.PathBase, route, catalog.Find("vi"))));

        // The query is lazy, so this local function runs only when the document below is built.
        XElement Alternate(string language, string href)
        {
            return new XElement(html + "link",
                new XAttribute("rel", "alternate"),
                new XAttribute("hreflang", language),
                new XAttribute("href", href));
        }

        var document = new XDocument(
            new XElement(map + "urlset",
                new XAttribute(XNamespace.Xmlns + "xhtml", html),
                urls));

        return Content(document.ToString(), "application/xml");
    }
}
