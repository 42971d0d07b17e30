/*
 * Binds an OData reply that carries a list of item pictures under its value key.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

public class BCItemPictureList
{
    [JsonProperty("@odata.context")]
    public string? OdataContext { get; set; }

    public List<BCItemPicture> value { get; set; }
}
