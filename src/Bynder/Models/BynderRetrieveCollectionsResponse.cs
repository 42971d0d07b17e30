/*
 * Models the Asset API reply for the list of collections: a count plus an array of collections.
 * Each collection carries its owner, its cover and its dates. All members are mapped by JSON name
 * through Newtonsoft attributes, and no custom converter is attached.
 */
using System;
using Newtonsoft.Json;

namespace ValsaTor.Bynder.Models
{
    /// <summary>
    /// Represents the Asset API when retrieving a collection.
    /// https://docs.bynder.com/developer-guide/api-docs/asset-bank-apis/retrieve-the-list-of-collections/
    /// </summary>
    public class BynderRetrieveCollectionsResponse
    {
        /// <summary>
        /// Taken from the response as sent. It is not derived from the length of Collections.
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("collections")]
        public BynderRetrieveCollectionsResponseCollection[] Collections { get; set; }
    }

    public class BynderRetrieveCollectionsResponseCollection
    {
        [JsonProperty("userId")]
        public string UserID { get; set; }

        [JsonProperty("dateModified")]
        public DateTime DateModified { get; set; }

        [JsonProperty("filename")]
        public string Filename { get; set; }

        /// <summary>
        /// Flag stored as an integer, the same as IsPublic below.
        /// </summary>
        [JsonProperty("isEmbeddable")]
        public int IsEmbeddable { get; set; }

        [JsonProperty("dateCreated")]
        public DateTime DateCreated { get; set; }

        [JsonProperty("collectionCount")]
        public int CollectionCount { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("user")]
        public BynderRetrieveCollectionsResponseCollectionUser User { get; set; }

        [JsonProperty("cover")]
        public BynderRetrieveCollectionsResponseCollectionCover Cover { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Mapped from "IsPublic" with a capital I, unlike the camel-case names on the other
        /// members. Newtonsoft still binds it when reading, because its name matching falls back to
        /// case-insensitive.
        /// </summary>
        [JsonProperty("IsPublic")] public int IsPublic { get; set; }

    }

    public class BynderRetrieveCollectionsResponseCollectionUser
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }
    }

    public class BynderRetrieveCollectionsResponseCollectionCover
    {
        /// <summary>
        /// Cover thumbnails arrive as a string array with no keys.
        /// </summary>
        [JsonProperty("thumbnails")]
        public string[] Thumbnails { get; set; }
    }

}
