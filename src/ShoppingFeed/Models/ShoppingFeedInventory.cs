/*
 * Plain data shapes: a name, value and language-code attribute, and an inventory entry that
 * serializes under the JSON keys "reference" and "quantity".
 */
using Newtonsoft.Json;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string LanguageCode { get; set; }
    }

    public class ShoppingFeedInventory
    {
        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }
    }
}
