/*
 * Maps one address of a shipment to JSON through Newtonsoft.Json, with every member bearing its
 * wire name and NullValueHandling.Ignore, so unset fields are left out of the payload. All text
 * fields are plain strings with no format or length checks here, so postcodes, phone numbers and
 * country codes pass through exactly as given.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    /// <summary>
    /// Several of these sit in ConsignorAPIShipment.Addresses, and each entry carries its own Kind
    /// value.
    /// </summary>
    public class ConsignorAPIShipmentAddress
    {
        /// <summary>
        /// Kind is a non-nullable enum, so it is always serialized. If it is never set, it goes out
        /// as the enum's zero value rather than being omitted.
        /// </summary>
        [JsonProperty("Kind", NullValueHandling = NullValueHandling.Ignore)]
        public ConsignorAPIShipmentAddressKind Kind { get; set; }

        [JsonProperty("Name1", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name1 { get; set; } = null;

        [JsonProperty("Name2", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name2 { get; set; } = null;

        [JsonProperty("Street1", NullValueHandling = NullValueHandling.Ignore)]
        public string? Street1 { get; set; } = null;

        [JsonProperty("Street2", NullValueHandling = NullValueHandling.Ignore)]
        public string? Street2 { get; set; } = null;

        [JsonProperty("State", NullValueHandling = NullValueHandling.Ignore)]
        public string? State { get; set; } = null;

        [JsonProperty("PostCode", NullValueHandling = NullValueHandling.Ignore)]
        public string? PostCode { get; set; } = null;

        [JsonProperty("City", NullValueHandling = NullValueHandling.Ignore)]
        public string? City { get; set; } = null;

        /// <summary>
        /// The PO fields form a separate set of box number, postcode and city beside Street1,
        /// Street2, PostCode and City; filling one set does not fill the other.
        /// </summary>
        [JsonProperty("POBox", NullValueHandling = NullValueHandling.Ignore)]
        public string? POBox { get; set; } = null;

        [JsonProperty("POPostCode", NullValueHandling = NullValueHandling.Ignore)]
        public string? POPostCode { get; set; } = null;

        [JsonProperty("POCity", NullValueHandling = NullValueHandling.Ignore)]
        public string? POCity { get; set; } = null;

        [JsonProperty("Phone", NullValueHandling = NullValueHandling.Ignore)]
        public string? Phone { get; set; } = null;

        [JsonProperty("Mobile", NullValueHandling = NullValueHandling.Ignore)]
        public string? Mobile { get; set; } = null;

        [JsonProperty("Email", NullValueHandling = NullValueHandling.Ignore)]
        public string? Email { get; set; } = null;

        [JsonProperty("Attention", NullValueHandling = NullValueHandling.Ignore)]
        public string? Attention { get; set; } = null;

        [JsonProperty("CustNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? CustNo { get; set; } = null;

        [JsonProperty("Fax", NullValueHandling = NullValueHandling.Ignore)]
        public string? Fax { get; set; } = null;

        /// <summary>
        /// CountryCode is free text, and nothing here enforces its length or letter case.
        /// </summary>
        [JsonProperty("CountryCode", NullValueHandling = NullValueHandling.Ignore)]
        public string? CountryCode { get; set; } = null;

        [JsonProperty("Province", NullValueHandling = NullValueHandling.Ignore)]
        public string? Province { get; set; } = null;

        /// <summary>
        /// The property name ErpRef differs in case from the wire name ERPRef. Renaming the
        /// property leaves the JSON unchanged, while editing the attribute string changes it.
        /// </summary>
        [JsonProperty("ERPRef", NullValueHandling = NullValueHandling.Ignore)]
        public string? ErpRef { get; set; } = null;

        [JsonProperty("OpeningHours", NullValueHandling = NullValueHandling.Ignore)]
        public string? OpeningHours { get; set; } = null;

        [JsonProperty("VATNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? VATNo { get; set; } = null;

        [JsonProperty("VOECNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? VOECNo { get; set; } = null;
    }
}
