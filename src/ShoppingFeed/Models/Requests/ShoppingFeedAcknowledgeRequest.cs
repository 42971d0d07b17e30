/*
 * Request body for acknowledging orders, serialized by Json.NET as an "order" array. Each entry
 * carries the order id, a status, the store's own reference and the time of acknowledgement.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.ShoppingFeed.Models.Requests
{
    public class ShoppingFeedAcknowledgeRequest
    {
        [JsonProperty("order")]
        public ShoppingFeedAcknowledgeOrder[] Orders { get; set; }
    }

    public class ShoppingFeedAcknowledgeOrder
    {
        [JsonProperty("id")]
        public long ID { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("storeReference")]
        public string StoreReference { get; set; }

        [JsonProperty("acknowledgedAt")]
        public DateTime AcknowledgedAt { get; set; }

        /// <summary>
        /// DefaultValueHandling.Ignore drops the key when Message is null, the default for a
        /// string, so a message is sent only when one is set.
        /// </summary>
        [JsonProperty("message", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Message { get; set; }
    }
}
