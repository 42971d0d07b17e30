/*
 * Request body whose list of inventory entries serializes under the JSON key "inventory".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedInventoryRequest
    {
        [JsonProperty("inventory")]
        public List<ShoppingFeedInventory> Inventory { get; set; }
    }
}
