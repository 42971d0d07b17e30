// Stands in for the Apport warehouse system's HTTP interface: POST /ApportInterfaceIn with an XML
// telegram as the body (the client declares application/json; the body is read as text whatever
// the content type). A well-formed XML telegram is accepted (200); anything else is refused (400)
// with the parser's message as plain text. Both are kept for GET /_standin/telegrams.
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;

namespace StandIn;

public static class Apport
{
    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/ApportInterfaceIn", (HttpRequest req) => Receive(req.HttpContext, store));
        app.MapPost("/apport/ApportInterfaceIn", (HttpRequest req) => Receive(req.HttpContext, store));
    }

    static async Task<IResult> Receive(HttpContext ctx, Store store)
    {
        string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        string root = null, refusal = null;
        try { root = XDocument.Parse(body).Root.Name.LocalName; }
        catch (XmlException e) { refusal = "Telegram refused: not well-formed XML: " + e.Message; }

        lock (store.Lock)
            store.Telegrams.Add(new JsonObject
            {
                ["at"] = DateTimeOffset.UtcNow.ToString("o"),
                ["accepted"] = refusal == null,
                ["rootElement"] = root,
                ["refusal"] = refusal,
                ["contentType"] = ctx.Request.ContentType,
                ["body"] = body,
            });
        return refusal == null ? Results.Text("OK", "text/plain") : Results.Text(refusal, "text/plain", statusCode: 400);
    }
}
