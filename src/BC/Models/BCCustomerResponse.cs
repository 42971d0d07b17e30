/*
 * Data shapes for the ERP's customer and sales order APIs: the short reply to a customer create,
 * the full record of the custom customer API, and a sales order whose lines carry only their item
 * number. The classes hold no logic. JSON binds to them by property name, so the names keep the
 * API's camelCase, and renaming one drops that field from the binding.
 */
using System.Collections.Generic;

namespace ValsaTor.BC.Models
{
    /// <summary>
    /// The customer the ERP's standard customers API returns after a create.
    /// </summary>
    public class BCCustomerResponse
    {
        public string id { get; set; }
        public string number { get; set; }
    }

    /// <summary>
    /// A customer of the ERP's custom sales customers API.
    /// </summary>
    public class BCCustomCustomer
    {
        public string id { get; set; }
        public string number { get; set; }
        public string name { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string postCode { get; set; }
        public string country { get; set; }
        public string phoneNo { get; set; }
        public string email { get; set; }
        public string website { get; set; }
        public string vatRegistrationNo { get; set; }
        public string eanNumber { get; set; }
        public string reference { get; set; }
        public string customerOrderReference { get; set; }
        public string billToCustNo { get; set; }
        public string userType { get; set; }
        public string salespersonCode { get; set; }
        public string campaignGroup { get; set; }
        public string subSegment { get; set; }
        public string languageCode { get; set; }
        public string customerPriceGroup { get; set; }
        public string customerDiscountGroup { get; set; }
        public string specialPriceGroup { get; set; }
        public string vatBusPostingGroup { get; set; }
        /// <summary>
        /// Flags such as blocked, vipCustomer and freeFreight are held as text, not bool, so they
        /// pass through in whatever form the API writes them.
        /// </summary>
        public string blocked { get; set; }
        public string calculateSpecificPricesForWeb { get; set; }
        public string vipCustomer { get; set; }
        public string printedMarketing { get; set; }
        public string docsOutSide { get; set; }
        public string freeFreight { get; set; }
        public string freeFreightLimit { get; set; }
        /// <summary>
        /// This is the only nullable number here: a null or missing freightAmount stays null
        /// instead of failing the read or turning into 0.
        /// </summary>
        public double? freightAmount { get; set; }
        /// <summary>
        /// The timestamp stays text and is not parsed, so any ordering or comparison on it must
        /// parse it first.
        /// </summary>
        public string lastModifiedDateTime { get; set; }
    }

    /// <summary>
    /// A sales order of the ERP's standard salesOrders API, read with its lines expanded.
    /// </summary>
    public class BcSalesOrder
    {
        public string id { get; set; }
        public string number { get; set; }
        /// <summary>
        /// Stays null when the response has no salesOrderLines array.
        /// </summary>
        public List<BcSalesOrderLine> salesOrderLines { get; set; }
    }

    public class BcSalesOrderLine
    {
        public string lineObjectNumber { get; set; }
    }
}
