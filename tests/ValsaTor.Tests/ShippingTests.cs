using System.Collections;
using System.Configuration;
using System.Data;
using System.Xml.Linq;
using ClosedXML.Excel;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Shipping;
using ValsaTor.Shipping.Customs;
using ValsaTor.Shipping.Mappers;
using ValsaTor.Shipping.Models.Apport;
using Xunit;

namespace ValsaTor.Tests
{
    public class ShippingTests
    {
        /// <summary>
        /// A SelbeVel UBL invoice file of order "L" + invoiceId in the invoice folder: item 1001
        /// (3 x 100, VAT 75) and the freight item 1655 (40).
        /// </summary>
        private static void WriteInvoiceFile(string invoiceId)
        {
            const string cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
            const string cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
            string Line(string id, string item, string qty, string price, string tax) =>
                $"<cac:InvoiceLine><cbc:ID>{id}</cbc:ID><cbc:InvoicedQuantity>{qty}</cbc:InvoicedQuantity><cbc:InvoiceLineCost>{price}</cbc:InvoiceLineCost><cbc:TariffCode>95030070</cbc:TariffCode><cbc:CountryOfOrigin>CN</cbc:CountryOfOrigin>"
                + $"<cac:TaxTotal><cac:TaxSubtotal><cbc:TaxAmount currencyID=\"DKK\">{tax}</cbc:TaxAmount></cac:TaxSubtotal></cac:TaxTotal><cac:Item><cbc:Name>Item {item}</cbc:Name><cac:SellersItemIdentification><cbc:ID>{item}</cbc:ID></cac:SellersItemIdentification></cac:Item>"
                + $"<cac:Price><cbc:PriceAmount currencyID=\"DKK\">{price}</cbc:PriceAmount></cac:Price></cac:InvoiceLine>";
            string folder = ConfigurationManager.AppSettings["CustomsInvoiceFolder"];
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, invoiceId + ".xml"),
                $"<Invoice xmlns=\"urn:oasis:names:specification:ubl:schema:xsd:Invoice-2\" xmlns:cac=\"{cac}\" xmlns:cbc=\"{cbc}\"><cbc:ID>{invoiceId}</cbc:ID><cbc:IssueDate>2026-12-01</cbc:IssueDate>"
                + $"<cac:OrderReference><cbc:SalesOrderID>{invoiceId}</cbc:SalesOrderID></cac:OrderReference><cac:LegalMonetaryTotal><cbc:LineExtensionAmount currencyID=\"DKK\">340</cbc:LineExtensionAmount><cbc:TaxExclusiveAmount currencyID=\"DKK\">85</cbc:TaxExclusiveAmount></cac:LegalMonetaryTotal>"
                + Line("1", "1001", "3", "100.00", "75.00") + Line("2", "1655", "1", "40.00", "10.00") + "</Invoice>");
        }

        /// <summary>
        /// shipping la-lts-orders: the SelbeVel invoice file of the listed order becomes one LTS
        /// invoice XML in the customs report folder; the freight item only sets the freight amount,
        /// and an item the warehouse does not know gets the fallback weight.
        /// </summary>
        [Fact]
        public void LaLtsOrders_WritesTheLtsInvoiceOfTheOrdersInvoiceFile()
        {
            string invoiceId = "LA" + Random.Shared.Next(100000, 999999);
            WriteInvoiceFile(invoiceId);

            new ShippingBroker().RunCycle("la-lts-orders", "L" + invoiceId, "DHL", "", "");

            var invoice = XDocument.Load(Path.Combine(ConfigurationManager.AppSettings["CustomsReportFolder"], invoiceId + ".xml")).Root;
            Assert.Equal(("2026-12-01", "300", "75", "40", "DKK"), ((string)invoice.Element("InvoiceDate"), (string)invoice.Element("InvoiceAmount"), (string)invoice.Element("VATAmount"), (string)invoice.Element("FreightAmount"), (string)invoice.Element("InvoiceCurrency")));
            var line = invoice.Element("InvoiceLines").Elements("InvoiceLine").Single();
            Assert.Equal(invoiceId + "-1", (string)line.Element("InvoiceLineId"));
            var variant = line.Descendants("Variant").Single();
            Assert.Equal(("1001", "3", "6.48", "95030070"), ((string)variant.Element("VariantSKU"), (string)variant.Element("VariantQty"), (string)variant.Element("VariantGrossMass"), (string)variant.Element("VariantCommodityCode")));
        }

        /// <summary>
        /// shipping ccuk-excel-waybill, ccno-excel-waybill and la-excel-waybill write the invoices
        /// as one Excel sheet instead (their waybill lookup needs SQL Server; the SelbeVel invoice
        /// files are reached here by order list), one row per invoice line, with the colli on the
        /// invoice's first line.
        /// </summary>
        [Fact]
        public void ExcelCustomsReport_WritesOneSheetRowPerInvoiceLine()
        {
            string invoiceId = "LX" + Random.Shared.Next(100000, 999999);
            WriteInvoiceFile(invoiceId);

            new CreateCustomsReport().CreateLtsReportFromWaybill("L" + invoiceId, CompanyCode.SelbeVel, false, "DHL", "", "2", "excel");

            using var workbook = new XLWorkbook(Path.Combine(ConfigurationManager.AppSettings["CustomsReportFolder"], $"SelbeVel-L{invoiceId}.xlsx"));
            var sheet = workbook.Worksheet("Customs");
            Assert.Equal(2, sheet.LastRowUsed().RowNumber());
            Assert.Equal(new[] { invoiceId, "2026-12-01", "DKK", "1001", "3", "95030070", "CN", "6.48", "2" },
                new[] { 1, 2, 3, 4, 6, 8, 9, 10, 12 }.Select(c => sheet.Cell(2, c).GetFormattedString()));
        }

        /// <summary>
        /// shipping ccno-lts-orders, ccuk-lts-orders and ccdk-lts-orders with invoice option "ic"
        /// (the ERP's intercompany sales invoice; BOMs come from SQL Server): a BOM line becomes
        /// its components with the parent's amount shared out, tariff and origin come from the
        /// product master, freight and comment lines give no line.
        /// </summary>
        [Fact]
        public void LtsInvoiceFromSalesInvoice_ExplodesBomsAndTakesTariffsFromTheProductMaster()
        {
            var salesInvoice = new BCSalesInvoice
            {
                number = "INV-9", invoiceDate = "2026-12-02", currencyCode = "NOK", totalAmountIncludingTax = 500, totalTaxAmount = 100,
                salesInvoiceLines = new List<SalesInvoiceLine>
                {
                    new SalesInvoiceLine { sequence = 10000, lineType = "Item", lineObjectNumber = "KIT-1", description = "Kit", quantity = 2, unitPrice = 30, totalTaxAmount = 15 },
                    new SalesInvoiceLine { sequence = 20000, lineType = "Item", lineObjectNumber = "2001", description = "Paint", quantity = 1, unitPrice = 12.5, totalTaxAmount = 3 },
                    new SalesInvoiceLine { sequence = 30000, lineType = "Item", lineObjectNumber = "25310", description = "Freight", quantity = 1, unitPrice = 49 },
                    new SalesInvoiceLine { sequence = 40000, lineType = "Comment", lineObjectNumber = "", description = "Thanks" },
                },
            };
            var dimensions = new Hashtable { { "2001", new ApportItem { Itemnumber = "2001", ApportWeight = "1.25" } } };
            var pim = new BcPimItems { value = new List<BcPimItem> { new BcPimItem { itemNo = "2001", tariffNo = "32131000", countryOfOrigin = "DE" } } };
            var bom = new BcBomItems { value = new List<BcBomItem> { new BcBomItem { parentItemNo = "KIT-1", no = "3001", quantityPer = 4 }, new BcBomItem { parentItemNo = "KIT-1", no = "3002", quantityPer = 1 } } };

            var invoice = new TaxDocumentMapper(salesInvoice, dimensions, pim, "DHL", bom).DoMapping2("NOK");

            Assert.Equal(("Example Crafts Norway", "49", "72.5"), (invoice.BillTo.Name, invoice.FreightAmount, invoice.InvoiceAmount));
            var variants = invoice.InvoiceLines.InvoiceLine.Select(l => l.Products.Product.Variants.Variant.Single()).ToList();
            Assert.Equal(new[] { "3001", "3002", "2001" }, variants.Select(v => v.VariantSKU));
            Assert.Equal(new[] { 8.0, 2.0, 1.0 }, variants.Select(v => v.VariantQty));
            Assert.Equal(new[] { "3.75", "15", "12.5" }, invoice.InvoiceLines.InvoiceLine.Select(l => l.Products.Product.ProductSalesPrice));
            Assert.Equal(("32131000", "DE", "1.25"), (variants[2].VariantCommodityCode, variants[2].CountryOfOrigin, variants[2].VariantGrossMass));
            Assert.Equal(("95030070", "CN"), (variants[0].VariantCommodityCode, variants[0].CountryOfOrigin));
            // The kit's components share its tax and get line ids of their own.
            Assert.Equal("18", invoice.VATAmount);
            Assert.Equal(3, invoice.InvoiceLines.InvoiceLine.Select(l => l.InvoiceLineId).Distinct().Count());
        }

        /// <summary>
        /// The other invoice options read the C5 sales invoice (SQL Server): a row without tariff
        /// number gets the default code with zero weight, and the VAT total sums the line amounts.
        /// </summary>
        [Fact]
        public void LtsInvoiceFromC5Invoice_DefaultsMissingTariffs()
        {
            var table = new DataTable();
            foreach (var column in new[] { "REFERENCENUMBER", "DOCUMENTDATE", "INVOICEAMOUNT", "VATAMOUNT", "CURRENCY", "LINENUMBER", "ITEMNUMBER", "TXT", "CalculatedPrice", "QTY", "TARIFFNUMBER", "COUNTRYOFORIGIN", "AMOUNT" })
            {
                table.Columns.Add(column, typeof(object));
            }
            table.Rows.Add("SO-7", new DateTime(2026, 12, 3), 200.0, 50.0, "GBP", 1, "2001", "Paint", 10.0, 4, "32131000", "DE", 40.0);
            table.Rows.Add("SO-7", new DateTime(2026, 12, 3), 200.0, 50.0, "GBP", 2, "2002", "Brush", 5.0, 2, "", "", 10.0);
            var dimensions = new Hashtable { { "2001", new ApportItem { ApportWeight = "1.25" } }, { "2002", new ApportItem { ApportWeight = "0.2" } } };

            var invoice = new TaxDocumentMapper(table, dimensions, null, "DHL").DoMapping3("ENG");

            Assert.Equal(("SO-7", "2026-12-03", "GB000000000000", "50", "50"), (invoice.InvoiceId, invoice.InvoiceDate, invoice.ShipTo.Eori, invoice.InvoiceAmount, invoice.VATAmount));
            var brush = invoice.InvoiceLines.InvoiceLine[1].Products.Product.Variants.Variant.Single();
            Assert.Equal(("95030070", "CN", "0.000"), (brush.VariantCommodityCode, brush.CountryOfOrigin, brush.VariantGrossMass));
            Assert.Equal("1.25", invoice.InvoiceLines.InvoiceLine[0].Products.Product.Variants.Variant.Single().VariantGrossMass);
        }

        /// <summary>
        /// shipping CheckForReadyOutDocuments reads the warehouse's type 4 telegrams (SQL Server)
        /// and parses each with DeserializeXml before building the track-and-trace mail; a DOCTYPE
        /// is refused.
        /// </summary>
        [Fact]
        public void DeserializeXml_ReadsTheType4TelegramAndRefusesADoctype()
        {
            string xml = "<Header Type=\"4\" Typename=\"SalesOrderInformation\" Created=\"2026-12-01T10:00:00\" Order=\"S123\"><Detail Orderitem=\"1\" Material=\"2001\" Desc=\"Blå maling\" Qtyconf=\"2\"/></Header>";

            var telegram = (ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader)new ShippingBroker().DeserializeXml(xml, typeof(ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader));

            var detail = telegram.Detail.Single();
            Assert.Equal(("S123", "2001", "Blå maling", 2m), (telegram.Order, detail.Material, detail.Desc, detail.Qtyconf));
            var refused = Assert.Throws<InvalidOperationException>(() => new ShippingBroker().DeserializeXml("<!DOCTYPE Header []>" + xml, typeof(ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader)));
            Assert.IsType<System.Xml.XmlException>(refused.InnerException);
        }
    }
}
