/*
 * Defines three JSON shapes, BE, COM and DE, which carry the same fourteen fields under the same
 * JSON names: display and link data, an active flag, one price with its minimum quantity, validity
 * period, type, VAT flag and currency, plus a field name with a list of Value items. Every
 * property is nullable and marked NullValueHandling.Ignore, so Newtonsoft.Json leaves out unset
 * fields when writing and skips JSON nulls when reading. A change to one class has to be repeated
 * in the other two to keep their JSON identical.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ValsaTor.Masterdata.Models.Magento
{
    /// <summary>
    /// Each field has an explicit JSON name equal to its property name, so renaming the C# property
    /// leaves the JSON key unchanged.
    /// </summary>
    public class BE
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string? displayName { get; set; }

        /// <summary>
        /// publicUrl, like videoLink below, is a plain string, so Newtonsoft.Json applies no URL
        /// format check when reading it.
        /// </summary>
        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string? publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string? resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string? videoLink { get; set; }

        /// <summary>
        /// Nullable so that an absent price differs from a price of 0; with Ignore, null is left
        /// out of the output while 0 is written.
        /// </summary>
        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        /// <summary>
        /// Parsed by Newtonsoft.Json from a date string in the JSON; a missing or null value leaves
        /// the property null.
        /// </summary>
        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        /// <summary>
        /// endDateTime is not checked against startDateTime in this type, and either may be set
        /// alone.
        /// </summary>
        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string? priceType { get; set; }

        /// <summary>
        /// Nullable bool, so unset is distinct from false, and only a set value is written.
        /// </summary>
        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string? currency { get; set; }

        /// <summary>
        /// fieldName and values are separate fields; nothing here ties the name to the list's
        /// items.
        /// </summary>
        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string? fieldName { get; set; }

        /// <summary>
        /// A null list is omitted from the JSON, while an empty list is written as [].
        /// </summary>
        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value>? values { get; set; }
    }
    /// <summary>
    /// Same fields, JSON names and null handling as BE.
    /// </summary>
    public class COM
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string? displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string? publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string? resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string? videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string? priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string? currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string? fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value>? values { get; set; }
    }

    /// <summary>
    /// Same fields, JSON names and null handling as BE and COM.
    /// </summary>
    public class DE
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string? displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string? publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string? resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string? videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string? priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string? currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string? fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value>? values { get; set; }
    }
}
