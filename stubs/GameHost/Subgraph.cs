// Stand-in for the game's GraphQL subgraphs: answers each top-level field of a query with the seeded value for that field name.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameHost;

/// <summary>
/// Answers a GraphQL request from seeded lists. Each top-level field, under its alias, gets the
/// seeded value for its name. A list is filtered by flat where conditions, sorted by orderBy, then
/// cut by skip and first, which may come from variables. Nested selections are ignored, whole
/// seeded objects are returned, and an unseeded field gives an empty list.
/// </summary>
public class Subgraph
{
    readonly JObject _fields;

    public Subgraph(JObject seed) => _fields = (JObject)seed["fields"]!;

    public JToken Answer(JObject request)
    {
        var variables = request["variables"] as JObject ?? new JObject();
        var data = new JObject();
        foreach (var (alias, name, args) in TopLevelFields(request["query"]?.ToString() ?? ""))
        {
            var value = _fields[name]?.DeepClone() ?? new JArray();
            if (value is JArray list)
                value = new JArray(Ordered(Filtered(list, args), args)
                    .Skip(IntArgument(args, "skip", variables) ?? 0).Take(IntArgument(args, "first", variables) ?? int.MaxValue));
            data[alias] = value;
        }
        return new JObject { ["data"] = data };
    }

    // The flat conditions of `where: {...}` (field, field_in, _not, _gt, _gte, _lt, _lte); a seeded item without the field passes.
    static IEnumerable<JToken> Filtered(JArray items, string args)
    {
        var where = Regex.Match(args, @"where\s*:\s*\{(.*)\}", RegexOptions.Singleline);
        if (!where.Success) return items;
        var conditions = Regex.Matches(where.Groups[1].Value, @"(\w+)\s*:\s*(\[[^\]]*\]|""[^""]*""|[^,\s}]+)")
            .Select(m => (Field: m.Groups[1].Value, Value: m.Groups[2].Value)).ToList();
        return items.Where(item => conditions.All(c => Matches(item, c.Field, c.Value)));
    }

    static bool Matches(JToken item, string condition, string expected)
    {
        var op = Regex.Match(condition, "_(in|not|gt|gte|lt|lte)$");
        var field = op.Success ? condition.Substring(0, op.Index) : condition;
        if (item[field] is not JValue actual) return true;
        var value = actual.ToString().ToLowerInvariant();
        if (op.Groups[1].Value == "in")
            return Regex.Matches(expected, "\"([^\"]*)\"|[^\\[\\],\\s]+").Select(m => m.Value.Trim('"').ToLowerInvariant()).Contains(value);
        var compared = Compare(value, expected.Trim('"').ToLowerInvariant());
        return op.Groups[1].Value switch
        {
            "not" => compared != 0,
            "gt" => compared > 0,
            "gte" => compared >= 0,
            "lt" => compared < 0,
            "lte" => compared <= 0,
            _ => compared == 0
        };
    }

    static int Compare(string a, string b) =>
        System.Numerics.BigInteger.TryParse(a, out var x) && System.Numerics.BigInteger.TryParse(b, out var y) ? x.CompareTo(y) : string.CompareOrdinal(a, b);

    static IEnumerable<JToken> Ordered(IEnumerable<JToken> items, string args)
    {
        var orderBy = Regex.Match(args, @"orderBy\s*:\s*(\w+)");
        if (!orderBy.Success) return items;
        var field = orderBy.Groups[1].Value;
        // Sorts numerically when both values parse as integers and by ordinal text otherwise. An
        // item without the field sorts as an empty string.
        var sorted = items.OrderBy(i => i[field]?.ToString() ?? "", Comparer<string>.Create(Compare));
        return Regex.IsMatch(args, @"orderDirection\s*:\s*desc") ? sorted.Reverse() : sorted;
    }

    static int? IntArgument(string args, string name, JObject variables)
    {
        var match = Regex.Match(args, $@"(?<![\w$]){name}\s*:\s*(\$?\w+)");
        if (!match.Success) return null;
        var value = match.Groups[1].Value;
        var token = value.StartsWith("$") ? variables[value.Substring(1)] : value;
        return token == null || token.Type == JTokenType.Null ? null : int.Parse(token.ToString());
    }

    // (alias, field name, argument text) of each field in the query's outermost selection set.
    static IEnumerable<(string Alias, string Name, string Args)> TopLevelFields(string query)
    {
        query = Regex.Replace(query, "#[^\n]*", "");
        var i = query.IndexOf('{') + 1;
        if (i == 0) yield break;
        while (i < query.Length)
        {
            while (i < query.Length && (char.IsWhiteSpace(query[i]) || query[i] == ',')) i++;
            if (i >= query.Length || query[i] == '}') yield break;
            var alias = Identifier(query, ref i);
            var name = alias;
            Skip(query, ref i);
            if (i < query.Length && query[i] == ':')
            {
                i++;
                Skip(query, ref i);
                name = Identifier(query, ref i);
                Skip(query, ref i);
            }
            var args = "";
            if (i < query.Length && query[i] == '(')
            {
                var start = i;
                Balanced(query, ref i, '(', ')');
                args = query.Substring(start + 1, i - start - 2);
                Skip(query, ref i);
            }
            if (i < query.Length && query[i] == '{') Balanced(query, ref i, '{', '}');
            if (alias.Length == 0) yield break;
            yield return (alias, name, args);
        }
    }

    static void Skip(string s, ref int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
    }

    static string Identifier(string s, ref int i)
    {
        var start = i;
        while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
        return s.Substring(start, i - start);
    }

    static void Balanced(string s, ref int i, char open, char close)
    {
        var depth = 0;
        var quoted = false;
        do
        {
            if (s[i] == '"') quoted = !quoted;
            else if (!quoted && s[i] == open) depth++;
            else if (!quoted && s[i] == close) depth--;
            i++;
        } while (i < s.Length && depth > 0);
    }
}
