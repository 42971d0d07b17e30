using System.Configuration;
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
        /// Every line of a loss and gain telegram becomes an item journal line, not only the first.
        /// </summary>
        [Fact]
        public void LossGainFromApport_MapsEveryLine()
        {
            var header = new ValsaTor.Wms.FromApport.T5.LossGainPostingsHeader { Difftype = "2" };
            header.Detail.Add(new ValsaTor.Wms.FromApport.T5.LossGainPostingsDetail { Material = "A1", Qtyconf = 3, WarehouseFrom = "CWH", WarehouseTo = "CWH" });
            header.Detail.Add(new ValsaTor.Wms.FromApport.T5.LossGainPostingsDetail { Material = "B2", Qtyconf = -1.5m, WarehouseFrom = "CWH", WarehouseTo = "CWH" });

            var lines = ApportLossGainPostingMapper.FromApport(header);

            Assert.Equal(new[] { "A1", "B2" }, lines.Select(l => l.itemNo));
            Assert.Equal(new[] { 3, -1.5 }, lines.Select(l => l.quantity));
            Assert.All(lines, l => Assert.Equal(2, l.diffType));
        }

        private static IEnumerable<string> TelegramBodies() =>
            Newtonsoft.Json.Linq.JArray.Parse(TestEnvironment.StandIn.GetStringAsync("/_standin/telegrams").Result).Select(t => (string)t["body"]);
    }
}
