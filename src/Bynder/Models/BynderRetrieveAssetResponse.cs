/*
 * Models the JSON returned when a single asset is retrieved from the Asset API, with each property
 * tied to its JSON name. The class is bound to a custom converter, so deserialization goes through
 * that converter instead of plain attribute mapping. Flag fields such as isPublic, watermarked,
 * limited and archive are kept as integers, not booleans. Properties is the only member without a
 * JSON name attribute.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ValsaTor.Bynder.Converters.ValsaTor.Bynder.Models;

namespace ValsaTor.Bynder.Models
{

    /// <summary>
    /// Represents the Asset API when retrieving an asset.
    /// https://docs.bynder.com/developer-guide/api-docs/asset-bank-apis/retrieve-an-asset/
    /// </summary>
    [JsonConverter(typeof(BynderRetrieveAssetResponseJsonConverter))]
    public class BynderRetrieveAssetResponse
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("idHash")]
        public string IDHash { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }

        /// <summary>
        /// Nullable, so an asset can have no publish date. The created and modified dates below are
        /// plain DateTime.
        /// </summary>
        [JsonProperty("datePublished")] public DateTime? DatePublished { get; set; }

        [JsonProperty("fileSize")] public long FileSize { get; set; }

        [JsonProperty("brandId")]
        public string BrandID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// An array, so one asset can carry several extension strings.
        /// </summary>
        [JsonProperty("extension")]
        public string[] Extension { get; set; }

        [JsonProperty("userCreated")]
        public string UserCreated { get; set; }

        [JsonProperty("dateCreated")]
        public DateTime DateCreated { get; set; }

        [JsonProperty("isPublic")]
        public int IsPublic { get; set; }

        [JsonProperty("orientation")]
        public string Orientation { get; set; }

        [JsonProperty("dateModified")]
        public DateTime DateModified { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("watermarked")]
        public int Watermarked { get; set; }

        [JsonProperty("limited")]
        public int Limited { get; set; }

        [JsonProperty("archive")]
        public int Archive { get; set; }

        [JsonProperty("transformBaseUrl")]
        public string TransformBaseUrl { get; set; }

        /// <summary>
        /// Maps each thumbnail key to a string value. The collections model instead keeps cover
        /// thumbnails as a plain array.
        /// </summary>
        [JsonProperty("thumbnails")] public Dictionary<string, String> Thumbnails { get; set; }

        [JsonProperty("copyright")]
        public string Copyright { get; set; }

        [JsonProperty("propertyOptions")]
        public string[] PropertyOptions { get; set; }

        /// <summary>
        /// Holds name and value-list pairs. It has no JsonProperty attribute, so it is not tied to
        /// a JSON field name here.
        /// </summary>
        public BynderRetrieveAssetResponseMetaProperty[] Properties { get; set; }

        [JsonProperty("tags")]
        public String[] Tags { get; set; }


    }

    /// <summary>
    /// One named property holding any number of string values.
    /// </summary>
    public class BynderRetrieveAssetResponseMetaProperty
    {

        public string Name { get; set; }

        public string[] Values { get; set; }
    }


}
