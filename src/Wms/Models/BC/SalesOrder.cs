/*
 * Holds an ERP sales order with most values as plain strings, so requestedDeliveryDate is neither
 * checked nor parsed here; lines carry a numeric sequence and a decimal quantity.
 */
using System.Collections.Generic;

namespace ValsaTor.Wms.Models.BC
{
    /// <summary>
    /// An ERP sales order with its ship-to address and lines.
    /// </summary>
    public class SalesOrder
    {
        public string number { get; set; }
        public string externalDocumentNumber { get; set; }
        public string customerNumber { get; set; }
        public string shipToName { get; set; }
        public string requestedDeliveryDate { get; set; }
        public string shipToAddressLine1 { get; set; }
        public string shipToAddressLine2 { get; set; }
        public string sellToPostCode { get; set; }
        public string shipToCity { get; set; }
        public string shipToCountry { get; set; }
        public string shipToContact { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null unless the source sets it.
        /// </summary>
        public List<SalesOrderLine> salesOrderLines { get; set; }
    }

    public class SalesOrderLine
    {
        public int sequence { get; set; }
        public string lineObjectNumber { get; set; }
        public string description { get; set; }
        /// <summary>
        /// decimal keeps fractional quantities exact: 0.1 + 0.2 gives exactly 0.3.
        /// </summary>
        public decimal quantity { get; set; }
    }
}
