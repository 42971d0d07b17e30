/*
 * Models the older sales order telegram for XmlSerializer: every value is a string written as an
 * attribute named exactly like its property, with an optional Headerinformation element and
 * repeated Detail elements under a Header root. ApportWarehouseShipmentMapper.DoMapping fills it
 * by serializing the version 2 telegram and deserializing that XML into this class. Only
 * attributes and elements whose names match a property here survive; XmlSerializer ignores the
 * rest by default and leaves unmatched properties null. Renaming a property therefore silently
 * empties it after that round trip.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.ApportSalesOrder
{
    /// <summary>
    /// Type 4 sales order telegram ("Ordrestamdata") in its older all-text layout, with delivery
    /// notes in Headerinformation and one Detail per order line.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class Header
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Typename { get; set; }
        /// <summary>
        /// Created stays as the text found in the XML; nothing here parses it.
        /// </summary>
        [XmlAttribute] public string Created { get; set; }
        [XmlAttribute] public string Picknote { get; set; }
        [XmlAttribute] public string Deliveryroute { get; set; }
        [XmlAttribute] public string Deliverynumber { get; set; }
        [XmlAttribute] public string Driver { get; set; }
        [XmlAttribute] public string Materialsubst { get; set; }
        [XmlAttribute] public string Cod { get; set; }
        [XmlAttribute] public string Printpackingnote { get; set; }
        [XmlAttribute] public string Faxno { get; set; }
        [XmlAttribute] public string Packagingtype { get; set; }
        [XmlAttribute] public string Priority { get; set; }
        [XmlAttribute] public string Deliverytype { get; set; }
        [XmlAttribute] public string Logotype { get; set; }
        [XmlAttribute] public string Boxtype { get; set; }
        [XmlAttribute] public string Klientalias { get; set; }
        [XmlAttribute] public string SortingCode { get; set; }
        [XmlAttribute] public string AutoStoreService { get; set; }
        [XmlAttribute] public string MSMQReturnQueue { get; set; }
        /// <summary>
        /// Values such as MaxWeight and Priority are text here, so comparing them compares strings:
        /// "10" sorts before "9".
        /// </summary>
        [XmlAttribute] public string MaxWeight { get; set; }
        [XmlAttribute] public string ERPCreateDate { get; set; }
        [XmlAttribute] public string Ordertype { get; set; }
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Customer_order { get; set; }
        [XmlAttribute] public string Orderresp { get; set; }
        [XmlAttribute] public string Customerref { get; set; }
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
        [XmlAttribute] public string Phoneno { get; set; }
        [XmlAttribute] public string Flexlevering { get; set; }
        /// <summary>
        /// Sender and return addresses are two parallel sets of seven attributes each; their names
        /// must stay in step with the version 2 telegram, or the round trip drops them.
        /// </summary>
        [XmlAttribute] public string Sendername { get; set; }
        [XmlAttribute] public string Senderaddress1 { get; set; }
        [XmlAttribute] public string Senderaddress2 { get; set; }
        [XmlAttribute] public string Senderzipcode { get; set; }
        [XmlAttribute] public string Sendercity { get; set; }
        [XmlAttribute] public string Senderphone { get; set; }
        [XmlAttribute] public string Sendercountry { get; set; }
        [XmlAttribute] public string Returnname { get; set; }
        [XmlAttribute] public string Returnaddress1 { get; set; }
        [XmlAttribute] public string Returnaddress2 { get; set; }
        [XmlAttribute] public string Returnzipcode { get; set; }
        [XmlAttribute] public string Returncity { get; set; }
        [XmlAttribute] public string Returnphone { get; set; }
        [XmlAttribute] public string Returncountry { get; set; }
        [XmlAttribute] public string Cellphone { get; set; }
        [XmlAttribute] public string Envelope { get; set; }
        /// <summary>
        /// The drop point fields form another group of seven, again held only as text.
        /// </summary>
        [XmlAttribute] public string DropPointName { get; set; }
        [XmlAttribute] public string DropPointAddress1 { get; set; }
        [XmlAttribute] public string DropPointAddress2 { get; set; }
        [XmlAttribute] public string DropPointPostNo { get; set; }
        [XmlAttribute] public string DropPointCity { get; set; }
        [XmlAttribute] public string DropPointCountry { get; set; }
        [XmlAttribute] public string DropPointNo { get; set; }
        [XmlAttribute] public string DocsOutside { get; set; }
        [XmlAttribute] public string Info { get; set; }
        [XmlAttribute] public string Autoreduce { get; set; }
        [XmlAttribute] public string Batchpick { get; set; }

        /// <summary>
        /// A single optional element, not a list; if the XML has no Headerinformation element the
        /// property stays null, so readers must check it before using its texts.
        /// </summary>
        [XmlElement("Headerinformation")]
        public Headerinformation Headerinformation { get; set; }

        /// <summary>
        /// One Detail element per order line, unwrapped and kept in XML order.
        /// </summary>
        [XmlElement("Detail")]
        public List<Detail> Detail { get; set; }
    }

    /// <summary>
    /// The three delivery note texts are separate attributes rather than a list, so a fourth text
    /// has no place here.
    /// </summary>
    public class Headerinformation
    {
        [XmlAttribute] public string Deliveryinfo { get; set; }
        [XmlAttribute] public string DeliveryNoteText1 { get; set; }
        [XmlAttribute] public string DeliveryNoteText2 { get; set; }
        [XmlAttribute] public string DeliveryNoteText3 { get; set; }
    }

    /// <summary>
    /// Same attribute set as the return order's Detail, but a separate class, so a change to one
    /// does not reach the other.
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
