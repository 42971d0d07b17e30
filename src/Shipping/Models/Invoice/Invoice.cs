/*
 * Binds the needed subset of a UBL 2 invoice for XmlSerializer, with each element placed in the
 * cac or cbc namespace from Ubl. Small wrapper types carry an element's text in Value and its
 * attribute in a named property, so <cbc:ID>123</cbc:ID> is read into IdentifierType.Value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Shipping.Models.Invoice
{
    /// <summary>
    /// A UBL 2 invoice as the invoice XML files hold it, with only the parts TaxDocumentMapper
    /// reads. The line's TariffCode, CountryOfOrigin and InvoiceLineCost are extra basic elements
    /// beside the standard ones.
    /// </summary>
    [XmlRoot("Invoice", Namespace = Ubl.Invoice)]
    public class Invoice
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public IdentifierType ID { get; set; }

        /// <summary>
        /// DataType "date" reads the date-only xs:date form, with no time part.
        /// </summary>
        [XmlElement(Namespace = Ubl.Cbc, DataType = "date")]
        public DateTime IssueDate { get; set; }

        [XmlElement(Namespace = Ubl.Cac)]
        public OrderReference OrderReference { get; set; }

        [XmlElement(Namespace = Ubl.Cac)]
        public MonetaryTotal LegalMonetaryTotal { get; set; }

        /// <summary>
        /// XmlElement on a list makes each cac:InvoiceLine repeat directly under the root, with no
        /// container element.
        /// </summary>
        [XmlElement(Namespace = Ubl.Cac)]
        public List<InvoiceLine> InvoiceLine { get; set; }
    }

    /// <summary>
    /// These URIs must match the files' namespaces exactly; an element in any other namespace is
    /// not bound and its property stays null or default.
    /// </summary>
    internal static class Ubl
    {
        public const string Invoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
        public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    }

    public class IdentifierType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class AmountType
    {
        /// <summary>
        /// The currency code is read from the attribute, while the amount itself comes from the
        /// element text.
        /// </summary>
        [XmlAttribute("currencyID")]
        public string currencyID { get; set; }

        /// <summary>
        /// XmlSerializer parses decimals in XML number format, so '.' is the separator whatever the
        /// machine culture is.
        /// </summary>
        [XmlText]
        public decimal Value { get; set; }
    }

    public class QuantityType
    {
        [XmlAttribute("unitCode")]
        public string unitCode { get; set; }

        [XmlText]
        public decimal Value { get; set; }
    }

    public class OrderReference
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public IdentifierType ID { get; set; }

        [XmlElement(Namespace = Ubl.Cbc)]
        public string SalesOrderID { get; set; }
    }

    public class MonetaryTotal
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public AmountType LineExtensionAmount { get; set; }

        [XmlElement(Namespace = Ubl.Cbc)]
        public AmountType TaxExclusiveAmount { get; set; }
    }

    public class InvoiceLine
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public IdentifierType ID { get; set; }

        [XmlElement(Namespace = Ubl.Cbc)]
        public QuantityType InvoicedQuantity { get; set; }

        /// <summary>
        /// Being a non-nullable decimal, a missing InvoiceLineCost element leaves 0 rather than
        /// null.
        /// </summary>
        [XmlElement(Namespace = Ubl.Cbc)]
        public decimal InvoiceLineCost { get; set; }

        [XmlElement(Namespace = Ubl.Cbc)]
        public string TariffCode { get; set; }

        [XmlElement(Namespace = Ubl.Cbc)]
        public string CountryOfOrigin { get; set; }

        /// <summary>
        /// TaxTotal, Item and Price are single objects, so the mapper reaches the tax amount
        /// through TaxTotal.TaxSubtotal.TaxAmount.Value.
        /// </summary>
        [XmlElement(Namespace = Ubl.Cac)]
        public TaxTotal TaxTotal { get; set; }

        [XmlElement(Namespace = Ubl.Cac)]
        public Item Item { get; set; }

        [XmlElement(Namespace = Ubl.Cac)]
        public Price Price { get; set; }
    }

    public class TaxTotal
    {
        [XmlElement(Namespace = Ubl.Cac)]
        public TaxSubtotal TaxSubtotal { get; set; }
    }

    public class TaxSubtotal
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public AmountType TaxAmount { get; set; }
    }

    public class Item
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public string Name { get; set; }

        [XmlElement(Namespace = Ubl.Cac)]
        public ItemIdentification SellersItemIdentification { get; set; }
    }

    public class ItemIdentification
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public IdentifierType ID { get; set; }
    }

    public class Price
    {
        [XmlElement(Namespace = Ubl.Cbc)]
        public AmountType PriceAmount { get; set; }
    }
}
