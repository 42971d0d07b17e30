/*
 * Setup status read with Json.NET: status text, an optional expiry time and a URL.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoCarrierSetupStatus
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        /// <summary>
        /// Nullable, so a missing or null expires_at stays null instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "expires_at")]
        public DateTime? ExpiresAt { get; set; }
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
