/*
 * Deserializes an asset JSON object in two passes: the serializer first fills the ordinary
 * members, then every top-level key starting with "property_" (in any case) is gathered into
 * Properties as a name plus string values. CanWrite is false, so the converter is used only when
 * reading.
 */
using ValsaTor.Bynder.Models;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace ValsaTor.Bynder.Converters
{
    namespace ValsaTor.Bynder.Models
    {
        /// <summary>
        /// Because of the nested namespace, the full name is
        /// ValsaTor.Bynder.Converters.ValsaTor.Bynder.Models, and other files must import that name
        /// to use this converter.
        /// </summary>
        public class BynderRetrieveAssetResponseJsonConverter : JsonConverter<BynderRetrieveAssetResponse>
        {
            private const string PropertyPrefix = "property_";

            public override bool CanWrite => false;

            public override BynderRetrieveAssetResponse? ReadJson(JsonReader reader, Type objectType, BynderRetrieveAssetResponse? existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                JObject jsonObject = JObject.Load(reader);
                // An instance the serializer hands in is filled in place rather than replaced.
                BynderRetrieveAssetResponse response = hasExistingValue && existingValue != null ? existingValue : new BynderRetrieveAssetResponse();

                // The buffered JObject is read again through its own reader, because the original
                // reader has already moved past the object.
                using (JsonReader objectReader = jsonObject.CreateReader())
                {
                    serializer.Populate(objectReader, response);
                }

                List<BynderRetrieveAssetResponseMetaProperty> metaProperties = jsonObject.Properties()
                    .Where(property => property.Name.StartsWith(PropertyPrefix, StringComparison.OrdinalIgnoreCase))
                    .Select(property => new BynderRetrieveAssetResponseMetaProperty
                    {
                        Name = property.Name.Substring(PropertyPrefix.Length),
                        Values = ReadValues(property.Value)
                    })
                    .ToList();

                // This overwrites any Properties value that Populate may have set.
                response.Properties = metaProperties.ToArray();

                return response;
            }

            public override void WriteJson(JsonWriter writer, BynderRetrieveAssetResponse? value, JsonSerializer serializer)
            {
                throw new NotSupportedException("BynderRetrieveAssetResponseJsonConverter only supports deserialization.");
            }

            /// <summary>
            /// Null gives an empty array, and an array gives its non-null items as strings. Any
            /// other token gives one element from ToString, so a scalar 5 becomes ["5"].
            /// </summary>
            private string[] ReadValues(JToken token)
            {
                if (token.Type == JTokenType.Null)
                {
                    return Array.Empty<string>();
                }

                if (token.Type == JTokenType.Array)
                {
                    return token.Values<string>()
                        .Where(value => value != null)
                        .ToArray();
                }

                return new[] { token.ToString() };
            }
        }
    }
}
