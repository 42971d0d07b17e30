/*
 * Deserialization targets for a JSON list of requests: BcApportRequests is the envelope, and each
 * element of its value array binds to one BcApportRequest by matching property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Requests
{
    [JsonObject("root")]
    public class BcApportRequests
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        /// <summary>
        /// Starts as an empty list, so code reading it gets no items rather than null when the JSON
        /// has no value key.
        /// </summary>
        public List<BcApportRequest> value { get; set; } = new();
    }

    [JsonObject("value")]
    public class BcApportRequest
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public int entryNo { get; set; }
        public string requestType { get; set; }
        public string sourceDocumentType { get; set; }
        public string sourceId { get; set; }
        public string sourceNo { get; set; }
        public string sourceSubId { get; set; }
        public string sourceSubNo { get; set; }
        public string sourceSubtype { get; set; }
    }
}
