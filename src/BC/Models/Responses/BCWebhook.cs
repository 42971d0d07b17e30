/*
 * Binds a webhook notification body: BcWebhookMessage holds a value list, and each BcWebhookValue
 * names the subscription, resource and change type it reports.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{

    [JsonObject("Value")]
    public class BcWebhookValue
    {
        public string subscriptionId { get; set; }
        public string clientState { get; set; }
        public DateTime expirationDateTime { get; set; }
        public string resource { get; set; }
        public string changeType { get; set; }
        public DateTime lastModifiedDateTime { get; set; }
    }

    [JsonObject("Root")]
    public class BcWebhookMessage
    {
        /// <summary>
        /// Left null when value is absent.
        /// </summary>
        public List<BcWebhookValue> value { get; set; }
    }

}
