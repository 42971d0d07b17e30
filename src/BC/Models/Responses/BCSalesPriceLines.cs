/*
 * Binds a paged OData reply of price list lines. BCSalesPriceLines holds one page and its
 * next-page link. Each BCSalesPriceLine describes one price for a product, with its source,
 * validity window, amounts, discounts, VAT settings and unit of measure. Audit stamps parse as
 * DateTime, while the starting and ending dates stay raw text.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

[JsonObject("Root")]
public class BCSalesPriceLines
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    /// <summary>
    /// Under OData paging this link is present only while more lines remain, so null marks the last
    /// page.
    /// </summary>
    [JsonProperty("@odata.nextLink")]
    public string? odatanextLink { get; set; }

    public List<BCSalesPriceLine> value { get; set; }
}

[JsonObject("Value")]
public class BCSalesPriceLine
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public bool allowInvoiceDisc { get; set; }
    public bool allowLineDisc { get; set; }
    public string amountType { get; set; }
    public string assetID { get; set; }
    public string assetNo { get; set; }
    public string assetType { get; set; }
    public string assignToNo { get; set; }
    public string assignToParentNo { get; set; }
    /// <summary>
    /// costFactor, directUnitCost and lineAmount are doubles, so fractional values bind and absent
    /// keys read 0.
    /// </summary>
    public double costFactor { get; set; }
    public string currencyCode { get; set; }
    public string description { get; set; }
    public double directUnitCost { get; set; }
    /// <summary>
    /// endingDate and startingDate are strings, so comparing validity windows needs parsing first;
    /// nothing here converts them.
    /// </summary>
    public string endingDate { get; set; }
    public double lineAmount { get; set; }
    public double lineDiscountPct { get; set; }
    /// <summary>
    /// lineNo is a double, not an int, so a key such as 10000 binds as 10000.0.
    /// </summary>
    public double lineNo { get; set; }
    public double minimumQuantity { get; set; }
    public string parentSourceNo { get; set; }
    public bool priceIncludesVAT { get; set; }
    public string priceListCode { get; set; }
    public string priceType { get; set; }
    public string productNo { get; set; }
    public string sourceGroup { get; set; }
    public string sourceID { get; set; }
    public string sourceNo { get; set; }
    public string sourceType { get; set; }
    public string startingDate { get; set; }
    public string status { get; set; }
    /// <summary>
    /// Json.NET parses these stamps from the date text of the reply, and a missing key leaves
    /// DateTime.MinValue.
    /// </summary>
    public DateTime systemCreatedAt { get; set; }
    public string systemCreatedBy { get; set; }
    public DateTime systemModifiedAt { get; set; }
    public string systemModifiedBy { get; set; }
    /// <summary>
    /// unitCost is a double like unitPrice beside it, so a fractional cost in the reply converts.
    /// </summary>
    public double unitCost { get; set; }
    public double unitPrice { get; set; }
    public string unitOfMeasureCode { get; set; }
    public string unitOfMeasureCodeLookup { get; set; }
    public string vatBusPostingGrPrice { get; set; }
    public string vatProdPostingGroup { get; set; }
    public string variantCode { get; set; }
    public string variantCodeLookup { get; set; }
    public string workTypeCode { get; set; }
    public string catalogueCode { get; set; }
    /// <summary>
    /// moq is a string, unlike the numeric minimumQuantity, so its text is kept untouched.
    /// </summary>
    public string moq { get; set; }
    public string custAgrItemRef { get; set; }
}
