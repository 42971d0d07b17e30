/*
 * Models a paged OData list of item availability entries. Each entry has an item number, a float
 * availability figure, an assemblyBom flag and the time availability was last updated.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    public class BcItemAvailabilities
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
        public List<BcItemAvailability> value { get; set; }
    }

    public class BcItemAvailability
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string itemNo { get; set; }
        /// <summary>
        /// availability is a float, which holds only about seven significant digits.
        /// </summary>
        public float availability { get; set; }
        public bool assemblyBom { get; set; }
        public DateTime lastAvailabilityUpdate { get; set; }
    }
}
