// Stands in for the Shipmondo carrier API (public v3) as the consignment code calls it, under
// /shipmondo/: shipments and draft shipments are created (200 with the record, a new integer id
// and, for shipments, a package number for it and each parcel) and read; GET shipments/{id}/labels
// serves the shipment's label (seeded "labels", else one made from the record in the format asked
// for); POST print_jobs (a reprint) is recorded; GET setups/carriers reports the carrier setup
// report COMPLETED, and the report lists "shipmondo/carrier_setups" (POST carrier_setups adds one).
// Records live in the Store as "shipmondo/shipments", "shipmondo/draft_shipments",
// "shipmondo/print_jobs" and "shipmondo/carrier_setups" and can be seeded under those keys.
using System.Text;
using System.Text.Json.Nodes;
using static StandIn.StandInServer;

namespace StandIn;

public static class Shipmondo
{
    public static void Map(WebApplication app, Store store)
    {
        foreach (var kind in new[] { "shipments", "draft_shipments", "print_jobs" })
        {
            app.MapGet($"/shipmondo/{kind}", () => { lock (store.Lock) return Json(store.Collection("shipmondo/" + kind)); });
            app.MapGet($"/shipmondo/{kind}/{{id}}", (string id) =>
            {
                lock (store.Lock)
                {
                    var record = Find(store, kind, id);
                    return record == null ? NotFound($"{kind} {id} not found") : Json(record);
                }
            });
        }
        app.MapPost("/shipmondo/shipments", (HttpRequest req) => Create(req.HttpContext, store, "shipments"));
        app.MapPost("/shipmondo/draft_shipments", (HttpRequest req) => Create(req.HttpContext, store, "draft_shipments"));
        app.MapPost("/shipmondo/print_jobs", (HttpRequest req) => Create(req.HttpContext, store, "print_jobs"));
        app.MapPost("/shipmondo/carrier_setups", (HttpRequest req) => Create(req.HttpContext, store, "carrier_setups"));
        app.MapGet("/shipmondo/setups/carriers", (HttpRequest req) =>
            Json(new JsonObject { ["status"] = "COMPLETED", ["url"] = $"{req.Scheme}://{req.Host}/shipmondo/setups/carriers/report" }));
        app.MapGet("/shipmondo/setups/carriers/report", () => { lock (store.Lock) return Json(store.Collection("shipmondo/carrier_setups").DeepClone()); });
        app.MapGet("/shipmondo/shipments/{id}/labels", (HttpContext ctx, string id) =>
        {
            lock (store.Lock)
            {
                var shipment = Find(store, "shipments", id);
                if (shipment == null) return NotFound($"shipments {id} not found");
                if (Field(shipment, "labels") is JsonArray { Count: > 0 } labels) return Json(labels.DeepClone());
                string format = ctx.Request.Query["label_format"].FirstOrDefault() ?? Text(Field(shipment, "label_format")) ?? "a4_pdf";
                bool zpl = format.Contains("zpl", StringComparison.OrdinalIgnoreCase);
                string caption = $"Shipment {id} {Text(Field(shipment, "pkg_no"))} {Text((Field(shipment, "receiver") as JsonObject)?["name"])}";
                // The label is one line of text on a bare PDF or ZPL page, unlike the carrier
                // label with barcodes and addresses that Shipmondo returns for a booked shipment.
                byte[] label = zpl ? Encoding.ASCII.GetBytes($"^XA^CF0,40^FO40,40^FD{Ascii(caption)}^FS^XZ") : Pdf(caption);
                return Json(new JsonArray(new JsonObject { ["base64"] = Convert.ToBase64String(label), ["file_format"] = zpl ? "zpl" : "pdf" }));
            }
        });
    }

    static async Task<IResult> Create(HttpContext ctx, Store store, string kind)
    {
        var record = ParseObject(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
        // Any JSON object is stored as sent, with only id, created_at and, for shipments, package
        // numbers added. The real Shipmondo API checks a shipment's required fields, such as
        // product code and receiver, and rejects the request when they are missing, a check this
        // stub leaves out.
        if (record == null) return Json(new JsonObject { ["error"] = "The body must be a JSON object" }, 422);
        lock (store.Lock)
        {
            if (kind == "print_jobs" && Text(Field(record, "document_type")) == "shipment"
                && Find(store, "shipments", Text(Field(record, "document_id"))) == null)
                return NotFound($"shipments {Text(Field(record, "document_id"))} not found");

            var list = store.Collection("shipmondo/" + kind);
            int id = list.OfType<JsonObject>().Select(r => int.TryParse(Text(Field(r, "id")), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            record["id"] = id;
            if (kind == "shipments" && Field(record, "pkg_no") == null) record["pkg_no"] = $"STANDIN{id:D8}";
            if (kind == "shipments" && Field(record, "parcels") is JsonArray parcels)
                for (int i = 0; i < parcels.Count; i++)
                    if (parcels[i] is JsonObject parcel && Field(parcel, "pkg_no") == null) parcel["pkg_no"] = $"STANDIN{id:D8}-{i + 1}";
            record["created_at"] = DateTimeOffset.UtcNow.ToString("o");
            list.Add(record);
            return Json(record);
        }
    }

    static JsonObject Find(Store store, string kind, string id) =>
        store.Collection("shipmondo/" + kind).OfType<JsonObject>().FirstOrDefault(r => Text(Field(r, "id")) == id);

    static IResult NotFound(string message) => Json(new JsonObject { ["error"] = message }, 404);

    static string Ascii(string text) => new(text.Select(c => c is >= ' ' and <= '~' and not ('(' or ')' or '\\' or '^' or '~') ? c : '?').ToArray());

    /// <summary>A one-page A4 PDF showing one line of text.</summary>
    static byte[] Pdf(string text)
    {
        string content = $"BT /F1 16 Tf 50 780 Td ({Ascii(text)}) Tj ET";
        string[] objects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
