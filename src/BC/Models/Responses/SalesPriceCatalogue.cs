/*
 * Binds a page of sales price catalogue lines from JSON: SalesPriceCataloguesLists wraps the value
 * array, and each SalesPriceCataloguesListLines entry gives one item's price, currency and
 * validity range within a catalogue.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("root")]
    public class SalesPriceCataloguesLists
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<SalesPriceCataloguesListLines> value { get; set; }
    }

    [JsonObject("value")]
    public class SalesPriceCataloguesListLines
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string itemNo { get; set; }
        public string description { get; set; }
        public string unitOfMeasure { get; set; }
        public string currencyCode { get; set; }
        /// <summary>
        /// validFrom and validTo stay strings, so no date parsing or range check happens on
        /// binding.
        /// </summary>
        public string validFrom { get; set; }
        public string validTo { get; set; }
        /// <summary>
        /// Declared as decimal, so a price with cents binds without rounding.
        /// </summary>
        public decimal unitPrice { get; set; }
        public string catalogues { get; set; }
        public string catalogueId { get; set; }
        public string catalogueDescription { get; set; }
        /// <summary>
        /// A missing mandatory reads as false.
        /// </summary>
        public bool mandatory { get; set; }
    }

}
