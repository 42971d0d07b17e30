/*
 * Json.NET models for a paged OData list of item references, each tying an item and unit of
 * measure to a reference number, with an optional validity period and a primary-barcode flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Root")]
    public class BCItemReferences
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<BCItemReference> value { get; set; }
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
    }

    [JsonObject("Value")]
    public class BCItemReference
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string itemNo { get; set; }
        public string unitOfMeasure { get; set; }
        public string referenceType { get; set; }
        public string referenceTypeNo { get; set; }
        public string referenceNo { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Both dates stay strings, so nothing is parsed or range-checked on read.
        /// </summary>
        public string startingDate { get; set; }
        public string endingDate { get; set; }
        public bool primaryBarcode { get; set; }
    }
}
