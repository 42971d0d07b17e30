/*
 * Holds one page of inventory entries. Under OData, @odata.nextLink gives the URL of the next
 * page, and it stays null when the JSON omits it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    public class BCAgrSimpleItemsInventoryList
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
        public List<BCAgrSimpleItemsInventory> value { get; set; }
    }
}
