/*
 * Billing address of an order, each field bound by Json.NET to the JSON key named in its
 * attribute.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedOrderBillingaddress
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

        /// <summary>
        /// Object, unlike the string Province of the shipping address, so any JSON token, null
        /// included, is accepted here.
        /// </summary>
        [JsonProperty("province")]
        public Object Province { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
