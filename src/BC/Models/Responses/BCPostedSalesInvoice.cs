/*
 * Binds a paged OData reply of posted sales invoices. Each invoice carries payment details, its
 * amounts and two nested arrays: warehouse shipment references and invoice lines. Amounts at
 * invoice level are doubles, while the line amounts are decimals.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

[JsonObject("Root")]
public class BCPostedSalesInvoices
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    public List<BCPostedSalesInvoice> value { get; set; }

    /// <summary>
    /// Present only while more pages remain under OData paging, so null marks the final page.
    /// </summary>
    [JsonProperty("@odata.nextLink")]
    public string? odatanextLink { get; set; }
}

[JsonObject("Value")]
public class BCPostedSalesInvoice
{
    [JsonProperty("@odata.etag")]
    public string? odataetag { get; set; }
    public string? id { get; set; }
    /// <summary>
    /// entryNo is a non-nullable int, so a missing key gives 0 and a JSON null makes Json.NET
    /// throw.
    /// </summary>
    public int entryNo { get; set; }
    public string salesOrderNo { get; set; }
    public string salesInvoiceNo { get; set; }
    public string salesInvoiceId { get; set; }
    /// <summary>
    /// The payment provider and transaction id are nullable strings and stay null when the reply
    /// omits them.
    /// </summary>
    public string? paymentProvider { get; set; }
    public string? paymentTransactionId { get; set; }
    public string currencyCode { get; set; }
    public double reservedPaymentAmount { get; set; }
    public double invoiceAmount { get; set; }
    public string paymentMethodCode { get; set; }
    public string orderBroker { get; set; }
    public string sellToEmail { get; set; }
    /// <summary>
    /// Both nested lists stay null when their arrays are missing from the reply.
    /// </summary>
    public List<ApiPSIWarehouseShipment> apiPSIWarehouseShipments { get; set; }
    public List<BcPostedSalesInvoiceLine> postedSalesInvoiceLines { get; set; }
}

[JsonObject("Value")]
public class BcPostedSalesInvoiceLine
{
    public string odataetag { get; set; }
    public string documentNo { get; set; }
    public int lineNo { get; set; }
    public string lineType { get; set; }
    public string itemNumber { get; set; }
    public string itemName { get; set; }
    /// <summary>
    /// quantity is a decimal, so a fractional quantity in the reply binds without rounding.
    /// </summary>
    public decimal quantity { get; set; }
    /// <summary>
    /// unitPrice, lineTotal and lineTotalInclVat are decimals like quantity, so the line figures
    /// keep their decimal digits exactly.
    /// </summary>
    public decimal unitPrice { get; set; }
    public decimal lineTotal { get; set; }
    public decimal lineTotalInclVat { get; set; }
}

[JsonObject("ApiPSIWarehouseShipment")]
public class ApiPSIWarehouseShipment
{
    [JsonProperty("@odata.etag")]
    public string? odataetag { get; set; }

    /// <summary>
    /// documentNo and lineNo together identify the shipment line; lineNo reads 0 when absent.
    /// </summary>
    public string? documentNo { get; set; }
    public int lineNo { get; set; }
}
