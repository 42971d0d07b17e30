/*
 * Describes the typed shape of a POS transaction export. Transactions groups sales, corrections,
 * purchases and transfers, and Sales splits further into item lines and payment lines. Only sales
 * and purchases are typed; corrections and transfers remain plain object arrays. Item and payment
 * lines repeat the same receipt and shop fields (shopId, posNumber, receiptNumber,
 * transactionNumber, transactionDateTime).
 */
using System;

namespace ValsaTor.POS.Models
{
    public class Transactions
    {
        public Sales sales { get; set; }
        /// <summary>
        /// corrections and transfers are typed as object, so their elements carry no typed fields.
        /// Reading one needs a cast to whatever type the deserializer produced.
        /// </summary>
        public object[] corrections { get; set; }
        public Purchase[] purchases { get; set; }
        public object[] transfers { get; set; }
    }

    public class Sales
    {
        /// <summary>
        /// Items and payments are separate arrays with no reference between them. Only the shared
        /// receipt fields relate a payment line to item lines.
        /// </summary>
        public Saleitem[] saleItems { get; set; }
        public Salepayment[] salePayment { get; set; }
    }

    public class Saleitem
    {
        public decimal costPrice { get; set; }
        public int uniqueItemNumber { get; set; }
        public int supplierId { get; set; }
        /// <summary>
        /// An EAN stored as a long loses leading zeros. For example, 0012345678905 becomes
        /// 12345678905, so turning it back into text needs the original width.
        /// </summary>
        public long ean { get; set; }
        public decimal wholeSaleCostPrice { get; set; }
        public decimal effectiveSalesPrice { get; set; }
        public decimal discount { get; set; }
        public int discountCode { get; set; }
        public int returnCode { get; set; }
        /// <summary>
        /// Typed as object, so it keeps whatever JSON value arrives, whether string, number or
        /// null.
        /// </summary>
        public object webOrderReference { get; set; }
        public string customText { get; set; }
        public int posNumber { get; set; }
        public int receiptNumber { get; set; }
        public int clerkId { get; set; }
        public decimal vat { get; set; }
        public string customerClubNumber { get; set; }
        public decimal amount { get; set; }
        public object giftVoucherAutoNumber { get; set; }
        public object giftVoucherAlternativeNumber { get; set; }
        public string posTransactionType { get; set; }
        public int connectorId { get; set; }
        public int shopId { get; set; }
        public int transactionNumber { get; set; }
        public DateTime transactionDateTime { get; set; }
        public int transactionType { get; set; }
        public int quantity { get; set; }
        public int itemGroupNumber { get; set; }
    }

    public class Salepayment
    {
        public int debtorNumber { get; set; }
        public int posNumber { get; set; }
        public int receiptNumber { get; set; }
        public int clerkId { get; set; }
        /// <summary>
        /// vat is a float here but a decimal on Saleitem, so the same VAT figure can differ in its
        /// last digits between an item line and a payment line.
        /// </summary>
        public float vat { get; set; }
        public string customerClubNumber { get; set; }
        public decimal amount { get; set; }
        public object giftVoucherAutoNumber { get; set; }
        public object giftVoucherAlternativeNumber { get; set; }
        public string posTransactionType { get; set; }
        public int connectorId { get; set; }
        public int shopId { get; set; }
        public int transactionNumber { get; set; }
        public DateTime transactionDateTime { get; set; }
        public int transactionType { get; set; }
        public int quantity { get; set; }
        public int itemGroupNumber { get; set; }
    }

    public class Purchase
    {
        public int supplierOrderNumber { get; set; }
        public int machineNumber { get; set; }
        public string invoiceNumber { get; set; }
        public int userId { get; set; }
        /// <summary>
        /// Purchase prices, discount and exchange rates are floats, so sums and conversions over
        /// them carry binary rounding, unlike the decimal amounts on sale lines.
        /// </summary>
        public float suggestedSalesPrice { get; set; }
        public float discount { get; set; }
        public string currencyCode { get; set; }
        public float exchangeRateToLocalCurrency { get; set; }
        public float exchangeRateToEUR { get; set; }
        public float costPrice { get; set; }
        public int uniqueItemNumber { get; set; }
        public int supplierId { get; set; }
        public long ean { get; set; }
        public float wholeSaleCostPrice { get; set; }
        public int shopId { get; set; }
        public int transactionNumber { get; set; }
        public DateTime transactionDateTime { get; set; }
        public int transactionType { get; set; }
        public int quantity { get; set; }
        public int itemGroupNumber { get; set; }
    }

}
