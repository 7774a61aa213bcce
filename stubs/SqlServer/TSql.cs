// Part of the SQL Server stand-in (see Program.cs).
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer;

/// <summary>
/// Rewrites the T-SQL the portal sends into PostgreSQL. Table and column names (and aliases given
/// with AS) are quoted in schema.pg.sql's spelling; TOP becomes LIMIT, OUTER APPLY a LATERAL join,
/// ISNULL COALESCE, CONVERT a CAST, DATEADD interval arithmetic; ORDER BY sorts NULL lowest as SQL
/// Server does; a WITH (UPDLOCK, HOLDLOCK) hint becomes a table lock held to the commit.
/// GETUTCDATE, SYSUTCDATETIME, COUNT, COUNT_BIG, SUM and AVG are functions of schema.pg.sql.
/// Parameters stay @Name, which Npgsql binds by name.
/// </summary>
public static partial class TSql
{
    [GeneratedRegex(@"\s+|N?'(?:[^']|'')*'|\[[^\]]*\]|@\w+|\w+|<=|>=|<>|!=|\S")]
    private static partial Regex TokenPattern();

    [GeneratedRegex(@"^[A-Za-z_]\w*$")]
    private static partial Regex WordPattern();

    private static readonly HashSet<string> TypeWords = new(StringComparer.OrdinalIgnoreCase)
        { "int", "bigint", "bit", "date", "datetime", "datetime2", "decimal", "nvarchar", "varchar", "uniqueidentifier" };

    private static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
        { ["datetime2"] = "timestamp", ["datetime"] = "timestamp(3)", ["date"] = "date", ["int"] = "int", ["bigint"] = "bigint" };

    public static string Translate(string sql, IReadOnlyDictionary<string, string> names, bool inTransaction)
    {
        var tokens = TokenPattern().Matches(sql).Select(m => m.Value).Where(t => !string.IsNullOrWhiteSpace(t))
            .Select(t => t.StartsWith('[') ? t[1..^1] : t).ToList();
        var aliases = new Dictionary<string, string>(names, StringComparer.OrdinalIgnoreCase);
        for (var i = 1; i < tokens.Count; i++)
            if (tokens[i - 1].Equals("AS", StringComparison.OrdinalIgnoreCase) && WordPattern().IsMatch(tokens[i]) && !TypeWords.Contains(tokens[i]))
                aliases.TryAdd(tokens[i], tokens[i]);
        for (var i = 0; i < tokens.Count; i++)
            if (WordPattern().IsMatch(tokens[i]) && aliases.TryGetValue(tokens[i], out var name)) tokens[i] = '"' + name + '"';

        // Parenthesized groups become nested lists, so each rewrite sees one level at a time.
        var stack = new Stack<List<object>>();
        stack.Push([]);
        foreach (var token in tokens)
        {
            if (token == "(") stack.Push([]);
            else if (token == ")" && stack.Count > 1) { var group = stack.Pop(); stack.Peek().Add(group); }
            else stack.Peek().Add(token);
        }
        var locks = new List<string>();
        var root = stack.Peek();
        Rewrite(root, locks);
        var text = Render(root);
        // The lock stands in for the key-range lock: it lasts until the transaction ends.
        if (inTransaction) foreach (var table in locks.Distinct()) text = $"LOCK TABLE {table} IN SHARE ROW EXCLUSIVE MODE; {text}";
        return text;
    }

    private static bool Is(List<object> list, int i, string word) =>
        i < list.Count && list[i] is string s && s.Equals(word, StringComparison.OrdinalIgnoreCase);

    private static void Rewrite(List<object> list, List<string> locks)
    {
        foreach (var group in list.OfType<List<object>>()) Rewrite(group, locks);
        for (var i = 0; i < list.Count; i++)
        {
            if (Is(list, i, "ISNULL")) list[i] = "COALESCE";
            else if (Is(list, i, "CONVERT") && i + 1 < list.Count && list[i + 1] is List<object> convert)
            {
                var args = Split(convert);
                list[i] = "CAST";
                list[i + 1] = new List<object>([.. args[1], "AS", Types[(string)args[0][0]]]);
            }
            else if (Is(list, i, "DATEADD") && i + 1 < list.Count && list[i + 1] is List<object> add)
            {
                var args = Split(add);
                list[i] = new List<object>([new List<object>(args[2]), "+", new List<object>(args[1]), "*", "INTERVAL", $"'1 {args[0][0]}'"]);
                list.RemoveAt(i + 1);
            }
            else if (Is(list, i, "OUTER") && Is(list, i + 1, "APPLY"))
            {
                list[i] = "LEFT JOIN"; list[i + 1] = "LATERAL";
                var alias = i + 3 + (Is(list, i + 3, "AS") ? 1 : 0);
                list.Insert(alias + 1, "ON true");
            }
            else if (Is(list, i, "WITH") && i + 1 < list.Count && list[i + 1] is List<object> hints)
            {
                // Table hints follow the (possibly qualified) table name.
                var table = i - 1;
                while (table > 1 && list[table - 1] is ".") table -= 2;
                if (hints.Any(h => h is string s && (s.Equals("UPDLOCK", StringComparison.OrdinalIgnoreCase) || s.Equals("HOLDLOCK", StringComparison.OrdinalIgnoreCase))))
                    locks.Add(Render(list.GetRange(table, i - table)));
                list.RemoveRange(i, 2);
                i--;
            }
        }
        // SQL Server sorts NULL lowest.
        for (var i = 0; i + 1 < list.Count; i++)
        {
            if (!Is(list, i, "ORDER") || !Is(list, i + 1, "BY")) continue;
            var j = i + 2;
            while (true)
            {
                while (j < list.Count && list[j] is not "," && list[j] is not ";") j++;
                list.Insert(j, Is(list, j - 1, "DESC") ? "NULLS LAST" : "NULLS FIRST");
                j++;
                if (j >= list.Count || list[j] is not ",") break;
                j++;
            }
        }
        // TOP (n) becomes LIMIT n at the end of its statement.
        for (var i = 0; i + 1 < list.Count; i++)
        {
            if (!Is(list, i, "TOP")) continue;
            var count = list[i + 1];
            list.RemoveRange(i, 2);
            var end = list.FindIndex(i, x => x is ";");
            list.InsertRange(end < 0 ? list.Count : end, ["LIMIT", count]);
        }
    }

    private static List<List<object>> Split(List<object> args)
    {
        var parts = new List<List<object>> { new() };
        foreach (var item in args)
            if (item is ",") parts.Add([]);
            else parts[^1].Add(item);
        return parts;
    }

    private static string Render(List<object> list)
    {
        var sb = new StringBuilder();
        foreach (var item in list)
        {
            var text = item is List<object> group ? "(" + Render(group) + ")" : (string)item;
            if (sb.Length > 0 && text != "." && sb[^1] != '.') sb.Append(' ');
            sb.Append(text);
        }
        return sb.ToString();
    }
}
