/*
 * Plain data classes that Newtonsoft.Json reads from and writes to JSON; none of them contains
 * logic. DK, ES, FI, FR, FRCV, GB, IE, IT, NL and NO all declare the same fourteen optional
 * properties. Each of those properties has an explicit JSON key and NullValueHandling.Ignore, so
 * an unset member is left out of written JSON. A JSON null for any of them is skipped on reading,
 * which leaves the property at its current value. MasterDatum holds just the fieldName and values
 * pair from that shape, and ImageDatum describes one media entry. Prices groups lists of these
 * records, and each JSON key is simply the property name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.Masterdata.Models.Magento
{
    /// <summary>
    /// One record with fourteen properties. Every property is a reference type or a nullable value
    /// type, so a JSON object with any subset of these keys, even {}, reads without error and the
    /// missing members stay null.
    /// </summary>
    public class DK
    {
        /// <summary>
        /// The JsonProperty name is what ties the member to its JSON key. Renaming the C# property
        /// alone leaves the key unchanged, while editing the string changes the format for both
        /// reading and writing.
        /// </summary>
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        /// <summary>
        /// This is nullable so that three states survive a round trip: absent or null stays null
        /// and is omitted on output, while false is written out explicitly. With a plain bool, a
        /// missing key would read as false and then always be written back.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        /// <summary>
        /// The amount is a binary floating-point double, so a decimal such as 19.99 is held only
        /// approximately. It is written back with the shortest text that reads back as the same
        /// double. A value of 0 is written, unlike null, so "free" and "no price given" stay
        /// distinct.
        /// </summary>
        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        /// <summary>
        /// A JSON integer outside the Int32 range, such as 3000000000, makes Newtonsoft throw while
        /// reading rather than wrap or clamp. A missing key leaves this null instead of 0.
        /// </summary>
        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        /// <summary>
        /// Newtonsoft's default date handling turns an ISO 8601 string into a DateTime. A DateTime
        /// stores a Kind but no UTC offset, so an offset given in the input text is not written
        /// back in the same form.
        /// </summary>
        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        /// <summary>
        /// This date is independent of startDateTime. Either one, both or neither may be present,
        /// and nothing in this type compares them.
        /// </summary>
        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        /// <summary>
        /// Like active, this is tri-state: absent or null, true, or false. Code that reads
        /// priceAmount needs this flag to know whether tax is already counted, and null does not
        /// mean false.
        /// </summary>
        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        /// <summary>
        /// Held as free text with no conversion. The meaning of priceAmount depends on it, so the
        /// two are read together.
        /// </summary>
        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        /// <summary>
        /// This property and values form the same key/list pair that MasterDatum carries. One
        /// record can therefore hold price fields, this pair, or both, since nothing here enforces
        /// which members go together.
        /// </summary>
        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        /// <summary>
        /// A null list is omitted on output, but an empty list is written as []. When reading, a
        /// present array replaces the list with newly read Value items.
        /// </summary>
        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same fourteen members, JSON keys and null handling as DK. A change to the format has to be
    /// repeated in every class with this shape, or records of different classes will read and write
    /// different keys.
    /// </summary>
    public class ES
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        /// <summary>
        /// A JSON number with a fraction, or an integer, both read into this double. A quoted
        /// number string is also converted by Newtonsoft's default handling.
        /// </summary>
        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same shape as DK. Because JSON carries no type tag here, whichever class is the target of a
    /// read gets filled from the same keys.
    /// </summary>
    public class FI
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        /// <summary>
        /// When this key is missing on input, the property stays null. It is then dropped on output
        /// rather than written as a default date such as DateTime.MinValue.
        /// </summary>
        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same shape as DK. Reading a record into this class and writing it again keeps only the
    /// fourteen keys listed here, so any other JSON keys are dropped.
    /// </summary>
    public class FR
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same fourteen properties and JSON keys as DK, declared as a separate type.
    /// </summary>
    public class FRCV
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        /// <summary>
        /// A JSON value that cannot be read as a number, such as a non-numeric string, makes
        /// reading fail with an exception. It does not leave the property null.
        /// </summary>
        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same shape as DK. The flags active and priceIncludesVat are nullable here too, so any check
    /// on them has to deal with null explicitly, for example by comparing against true.
    /// </summary>
    public class GB
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        /// <summary>
        /// Stays null when the key is absent, so code that computes with it has to choose its own
        /// default before doing any arithmetic.
        /// </summary>
        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same shape as DK, with the same all-optional members.
    /// </summary>
    public class IE
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        /// <summary>
        /// Null is omitted on output. An existing list is not merged with the input, because a
        /// present array produces the list that ends up in this property.
        /// </summary>
        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// One media entry with no JsonProperty attributes. Keys come from the property names as
    /// written, and on reading Newtonsoft also accepts a key whose case differs, such as
    /// "sortOrder" for sortorder. Nulls follow the serializer's own settings here, which by default
    /// write null strings as null rather than omitting them.
    /// </summary>
    public class ImageDatum
    {
        /// <summary>
        /// A plain string with no attribute, so when it is null it is written as "mediaType": null
        /// under default settings rather than left out.
        /// </summary>
        public string mediaType { get; set; }
        public string url { get; set; }
        /// <summary>
        /// This is a non-nullable bool. A missing key reads as false, and a JSON null for it makes
        /// reading throw instead of giving false.
        /// </summary>
        public bool active { get; set; }
        /// <summary>
        /// This is a non-nullable int. A missing key gives 0, which cannot be told apart from an
        /// explicit 0, and a JSON null for it makes reading throw.
        /// </summary>
        public int sortorder { get; set; }
    }

    /// <summary>
    /// Same fourteen properties as DK, with the same explicit keys and null handling.
    /// </summary>
    public class IT
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Only the key/list pair, with no attributes. Unlike the same two members in DK and its peers,
    /// a null here is written out as null under default settings instead of being dropped.
    /// </summary>
    public class MasterDatum
    {
        public string fieldName { get; set; }
        /// <summary>
        /// When the key is missing this stays null, not an empty list, so code that loops over it
        /// has to handle null first.
        /// </summary>
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same shape as DK.
    /// </summary>
    public class NL
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Same shape as DK. On reading, a JSON null is treated like a missing key and assigns nothing,
    /// so the property keeps whatever value it already had.
    /// </summary>
    public class NO
    {
        [JsonProperty("displayName", NullValueHandling = NullValueHandling.Ignore)]
        public string displayName { get; set; }

        [JsonProperty("publicUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string publicUrl { get; set; }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? active { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string resourceType { get; set; }

        [JsonProperty("videoLink", NullValueHandling = NullValueHandling.Ignore)]
        public string videoLink { get; set; }

        [JsonProperty("priceAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double? priceAmount { get; set; }

        [JsonProperty("minimumQuantity", NullValueHandling = NullValueHandling.Ignore)]
        public int? minimumQuantity { get; set; }

        [JsonProperty("startDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? startDateTime { get; set; }

        [JsonProperty("endDateTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? endDateTime { get; set; }

        [JsonProperty("priceType", NullValueHandling = NullValueHandling.Ignore)]
        public string priceType { get; set; }

        [JsonProperty("priceIncludesVat", NullValueHandling = NullValueHandling.Ignore)]
        public bool? priceIncludesVat { get; set; }

        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }

        [JsonProperty("fieldName", NullValueHandling = NullValueHandling.Ignore)]
        public string fieldName { get; set; }

        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<Value> values { get; set; }
    }

    /// <summary>
    /// Groups lists of records under fixed JSON keys equal to the property names. There are no
    /// attributes, so a null list is written as null under default settings, and a missing key
    /// leaves that list null rather than empty.
    /// </summary>
    public class Prices
    {
        /// <summary>
        /// The property shares its name with its element type, which C# allows. Here DK names the
        /// type inside List&lt;DK&gt; and the property everywhere else.
        /// </summary>
        public List<DK> DK { get; set; }
        public List<GB> GB { get; set; }
        public List<DE> DE { get; set; }
        public List<ES> ES { get; set; }
        public List<IT> IT { get; set; }
        public List<FR> FR { get; set; }
        public List<SE> SE { get; set; }
        public List<NO> NO { get; set; }
        public List<FI> FI { get; set; }
        public List<IE> IE { get; set; }
        public List<BE> BE { get; set; }
        public List<COM> COM { get; set; }
        /// <summary>
        /// Each entry in the JSON array becomes one NL record, and it is read as described for that
        /// class.
        /// </summary>
        public List<NL> NL { get; set; }
        public List<Galvodex> Galvodex { get; set; }
    }
}
