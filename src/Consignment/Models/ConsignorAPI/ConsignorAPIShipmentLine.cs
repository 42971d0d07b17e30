/*
 * Describes one shipment line for the Consignor API as Newtonsoft.Json objects. A line carries
 * weights, dimensions, goods and recycle data, plus nested lists of line units, packages and
 * references, and each package has its own references and events. Every property uses
 * NullValueHandling.Ignore, so null values are left out of the written JSON and members that are
 * absent on reading stay null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentLine
    {
        /// <summary>
        /// Nullable ints let unset measures be left out rather than sent as 0. All measures are
        /// whole numbers, so a fractional source value needs an explicit conversion before it can
        /// be assigned.
        /// </summary>
        [JsonProperty("Number", NullValueHandling = NullValueHandling.Ignore)]
        public int? Number { get; set; }
        
        [JsonProperty("LineWeight", NullValueHandling = NullValueHandling.Ignore)]
        public int? LineWeight { get; set; }
        
        [JsonProperty("PkgWeight", NullValueHandling = NullValueHandling.Ignore)]
        public int? PkgWeight { get; set; }
        
        [JsonProperty("Height", NullValueHandling = NullValueHandling.Ignore)]
        public int? Height { get; set; }
        
        [JsonProperty("Length", NullValueHandling = NullValueHandling.Ignore)]
        public int? Length { get; set; }
        
        [JsonProperty("Width", NullValueHandling = NullValueHandling.Ignore)]
        public int? Width { get; set; }
        
        [JsonProperty("LineVol", NullValueHandling = NullValueHandling.Ignore)]
        public int? LineVol { get; set; }
        
        [JsonProperty("PkgVol", NullValueHandling = NullValueHandling.Ignore)]
        public int? PkgVol { get; set; }
        
        [JsonProperty("Loadmeter", NullValueHandling = NullValueHandling.Ignore)]
        public int? Loadmeter { get; set; }
        
        [JsonProperty("GoodsTypeID", NullValueHandling = NullValueHandling.Ignore)]
        public int? GoodsTypeID { get; set; }
        
        [JsonProperty("GoodsTypeName", NullValueHandling = NullValueHandling.Ignore)]
        public string GoodsTypeName { get; set; }

        [JsonProperty("GoodsTypeKey1", NullValueHandling = NullValueHandling.Ignore)]
        public string GoodsTypeKey1 { get; set;}

        [JsonProperty("GoodsTypeKey2", NullValueHandling = NullValueHandling.Ignore)]
        public string GoodsTypeKey2 { get; set; }

        [JsonProperty("RecycleCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? RecycleCount { get; set; }
        
        [JsonProperty("RecycleTypeID", NullValueHandling = NullValueHandling.Ignore)]
        public int? RecycleTypeID { get; set; }

        [JsonProperty("RecycleTypeName", NullValueHandling = NullValueHandling.Ignore)]
        public string RecycleTypeName { get; set; }

        /// <summary>
        /// A null list is omitted, but an empty list is still written as an empty array.
        /// </summary>
        [JsonProperty("LineUnits", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentLineLineUnit> LineUnits { get; set; }
        
        /// <summary>
        /// Serialized as Pkgs, although the C# property is named Packages.
        /// </summary>
        [JsonProperty("Pkgs", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentLinePackage> Packages { get; set; }
        
        /// <summary>
        /// Uses the same reference type as packages, so line-level and package-level references
        /// share the kind and value fields.
        /// </summary>
        [JsonProperty("References", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentReference> References { get; set; }
       
    }

    /// <summary>
    /// Unlike the line, the numeric members here are plain ints, so NullValueHandling.Ignore never
    /// drops them: Count, Weight and Vol are written as 0 when they are not set.
    /// </summary>
    public class ConsignorAPIShipmentLineLineUnit
    {
        [JsonProperty("Name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
        
        [JsonProperty("Count", NullValueHandling = NullValueHandling.Ignore)]
        public int Count { get; set; }

        [JsonProperty("Weight", NullValueHandling = NullValueHandling.Ignore)]
        public int Weight { get; set; }

        [JsonProperty("Vol", NullValueHandling = NullValueHandling.Ignore)]
        public int Vol { get; set; }

    }

    /// <summary>
    /// Identifies one package by its numbers, tag and two barcode fields, and can carry references
    /// and events of its own, separate from those on the line.
    /// </summary>
    public class ConsignorAPIShipmentLinePackage
    {
        [JsonProperty("PkgCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? PkgCSID { get; set; }

        [JsonProperty("ItemNo", NullValueHandling = NullValueHandling.Ignore)]
        public int? ItemNo { get; set; }
        
        [JsonProperty("PkgTag", NullValueHandling = NullValueHandling.Ignore)]
        public string PkgTag { get; set; }
        
        [JsonProperty("PkgNo", NullValueHandling = NullValueHandling.Ignore)]
        public string PkgNo { get; set; }
        
        [JsonProperty("Barcode1", NullValueHandling = NullValueHandling.Ignore)]
        public string Barcode1 { get; set; }
        
        [JsonProperty("Barcode2", NullValueHandling = NullValueHandling.Ignore)]
        public string Barcode2 { get; set; }
        
        [JsonProperty("References", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentReference> References { get; set; }

        [JsonProperty("ConsignorEvents", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentCSEvent> ConsignorEvents { get; set; }

    }
}
