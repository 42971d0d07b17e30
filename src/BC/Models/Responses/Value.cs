/*
 * Binds one calculated date record for an item, along with its lead time, replenishment system and
 * related item settings.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

public class Value
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string itemNo { get; set; }
    /// <summary>
    /// ctpDate parses to DateTime, while calculatedForDate and calculationTime stay raw text.
    /// </summary>
    public DateTime ctpDate { get; set; }
    public string calculationTime { get; set; }
    public string leadTime { get; set; }
    public string replenishmentSystem { get; set; }
    public string salesEntity { get; set; }
    public string calculatedForDate { get; set; }
    public string productLifeCycleCode { get; set; }
    public string itemCategoryCode { get; set; }
    public string assemblyPolicy { get; set; }
}
