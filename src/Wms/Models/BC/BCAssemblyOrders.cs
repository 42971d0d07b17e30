/*
 * Json.NET models for assembly orders read as an OData collection, each order with its header data
 * and its component lines. A separate shape reports a confirmed quantity for one line of an order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Rootobject")]
    public class BCAssemblyOrders
    {
        public string odatacontext { get; set; }
        public List<BCAssemblyOrder> value { get; set; }
    }

    [JsonObject("value")]
    public class BCAssemblyOrder
    {
        public string odataetag { get; set; }
        public string documentType { get; set; }
        public string order { get; set; }
        public string id { get; set; }
        public string orderType { get; set; }
        /// <summary>
        /// Kept as the raw string, so no date parsing happens on read.
        /// </summary>
        public string deliveryDate { get; set; }
        public string orderResp { get; set; }
        public string material { get; set; }
        public double qtyReq { get; set; }
        public string productionSite { get; set; }
        public List<Assemblyline> assemblyLines { get; set; }
    }

    public class Assemblyline
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        public int orderItem { get; set; }
        public string material { get; set; }
        public string desc { get; set; }
        public double qtyReq { get; set; }
    }

    /// <summary>
    /// Not nested in the order types; it names its order and item number itself.
    /// </summary>
    public class BCAssemblyOrderConfirmed
    {
        public bool lineComplete { get; set; }
        public double qtyConf { get; set; }
        public string Order { get; set; }
        public string itemnumber { get; set; }
    }
}
