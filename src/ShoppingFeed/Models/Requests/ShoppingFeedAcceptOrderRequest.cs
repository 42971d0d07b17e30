/*
 * Request body for accepting orders, serialized by Json.NET as an "order" array of objects that
 * each carry only an "id".
 */
using Newtonsoft.Json;

namespace ValsaTor.ShoppingFeed.Models.Requests
{
    public class ShoppingFeedAcceptOrderRequest
    {
        [JsonProperty("order")]
        public ShoppingFeedAcceptOrder[] Orders { get; set; }
    }

    public class ShoppingFeedAcceptOrder
    {
        [JsonProperty("id")]
        public long ID { get; set; }
    }
}
