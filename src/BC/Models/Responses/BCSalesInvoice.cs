/*
 * Shapes for reading sales invoices and purchase orders; an invoice carries its bill-to block, its
 * totals and its lines.
 */
using System.Collections.Generic;

namespace ValsaTor.BC.Models.Responses
{
    /// <summary>
    /// A sales invoice of the ERP's standard salesInvoices API, read with its lines expanded.
    /// </summary>
    public class BCSalesInvoice
    {
        public string id { get; set; }
        public string number { get; set; }
        /// <summary>
        /// invoiceDate is text and is not parsed here.
        /// </summary>
        public string invoiceDate { get; set; }
        public string billToCustomerNumber { get; set; }
        public string billToName { get; set; }
        public string billToAddressLine1 { get; set; }
        public string billToCity { get; set; }
        public string billToPostCode { get; set; }
        public string billToCountry { get; set; }
        public string currencyCode { get; set; }
        /// <summary>
        /// Totals are doubles, so the sum of the lines' totalTaxAmount can differ from this header
        /// value in the last digits.
        /// </summary>
        public double totalTaxAmount { get; set; }
        public double totalAmountIncludingTax { get; set; }
        public List<SalesInvoiceLine> salesInvoiceLines { get; set; }
    }

    public class SalesInvoiceLine
    {
        public int sequence { get; set; }
        public string lineType { get; set; }
        public string lineObjectNumber { get; set; }
        public string description { get; set; }
        public double quantity { get; set; }
        public double unitPrice { get; set; }
        public double totalTaxAmount { get; set; }
    }

    /// <summary>
    /// A purchase order of the ERP's standard purchaseOrders API.
    /// </summary>
    public class BCPurchaseOrder
    {
        /// <summary>
        /// This BCPurchaseOrder shares its name with the one in the Requests namespace, so a file
        /// that imports both namespaces must qualify the name.
        /// </summary>
        public string id { get; set; }
        public string number { get; set; }
    }
}
