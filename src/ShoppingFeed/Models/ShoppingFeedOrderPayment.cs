/*
 * Amounts, currency, method and tax mode of an order's payment, bound to their JSON keys by
 * Json.NET.
 */
using Newtonsoft.Json;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderPayment
    {
        /// <summary>
        /// The amounts are single-precision floats, which hold about seven significant digits.
        /// </summary>
        [JsonProperty("shippingAmount")]
        public float ShippingAmount { get; set; }

        [JsonProperty("productAmount")]
        public float ProductAmount { get; set; }

        [JsonProperty("totalAmount")]
        public float TotalAmount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("taxMode")]
        public string TaxMode { get; set; }
    }
}
