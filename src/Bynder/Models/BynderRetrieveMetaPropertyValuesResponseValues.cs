/*
 * Models one page of option values for a metaproperty: paging links in the metadata plus the
 * options themselves.
 */
using Newtonsoft.Json;

namespace ValsaTor.Bynder.Models;

public class BynderRetrieveMetaPropertyValuesResponse
{
    [JsonProperty("metadata")]
    public BynderRetrieveMetaPropertyValuesResponseMetaData MetaData { get; set; }

    [JsonProperty("options")]
    public BynderRetrieveMetaPropertyValuesResponseOption[] Options { get; set; }
}

public class BynderRetrieveMetaPropertyValuesResponseMetaData
{
    [JsonProperty("nextPage")]
    public string NextPage { get; set; }

    /// <summary>
    /// Typed as object, so whatever JSON arrives here, whether a string, null or something else, is
    /// kept in its deserialized form without conversion.
    /// </summary>
    [JsonProperty("prevPage")]
    public object PrevPage { get; set; }
}

public class BynderRetrieveMetaPropertyValuesResponseOption
{
    [JsonProperty("externalReference")]
    public string ExternalReference { get; set; }

    [JsonProperty("icon")]
    public string Icon { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("id")]
    public string ID { get; set; }
}
