/*
 * Drops one well-formed and one truncated type 4 telegram into a new folder under FromApport, runs
 * the broker's file processing once, and then checks where each file ended up and that the metrics
 * log has a type 4 entry.
 */
using ValsaTor.Wms;
using Xunit;

namespace ValsaTor.Tests
{
    public class WmsTests
    {
        [Fact]
        public async Task ProcessFilesAsync_FilesTelegramsAndCountsT4()
        {
            // A GUID-named folder keeps this run's telegrams apart from those of any other run.
            string folder = Path.Combine(AppContext.BaseDirectory, "FromApport", Guid.NewGuid().ToString("N"));
            // A processed folder from an earlier run stays where it is.
            Directory.CreateDirectory(Path.Combine(folder, "processed"));
            File.WriteAllText(Path.Combine(folder, "t4_ok.xml"), "<Header Type=\"4\" Typename=\"Shipment\" Created=\"2026-12-01T10:00:00\" Order=\"1101-01\"/>");
            // The attribute value is cut off, so this file is not well-formed XML.
            File.WriteAllText(Path.Combine(folder, "t4_broken.xml"), "<Header Type=\"4\" Order=");

            await new WmsBrokerFromApport().ProcessFilesAsync();

            Assert.True(File.Exists(Path.Combine(folder, "processed", "t4_ok.xml")));
            // The broken telegram should land in error, with a .txt file of the same name beside
            // it.
            Assert.True(File.Exists(Path.Combine(folder, "error", "t4_broken.xml")));
            Assert.True(File.Exists(Path.Combine(folder, "error", "t4_broken.xml.txt")));
            string metrics = File.ReadAllText(Path.Combine(System.Configuration.ConfigurationManager.AppSettings["WmsMetricsLogDirectory"], "WmsMetrics.txt"));
            Assert.Contains("4 - ApportPurchaseOrderReceivedMapper - ", metrics);
        }
    }
}
