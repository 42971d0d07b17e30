/*
 * Models a paged OData list of BcBomItem lines. Each line ties a parentItemNo to a lineNo, type
 * and no, with a quantity per unit, unit of measure, position fields, variant and audit
 * timestamps.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("root")]
    public class BcBomItems
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<BcBomItem> value { get; set; }
        /// <summary>
        /// The next-page link sits after value here; member order does not matter, because
        /// Newtonsoft matches properties by key name.
        /// </summary>
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
    }

    [JsonObject("value")]
    public class BcBomItem
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string parentItemNo { get; set; }
        public int lineNo { get; set; }
        public string type { get; set; }
        public string no { get; set; }
        public string description { get; set; }
        public string unitOfMeasureCode { get; set; }
        /// <summary>
        /// quantityPer is a double, so fractional quantities such as 0.25 deserialize.
        /// </summary>
        public double quantityPer { get; set; }
        public string position { get; set; }
        public string position2 { get; set; }
        public string position3 { get; set; }
        public string machineNo { get; set; }
        public string leadTimeOffset { get; set; }
        public string resourceUsageType { get; set; }
        public string variantCode { get; set; }
        public int installedInLineNo { get; set; }
        public string installedInItemNo { get; set; }
        /// <summary>
        /// systemCreatedAt and systemModifiedAt are non-nullable DateTime and fall back to
        /// DateTime.MinValue when the JSON omits them.
        /// </summary>
        public DateTime systemCreatedAt { get; set; }
        public string systemCreatedBy { get; set; }
        public DateTime systemModifiedAt { get; set; }
        public string systemModifiedBy { get; set; }           
    }
}
