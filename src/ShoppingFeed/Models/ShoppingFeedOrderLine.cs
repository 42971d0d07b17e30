/*
 * One order line as read by Json.NET: identifiers, status, quantity, amounts, the channel's own
 * reference, and display name and image.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderLine
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        [JsonProperty("price")]
        public double Price { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or a missing key stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("commission")]
        public double? Commission { get; set; }

        [JsonProperty("taxAmount")]
        public double TaxAmount { get; set; }

        [JsonProperty("ecotaxAmount")]
        public int EcotaxAmount { get; set; }

        [JsonProperty("channelReference")]
        public string ChannelReference { get; set; }

        /// <summary>
        /// Object, so whatever token arrives is stored without mapping it to fields.
        /// </summary>
        [JsonProperty("additionalFields")]
        public Object AdditionalFields { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }
}
