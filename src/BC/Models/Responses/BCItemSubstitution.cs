/*
 * Binds a paged OData reply of item substitution records, with one BCItemSubstitution for each
 * entry in the value array.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

public class BCItemSubstitutions
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    /// <summary>
    /// Under OData the next-page link is present only while more pages remain, so null here marks
    /// the last page.
    /// </summary>
    [JsonProperty("@odata.nextLink")]
    public string? odatanextLink { get; set; }

    public List<BCItemSubstitution> value { get; set; }
}

public class BCItemSubstitution
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public bool condition { get; set; }
    public string description { get; set; }
    public bool interchangeable { get; set; }
    /// <summary>
    /// inventory and quantityAvailOnShptDate are doubles, so fractional stock figures bind as they
    /// are, and an absent key reads as 0.
    /// </summary>
    public double inventory { get; set; }
    public string no { get; set; }
    public double quantityAvailOnShptDate { get; set; }
    public int relationsLevel { get; set; }
    /// <summary>
    /// shipmentDate keeps the raw text of the reply; no date parsing happens on binding.
    /// </summary>
    public string shipmentDate { get; set; }
    public string subItemNo { get; set; }
    public string substituteNo { get; set; }
    public string substituteType { get; set; }
    public string substituteVariantCode { get; set; }
    public string type { get; set; }
    public string variantCode { get; set; }
    public bool deleted { get; set; }
}
