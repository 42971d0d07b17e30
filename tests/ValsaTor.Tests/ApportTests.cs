using System.Configuration;
using CCUtilities.Models.Eventing.Apport;
using ValsaTor.Wms.ToApport.T42;
using ValsaTor.Wms_v2;
using ValsaTor.Wms_v2.Mappers;
using Xunit;

namespace ValsaTor.Tests
{
    public class ApportTests
    {
        /// <summary>
        /// The Apport base URLs of the app settings point at this run's stand-in.
        /// </summary>
        static ApportTests()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (string environment in new[] { "Development", "Production" })
            {
                config.AppSettings.Settings[$"Wms:Apport:{environment}:BaseUrl"].Value = TestEnvironment.StandInUrl + "/apport";
            }
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        private static CancellationRequestHeader Cancellation(string order, string picknote) =>
            new CancellationRequestHeader { Type = "42", Typename = "Ordreannullering", Created = DateTime.Now, Order = order, Picknote = picknote };

        /// <summary>
        /// APP-2 sends a valid telegram to the Apport interface of the environment's base URL.
        /// </summary>
        [Fact]
        public void TrySendApportMessage_PostsTheTelegramToTheEnvironmentsApport()
        {
            string order = Guid.NewGuid().ToString("N").Substring(0, 12);

            bool sent = ApportService.CreateForEnvironment("Development").TrySendApportMessage(Cancellation(order, "WS0001"), out List<string> responses);

            Assert.True(sent);
            Assert.Empty(responses);
            Assert.Contains(TelegramBodies(), body => body.Contains($"Order=\"{order}\""));
        }

        [Fact]
        public void TrySendApportMessage_SendsNoInvalidTelegramAndReturnsItsErrors()
        {
            bool sent = ApportService.CreateForEnvironment("Production").TrySendApportMessage(Cancellation("", "WS00000000001"), out List<string> responses);

            Assert.False(sent);
            Assert.Equal(2, responses.Count);
            Assert.Contains(responses, r => r.Contains("Picknote"));
            Assert.DoesNotContain(TelegramBodies(), body => body.Contains("WS00000000001"));
        }

        /// <summary>
        /// A received line booked to another warehouse (a deviation) is also booked on a normal
        /// (CWH) line of its order item, which is added when the telegram has none.
        /// </summary>
        [Fact]
        public void GoodsReceptionFromApport_MirrorsADeviationOntoANormalLine()
        {
            var header = new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationHeader { Order = "TO5001", Employee = "E1" };
            header.Detail.Add(new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationDetail { Orderitem = "10000", Material = "1001", Qtyconf = 4, WarehouseTo = "CWH" });
            header.Detail.Add(new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationDetail { Orderitem = "10000", Material = "1001", Qtyconf = 1, WarehouseTo = "Broken" });
            header.Detail.Add(new ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationDetail { Orderitem = "20000", Material = "1002", Qtyconf = 2, WarehouseTo = "Missing" });

            var receipt = ApportPurchaseOrderMapper.FromApport(header, out bool containsDeviations);

            Assert.True(containsDeviations);
            Assert.Equal("E1", receipt.warehouseEmployee);
            Assert.Equal(new[] { ("1001", "CWH", 5.0), ("1001", "TO_BROKEN", 1.0), ("1002", "TO_MISSING", 2.0), ("1002", "CWH", 2.0) },
                receipt.warehouseReceiptLinesTra.Select(l => (l.material, l.returnReasonCode, l.qtyReq)));
        }

        private static IEnumerable<string> TelegramBodies() =>
            Newtonsoft.Json.Linq.JArray.Parse(TestEnvironment.StandIn.GetStringAsync("/_standin/telegrams").Result).Select(t => (string)t["body"]);
    }
}
