/*
 * Loads the locale list once at construction, picks one locale per request and serves cached word
 * dictionaries. Select tries the lang query value, the language cookie, Accept-Language entries,
 * the country in the request items and finally Vietnamese, and stores its result in the request
 * items so later calls in the same request reuse it. Missing files and keys fall back to English.
 */
using System.Collections.Concurrent;
using System.Text.Json;

namespace SpeedtestPortal.Services;

/// <summary>Resolves bounded locales and caches shared UI dictionaries.</summary>
public sealed class LocaleCatalog
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly string _directory;
    private readonly ConcurrentDictionary<string, IReadOnlyDictionary<string, string>> _words = new();

    public LocaleCatalog(IWebHostEnvironment environment, IConfiguration configuration)
    {
        _directory = Path.Combine(environment.WebRootPath, "locales");
        var locales = JsonSerializer.Deserialize<Locale[]>(
            File.ReadAllText(Path.Combine(_directory, "catalog.json")), Json)!;
        var ordered = new List<Locale>();
        // The first two catalog entries keep their file order, and the rest are sorted by name,
        // case-insensitively.
        ordered.AddRange(locales.Take(2));
        ordered.AddRange(locales.Skip(2).OrderBy(
            locale => locale.Name, StringComparer.InvariantCultureIgnoreCase));
        All = ordered.AsReadOnly();
        // Trailing slashes are trimmed so Address can append a path base that starts with a slash
        // without doubling it.
        Origin = configuration["PublicOrigin"]?.TrimEnd('/') ?? "https://speed-portal.example";
    }

    public IReadOnlyList<Locale> All { get; }
    public string Origin { get; }

    /// <summary>Exact code; callers use an explicit match when inference is needed.</summary>
    public Locale? Find(string? code) =>
        All.FirstOrDefault(locale => locale.Code.Equals(code, StringComparison.OrdinalIgnoreCase));

    private Locale? Match(string code)
    {
        var primary = code.Split('-')[0];
        if (primary.Equals("zh", StringComparison.OrdinalIgnoreCase))
        {
            // Any subtag TW, HK, MO or Hant picks zh-Hant, so zh-HK gives zh-Hant while zh, zh-CN
            // or zh-SG give zh-Hans.
            var traditional = code.Split('-').Skip(1).Any(part =>
                new[] { "TW", "HK", "MO", "Hant" }.Contains(part, StringComparer.OrdinalIgnoreCase));
            return Find(traditional ? "zh-Hant" : "zh-Hans");
        }
        // Other tags try the exact code, then the primary subtag, then an alias: pt-BR falls back
        // to pt, and no-NO falls back to nb when neither no-NO nor no exists.
        return Find(code) ?? Find(primary) ?? Find(primary switch { "no" => "nb", "tl" => "fil", _ => null });
    }

    public Locale Select(HttpContext context)
    {
        if (context.Items[typeof(LocaleCatalog)] is Locale locale)
        {
            return locale;
        }
        var explicitValue = context.Request.Query["lang"].ToString();
        var explicitLocale = Find(explicitValue);
        // lang=auto skips the cookie so that header and country inference run, while an unknown
        // value other than auto falls back to the cookie.
        if (!explicitValue.Equals("auto", StringComparison.OrdinalIgnoreCase) && explicitLocale is null)
        {
            explicitLocale = Find(context.Request.Cookies["speedtest-language"]);
        }
        // Entries without a quality count as 1 and q=0 entries are left out, and the stable sort
        // keeps header order among equal qualities.
        locale = explicitLocale
            ?? context.Request.GetTypedHeaders().AcceptLanguage
                .OrderByDescending(value => value.Quality ?? 1)
                .Where(value => value.Quality != 0)
                .Select(value => Match(value.Value.ToString()))
                .FirstOrDefault(value => value is not null)
            ?? (context.Items["CloudflareCountry"] is string country
                ? All.FirstOrDefault(value => value.Country.Equals(country, StringComparison.OrdinalIgnoreCase))
                : null)
            ?? Find("vi")!;
        context.Items[typeof(LocaleCatalog)] = locale;
        return locale;
    }

    public IReadOnlyDictionary<string, string> Words(Locale locale) =>
        _words.GetOrAdd(locale.Code, code =>
        {
            var path = Path.Combine(_directory, code + ".json");
            if (!File.Exists(path))
            {
                // A missing file caches the English dictionary under the requested code.
                return Words(Find("en")!);
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(
                File.ReadAllText(path), Json)!;
        });

    /// <summary>Vietnamese is intentionally complete; English is the last fallback.</summary>
    public string Text(Locale locale, string key) =>
        Words(locale).GetValueOrDefault(key)
        ?? Words(Find("en")!).GetValueOrDefault(key)
        ?? key;

    public string Address(PathString pathBase, string path, Locale? locale = null) =>
        Origin + pathBase + path + (locale is null
            ? ""
            : "?lang=" + Uri.EscapeDataString(locale.Code));
}
