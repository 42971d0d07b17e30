/*
 * Holds a sales order header and its lines as read from JSON by Newtonsoft.Json, with the lines
 * nested as an array under the header. The classes carry no logic: deserialization fills the
 * properties and other code only reads them. Most fields, dates included, stay strings, so no
 * format is checked while binding. The bool, decimal, int, DateTime and array properties are
 * converted as the JSON is read.
 */
using System;
using Newtonsoft.Json;

namespace ValsaTor.Order.Models.Inboound.BC;

/// <summary>
/// The name given to this attribute does not rename any JSON member. Each value binds to the
/// property with a matching name, and Newtonsoft falls back to a case-insensitive match when
/// deserializing.
/// </summary>
[JsonObject("Rootobject")]
public class BcCustomSalesOrder
{
    /// <summary>
    /// The null! initializers only silence nullable warnings. A string member that is absent from
    /// the JSON, or sent as null, leaves its property null at runtime, so readers must check before
    /// dereferencing.
    /// </summary>
    public string odatacontext { get; set; } = null!;
    public string odataetag { get; set; } = null!;
    public string id { get; set; } = null!;
    public string number { get; set; } = null!;
    public string customerNumber { get; set; } = null!;
    public string customerName1 { get; set; } = null!;
    public string customerName2 { get; set; } = null!;
    public string sellToAddressLine1 { get; set; } = null!;
    public string sellToAddressLine2 { get; set; } = null!;
    public string sellToCity { get; set; } = null!;
    public string sellToCountry { get; set; } = null!;
    public string sellToState { get; set; } = null!;
    public string sellToPostCode { get; set; } = null!;
    public string sellToPhoneNumber { get; set; } = null!;
    public string sellToEmail { get; set; } = null!;
    public string billToCustomerNumber { get; set; } = null!;
    public string billToName1 { get; set; } = null!;
    public string billToName2 { get; set; } = null!;
    public string billToAddressLine1 { get; set; } = null!;
    public string billToAddressLine2 { get; set; } = null!;
    public string billToCity { get; set; } = null!;
    public string billToCountry { get; set; } = null!;
    public string billToState { get; set; } = null!;
    public string billToPostCode { get; set; } = null!;
    public string externalDocumentNumber { get; set; } = null!;
    public string paymentMethodCode { get; set; } = null!;
    public string shippingAgentCode { get; set; } = null!;
    /// <summary>
    /// This date and the other date-like strings are kept as the text received. No format is
    /// enforced, so a reader must parse the value and handle empty or malformed text itself.
    /// </summary>
    public string orderDate { get; set; } = null!;
    public string documentDate { get; set; } = null!;
    public string postingDate { get; set; } = null!;
    public string shipmentDate { get; set; } = null!;
    public string postingDescription { get; set; } = null!;
    public string shipToCode { get; set; } = null!;
    public string shipToName { get; set; } = null!;
    public string shipToContact { get; set; } = null!;
    public string shipToAddressLine1 { get; set; } = null!;
    public string shipToAddressLine2 { get; set; } = null!;
    public string shipToCity { get; set; } = null!;
    public string shipToCountry { get; set; } = null!;
    public string shipToState { get; set; } = null!;
    public string shipToPostCode { get; set; } = null!;
    public string paymentTermsCode { get; set; } = null!;
    public string dueDate { get; set; } = null!;
    public string locationCode { get; set; } = null!;
    public string shipmentMethodCode { get; set; } = null!;
    public string shortcutDimension1Code { get; set; } = null!;
    public string shortcutDimension2Code { get; set; } = null!;
    public string customerPostingGroup { get; set; } = null!;
    public string currencyCode { get; set; } = null!;
    /// <summary>
    /// This is a non-nullable value type, so a missing member leaves false. An explicit JSON null
    /// makes Newtonsoft throw a JsonSerializationException for the whole order instead of
    /// defaulting.
    /// </summary>
    public bool pricesIncludeTax { get; set; }
    public string salesperson { get; set; } = null!;
    public string vatRegistrationNo { get; set; } = null!;
    public string reasonCode { get; set; } = null!;
    public bool quoteAccepted { get; set; }
    public string quoteAcceptedDate { get; set; } = null!;
    public string quoteNo { get; set; } = null!;
    /// <summary>
    /// Unlike the string dates, this value is parsed by Newtonsoft during binding. An absent member
    /// leaves DateTime.MinValue, and text it cannot parse as a date fails the whole
    /// deserialization.
    /// </summary>
    public DateTime quoteSentToCustomer { get; set; }
    public string quoteValidUntilDate { get; set; } = null!;
    public string campaignNo { get; set; } = null!;
    public string opportunityNo { get; set; } = null!;
    public string responsibilityCenter { get; set; } = null!;
    public string shippingAdvice { get; set; } = null!;
    public string requestedDeliveryDate { get; set; } = null!;
    public string promisedDeliveryDate { get; set; } = null!;
    public string shippingTime { get; set; } = null!;
    public string sellToContactNo { get; set; } = null!;
    public string sellToContactName { get; set; } = null!;
    public string billToContactNo { get; set; } = null!;
    public string billToContactName { get; set; } = null!;
    /// <summary>
    /// A decimal, so a JSON number with a fractional part such as cents binds without rounding.
    /// </summary>
    public decimal shippingChargeAmount { get; set; }
    public string assignedUserID { get; set; } = null!;
    public string parcelshopName { get; set; } = null!;
    public string parcelshopAddress { get; set; } = null!;
    public string parcelshopPostCode { get; set; } = null!;
    public string parcelshopCity { get; set; } = null!;
    public string parcelshopCountry { get; set; } = null!;
    public string paymentProvider { get; set; } = null!;
    public string sellToAccountNo { get; set; } = null!;
    public string customerBatchPick { get; set; } = null!;
    public string orderType { get; set; } = null!;
    public string orderRemark { get; set; } = null!;
    public string docsOutSide { get; set; } = null!;
    public bool notSpecified { get; set; }
    /// <summary>
    /// Each element of the JSON array becomes one Customsalesorderline. An empty array yields a
    /// zero-length array, but a missing member leaves this null, so loops over the lines need a
    /// null check first.
    /// </summary>
    public Customsalesorderline[] customSalesOrderLines { get; set; } = null!;
}

/// <summary>
/// Fields that share a name with the header, such as locationCode and currencyCode, bind only from
/// each line's own JSON object. A line lacking them leaves them null even when the header has
/// values.
/// </summary>
public class Customsalesorderline
{
    public string odataetag { get; set; } = null!;
    public string id { get; set; } = null!;
    public string documentNumber { get; set; } = null!;
    /// <summary>
    /// Because this is an int, a JSON number beyond the Int32 range makes binding fail rather than
    /// wrap.
    /// </summary>
    public int lineNumber { get; set; }
    public string lineType { get; set; } = null!;
    public string lineObjectNumber { get; set; } = null!;
    public string locationCode { get; set; } = null!;
    public string description { get; set; } = null!;
    public string description2 { get; set; } = null!;
    public string shipmentDate { get; set; } = null!;
    /// <summary>
    /// Quantities, prices and amounts are decimals, so fractional values such as 12.5 bind
    /// without rounding.
    /// </summary>
    public decimal quantity { get; set; }
    /// <summary>
    /// Like quantity, an absent amount binds as 0, so a 0 here cannot be told apart from a member
    /// that was never sent.
    /// </summary>
    public decimal qtyToInvoice { get; set; }
    public decimal qtyToShip { get; set; }
    public decimal unitPrice { get; set; }
    public decimal vat { get; set; }
    public string lineDiscountCalculation { get; set; } = null!;
    public decimal lineDiscountValue { get; set; }
    public decimal amount { get; set; }
    public decimal amountIncludingVAT { get; set; }
    public string currencyCode { get; set; } = null!;
    public decimal invDiscountAmount { get; set; }
    public decimal lineAmount { get; set; }
    public string itemReferenceNo { get; set; } = null!;
    public string itemReferenceType { get; set; } = null!;
    public string itemReferenceTypeNo { get; set; } = null!;
    public string itemReferenceUnitOfMeasure { get; set; } = null!;
    public string shortcutDimension1Code { get; set; } = null!;
    public string shortcutDimension2Code { get; set; } = null!;
    public string transportMethod { get; set; } = null!;
    public string unitOfMeasureCode { get; set; } = null!;
    public decimal vatBaseAmount { get; set; }
    public string vatProdPostingGroup { get; set; } = null!;
    public string variantCode { get; set; } = null!;
}
