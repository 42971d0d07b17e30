using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using ValsaTor.Eventing;
using ValsaTor.Inventory;
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.Common;
using ValsaTor.Wms.Models.BC;
using Newtonsoft.Json;
using Xunit;

namespace ValsaTor.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// inventory DoAvailabilitySync: each changed SKU is published once, trimmed and in a
        /// stable order, to the fanout exchange of the availability event, correlated by the run.
        /// </summary>
        [Fact]
        public void AvailabilityChanges_ArePublishedOncePerSkuWithTheRunAsCorrelation()
        {
            var sent = new List<RabbitMqPublishEnvelope>();
            Func<WolverineRabbitMqEventingBroker> factory = () => new WolverineRabbitMqEventingBroker((envelope, token) => { sent.Add(envelope); return Task.CompletedTask; });
            var broker = (InventoryBroker)typeof(InventoryBroker).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(Func<WolverineRabbitMqEventingBroker>) }).Invoke(new object[] { factory });
            Guid run = Guid.NewGuid();

            typeof(InventoryBroker).GetMethod("PublishAvailabilityChangedEvents", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(broker, new object[] { new[] { " b-2", "A-1", "a-1", "", "B-2" }, run, new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc) });

            Assert.Equal(new[] { "A-1", "b-2" }, sent.Select(e => (string)JObject.Parse(Encoding.UTF8.GetString(e.Body))["Sku"]));
            Assert.All(sent, e => Assert.Equal(("LorraBex.Events.BcItemAvailabilityChanged", "fanout", run.ToString()), (e.Exchange, e.ExchangeType, e.BasicProperties.CorrelationId)));
        }

        private static string Unique() => "INV-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private static void Seed(string api, string collection, params object[] records)
        {
            var conn = new BcConnect(StaticVariables.CurrentHqClientState);
            foreach (object record in records)
            {
                var body = new StringContent(JsonConvert.SerializeObject(record), Encoding.UTF8, "application/json");
                Assert.True(conn.Post($"/api/pritelin/{api}/v1.0/companies({conn.GetCompanyGuid()})/{collection}", new List<string[]>(), "json", body).IsSuccessStatusCode);
            }
        }

        /// <summary>
        /// inventory DoAvialableToPromiseSync: an item's available-to-promise date is asked
        /// for one unit at the CWH location of the HQ company.
        /// </summary>
        [Fact]
        public void AvailableToPromise_IsAskedForOneUnitAtCwh()
        {
            string item = Unique();

            var answer = new InventoryFactory(StaticVariables.CurrentHqClientState).GetAvailableToPromiseByItemnumber(item);

            Assert.Equal(item, answer.itemNo);
            var request = TestEnvironment.Records("itemAvailability").Single(r => (string)r["ItemNo"] == item);
            Assert.Equal(("CWH", 1), ((string)request["Location"], (int)request["Qty"]));
        }

        /// <summary>
        /// inventory DoCapableToPromiseSync: the capable-to-promise dates are read per item
        /// from the HQ company.
        /// </summary>
        [Fact]
        public void CapableToPromise_IsReadPerItem()
        {
            string item = Unique();
            Seed("ctp", "ctpItems", new { itemNo = item, ctpDate = "2027-01-15T00:00:00Z" });

            var ctp = new InventoryFactory(StaticVariables.CurrentHqClientState).GetCapableToPromiseCollection().value.Single(v => v.itemNo == item);

            Assert.Equal(new DateTime(2027, 1, 15), ctp.ctpDate.Date);
        }

        /// <summary>
        /// inventory DoSyncFromWmsView: an adjustment journal is posted to the HQ company's
        /// item journal lines as given, and kept on the answer for the log.
        /// </summary>
        [Fact]
        public void UpdateItemJournal_PostsTheJournalAndKeepsIt()
        {
            string item = Unique();
            var journal = new BCItemJournal { diffType = 1, itemNo = item, info = "BC-Apport adjustment", locationCode = "Quarantine", newLocationCode = "Quarantine", postingDate = "2026-12-13", quantity = -3.5 };

            var response = new ItemFactory(StaticVariables.CurrentHqClientState).UpdateItemJournal(journal);

            Assert.True(response.IsSuccessStatusCode);
            Assert.Equal(item, (string)JObject.Parse(response.Payload)["itemNo"]);
            var line = TestEnvironment.Records("itemJournalLines").Single(r => (string)r["itemNo"] == item);
            Assert.Equal(("Quarantine", -3.5, "2026-12-13", 1), ((string)line["locationCode"], (double)line["quantity"], (string)line["postingDate"], (int)line["diffType"]));
        }

        /// <summary>
        /// inventory SyncBCInventoryToDatahub: the inventory of each location is read by its
        /// location code, so CWH and the broken stock stay apart, and every page of it is read
        /// (the stand-in pages by two; the HQ company's next links must lead back to its environment).
        /// </summary>
        [Fact]
        public void AgrInventory_IsReadPerLocation()
        {
            string item = Unique();
            Seed("agr", "agrSimpleItemsInventory", new { itemNo = Unique(), locationCode = "TO_BROKEN", inventory = 1.0 }, new { itemNo = Unique(), locationCode = "TO_BROKEN", inventory = 1.0 },
                new { itemNo = item, locationCode = "CWH", inventory = 12.0 }, new { itemNo = item, locationCode = "TO_BROKEN", inventory = 2.0 });

            var broken = new InventoryFactory(StaticVariables.CurrentHqClientState).GetFullListOfInventoryFromAgrEndpoint("TO_BROKEN").value.Where(i => i.itemNo == item);

            Assert.Equal(2.0, Assert.Single(broken).inventory);
        }
    }
}
