/*
 * Binds an OData reply that lists sales quotes under value.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;

[JsonObject("Rootobject")]
public class BCSalesQuotes
{
    public string? odatacontext { get; set; }
    public List<BCSalesQuote> value { get; set; }
}
