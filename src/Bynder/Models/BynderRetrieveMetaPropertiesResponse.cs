using Newtonsoft.Json;

namespace ValsaTor.Bynder.Models;

/// <summary>
/// Represents the Asset API when retrieving a list of all metaproperties.
/// https://docs.bynder.com/developer-guide/api-docs/asset-bank-apis/retrieve-the-list-of-metaproperties/
/// </summary>
public class BynderRetrieveMetaPropertiesResponse
{
    /// <summary>
    /// Metadata about result set.
    /// </summary>
    [JsonProperty("metadata")]
    public BynderRetrieveMetaPropertiesResponseMetaData MetaData { get; set; }

    /// <summary>
    /// List of result objects.
    /// </summary>
    [JsonProperty("metaproperties")]
    public BynderRetrieveMetaPropertiesResponseMetaProperty[] MetaProperties { get; set; }

}

public class BynderRetrieveMetaPropertiesResponseMetaData
{
    /// <summary>
    /// Null or empty when no page follows; callers page until this runs out.
    /// </summary>
    [JsonProperty("nextPage")]
    public string NextPage { get; set; }

    /// <summary>
    /// The count across all pages, not just this response.
    /// </summary>
    [JsonProperty("totalCount")]
    public int TotalCount { get; set; }
}

public class BynderRetrieveMetaPropertiesResponseMetaProperty
{
    /// <summary>
    /// If true, duplicated metaproperties values allowed.
    /// </summary>
    [JsonProperty("allowDuplicates")]
    public bool AllowDuplicates { get; set; }

    /// <summary>
    /// If true, autocomplete enabled in the upload form.
    /// </summary>
    [JsonProperty("autocomplete")]
    public bool Autocomplete { get; set; }

    /// <summary>
    /// If true, new values can be created during asset edit, instead only users with admin permissions can add new options.
    /// </summary>
    [JsonProperty("createDuringApply")]
    public bool CreateDuringApply { get; set; }

    [JsonProperty("id")]
    public string ID { get; set; }

    [JsonProperty("metapropertyType")]
    public string MetaPropertyType { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

}
