/*
 * Json.NET data classes for a product response: Root wraps a status, a code and a list of Product,
 * and each Product nests Resources, StoreSpecific, prices and media lists. SE and Galvodex share
 * one flat shape whose nullable members cover resource, price and attribute entries at once, with
 * null members dropped on output. Value holds locale-keyed text plus a plain value string. No
 * property initializers exist, so any list or nested object missing from the JSON stays null and
 * must be checked before use.
 */
using System;
using System.Collections.Generic;

namespace ValsaTor.Masterdata.Models.Magento
{
    /// <summary>
    /// Every member is null, or a default date, when its key is absent; callers iterating
    /// masterData or imageData need a null check.
    /// </summary>
    public class Product
    {

        public string itemNumber { get; set; }

        public DateTime lastChangedMasterdata { get; set; }

        public DateTime lastChangedInventory { get; set; }

        public Resources Resources { get; set; }

        public List<MasterDatum> masterData { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET leaves each entry as an untyped token (a JObject for an
        /// object entry) that the caller must inspect.
        /// </summary>
        public List<object> mediaData { get; set; }

        public Prices prices { get; set; }

        public StoreSpecific storeSpecific { get; set; }

        public List<ImageDatum> imageData { get; set; }

 
    }

    /// <summary>
    /// Twelve lists keyed by store code, each left null when its key is absent.
    /// </summary>
    public class Resources
    {
        public List<DK> DK { get; set; }

        public List<GB> GB { get; set; }

        public List<DE> DE { get; set; }

        public List<ES> ES { get; set; }

        public List<IT> IT { get; set; }

        public List<FR> FR { get; set; }

        public List<SE> SE { get; set; }

        public List<NO> NO { get; set; }

        public List<FI> FI { get; set; }

        public List<COM> COM { get; set; }

        public List<NL> NL { get; set; }

        public List<Galvodex> Galvodex { get; set; }
    }

    /// <summary>
    /// Top-level response wrapper; responseCode is an int and becomes 0 if the key is missing.
    /// </summary>
    public class Root
    {
        public string responseStatus { get; set; }

        public int responseCode { get; set; }

        public List<Product> products { get; set; }

        /// <summary>
        /// Kept as a string, so whatever form the payload uses is passed through without
        /// conversion.
        /// </summary>
        public string resultsFromCache { get; set; }

   
    }

    /// <summary>
    /// One class that can hold a resource (displayName, publicUrl, resourceType, videoLink), a
    /// price (priceAmount through currency) or an attribute (fieldName, values). Every member is
    /// nullable with NullValueHandling.Ignore, so serializing a resource entry writes only the four
    /// or five keys it set.
    /// </summary>
    public class SE
    {
        [Newtonsoft.Json.JsonProperty("displayName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [Newtonsoft.Json.JsonProperty("publicUrl", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("active", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<bool> active { get; set; }

        [Newtonsoft.Json.JsonProperty("resourceType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [Newtonsoft.Json.JsonProperty("videoLink", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        /// <summary>
        /// Nullable, so a missing price reads as null rather than 0 and can be told apart from a
        /// zero price.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("priceAmount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<double> priceAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("minimumQuantity", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<int> minimumQuantity { get; set; }

        [Newtonsoft.Json.JsonProperty("startDateTime", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<DateTime> startDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("endDateTime", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<DateTime> endDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("priceType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [Newtonsoft.Json.JsonProperty("priceIncludesVat", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<bool> priceIncludesVat { get; set; }

        [Newtonsoft.Json.JsonProperty("currency", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string currency { get; set; }

        [Newtonsoft.Json.JsonProperty("fieldName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        /// <summary>
        /// Resolves to Value in this namespace, not the Inspiration one, so entries can also carry
        /// the plain value string.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("values", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Member for member the same shape and null handling as SE, so the same three kinds of entry
    /// fit here.
    /// </summary>
    public class Galvodex
    {
        [Newtonsoft.Json.JsonProperty("displayName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [Newtonsoft.Json.JsonProperty("publicUrl", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("active", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<bool> active { get; set; }

        [Newtonsoft.Json.JsonProperty("resourceType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [Newtonsoft.Json.JsonProperty("videoLink", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [Newtonsoft.Json.JsonProperty("priceAmount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<double> priceAmount { get; set; }

        [Newtonsoft.Json.JsonProperty("minimumQuantity", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<int> minimumQuantity { get; set; }

        [Newtonsoft.Json.JsonProperty("startDateTime", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<DateTime> startDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("endDateTime", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<DateTime> endDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("priceType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [Newtonsoft.Json.JsonProperty("priceIncludesVat", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Nullable<bool> priceIncludesVat { get; set; }

        [Newtonsoft.Json.JsonProperty("currency", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string currency { get; set; }

        [Newtonsoft.Json.JsonProperty("fieldName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [Newtonsoft.Json.JsonProperty("values", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same pattern as Resources with three more store keys: FRCV, IE and BE, for fifteen lists in
    /// all.
    /// </summary>
    public class StoreSpecific
    {
        public List<DK> DK { get; set; }

        public List<GB> GB { get; set; }

        public List<DE> DE { get; set; }

        public List<ES> ES { get; set; }

        public List<IT> IT { get; set; }

        public List<FR> FR { get; set; }

        public List<FRCV> FRCV { get; set; }

        public List<SE> SE { get; set; }

        public List<NO> NO { get; set; }

        public List<FI> FI { get; set; }

        public List<IE> IE { get; set; }

        public List<BE> BE { get; set; }

        public List<COM> COM { get; set; }

        public List<NL> NL { get; set; }

        public List<Galvodex> Galvodex { get; set; }
    }

    /// <summary>
    /// Unlike the Inspiration Value, none of these members ignore nulls, so with default serializer
    /// settings every unset locale is written as null. global and value match their keys by C#
    /// name.
    /// </summary>
    public class Value
    {
        public string global { get; set; }

        [Newtonsoft.Json.JsonProperty("da-DK")]
        public string daDK { get; set; }

        [Newtonsoft.Json.JsonProperty("de-DE")]
        public string deDE { get; set; }

        [Newtonsoft.Json.JsonProperty("en-GB")]
        public string enGB { get; set; }

        [Newtonsoft.Json.JsonProperty("es-ES")]
        public string esES { get; set; }

        [Newtonsoft.Json.JsonProperty("fi-FI")]
        public string fiFI { get; set; }

        [Newtonsoft.Json.JsonProperty("fr-FR")]
        public string frFR { get; set; }

        [Newtonsoft.Json.JsonProperty("it-IT")]
        public string itIT { get; set; }

        [Newtonsoft.Json.JsonProperty("no-NO")]
        public string noNO { get; set; }

        [Newtonsoft.Json.JsonProperty("nl-NL")]
        public string nlNL { get; set; }

        [Newtonsoft.Json.JsonProperty("se-SE")]
        public string seSE { get; set; }

        /// <summary>
        /// A single untranslated value alongside the locale entries; nothing here ties it to
        /// global.
        /// </summary>
        public string value { get; set; }
    }


    /// <summary>
    /// Snake_case names mirror the JSON keys directly; size is an int and becomes 0 if absent.
    /// </summary>
    public class ProductImage
    {
        public string filename { get; set; }

        public string url { get; set; }

        public int size { get; set; }

        /// <summary>
        /// Kept as a string, so no date parsing or time-zone conversion happens on read.
        /// </summary>
        public string last_updated { get; set; }

        public string clear_filename { get; set; }

        public string position { get; set; }

        public bool disabled { get; set; }

        /// <summary>
        /// A string list left null when types is absent; there is no initializer.
        /// </summary>
        public List<string> types { get; set; }

        public string media_type { get; set; }
    }

}
