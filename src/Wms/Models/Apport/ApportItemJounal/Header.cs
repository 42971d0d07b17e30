using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.Apport.ApportItemJounal
{
    /// <summary>
    /// Type 5 loss and gain telegram from the warehouse, read with its values as text.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class Header
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Difftype { get; set; }

        [XmlElement("Detail")]
        public List<Detail> Detail { get; set; }
    }

    public class Detail
    {
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Transactiontype { get; set; }
        [XmlAttribute] public string Warehouse_from { get; set; }
        [XmlAttribute] public string Warehouse_to { get; set; }
        [XmlAttribute] public string Qtyconf { get; set; }
    }
}
