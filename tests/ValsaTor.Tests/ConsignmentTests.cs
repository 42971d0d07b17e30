using System.Configuration;
using System.Reflection;
using LanriNia.Services;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment;
using ValsaTor.Consignment.Models;
using ValsaTor.Consignment.Models.LabelBroker;
using ValsaTor.Consignment.Models.LabelBroker.Enums;
using ValsaTor.Consignment.Models.Shipmondo;
using ValsaTor.Consignment.Providors;
using ValsaTor.Exceptions;
using Xunit;

namespace ValsaTor.Tests
{
    public class ConsignmentTests
    {
        /// <summary>One warehouse label CSV row (75 columns, by position) in a new file.</summary>
        private static string CsvRow(string orderNumber, string weight)
        {
            var cols = new string[75];
            (cols[0], cols[1], cols[3], cols[5], cols[6], cols[10], cols[11]) = (orderNumber, "Anna Jensen", "Main St 1", "2000", "Frederiksberg", "DK", "+4511223344");
            (cols[18], cols[21], cols[22], cols[44], cols[52]) = ("P01", weight, "0.02", "1/2", "K7");
            (cols[66], cols[68], cols[70], cols[71], cols[72]) = ("Shop A/S", "Depot 1", "5000", "Odense", "DK");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllText(path, string.Join(";", cols));
            return path;
        }

        private static string TempFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// CON-5: the program picks the provider named in the provider data; Lasernet writes the
        /// pickup label XML for the CSV row's printer into the label folder.
        /// </summary>
        [Fact]
        public async Task ProcessConsignment_LasernetWritesThePickupLabelToTheLabelFolder()
        {
            string order = "PU" + Random.Shared.Next(100000, 999999);
            string[] args =
            {
                CsvRow(order, "2.500"),
                TempFile("<Header Type=\"48\" Typename=\"BoxNumberShipped\" Created=\"2026-12-01T10:00:00\" Boxid=\"B1\"/>"),
                TempFile("{\"deliverySubType\":\"PICKUPSHOP\",\"salesEntityShipToContact\":\"Bo Holm\"}"),
                TempFile("{\"Provider\":\"Lasernet\",\"LasernetDocumentType\":\"PickupLabel\"}"),
            };

            await (Task)typeof(Program).GetMethod("ProcessConsignment", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });

            string label = Directory.GetFiles(ConfigurationManager.AppSettings["LasernetLabelFolder"], "PickupLabel_*.xml")
                .Select(File.ReadAllText).Single(x => x.Contains(order));
            Assert.Contains("<Print>Zebra-Pack-01</Print>", label);
            Assert.Contains("<Attention>Bo Holm</Attention>", label);
            Assert.Contains("<BoxNumber>1/2</BoxNumber>", label);
            Assert.Contains("<CalculatedPickupType>SK</CalculatedPickupType>", label);
        }

        /// <summary>
        /// CON-4: a Shipmondo shipment is built from the CSV row and booked (the stand-in keeps it)
        /// before the shipment row is written to SQL Server, which is absent here. The CSV weight
        /// is in kilograms and goes out in grams.
        /// </summary>
        [Fact]
        public void ProcessConsignment_ShipmondoBooksTheShipmentFromTheCsvRow()
        {
            string order = "SM" + Random.Shared.Next(100000, 999999);
            var cache = new MemoryCacheService();
            cache.InsertValue("gls_GLSDK_SD_DK_DK", new ShipmondoShipmentSettings
            {
                CarrierCode = "gls", ProductCode = "GLSDK_SD", RequiredFields = new List<string> { "receiver" }, RequiredParcelFields = new List<string>(),
                RequiredServices = new List<ShipmondoShipmentSettingsRequiredService>(), OptionalServices = new List<ShipmondoShipmentSettingsOptionalService>(),
            }, 60);
            var provider = new ShipmondoConsignmentProvider(cache).EnableCaching();
            var csvData = (CsvData)typeof(Program).GetMethod("ReadCsvData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { CsvRow(order, "2.5") });

            Assert.ThrowsAny<Exception>(() => provider.ProcessConsignment(csvData, null, null, new ConsignmentProviderData("gls", "GLSDK_SD")).GetAwaiter().GetResult());

            var booked = TestEnvironment.Records("shipmondo/shipments").Single(r => (string)r["reference"] == order);
            Assert.Equal("GLSDK_SD", (string)booked["product_code"]);
            Assert.Equal("Anna Jensen", (string)booked["receiver"]["name"]);
            Assert.Equal("Shop A/S", (string)booked["sender"]["name"]);
            Assert.Equal(2500, (int)booked["parcels"][0]["weight"]);
            Assert.Equal("Zebra-Pack-01", (string)booked["print_at"]["printer_name"]);
        }

        /// <summary>
        /// CON-7 and CON-8: a booked shipment's label is reprinted on the named printer and
        /// retrieved as a PDF.
        /// </summary>
        [Fact]
        public async Task ReprintAndRetrieveLabel_OfABookedShipment()
        {
            var response = await TestEnvironment.StandIn.PostAsync("/shipmondo/shipments", new StringContent("{\"product_code\":\"GLSDK_SD\",\"receiver\":{\"name\":\"Anna Jensen\"}}"));
            int id = (int)Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync())["id"];
            var provider = new ShipmondoConsignmentProvider(new MemoryCacheService());

            Assert.True(provider.ReprintLabel(id, "Zebra-Pack-07"));
            Assert.Contains(TestEnvironment.Records("shipmondo/print_jobs"), r => (int)r["document_id"] == id && (string)r["printer_name"] == "Zebra-Pack-07");
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(provider.RetrieveLabel(id), 0, 4));
            Assert.Throws<ConsignmentErrorException>(() => provider.RetrieveLabel(id + 100000));
        }

        /// <summary>
        /// CON-3's rules (the rulesets themselves come from PostgreSQL and the shipment from SQL
        /// Server): conditions on the CSV row and the ERP shipment gate the actions, which set,
        /// or remap a CSV field.
        /// </summary>
        [Fact]
        public void Ruleset_ActionsRunOnlyWhenEveryConditionHolds()
        {
            var handler = (RulesetHandler)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(RulesetHandler));
            void Set(string name, object value) => typeof(RulesetHandler).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(handler, value);
            var csvProperties = typeof(CsvData).GetProperties().ToList();
            Set("csvDataProperties", csvProperties);
            Set("warehouseShipmentProperties", typeof(BCWarehouseShipment).GetProperties().ToList());
            var shipment = new BCWarehouseShipment { deliverySubType = "PICKUPSHOP", address1 = "Shop Street 9" };
            var ruleset = new ConsignmentRuleset
            {
                Name = "Shop pickup",
                Conditions = new List<ConsignmentRulesetCondition>
                {
                    new ConsignmentRulesetCondition { Source = ConsignmentRulesetConditionSource.BC, SourceField = "deliverySubType", Comparator = ConsignmentRulesetConditionComparator.Equals, ComparatorValue = "PICKUPSHOP" },
                    new ConsignmentRulesetCondition { Source = ConsignmentRulesetConditionSource.WMS, SourceField = "Weight", Comparator = ConsignmentRulesetConditionComparator.LessThan, ComparatorValue = "5" },
                },
                Actions = new List<ConsignmentRulesetAction>
                {
                    new ConsignmentRulesetAction { ActionType = ConsignmentRulesetActionType.Set, SourceField = "CarrierCode", ActionValue = "SHOP" },
                    new ConsignmentRulesetAction { ActionType = ConsignmentRulesetActionType.Remap, SourceField = "Street", ActionValue = "address1" },
                },
            };
            CsvData Run(string weight)
            {
                var csv = new CsvData { Weight = weight, CarrierCode = "GLS", Street = "Main St 1" };
                Set("WorkingDocument", csv);
                return (CsvData)typeof(RulesetHandler).GetMethod("ProcessRuleset", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { ruleset, csvProperties, shipment, typeof(BCWarehouseShipment).GetProperties().ToList() });
            }

            var changed = Run("2.5");
            Assert.Equal(("SHOP", "Shop Street 9"), (changed.CarrierCode, changed.Street));
            var unchanged = Run("7.5");
            Assert.Equal(("GLS", "Main St 1"), (unchanged.CarrierCode, unchanged.Street));
        }
    }
}
