/*
 * Binds a paged OData reply of item records that carry master data, blocking flags, planning
 * settings and nested translations and comments. BcPimItems holds one page and its next-page link.
 * Each BcPimItem holds one item, and its pimItemTranslations and pimItemComments arrive in the
 * same reply as child arrays. Most fields stay strings exactly as the reply sends them, so no enum
 * or date conversion happens here.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

[JsonObject("root")]
public class BcPimItems
{
    [JsonProperty("@odata.context")]
    public string? OdataContext { get; set; }
    public List<BcPimItem> value { get; set; }
    /// <summary>
    /// Under OData this key appears only while more pages remain, so null means this page is the
    /// last.
    /// </summary>
    [JsonProperty("@odata.nextLink")]
    public string? odatanextLink { get; set; }
}

[JsonObject("value")]
public class BcPimItem
{
    [JsonProperty("@odata.etag")]
    public string OdataEtag { get; set; }
    public string id { get; set; }
    public string itemNo { get; set; }
    public string description { get; set; }
    public string description2 { get; set; }
    public string pimICItemNo { get; set; }
    public string productLifeCycleCode { get; set; }
    public string baseUnitOfMeasure { get; set; }
    public string tariffNo { get; set; }
    public string tariffDescription { get; set; }
    /// <summary>
    /// preventNegativeInventory and stockoutWarning are strings, not bools, so whatever text the
    /// reply sends is kept unchanged.
    /// </summary>
    public string preventNegativeInventory { get; set; }
    public string stockoutWarning { get; set; }
    public string categoryManager { get; set; }
    public string pimId { get; set; }
    public string pimMainGroup { get; set; }
    public string pimCategory { get; set; }
    public string pimFamily { get; set; }
    /// <summary>
    /// The three blocking flags are bools, so a missing key reads as false.
    /// </summary>
    public bool salesBlocked { get; set; }
    public bool purchasingBlocked { get; set; }
    public bool blocked { get; set; }
    public string countryOfOrigin { get; set; }
    public string vendorNo { get; set; }
    public string reorderingPolicy { get; set; }
    public string vendorItemNo { get; set; }
    /// <summary>
    /// minimumOrderQuantity and orderMultiple are doubles, so a fractional value such as 2.5 binds
    /// as it is.
    /// </summary>
    public double minimumOrderQuantity { get; set; }
    public double orderMultiple { get; set; }
    public string leadTimeCalculation { get; set; }
    public string fSCCertificateCode { get; set; }
    public string fSCCertificate { get; set; }
    public string assemblyPolicy { get; set; }
    /// <summary>
    /// assemblyPolicyInt binds from its own integer key, separate from the text in assemblyPolicy,
    /// and nothing here ties the two together.
    /// </summary>
    public int assemblyPolicyInt { get; set; }
    public string planner { get; set; }
    public string purchasingCode { get; set; }
    public string replenishmentSystem { get; set; }
    public string salesPriceFamily { get; set; }
    public string b2bPriceCalculation { get; set; }
    public string substitutionComment { get; set; }
    public string itemDiscGroup { get; set; }

    /// <summary>
    /// These lists stay null when the reply leaves the nested arrays out, so iterating them needs a
    /// null check.
    /// </summary>
    public List<PimItemTranslation> pimItemTranslations { get; set; }
    public List<PimItemComment> pimItemComments { get; set; }
}

[JsonObject("pimItemTranslation")]
public class PimItemTranslation
{
    [JsonProperty("@odata.etag")]
    public string? OdataEtag { get; set; }
    public string id { get; set; }
    public string itemNo { get; set; }
    public string languageCode { get; set; }
    public string description { get; set; }
    public string description2 { get; set; }
}

[JsonObject("pimItemComment")]
public class PimItemComment
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public string no { get; set; }
    public int lineNo { get; set; }
    public string date { get; set; }
    public string colgCommentCode { get; set; }
    public string code { get; set; }
    public string comment { get; set; }
}
