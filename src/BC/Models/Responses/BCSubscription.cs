/*
 * Binds a list of webhook subscriptions returned as JSON: BCSubscriptions is the envelope whose
 * value array fills BCSubscription objects, each carrying the callback URL, resource, client state
 * and timing fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("Root")]
    public class BCSubscriptions
    {
        public BCSubscriptions()
        {
            // Filling the list here means an envelope without a value key still yields an empty
            // list, not null.
            value = new List<BCSubscription>();
        }

        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<BCSubscription> value { get; set; }
    }

    [JsonObject("Value")]
    public class BCSubscription
    {
        // Top-level properties
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; }
        public string subscriptionId { get; set; }
        public string notificationUrl { get; set; }
        public string resource { get; set; }
        public string userId { get; set; }
        public DateTime lastModifiedDateTime { get; set; }
        public string clientState { get; set; }
        /// <summary>
        /// A missing timestamp leaves DateTime.MinValue rather than null, so check for that before
        /// comparing it with the current time.
        /// </summary>
        public DateTime expirationDateTime { get; set; }
        public DateTime systemCreatedAt { get; set; }
        public string systemCreatedBy { get; set; }
        public DateTime systemModifiedAt { get; set; }
        public string systemModifiedBy { get; set; }
    }
}
