/*
 * Reads the goods reception telegram with XmlSerializer into strings, so quantities and line
 * numbers still need parsing by the caller; attributes match properties by exact name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.ApportPurchaseOrderRecieved
{
    /// <summary>
    /// Type 3 goods reception telegram from the warehouse, read with its values as text.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class Header
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Employee { get; set; }

        /// <summary>
        /// The initializer keeps Detail non-null, so XML without any Detail element reads back as
        /// an empty list.
        /// </summary>
        [XmlElement("Detail")]
        public List<Detail> Detail { get; set; } = new List<Detail>();
    }

    public class Detail
    {
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Orderitem { get; set; }
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Batch { get; set; }
        [XmlAttribute] public string Warehouse_to { get; set; }
        [XmlAttribute] public string Qtyconf { get; set; }
    }
}
