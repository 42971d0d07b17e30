/*
 * Binds an OData reply that lists sales invoices under value, beside the context URL.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;
using System.Collections.Generic;

[JsonObject("root")]
public class BCSalesInvoices
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    public List<BCSalesInvoice> value { get; set; }
}
