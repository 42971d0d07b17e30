using System.Net.Http.Json;
using ValsaTor.BC;
using ValsaTor.Helpers;
using ValsaTor.Handlers;
using Xunit;

namespace ValsaTor.Tests
{
    public class HandlersTests
    {
        static readonly string Hq = Common.StaticVariables.CurrentHqClientState;

        static void Seed(string path, object record)
        {
            TestEnvironment.StandIn.PostAsJsonAsync(path, record).Result.EnsureSuccessStatusCode();
        }

        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "valsator-handlers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// fromapport CheckForErrorT4Telegrams moves the XML telegrams of the error subfolder whose
        /// names hold the pattern back to the inbound folder; other files stay.
        /// </summary>
        [Fact]
        public void CheckForErrorT4Telegrams_MovesMatchingTelegramsBackToTheInboundFolder()
        {
            string path = NewFolder();
            string error = Directory.CreateDirectory(Path.Combine(path, "Error", "Deadlocked")).FullName;
            foreach (var name in new[] { "t4_1.xml", "t3_2.xml", "t4_3.xml.txt" })
            {
                File.WriteAllText(Path.Combine(error, name), "<Header/>");
            }

            new FromApportMessageHandler("").CheckForErrorT4Telegrams(path, Path.Combine("Error", "Deadlocked"), "t4_");

            Assert.Equal(new[] { "t4_1.xml" }, Directory.GetFiles(path).Select(Path.GetFileName));
            Assert.Equal(new[] { "t3_2.xml", "t4_3.xml.txt" }, Directory.GetFiles(error).Select(Path.GetFileName).OrderBy(n => n));
        }

        /// <summary>
        /// fromapport ManualCancelWhsdoc finds the HQ warehouse shipment by its document number
        /// (pick note) and sets it to cancelled.
        /// </summary>
        [Fact]
        public void ManualCancelWhsdoc_CancelsTheWarehouseShipmentOfTheDocument()
        {
            string id = Guid.NewGuid().ToString();
            string whsdoc = "WS-" + id.Substring(0, 8);
            Seed(TestEnvironment.ErpPath(Hq, "warehouse", "warehouseShipments"), new { id, pickNote = whsdoc, orderNo = "S-FA4" });
            Seed(TestEnvironment.ErpPath(Hq, "warehouse", "warehouseShipmentUpdates"), new { id });

            new FromApportMessageHandler("").ManualCancelWhsdoc(whsdoc);

            var actions = TestEnvironment.StandIn.GetFromJsonAsync<List<Dictionary<string, object>>>("/_standin/actions").Result;
            Assert.Contains(actions, a => a["action"].ToString() == "Microsoft.NAV.setStatusToCancelled" && a["recordId"]?.ToString() == id);
        }

        /// <summary>
        /// frombc CountCustomOrders gives the number of the company's custom sales orders as the
        /// ERP counts them.
        /// </summary>
        [Fact]
        public void CountCustomOrders_GivesTheCompanysCustomSalesOrderCount()
        {
            string clientState = Common.StaticVariables.CurrentGBSalesClientState;
            Seed(TestEnvironment.ErpPath(clientState, "sales", "customSalesOrders"), new { number = "GB-1" });
            Seed(TestEnvironment.ErpPath(clientState, "sales", "customSalesOrders"), new { number = "GB-2" });

            Assert.Equal("2", new FromBCMessageHandler().CountCustomOrders(clientState));
        }

        /// <summary>
        /// frombc InitiateBcApportRequestHandler maps an ERP assembly order to a production order
        /// telegram (T7) and writes it as an XML file into the Apport listener's folder; the log
        /// row it then writes needs the database and is skipped without it.
        /// </summary>
        [Fact]
        public void SerializeFile_WritesTheAssemblyOrderTelegramToTheApportListenerFolder()
        {
            string folder = Directory.CreateDirectory(System.Configuration.ConfigurationManager.AppSettings["CCApportListenerProdFolder"]).FullName;
            var assemblyOrder = new Wms.Models.BC.BCAssemblyOrder
            {
                order = "AO-FBC3", material = "KIT-1", qtyReq = 2, deliveryDate = "2026-12-24",
                assemblyLines = new List<Wms.Models.BC.Assemblyline> { new Wms.Models.BC.Assemblyline { orderItem = 10000, material = "PART-1", desc = "Part", qtyReq = 2.5 } },
            };
            var telegram = new Wms.Mappers.BCAssemblyOrderMapper(assemblyOrder).DoMapping();

            bool written = new FromBCMessageHandler().SerializeFile(telegram, Hq, "bcApportRequsts_1.json", out string outfilename, "AO-FBC3", "T7");

            Assert.True(written);
            var header = System.Xml.Linq.XDocument.Load(Path.Combine(folder, outfilename)).Root;
            Assert.Equal(("7", "AO-FBC3", "KIT-1"), ((string)header.Attribute("Type"), (string)header.Attribute("Order"), (string)header.Attribute("Material")));
            var detail = header.Element("Detail");
            Assert.Equal(("PART-1", "10000", "2.5"), ((string)detail.Attribute("Material"), (string)detail.Attribute("Orderitem"), (string)detail.Attribute("Qtyreq")));
        }


        /// <summary>
        /// frombc InitiateMessageHandler hands each value of a webhook file to the handler its
        /// resource names: posted sales invoices, sales orders and items.
        /// </summary>
        [Fact]
        public void WebhookValues_GoToTheHandlerTheirResourceNames()
        {
            var message = Newtonsoft.Json.JsonConvert.DeserializeObject<BC.Models.Responses.BcWebhookMessage>(@"{""value"":[
                {""clientState"":""ProductionDKSales-dksales"",""changeType"":""created"",""resource"":""api/pritelin/sales/v1.0/companies(c1)/postedSalesInvoices(i1)""},
                {""clientState"":""ProductionDKSales-dksales"",""changeType"":""created"",""resource"":""api/v2.0/companies(c1)/salesOrders(s1)""},
                {""clientState"":""ProductionCCGroup-CCHQ"",""changeType"":""updated"",""resource"":""api/pritelin/pim/v1.0/companies(c1)/pimItems(p1)""}]}");

            Assert.Equal(new[] { Helpers.BcMessageType.PostedSalesInvoice, Helpers.BcMessageType.SalesOrder, Helpers.BcMessageType.Item },
                message.value.Select(v => Helpers.BcHelper.GetEnityTypeFromResource(v.resource)));
        }

        /// <summary>
        /// frombc HandleItemMasterdataMessagesFromBC flags a changed item in the Datahub by the ERP
        /// id that its webhook resource carries.
        /// </summary>
        [Fact]
        public void ItemWebhook_GivesTheErpIdOfTheChangedItem()
        {
            Assert.Equal("5a1f0c2a-0000-4000-8000-000000000001",
                Helpers.BcHelper.SafeExtractBcID("api/pritelin/pim/v1.0/companies(3e3c3913-3d3f-ed11-97e8-000d3ab78230)/pimItems(5A1F0C2A-0000-4000-8000-000000000001)"));
        }

        /// <summary>
        /// frombc InitiatePullPostedSalesInvoiceRequestHandler captures no payment for invoices
        /// paid by a method without a card transaction: their transaction id becomes empty; a card
        /// transaction id stays.
        /// </summary>
        [Fact]
        public void PostedInvoicePayment_HasNoTransactionToCaptureForNonCardMethods()
        {
            var clean = typeof(FromBCMessageHandler).GetMethod("CleanTransactionId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var handler = new FromBCMessageHandler();

            Assert.Equal(new[] { "", "", "", "", "", "TX-77", null },
                new[] { "checkmo", "EanPayment", "banktransfer", "cashondelivery", "free", "TX-77", null }.Select(id => (string)clean.Invoke(handler, new object[] { id })));
        }

        /// <summary>
        /// frombc2 InitiateBcApportRequestHandlerV2 sends the mapped telegram to the Apport
        /// interface; here an order cancellation (T42).
        /// </summary>
        [Fact]
        public async Task SendToApportV2_PostsTheCancellationTelegramToApport()
        {
            var handler = new FromBCMessageHandler_V2();
            typeof(FromBCMessageHandler_V2).GetField("RequestWrapper", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(handler, new ApportRequestWrapper(false));
            string order = "C" + Guid.NewGuid().ToString("N").Substring(0, 10);

            var (sent, message) = await handler.SendToApportV2(Wms_v2.Mappers.ApportCancelOrderMapper.ToApport(order, "PN-FB21"));

            Assert.True(sent, message);
            var telegrams = Newtonsoft.Json.Linq.JArray.Parse(await TestEnvironment.StandIn.GetStringAsync("/_standin/telegrams"));
            Assert.Contains(telegrams, t => ((string)t["body"]).Contains($"Order=\"{order}\"") && ((string)t["body"]).Contains("Type=\"42\""));
        }

        /// <summary>
        /// frombc2 InitiateBcApportRequestHandlerV2: a webhook for a request the ERP no longer holds
        /// (e.g. deleted by an earlier run) ends as "request not found", which files it under
        /// WarehouseDocumentNotFound.
        /// </summary>
        [Fact]
        public async Task HandleMessageV2_ReportsARequestTheErpNoLongerHoldsAsNotFound()
        {
            string resource = $"api/pritelin/warehouse/v1.0/companies({new BcConnect(Hq).GetCompanyGuid()})/bcApportRequests({Guid.NewGuid()})";

            var ex = await Assert.ThrowsAnyAsync<Exception>(() => new FromBCMessageHandler_V2().HandleMessageV2(new BC.Models.Responses.BcWebhookValue { clientState = Hq, resource = resource, changeType = "created" }));

            Assert.Equal("ApportRequestDetailsNotFoundException", ex.GetType().Name);
        }

        public static TheoryData<string, Action> JobsThatStartAtTheDatabase => new TheoryData<string, Action>
        {
            { "fromapport UpdateMagento", () => new FromApportMessageHandler("").UpdateMagento() },
            { "frombc UpdateDeltaItemsToDatahub", () => new FromBCMessageHandler().UpdateDeltaItemsToDatahub() },
            { "frombc FindMissingWhsdocs", () => new FromBCMessageHandler("Production-HQ", "bcApportRequests").FindMissingWhsdocs() },
            { "frombc AdhocPostPayments", () => new FromBCMessageHandler().AdhocPostPayments() },
            { "datahub DoForecastSync", () => new FromDatahubMessageHandler().DoForecastSync().GetAwaiter().GetResult() },
        };

        /// <summary>
        /// These jobs read their work (or, for frombc FindMissingWhsdocs, their priority rules)
        /// from the Datahub before anything else, so without SQL Server they end at its connection
        /// (and the forecast job now lets its caller see that).
        /// </summary>
        [Theory]
        [MemberData(nameof(JobsThatStartAtTheDatabase))]
        public void Job_StartsAtTheDatahubConnection(string job, Action run)
        {
            Assert.ThrowsAny<System.Data.Common.DbException>(run);
        }

        /// <summary>
        /// fromapport StartMessageProcessing posts a completed production order (T17) to the ERP
        /// and files the telegram under Processed (before the mend, every posted T17 landed in
        /// Error); the status row it then writes needs the database.
        /// </summary>
        [Fact]
        public async Task StartMessageProcessing_PostsTheCompletedAssemblyOrderAndFilesItAsProcessed()
        {
            string inbound = Directory.CreateDirectory(Path.Combine(Common.StaticVariables.FromApportMessagesToBC, "FromApport")).FullName;
            string order = "AO-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string name = "t17_" + order + ".xml";
            File.WriteAllText(Path.Combine(inbound, name),
                $@"<Header Type=""17"" Typename=""Produktionsordre"" Created=""2026-12-13T10:00:00"" Order=""{order}""><Detail Orderitem=""10000"" Material=""KIT-1"" Qtyconf=""2"" /></Header>");

            await Assert.ThrowsAnyAsync<System.Data.Common.DbException>(() => new FromApportMessageHandler(name).StartMessageProcessing());

            Assert.True(File.Exists(Path.Combine(inbound, "Processed", name)));
            Assert.Contains(TestEnvironment.Records("assemblyOrderCompletions"), r => (string)r["order"] == order && (double)r["lines"][0]["qtyConf"] == 2);
        }

        /// <summary>
        /// frombc2 InitiatePullBcApportRequestHandler writes each pending HQ request for the
        /// warehouse as a "created" webhook file for the request handlers, and deletes item
        /// requests in the ERP instead.
        /// </summary>
        [Fact]
        public async Task InitiatePullBcApportRequestHandler_WritesWebhookFilesAndDeletesItemRequests()
        {
            string folder = Directory.CreateDirectory(Path.Combine(System.Configuration.ConfigurationManager.AppSettings["BcApportRequestPullFolder"], "FromBC", "Production-HQ", "bcApportRequests")).FullName;
            string shipmentRequest = Guid.NewGuid().ToString(), itemRequest = Guid.NewGuid().ToString();
            Seed(TestEnvironment.ErpPath(Hq, "warehouse", "bcApportRequests"), new { id = shipmentRequest, requestType = "T4", sourceDocumentType = "Sales Order", sourceNo = "S-FB22" });
            Seed(TestEnvironment.ErpPath(Hq, "warehouse", "bcApportRequests"), new { id = itemRequest, requestType = "Item", sourceNo = "ITEM-FB22" });

            await new FromBCMessageHandler_V2().InitiatePullBcApportRequestHandler(false);

            var webhook = Newtonsoft.Json.JsonConvert.DeserializeObject<BC.Models.Responses.BcWebhookMessage>(
                File.ReadAllText(Path.Combine(folder, $"bcApportRequsts_{shipmentRequest}_{Hq}.json"))).value.Single();
            Assert.Equal(("created", Hq), (webhook.changeType, webhook.clientState));
            Assert.EndsWith($"/bcApportRequests({shipmentRequest})", webhook.resource);
            Assert.False(File.Exists(Path.Combine(folder, $"bcApportRequsts_{itemRequest}_{Hq}.json")));
            var requests = TestEnvironment.Records(TestEnvironment.ErpPath(Hq, "warehouse", "bcApportRequests")).Select(r => (string)r["id"]).ToList();
            Assert.Contains(shipmentRequest, requests);
            Assert.DoesNotContain(itemRequest, requests);
        }
    }
}
