// Stands in for the payment providers: the AltaPay merchant API (XML answers, under
// /altapay/merchant/API/<method>) and the PayPal NVP API (POST /paypal/nvp, name=value answers).
// By default every payment is unknown, so nothing is ever paid: AltaPay answers with Result Error
// and no Transactions, PayPal with ACK=Failure (a search with no results). A PayPal checkout only
// hands out a new token. Only POST /_standin/payments (a test's own call) registers a reserved
// payment, which can then be looked up, captured, refunded or released.
// GET /_standin/payments shows the registered payments and every call made.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Web;
using System.Xml.Linq;
using static StandIn.StandInServer;

namespace StandIn;

public static class Payments
{
    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("/_standin/payments", () =>
        {
            lock (store.Lock) return Json(new JsonObject { ["registered"] = store.Payments.DeepClone(), ["calls"] = store.PaymentCalls.DeepClone() });
        });
        app.MapPost("/_standin/payments", async (HttpRequest req) =>
        {
            var payment = ParseObject(await new StreamReader(req.Body).ReadToEndAsync());
            if (payment == null || Text(Field(payment, "amount")) == null)
                return Results.Text("Give a JSON object with provider (altapay|paypal), amount and optionally transactionId, shopOrderId, currency", statusCode: 400);
            payment["provider"] = (Text(Field(payment, "provider")) ?? "altapay").ToLowerInvariant();
            payment["transactionId"] = Text(Field(payment, "transactionId")) ?? Guid.NewGuid().ToString("N")[..12];
            payment["status"] = "preauth";
            payment["capturedAmount"] = "0.00";
            payment["refundedAmount"] = "0.00";
            payment["createdDate"] = DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
            lock (store.Lock) store.Payments.Add(payment);
            return Json(payment, 201);
        });
        app.MapMethods("/altapay/merchant/API/{method}", new[] { "GET", "POST" }, (HttpContext ctx, string method) => AltaPay(ctx, method, store));
        app.MapPost("/paypal/nvp", (HttpRequest req) => PayPal(req.HttpContext, store));
    }

    static async Task<Dictionary<string, string>> Parameters(HttpContext ctx)
    {
        var parameters = ctx.Request.Query.ToDictionary(q => q.Key, q => q.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        if (ctx.Request.HasFormContentType)
            foreach (var (key, value) in await ctx.Request.ReadFormAsync()) parameters[key] = value.ToString();
        return parameters;
    }

    static JsonObject FindPayment(Store store, string provider, string field, string value) =>
        value == null ? null : store.Payments.OfType<JsonObject>().FirstOrDefault(p =>
            Text(p["provider"]) == provider && Text(Field(p, field)) == value);

    static decimal Amount(JsonObject payment, string field) =>
        decimal.TryParse(Text(Field(payment, field)), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0;

    static string Format(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

    static void Log(Store store, string provider, string method, Dictionary<string, string> parameters, string outcome) =>
        store.PaymentCalls.Add(new JsonObject
        {
            ["at"] = DateTimeOffset.UtcNow.ToString("o"),
            ["provider"] = provider,
            ["method"] = method,
            ["parameters"] = new JsonObject(parameters.Where(p => p.Key is not ("PWD" or "SIGNATURE"))
                .Select(p => KeyValuePair.Create(p.Key, (JsonNode)p.Value))),
            ["outcome"] = outcome,
        });

    // ---- AltaPay: <APIResponse><Header>Date, Path, ErrorCode, ErrorMessage</Header><Body>...</Body></APIResponse>

    static async Task<IResult> AltaPay(HttpContext ctx, string method, Store store)
    {
        var p = await Parameters(ctx);
        lock (store.Lock)
        {
            var payment = FindPayment(store, "altapay", "transactionId", p.GetValueOrDefault("transaction_id"))
                ?? FindPayment(store, "altapay", "shopOrderId", p.GetValueOrDefault("shop_orderid"));
            decimal amount = decimal.TryParse(p.GetValueOrDefault("amount"), NumberStyles.Float, CultureInfo.InvariantCulture, out var a) ? a : 0;
            XElement body;
            switch (method)
            {
                case "createPaymentRequest":
                    string requestId = Guid.NewGuid().ToString();
                    body = new XElement("Body", new XElement("Result", "Success"), new XElement("PaymentRequestId", requestId),
                        new XElement("Url", $"{ctx.Request.Scheme}://{ctx.Request.Host}/altapay/paymentpage/{requestId}"));
                    break;
                case "getTerminals":
                    body = new XElement("Body", new XElement("Result", "Success"), new XElement("Terminals"));
                    break;
                case "payments" when payment != null:
                    body = new XElement("Body", new XElement("Result", "Success"), Transactions(payment));
                    break;
                case "captureReservation" when payment != null:
                    decimal open = Amount(payment, "amount") - Amount(payment, "capturedAmount");
                    bool captured = Text(payment["status"]) == "preauth" || Text(payment["status"]) == "captured";
                    captured = captured && amount > 0 && amount <= open;
                    if (captured)
                    {
                        payment["capturedAmount"] = Format(Amount(payment, "capturedAmount") + amount);
                        payment["status"] = "captured";
                    }
                    body = Outcome(captured, captured ? null : $"Cannot capture {Format(amount)}: {Format(open)} is reserved and not captured", payment, "CaptureResult");
                    break;
                case "refundCapturedReservation" when payment != null:
                    decimal refundable = Amount(payment, "capturedAmount") - Amount(payment, "refundedAmount");
                    bool refunded = amount > 0 && amount <= refundable;
                    if (refunded)
                    {
                        payment["refundedAmount"] = Format(Amount(payment, "refundedAmount") + amount);
                        payment["status"] = "refunded";
                    }
                    body = Outcome(refunded, refunded ? null : $"Cannot refund {Format(amount)}: {Format(refundable)} is captured and not refunded", payment, "RefundResult");
                    break;
                case "releaseReservation" when payment != null:
                    bool released = Text(payment["status"]) == "preauth";
                    if (released) payment["status"] = "released";
                    body = Outcome(released, released ? null : "Only an uncaptured reservation can be released", payment, "ReleaseResult");
                    break;
                case "payments" or "captureReservation" or "refundCapturedReservation" or "releaseReservation":
                    body = new XElement("Body", new XElement("Result", "Error"), new XElement("MerchantErrorMessage", "No transaction found"),
                        method == "captureReservation" ? new XElement("CaptureResult", "Error") : null);
                    break;
                default:
                    Log(store, "altapay", method, p, "unknown method");
                    return Results.Text($"StandIn does not know the AltaPay method {method}", statusCode: 404);
            }
            Log(store, "altapay", method, p, body.Element("Result")?.Value);
            var response = new XElement("APIResponse", new XAttribute("version", "20170228"),
                new XElement("Header",
                    new XElement("Date", DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz")),
                    new XElement("Path", "API/" + method),
                    new XElement("ErrorCode", "0"),
                    new XElement("ErrorMessage", "")),
                body);
            return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + response, "application/xml; charset=utf-8");
        }
    }

    static XElement Outcome(bool success, string error, JsonObject payment, string resultElement) =>
        new("Body",
            new XElement("Result", success ? "Success" : "Error"),
            new XElement(resultElement, success ? "Success" : "Error"),
            error == null ? null : new XElement("MerchantErrorMessage", error),
            Transactions(payment));

    static XElement Transactions(JsonObject payment) =>
        new("Transactions", new XElement("Transaction",
            new XElement("TransactionId", Text(payment["transactionId"])),
            new XElement("ShopOrderId", Text(Field(payment, "shopOrderId")) ?? ""),
            new XElement("TransactionStatus", Text(payment["status"])),
            new XElement("CreatedDate", Text(payment["createdDate"])),
            new XElement("MerchantCurrencyAlpha", Text(Field(payment, "currency")) ?? ""),
            new XElement("ReservedAmount", Format(Amount(payment, "amount"))),
            new XElement("CapturedAmount", Format(Amount(payment, "capturedAmount"))),
            new XElement("RefundedAmount", Format(Amount(payment, "refundedAmount")))));

    // ---- PayPal NVP: form fields in, URL-encoded NAME=value pairs joined by & out.

    static async Task<IResult> PayPal(HttpContext ctx, Store store)
    {
        var p = await Parameters(ctx);
        string method = p.GetValueOrDefault("METHOD") ?? "";
        var answer = new Dictionary<string, string>
        {
            ["TIMESTAMP"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
            ["CORRELATIONID"] = Guid.NewGuid().ToString("N")[..13],
            ["ACK"] = "Failure",
            ["VERSION"] = p.GetValueOrDefault("VERSION") ?? "78.0",
            ["BUILD"] = "0",
        };
        lock (store.Lock)
        {
            string id = method == "DoCapture" ? p.GetValueOrDefault("AUTHORIZATIONID") : p.GetValueOrDefault("TRANSACTIONID");
            var payment = FindPayment(store, "paypal", "transactionId", id);
            // A missing or unparsable AMT gives 0, which RefundTransaction refuses. REFUNDTYPE is
            // never read here, unlike PayPal, where a Full refund needs no AMT.
            decimal amount = decimal.TryParse(p.GetValueOrDefault("AMT"), NumberStyles.Float, CultureInfo.InvariantCulture, out var a) ? a : 0;
            decimal refundable = payment == null ? 0 : Amount(payment, "capturedAmount") - Amount(payment, "refundedAmount");
            string error = null;
            if (method is not ("DoCapture" or "GetTransactionDetails" or "RefundTransaction" or "SetExpressCheckout" or "TransactionSearch"))
                error = $"Method {method} is not supported by the stand-in";
            else if (payment == null && method is not ("SetExpressCheckout" or "TransactionSearch")) error = "Transaction id is invalid: no payment is registered for it";
            else if (method == "DoCapture" && (Text(payment["status"]) != "preauth" || amount <= 0 || amount > Amount(payment, "amount")))
                error = $"Cannot capture {Format(amount)} of authorization {id} ({Text(payment["status"])}, {Format(Amount(payment, "amount"))})";
            else if (method == "RefundTransaction" && (amount <= 0 || amount > refundable))
                error = $"Cannot refund {Format(amount)}: {Format(refundable)} is captured and not refunded";

            if (error != null)
            {
                answer["L_ERRORCODE0"] = "10609";
                answer["L_SHORTMESSAGE0"] = "Transaction refused";
                answer["L_LONGMESSAGE0"] = error;
                answer["L_SEVERITYCODE0"] = "Error";
            }
            else if (method == "SetExpressCheckout")
            {
                answer["ACK"] = "Success";
                answer["TOKEN"] = "EC-" + Guid.NewGuid().ToString("N")[..17].ToUpperInvariant();
            }
            else if (method == "TransactionSearch")
            {
                // Newest first, as PayPal lists them.
                var found = store.Payments.OfType<JsonObject>().Where(x => Text(x["provider"]) == "paypal"
                    && Text(Field(x, "shopOrderId")) == p.GetValueOrDefault("INVNUM")).Reverse().ToList();
                // Only INVNUM selects payments here. STARTDATE, which PayPal requires for
                // TransactionSearch, and every other search filter are ignored.
                for (int i = 0; i < found.Count; i++)
                {
                    answer["L_TRANSACTIONID" + i] = Text(found[i]["transactionId"]);
                    answer["L_STATUS" + i] = PayPalStatus(found[i]);
                    answer["L_CURRENCYCODE" + i] = Text(Field(found[i], "currency")) ?? "";
                }
                answer["ACK"] = "Success";
            }
            else if (method == "RefundTransaction")
            {
                payment["refundedAmount"] = Format(Amount(payment, "refundedAmount") + amount);
                payment["status"] = "refunded";
                answer["ACK"] = "Success";
                answer["REFUNDTRANSACTIONID"] = Guid.NewGuid().ToString("N")[..12];
                answer["GROSSREFUNDAMT"] = Format(amount);
                answer["FEEREFUNDAMT"] = "0.00";
                answer["CURRENCYCODE"] = Text(Field(payment, "currency")) ?? "";
            }
            else
            {
                if (method == "DoCapture")
                {
                    // The amount replaces capturedAmount rather than adding to it, and the status
                    // leaves preauth, so a second DoCapture on the same authorization is refused.
                    // COMPLETETYPE is ignored, unlike PayPal, where NotComplete keeps the
                    // authorization open for further captures.
                    payment["capturedAmount"] = Format(amount);
                    payment["status"] = "captured";
                    answer["AUTHORIZATIONID"] = id;
                }
                answer["ACK"] = "Success";
                answer["TRANSACTIONID"] = id;
                answer["AMT"] = Format(method == "DoCapture" ? amount : Amount(payment, "amount"));
                answer["FEEAMT"] = "0.00";
                answer["CURRENCYCODE"] = Text(Field(payment, "currency")) ?? p.GetValueOrDefault("CURRENCYCODE") ?? "";
                answer["PAYMENTSTATUS"] = PayPalStatus(payment);
                answer["INVNUM"] = Text(Field(payment, "shopOrderId")) ?? p.GetValueOrDefault("INVNUM") ?? "";
            }
            Log(store, "paypal", method, p, answer["ACK"]);
        }
        return Results.Text(string.Join('&', answer.Select(x => x.Key + "=" + HttpUtility.UrlEncode(x.Value))), "text/plain");
    }

    static string PayPalStatus(JsonObject payment) =>
        Text(payment["status"]) switch { "captured" => "Completed", "refunded" => "Refunded", _ => "Pending" };
}
