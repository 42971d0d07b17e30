/*
 * Defines the LTS customs invoice that XmlSerializer writes as one file per invoice, with each
 * property becoming a child element of the same name in declaration order. CreateCustomsReport
 * also reads these fields back to build the Excel sheet. Nesting follows the XML: invoice, then
 * InvoiceLines, then each InvoiceLine, its Products and Product, then Variants and each Variant.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Shipping.Models.LTS
{
    /// <summary>
    /// One customs invoice of an LTS report, as TaxDocumentMapper fills it. All amounts, weights
    /// and dates are already formatted text.
    /// </summary>
    [XmlRoot("Invoice")]
    public class Invoice
    {
        /// <summary>
        /// Properties have no attributes, so moving one changes where its element appears in the
        /// XML output.
        /// </summary>
        public string InvoiceType { get; set; }
        public string MakeExport { get; set; }
        public string AutoSendExport { get; set; }
        public string AutoSendAtd { get; set; }
        /// <summary>
        /// InvoiceId names the output XML file, while InvoiceNumber is the value shown in the sheet
        /// and the log.
        /// </summary>
        public string InvoiceId { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// Written as-is, so the date format is whatever the mapper produced.
        /// </summary>
        public string InvoiceDate { get; set; }
        public string PaymentDate { get; set; }
        public string InvoiceAmount { get; set; }
        public string VATAmount { get; set; }
        public string InvoiceCurrency { get; set; }
        public string DeliveryTerm { get; set; }
        public string FreightAmount { get; set; }
        public string ETD { get; set; }
        public string TotalGrossWeight { get; set; }
        public string TotalNetWeight { get; set; }
        public BillTo BillTo { get; set; }
        public Consignor Consignor { get; set; }
        public ShipTo ShipTo { get; set; }
        /// <summary>
        /// Serialized as an InvoiceLines element that holds the repeated InvoiceLine elements.
        /// </summary>
        public InvoiceLines InvoiceLines { get; set; }
    }

    public class BillTo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string InternationalCode { get; set; }
        public string TaxNumber { get; set; }
        public string ZipPlace { get; set; }
        public string Eori { get; set; }
    }

    public class ShipTo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string InternationalCode { get; set; }
        public string TaxNumber { get; set; }
        public string ZipPlace { get; set; }
        public string Eori { get; set; }
    }

    /// <summary>
    /// Unlike BillTo and ShipTo, Consignor has no Eori element.
    /// </summary>
    public class Consignor
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string InternationalCode { get; set; }
        public string TaxNumber { get; set; }
        public string ZipPlace { get; set; }
    }

    public class InvoiceLines
    {
        /// <summary>
        /// XmlElement makes each line a direct InvoiceLine child of InvoiceLines, with no extra
        /// array wrapper.
        /// </summary>
        [XmlElement("InvoiceLine")]
        public List<InvoiceLine> InvoiceLine { get; set; }
    }

    /// <summary>
    /// A freight line has no Products; it only moves its price into the invoice's FreightAmount.
    /// </summary>
    public class InvoiceLine
    {
        public string InvoiceLineId { get; set; }
        /// <summary>
        /// When a colli count is given, CreateCustomsReport overwrites this only on the invoice's
        /// first line.
        /// </summary>
        public string Colli { get; set; }
        public string SharedCost { get; set; }
        public Products Products { get; set; }
    }

    public class Products
    {
        public Product Product { get; set; }
    }

    public class Product
    {
        public string ProductId { get; set; }
        public string ProductSKU { get; set; }
        public string ProductName { get; set; }
        public string ProductNumber { get; set; }
        public string ProductDescription { get; set; }
        public string ProductSalesPrice { get; set; }
        public Variants Variants { get; set; }
    }

    public class Variants
    {
        /// <summary>
        /// The variants repeat as Variant elements inside Variants, and the Excel sheet reads only
        /// the first one.
        /// </summary>
        [XmlElement("Variant")]
        public List<Variant> Variant { get; set; }
    }

    public class Variant
    {
        public string VariantId { get; set; }
        public string VariantSKU { get; set; }
        /// <summary>
        /// VariantQty is the only numeric field here; XmlSerializer writes it in XML number format,
        /// and it stays a number in the Excel sheet.
        /// </summary>
        public double VariantQty { get; set; }
        public string VariantGrossMass { get; set; }
        public string VariantNetMass { get; set; }
        public string VariantCommodityCode { get; set; }
        public string CountryOfOrigin { get; set; }
    }
}
