/*
 * Binds an OData reply listing job queue entries, each naming the object it runs, the document it
 * concerns and any error text.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

/// <summary>
/// The JsonObject title only sets the Json.NET contract id, so keys still bind by property name.
/// </summary>
[JsonObject("Root")]
public class BCJobQueueEntries
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    public List<BCJobQueueEntry> value { get; set; }
}

[JsonObject("Value")]
public class BCJobQueueEntry
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    /// <summary>
    /// entryNo and lineNo are non-nullable ints: a missing key gives 0, and a JSON null makes
    /// Json.NET throw.
    /// </summary>
    public int entryNo { get; set; }
    public string companyName { get; set; }
    public int lineNo { get; set; }
    public int jobObjectNumber { get; set; }
    public string jobObjectName { get; set; }
    public string objectType { get; set; }
    public string documentType { get; set; }
    public string documentNo { get; set; }
    public string errorDescription { get; set; }
    public string createDate { get; set; }
    /// <summary>
    /// error reads as false when the reply leaves the key out, because bool defaults to false.
    /// </summary>
    public bool error { get; set; }
}
