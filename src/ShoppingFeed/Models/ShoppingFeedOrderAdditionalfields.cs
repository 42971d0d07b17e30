/*
 * Extra key-value fields attached to an order, each read by Json.NET as a plain string under its
 * own JSON key.
 */
using Newtonsoft.Json;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderAdditionalfields
    {
        /// <summary>
        /// A string, not a bool like ShoppingFeedOrder.IsTest, so its text is kept as sent.
        /// </summary>
        [JsonProperty("isTestOrder")]
        public string IsTestOrder { get; set; }

        [JsonProperty("channel_code")]
        public string channelCode { get; set; }

        [JsonProperty("CorporationCode")]
        public string CorporationCode { get; set; }

        [JsonProperty("INTERETBCA")]
        public string INTERETBCA { get; set; }

        [JsonProperty("order_status")]
        public string OrderStatus { get; set; }
    }
}
