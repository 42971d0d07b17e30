/*
 * Drives the consignment program's paths against the StandIn services and reads back what they
 * produced. Private Program and RulesetHandler members are reached by reflection, and CSV rows and
 * other inputs are written as temporary files. Results are read from the configured label folder
 * or from the stored records through TestEnvironment. Each test gives its order number, reference,
 * code or id a random or new value, so Single finds only its own record among those left in the
 * shared stores and folder. Paths that go on to write to SQL Server, which is absent, are expected
 * to fail, and the tests check what was booked before that step.
 */
using System.Configuration;
using System.Reflection;
using System.Text;
using LanriNia.Services;
using Newtonsoft.Json;
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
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
            // Columns left unset stay null, which string.Join writes as empty fields, so the row
            // always has 75 fields and 74 semicolons. The weight is column 21, and the box number
            // 1/2 in column 44 is what the Lasernet test expects back as BoxNumber.
            var cols = new string[75];
            (cols[0], cols[1], cols[3], cols[5], cols[6], cols[10], cols[11]) = (orderNumber, "Anna Jensen", "Main St 1", "2000", "Frederiksberg", "DK", "+4511223344");
            (cols[18], cols[21], cols[22], cols[44], cols[52]) = ("P01", weight, "0.02", "1/2", "K7");
            (cols[66], cols[68], cols[70], cols[71], cols[72]) = ("Shop A/S", "Depot 1", "5000", "Odense", "DK");
            // A new GUID per file keeps tests that run at the same time from writing over each
            // other's input.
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
        /// consignment ProcessConsignment: the program picks the provider named in the provider
        /// data; Lasernet writes the pickup label XML for the CSV row's printer into the label
        /// folder.
        /// </summary>
        [Fact]
        public async Task ProcessConsignment_LasernetWritesThePickupLabelToTheLabelFolder()
        {
            // The random order number lets the search below pick this run's label among
            // PickupLabel files already in the shared label folder.
            string order = "PU" + Random.Shared.Next(100000, 999999);
            // The four files are passed in this order: the label CSV row, a box-shipped header, a
            // shipment JSON whose contact Bo Holm is expected as the label's Attention, and the
            // provider data that names Lasernet.
            string[] args =
            {
                CsvRow(order, "2.500"),
                TempFile("<Header Type=\"48\" Typename=\"BoxNumberShipped\" Created=\"2026-12-01T10:00:00\" Boxid=\"B1\"/>"),
                TempFile("{\"deliverySubType\":\"PICKUPSHOP\",\"salesEntityShipToContact\":\"Bo Holm\"}"),
                TempFile("{\"Provider\":\"Lasernet\",\"LasernetDocumentType\":\"PickupLabel\"}"),
            };

            // The string array is wrapped in an object array so that Invoke passes it as the one
            // args parameter. If it were passed bare, Invoke would read its four strings as four
            // separate arguments.
            await (Task)typeof(Program).GetMethod("ProcessConsignment", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });

            // Single fails when no file, or more than one file, holds this order number.
            string label = Directory.GetFiles(ConfigurationManager.AppSettings["LasernetLabelFolder"], "PickupLabel_*.xml")
                .Select(File.ReadAllText).Single(x => x.Contains(order));
            Assert.Contains("<Print>Zebra-Pack-01</Print>", label);
            Assert.Contains("<Attention>Bo Holm</Attention>", label);
            Assert.Contains("<BoxNumber>1/2</BoxNumber>", label);
            Assert.Contains("<CalculatedPickupType>SK</CalculatedPickupType>", label);
        }

        /// <summary>
        /// consignment ProcessConsignment: a Shipmondo shipment is built from the CSV row and
        /// booked (the stand-in keeps it) before the shipment row is written to SQL Server, which
        /// is absent here. The CSV weight is in kilograms and goes out in grams.
        /// </summary>
        [Fact]
        public void ProcessConsignment_ShipmondoBooksTheShipmentFromTheCsvRow()
        {
            string order = "SM" + Random.Shared.Next(100000, 999999);
            var cache = new MemoryCacheService();
            // Seeding the cache gives the provider ready settings for carrier gls and product
            // GLSDK_SD, with DK twice, the country this CSV row has for both receiver and sender.
            // Only receiver is required, and no services or parcel fields are.
            cache.InsertValue("gls_GLSDK_SD_DK_DK", new ShipmondoShipmentSettings
            {
                CarrierCode = "gls", ProductCode = "GLSDK_SD", RequiredFields = new List<string> { "receiver" }, RequiredParcelFields = new List<string>(),
                RequiredServices = new List<ShipmondoShipmentSettingsRequiredService>(), OptionalServices = new List<ShipmondoShipmentSettingsOptionalService>(),
            }, 60);
            var provider = new ShipmondoConsignmentProvider(cache).EnableCaching();
            // The row is read through the program's own private CSV reader, so its 75 positions
            // become CsvData just as they do for ProcessConsignment.
            var csvData = (CsvData)typeof(Program).GetMethod("ReadCsvData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { CsvRow(order, "2.5") });

            // GetAwaiter().GetResult() rethrows the task's own exception rather than an
            // AggregateException, and ThrowsAny accepts any exception type the missing database
            // raises.
            Assert.ThrowsAny<Exception>(() => provider.ProcessConsignment(csvData, null, null, new ConsignmentProviderData("gls", "GLSDK_SD")).GetAwaiter().GetResult());

            var booked = TestEnvironment.Records("shipmondo/shipments").Single(r => (string)r["reference"] == order);
            Assert.Equal("GLSDK_SD", (string)booked["product_code"]);
            Assert.Equal("Anna Jensen", (string)booked["receiver"]["name"]);
            Assert.Equal("Shop A/S", (string)booked["sender"]["name"]);
            // The CSV weight 2.5 kilograms is expected as 2500 grams on the first parcel.
            Assert.Equal(2500, (int)booked["parcels"][0]["weight"]);
            // The CSV row carries no printer name, yet the same row gives the same printer that
            // the Lasernet test expects.
            Assert.Equal("Zebra-Pack-01", (string)booked["print_at"]["printer_name"]);
        }

        /// <summary>
        /// consignment ReprintLabel and consignment RetrieveLabel: a booked shipment's label is
        /// reprinted on the named printer and retrieved as a PDF.
        /// </summary>
        [Fact]
        public async Task ReprintAndRetrieveLabel_OfABookedShipment()
        {
            // The shipment is created straight on the StandIn server, which answers with the
            // stored record and its new integer id.
            var response = await TestEnvironment.StandIn.PostAsync("/shipmondo/shipments", new StringContent("{\"product_code\":\"GLSDK_SD\",\"receiver\":{\"name\":\"Anna Jensen\"}}"));
            int id = (int)Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync())["id"];
            var provider = new ShipmondoConsignmentProvider(new MemoryCacheService());

            // A reprint is expected to post a print job naming this shipment and the printer, and
            // the StandIn server keeps it under shipmondo/print_jobs.
            Assert.True(provider.ReprintLabel(id, "Zebra-Pack-07"));
            Assert.Contains(TestEnvironment.Records("shipmondo/print_jobs"), r => (int)r["document_id"] == id && (string)r["printer_name"] == "Zebra-Pack-07");
            // The shipment was posted without labels or label_format, so the StandIn server builds
            // a PDF unless the request asks for a ZPL format, and a PDF's bytes start with %PDF.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(provider.RetrieveLabel(id), 0, 4));
            // An id 100000 above a fresh one matches no stored shipment, so the server answers
            // 404, and RetrieveLabel must turn that into a ConsignmentErrorException.
            Assert.Throws<ConsignmentErrorException>(() => provider.RetrieveLabel(id + 100000));
        }

        /// <summary>
        /// consignment CreateConsolidation: the consolidated shipment is booked at Shipmondo as
        /// given; each returned parcel's consolidation reference is then looked up in SQL Server
        /// (absent here), which ends the job with that lookup's error document.
        /// </summary>
        [Fact]
        public void CreateConsolidation_BooksTheShipmentBeforeLinkingItsParcels()
        {
            string reference = "CONS" + Random.Shared.Next(100000, 999999);
            var shipment = new Shipment
            {
                product_code = "GLSDK_PAL", reference = reference, receiver = new ShipmentReceiver { name = "Depot 1" },
                parcels = new List<ShipmentParcel> { new ShipmentParcel { weight = 120000, internal_reference = reference + "-A" }, new ShipmentParcel { weight = 80000, internal_reference = reference + "-B" } },
            };

            var error = Assert.Throws<ConsignmentErrorException>(() => new ShipmondoConsignmentProvider(new MemoryCacheService())
                .CreateConsolidation(shipment, new ShipmondoShipmentSettings { CarrierCode = "gls", ProductCode = "GLSDK_PAL" }));

            // The error source names the consolidation-reference lookup, which shows that the
            // booking itself went through and the job failed at the later step.
            Assert.Equal("Shipmondo GetShipmentIdsByConsolidationReferences", error.ErrorDocument.ErrorSource);
            var booked = TestEnvironment.Records("shipmondo/shipments").Single(r => (string)r["reference"] == reference);
            Assert.Equal("GLSDK_PAL", (string)booked["product_code"]);
            // The parcels keep their order and internal references, and the weight 120000 is
            // stored as given, with no conversion.
            Assert.Equal(new[] { reference + "-A", reference + "-B" }, booked["parcels"].Select(p => (string)p["internal_reference"]));
            Assert.Equal(120000, (int)booked["parcels"][0]["weight"]);
        }

        /// <summary>
        /// consignment TryImportCarrierSetup reads Shipmondo's carrier setup report once it is
        /// completed (every country combination is then written to SQL Server, absent here).
        /// </summary>
        [Fact]
        public async Task TryGetCarrierSetupReport_ReadsTheCompletedReport()
        {
            // A random carrier code keeps Single from matching setups that other tests or earlier
            // runs posted to the same store.
            string code = "carrier" + Random.Shared.Next(100000, 999999);
            var setup = new
            {
                code, name = "GLS",
                products = new[] { new { code = "GLSDK_SD", name = "Parcel", service_point_product = true, country_combinations = new[] { new
                {
                    sender_country_code = "DK", receiver_country_code = "SE", own_agreement_available = true, customs_declaration_required = false,
                    required_fields = new[] { "receiver" }, required_services = new[] { new { code = "EMAIL_NT" } },
                    available_services = new[] { new { code = "EMAIL_NT", name = "E-mail notification", required_fields = new[] { "email" } } },
                    package_types = new[] { new { code = "PC", description = "Parcel" } },
                } } } },
            };
            // Each posted setup is added to the list that the report endpoint returns.
            Assert.True((await TestEnvironment.StandIn.PostAsync("/shipmondo/carrier_setups", new StringContent(JsonConvert.SerializeObject(setup)))).IsSuccessStatusCode);

            // The StandIn server always reports the setup as COMPLETED, with a report URL on its
            // own host, so the report is read at once.
            Assert.True(new ShipmondoRequestWrapper().TryGetCarrierSetupReport(out var setups));

            var product = setups.Single(s => s.Code == code).Products.Single();
            Assert.True(product.ServicePointProduct);
            var combination = product.CountryCombinations.Single();
            Assert.Equal(("DK", "SE", true), (combination.SenderCountryCode, combination.ReceiverCountryCode, combination.OwnAgreementAvailable));
            // Each snake_case field of the posted setup is expected to arrive on its PascalCase
            // property, for example the service's required_fields as RequiredFields.
            Assert.Equal(("EMAIL_NT", "email", "EMAIL_NT", "PC"), (combination.AvailableServices[0].Code, combination.AvailableServices[0].RequiredFields[0], combination.RequiredServices[0].Code, combination.PackageTypes[0].Code));
        }

        /// <summary>
        /// lasernet RetrieveTranslations reads the HQ company's translation sources (an empty
        /// client state) with their targets expanded, before writing them to SQL Server (absent
        /// here).
        /// </summary>
        [Fact]
        public void RetrieveTranslations_ReadsTheSourcesWithTheirTargets()
        {
            var conn = new BcConnect(Common.StaticVariables.CurrentHqClientState);
            // A fresh GUID as the source id lets Single find this source among all the company's
            // translation sources.
            string id = Guid.NewGuid().ToString();
            var source = new { id, description = "Track and trace mail", sourceText = "Track your parcel", translationTargets = new[] { new { sourceSystemId = id, languageCode = "DAN", targetText = "Følg din pakke" } } };
            var body = new StringContent(JsonConvert.SerializeObject(source), Encoding.UTF8, "application/json");
            Assert.True(conn.Post($"/api/pritelin/lasernet/v1.0/companies({conn.GetCompanyGuid()})/translationSources", new List<string[]>(), "json", body).IsSuccessStatusCode);

            var read = new LasernetFactory("").RetrieveTranslations().value.Single(s => s.id == id);

            Assert.Equal("Track your parcel", read.sourceText);
            var target = read.translationTargets.Single();
            Assert.Equal((id, "DAN", "Følg din pakke"), (target.sourceSystemId, target.languageCode, target.targetText));
        }

        /// <summary>
        /// The rules of consignment TryProcessCsvData (the rulesets themselves come from PostgreSQL
        /// and the shipment from SQL Server): conditions on the CSV row and the ERP shipment gate
        /// the actions, which set, or remap a CSV field.
        /// </summary>
        [Fact]
        public void Ruleset_ActionsRunOnlyWhenEveryConditionHolds()
        {
            // Skipping the constructor leaves only the non-public properties that Set writes below
            // in place, so ProcessRuleset works on these values alone.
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
            // Each run sets a new CsvData as WorkingDocument, so the second run does not see
            // changes made by the first.
            CsvData Run(string weight)
            {
                var csv = new CsvData { Weight = weight, CarrierCode = "GLS", Street = "Main St 1" };
                Set("WorkingDocument", csv);
                return (CsvData)typeof(RulesetHandler).GetMethod("ProcessRuleset", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, new object[] { ruleset, csvProperties, shipment, typeof(BCWarehouseShipment).GetProperties().ToList() });
            }

            // With weight 2.5, both conditions hold: deliverySubType equals PICKUPSHOP, and 2.5 is
            // below 5. Set puts SHOP into CarrierCode, and Remap copies the shipment's address1,
            // Shop Street 9, into Street.
            var changed = Run("2.5");
            Assert.Equal(("SHOP", "Shop Street 9"), (changed.CarrierCode, changed.Street));
            // With weight 7.5, the LessThan 5 condition fails. Although the BC condition still
            // holds, neither action runs and both fields keep their starting values.
            var unchanged = Run("7.5");
            Assert.Equal(("GLS", "Main St 1"), (unchanged.CarrierCode, unchanged.Street));
        }
    }
}
