/*
 * Json.NET root for one page of item master data from an OData feed, with the link to the
 * following page.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Root")]
    public class ItemMasterdataList
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<ItemMasterdata> value { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
    }
}
