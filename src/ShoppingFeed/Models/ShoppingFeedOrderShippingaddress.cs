/*
 * Shipping address of an order as read by Json.NET. Province is a string here, and RelayId appears
 * only on this address, not on the billing address.
 */
using Newtonsoft.Json;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderShippingaddress
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("street2")]
        public string Street2 { get; set; }

        [JsonProperty("other")]
        public string Other { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("mobilePhone")]
        public string MobilePhone { get; set; }

        [JsonProperty("province")]
        public string Province { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Relay point id, bound to the "relayId" key; it stays null when the key is absent.
        /// </summary>
        [JsonProperty("relayId")]
        public string RelayId { get; set; }
    }
}
