/*
 * Binds an OData reply that lists purchase orders under value, beside the context URL.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;
using System.Collections.Generic;

[JsonObject("root")]
public class BCPurchaseOrders
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    public List<BCPurchaseOrder> value { get; set; }
}
