/*
 * Json.NET root for an OData list of sales orders, with no paging link.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Root")]
    public class SalesOrders
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<SalesOrder> value { get; set; }
    }
}
