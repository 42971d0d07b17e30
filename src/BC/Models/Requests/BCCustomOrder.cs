/*
 * Body sent to create a custom sales order: a header with separate sell-to, bill-to, ship-to and
 * parcel-shop address blocks, payment and shipping fields, and the order lines. Dates are plain
 * strings, so they have whatever format the caller puts in; nothing here parses or checks them.
 * Number fields are not nullable, so they are always written, and an unset amount goes out as 0
 * rather than being left out.
 */
using System.Collections.Generic;

namespace ValsaTor.BC.Models.Requests
{
    /// <summary>
    /// A custom sales order as it is sent to the ERP's customSalesOrders API, lines included.
    /// </summary>
    public class BCCustomOrder
    {
        public string id { get; set; }
        public string number { get; set; }
        public string externalDocumentNumber { get; set; }
        public string customerNumber { get; set; }
        public string customerName1 { get; set; }
        public string customerName2 { get; set; }
        public string customerSegment { get; set; }
        public string glnNo { get; set; }
        public string vatRegistrationNo { get; set; }
        public string employeeId { get; set; }
        public string sellToAddressLine1 { get; set; }
        public string sellToAddressLine2 { get; set; }
        public string sellToCity { get; set; }
        public string sellToCountry { get; set; }
        public string sellToState { get; set; }
        public string sellToPostCode { get; set; }
        public string sellToPhoneNumber { get; set; }
        public string sellToEmail { get; set; }
        public string sellToContactName { get; set; }
        public string billToCustomerNumber { get; set; }
        public string billToName1 { get; set; }
        public string billToName2 { get; set; }
        public string billToAddressLine1 { get; set; }
        public string billToAddressLine2 { get; set; }
        public string billToCity { get; set; }
        public string billToCountry { get; set; }
        public string billToState { get; set; }
        public string billToPostCode { get; set; }
        public string shipToCode { get; set; }
        public string shipToName { get; set; }
        public string shipToContact { get; set; }
        public string shipToEmail { get; set; }
        public string shipToPhoneNo { get; set; }
        public string shipToGlnNo { get; set; }
        public string shipToAddressLine1 { get; set; }
        public string shipToAddressLine2 { get; set; }
        public string shipToCity { get; set; }
        public string shipToCountry { get; set; }
        public string shipToState { get; set; }
        public string shipToPostCode { get; set; }
        public string parcelshopCode { get; set; }
        public string parcelshopName { get; set; }
        public string parcelshopAddress { get; set; }
        public string parcelshopPostCode { get; set; }
        public string parcelshopCity { get; set; }
        public string parcelshopCountry { get; set; }
        public string orderBroker { get; set; }
        public string orderType { get; set; }
        public string orderTypeBi { get; set; }
        public string orderRemark { get; set; }
        public string orderDate { get; set; }
        public string shipmentDate { get; set; }
        public string custReqDeliveryDate { get; set; }
        public string currencyCode { get; set; }
        public string paymentMethodCode { get; set; }
        public string paymentTermsCode { get; set; }
        public string paymentProvider { get; set; }
        public string paymentTransactionId { get; set; }
        /// <summary>
        /// A double with no null case: a reservation that was never set is sent as 0, the same as a
        /// real zero, and shippingChargeAmount behaves the same way.
        /// </summary>
        public double reservedPaymentAmount { get; set; }
        public string invoicePaymentComment { get; set; }
        public string shippingAgentCode { get; set; }
        public string shippingAgentServiceCode { get; set; }
        public double shippingChargeAmount { get; set; }
        public string useConfByRelease { get; set; }
        public string yourReference { get; set; }
        public string contractDocumentReference { get; set; }
        /// <summary>
        /// Starts as an empty list, so lines can be added at once and an order with no lines
        /// serializes as an empty array instead of null; assigning null replaces the list and is
        /// then written as null.
        /// </summary>
        public List<Customsalesorderline> customSalesOrderLines { get; set; } = new List<Customsalesorderline>();
    }

    /// <summary>
    /// One order line. Its currency, requested delivery date and shipment date repeat the header
    /// fields of the same names, so a line can carry values that differ from the header.
    /// </summary>
    public class Customsalesorderline
    {
        public string lineType { get; set; }
        public string lineObjectNumber { get; set; }
        public string description { get; set; }
        public string itemReferenceNo { get; set; }
        /// <summary>
        /// lineNumber and custOrderLineNo are separate ints. Both default to 0 when unset, so two
        /// lines left unset share the same numbers.
        /// </summary>
        public int lineNumber { get; set; }
        public int custOrderLineNo { get; set; }
        /// <summary>
        /// Quantity and the amounts are doubles, so fractional quantities pass through, and binary
        /// rounding shows in the JSON: 0.1 + 0.2 is written as 0.30000000000000004.
        /// </summary>
        public double quantity { get; set; }
        public double unitPrice { get; set; }
        /// <summary>
        /// The discount arrives as a text mode plus a value, and the campaign as a code, a type and
        /// a value; all are passed through as set.
        /// </summary>
        public string lineDiscountCalculation { get; set; }
        public double lineDiscountValue { get; set; }
        public string campaignCode { get; set; }
        public string campaignType { get; set; }
        public double campaignValue { get; set; }
        public string currencyCode { get; set; }
        public string custReqDeliveryDate { get; set; }
        public string shipmentDate { get; set; }
    }
}
