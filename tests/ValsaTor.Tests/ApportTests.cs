/*
 * Exercises the Apport integration in both directions against the TestEnvironment.StandIn server.
 * Outbound telegrams go through ApportService.TrySendApportMessage, and each test checks them by
 * reading back the bodies the server lists at /_standin/telegrams. Inbound telegrams go to
 * FromApportHandler or to the mappers' FromApport methods, and each test checks them through ERP
 * records or the mapped objects. Private static helpers of ApportWarehouseShipmentMapper are
 * reached by reflection through Private, so renaming one or changing its parameters fails only
 * when the test runs. The recorded telegram list is shared by every test, so each test tags its
 * telegram with a fresh order number before searching for it.
 */
using CCUtilities.Models.Eventing.Apport;
using CCUtilities.Models.ApportPrio;
using CCUtilities.RulesEngine;
using Microsoft.Extensions.Configuration;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Wms.ToApport.T42;
using ValsaTor.Wms_v2;
using ValsaTor.Wms_v2.Mappers;
using Xunit;

namespace ValsaTor.Tests
{
    public class ApportTests
    {
        /// <summary>
        /// Builds the order cancellation telegram (type 42) shared by the send tests. Only the
        /// order and the pick note vary, which lets a test make the telegram pass or fail
        /// validation.
        /// </summary>
        private static CancellationRequestHeader Cancellation(string order, string picknote) =>
            new CancellationRequestHeader { Type = "42", Typename = "Ordreannullering", Created = DateTime.Now, Order = order, Picknote = picknote };

        /// <summary>
        /// apport TrySendApportMessage sends a valid telegram to the Apport interface of the
        /// environment's base URL.
        /// </summary>
        [Fact]
        public void TrySendApportMessage_PostsTheTelegramToTheEnvironmentsApport()
        {
            // The first 12 hex digits of a new GUID make the body search below match only this
            // run's telegram.
            string order = Guid.NewGuid().ToString("N").Substring(0, 12);

            bool sent = ApportService.CreateForEnvironment("Development").TrySendApportMessage(Cancellation(order, "WS0001"), out List<string> responses);

            Assert.True(sent);
            // On success the response list is expected to be empty, so it carries messages only
            // when something went wrong.
            Assert.Empty(responses);
            Assert.Contains(TelegramBodies(), body => body.Contains($"Order=\"{order}\""));
        }

        /// <summary>
        /// apport TrySendApportMessage with a purchase order telegram (T3) of the order type the
        /// purchase mappers write.
        /// </summary>
        [Fact]
        public void TrySendApportMessage_SendsAPurchaseOrderTelegram()
        {
            string order = "PO-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A purchase telegram with Ordertype "Indkøb", the order type the summary ties to the
            // purchase mappers, and one required detail line.
            var telegram = new Wms.ToApport.T3.GoodsReceptionInformationHeader { Type = "3", Typename = "IndkøbStamData", Created = DateTime.Now, Ordertype = "Indkøb", Order = order, Supplier = "V100", Suppliername = "Paper Mill", Deliverydate = DateTime.Today };
            telegram.Detail.Add(new Wms.ToApport.T3.GoodsReceptionInformationDetail { Orderitem = "10000", Material = "500600", Deliverydate = DateTime.Today, Qtyreq = 12 });

            // The joined responses are the assertion message, so a rejected telegram shows the
            // reasons it was refused.
            Assert.True(ApportService.CreateForEnvironment("Development").TrySendApportMessage(telegram, out List<string> responses), string.Join("; ", responses));
            Assert.Contains(TelegramBodies(), body => body.Contains($"Order=\"{order}\""));
        }

        [Fact]
        public void TrySendApportMessage_SendsNoInvalidTelegramAndReturnsItsErrors()
        {
            // The empty order and the 13-character pick note make this cancellation invalid. The
            // test then checks that it was never posted by searching every recorded body for that
            // pick note.
            bool sent = ApportService.CreateForEnvironment("Production").TrySendApportMessage(Cancellation("", "WS00000000001"), out List<string> responses);

            Assert.False(sent);
            // Exactly two errors are expected, and at least one of them must name Picknote.
            Assert.Equal(2, responses.Count);
            Assert.Contains(responses, r => r.Contains("Picknote"));
            Assert.DoesNotContain(TelegramBodies(), body => body.Contains("WS00000000001"));
        }

        /// <summary>
        /// An Apport that cannot be reached is reported as not sent, with the network error.
        /// </summary>
        [Fact]
        public void TrySendApportMessage_ReturnsTheErrorWhenApportCannotBeReached()
        {
            // Binding to port 0 lets the OS choose a free loopback port. Stopping the listener
            // straight away leaves nothing listening there, so the POST is refused at once rather
            // than waiting for a timeout.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Only the Development BaseUrl key is set in memory. The service is then built by its
            // constructor, with null as the first argument and this configuration, instead of by
            // CreateForEnvironment.
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { { "Wms:Apport:Development:BaseUrl", $"http://127.0.0.1:{port}/apport" } }).Build();

            bool sent = new ApportService(null, configuration, "Development").TrySendApportMessage(Cancellation("SO-1", "WS0001"), out List<string> responses);

            Assert.False(sent);
            // The network failure is returned as text in the responses with a false result, not
            // thrown to the caller.
            Assert.Contains(responses, r => r.Contains("Connection refused"));
        }

        /// <summary>
        /// apport HandleMessage posts each line of a loss and gain telegram (T5) as an item journal
        /// line of the HQ test company.
        /// </summary>
        [Fact]
        public void HandleMessage_PostsEveryLossGainLineToTheErp()
        {
            // A random prefix on the item numbers lets the filter over itemJournalLines below pick
            // out only the two lines written here.
            string item = Guid.NewGuid().ToString("N").Substring(0, 10);
            // The first detail counts 3 on CWH to CWH; the second moves -1.5 from CWH to Broken,
            // so both a fraction and a negative quantity must survive posting.
            string telegram = $@"<Header Type=""5"" Typename=""LossGain"" Created=""2026-12-13T10:00:00"" Difftype=""2"">
  <Detail Material=""{item}-A"" Transactiontype=""Count"" Qtyconf=""3"" Warehouse_from=""CWH"" Warehouse_to=""CWH"" />
  <Detail Material=""{item}-B"" Transactiontype=""Count"" Qtyconf=""-1.5"" Warehouse_from=""CWH"" Warehouse_to=""Broken"" />
</Header>";

            // The telegram type value is LoosGainPosting, spelled as the enum member stands.
            Assert.True(new FromApportHandler().HandleMessage(1, telegram, ApportTelegramType.LoosGainPosting));

            var lines = TestEnvironment.Records("itemJournalLines").Where(r => ((string)r["itemNo"]).StartsWith(item)).ToList();
            // The quantities are expected in telegram order: 3.0 and then -1.5.
            Assert.Equal(new[] { 3.0, -1.5 }, lines.Select(r => (double)r["quantity"]));
            // The same-warehouse line gets no new location code, while the line to Broken gets
            // TO_BROKEN.
            Assert.Equal(new[] { null, "TO_BROKEN" }, lines.Select(r => (string)r["newLocationCode"]));
        }

        /// <summary>
        /// The confirmed quantity of a material is shared out over its shipment lines in order;
        /// promotional (BOXMITEM) lines of the telegram confirm nothing.
        /// </summary>
        [Fact]
        public void SalesOrderInformationFromApport_SharesThePickedQuantityOverTheShipmentLines()
        {
            var telegram = new ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader { Order = "SO-7001", Picknote = "WS7001" };
            // The WS- detail confirms 5 of material 1001. The BOXMITEM- detail of the same
            // material confirms 1 that must not be counted.
            telegram.Detail.Add(new ValsaTor.Wms.FromApport.T4.SalesOrderInformationDetail { Recid = "WS-10000", Material = "1001", Qtyconf = 5 });
            telegram.Detail.Add(new ValsaTor.Wms.FromApport.T4.SalesOrderInformationDetail { Recid = "BOXMITEM-30000", Material = "1001", Qtyconf = 1 });
            // Two shipment lines of material 1001, with 3 and 4 outstanding, receive the confirmed
            // quantity in list order.
            var shipment = new BCWarehouseShipment
            {
                orderNo = "SO-7001",
                warehouseShipmentLines = new List<WarehouseShipmentLine>
                {
                    new WarehouseShipmentLine { id = "l1", material = "1001", qtyReq = 3, qtyOutstanding = 3 },
                    new WarehouseShipmentLine { id = "l2", material = "1001", qtyReq = 4, qtyOutstanding = 4 },
                },
            };

            var confirmed = ApportWarehouseShipmentMapper.FromApport(telegram, shipment);

            Assert.Equal(("SO-7001", "WS7001"), (confirmed.orderNo, confirmed.pickNote));
            // Tracing the split: the 5 confirmed fills l1 up to its 3 outstanding and leaves 2 for
            // l2. Had the BOXMITEM quantity of 1 been added, l2 would show 3.
            Assert.Equal(new[] { ("l1", 3.0), ("l2", 2.0) }, confirmed.warehouseShipmentLines.Select(l => (l.id, l.qtyConf)));
        }

        /// <summary>
        /// The priority rules see the segment the shipment telegram carries in its delivery route
        /// (a pickup with route Retail counts as B2B) and give the first matching rule's priority.
        /// </summary>
        [Fact]
        public void Priority_FollowsTheSegmentOfTheDeliveryRoute()
        {
            // The CCApportPrio collection holds two rules: Segment B2G gives priority 1, and
            // Segment B2B together with CountryCode DK gives priority 2.
            var rules = new List<RuleSetCollection<PrioOrder, PriorityBucket>>
            {
                new RuleSetCollection<PrioOrder, PriorityBucket>("CCApportPrio", new List<RuleSet<PrioOrder, PriorityBucket>>
                {
                    new RuleSet<PrioOrder, PriorityBucket>("B2G", new Dictionary<string, string[]> { { "Segment", new[] { "B2G" } } }, new PriorityBucket { Prio = 1 }),
                    new RuleSet<PrioOrder, PriorityBucket>("B2B DK", new Dictionary<string, string[]> { { "Segment", new[] { "B2B" } }, { "CountryCode", new[] { "DK" } } }, new PriorityBucket { Prio = 2 }),
                }),
            };
            // Builds a T4 header from the delivery type and route and converts it to a PrioOrder
            // for DK with the HQ client state. It then returns MapPriority's result, the matching
            // bucket's Prio as a string.
            string Priority(string deliveryType, string route)
            {
                var header = new ValsaTor.Wms.ToApport.T4.SalesOrderInformationHeader { Deliverytype = deliveryType, Deliveryroute = route, Customer = "C1" };
                object order = Private("DocumentToPrioOrder", header, "DK", Common.StaticVariables.CurrentHqClientState);
                return (string)Private("MapPriority", order, rules);
            }

            // A B2B route in DK matches only the second rule, giving "2".
            Assert.Equal("2", Priority("GLS_PARCEL", "B2B"));
            // A pickup (Afhenter) on route Retail also gives "2", so its segment must come out as
            // B2B.
            Assert.Equal("2", Priority("Afhenter", "Retail"));
        }

        /// <summary>
        /// A shipment without a delivery sub type is weighed by the max weight rules; the pallet
        /// sub type gets no weight limit.
        /// </summary>
        [Fact]
        public void MaxWeight_IsTakenFromTheRulesUnlessTheSubTypeIsExcluded()
        {
            // A single rule gives every DK order a maximum weight of 25.
            var rules = new List<RuleSetCollection<PrioOrder, MaxWeightBucket>>
            {
                new RuleSetCollection<PrioOrder, MaxWeightBucket>("CCMaxWeight", new List<RuleSet<PrioOrder, MaxWeightBucket>>
                {
                    new RuleSet<PrioOrder, MaxWeightBucket>("DK", new Dictionary<string, string[]> { { "CountryCode", new[] { "DK" } } }, new MaxWeightBucket { MaxWeight = 25 }),
                }),
            };
            var header = new ValsaTor.Wms.ToApport.T4.SalesOrderInformationHeader { Deliverytype = "GLS_PARCEL", Deliveryroute = "B2C", Customer = "C1" };
            object order = Private("DocumentToPrioOrder", header, "DK", Common.StaticVariables.CurrentHqClientState);

            // With a null sub type the DK rule applies and yields "25"; with the Pallet sub type
            // the result is an empty string, meaning no limit.
            Assert.Equal("25", Private("MapWeight", order, rules, null));
            Assert.Equal("", Private("MapWeight", order, rules, "Pallet"));
        }

        /// <summary>
        /// Looks up a non-public static method of ApportWarehouseShipmentMapper by name and invokes
        /// it. If a name is overloaded, GetMethod throws AmbiguousMatchException, and any exception
        /// the method throws arrives wrapped in TargetInvocationException.
        /// </summary>
        private static object Private(string method, params object[] args) =>
            typeof(ApportWarehouseShipmentMapper).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, args);

        /// <summary>
        /// A received line booked to another warehouse (a deviation) is also booked on a normal
        /// (CWH) line of its order item, which is added when the telegram has none.
        /// </summary>
        [Fact]
        public void GoodsReceptionFromApport_MirrorsADeviationOntoANormalLine()
        {
            // Order item 10000 receives 4 into CWH and 1 into Broken; order item 20000 receives
            // only 2 into Missing.
            var header = new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationHeader { Order = "TO5001", Employee = "E1" };
            header.Detail.Add(new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationDetail { Orderitem = "10000", Material = "1001", Qtyconf = 4, WarehouseTo = "CWH" });
            header.Detail.Add(new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationDetail { Orderitem = "10000", Material = "1001", Qtyconf = 1, WarehouseTo = "Broken" });
            header.Detail.Add(new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationDetail { Orderitem = "20000", Material = "1002", Qtyconf = 2, WarehouseTo = "Missing" });

            var receipt = ApportPurchaseOrderMapper.FromApport(header, out bool containsDeviations);

            Assert.True(containsDeviations);
            Assert.Equal("E1", receipt.warehouseEmployee);
            // Tracing the mirroring: item 10000's CWH line grows from 4 to 5 because its Broken
            // deviation of 1 is added to it. Item 20000 has no CWH line, so a new one with the
            // deviation's 2 is appended after its TO_MISSING line. The warehouse names become the
            // return reason codes TO_BROKEN and TO_MISSING.
            Assert.Equal(new[] { ("1001", "CWH", 5.0), ("1001", "TO_BROKEN", 1.0), ("1002", "TO_MISSING", 2.0), ("1002", "CWH", 2.0) },
                receipt.warehouseReceiptLinesTra.Select(l => (l.material, l.returnReasonCode, l.qtyReq)));
        }

        /// <summary>
        /// Fetches every telegram recorded so far as a JSON array and yields the body of each;
        /// .Result blocks until the request completes.
        /// </summary>
        private static IEnumerable<string> TelegramBodies() =>
            Newtonsoft.Json.Linq.JArray.Parse(TestEnvironment.StandIn.GetStringAsync("/_standin/telegrams").Result).Select(t => (string)t["body"]);
    }
}
