/*
 * Flags text containing prohibited terms by folding both the rule terms and the input through one
 * normalization and comparing the results. The JSON rules under the web root are read once, on
 * first use, and split into single-word tokens, multi-word phrases and joined-script tokens, each
 * checked a different way.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SpeedtestPortal.Services;

public sealed partial class HostContentFilter(IWebHostEnvironment environment)
{
    /// <summary>
    /// Lazy defers the file read to the first check; in its default thread-safe mode an exception
    /// from the factory is cached and rethrown on every later access.
    /// </summary>
    private readonly Lazy<(HashSet<string> Tokens, string[][] Phrases, string[] UnspacedTerms)> _terms = new(() =>
    {
        const string relativePath = "locales/host-content-rules.json";
        var path = Path.Combine(environment.WebRootPath, relativePath);
        var content = File.ReadAllText(path, Encoding.UTF8);
        var categories = JsonSerializer.Deserialize<Dictionary<string, string[]>>(content)
            ?? throw new InvalidDataException($"{relativePath} is empty.");
        // Terms pass through the same Normalize as the input, so differences in styling and
        // punctuation cannot stop a match, and Distinct drops terms that fold to the same string.
        var terms = categories.Values.SelectMany(group => group)
            .Select(Normalize)
            .Distinct()
            .ToArray();
        var tokens = terms.Where(term => !term.Contains(' '))
            .ToHashSet(StringComparer.Ordinal);
        var phrases = terms.Where(term => term.Contains(' '))
            .Select(term => term.Split(' '))
            .ToArray();
        // Tokenization drops joined-script spaces. These terms stay as whole tokens and use strict word boundaries.
        var unspaced = tokens.Where(term => UnspacedScript().IsMatch(term)).ToArray();
        return (tokens, phrases, unspaced);
    });

    /// <summary>Matches normalized tokens, Unicode phrases, and unspaced joined-script terms.</summary>
    public bool ContainsProhibitedContent(string text)
    {
        var (tokens, phrases, unspaced) = _terms.Value;
        var normalized = Normalize(text);
        var words = normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return words.Any(tokens.Contains) ||
            unspaced.Any(term => normalized.Contains(term, StringComparison.Ordinal)) ||
            phrases.Any(phrase =>
            {
                // The window start stops at words.Length - phrase.Length, so 5 words and a 2-word
                // phrase try indexes 0 to 3, and a phrase longer than the text tries none.
                for (var index = 0; index <= words.Length - phrase.Length; index++)
                {
                    if (words[index..(index + phrase.Length)].SequenceEqual(phrase))
                    {
                        return true;
                    }
                }

                return false;
            });
    }

    private static string Normalize(string text)
    {
        // For example "Phở—Bò!" becomes "pho bo": format characters are removed, marks after a-z
        // are dropped once decomposed, and each run of characters that are not letters, digits or
        // marks becomes one space, with the ends trimmed.
        var normalized = Invisible().Replace(
            text.Normalize(NormalizationForm.FormKC),
            string.Empty).ToLowerInvariant();
        normalized = LatinMarks().Replace(
            normalized.Normalize(NormalizationForm.FormD),
            "$1").Replace('đ', 'd');
        return Separator().Replace(
            normalized.Normalize(NormalizationForm.FormC),
            " ").Trim();
    }

    // TR30 NFKC does not fold styled or disguised Latin letters, so fold their bounded mark runs before punctuation.

    [GeneratedRegex(@"\p{Cf}")]
    private static partial Regex Invisible();
    [GeneratedRegex("([a-z])\\p{M}+")]
    private static partial Regex LatinMarks();
    [GeneratedRegex(@"[^\p{L}\p{N}\p{M}]+")]
    private static partial Regex Separator();
    [GeneratedRegex(@"[\u0E00-\u0EFF\u1000-\u109F\u1780-\u17FF\u3040-\u30FF\u3400-\u9FFF]")]
    private static partial Regex UnspacedScript();
}
