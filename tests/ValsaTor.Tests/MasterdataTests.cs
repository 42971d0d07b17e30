using System.Data;
using System.Reflection;
using System.Text;
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.Common;
using ValsaTor.Masterdata.Apport;
using ValsaTor.Masterdata.FactoryClasses;
using ValsaTor.Masterdata.InRiver;
using ValsaTor.Masterdata.PriceLists;
using ValsaTor.Wms.ToApport.T1;
using ApportMasterdata = ValsaTor.Wms.Models.ApportMasterdata;
using inRiver.Remoting.Objects;
using Newtonsoft.Json;
using Xunit;

namespace ValsaTor.Tests
{
    public class MasterdataTests
    {
        /// <summary>Adds records to a collection of the company through the program's own ERP client.</summary>
        private static void Seed(string clientState, string api, string collection, params object[] records)
        {
            var conn = new BcConnect(clientState);
            foreach (object record in records)
            {
                var body = new StringContent(JsonConvert.SerializeObject(record), Encoding.UTF8, "application/json");
                Assert.True(conn.Post($"/api/pritelin/{api}/v1.0/companies({conn.GetCompanyGuid()})/{collection}", new List<string[]>(), "json", body).IsSuccessStatusCode);
            }
        }

        /// <summary>
        /// PL-4 (pricelists GetEduCatalogues): the job reads the company's price catalogues from the
        /// ERP and ends without error; the catalogue lines it reads are the seeded ones.
        /// </summary>
        [Fact]
        public void GetEduCatalogues_ReadsThePriceCataloguesOfTheCompany()
        {
            string clientState = StaticVariables.CurrentNoSalesClientState;
            Seed(clientState, "sales", "salesPriceCataloguesLists", new { itemNo = "EDU-ITEM-1", catalogueId = "EDU2026", unitPrice = 129, currencyCode = "NOK" });

            new PriceListsFromBC(clientState).GetEduCatalogues();

            var lines = new SalesPriceFactory(clientState).GetEduSalesPriceLines().value;
            Assert.Contains(lines, l => l.itemNo == "EDU-ITEM-1" && l.catalogueId == "EDU2026" && l.unitPrice == 129);
        }

        /// <summary>
        /// MD-16 (masterdata SyncBomItems): the BOM lines are read from the HQ company over every
        /// page the ERP returns.
        /// </summary>
        [Fact]
        public void GetAllBomItems_ReadsEveryBomLineOfTheHqCompany()
        {
            string hq = StaticVariables.CurrentHqClientState;
            string parent = "BOM-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Seed(hq, "pim", "bomItems", Enumerable.Range(1, 3).Select(i => (object)new { parentItemNo = parent, lineNo = i * 10000, type = "Item", no = "PART-" + i, quantityPer = 0.5 * i }).ToArray());

            var lines = new BomItemFactory(hq).GetAllBomItems().value.Where(l => l.parentItemNo == parent).ToList();

            Assert.Equal(new[] { "PART-1", "PART-2", "PART-3" }, lines.Select(l => l.no));
            Assert.Equal(1.5, lines[2].quantityPer);
        }

        /// <summary>
        /// MD-2 (masterdata GetInspiration): an inspiration becomes the shop JSON with its fields as
        /// attributes (translated ones per language) and its linked items.
        /// </summary>
        [Fact]
        public void MapInspiration_GivesFieldsAsShopAttributesAndTheLinkedItems()
        {
            var inspiration = new DataTable();
            inspiration.Columns.AddRange(new[] { new DataColumn("Itemnumber"), new DataColumn("EntityName"), new DataColumn("EntityDescription"), new DataColumn("PictureUrl") });
            inspiration.Rows.Add("INSP-7", "Autumn leaves", "Print with leaves", "https://images.example/insp7.jpg");
            var fields = new DataTable();
            fields.Columns.AddRange(new[] { new DataColumn("FieldId"), new DataColumn("FieldValue"), new DataColumn("Translation", typeof(bool)), new DataColumn("DKvalue"), new DataColumn("ENvalue") });
            fields.Rows.Add("Difficulty", "2", false, "", "");
            fields.Rows.Add("Headline", "", true, "Efterårsblade", "Autumn leaves");
            var items = new DataTable();
            items.Columns.AddRange(new[] { new DataColumn("LinkType"), new DataColumn("Itemnumber"), new DataColumn("SortOrder", typeof(int)), new DataColumn("Quantity", typeof(int)) });
            items.Rows.Add("InspirationItem", "ITEM-1", 1, 2);

            string json = JsonConvert.SerializeObject(new InspirationFactory().MapInspiration(inspiration.Rows[0], fields, items));

            Assert.Contains("\"fieldName\":\"Difficulty\",\"value\":{\"global\":\"2\"}", json);
            Assert.Contains("\"fieldName\":\"Headline\",\"value\":{\"da-DK\":\"Efterårsblade\",\"en-GB\":\"Autumn leaves\"}", json);
            Assert.Contains("\"ccitemnumber\":\"ITEM-1\"", json);
            Assert.Contains("\"Quantity\":2", json);
        }

        /// <summary>
        /// MD-17 (masterdata AddBomitemsToPIM): a BOM link is added to the PIM item once, however
        /// often it is offered, and removed again when the BOM no longer holds it.
        /// </summary>
        [Fact]
        public void BomLinksInPim_AreAddedOnceAndRemoved()
        {
            var repository = new InRiverRepository();
            var dataService = inRiver.Remoting.RemoteManager.CreateInstance(VaultConnector.SecretsConnector.GetSecretValue("InRiver-RemotingUrl"), "").DataService;
            Entity Item(string number)
            {
                Entity entity = Entity.CreateEntity(repository.GetEntityTypeByName("Item"));
                entity.GetField("ItemNumber").Data = number;
                return dataService.AddEntity(entity);
            }

            string suffix = Guid.NewGuid().ToString("N");
            Entity bom = Item("BOM-" + suffix), part = Item("PART-" + suffix);
            LinkType bomLink = repository.GetLinkTypeByName("ItemBoMBC");

            repository.AddLinkToItem(bom, new Link { LinkType = bomLink, Source = bom, Target = part });
            repository.AddLinkToItem(bom, new Link { LinkType = bomLink, Source = bom, Target = part });
            Entity pimItem = repository.GetEntity("BOM-" + suffix, InRiverEntity.Item, LoadLevel.ShallowWithLinks);
            Link link = Assert.Single(pimItem.Links, x => x.LinkType.Id == bomLink.Id && x.Source.Id == pimItem.Id);

            repository.RemoveLinkFromItem(pimItem, link);
            Assert.Empty(repository.GetEntity("PART-" + suffix, InRiverEntity.Item, LoadLevel.ShallowWithLinks).Links);
        }

        private static T CleanUp<T>(T item) =>
            (T)typeof(ApportMasterdataController).GetMethod("DoCleanupOfDuplicateEANcodesFromBC", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(T) })
                .Invoke(new ApportMasterdataController(), new object[] { item });

        /// <summary>
        /// MD-1 (masterdata StartApportMasterdataFullSync): before an item goes to the warehouse, an
        /// inner or master unit that repeats a barcode of the single unit is dropped.
        /// </summary>
        [Fact]
        public void ItemToWarehouse_DropsPackUnitsThatRepeatTheSingleUnitBarcode()
        {
            var header = new MasterDataHeader { Material = "ITEM-1" };
            header.Detail.Add(new MasterDataDetail { Uom = "STK", Baseqty = 1, Detailinformation = { new MasterDataDetailinformation { Ean = "5701234567890" } } });
            header.Detail.Add(new MasterDataDetail { Uom = "INNER", Baseqty = 6, Detailinformation = { new MasterDataDetailinformation { Ean = "5701234567890" } } });
            header.Detail.Add(new MasterDataDetail { Uom = "MASTER", Baseqty = 24, Detailinformation = { new MasterDataDetailinformation { Ean = "5701234567999" } } });

            Assert.Equal(new[] { "STK", "MASTER" }, CleanUp(header).Detail.Select(d => d.Uom));
        }

        /// <summary>
        /// AMD-1 (apportmasterdata UpdateApportFromDatahub): the item file drops the inner and master
        /// units together when they hold base quantities 2 and 3.
        /// </summary>
        [Fact]
        public void ItemFile_DropsInnerAndMasterOfBaseQuantitiesTwoAndThree()
        {
            ApportMasterdata.Detail Unit(string uom, string baseqty, string ean) =>
                new ApportMasterdata.Detail { Uom = uom, Baseqty = baseqty, Detailinformation = new List<ApportMasterdata.Detailinformation> { new ApportMasterdata.Detailinformation { Ean = ean } } };
            var header = new ApportMasterdata.Header { Material = "ITEM-2", Detail = new List<ApportMasterdata.Detail> { Unit("STK", "1", "5701"), Unit("INNER", "2", "5702"), Unit("MASTER", "3", "5703") } };

            Assert.Equal(new[] { "STK" }, CleanUp(header).Detail.Select(d => d.Uom));
        }

        /// <summary>
        /// MD-12 (masterdata CheckAndCreateItemInPIM): an item that is already in the PIM is kept as
        /// it is, not created a second time.
        /// </summary>
        [Fact]
        public void CreateEntity_KeepsAnItemThatIsAlreadyInThePim()
        {
            var repository = new InRiverRepository();
            string number = "ITEM-" + Guid.NewGuid().ToString("N");
            Entity existing = Entity.CreateEntity(repository.GetEntityTypeByName("Item"));
            existing.GetField("ItemNumber").Data = number;
            existing.GetField("ItemName").Data = "Brush";
            inRiver.Remoting.RemoteManager.CreateInstance(VaultConnector.SecretsConnector.GetSecretValue("InRiver-RemotingUrl"), "").DataService.AddEntity(existing);

            Entity entity = repository.CreateEntity(number);

            Assert.Equal(existing.Id, entity.Id);
            Assert.Equal("Brush", entity.GetField("ItemName").Data);
        }
    }
}
