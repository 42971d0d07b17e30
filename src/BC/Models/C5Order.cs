/*
 * Holds one order as a flat header record. It has separate bill-to, sell-to and ship-to address
 * groups, totals, payment and shipping details, and its lines in c5OrderLines. The class has no
 * constructor, validation or logic, and every member is an auto-property. A caller therefore fills
 * it field by field, and any value-type field it skips keeps its default. The header and each
 * C5OrderLine both carry dataSet, rowNumber, lastChanged, orderGUID, currencyGUID, taxCode and
 * timestamp, and nothing here keeps those in step between them.
 */
using ValsaTor.BC.Models.Responses;
using System;
using System.Collections.Generic;
using ValsaTor.BC.Models;

namespace ValsaTor.BC.Models {
    public class C5Order {

        public string dataSet { get; set; }
        public int rowNumber { get; set; }
        /// <summary>
        /// lastChanged, orderDate and shipmentDate are non-nullable DateTime, so when they are
        /// never set they read as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime lastChanged { get; set; }
        public string sellToDebNo { get; set; }
        public string billToName { get; set; }
        public string billToAddress { get; set; }
        public string billToAddress2 { get; set; }
        public string billToCity { get; set; }
        public string billToContact { get; set; }
        public string billToPostCode { get; set; }
        /// <summary>
        /// The country appears both as an int code and as text for each address, and nothing here
        /// keeps the two consistent.
        /// </summary>
        public int billToCountryCode { get; set; }
        /// <summary>
        /// bíllToCountry is spelled with an accented letter, so it is a separate property from
        /// billToCountry further down, and each holds its own value.
        /// </summary>
        public string bíllToCountry { get; set; }
        public string billToCustNo { get; set; }
        public string slettet1 { get; set; }
        public string shipToName { get; set; }
        public string shipToAddress { get; set; }
        public string shipToAddress2 { get; set; }
        public string shipToCity { get; set; }
        public string shipToContact { get; set; }
        public int shipToCountryCode { get; set; }
        public string shipToCountry { get; set; }
        public string shipToPostCode { get; set; }
        public string sellToDebName { get; set; }
        public string sellToAddress { get; set; }
        public string sellToAddress2 { get; set; }
        public string sellToCity { get; set; }
        public string sellToContact { get; set; }
        public string sellToPostCode { get; set; }
        public DateTime orderDate { get; set; }
        /// <summary>
        /// amount and amountInclTax are stored independently; neither is computed from the other,
        /// from taxCode or from the lines.
        /// </summary>
        public decimal amount { get; set; }
        public int slettet2 { get; set; }
        public int status { get; set; }
        public string documentNo { get; set; }
        public string slettet3 { get; set; }
        public string payment { get; set; }
        public string transactionID { get; set; }
        public string currencyGUID { get; set; }
        public string taxCode { get; set; }
        public decimal amountInclTax { get; set; }
        public string transactionSignature { get; set; }
        public string ePayProviderCode { get; set; }
        public int ePayClearingOK { get; set; }
        public string billToState { get; set; }
        public string billToCountry { get; set;}
        public string shipToState { get; set; }
        public string shipToCounty { get; set; }
        public DateTime shipmentDate { get; set; }
        public string salespersonCode { get; set; }
        public string headerComment { get; set; }
        public string customerPoNo { get; set; }
        public string orderGUID { get; set; }
        public string shipToEmail { get; set; }
        public string billToEmail { get; set; }
        public string custReference { get; set; }
        public string lastError { get; set; }
        public string shippingHandlingProviderGUID { get; set; }
        /// <summary>
        /// shippingAmount, handlingAmount and paymentFee are separate decimals that default to 0,
        /// and nothing here adds them into amount.
        /// </summary>
        public decimal shippingAmount { get; set; }
        public decimal handlingAmount { get; set; }
        /// <summary>
        /// eanNummer, eanNumber and billtoean, like cvrNummer and billtocvr, are distinct
        /// properties with no link between them.
        /// </summary>
        public string eanNummer { get; set; }
        public string fastReference { get; set; }
        public string cvrNummer { get;  set; }
        public string statusOrdre { get; set; }
        public int carrier { get; set;}
        public string product { get; set; }
        public int pakkeShop { get; set; }
        public string mobile { get; set; }
        public string subshopId { get; set; }
        public string dibsStatus { get; set; }
        public string cardType { get; set; }
        public string eanNumber { get; set; }
        public string bankInfo { get; set; }
        public string inetCustGroup { get; set; }
        public int checkOutMethod { get; set; }
        public decimal paymentFee { get; set; }
        public string fiscalCode { get; set; }
        public string messageToDriver { get; set; }
        public int priceUpdated { get; set; }
        public string Comment { get; set; }
        public string shippingparcelshop { get; set; }
        public string shipToCompany { get; set; }
        public string billtocompany { get; set; }
        /// <summary>
        /// timestamp is a string, unlike lastChanged, so its format is whatever the code that sets
        /// it writes.
        /// </summary>
        public string timestamp { get; set; }
        public string shiptophone { get; set; }
        public string billtodebitorno { get; set; }
        public string paymentType { get; set; }
        public string paymenttransaction { get; set; }
        public string ordercurrency { get; set; }
        public string shippingproduct { get; set; }
        public string billtoean { get; set; }
        public string customerreference { get; set; }
        public string billtocvr { get; set; }
        /// <summary>
        /// c5OrderLines has no initializer and is null until assigned, so code that adds or
        /// iterates lines must create or check the list first.
        /// </summary>
        public List<C5OrderLine> c5OrderLines { get; set; }
    }
}
