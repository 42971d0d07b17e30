/*
 * Defines XmlSerializer types for an inventory report document. InventoryReport holds a Header and
 * a wrapped list of report lines, and the Header carries identification, type, date and parties.
 * PartyType and SenderPartyType describe parties, with identification, address and contact details
 * nested as separate objects. Every property is a plain pass-through over a private backing field,
 * so values are stored exactly as set, null included, with no checks. All types declare one shared
 * XML namespace, while each child element is marked Unqualified and so is read and written with no
 * namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    public class PricatInventory
    {

    }

    /// <summary>
    /// Describes a party by Name plus three nested objects for identification, address and contact.
    /// Each absent child element leaves its property null, so code reading Address.CityName or
    /// Contact.Email must check the parent object first.
    /// </summary>
    [XmlType(Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class PartyType
    {

        /// <summary>
        /// Each property below reads and writes its backing field directly, with no checks or
        /// copying, so a value that is set comes back unchanged, null included.
        /// </summary>
        private string nameField;

        private PartyTypePartyIdentificationDetail partyIdentificationDetailField;

        private PartyTypeAddress addressField;

        private PartyTypeContact contactField;

        /// <summary>
        /// Unqualified form means Name is matched in no namespace. If the input places the party
        /// under a default xmlns, Name inherits that namespace and fails to match. It is then
        /// skipped as unknown, leaving null, instead of raising an error.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyTypePartyIdentificationDetail PartyIdentificationDetail
        {
            get
            {
                return this.partyIdentificationDetailField;
            }
            set
            {
                this.partyIdentificationDetailField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyTypeAddress Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyTypeContact Contact
        {
            get
            {
                return this.contactField;
            }
            set
            {
                this.contactField = value;
            }
        }
    }

    /// <summary>
    /// AnonymousType marks this as an unnamed nested type for schema purposes; reading and writing
    /// still go through the PartyIdentificationDetail element named by the owning property.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class PartyTypePartyIdentificationDetail
    {

        private string globalLocationNumberField;

        private string vatNumberField;

        private string acountNumberField;

        /// <summary>
        /// The three identifiers are independent strings: any of them may be absent, and none is
        /// checked for format or length.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GlobalLocationNumber
        {
            get
            {
                return this.globalLocationNumberField;
            }
            set
            {
                this.globalLocationNumberField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VatNumber
        {
            get
            {
                return this.vatNumberField;
            }
            set
            {
                this.vatNumberField = value;
            }
        }

        /// <summary>
        /// With no ElementName, the element name is the property name, matched case-sensitively, so
        /// the input must spell it exactly as AcountNumber.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AcountNumber
        {
            get
            {
                return this.acountNumberField;
            }
            set
            {
                this.acountNumberField = value;
            }
        }
    }

    /// <summary>
    /// Address parts are separate free-text strings. Country is itself a nested object, so an
    /// address without a Country element has Country null even when the other parts are filled.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class PartyTypeAddress
    {

        private string streetNameAndNumberField;

        private string areaField;

        private string moreInfoField;

        private string cityNameField;

        private string postcodeIdentificationField;

        private PartyTypeAddressCountry countryField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StreetNameAndNumber
        {
            get
            {
                return this.streetNameAndNumberField;
            }
            set
            {
                this.streetNameAndNumberField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Area
        {
            get
            {
                return this.areaField;
            }
            set
            {
                this.areaField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MoreInfo
        {
            get
            {
                return this.moreInfoField;
            }
            set
            {
                this.moreInfoField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CityName
        {
            get
            {
                return this.cityNameField;
            }
            set
            {
                this.cityNameField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PostcodeIdentification
        {
            get
            {
                return this.postcodeIdentificationField;
            }
            set
            {
                this.postcodeIdentificationField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyTypeAddressCountry Country
        {
            get
            {
                return this.countryField;
            }
            set
            {
                this.countryField = value;
            }
        }
    }

    /// <summary>
    /// Carries the country as a name and three separate code strings; none is derived from another,
    /// so the values can disagree.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class PartyTypeAddressCountry
    {

        private string countryNameField;

        private string countryCodeAlpha2Field;

        private string countryCodeAlpha3Field;

        private string countryCodeNumberField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CountryName
        {
            get
            {
                return this.countryNameField;
            }
            set
            {
                this.countryNameField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CountryCodeAlpha2
        {
            get
            {
                return this.countryCodeAlpha2Field;
            }
            set
            {
                this.countryCodeAlpha2Field = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CountryCodeAlpha3
        {
            get
            {
                return this.countryCodeAlpha3Field;
            }
            set
            {
                this.countryCodeAlpha3Field = value;
            }
        }

        /// <summary>
        /// Held as a string, so a code written as "008" keeps its leading zeros, which an int
        /// property would drop.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CountryCodeNumber
        {
            get
            {
                return this.countryCodeNumberField;
            }
            set
            {
                this.countryCodeNumberField = value;
            }
        }
    }

    /// <summary>
    /// Holds four contact strings, each stored as written and null when its element is missing.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class PartyTypeContact
    {

        private string emailField;

        private string telephoneField;

        private string faxField;

        private string attentionField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Email
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Telephone
        {
            get
            {
                return this.telephoneField;
            }
            set
            {
                this.telephoneField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Fax
        {
            get
            {
                return this.faxField;
            }
            set
            {
                this.faxField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Attention
        {
            get
            {
                return this.attentionField;
            }
            set
            {
                this.attentionField = value;
            }
        }
    }

    /// <summary>
    /// A narrower party shape with only Name and an identification object of its own type, distinct
    /// from PartyType's, so the two identification classes are not interchangeable.
    /// </summary>
    [XmlType(Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class SenderPartyType
    {

        private string nameField;

        private SenderPartyTypePartyIdentificationDetail partyIdentificationDetailField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SenderPartyTypePartyIdentificationDetail PartyIdentificationDetail
        {
            get
            {
                return this.partyIdentificationDetailField;
            }
            set
            {
                this.partyIdentificationDetailField = value;
            }
        }
    }

    /// <summary>
    /// Identification and IdentificationType are separate free strings, so nothing ties a type to a
    /// value; Bt2009Id is kept verbatim beside them.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class SenderPartyTypePartyIdentificationDetail
    {

        private string identificationField;

        private string identificationTypeField;

        private string bt2009IdField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string IdentificationType
        {
            get
            {
                return this.identificationTypeField;
            }
            set
            {
                this.identificationTypeField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Bt2009Id
        {
            get
            {
                return this.bt2009IdField;
            }
            set
            {
                this.bt2009IdField = value;
            }
        }
    }

    /// <summary>
    /// Pairs one Header with the list of report lines. The two are filled independently, so input
    /// lacking either one leaves that property null.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReport
    {

        private InventoryReportHeader headerField;

        private List<InventoryReportInventoryReportLine> inventoryReportLinesField;

        /// <summary>
        /// Header and the lines wrapper are expected as unqualified children of the report element.
        /// A default namespace declared on that element would make them qualified, and they would
        /// then not be read.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportHeader Header
        {
            get
            {
                return this.headerField;
            }
            set
            {
                this.headerField = value;
            }
        }

        /// <summary>
        /// XmlArray with XmlArrayItem expects a wrapper: an InventoryReportLines element holding
        /// one InventoryReportLine element per entry, unlike the flat lists in the catalogue
        /// models. With IsNullable = false, a null entry is left out on output rather than written
        /// as xsi:nil.
        /// </summary>
        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("InventoryReportLine", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public List<InventoryReportInventoryReportLine> InventoryReportLines
        {
            get
            {
                return this.inventoryReportLinesField;
            }
            set
            {
                this.inventoryReportLinesField = value;
            }
        }
    }

    /// <summary>
    /// DocumentIdentification and DocumentType are plain strings, and nothing checks the type
    /// value. Date and Parties are nested objects, each null when its element is absent.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportHeader
    {

        private string documentIdentificationField;

        private string documentTypeField;

        private InventoryReportHeaderDate dateField;

        private InventoryReportHeaderParties partiesField;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DocumentIdentification
        {
            get
            {
                return this.documentIdentificationField;
            }
            set
            {
                this.documentIdentificationField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DocumentType
        {
            get
            {
                return this.documentTypeField;
            }
            set
            {
                this.documentTypeField = value;
            }
        }

        /// <summary>
        /// Date is a nested object rather than a DateTime, so no date parsing happens on this
        /// property.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportHeaderDate Date
        {
            get
            {
                return this.dateField;
            }
            set
            {
                this.dateField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportHeaderParties Parties
        {
            get
            {
                return this.partiesField;
            }
            set
            {
                this.partiesField = value;
            }
        }
    }


}
