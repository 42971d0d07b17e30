using System.Data;
using System.Reflection;
using System.Text;
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.Common;
using ValsaTor.Masterdata;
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
                string path = api == null ? "/" + collection : $"/api/pritelin/{api}/v1.0/companies({conn.GetCompanyGuid()})/{collection}";
                Assert.True(conn.Post(path, new List<string[]>(), "json", body).IsSuccessStatusCode);
            }
        }

        /// <summary>
        /// pricelists GetEduCatalogues: the job reads the company's price catalogues from the
        /// ERP and ends without error; the catalogue lines it reads are the seeded ones.
        /// </summary>
        [Fact]
        public void GetEduCatalogues_ReadsThePriceCataloguesOfTheCompany()
        {
            string clientState = StaticVariables.CurrentNoSalesClientState;
            Seed(clientState, "sales", "salesPriceCataloguesLists", new { itemNo = "EDU-ITEM-1", catalogueId = "EDU2026", unitPrice = 129, currencyCode = "NOK" });
            Seed(clientState, "sales", "salesPriceCataloguesLists", new { itemNo = "EDU-ITEM-2", catalogueId = "EDU2026", unitPrice = 12.5, currencyCode = "NOK" });

            new PriceListsFromBC(clientState).GetEduCatalogues();

            var lines = new SalesPriceFactory(clientState).GetEduSalesPriceLines().value;
            Assert.Contains(lines, l => l.itemNo == "EDU-ITEM-1" && l.catalogueId == "EDU2026" && l.unitPrice == 129);
            Assert.Contains(lines, l => l.itemNo == "EDU-ITEM-2" && l.unitPrice == 12.5m);
        }

        /// <summary>
        /// masterdata SyncBomItems: the BOM lines are read from the HQ company over every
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
        /// masterdata GetInspiration: an inspiration becomes the shop JSON with its fields as
        /// attributes (translated ones per language), its date, picture and steps and its linked
        /// items.
        /// </summary>
        [Fact]
        public void MapInspiration_GivesFieldsAsShopAttributesAndTheLinkedItems()
        {
            var inspiration = new DataTable();
            inspiration.Columns.AddRange(new[] { new DataColumn("Itemnumber"), new DataColumn("EntityName"), new DataColumn("EntityDescription"), new DataColumn("PictureUrl"), new DataColumn("Datahub_ModifiedDate", typeof(DateTime)) });
            inspiration.Rows.Add("INSP-7", "Autumn leaves", "Print with leaves", "https://images.example/insp7.jpg", new DateTime(2026, 3, 1));
            var fields = new DataTable();
            fields.Columns.AddRange(new[] { new DataColumn("FieldId"), new DataColumn("FieldValue"), new DataColumn("Translation", typeof(bool)), new DataColumn("DKvalue"), new DataColumn("ENvalue"), new DataColumn("Itemnumber") });
            fields.Rows.Add("Difficulty", "2", false, "", "", "INSP-7");
            fields.Rows.Add("Headline", "", true, "Efterårsblade", "Autumn leaves", "INSP-7");
            fields.Rows.Add("StepText", "Press the leaf", false, "", "", "STEP-1");
            var steps = new DataTable();
            steps.Columns.AddRange(new[] { new DataColumn("Itemnumber"), new DataColumn("InspirationDescription"), new DataColumn("StepIndex", typeof(int)), new DataColumn("Datahub_ModifiedDate", typeof(DateTime)), new DataColumn("PictureUrl") });
            steps.Rows.Add("STEP-1", "Print with leaves", 1, new DateTime(2026, 3, 2), "https://images.example/step1.jpg");
            var items = new DataTable();
            items.Columns.AddRange(new[] { new DataColumn("LinkType"), new DataColumn("Itemnumber"), new DataColumn("SortOrder", typeof(int)), new DataColumn("Quantity", typeof(int)) });
            items.Rows.Add("InspirationItem", "ITEM-1", 1, 2);

            string json = JsonConvert.SerializeObject(new InspirationFactory().MapInspiration(inspiration.Rows[0], fields, items, steps));

            Assert.Contains("\"fieldName\":\"Difficulty\",\"value\":{\"global\":\"2\"}", json);
            Assert.Contains("\"fieldName\":\"Headline\",\"value\":{\"da-DK\":\"Efterårsblade\",\"en-GB\":\"Autumn leaves\"}", json);
            Assert.Contains("\"ccitemnumber\":\"ITEM-1\"", json);
            Assert.Contains("\"Quantity\":2", json);
            Assert.Contains("\"Datahub_ModifiedDate\":\"2026-03-01T00:00:00\"", json);
            Assert.Contains("\"imageData\":[{\"mediaType\":null,\"url\":\"https://images.example/insp7.jpg\"", json);
            Assert.Contains("\"Itemnumber\":\"STEP-1\",\"Datahub_ModifiedDate\":\"2026-03-02T00:00:00\",\"Masterdata\":[{\"fieldName\":\"StepText\",\"value\":{\"global\":\"Press the leaf\"}}],\"ImageData\":[{\"mediaType\":null,\"url\":\"https://images.example/step1.jpg\"", json);
        }

        /// <summary>
        /// masterdata AddBomitemsToPIM: a BOM link is added to the PIM item once, however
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
        /// masterdata StartApportMasterdataFullSync: before an item goes to the warehouse, an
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
        /// apportmasterdata UpdateApportFromDatahub: the item file drops the inner and master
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
        /// masterdata CheckAndCreateItemInPIM: an item that is already in the PIM is kept as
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

        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// pricelists SyncronizePricelistsFromBC: a full load reads all lines of a list by
        /// its code; a delta reads the list codes of active lines changed since the window start.
        /// </summary>
        [Fact]
        public void PriceListLines_AreReadPerListAndByChangeTime()
        {
            string clientState = StaticVariables.CurrentFRSalesClientState, list = "PL-" + Unique();
            Seed(clientState, "sales", "priceListLines",
                new { priceListCode = list, productNo = "ITEM-1", unitPrice = 12.5, status = "Active" },
                new { priceListCode = list + "-X", productNo = "ITEM-3", unitPrice = 1, status = "Inactive" },
                new { priceListCode = list + "-C", productNo = "ITEM-4", unitPrice = 4, unitCost = 2.75, status = "Active" });
            var factory = new SalesPriceFactory(clientState);
            List<string> Changed(int hours) => factory.GetListOfDeltaSalesPriceLines(DateTime.UtcNow.AddHours(hours).ToString("yyyy-MM-ddTHH:mm:ss") + ".000Z", "").value.Select(l => l.priceListCode).ToList();

            Assert.Equal(new[] { ("ITEM-1", 12.5) }, factory.GetListOfSalesPriceLines(list, "", "").value.Select(l => (l.productNo, l.unitPrice)));
            Assert.Equal(2.75, Assert.Single(factory.GetListOfSalesPriceLines(list + "-C", "", "").value).unitCost);
            Assert.Single(Changed(-1), list);
            Assert.DoesNotContain(list + "-X", Changed(-1));
            Assert.DoesNotContain(list, Changed(1));
        }

        /// <summary>
        /// pricelists GetCustomerPricelistLines: a customer's calculated prices are read for
        /// today, and the quantity prices by the extra minQuantityFilter clause.
        /// </summary>
        [Fact]
        public void CustomerPriceLines_AreReadForTodayAndByQuantityClause()
        {
            string clientState = StaticVariables.CurrentFRSalesClientState, customer = "C-" + Unique(), today = DateTime.Now.ToString("yyyy-MM-dd");
            Seed(clientState, "sales", "calculatedSalesPrices",
                new { customerNo = customer, postingDateFilter = today, no = "ITEM-1", salesPrice = 10, minQuantity = 1, minQuantityFilter = 0 },
                new { customerNo = customer, postingDateFilter = today, no = "ITEM-1", salesPrice = 8, minQuantity = 50, minQuantityFilter = 9999999 },
                new { customerNo = customer, postingDateFilter = "2020-01-01", no = "ITEM-9", salesPrice = 1, minQuantity = 1, minQuantityFilter = 0 });
            var factory = new SalesPriceFactory(clientState);

            Assert.Equal(new[] { 10d, 8d }, factory.GetListOfCustomerSalesPriceLines(customer, "", "").value.Select(l => l.salesPrice));
            Assert.Equal(50, Assert.Single(factory.GetListOfCustomerSalesPriceLines(customer, "and minQuantityFilter eq 9999999", "").value).minQuantity);
        }

        /// <summary>
        /// customers SyncAllCustomers: the customers of one user type are read with the
        /// dimensions that the staging row takes its B2B class from.
        /// </summary>
        [Fact]
        public void Customers_AreReadByUserTypeWithTheirDimensions()
        {
            string clientState = StaticVariables.CurrentSESalesClientState, n = Unique();
            Seed(clientState, "sales", "customers", new { number = "B-" + n, userType = "B2B", freeFreight = "Over_x0020_500" }, new { number = "R-" + n, userType = "Retail" });
            Seed(clientState, null, "customers", new { number = "B-" + n, defaultDimensions = new[] { new { dimensionCode = "B2B CLASS", dimensionValueCode = "GOLD" } } });
            var factory = new CustomerFactory(clientState);

            var customers = factory.GetCustomer("userType", "B2B").value.Where(c => c.number.EndsWith(n));
            Assert.Equal(new[] { "B-" + n }, customers.Select(c => c.number));
            var dimensions = factory.GetAllCustomers("?$expand=defaultDimensions", "").value.Single(c => c.number == "B-" + n).defaultDimensions;
            Assert.Equal("GOLD", Assert.Single(dimensions).dimensionValueCode);
        }

        /// <summary>
        /// masterdata PatchItemsWithImage <itemNumber>: the item is read with its picture
        /// width and category, which decide whether it gets a picture.
        /// </summary>
        [Fact]
        public void ItemForPicture_IsReadWithPictureWidthAndCategory()
        {
            string clientState = StaticVariables.CurrentDKSalesClientState, n = "P-" + Unique();
            Seed(clientState, null, "items", new { number = n, itemCategoryCode = "CONSUMPTION", picture = new { width = 280 } }, new { number = n + "-2", picture = new { width = 0 } });

            var item = Assert.Single(new ItemFactory(clientState).GetOneItem(n, true).value);

            Assert.Equal((280, "CONSUMPTION"), (item.picture.width, item.itemCategoryCode));
        }

        /// <summary>
        /// masterdata GetAllBCItems: the PIM items are read with their comments, blocked flag
        /// and life cycle, the fields the staging row takes.
        /// </summary>
        [Fact]
        public void PimItems_AreReadWithTheirComments()
        {
            string clientState = StaticVariables.CurrentNLSalesClientState, n = "PIM-" + Unique();
            Seed(clientState, "pim", "pimItems", new { itemNo = n, pimId = "77", blocked = true, productLifeCycleCode = "PhasingOut", pimItemComments = new[] { new { colgCommentCode = "ITEMDETAIL", lineNo = 10000, comment = "Soft" } } });

            var item = new ItemFactory(clientState).GetAllPimItems().value.Single(i => i.itemNo == n);

            Assert.Equal(("77", true, "PhasingOut"), (item.pimId, item.blocked, item.productLifeCycleCode));
            Assert.Equal("Soft", Assert.Single(item.pimItemComments).comment);
        }

        /// <summary>
        /// masterdata GetAllBCItemData: the warehouse items are read with their units and
        /// unit details, and the HQ units of measure of each item.
        /// </summary>
        [Fact]
        public void ItemDataLookups_ReadWarehouseItemsWithDetailsAndUnits()
        {
            string hq = StaticVariables.CurrentHqClientState, n = "AI-" + Unique();
            Seed(hq, "warehouse", "apportItems", new { material = n, desc1 = "Brush", details = new[] { new { uom = "STK", baseQty = 1, detailInformation = new[] { new { ean = "5701234567890" } } } } });
            Seed(hq, "pim", "pimItemUnitOfMeasures", new { itemNo = n, code = "MASTER", qtyPerUnitOfMeasure = 24 });
            var factory = new ItemFactory(hq);

            var item = factory.LookupApportItemCollection().value.Single(i => i.material == n);
            Assert.Equal(("Brush", "STK", 1), (item.desc1, item.details[0].uom, item.details[0].detailInformation.Count));
            Assert.Equal(24, factory.LookupPimItemUomCollection().value.Single(u => u.itemNo == n).qtyPerUnitOfMeasure);
        }

        /// <summary>
        /// masterdata GetAllRetailItems: only the SHOP item references are read for the shop
        /// barcode.
        /// </summary>
        [Fact]
        public void RetailItemReferences_AreOnlyTheShopUnits()
        {
            string clientState = StaticVariables.CurrentGBSalesClientState, n = "R-" + Unique();
            Seed(clientState, "pim", "pimItemReferences", new { itemNo = n, unitOfMeasure = "SHOP", referenceNo = "2000001" }, new { itemNo = n, unitOfMeasure = "STK", referenceNo = "5701" });

            var references = new ItemFactory(clientState).GetDeltaItems("?$filter=unitOfMeasure eq 'SHOP'").value.Where(r => r.itemNo == n);

            Assert.Equal("2000001", Assert.Single(references).referenceNo);
        }

        /// <summary>
        /// masterdata InitiateAttributeHandler: a queued attribute becomes an item attribute
        /// mapping of the row's company, with the attribute id and value.
        /// </summary>
        [Fact]
        public void UpdateAttributes_PostsTheMappingToTheRowsCompany()
        {
            var factory = new ItemFactory(StaticVariables.CurrentHqClientState);
            string n = "AT-" + Unique(), company = new BcConnect(StaticVariables.CurrentNoSalesClientState).GetCompanyGuid();

            Assert.True(factory.UpdateAttributes(n, "Colour", "Red", company, 12).IsSuccessStatusCode);

            var mapping = TestEnvironment.Records($"companies({company})/itemAttributeMappings").Single(r => (string)r["itemNumber"] == n);
            Assert.Equal((12, "Red"), ((int)mapping["attributeId"], (string)mapping["value"]));
        }

        /// <summary>
        /// masterdata InitiateMessageHandler: a queued field is patched onto the PIM item that
        /// has the id of the item with that number.
        /// </summary>
        [Fact]
        public void UpdateHqDynamic_PatchesTheFieldOfThePimItem()
        {
            string hq = StaticVariables.CurrentHqClientState, n = "F-" + Unique(), id = Guid.NewGuid().ToString();
            Seed(hq, null, "items", new { id, number = n });
            Seed(hq, "pim", "pimItems", new { id, itemNo = n, description2 = "old" });

            Assert.True(new ItemFactory(hq).UpdateHqDynamic(n, "description2", "Soft brush", "field").IsSuccessStatusCode);

            Assert.Equal("Soft brush", (string)TestEnvironment.Records("pimItems").Single(r => (string)r["id"] == id)["description2"]);
        }

        /// <summary>
        /// masterdata InitiateMessageHandlerPimUnits: a dimension goes to the named unit as a
        /// number; a text without unit goes to the base unit, not INNER or MASTER.
        /// </summary>
        [Fact]
        public void PimUnitUpdates_PatchTheNamedUnitOrTheBaseUnit()
        {
            string hq = StaticVariables.CurrentHqClientState, n = "U-" + Unique();
            Seed(hq, "pim", "pimItemUnitOfMeasures", new { itemNo = n, code = "MASTER", height = 1.0 }, new { itemNo = n, code = "STK", height = 1.0 });
            var factory = new ItemFactory(hq);

            Assert.True(factory.UpdatePimItemUnitOfMeasuresDimensions(n, "MASTER", "12.5", "height").IsSuccessStatusCode);
            Assert.True(factory.UpdatePimItemUnitOfMeasuresDimensions(n, "STK", "0,5", "width").IsSuccessStatusCode);
            Assert.True(factory.UpdatePimItemUnitOfMeasuresText(n, "", "Brush").IsSuccessStatusCode);

            var units = TestEnvironment.Records("pimItemUnitOfMeasures").Where(r => (string)r["itemNo"] == n).ToDictionary(r => (string)r["code"]);
            Assert.Equal((12.5, null), ((double)units["MASTER"]["height"], (string)units["MASTER"]["displayName"]));
            Assert.Equal((1.0, "Brush"), ((double)units["STK"]["height"], (string)units["STK"]["displayName"]));
            Assert.Equal(0.5, (double)units["STK"]["width"]);
        }

        /// <summary>
        /// masterdata InitiateMessageTranslationHandler: a translation of a language the PIM
        /// item has is changed by its id; one it lacks is created for the item.
        /// </summary>
        [Fact]
        public void UpdatePimTranslation_ChangesAnExistingLanguageAndCreatesAMissingOne()
        {
            string hq = StaticVariables.CurrentHqClientState, n = "T-" + Unique(), id = Guid.NewGuid().ToString();
            var translation = new { id, itemNo = n, languageCode = "DAN", description = "old" };
            Seed(hq, "pim", "pimItems", new { itemNo = n, pimItemTranslations = new[] { translation } });
            Seed(hq, "pim", "pimItemTranslations", translation);
            var factory = new ItemFactory(hq);

            Assert.True(factory.UpdatePimTranslationDynamic(n, "description", "Pensel", "DAN").IsSuccessStatusCode);
            Assert.True(factory.UpdatePimTranslationDynamic(n, "description", "Brush", "ENU").IsSuccessStatusCode);

            var translations = TestEnvironment.Records("pimItemTranslations").Where(r => (string)r["itemNo"] == n);
            Assert.Equal(new[] { ("DAN", "Pensel"), ("ENU", "Brush") }, translations.Select(r => ((string)r["languageCode"], (string)r["description"])));
        }

        /// <summary>
        /// masterdata GetMagentoImage: the shop's images are asked for by the item's SKU
        /// before they are staged (SQL Server, absent here; the job swallows the failure).
        /// </summary>
        [Fact]
        public void GetMagentoImage_AsksTheShopForTheImagesOfTheSku()
        {
            using var api = new LocalApi(5095, path => "[{\"filename\":\"a.jpg\",\"size\":10}]");

            new MasterdataBroker(StaticVariables.CurrentHqClientState).GetMagentoImage("ITEM-7");

            Assert.Equal("/wogw_integration/execute/getproductimages?token=TOKEN_PLACEHOLDER&sku=ITEM-7", Assert.Single(api.Requests).Path);
        }

        /// <summary>
        /// masterdata DoItemSubstitutionSync: a missing substitution is added at item level,
        /// read back with its id, and deleted by that id.
        /// </summary>
        [Fact]
        public void ItemSubstitutions_AreAddedReadAndDeleted()
        {
            string n = "S-" + Unique();
            var factory = new ItemFactory(StaticVariables.CurrentHqClientState);

            Assert.True(factory.AddItemSubstitution(n, n + "-NEW").IsSuccessStatusCode);
            var substitution = factory.LookupBcItemSubstitutionCollection().value.Single(s => s.no == n);
            Assert.Equal((n + "-NEW", "Item"), (substitution.substituteNo, substitution.substituteType));

            Assert.True(factory.DeleteItemSubstitution(substitution.id).IsSuccessStatusCode);
            Assert.DoesNotContain(factory.LookupBcItemSubstitutionCollection().value, s => s.no == n);
        }
    }
}
