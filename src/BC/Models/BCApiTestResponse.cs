/*
 * Models the JSON from a test call: BCApiTestResponse holds the OData context and a list of
 * BcApiTestValue entries, each with a name, kind and url.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models
{
    [JsonObject("Value")]
    public class BcApiTestValue
    {
        public string name { get; set; }
        public string kind { get; set; }
        public string url { get; set; }
    }

    [JsonObject("Root")]
    public class BCApiTestResponse
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<BcApiTestValue> value { get; set; }
    }
}
