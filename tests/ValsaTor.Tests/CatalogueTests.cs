/*
 * Tests the catalogue mappers without a database. A DataTable of string columns is filled with the
 * rows the query would return, set as InDocument, and the private DoMapping is invoked by
 * reflection. The price catalogue result is then archived with SaveToArchive, delivered, and read
 * back as XML. The inventory report is checked line by line, and a write to an unusable archive
 * folder must end in an exception.
 */
using System.Data;
using System.Reflection;
using System.Xml.Serialization;
using ValsaTor.Catalogues;
using ValsaTor.Catalogues.Mappers;
using ValsaTor.Catalogues.Models;
using Xunit;

namespace ValsaTor.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// Every name becomes a string column of the price table. AddPriceRow writes each name, so
        /// the list and the table must stay identical or the row assignment throws.
        /// </summary>
        private static readonly string[] PricatColumns =
        {
            "ADDPRODUCTATTRIBUTEPROP", "Alias", "CategoryOne", "CategoryTwo", "CategoryThree", "Category1ID", "Category2ID", "Category3ID",
            "CountryOfOrigin", "EnvironmentMarks", "Goods Classification_Classification code", "Goods Classification_Code for goods classification",
            "ItemEanNo", "ItemSalesPackQTYDescription", "ItemTariffNumber", "Line article group", "Line brand code", "Line brand name",
            "Line description", "Line description 2", "Line gross weight", "Line net weight", "Line minimum quantity", "Line retail price",
            "Line supplier item number", "Line unit of measure", "Line unit price", "Line_Product depth", "Line_Product height", "Line_Product width",
            "Line_Reference type", "Line_Reference_Reference", "MediaData1_Media data URL file extensien", "MediaData1_Media data URL file name",
            "MediaData1_Media data URL type", "MediaData2_Media data URL file extensien", "MediaData2_Media data URL file name",
            "MediaData2_Media data URL type", "OVARER", "PackageMarks1_Packaging mark environment", "PackageMarks2_Packaging mark environment",
            "QuantityGroup_Line quantity type", "QuantityGroup_Line quantity", "QuantityGroup_Line unit of measure", "RetailPackQty_PIMvalue",
            "SalesPackQty", "SalesPackUnit_Mercelvalue", "SalesQty", "SalesQtyUnit", "TaxSubtotals_Line tax percent", "UnitsPerInner",
            "UnitsPerMaster", "UnitsperParcel", "categories", "Body_/Document/Body/CatalogueFunctionCode", "Body_Currency code",
            "Body_Document date", "Body_Document type", "Dataset", "Header_Interchange date", "Header_Interchange time",
            "Header_Receiver Qualifier", "Header_Sender ID", "Header_Sender Qualifier", "Parties1_Party type", "Parties2_Party type",
            "References_Reference type", "References_Reference type2", "References_Reference", "debref",
        };

        /// <summary>A price row of the catalogue view; every column is text, numbers as digits.</summary>
        private static void AddPriceRow(DataTable table, string item, string minimumQuantity, string unitPrice)
        {
            DataRow row = table.NewRow();
            foreach (string column in PricatColumns)
            {
                // Columns whose names look numeric get "1"; all others hold their own column name,
                // so the output shows where a value came from. "quantity" is matched
                // case-insensitively, but "price", "percent", "Qty" and "Code" are case-sensitive.
                // So "Body_Currency code" keeps its name while
                // "Body_/Document/Body/CatalogueFunctionCode" gets "1".
                row[column] = column.Contains("quantity", StringComparison.OrdinalIgnoreCase) || column.Contains("price") || column.Contains("percent")
                    || column.EndsWith("Code") || column.EndsWith("Sender ID") || column.Contains("Qty") ? "1" : column;
            }

            // These overrides give each row its item, price tier and pack data; the rest keeps the
            // filler values set above.
            row["Line supplier item number"] = item;
            row["Line minimum quantity"] = minimumQuantity;
            row["Line unit price"] = unitPrice;
            row["SalesPackUnit_Mercelvalue"] = "PK";
            row["SalesPackQty"] = "6";
            row["RetailPackQty_PIMvalue"] = "2";
            // The second packaging mark is left empty rather than holding its column name.
            row["PackageMarks2_Packaging mark environment"] = "";
            table.Rows.Add(row);
        }

        /// <summary>
        /// catalogue SendPriCatalogues: the PRICAT mapping turns the price rows of one item into
        /// one line with a price tier per row and the Rensato pack fields; the archived file is
        /// then delivered from the folder it was written to.
        /// </summary>
        [Fact]
        public async Task PricatMapping_MakesOneLinePerItemWithItsPriceTiers_AndTheArchiveIsDelivered()
        {
            var catalogue = new GeneralCatalogue { DocID = "EDU-1", ReceiverVAT = "DK123", CatalogueName = "Education", CatalogFormat = PriCatCatalogFormat.BizBrains };
            // The constructor's second argument is the client state that the delivery step below
            // also uses.
            var mapper = new PricatMapper("EDU-1", "ProductionDKSales-dksales", false, "C100", "EDU", catalogue);
            var table = new DataTable();
            foreach (string column in PricatColumns)
            {
                table.Columns.Add(column, typeof(string));
            }

            // ITEM-1 gets two tiers, 120 from quantity 1 and 100 from quantity 6; ITEM-2 gets one
            // tier, 45 from quantity 1.
            AddPriceRow(table, "ITEM-1", "1", "120");
            AddPriceRow(table, "ITEM-1", "6", "100");
            AddPriceRow(table, "ITEM-2", "1", "45");
            mapper.InDocument = table;

            // DoMapping takes two arguments, passed here as true and null in one object array for
            // Invoke.
            object[] args = { true, null };
            var document = (Document)typeof(PricatMapper).GetMethod("DoMapping", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mapper, args);

            // The three rows collapse into one line per supplier item number, in first-seen order.
            Assert.Equal(new[] { "ITEM-1", "ITEM-2" }, document.Body.Lines.Line.Select(l => l.ItemNo));
            Line line = document.Body.Lines.Line[0];
            Assert.Equal(new[] { 1, 6 }, line.ItemDeals.Select(d => d.MinimumQuantity));
            Assert.Equal("PK", line.Rensato_UOM);
            Assert.Equal("10", line.Rensato_PRICE_COMPARE_PRICE);
            Assert.Equal(1, document.Header.EDIRefNo);

            // Written to the archive of the production catalogues, then handed to the delivery folder.
            mapper.IsTest = false;
            // SaveToArchive returns a path relative to the archive. The same relative path under
            // CatalogueDeliveryFolder is where the delivered copy is expected.
            string file = (string)typeof(PricatMapper).GetMethod("SaveToArchive", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mapper, new object[] { document, "EDU-1" });
            string delivered = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["CatalogueDeliveryFolder"], file);
            // The delivery target directory is created first, so a missing folder cannot be the
            // reason the copy fails.
            Directory.CreateDirectory(Path.GetDirectoryName(delivered));
            // The client state's ShortName is looked up in Clientstates; the false argument
            // matches the IsTest value set above.
            await new CatalogueDeliveryService().SendToNShiftAsync(CatalogueArchive.Catalogue, Common.StaticVariables.Clientstates["ProductionDKSales-dksales"].ShortName, false, file);

            var copy = (Document)new XmlSerializer(typeof(Document)).Deserialize(File.OpenRead(delivered));
            Assert.Equal("EDU-1", copy.Body.SeasonText);
            // Three deals in total: one for each price row across both lines.
            Assert.Equal(3, copy.Body.Lines.Line.Sum(l => l.ItemDeals.Count));
            // The raw XML is checked because the country code holds the filler value
            // CountryOfOrigin, copied unchanged from its column.
            Assert.Contains("<Rensato_COUNTRY_CODE>CountryOfOrigin</Rensato_COUNTRY_CODE>", File.ReadAllText(delivered));
        }

        /// <summary>
        /// catalogue CreateInventoryCatalogue: every row of the customer's stock query is an
        /// item, so the inventory report has one line per row, the first included.
        /// </summary>
        [Fact]
        public void InventoryReportMapping_ReportsEveryItemRow()
        {
            var table = new DataTable();
            // These are the columns of the customer's stock query that the inventory mapper reads.
            foreach (string column in new[] { "addressLine1", "city", "country", "eanNumber", "email", "name", "postCode", "vatRegistrationNo", "webInventory", "EdiStatusComment", "Itemnumber", "Itemname", "CalculatedLeadtime" })
            {
                table.Columns.Add(column, typeof(string));
            }

            // Both rows share the customer data and differ in item, web inventory (5 and 0) and
            // lead time; the first row's lead time is empty.
            table.Rows.Add("Street 1", "Town", "SE", "7300000000001", "buyer@shop.example", "Shop AB", "11122", "SE1", "5", "", "ITEM-1", "Brush", "");
            table.Rows.Add("Street 1", "Town", "SE", "7300000000001", "buyer@shop.example", "Shop AB", "11122", "SE1", "0", "", "ITEM-2", "Paper", "2026-12-24");
            var mapper = new PricatInventoryMapper("INV-1") { InDocument = table };

            // DoMapping takes no parameters here, so Invoke gets null as its argument array.
            var report = (InventoryReport)typeof(PricatInventoryMapper).GetMethod("DoMapping", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mapper, null);

            Assert.Equal(new[] { "ITEM-1", "ITEM-2" }, report.InventoryReportLines.Select(l => l.Item.SupplierItemId));
            // Line numbers are strings counting from "1", one per table row, so the first row is
            // not used up as a header.
            Assert.Equal(new[] { "1", "2" }, report.InventoryReportLines.Select(l => l.LineNumber));
            // The second row's CalculatedLeadtime text becomes its StockAvailableDate as given.
            Assert.Equal("2026-12-24", report.InventoryReportLines[1].Date.StockAvailableDate);

            // A report whose archive folder cannot be written is not handed back as a written file.
            mapper.currentClientState = "ProductionDKSales-dksales";
            var push = typeof(PricatInventoryMapper).GetMethod("PushToOutFolder", BindingFlags.NonPublic | BindingFlags.Instance);
            // The failure inside PushToOutFolder arrives wrapped in TargetInvocationException
            // because the method is called through reflection.
            Assert.Throws<TargetInvocationException>(() => push.Invoke(mapper, new object[] { report, "INV-1", null }));
        }
    }
}
