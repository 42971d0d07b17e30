/*
 * Binds an OData reply of price list headers, each with its code, source, currency, validity
 * window, VAT and discount flags, and audit stamps. The wrapper has no next-page property, so
 * Json.NET ignores a nextLink key if the reply sends one.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

[JsonObject("Root")]
public class BCSalesPriceLists
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    public List<BCSalesPriceList> value { get; set; }
}

[JsonObject("Value")]
public class BCSalesPriceList
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public bool allowInvoiceDisc { get; set; }
    public bool allowLineDisc { get; set; }
    public bool allowUpdatingDefaults { get; set; }
    public string amountType { get; set; }
    public string assignToNo { get; set; }
    public string assignToParentNo { get; set; }
    public string code { get; set; }
    public string currencyCode { get; set; }
    public string description { get; set; }
    /// <summary>
    /// endingDate and startingDate stay raw text, while the audit stamps below parse to DateTime.
    /// </summary>
    public string endingDate { get; set; }
    public string filterSourceNo { get; set; }
    public string noSeries { get; set; }
    public string parentSourceNo { get; set; }
    public bool priceIncludesVAT { get; set; }
    public string priceType { get; set; }
    public string sourceGroup { get; set; }
    public string sourceID { get; set; }
    public string sourceNo { get; set; }
    public string sourceType { get; set; }
    public string startingDate { get; set; }
    public string status { get; set; }
    /// <summary>
    /// specialOffer and fixedPrice are bools that read false when the reply omits them.
    /// </summary>
    public bool specialOffer { get; set; }
    public DateTime systemCreatedAt { get; set; }
    public string systemCreatedBy { get; set; }
    public DateTime systemModifiedAt { get; set; }
    public string systemModifiedBy { get; set; }
    public string vatBusPostingGrPrice { get; set; }
    public bool fixedPrice { get; set; }
}
