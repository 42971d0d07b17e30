/*
 * Models the item master data telegram for XmlSerializer in three nested levels: the item's
 * attributes on Header, one Detail per unit of measure, and under each Detail its Ean values as
 * Detailinformation elements. All values are strings written as attributes named like their
 * properties, so cost prices and quantities must be formatted before they are set. Any property
 * left null is omitted from the XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.ApportMasterdata
{
    /// <summary>
    /// Type 1 item master data telegram ("Varestamdata") with its values as text; one Detail per
    /// unit of measure, each with its EAN codes.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class Header
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Typename { get; set; }
        [XmlAttribute] public string Created { get; set; }
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Desc1 { get; set; }
        [XmlAttribute] public string Desc2 { get; set; }
        [XmlAttribute] public string Info { get; set; }
        [XmlAttribute] public string Materialgroup { get; set; }
        [XmlAttribute] public string Warehousearea { get; set; }
        [XmlAttribute] public string Costprice { get; set; }
        [XmlAttribute] public string Base_uom { get; set; }
        [XmlAttribute] public string State { get; set; }
        [XmlAttribute] public string Supplier { get; set; }
        [XmlAttribute] public string Bestbeforedate { get; set; }
        [XmlAttribute] public string Batch { get; set; }
        [XmlAttribute] public string Serial { get; set; }
        [XmlAttribute] public string Buytoorder { get; set; }
        [XmlAttribute] public string Packaging { get; set; }
        [XmlAttribute] public string EkatalogLink { get; set; }

        /// <summary>
        /// Both lists serialize unwrapped, so a unit with two codes writes one Detail element
        /// holding two Detailinformation elements.
        /// </summary>
        [XmlElement("Detail")]
        public List<Detail> Detail { get; set; }
    }

    public class Detail
    {
        /// <summary>
        /// Baseqty is text as well; no conversion happens on the way to or from XML.
        /// </summary>
        [XmlAttribute] public string Uom { get; set; }
        [XmlAttribute] public string Baseqty { get; set; }

        [XmlElement("Detailinformation")]
        public List<Detailinformation> Detailinformation { get; set; }
    }

    public class Detailinformation
    {
        [XmlAttribute] public string Ean { get; set; }
    }
}
