/*
 * Json.NET root for an OData list of purchase orders with no next-page link, plus a purchase order
 * line that carries only its etag and id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Root")]
    public class PurchaseOrders
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<PurchaseOrder> value { get; set; }
    } 

    public class PurchaseOrderLine
    {
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; }
        public string id { get; set; }
        
    }
}
