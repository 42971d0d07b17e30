/*
 * Shipment data of an order and its nested return info, read by Json.NET under the JSON keys named
 * in the attributes.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderShipment
    {
        /// <summary>
        /// Object, so the type is kept as whatever JSON token arrives.
        /// </summary>
        [JsonProperty("type")]
        public Object Type { get; set; }

        [JsonProperty("carrier")]
        public string Carrier { get; set; }

        [JsonProperty("trackingNumber")]
        public string TrackingNumber { get; set; }

        [JsonProperty("trackingLink")]
        public string TrackingLink { get; set; }

        [JsonProperty("returnInfo")]
        public ShoppingFeedOrderReturninfo ReturnInfo { get; set; }
    }

    /// <summary>
    /// Both fields are Object, so null or any other token is accepted as is.
    /// </summary>
    public class ShoppingFeedOrderReturninfo
    {
        [JsonProperty("carrier")]
        public Object Carrier { get; set; }

        [JsonProperty("trackingNumber")]
        public Object TrackingNumber { get; set; }
    }
}
