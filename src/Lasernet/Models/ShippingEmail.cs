/*
 * Defines the shape of an XML document for System.Xml.Serialization, with e-mail fields such as
 * MailSubject, FromEmail and ShipToEmail alongside delivery address fields, twenty-five generic
 * header slots and a nested Parcels element. XmlSerializer builds and reads instances through the
 * implicit public parameterless constructor and the settable properties, and writes elements in
 * declaration order. Every value except Parcels is a plain string, so no type conversion or
 * validation happens in this class.
 */
using System;
using System.Xml.Serialization;

namespace ValsaTor.Lasernet.Models
{
    /// <summary>
    /// The root element is named Document rather than after the class, so XML produced or consumed
    /// elsewhere must use that exact, case-sensitive name.
    /// </summary>
    [XmlRoot(ElementName = "Document")]
    public class ShippingEmail
    {
        /// <summary>
        /// Each ElementName is given explicitly, so a C# property can be renamed without changing
        /// the XML, while the element text itself must stay as written to keep binding.
        /// </summary>
        [XmlElement(ElementName = "Ordernumber")]
        public string Ordernumber { get; set; }
        [XmlElement(ElementName = "DeliveryName")]
        public string DeliveryName { get; set; }
        [XmlElement(ElementName = "DeliveryAddress1")]
        public string DeliveryAddress1 { get; set; }
        [XmlElement(ElementName = "DeliveryAddress2")]
        public string DeliveryAddress2 { get; set; }
        [XmlElement(ElementName = "DeliveryZip")]
        public string DeliveryZip { get; set; }
        [XmlElement(ElementName = "DeliveryCity")]
        public string DeliveryCity { get; set; }
        /// <summary>
        /// The element name here must match the XML character for character; on read, an element
        /// spelled any other way is ignored and this property stays null.
        /// </summary>
        [XmlElement(ElementName = "DeliveryAttension")]
        public string DeliveryAttension { get; set; }
        [XmlElement(ElementName = "DeliveryMethod")]
        public string DeliveryMethod { get; set; }
        [XmlElement(ElementName = "DeliveryType")]
        public string DeliveryType { get; set; }
        /// <summary>
        /// HeaderElement1 to HeaderElement25 are untyped text slots; on write, null ones are left
        /// out entirely rather than emitted as empty elements, and the rest appear in numeric order
        /// because output follows declaration order.
        /// </summary>
        [XmlElement(ElementName = "HeaderElement1")]
        public string HeaderElement1 { get; set; }
        [XmlElement(ElementName = "HeaderElement2")]
        public string HeaderElement2 { get; set; }
        [XmlElement(ElementName = "HeaderElement3")]
        public string HeaderElement3 { get; set; }
        [XmlElement(ElementName = "HeaderElement4")]
        public string HeaderElement4 { get; set; }
        [XmlElement(ElementName = "HeaderElement5")]
        public string HeaderElement5 { get; set; }
        [XmlElement(ElementName = "HeaderElement6")]
        public string HeaderElement6 { get; set; }
        [XmlElement(ElementName = "HeaderElement7")]
        public string HeaderElement7 { get; set; }
        [XmlElement(ElementName = "HeaderElement8")]
        public string HeaderElement8 { get; set; }
        [XmlElement(ElementName = "HeaderElement9")]
        public string HeaderElement9 { get; set; }
        [XmlElement(ElementName = "HeaderElement10")]
        public string HeaderElement10 { get; set; }
        [XmlElement(ElementName = "HeaderElement11")]
        public string HeaderElement11 { get; set; }
        [XmlElement(ElementName = "HeaderElement12")]
        public string HeaderElement12 { get; set; }
        [XmlElement(ElementName = "HeaderElement13")]
        public string HeaderElement13 { get; set; }
        [XmlElement(ElementName = "HeaderElement14")]
        public string HeaderElement14 { get; set; }
        [XmlElement(ElementName = "HeaderElement15")]
        public string HeaderElement15 { get; set; }
        [XmlElement(ElementName = "HeaderElement16")]
        public string HeaderElement16 { get; set; }
        [XmlElement(ElementName = "HeaderElement17")]
        public string HeaderElement17 { get; set; }
        [XmlElement(ElementName = "HeaderElement18")]
        public string HeaderElement18 { get; set; }
        [XmlElement(ElementName = "HeaderElement19")]
        public string HeaderElement19 { get; set; }
        [XmlElement(ElementName = "HeaderElement20")]
        public string HeaderElement20 { get; set; }
        [XmlElement(ElementName = "HeaderElement21")]
        public string HeaderElement21 { get; set; }
        [XmlElement(ElementName = "HeaderElement22")]
        public string HeaderElement22 { get; set; }
        [XmlElement(ElementName = "HeaderElement23")]
        public string HeaderElement23 { get; set; }
        [XmlElement(ElementName = "HeaderElement24")]
        public string HeaderElement24 { get; set; }
        [XmlElement(ElementName = "HeaderElement25")]
        public string HeaderElement25 { get; set; }
        /// <summary>
        /// Serialized as a nested child element using the Parcels type's own mappings; if the
        /// property is null, the whole element is left out.
        /// </summary>
        [XmlElement(ElementName = "Parcels")]
        public Parcels Parcels { get; set; }
        /// <summary>
        /// Unlike every other element in this class, this name is lower-case type, so an element
        /// named Type would not bind to this property.
        /// </summary>
        [XmlElement(ElementName = "type")]
        public string Type { get; set; }
        [XmlElement(ElementName = "LaguageCode")]
        public string LaguageCode { get; set; }
        [XmlElement(ElementName = "WebsiteUrl")]
        public string WebsiteUrl { get; set; }
        [XmlElement(ElementName = "ContactEmail")]
        public string ContactEmail { get; set; }
        [XmlElement(ElementName = "ContactPhone")]
        public string ContactPhone { get; set; }
        [XmlElement(ElementName = "FromCompany")]
        public string FromCompany { get; set; }
        [XmlElement(ElementName = "FromEmail")]
        public string FromEmail { get; set; }
        [XmlElement(ElementName = "Segment")]
        public string Segment { get; set; }
        [XmlElement(ElementName = "MailSubject")]
        public string MailSubject { get; set; }
        [XmlElement(ElementName = "CompanyInformation")]
        public string CompanyInformation { get; set; }
        [XmlElement(ElementName = "ShipToEmail")]
        public string ShipToEmail { get; set; }
        [XmlElement(ElementName = "CreatedBy")]
        public string CreatedBy { get; set; }
        [XmlElement(ElementName = "CooperationDelivery")]
        public string CooperationDelivery { get; set; }
        /// <summary>
        /// Held as text, so any delay value arrives unparsed, and its unit and format are left to
        /// whatever reads it.
        /// </summary>
        [XmlElement(ElementName = "LinkActivationDelay")]
        public string LinkActivationDelay { get; set; }
    }
}
