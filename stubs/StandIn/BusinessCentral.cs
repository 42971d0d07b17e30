// Stands in for the ERP API (Microsoft Dynamics 365 Business Central, OData v4 JSON) under /bc/...
// and for the OAuth token endpoint (POST .../oauth2/v2.0/token) that issues its tokens. Any path
// under /bc/ is served generically: the last segment names the collection, optionally with a key
// in parentheses; the records come from the Store. Tokens are issued but not checked.
using System.Text.Json.Nodes;
using static StandIn.StandInServer;

namespace StandIn;

public static class BusinessCentral
{
    /// <summary>The fields a single key value, e.g. salesOrders(x) or subscriptions('x'), is matched against.</summary>
    static readonly string[] KeyFields = { "id", "systemId", "subscriptionId", "number", "no", "code" };
    static long etagCounter;

    public static void Map(WebApplication app, Store store)
    {
        // Token endpoint under any tenant prefix; it runs ahead of the routes so /bc/... works too.
        app.Use(async (ctx, next) =>
        {
            string path = ctx.Request.Path.Value ?? "";
            if (HttpMethods.IsPost(ctx.Request.Method) && (path.EndsWith("/oauth2/v2.0/token") || path.EndsWith("/oauth2/token")))
                await Json(new JsonObject
                {
                    ["token_type"] = "Bearer",
                    ["expires_in"] = 3599,
                    ["ext_expires_in"] = 3599,
                    ["access_token"] = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"),
                }).ExecuteAsync(ctx);
            else
                await next();
        });

        app.Map("/bc/{**path}", async (HttpContext ctx) =>
        {
            string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            IResult result;
            lock (store.Lock) result = Serve(ctx.Request, body, store);
            await result.ExecuteAsync(ctx);
        });
    }

    public static JsonObject Error(string code, string message) =>
        new() { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };

    static IResult Serve(HttpRequest req, string body, Store store)
    {
        string method = req.Method.ToUpperInvariant();
        var query = Query(req.QueryString.Value);
        var segs = req.Path.Value.Trim('/').Split('/').ToList();
        // An empty segment (e.g. a whole URL pasted into the path) names nothing the API serves.
        if (segs.Contains("")) return Json(Error("NotFound", $"No resource at {req.Path.Value}"), 404);

        // A trailing Microsoft.NAV.<action> or $count applies to what the path before it names.
        string action = null;
        bool countOnly = false;
        if (segs[^1].StartsWith("Microsoft.NAV.", StringComparison.OrdinalIgnoreCase)) { action = segs[^1]; segs.RemoveAt(segs.Count - 1); }
        else if (segs[^1] == "$count") { countOnly = true; segs.RemoveAt(segs.Count - 1); }
        if (segs.Count < 2) return Json(Error("BadRequest", "The path names no collection"), 400);

        // The collection chain is the last segment plus the keyed segments right before it
        // (companies(...) excepted): salesOrders(x)/salesOrderLines(y). The first of them is a
        // stored collection; the others are arrays inside their parent record.
        int start = segs.Count - 1;
        while (start > 1 && Key(segs[start - 1]) != null && !Name(segs[start - 1]).Equals("companies", StringComparison.OrdinalIgnoreCase))
            start--;
        string prefix = string.Join('/', segs.Take(start));
        JsonArray list = store.Collection(prefix + "/" + Name(segs[start]), Prepare);
        JsonObject record = null;
        for (int i = start; i < segs.Count; i++)
        {
            if (i > start)
            {
                var parent = record;
                list = Field(parent, Name(segs[i])) as JsonArray;
                if (list == null)
                {
                    list = new JsonArray();
                    if (method == "POST" && action == null && i == segs.Count - 1) parent[Name(segs[i])] = list;
                }
            }
            string key = Key(segs[i]);
            record = key == null ? null : Find(list, key);
            if (key != null && record == null)
                return Json(Error("NotFound", $"{segs[i]} does not exist"), 404);
        }

        string name = Name(segs[^1]);
        string context = $"{req.Scheme}://{req.Host}/{prefix}/$metadata#{name}";
        bool keyed = Key(segs[^1]) != null;

        if (action != null)
        {
            if (method != "POST") return MethodNotAllowed(method);
            if (!keyed) return Json(Error("BadRequest", $"{action} is bound to a record; the path must give its key"), 400);
            store.Actions.Add(new JsonObject
            {
                ["at"] = DateTimeOffset.UtcNow.ToString("o"),
                ["action"] = action,
                ["path"] = req.Path.Value,
                ["recordId"] = Text(Field(record, "id")),
                ["body"] = string.IsNullOrWhiteSpace(body) ? null : ParseObject(body) ?? (JsonNode)JsonValue.Create(body),
            });
            return Results.NoContent();
        }

        if (!keyed)
        {
            if (method == "GET") return ReadCollection(list, query, context, req, store.PageSize, countOnly);
            if (countOnly) return MethodNotAllowed(method);
            if (method != "POST") return MethodNotAllowed(method);
            var created = ParseObject(body);
            if (created == null) return Json(Error("BadRequest", "The body must be a JSON object"), 400);
            Prepare(created);
            Stamp(created, name, isNew: true);
            list.Add(created);
            return Json(Shape(created, context + "/$entity", query), 201);
        }

        switch (method)
        {
            case "GET":
                return Json(Shape(record, context + "/$entity", query));
            case "PATCH":
            case "PUT":
                var changes = ParseObject(body);
                if (changes == null) return Json(Error("BadRequest", "The body must be a JSON object"), 400);
                foreach (var (field, value) in changes.ToList())
                {
                    if (field.StartsWith("@odata.")) continue;
                    string existing = record.FirstOrDefault(p => p.Key.Equals(field, StringComparison.OrdinalIgnoreCase)).Key;
                    record[existing ?? field] = value?.DeepClone();
                }
                Stamp(record, name, isNew: false);
                record["@odata.etag"] = NewEtag();
                return Json(Shape(record, context + "/$entity", query));
            case "DELETE":
                list.Remove(record);
                return Results.NoContent();
            default:
                return MethodNotAllowed(method);
        }
    }

    static IResult ReadCollection(JsonArray list, Dictionary<string, string> query, string context, HttpRequest req, int pageSize, bool countOnly)
    {
        IEnumerable<JsonObject> rows = list.OfType<JsonObject>();
        if (query.TryGetValue("$filter", out var filter) && filter != "")
        {
            Func<JsonObject, bool> test;
            try { test = ODataFilter.Parse(filter); }
            catch (FormatException e) { return Json(Error("BadRequest", "$filter: " + e.Message), 400); }
            rows = rows.Where(test);
        }
        var all = rows.ToList();
        if (countOnly) return Results.Text(all.Count.ToString(), "text/plain");

        // $skip/$top pick the window the caller asked for; pages of pageSize are served from it,
        // each but the last with a nextLink carrying $skiptoken (the offset into the window).
        int skip = Number(query, "$skip", 0), top = Number(query, "$top", int.MaxValue), token = Number(query, "$skiptoken", 0);
        var window = all.Skip(skip).Take(top).ToList();
        var page = window.Skip(token).Take(pageSize);

        var result = new JsonObject { ["@odata.context"] = context };
        if (query.TryGetValue("$count", out var count) && count.Equals("true", StringComparison.OrdinalIgnoreCase))
            result["@odata.count"] = all.Count;
        result["value"] = new JsonArray(page.Select(r => (JsonNode)Shape(r, null, query)).ToArray());
        if (token + pageSize < window.Count)
        {
            var rest = (req.QueryString.Value ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Where(p => !Uri.UnescapeDataString(p).StartsWith("$skiptoken="));
            result["@odata.nextLink"] = $"{req.Scheme}://{req.Host}{req.Path.ToUriComponent()}?"
                + string.Join('&', rest.Append("$skiptoken=" + (token + pageSize)));
        }
        return Json(result);
    }

    /// <summary>
    /// The record as sent: nested arrays of records (lines) only when named in $expand (an
    /// expanded name that is missing gives []), and only the $select and $expand fields when
    /// $select is given.
    /// </summary>
    static JsonObject Shape(JsonObject record, string context, Dictionary<string, string> query)
    {
        var expand = Names(query, "$expand");
        var select = Names(query, "$select");
        var shaped = new JsonObject();
        if (context != null) shaped["@odata.context"] = context;
        foreach (var (field, value) in record)
        {
            bool nested = value is JsonArray array && array.All(x => x is JsonObject);
            bool expanded = expand.Contains(field);
            if (nested ? !expanded : !expanded && select.Count > 0 && !field.StartsWith("@odata.") && !select.Contains(field))
                continue;
            shaped[field] = value?.DeepClone();
        }
        foreach (var missing in expand.Where(e => Field(shaped, e) == null))
            shaped[missing] = new JsonArray();
        return shaped;
    }

    /// <summary>Gives a new or seeded record (and its nested records) an id and an etag.</summary>
    static void Prepare(JsonObject record)
    {
        if (Field(record, "id") == null) record["id"] = Guid.NewGuid().ToString();
        record["@odata.etag"] = NewEtag();
        foreach (var nested in record.Select(p => p.Value).OfType<JsonArray>().ToList())
            foreach (var child in nested.OfType<JsonObject>())
                Prepare(child);
    }

    /// <summary>
    /// Marks a record created or changed now (systemCreatedAt, systemModifiedAt, and
    /// lastModifiedDateTime where the record has it). A webhook subscription gets a
    /// subscriptionId and lives three days from its creation or last PATCH.
    /// </summary>
    static void Stamp(JsonObject record, string collection, bool isNew)
    {
        string now = DateTimeOffset.UtcNow.ToString("o");
        bool subscription = collection.Equals("subscriptions", StringComparison.OrdinalIgnoreCase);
        if (isNew && Field(record, "systemCreatedAt") == null) record["systemCreatedAt"] = now;
        record["systemModifiedAt"] = now;
        if (subscription || Field(record, "lastModifiedDateTime") != null) record["lastModifiedDateTime"] = now;
        if (!subscription) return;
        if (Field(record, "subscriptionId") == null) record["subscriptionId"] = Guid.NewGuid().ToString("N");
        record["expirationDateTime"] = DateTimeOffset.UtcNow.AddDays(3).ToString("o");
    }

    static string NewEtag() => $"W/\"{Interlocked.Increment(ref etagCounter)}\"";

    static IResult MethodNotAllowed(string method) =>
        Json(Error("MethodNotAllowed", $"{method} is not allowed on this path"), 405);

    static string Name(string segment) => segment.Contains('(') ? segment[..segment.IndexOf('(')] : segment;

    static string Key(string segment) =>
        segment.Contains('(') && segment.EndsWith(")") ? segment[(segment.IndexOf('(') + 1)..^1] : null;

    /// <summary>
    /// Finds the record a key names: a single value matches id, systemId, subscriptionId,
    /// number, no or code; name=value pairs (code='X',no='Y') match those fields.
    /// </summary>
    static JsonObject Find(JsonArray list, string key)
    {
        var parts = SplitOutsideQuotes(key, ',').Select(p =>
        {
            var pair = SplitOutsideQuotes(p, '=');
            return pair.Count == 2 ? (Field: pair[0].Trim(), Value: Unquote(pair[1])) : (Field: null, Value: Unquote(p));
        }).ToList();
        return list.OfType<JsonObject>().FirstOrDefault(r => parts.All(p =>
            (p.Field != null ? new[] { p.Field } : KeyFields).Any(f => string.Equals(Text(Field(r, f)), p.Value, StringComparison.OrdinalIgnoreCase))));
    }

    static List<string> SplitOutsideQuotes(string text, char separator)
    {
        var parts = new List<string>();
        bool quoted = false;
        int from = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '\'') quoted = !quoted;
            else if (text[i] == separator && !quoted) { parts.Add(text[from..i]); from = i + 1; }
        }
        parts.Add(text[from..]);
        return parts;
    }

    static string Unquote(string literal)
    {
        literal = literal.Trim();
        return literal.Length >= 2 && literal[0] == '\'' && literal[^1] == '\'' ? literal[1..^1].Replace("''", "'") : literal;
    }

    /// <summary>The query string as sent: keys and values trimmed ("$filter = x" is $filter), '+' read as a space.</summary>
    static Dictionary<string, string> Query(string raw)
    {
        var query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in (raw ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = part.IndexOf('=');
            string key = Uri.UnescapeDataString((eq < 0 ? part : part[..eq]).Replace('+', ' ')).Trim();
            query[key] = eq < 0 ? "" : Uri.UnescapeDataString(part[(eq + 1)..].Replace('+', ' ')).Trim();
        }
        return query;
    }

    static int Number(Dictionary<string, string> query, string name, int fallback) =>
        query.TryGetValue(name, out var text) && int.TryParse(text, out var n) && n >= 0 ? n : fallback;

    static HashSet<string> Names(Dictionary<string, string> query, string name) =>
        query.TryGetValue(name, out var text)
            ? text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(Name).ToHashSet(StringComparer.OrdinalIgnoreCase)
            : new HashSet<string>(StringComparer.OrdinalIgnoreCase);
}
