/*
 * One order as the remote service returns it, read by Json.NET. Each property is bound to the JSON
 * key given in its attribute, so C# names may differ from the keys. Nested objects carry payment,
 * shipment, extra fields, lines and both addresses.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrder
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("storeId")]
        public int StoreId { get; set; }

        [JsonProperty("channelId")]
        public int ChannelId { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// Typed as Object, so Json.NET stores whatever token arrives, null included, without
        /// forcing one type.
        /// </summary>
        [JsonProperty("storeReference")]
        public Object StoreReference { get; set; }

        [JsonProperty("isTest")]
        public bool IsTest { get; set; }

        /// <summary>
        /// Also Object, so a null acknowledgement and a date string both deserialize without error.
        /// </summary>
        [JsonProperty("acknowledgedAt")]
        public Object AcknowledgedAt { get; set; }

        /// <summary>
        /// CreatedAt and UpdatedAt are non-nullable DateTime, so each must hold a value Json.NET
        /// can read as a date.
        /// </summary>
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("anonymized")]
        public bool Anonymized { get; set; }

        [JsonProperty("payment")]
        public ShoppingFeedOrderPayment Payment { get; set; }

        [JsonProperty("shipment")]
        public ShoppingFeedOrderShipment Shipment { get; set; }

        [JsonProperty("additionalFields")]
        public ShoppingFeedOrderAdditionalfields AdditionalFields { get; set; }

        /// <summary>
        /// Kept as the raw string; no date parsing happens here.
        /// </summary>
        [JsonProperty("latestShipDate")]
        public string LatestShipDate { get; set; }

        [JsonProperty("errors")]
        public object[] Errors { get; set; }

        [JsonProperty("fulfilledBy")]
        public string FulfilledBy { get; set; }

        [JsonProperty("items")]
        public ShoppingFeedOrderLine[] OrderLines { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or a missing key leaves it null rather than 0.
        /// </summary>
        [JsonProperty("commission")]
        public float? Commission { get; set; }

        [JsonProperty("shippingAddress")]
        public ShoppingFeedOrderShippingaddress ShippingAddress { get; set; }

        [JsonProperty("billingAddress")]
        public ShoppingFeedOrderBillingaddress BillingAddress { get; set; }

    }
}
