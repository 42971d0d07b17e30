/*
 * Holds the production order telegram as plain strings, so any quantity or date must already be
 * formatted by whoever fills it. XmlSerializer writes each property as an attribute of the same
 * name on a Header root with no namespace, and leaves a null property out of the XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.Apport
{
    /// <summary>
    /// Type 7 production order telegram ("Produktionsordre") for an assembly order, with its values
    /// as text and one Detail per component.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class ApportAssemblyOrderHeader
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Typename { get; set; }
        [XmlAttribute] public string Created { get; set; }
        [XmlAttribute] public string Ordertype { get; set; }
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Deliverydate { get; set; }
        [XmlAttribute] public string Orderresp { get; set; }
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Qtyreq { get; set; }
        [XmlAttribute] public string Productionsite { get; set; }
        [XmlAttribute] public string DeliveryType { get; set; }

        /// <summary>
        /// Each component becomes a sibling Detail element directly under Header, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("Detail")]
        public List<ApportAssemblyOrderDetail> Detail { get; set; }
    }

    public class ApportAssemblyOrderDetail
    {
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Orderitem { get; set; }
        [XmlAttribute] public string Desc { get; set; }
        [XmlAttribute] public string Qtyreq { get; set; }
    }
}
