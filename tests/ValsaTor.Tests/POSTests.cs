using System.Data;
using System.Reflection;
using Newtonsoft.Json.Linq;
using ValsaTor.POS.Models;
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
        /// pos SendTransactionsToBC: the queued item and payment rows of one receipt become
        /// one ERP POS transaction whose lines carry their queue rows, so they can be removed once
        /// posted; another receipt becomes its own transaction, and so does each gift certificate
        /// (type 650, carrying its own queue row).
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

            var vouchers = new DataTable();
            foreach (string column in new[] { "SourceTable", "SourceRowID", "voucherNumber", "amount", "issuedAtShopId", "issuedTransactionNumber", "issuedDate" }) vouchers.Columns.Add(column);
            vouchers.Rows.Add("DddGiftCertificate", "31", "GV-1001", "250", "639001", "77", "2026-12-01T12:00:00");
            var voucher = Assert.Single(new TransactionMapperToBC().MapGiftCertificates(vouchers));
            Assert.Equal((650, 31, "DddGiftCertificate", "639001", "2026-12-01"), (voucher.transactiontype, voucher.dataHubRowId, voucher.dataHubSourceTable, voucher.storeNo, voucher.date));
            Assert.Equal(("GV-1001", 250m), (voucher.posSalesTransLinesBuffer.Single().no, voucher.posSalesTransLinesBuffer.Single().payAmount));
        }

        /// <summary>
        /// pos GetProducts: the articles are read page by page up to the page count the
        /// first page gives, and only then loaded into staging (SQL Server, absent here).
        /// </summary>
        [Fact]
        public void GetProducts_ReadsEveryArticlePageBeforeLoadingStaging()
        {
            using var api = new LocalApi(5094, path => "{\"totalNumberOfPages\":2,\"results\":[{\"variantId\":1,\"barcode\":\"5701234567890\"}]}");

            Assert.ThrowsAny<System.Data.Common.DbException>(() => new POSBroker().GetProducts("dk"));

            Assert.Equal(new[] { "/api/article/page/1/pagesize/1000/", "/api/article/page/1/pagesize/1000/", "/api/article/page/2/pagesize/1000/" }, api.Requests.Select(r => r.Path));
        }

        /// <summary>
        /// pos GetItemGroups: the item groups are read from the POS service before they
        /// are loaded into staging (SQL Server, absent here).
        /// </summary>
        [Fact]
        public void GetItemGroups_ReadsTheItemGroupsBeforeLoadingStaging()
        {
            using var api = new LocalApi(5094, path => "[{\"groupId\":639,\"id\":90,\"description\":\"Paint\"}]");

            Assert.ThrowsAny<System.Data.Common.DbException>(() => new POSBroker().GetItemGroups("dk"));

            Assert.Equal("/api/itemgroups", Assert.Single(api.Requests).Path);
        }

        /// <summary>
        /// pos Gettransactions: a shop's transactions are read for the given dates before
        /// staging; a staging failure skips the gift certificate reads after it.
        /// </summary>
        [Fact]
        public void Gettransactions_ReadsTheShopsTransactionsForTheDates()
        {
            using var api = new LocalApi(5094, path => "{\"sales\":{\"saleItems\":[],\"salePayment\":[]}}");

            Assert.ThrowsAny<System.Data.Common.DbException>(() => new POSBroker().Gettransactions("640003", "2026-12-01", "2026-12-02"));

            Assert.Equal("/api/transactions/640003/2026-12-01/2026-12-02", Assert.Single(api.Requests).Path);
        }

        private static JObject Body(LocalApi api, string method, string path) => JObject.Parse(api.Requests.Single(r => r.Method == method && r.Path == path).Body);

        /// <summary>
        /// pos UpdateArticlesDdD: a changed variant is sent to the POS service addressed by
        /// its variant id, with its barcode and prices.
        /// </summary>
        [Fact]
        public void UpdateVariant_PutsTheVariantUnderItsId()
        {
            using var api = new LocalApi(5094, path => "{}");

            new DdDConnection().UpdateVariant("dk", new DdDUpdateVariant { variantId = 4711, eAN = "5701234567890", variantParameter5 = "ITEM-1", salesPrice = 49.95m });

            JObject body = Body(api, "PUT", "/api/article/update/sourceVariant/4711");
            Assert.Equal(("5701234567890", "ITEM-1", 49.95m), ((string)body["eAN"], (string)body["variantParameter5"], (decimal)body["salesPrice"]));
        }

        /// <summary>
        /// pos UpdateBarcode: after its variant, the changed article's style is sent to the
        /// POS service with its style id.
        /// </summary>
        [Fact]
        public void UpdateStyle_PutsTheStyleWithItsId()
        {
            using var api = new LocalApi(5094, path => "{}");

            new DdDConnection().UpdateStyle("fi", new DdDUpdateArticle { styleId = 815, styleParameter1 = "ITEM-1", styleParameter2 = "Brush" });

            JObject body = Body(api, "PUT", "/api/article/update/styleintersection");
            Assert.Equal((815, "ITEM-1", "Brush"), ((int)body["styleId"], (string)body["styleParameter1"], (string)body["styleParameter2"]));
        }

        /// <summary>
        /// pos CreateUpdateItems, action CREATE: a new item becomes a one-variant article
        /// with rounded prices; a barcode that is not 13 long is kept only as a parameter.
        /// </summary>
        [Fact]
        public void CreateItem_PostsAOneVariantArticleWithoutAShortEan()
        {
            using var api = new LocalApi(5094, path => "{}");

            new POSBroker().CreateItem("ITEM-1", "dk", "57012345", "", "Brush", "Acme", "Red", "12.346", "5");

            JObject body = Body(api, "POST", "/api/article/create/style");
            Assert.Equal(("ITEM-1", "Brush", "Acme", 12.35m, 640), ((string)body["styleParameter1"], (string)body["styleParameter2"], (string)body["styleParameter4"], (decimal)body["salesPrice"], (int)body["groupId"]));
            JToken variant = Assert.Single(body["variantInformation"]);
            Assert.Equal((null, "57012345", "Red", "ITEM-1"), ((string)variant["eAN"], (string)variant["variantParameter3"], (string)variant["variantParameter1"], (string)variant["variantParameter5"]));
        }

        /// <summary>
        /// pos RepairOldRnumberIssue: a variant is re-keyed to the item number, with the POS
        /// barcode as EAN, the ERP barcode as parameter and rounded prices.
        /// </summary>
        [Fact]
        public void UpdateItem_PutsTheVariantUnderTheItemNumber()
        {
            using var api = new LocalApi(5094, path => "{}");

            typeof(POSBroker).GetMethod("UpdateItem", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new POSBroker(), new object[] { "4153", "dk", "5701234567890", "5701234567999", "Brush", "Acme", "Red", "20.004", "9.5" });

            JObject body = Body(api, "PUT", "/api/article/update/sourceVariant");
            Assert.Equal(("5701234567999", "5701234567890", "4153", 20.00m, 9.5m), ((string)body["eAN"], (string)body["variantParameter3"], (string)body["variantParameter5"], (decimal)body["salesPrice"], (decimal)body["costPrice"]));
        }
    }
}
