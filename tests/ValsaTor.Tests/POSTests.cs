using System.Data;
using ValsaTor.POS;
using ValsaTor.POS.Mappers;
using Xunit;

namespace ValsaTor.Tests
{
    public class POSTests
    {
        private static DataTable Rows(params string[] columns)
        {
            var table = new DataTable();
            foreach (string column in new[] { "SourceTable", "SourceRowID", "shopId", "posNumber", "receiptNumber", "transactionType", "transactionDateTime", "quantity", "amount" }.Concat(columns))
            {
                table.Columns.Add(column);
            }

            return table;
        }

        /// <summary>
        /// POS-4 (pos SendTransactionsToBC): the queued item and payment rows of one receipt become
        /// one ERP POS transaction whose lines carry their queue rows, so they can be removed once
        /// posted; another receipt becomes its own transaction.
        /// </summary>
        [Fact]
        public void MapTransactions_MakesOneErpTransactionPerReceiptWithItemAndPaymentLines()
        {
            DataTable items = Rows("ean", "customText", "discount", "vat");
            items.Rows.Add("DddSalesItems", "11", "639001", "2", "501", "1", "2026-12-01T10:15:00", "2", "100", "5701234567890", "", "0", "20");
            items.Rows.Add("DddSalesItems", "12", "639001", "2", "502", "1", "2026-12-01T11:00:00", "1", "40", "5701234567891", "", "0", "8");
            DataTable payments = Rows("debtorNumber", "posTransactionType");
            payments.Rows.Add("DddSalesPayment", "21", "639001", "2", "501", "1", "2026-12-01T10:15:00", "1", "100", "4711", "CARD");

            var orders = new TransactionMapperToBC().MapTransactions(items, payments);

            Assert.Equal(2, orders.Count);
            var order = orders.Single(o => o.RecieptNo == "501");
            Assert.Equal(("639001-2-501", "639001", "2026-12-01", "4711"), (order.transactionNo, order.storeNo, order.date, order.customerNo));
            Assert.Equal(new[] { ("Item", "5701234567890", 10000), ("Payment", null, 20000) }, order.posSalesTransLinesBuffer.Select(l => (l.lineType, l.no, l.lineNo)));
            Assert.Equal(new[] { 11, 21 }, order.posSalesTransLinesBuffer.Select(l => l.dataHubRowId));
            Assert.Equal(100m, order.posSalesTransLinesBuffer[1].payAmount);
            Assert.Null(orders.Single(o => o.RecieptNo == "502").customerNo);
        }

        /// <summary>
        /// POS-1 (pos GetProducts): the articles are read page by page up to the page count the
        /// first page gives, and only then loaded into staging (SQL Server, absent here).
        /// </summary>
        [Fact]
        public void GetProducts_ReadsEveryArticlePageBeforeLoadingStaging()
        {
            using var api = new LocalApi(5094, path => "{\"totalNumberOfPages\":2,\"results\":[{\"variantId\":1,\"barcode\":\"5701234567890\"}]}");

            Assert.ThrowsAny<System.Data.Common.DbException>(() => new POSBroker().GetProducts("dk"));

            Assert.Equal(new[] { "/api/article/page/1/pagesize/1000/", "/api/article/page/1/pagesize/1000/", "/api/article/page/2/pagesize/1000/" }, api.Requests.Select(r => r.Path));
        }
    }
}
