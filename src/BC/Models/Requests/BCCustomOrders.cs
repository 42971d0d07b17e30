/*
 * Holds a JSON envelope whose value array carries BCCustomOrder records, alongside an odatacontext
 * string.
 */
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Requests
{
    [JsonObject("Root")]
    public class BCCustomOrders
    {
        public string odatacontext { get; set; }
        public BCCustomOrder[] value { get; set; }
    }
}
