/*
 * Models an OData collection of custom sales orders with their lines nested inside each order.
 * BCCustomOrders wraps an array of BCCustomOrder headers. Each header embeds its
 * Customsalesorderline array in customSalesOrderLines, so one deserialization yields orders and
 * lines together. Collections here are arrays rather than lists, so their length is fixed once
 * deserialized. Most dates are kept as strings, while quoteSentToCustomer is a DateTime.
 */
using Newtonsoft.Json;
using System;

namespace ValsaTor.BC.Models.Responses
{
    /// <summary>
    /// The id given to JsonObject only names the container; it does not change how JSON keys map to
    /// properties.
    /// </summary>
    [JsonObject("Root")]
    public class BCCustomOrders
    {
        public string odatacontext { get; set; }
        /// <summary>
        /// value is an array: it is null when the key is absent, and it cannot grow, so adding
        /// orders means building a new array or list.
        /// </summary>
        public BCCustomOrder[] value { get; set; }
    }

    [JsonObject("value")]
    public class BCCustomOrder
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        /// <summary>
        /// Customsalesorderline has its own documentNumber, and nothing here checks it against the
        /// enclosing order's number.
        /// </summary>
        public string number { get; set; }
        public string customerNumber { get; set; }
        public string customerName1 { get; set; }
        public string customerName2 { get; set; }
        public string sellToAddressLine1 { get; set; }
        public string sellToAddressLine2 { get; set; }
        public string sellToCity { get; set; }
        public string sellToCountry { get; set; }
        public string sellToState { get; set; }
        public string sellToPostCode { get; set; }
        public string sellToPhoneNumber { get; set; }
        public string sellToEmail { get; set; }
        public string billToCustomerNumber { get; set; }
        public string billToName1 { get; set; }
        public string billToName2 { get; set; }
        public string billToAddressLine1 { get; set; }
        public string billToAddressLine2 { get; set; }
        public string billToCity { get; set; }
        public string billToCountry { get; set; }
        public string billToState { get; set; }
        public string billToPostCode { get; set; }
        public string externalDocumentNumber { get; set; }
        public string paymentMethodCode { get; set; }
        public string shippingAgentCode { get; set; }
        /// <summary>
        /// orderDate, documentDate, postingDate, shipmentDate and dueDate are plain strings, so
        /// they pass through unparsed in whatever format the JSON held.
        /// </summary>
        public string orderDate { get; set; }
        public string documentDate { get; set; }
        public string postingDate { get; set; }
        public string shipmentDate { get; set; }
        public string postingDescription { get; set; }
        public string shipToCode { get; set; }
        public string shipToName { get; set; }
        public string shipToContact { get; set; }
        public string shipToEmail { get; set; }
        public string shipToAddressLine1 { get; set; }
        public string shipToAddressLine2 { get; set; }
        public string shipToCity { get; set; }
        public string shipToCountry { get; set; }
        public string shipToState { get; set; }
        public string shipToPostCode { get; set; }
        public string paymentTermsCode { get; set; }
        public string dueDate { get; set; }
        public string locationCode { get; set; }
        public string shipmentMethodCode { get; set; }
        public string shortcutDimension1Code { get; set; }
        public string shortcutDimension2Code { get; set; }
        public string customerPostingGroup { get; set; }
        public string currencyCode { get; set; }
        /// <summary>
        /// pricesIncludeTax is a non-nullable bool, so an absent key reads as false.
        /// </summary>
        public bool pricesIncludeTax { get; set; }
        public string salesperson { get; set; }
        public string vatRegistrationNo { get; set; }
        public string reasonCode { get; set; }
        public bool quoteAccepted { get; set; }
        public string quoteAcceptedDate { get; set; }
        public string quoteNo { get; set; }
        /// <summary>
        /// quoteSentToCustomer is the only DateTime on the header. An absent value gives
        /// DateTime.MinValue, while a string that is not a date makes Newtonsoft throw during
        /// deserialization.
        /// </summary>
        public DateTime quoteSentToCustomer { get; set; }
        public string quoteValidUntilDate { get; set; }
        public string campaignNo { get; set; }
        public string opportunityNo { get; set; }
        public string responsibilityCenter { get; set; }
        public string shippingAdvice { get; set; }
        public string requestedDeliveryDate { get; set; }
        public string promisedDeliveryDate { get; set; }
        public string shippingTime { get; set; }
        public string sellToContactNo { get; set; }
        public string sellToContactName { get; set; }
        public string billToContactNo { get; set; }
        public string billToContactName { get; set; }
        /// <summary>
        /// The shipping charge is a double, while the line amounts below are decimals.
        /// </summary>
        public double shippingChargeAmount { get; set; }
        public string assignedUserID { get; set; }
        /// <summary>
        /// The parcelshop fields form a fourth address group beside sell-to, bill-to and ship-to,
        /// stored as independent strings.
        /// </summary>
        public string parcelshopName { get; set; }
        public string parcelshopAddress { get; set; }
        public string parcelshopPostCode { get; set; }
        public string parcelshopCity { get; set; }
        public string parcelshopCountry { get; set; }
        public string paymentProvider { get; set; }
        public string paymentTransactionId { get; set; }
        public string sellToAccountNo { get; set; }
        public string customerBatchPick { get; set; }
        public string orderType { get; set; }
        public string orderRemark { get; set; }
        public string docsOutSide { get; set; }
        /// <summary>
        /// notSpecified is a non-nullable bool and defaults to false when the JSON lacks it.
        /// </summary>
        public bool notSpecified { get; set; }
        public string orderBroker { get; set; }
        /// <summary>
        /// This is filled only from a nested array in the same JSON object, which in OData usually
        /// comes from $expand. Otherwise it stays null, so callers should check it before
        /// iterating.
        /// </summary>
        public Customsalesorderline[] customSalesOrderLines { get; set; }
    }

    /// <summary>
    /// Holds one order line; its decimal amounts avoid the binary rounding a double would add when
    /// values are summed.
    /// </summary>
    public class Customsalesorderline
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        public string documentNumber { get; set; }
        public int lineNumber { get; set; }
        public string lineType { get; set; }
        public string lineObjectNumber { get; set; }
        public string locationCode { get; set; }
        public string description { get; set; }
        public string description2 { get; set; }
        public string shipmentDate { get; set; }
        /// <summary>
        /// Quantities are decimals, so the JSON may carry fractional values such as 1.5.
        /// </summary>
        public decimal quantity { get; set; }
        public decimal qtyToInvoice { get; set; }
        public decimal qtyToShip { get; set; }
        /// <summary>
        /// Prices and amounts are decimals here. A fractional value such as 12.50 in the JSON
        /// deserializes.
        /// </summary>
        public decimal unitPrice { get; set; }
        public decimal vat { get; set; }
        public string lineDiscountCalculation { get; set; }
        public decimal lineDiscountValue { get; set; }
        /// <summary>
        /// amount, amountIncludingVAT, lineAmount and invDiscountAmount are read as given; nothing
        /// here recomputes them from quantity, unitPrice, lineDiscountValue or vat.
        /// </summary>
        public decimal amount { get; set; }
        public decimal amountIncludingVAT { get; set; }
        public string currencyCode { get; set; }
        public decimal invDiscountAmount { get; set; }
        public decimal lineAmount { get; set; }
        public string itemReferenceNo { get; set; }
        public string itemReferenceType { get; set; }
        public string itemReferenceTypeNo { get; set; }
        public string itemReferenceUnitOfMeasure { get; set; }
        public string shortcutDimension1Code { get; set; }
        public string shortcutDimension2Code { get; set; }
        public string transportMethod { get; set; }
        public string unitOfMeasureCode { get; set; }
        /// <summary>
        /// The VAT base is a decimal, like the other amounts on this line.
        /// </summary>
        public decimal vatBaseAmount { get; set; }
        public string vatProdPostingGroup { get; set; }
        public string variantCode { get; set; }
        public string campaignCode { get; set; }
        public string campaignType { get; set; }
        /// <summary>
        /// campaignValue is an int, unlike the decimal amounts above, so only whole numbers map to
        /// it.
        /// </summary>
        public int campaignValue { get; set; }
    }

}
