/*
 * Target for deserializing an OData collection of sales orders: the context plus the BcSalesOrder
 * entries under value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models
{
    [JsonObject("Root")]
    public class BcSalesOrders
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<BcSalesOrder> value { get; set; }
    }
}
