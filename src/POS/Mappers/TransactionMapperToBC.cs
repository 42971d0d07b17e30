using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using ValsaTor.Helpers;
using ValsaTor.POS.Models;

namespace ValsaTor.POS.Mappers
{
    /// <summary>
    /// Maps the POS sales rows queued for the ERP into POS sales transactions: one transaction per
    /// shop, register and receipt, with one line per sold item and one per payment, and one per
    /// queued gift certificate.
    /// </summary>
    public class TransactionMapperToBC
    {
        /// <summary>
        /// Reads the queued item, payment and gift certificate rows of the shop and maps them. Each line and each
        /// transaction carries the queue row it came from, so the caller can remove it once posted.
        /// </summary>
        public List<BcOrderFromDdDv2> MapDdDTransactionV3(string clientState, string shopid)
        {
            DBFacade dbFacade = new DBFacade(false);
            // {0} is the queued table, {1} its shop column and {2} its date column.
            string sql = @"SELECT t.SourceTable, t.SourceRowID, s.*
                           FROM [DatahubSubscriber_BusinessCentral].[dbo].[TransactionTable] t
                           JOIN [DatahubMaster].[masterdb].[{0}] s ON t.SourceRowID = s.Datahub_RowId
                           WHERE t.SourceTable = @sourceTable AND s.{1} = @shopId
                           ORDER BY s.{2}";
            DataTable Queued(string table, string shopColumn, string dateColumn) =>
                dbFacade.GetDataTable(string.Format(sql, table, shopColumn, dateColumn), new List<SqlParameter> { new SqlParameter("@sourceTable", table), new SqlParameter("@shopId", shopid) });

            DataTable items = Queued("DddSalesItems", "shopId", "transactionDateTime");
            DataTable payments = Queued("DddSalesPayment", "shopId", "transactionDateTime");
            DataTable giftCertificates = Queued("DddGiftCertificate", "issuedAtShopId", "issuedDate");

            return MapTransactions(items, payments).Concat(MapGiftCertificates(giftCertificates)).ToList();
        }

        /// <summary>
        /// Maps each queued gift certificate to a transaction of its own, type 650, at the shop and
        /// on the date it was issued, with one payment line of the voucher's amount. The transaction
        /// carries the certificate's queue row, which the poster removes once posted.
        /// </summary>
        public List<BcOrderFromDdDv2> MapGiftCertificates(DataTable giftCertificates)
        {
            var orders = new List<BcOrderFromDdDv2>();
            foreach (DataRow row in giftCertificates.Rows)
            {
                var order = new BcOrderFromDdDv2
                {
                    dataHubRowId = Convert.ToInt32(row["SourceRowID"]),
                    dataHubSourceTable = Text(row, "SourceTable"),
                    RecieptNo = Text(row, "issuedTransactionNumber"),
                    transactiontype = 650,
                    amount = Convert.ToDecimal(row["amount"]),
                    transactionNo = $"{Text(row, "issuedAtShopId")}-{Text(row, "voucherNumber")}",
                    storeNo = Text(row, "issuedAtShopId"),
                    date = Convert.ToDateTime(row["issuedDate"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                };
                order.posSalesTransLinesBuffer = new List<posSalesTransLinesBuffer>
                {
                    new posSalesTransLinesBuffer
                    {
                        RecieptNo = order.RecieptNo,
                        transactiontype = order.transactiontype,
                        date = order.date,
                        transactionNo = order.transactionNo,
                        storeNo = order.storeNo,
                        lineNo = 10000,
                        lineType = "Payment",
                        no = Text(row, "voucherNumber"),
                        paymentType = "GiftCertificate",
                        quantity = 1,
                        payAmount = order.amount,
                    },
                };
                orders.Add(order);
            }

            return orders;
        }

        /// <summary>
        /// Groups the item and payment rows by shop, register and receipt. The transaction takes its
        /// date, type and queue row from the first row of the receipt, and its customer from the
        /// first payment with a debtor number.
        /// </summary>
        public List<BcOrderFromDdDv2> MapTransactions(DataTable items, DataTable payments)
        {
            var rows = items.Rows.Cast<DataRow>().Select(r => (row: r, payment: false))
                .Concat(payments.Rows.Cast<DataRow>().Select(r => (row: r, payment: true)));

            var orders = new List<BcOrderFromDdDv2>();
            foreach (var receipt in rows.GroupBy(r => (shop: Text(r.row, "shopId"), pos: Text(r.row, "posNumber"), receipt: Text(r.row, "receiptNumber"))))
            {
                DataRow first = receipt.First().row;
                string debtor = receipt.Where(r => r.payment).Select(r => Text(r.row, "debtorNumber")).FirstOrDefault(d => d != "" && d != "0");
                var order = new BcOrderFromDdDv2
                {
                    dataHubRowId = Convert.ToInt32(first["SourceRowID"]),
                    dataHubSourceTable = Text(first, "SourceTable"),
                    PosNo = Convert.ToInt32(first["posNumber"]),
                    RegisterNo = receipt.Key.pos,
                    RecieptNo = receipt.Key.receipt,
                    transactiontype = Convert.ToInt32(first["transactionType"]),
                    amount = receipt.Where(r => r.payment).Sum(r => Convert.ToDecimal(r.row["amount"])),
                    transactionNo = $"{receipt.Key.shop}-{receipt.Key.pos}-{receipt.Key.receipt}",
                    storeNo = receipt.Key.shop,
                    date = Convert.ToDateTime(first["transactionDateTime"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    customerNo = debtor,
                    posSalesTransLinesBuffer = new List<posSalesTransLinesBuffer>(),
                };

                int lineNo = 0;
                foreach (var (row, payment) in receipt)
                {
                    lineNo += 10000;
                    var line = new posSalesTransLinesBuffer
                    {
                        dataHubRowId = Convert.ToInt32(row["SourceRowID"]),
                        dataHubSourceTable = Text(row, "SourceTable"),
                        PosNo = order.PosNo,
                        RecieptNo = order.RecieptNo,
                        transactiontype = Convert.ToInt32(row["transactionType"]),
                        date = order.date,
                        customerNo = order.customerNo,
                        transactionNo = order.transactionNo,
                        storeNo = order.storeNo,
                        lineNo = lineNo,
                        quantity = Convert.ToDecimal(row["quantity"]),
                    };
                    if (payment)
                    {
                        line.lineType = "Payment";
                        line.paymentType = Text(row, "posTransactionType");
                        line.payAmount = Convert.ToDecimal(row["amount"]);
                    }
                    else
                    {
                        line.lineType = "Item";
                        line.no = Text(row, "ean");
                        line.customText = Text(row, "customText");
                        line.discount = Convert.ToDecimal(row["discount"]);
                        line.vatAmount = Convert.ToDecimal(row["vat"]);
                        line.amount = Convert.ToDecimal(row["amount"]);
                    }

                    order.posSalesTransLinesBuffer.Add(line);
                }

                orders.Add(order);
            }

            return orders;
        }

        private static string Text(DataRow row, string column)
        {
            return Convert.ToString(row[column], CultureInfo.InvariantCulture);
        }
    }
}
