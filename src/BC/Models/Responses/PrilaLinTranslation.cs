/*
 * Binds an OData reply of translation sources. Each source holds its text, a count of languages
 * covered and an array of targets, one per language.
 */
namespace ValsaTor.BC.Models.Responses;
using Newtonsoft.Json;

[JsonObject("root")]
public class PrilaLinTranslationSources
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    /// <summary>
    /// Arrays are used here rather than lists, and they stay null when the key is absent.
    /// </summary>
    public PrilaLinTranslationSource[] value { get; set; }
}

[JsonObject("value")]
public class PrilaLinTranslationSource
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public string description { get; set; }
    public string sourceText { get; set; }
    /// <summary>
    /// languagesCovered is taken as sent; nothing here checks it against the length of
    /// translationTargets.
    /// </summary>
    public int languagesCovered { get; set; }
    public PrilaLinTranslationTarget[] translationTargets { get; set; }
}

[JsonObject("translationtarget")]
public class PrilaLinTranslationTarget
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public string sourceSystemId { get; set; }
    public string languageCode { get; set; }
    public string sourceText { get; set; }
    /// <summary>
    /// sourceText is repeated on each target beside its translated targetText, keyed by
    /// languageCode.
    /// </summary>
    public string targetText { get; set; }
}
