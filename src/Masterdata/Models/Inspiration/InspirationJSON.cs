/*
 * Plain Newtonsoft.Json data classes for inspiration content: flat rows (Field, FieldTranslation)
 * and a nested document rooted at Inspiration. An Inspiration holds Steps, Items, image and
 * resource lists and Masterdata attributes, and each Step carries its own Masterdata and images.
 * Each attribute pairs a fieldName with a Value whose JSON keys are culture tags. Many bookkeeping
 * members carry both JsonIgnore and JsonProperty; Json.NET lets the ignore win, so those members
 * are neither written nor read and exist only for code that sets them directly. No logic lives
 * here; output shape comes entirely from the attributes and initializers.
 */
using System;
using System.Collections.Generic;

namespace ValsaTor.Masterdata.Models.Inspiration
{
    /// <summary>
    /// One flat attribute row. Datahub_RowId, ParentInriverId, the booleans and the two
    /// non-nullable dates fall back to 0, false and DateTime.MinValue when their keys are absent.
    /// An explicit JSON null for any of them makes Json.NET throw, since only Datahub_DeletedDate
    /// is nullable.
    /// </summary>
    public class Field
    {
        [Newtonsoft.Json.JsonProperty("InspirationItemnumber")]
        public string InspirationItemnumber { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_RowId")]
        public int Datahub_RowId { get; set; }

        [Newtonsoft.Json.JsonProperty("FieldId")]
        public string FieldId { get; set; }

        [Newtonsoft.Json.JsonProperty("FieldValue")]
        public string FieldValue { get; set; }

        [Newtonsoft.Json.JsonProperty("DataType")]
        public string DataType { get; set; }

        [Newtonsoft.Json.JsonProperty("Category")]
        public string Category { get; set; }

        [Newtonsoft.Json.JsonProperty("ParentEntityType")]
        public string ParentEntityType { get; set; }

        [Newtonsoft.Json.JsonProperty("ParentInriverId")]
        public int ParentInriverId { get; set; }

        [Newtonsoft.Json.JsonProperty("CompositeKey")]
        public string CompositeKey { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_CreatedDate")]        
        public System.DateTime Datahub_CreatedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_ModifiedDate")]
        public System.DateTime Datahub_ModifiedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_HasChanged")]
        public bool Datahub_HasChanged { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_Deleted")]
        public bool Datahub_Deleted { get; set; }

        [Newtonsoft.Json.JsonProperty("CompositeGroupKey")]
        public string CompositeGroupKey { get; set; }
        
        [Newtonsoft.Json.JsonProperty("CvlId")]
        public string CvlId { get; set; }

        [Newtonsoft.Json.JsonProperty("Multivalue")]
        public bool Multivalue { get; set; }

        [Newtonsoft.Json.JsonProperty("Itemnumber")]
        public string Itemnumber { get; set; }

        /// <summary>
        /// DKvalue and ENvalue are independent strings; nothing here fills one from the other or
        /// from FieldValue.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("DKvalue")]
        public string DKvalue { get; set; }

        [Newtonsoft.Json.JsonProperty("ENvalue")]
        public string ENvalue { get; set; }

        [Newtonsoft.Json.JsonProperty("Translation")]
        public bool Translation { get; set; }

        [Newtonsoft.Json.JsonProperty("CVLDatatype")]
        public string CVLDatatype { get; set; }

        /// <summary>
        /// Nullable, so an absent key or a JSON null both leave it null, unlike the other two
        /// dates.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Datahub_DeletedDate")]
        public Nullable<System.DateTime> Datahub_DeletedDate { get; set; }

    }

    /// <summary>
    /// A narrower row keyed by InspirationItemnumber, FieldId and Language, with one LanguageValue
    /// per row. It has no row id or created date, so several rows must be grouped by those keys to
    /// cover all languages of one field.
    /// </summary>
    public class FieldTranslation
    {
        [Newtonsoft.Json.JsonProperty("InspirationItemnumber")]
        public string InspirationItemnumber { get; set; }

        [Newtonsoft.Json.JsonProperty("FieldId")]
        public string FieldId { get; set; }

        [Newtonsoft.Json.JsonProperty("DataType")]
        public string DataType { get; set; }

        [Newtonsoft.Json.JsonProperty("CVLDatatype")]
        public string CVLDatatype { get; set; }

        [Newtonsoft.Json.JsonProperty("CvlId")]
        public string CvlId { get; set; }

        [Newtonsoft.Json.JsonProperty("Language")]
        public string Language { get; set; }

        [Newtonsoft.Json.JsonProperty("LanguageValue")]
        public string LanguageValue { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_ModifiedDate")]
        public System.DateTime Datahub_ModifiedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_Deleted")]
        public bool Datahub_Deleted { get; set; }
    }

    /// <summary>
    /// C# names equal their JSON keys, so the attributes only pin the lowercase spelling. A missing
    /// sortorder reads as 0 and a missing active as false, so ordering or filtering on them cannot
    /// tell "absent" from "zero/false".
    /// </summary>
    public class ImageData
    {
        [Newtonsoft.Json.JsonProperty("mediaType")]
        public string mediaType { get; set; }

        [Newtonsoft.Json.JsonProperty("url")]
        public string url { get; set; }

        [Newtonsoft.Json.JsonProperty("resourceUrl")]
        public string resourceUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("active")]
        public bool active { get; set; }

        [Newtonsoft.Json.JsonProperty("sortorder")]
        public int sortorder { get; set; }

    }

    /// <summary>
    /// Only Itemnumber, EntityDescription, Datahub_ModifiedDate and the un-attributed lists are
    /// serialized. Every member with JsonIgnore is skipped in both directions despite its
    /// JsonProperty name, so a JSON payload carrying InRiverId, CompositeKey and so on will not
    /// populate them.
    /// </summary>
    public class Inspiration
    {
        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_RowId")]
        public int Datahub_RowId { get; set; }

        [Newtonsoft.Json.JsonProperty("Itemnumber")]
        public string Itemnumber { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityName")]
        public string EntityName { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityID")]
        public string EntityID { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityType")]
        public string EntityType { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("InRiverId")]
        public int InRiverId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("ParentInriverId")]
        public int ParentInriverId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("SortOrder")]
        public int SortOrder { get; set; }

        [Newtonsoft.Json.JsonProperty("EntityDescription")]
        public string EntityDescription { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("CompositeKey")]
        public string CompositeKey { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_CreatedDate")]
        public System.DateTime Datahub_CreatedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_ModifiedDate")]
        public System.DateTime Datahub_ModifiedDate { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_HasChanged")]
        public bool Datahub_HasChanged { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_Deleted")]
        public bool Datahub_Deleted { get; set; }

        /// <summary>
        /// Lists start empty, so they serialize as [] rather than null. On deserialization Json.NET
        /// by default adds into an existing list, so reading JSON into an already filled instance
        /// appends to it.
        /// </summary>
        public List<Step> Steps { get; set; } = new List<Step>();

        /// <summary>
        /// Inspiration-level attributes; each entry becomes an object with fieldName and a
        /// locale-keyed value.
        /// </summary>
        public List<MagentoAttribute> Masterdata { get; set; } = new List<MagentoAttribute>();

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("PictureUrl")]
        public string PictureUrl { get; set; }

        /// <summary>
        /// Without a JsonProperty this is written under its C# name, so the key here is imageData
        /// while Step writes ImageData.
        /// </summary>
        public List<ImageData> imageData { get; set; } = new List<ImageData>();

        public List<ResourceData> ResourceData { get; set; } = new List<ResourceData>();

        public List<Item> Items { get; set; } = new List<Item>();

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_DeletedDate")]
        public Nullable<System.DateTime> Datahub_DeletedDate { get; set; }

        /// <summary>
        /// Plain string lists written as JSON string arrays; with nothing added they serialize as
        /// [].
        /// </summary>
        public List<string> RelatedInspiration { get; set; } = new List<string>();

        public List<string> RelatedTechnique { get; set; } = new List<string>();
    }

    /// <summary>
    /// One linked product line. Only LinkType, ccitemnumber, SortOrder and Quantity reach JSON; the
    /// other three are ignored both ways.
    /// </summary>
    public class Item
    {
        [Newtonsoft.Json.JsonProperty("LinkType")]
        public string LinkType { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("InspirationItemnumber")]
        public string InspirationItemnumber { get; set; }

        [Newtonsoft.Json.JsonProperty("ccitemnumber")]
        public string ccitemnumber { get; set; }

        [Newtonsoft.Json.JsonProperty("SortOrder")]
        public int SortOrder { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("AccountingGroup")]
        public string AccountingGroup { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Releasestatus")]
        public string Releasestatus { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("WebStock")]
        public string WebStock { get; set; }

        /// <summary>
        /// The initializer makes 1 the default: a payload with no Quantity key keeps 1, while an
        /// explicit 0 overwrites it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Quantity")]
        public int Quantity { get; set; } = 1;
    }

    /// <summary>
    /// The JsonObject string argument does not add a wrapping "root" key; an instance serializes as
    /// just fieldName and value.
    /// </summary>
    [Newtonsoft.Json.JsonObject("root")]
    public class MagentoAttribute
    {
        public string fieldName
        {
            get; set;
        }

        /// <summary>
        /// Initialized so value is never null after construction; with no locale set it serializes
        /// as {}.
        /// </summary>
        public Value value { get; set; } = new Value();
    }

    /// <summary>
    /// Locale-keyed text with JSON keys that are hyphenated culture tags and C# names that drop the
    /// hyphen. NullValueHandling.Ignore omits unset entries: setting only daDK = "x" and global =
    /// "y" yields {"global":"y","da-DK":"x"}.
    /// </summary>
    public class Value
    {
        
        [Newtonsoft.Json.JsonProperty("global", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string global { get; set; }

        [Newtonsoft.Json.JsonProperty("se-SE", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string seSE { get; set; }

        [Newtonsoft.Json.JsonProperty("da-DK", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string daDK { get; set; }

        [Newtonsoft.Json.JsonProperty("en-GB", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string enGB { get; set; }

        [Newtonsoft.Json.JsonProperty("es-ES", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string esES { get; set; }

        [Newtonsoft.Json.JsonProperty("fi-FI", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string fiFI { get; set; }

        [Newtonsoft.Json.JsonProperty("fr-FR", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string frFR { get; set; }

        [Newtonsoft.Json.JsonProperty("nl-NL", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string nlNL { get; set; }

        [Newtonsoft.Json.JsonProperty("it-IT", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string itIT { get; set; }

        [Newtonsoft.Json.JsonProperty("no-NO", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string noNO { get; set; }

        [Newtonsoft.Json.JsonProperty("de-DE", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string deDE { get; set; }
    }

    /// <summary>
    /// No attributes, so keys are the C# names exactly as written; active defaults to false when
    /// absent.
    /// </summary>
    public class ResourceData
    {
        public string displayName { get; set; }
        public string publicUrl { get; set; }
        public bool active { get; set; }
        public string resourceType { get; set; }
        public string videoLink { get; set; }
    }

    /// <summary>
    /// One step of an inspiration. Only InspirationDescription, StepIndex, Itemnumber,
    /// Datahub_ModifiedDate, Masterdata and ImageData are serialized; the rest carry JsonIgnore and
    /// are skipped in both directions.
    /// </summary>
    public class Step
    {
        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("InspirationItemnumber")]
        public string InspirationItemnumber { get; set; }

        [Newtonsoft.Json.JsonProperty("InspirationDescription")]
        public string InspirationDescription { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("InspirationDeleted")]
        public bool InspirationDeleted { get; set; }

        /// <summary>
        /// Non-nullable, so a step read from JSON without StepIndex gets 0 and cannot be told apart
        /// from a real first step.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("StepIndex")]
        public int StepIndex { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("StepRelationDeleted")]
        public bool StepRelationDeleted { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_RowId")]
        public int Datahub_RowId { get; set; }

        [Newtonsoft.Json.JsonProperty("Itemnumber")]
        public string Itemnumber { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityName")]
        public string EntityName { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityID")]
        public string EntityID { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityType")]
        public string EntityType { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("InRiverId")]
        public int InRiverId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("ParentInriverId")]
        public int ParentInriverId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("SortOrder")]
        public int SortOrder { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("EntityDescription")]
        public string EntityDescription { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("CompositeKey")]
        public string CompositeKey { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_CreatedDate")]
        public System.DateTime Datahub_CreatedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("Datahub_ModifiedDate")]
        public System.DateTime Datahub_ModifiedDate { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_HasChanged")]
        public bool Datahub_HasChanged { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_Deleted")]
        public bool Datahub_Deleted { get; set; }

        /// <summary>
        /// Same attribute shape as Inspiration.Masterdata and likewise starts empty, so it
        /// serializes as [] when unused.
        /// </summary>
        public List<MagentoAttribute> Masterdata { get; set; } = new List<MagentoAttribute>();

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("PictureUrl")]
        public string PictureUrl { get; set; }

        public List<ImageData> ImageData { get; set; } = new List<ImageData>();

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("videoLink")]
        public string videoLink { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Newtonsoft.Json.JsonProperty("Datahub_DeletedDate")]
        public Nullable<System.DateTime> Datahub_DeletedDate { get; set; }
    }

}
