/*
 * Tests classes that talk to the ERP against TestEnvironment.StandIn. Records are seeded by
 * POSTing to ErpPath URLs, the code under test is called (private methods by reflection), and its
 * effects are read back through TestEnvironment.Records or the /_standin/actions log of bound
 * actions. Fresh GUIDs in ids, order numbers and URLs keep records left by other tests from
 * matching.
 */
using System.Net.Http.Json;
using System.Reflection;
using Newtonsoft.Json;
using ValsaTor.BC;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using Xunit;

namespace ValsaTor.Tests
{
    public class BCTests
    {
        /// <summary>
        /// bcsubscriptions HandleSubscriptions keeps the ERP's webhook subscriptions in line with
        /// its table: it creates, renews and deletes them through the HQ company's environment root
        /// (the table itself needs SQL Server).
        /// </summary>
        [Fact]
        public void HandleSubscriptions_CreatesRenewsAndDeletesSubscriptionsOfTheHqCompany()
        {
            var handler = new BCSubscriptionHandler();
            // Invokes a non-public instance method of the handler by name and casts its result to
            // RestfulResponse. A wrong name shows up only when the test runs.
            RestfulResponse Call(string name, params object[] args) =>
                (RestfulResponse)typeof(BCSubscriptionHandler).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, args);
            string hq = Common.StaticVariables.CurrentHqClientState;
            // A unique notification URL is the key used below to find this subscription among all
            // stored ones.
            string notificationUrl = "https://hooks.example/" + Guid.NewGuid();

            // The create response body is deserialized only to get the subscriptionId that the
            // renew and delete calls need.
            var created = JsonConvert.DeserializeObject<BCSubscription>(
                Call("CreateSubscription", notificationUrl, "api/v2.0/companies(3e3c3913-3d3f-ed11-97e8-000d3ab78230)/items", hq, "api/v2.0/subscriptions").Content);
            Assert.True(Call("RenewSubscription", hq, "api/v2.0/subscriptions", created.subscriptionId).IsSuccessStatusCode);
            // After renewal the stored subscription must still carry this URL with the HQ client
            // state.
            Assert.Contains(TestEnvironment.Records("subscriptions"), r => (string)r["notificationUrl"] == notificationUrl && (string)r["clientState"] == hq);

            Assert.True(Call("DeleteSubscription", hq, "api/v2.0/subscriptions", created.subscriptionId).IsSuccessStatusCode);
            Assert.DoesNotContain(TestEnvironment.Records("subscriptions"), r => (string)r["notificationUrl"] == notificationUrl);
        }
    
        [Fact]
        public void FixNextLink_TurnsTheErpPagingLinkIntoAPathBelowTheEnvironment()
        {
            // The link is the ERP base URL, then the environment segment ProductionCCGroup/, then
            // the API path. FixNextLink is expected to drop both prefixes and keep the query
            // string, leaving the api/v2.0/... path.
            string link = Common.StaticVariables.BcBaseUrl + "ProductionCCGroup/api/v2.0/companies(c1)/customers?$skiptoken=20";

            Assert.Equal("api/v2.0/companies(c1)/customers?$skiptoken=20", Common.StaticVariables.FixNextLink(link));
        }

        /// <summary>
        /// A sales return receipt is finished after its line quantities are patched; when the ERP
        /// rejects a line PATCH, the receipt is not finished and the failure reaches the caller.
        /// </summary>
        [Fact]
        public void PatchAndFinalizeReturnOrder_FinishesOnlyWhenEveryLinePatchSucceeds()
        {
            string hq = Common.StaticVariables.CurrentHqClientState;
            (string order, string id) Receipt(bool lineKnown)
            {
                string id = Guid.NewGuid().ToString(), order = "RO-" + id.Substring(0, 8);
                var line = new { id = Guid.NewGuid().ToString(), material = "1001", warehouseReceiptLineNo = 10000, qtyReq = 3 };
                // Seeds a sales return receipt with its one line nested inside it. Only when
                // lineKnown is true is that line also seeded as its own
                // warehouseReceiptSalesReturnLines record; otherwise the PATCH on the line has
                // nothing to update.
                TestEnvironment.StandIn.PostAsJsonAsync(TestEnvironment.ErpPath(hq, "warehouse", "warehouseReceiptSalesReturns"),
                    new { id, order, warehouseReceiptSalesReturnLines = new[] { line } }).Result.EnsureSuccessStatusCode();
                if (lineKnown)
                    TestEnvironment.StandIn.PostAsJsonAsync(TestEnvironment.ErpPath(hq, "warehouse", "warehouseReceiptSalesReturnLines"), line).Result.EnsureSuccessStatusCode();
                return (order, id);
            }
            // The shipment confirms 2 on line number 10000 of material 1001, matching the seeded
            // line's warehouseReceiptLineNo and material.
            BCWarehouseShipment Shipment(string order) => new BCWarehouseShipment
            {
                orderNo = order,
                warehouseShipmentLines = new List<WarehouseShipmentLine> { new WarehouseShipmentLine { material = "1001", warehouseShipmentLineNo = 10000, qtyConf = 2 } },
            };
            // A receipt counts as finished when the action log holds setStatusToFinished for its
            // id.
            bool Finished(string id) => TestEnvironment.StandIn.GetFromJsonAsync<List<Dictionary<string, object>>>("/_standin/actions").Result
                .Any(a => a["action"].ToString() == "Microsoft.NAV.setStatusToFinished" && a["recordId"]?.ToString() == id);
            var factory = new BC.FactoryClasses.SalesOrderReturnFactory(hq);

            var patched = Receipt(lineKnown: true);
            Assert.True(factory.PatchAndFinalizeReturnOrder(Shipment(patched.order)).IsSuccessStatusCode);
            Assert.True(Finished(patched.id));

            var rejected = Receipt(lineKnown: false);
            // A rejected line PATCH surfaces as an exception, not as an unsuccessful response, and
            // no finish action is recorded for that receipt.
            Assert.ThrowsAny<Exception>(() => factory.PatchAndFinalizeReturnOrder(Shipment(rejected.order)));
            Assert.False(Finished(rejected.id));
        }

        /// <summary>
        /// A posted sales invoice whose line has a fractional quantity is read with that quantity.
        /// </summary>
        [Fact]
        public void LookupPostedSalesInvoice_ReadsAFractionalLineQuantity()
        {
            string hq = Common.StaticVariables.CurrentHqClientState;
            string id = Guid.NewGuid().ToString();
            // Seeds a posted invoice whose single line has the fractional quantity 2.5.
            TestEnvironment.StandIn.PostAsJsonAsync(TestEnvironment.ErpPath(hq, "sales", "postedSalesInvoices"),
                new { id, salesOrderNo = "SO-PSI1", postedSalesInvoiceLines = new[] { new { lineNo = 10000, itemNumber = "FAB-1", quantity = 2.5, lineTotal = 25 } } }).Result.EnsureSuccessStatusCode();

            // The resource string is built the way a webhook names it, with the company GUID that
            // BcConnect resolves for the HQ client state.
            var invoice = new BC.FactoryClasses.PostedInvoiceFactory(hq).LookupApportPostedSalesInvoiceRequestFromResourceString(
                $"api/pritelin/sales/v1.0/companies({new BcConnect(hq).GetCompanyGuid()})/postedSalesInvoices({id})");

            // 2.5m is a decimal literal, so the line quantity must be read as decimal 2.5 without
            // rounding.
            Assert.Equal(2.5m, invoice.postedSalesInvoiceLines.Single().quantity);
        }
    }
}
