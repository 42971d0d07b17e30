// Part of the ERP API stand-in: the OData $filter subset the jobs send. Comparisons of a field
// with a literal (eq ne gt ge lt le), joined by and/or, with not and parentheses. Literals:
// 'strings' ('' for a quote), numbers, true/false, null, and unquoted dates, date-times and guids.
// Anything else (functions such as contains) is refused with 400.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using static StandIn.StandInServer;

namespace StandIn;

public class ODataFilter
{
    readonly List<string> tokens;
    int pos;

    ODataFilter(string text) => tokens = Tokenize(text);

    /// <summary>A test for records; throws FormatException when the filter is not understood.</summary>
    public static Func<JsonObject, bool> Parse(string text)
    {
        var parser = new ODataFilter(text);
        var test = parser.Or();
        if (parser.pos < parser.tokens.Count) throw new FormatException($"unexpected '{parser.tokens[parser.pos]}'");
        return test;
    }

    Func<JsonObject, bool> Or()
    {
        var left = And();
        while (Accept("or")) { var a = left; var b = And(); left = r => a(r) || b(r); }
        return left;
    }

    Func<JsonObject, bool> And()
    {
        var left = Unary();
        while (Accept("and")) { var a = left; var b = Unary(); left = r => a(r) && b(r); }
        return left;
    }

    Func<JsonObject, bool> Unary()
    {
        if (Accept("not")) { var inner = Unary(); return r => !inner(r); }
        if (Accept("(")) { var inner = Or(); Expect(")"); return inner; }

        string field = Next();
        if (field.StartsWith('\'')) throw new FormatException("a comparison must start with a field name");
        string op = Next().ToLowerInvariant();
        if (op is not ("eq" or "ne" or "gt" or "ge" or "lt" or "le")) throw new FormatException($"unknown operator '{op}'");
        string literal = Next();
        return r =>
        {
            int? c = Compare(Get(r, field), literal);
            return op switch
            {
                "eq" => c == 0,
                "ne" => c != 0,
                "gt" => c > 0,
                "ge" => c >= 0,
                "lt" => c < 0,
                _ => c <= 0,
            };
        };
    }

    /// <summary>The sign of value minus literal; null when they cannot be compared (a missing field).</summary>
    static int? Compare(JsonNode value, string literal)
    {
        if (literal == "null") return value == null ? 0 : 1;
        if (value == null) return null;
        string text = Text(value);
        if (literal.StartsWith('\'')) return Math.Sign(string.CompareOrdinal(text, literal[1..]));
        if (decimal.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out var n)
            && decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            return v.CompareTo(n);
        if (DateTimeOffset.TryParse(literal, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d)
            && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var t))
            return t.CompareTo(d);
        return Math.Sign(string.Compare(text, literal, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A field, or a path into nested objects like address/city.</summary>
    static JsonNode Get(JsonObject record, string path)
    {
        JsonNode node = record;
        foreach (var part in path.Split('/'))
            node = node is JsonObject o ? Field(o, part) : null;
        return node;
    }

    bool Accept(string token)
    {
        if (pos < tokens.Count && tokens[pos].Equals(token, StringComparison.OrdinalIgnoreCase)) { pos++; return true; }
        return false;
    }

    void Expect(string token)
    {
        if (!Accept(token)) throw new FormatException($"'{token}' expected");
    }

    string Next() => pos < tokens.Count ? tokens[pos++] : throw new FormatException("the filter ends too early");

    /// <summary>Words and parentheses; a string literal becomes one token: a quote and its unescaped text.</summary>
    static List<string> Tokenize(string text)
    {
        var tokens = new List<string>();
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c is '(' or ')') { tokens.Add(c.ToString()); i++; continue; }
            if (c == '\'')
            {
                var literal = new StringBuilder("'");
                for (i++; ; i++)
                {
                    if (i >= text.Length) throw new FormatException("a string literal is not closed");
                    if (text[i] != '\'') { literal.Append(text[i]); continue; }
                    if (i + 1 < text.Length && text[i + 1] == '\'') { literal.Append('\''); i++; continue; }
                    i++;
                    break;
                }
                tokens.Add(literal.ToString());
                continue;
            }
            int start = i;
            while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] is not ('(' or ')')) i++;
            tokens.Add(text[start..i]);
        }
        return tokens;
    }
}
