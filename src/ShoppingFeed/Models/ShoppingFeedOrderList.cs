/*
 * One page of an order listing, read by Json.NET with its paging counters and the orders nested
 * under "_embedded" then "order".
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;


namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderList
    {
        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("limit")]
        public int Limit { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("pages")]
        public int Pages { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("_embedded")]
        public ShoppingFeedOrderListEmbedded Response { get; set; }
    }

    public class ShoppingFeedOrderListEmbedded
    {
        [JsonProperty("order")]
        public ShoppingFeedOrder[] Orders { get; set; }
    }
}
