// StandIn: one local HTTP server that stands in for the outside HTTP services ValsaTor's jobs
// call (the ERP API with its token endpoint, the Apport warehouse interface, Shipmondo, AltaPay and
// PayPal NVP), so jobs can run on this machine. This file holds the start-up, the in-memory record
// store with its seeds, and the /_standin inspection endpoints. It binds to loopback only.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

public static class StandInServer
{
    public const int DefaultPageSize = 20000;

    /// <summary>
    /// dotnet run --project stubs/StandIn -- --urls http://127.0.0.1:5080 [--page-size N] [--seed file-or-folder...]
    /// </summary>
    public static void Main(string[] args)
    {
        string url = "http://127.0.0.1:5080";
        int pageSize = DefaultPageSize;
        var seeds = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
            else if (args[i] == "--page-size" && i + 1 < args.Length) pageSize = int.Parse(args[++i]);
            else if (args[i] == "--seed")
                while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) seeds.Add(args[++i]);
            else seeds.Add(args[i]);
        }
        using var app = Start(url, pageSize, seeds.ToArray());
        Console.WriteLine($"StandIn listening on {string.Join(", ", app.Urls)}; seeds: {string.Join(", ", seeds)}");
        app.WaitForShutdown();
    }

    /// <summary>Starts the server (not blocking) and returns it; dispose it to stop.</summary>
    public static WebApplication Start(string url, params string[] seedFiles) => Start(url, DefaultPageSize, seedFiles);

    /// <summary>
    /// As above, with the page size of ERP collection reads (smaller pages give @odata.nextLink).
    /// A url with port 0 binds a free port; app.Urls then holds the real address.
    /// </summary>
    public static WebApplication Start(string url, int pageSize, params string[] seedFiles)
    {
        if (!new Uri(url).IsLoopback)
            throw new ArgumentException($"StandIn binds to loopback only, not {url}");

        var store = new Store { PageSize = pageSize };
        foreach (var seed in seedFiles) store.AddSeed(seed);

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(StandInServer).Assembly.GetName().Name });
        builder.WebHost.UseUrls(url);
        builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
        var app = builder.Build();

        app.Use(async (ctx, next) =>
        {
            await next();
            app.Logger.LogInformation("{Method} {Path}{Query} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode);
        });

        BusinessCentral.Map(app, store);
        Apport.Map(app, store);
        Shipmondo.Map(app, store);
        Payments.Map(app, store);

        app.MapGet("/_standin/store", (HttpContext ctx) => Json(store.Dump(ctx.Request.Query["collection"].FirstOrDefault())));
        app.MapGet("/_standin/actions", () => { lock (store.Lock) return Json(store.Actions); });
        app.MapGet("/_standin/telegrams", () => { lock (store.Lock) return Json(store.Telegrams); });
        app.MapFallback((HttpContext ctx) => Json(BusinessCentral.Error("NotFound", $"StandIn has no endpoint for {ctx.Request.Method} {ctx.Request.Path}"), 404));

        app.Start();
        return app;
    }

    static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string ToJson(JsonNode node) => node == null ? "null" : node.ToJsonString(JsonOptions);

    public static IResult Json(JsonNode node, int status = 200) =>
        Results.Text(ToJson(node), "application/json; charset=utf-8", System.Text.Encoding.UTF8, status);

    public static JsonObject ParseObject(string text)
    {
        try { return JsonNode.Parse(text) as JsonObject; }
        catch (JsonException) { return null; }
    }

    /// <summary>A field of a record, found case-insensitively; null when missing.</summary>
    public static JsonNode Field(JsonObject record, string name)
    {
        if (record.TryGetPropertyValue(name, out var value)) return value;
        return record.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
    }

    /// <summary>A scalar as text: strings unquoted, other values as JSON; null when missing.</summary>
    public static string Text(JsonNode node) =>
        node == null ? null : node is JsonValue v && v.TryGetValue(out string s) ? s : node.ToJsonString();
}

/// <summary>
/// Records kept in memory, per collection path (the request path without the key of its last
/// segment, e.g. "bc/v2.0/T/Prod/api/v2.0/companies(c1)/salesOrders"). A collection is filled from
/// the seeds the first time it is used: every seed key that is a segment-wise suffix of the path
/// (case-insensitive) contributes copies of its records. Nested records (lines) live inside their
/// parent record as arrays.
/// </summary>
public class Store
{
    public readonly object Lock = new();
    public int PageSize = StandInServer.DefaultPageSize;
    public readonly JsonArray Actions = new(), Telegrams = new(), Payments = new(), PaymentCalls = new();
    readonly Dictionary<string, JsonArray> collections = new(StringComparer.OrdinalIgnoreCase);
    readonly List<KeyValuePair<string, JsonArray>> seeds = new();

    /// <summary>A seed JSON file, or a folder whose *.json files are all read.</summary>
    public void AddSeed(string fileOrFolder)
    {
        var files = Directory.Exists(fileOrFolder)
            ? Directory.GetFiles(fileOrFolder, "*.json", SearchOption.AllDirectories).Order().ToArray()
            : new[] { fileOrFolder };
        foreach (var file in files)
        {
            var root = StandInServer.ParseObject(File.ReadAllText(file))
                ?? throw new InvalidDataException($"{file}: a seed file must be a JSON object of collection paths to arrays");
            foreach (var (key, value) in root)
            {
                if (key.StartsWith("$")) continue; // "$comment" and the like
                if (value is not JsonArray records)
                    throw new InvalidDataException($"{file}: \"{key}\" must be an array of records");
                seeds.Add(new(key.Trim('/'), records));
            }
        }
    }

    /// <summary>The records of a collection path; prepare runs once on each seeded record.</summary>
    public JsonArray Collection(string path, Action<JsonObject> prepare = null)
    {
        if (collections.TryGetValue(path, out var list)) return list;
        list = new JsonArray();
        foreach (var (key, records) in seeds.Where(s => IsSuffix(s.Key, path)))
            foreach (var record in records.OfType<JsonObject>())
            {
                var copy = (JsonObject)record.DeepClone();
                prepare?.Invoke(copy);
                list.Add(copy);
            }
        collections[path] = list;
        return list;
    }

    public static bool IsSuffix(string key, string path) =>
        path.Equals(key, StringComparison.OrdinalIgnoreCase) || path.EndsWith("/" + key, StringComparison.OrdinalIgnoreCase);

    /// <summary>All collections used so far, and the seed keys not yet used; optionally only paths ending in a suffix.</summary>
    public JsonObject Dump(string suffix)
    {
        lock (Lock)
        {
            var used = new JsonObject();
            foreach (var (path, list) in collections.Where(c => suffix == null || IsSuffix(suffix.Trim('/'), c.Key)))
                used[path] = list.DeepClone();
            var unused = seeds.Select(s => s.Key).Where(k => !collections.Keys.Any(p => IsSuffix(k, p))).Distinct();
            return new JsonObject { ["collections"] = used, ["unusedSeedKeys"] = new JsonArray(unused.Select(k => (JsonNode)k).ToArray()) };
        }
    }
}
