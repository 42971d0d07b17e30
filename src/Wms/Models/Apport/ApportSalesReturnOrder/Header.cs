/*
 * Carries a sales return to the warehouse as XmlSerializer text: every property is a string
 * written as an attribute named exactly like the property, so renaming a property changes the XML
 * the warehouse sees. A null property is omitted rather than written empty, so unfilled address
 * parts stay out of the telegram. The lines repeat as Detail elements after the header attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.Apport.ApportSalesReturnOrder
{
    /// <summary>
    /// Type 4 order telegram for a sales return ("Retur"), with its values as text and one Detail
    /// per returned line.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class Header
    {
        /// <summary>
        /// Several telegram classes here share the root name Header with no namespace, so the root
        /// element alone does not tell them apart when the XML is read back.
        /// </summary>
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Typename { get; set; }
        [XmlAttribute] public string Created { get; set; }
        [XmlAttribute] public string Returned { get; set; }
        [XmlAttribute] public string Priority { get; set; }
        [XmlAttribute] public string Ordertype { get; set; }
        [XmlAttribute] public string MSMQReturnQueue { get; set; }
        [XmlAttribute] public string ERPCreateDate { get; set; }
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Customer_order { get; set; }
        [XmlAttribute] public string Orderresp { get; set; }
        [XmlAttribute] public string Customer { get; set; }
        [XmlAttribute] public string Customer_delivery { get; set; }
        [XmlAttribute] public string Customername { get; set; }
        [XmlAttribute] public string Deliverydate { get; set; }
        [XmlAttribute] public string Address1 { get; set; }
        [XmlAttribute] public string Address2 { get; set; }
        [XmlAttribute] public string Address3 { get; set; }
        [XmlAttribute] public string Street { get; set; }
        [XmlAttribute] public string Zipcode { get; set; }
        [XmlAttribute] public string City { get; set; }
        [XmlAttribute] public string Country { get; set; }
        [XmlAttribute] public string Countrycode { get; set; }
        [XmlAttribute] public string ShipToNumber { get; set; }
        [XmlAttribute] public string Contact { get; set; }
        [XmlAttribute] public string Email { get; set; }

        /// <summary>
        /// Serialized without a wrapper element, one Detail per list entry, in list order.
        /// </summary>
        [XmlElement("Detail")]
        public List<Detail> Detail { get; set; }
    }

    /// <summary>
    /// Each line carries its own Returned attribute beside the header's, both as text.
    /// </summary>
    public class Detail
    {
        [XmlAttribute] public string Orderitem { get; set; }
        [XmlAttribute] public string Recid { get; set; }
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Batch { get; set; }
        [XmlAttribute] public string Serial { get; set; }
        [XmlAttribute] public string Desc { get; set; }
        [XmlAttribute] public string Qtyreq { get; set; }
        [XmlAttribute] public string Info { get; set; }
        [XmlAttribute] public string Returned { get; set; }
    }
}
