/*
 * Json.NET models for a paged OData list of units of measure per item. Each entry gives its
 * quantity per unit, its dimensions, cubage and weight, packaging text and separate sales-pack
 * dimensions.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.Wms.Models.BC
{
    [JsonObject("Root")]
    public class BCItemUOMcollection
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<BCItemUOM> value { get; set; }
        /// <summary>
        /// Stays null when the response carries no next-page link.
        /// </summary>
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
    }

    [JsonObject("Value")]
    public class BCItemUOM
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string itemNo { get; set; }
        public string code { get; set; }
        public double qtyPerUnitOfMeasure { get; set; }
        public double length { get; set; }
        public double width { get; set; }
        public double height { get; set; }
        public double cubage { get; set; }
        public double weight { get; set; }
        public string packagingInformation { get; set; }
        public double salespackLength { get; set; }
        public double salespackWidth { get; set; }
        public double salespackHeight { get; set; }
    }
}
