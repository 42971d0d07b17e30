/*
 * Shapes for category data: a page of categories with its continuation token, and one category
 * with names per language and a path of identifiers.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace ValsaTor.EffectConnect.Models
{
    public class EffectConnectCategories
    {
        /// <summary>
        /// The page wrapper uses System.Text.Json attributes, while the category uses Newtonsoft
        /// ones.
        /// </summary>
        [JsonPropertyName("nextPageToken")]
        public string NextPageToken { get; set; }
        [JsonPropertyName("categories")]
        public List<EffectConnectCategory> Categories { get; set; }
    }

    public class EffectConnectCategory
    {
        [JsonProperty("identifier")]
        public string Identifier { get; set; }
        /// <summary>
        /// Maps a language code to that language's name.
        /// </summary>
        [JsonProperty("name")]
        public Dictionary<string, string> Name { get; set; }
        [JsonProperty("path")]
        public List<string> Path { get; set; }
    }
}
