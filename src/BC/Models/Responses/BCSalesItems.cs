/*
 * Binds a paged OData reply of sales items with their stock figures: inventory, quantities on
 * purchase, sales, assembly and blanket orders, and quantity in transit.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

public class BCSalesItems
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    /// <summary>
    /// Null once the server has no further page to offer.
    /// </summary>
    [JsonProperty("@odata.nextLink")]
    public string? odatanextLink { get; set; }

    public List<BCSalesItem> value { get; set; }
}

public class BCSalesItem
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public string no { get; set; }
    public string description { get; set; }
    public string baseUnitOfMeasure { get; set; }
    /// <summary>
    /// Every quantity here is a double, so fractional stock binds as it is and an absent key reads
    /// 0.
    /// </summary>
    public double inventory { get; set; }
    public double qtyOnPurchOrder { get; set; }
    public double qtyOnSalesOrder { get; set; }
    public double qtyInTransit { get; set; }
    public double qtyOnAsmComponent { get; set; }
    public double qtyOnAssemblyOrder { get; set; }
    public double qtyOnBlanketSalesOrder { get; set; }
}
