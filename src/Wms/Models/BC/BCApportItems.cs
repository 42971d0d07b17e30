/*
 * Json.NET models for a paged OData response of item master data. The root holds one page of items
 * in value, plus the link to the next page when the response gives one. Each item carries its
 * flags, cost and classification, a list of unit-of-measure details with dimensions and EAN
 * entries, and a list of named attributes. Properties without JsonProperty bind by their own name,
 * matched case-insensitively when reading.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace ValsaTor.Wms.Models.BC
{
    public class Detail
    {
        /// <summary>
        /// OData metadata keys start with "@" and contain a dot, so they need JsonProperty to map
        /// onto a C# name.
        /// </summary>
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; }
        public string id { get; set; }
        public string uom { get; set; }
        public double baseQty { get; set; }
        public double length { get; set; }
        public double width { get; set; }
        public double height { get; set; }
        public double volumeGoods { get; set; }
        public double weight { get; set; }
        public List<DetailInformation> detailInformation { get; set; }
    }

    public class DetailInformation
    {
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; }
        public string id { get; set; }
        public string ean { get; set; }
    }

    [JsonObject("Root")]
    public class BCApportItems
    {
        [JsonProperty("@odata.context")]
        public string OdataContext { get; set; }
        public List<BCApportItem> value { get; set; }
        /// <summary>
        /// Stays null when the response carries no next-page link.
        /// </summary>
        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }
    }

    [JsonObject("Value")]
    public class BCApportItem
    {
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; }
        public String id { get; set; }
        public DateTime systemCreatedAt { get; set; }
        public string material { get; set; }
        public string desc1 { get; set; }
        public string desc2 { get; set; }
        public string materialGroup { get; set; }
        public double costPrice { get; set; }
        public string baseUom { get; set; }
        public int uomType { get; set; }
        public int state { get; set; }
        public string supplier { get; set; }
        public string supplierMaterial { get; set; }
        /// <summary>
        /// A flag like batch and serial, not a date; the length of the best-before period is held
        /// separately in bestBeforeLength.
        /// </summary>
        public bool bestBeforeDate { get; set; }
        public bool batch { get; set; }
        public bool serial { get; set; }
        public bool hazardous { get; set; }
        public bool buyToOrder { get; set; }
        public bool manufacturing { get; set; }
        public bool packaging { get; set; }
        public int bestBeforeLength { get; set; }
        public string hazardousCode { get; set; }
        public string abcGroup { get; set; }
        /// <summary>
        /// Both lists stay null rather than empty when their key is missing from the JSON.
        /// </summary>
        public List<Detail> details { get; set; }
        public List<Attribute> attributes { get; set; }
    }

    /// <summary>
    /// Shares its name with ValsaTor.Wms.Models.Middleware.Attribute; a file that imports both
    /// namespaces needs a qualified name.
    /// </summary>
    public class Attribute
    {
        [JsonProperty("@odata.etag")]
        public string OdataEtag { get; set; }
        public string attribute { get; set; }
        public int attributeId { get; set; }
        public string value { get; set; }
        public string unitOfMeasure { get; set; }
    }
}
