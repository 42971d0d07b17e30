/*
 * Turns a waybill or a typed list of order numbers into LTS customs invoices and writes them out,
 * either as one XML file per invoice or as one Excel sheet for them all. The public entry point
 * runs every step in order: it resolves the orders, loads the item measures once, picks the
 * mapping source, stamps the colli count and then writes the output. The measures table is shared
 * by every TaxDocumentMapper built during the call. Database reads go through the DBFacade made in
 * the constructor, and ERP lookups go through factories built on
 * StaticVariables.CurrentHqClientState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ClosedXML.Excel;
using LanriNia.Helpers;
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Shipping.Mappers;
using ValsaTor.Shipping.Models.Apport;
using ValsaTor.Shipping.Models.LTS;

namespace ValsaTor.Shipping.Customs
{
    /// <summary>
    /// Builds the customs invoices for a waybill or a list of orders and writes them to the
    /// customs report folder: one LTS invoice XML per invoice, or one Excel sheet for them all.
    /// SelbeVel invoices come from the UBL invoice files, the other companies' from the ERP
    /// ("ic", the intercompany invoice) or from C5 (any other invoice option).
    /// </summary>
    public class CreateCustomsReport
    {
        /// <summary>
        /// Shared by the waybill lookup and the BOM item query in MapSalesInvoices.
        /// </summary>
        private readonly DBFacade dbFacade;

        public CreateCustomsReport()
        {
            dbFacade = new DBFacade(false);
        }

        /// <summary>
        /// waybillOrOrders is the waybill number when isWaybill is true, else a list of order
        /// numbers separated by comma, semicolon or space. A colli count, when given, is written on
        /// each invoice's first line.
        /// </summary>
        public void CreateLtsReportFromWaybill(string waybillOrOrders, CompanyCode companyCode, bool isWaybill, string transporter, string invoiceOption, string colli, string format)
        {
            // Typed lists are trimmed, stripped of empty entries and de-duplicated, so "1001,
            // 1002;;1001" gives ["1001", "1002"]; the waybill path relies on the query's DISTINCT
            // instead.
            List<string> orders = isWaybill
                ? GetOrdersOnWaybill(waybillOrOrders)
                : waybillOrOrders.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct().ToList();
            Logging.GetInstance().LogInformation($"Customs report for {companyCode} {waybillOrOrders}: orders {string.Join(",", orders)}");

            // Loaded once, before any mapping, and passed to every mapper so item measures are not
            // looked up once per invoice.
            Hashtable apportDimensions = GetApportDimensions();
            // The dataset is only worked out on the ERP/C5 path, because SelbeVel invoices come
            // from files and need none.
            List<Invoice> invoices = companyCode == CompanyCode.SelbeVel
                ? MapInvoiceFiles(orders, apportDimensions, transporter)
                : MapSalesInvoices(orders, GetDataset(companyCode), apportDimensions, transporter, invoiceOption);

            if (!string.IsNullOrEmpty(colli))
            {
                invoices.Where(i => i.InvoiceLines.InvoiceLine.Count > 0).ToList().ForEach(i => i.InvoiceLines.InvoiceLine[0].Colli = colli);
            }

            // CreateDirectory does nothing when the folder already exists, so it can be called on
            // every run.
            string folder = ConfigurationManager.AppSettings["CustomsReportFolder"];
            Directory.CreateDirectory(folder);
            // Any other format value, null included, falls through to the per-invoice XML output.
            if (format == "excel")
            {
                // Splitting on invalid file-name characters and joining the pieces again removes
                // those characters, so company PritelinNO with the typed orders "A/1,B" gives the
                // file name "PritelinNO-A1".
                string name = string.Concat($"{companyCode}-{(isWaybill ? waybillOrOrders : orders.FirstOrDefault())}".Split(Path.GetInvalidFileNameChars()));
                WriteExcel(Path.Combine(folder, name + ".xlsx"), invoices);
                return;
            }

            // Each file is named by InvoiceId and opened without append, so an invoice whose Id is
            // already in the folder replaces that file.
            foreach (Invoice invoice in invoices)
            {
                WriteLts(Path.Combine(folder, invoice.InvoiceId + ".xml"), invoice);
            }
        }

        /// <summary>
        /// The C5 dataset and the ERP dataset of the company: NOK, ENG or DAT.
        /// </summary>
        private static string GetDataset(CompanyCode companyCode)
        {
            // Every company not listed here maps to DAT.
            switch (companyCode)
            {
                case CompanyCode.PritelinNO:
                    return "NOK";
                case CompanyCode.PritelinUK:
                    return "ENG";
                default:
                    return "DAT";
            }
        }

        private List<string> GetOrdersOnWaybill(string waybill)
        {
            // A waybill can carry several parcel rows for the same order, which is why the query
            // takes DISTINCT order numbers; the waybill is passed as a parameter.
            string query = @"SELECT DISTINCT [Orderno] FROM [DatahubMaster].[dbo].[vTabellaeTrackAndTrace] WHERE ParcelNumber = @waybill";
            DataTable dt = dbFacade.GetDataTable(query, new List<SqlParameter> { new SqlParameter("@waybill", waybill) });
            return dt.AsEnumerable().Select(r => Convert.ToString(r["Orderno"])).ToList();
        }

        /// <summary>
        /// Packaging measures of every warehouse item, keyed by item number, taken from the
        /// measures of its base unit.
        /// </summary>
        private static Hashtable GetApportDimensions()
        {
            var dimensions = new Hashtable();
            foreach (var item in new ItemFactory(StaticVariables.CurrentHqClientState).LookupApportItemCollection().value)
            {
                // The detail for the item's base unit is preferred, with the first detail as the
                // fallback; when details is null both lookups give null and the item is skipped
                // below.
                var detail = item.details?.FirstOrDefault(d => d.uom == item.baseUom) ?? item.details?.FirstOrDefault();
                // Items with no detail or no item number are left out of the table, so mappers
                // find no measures for them.
                if (detail == null || item.material == null)
                {
                    continue;
                }

                // The Hashtable indexer overwrites, so when two items share a material number the
                // later one's measures are kept.
                dimensions[item.material] = new ApportItem
                {
                    Itemnumber = item.material,
                    ApportUoM = detail.uom,
                    ApportBaseUoMQty = detail.baseQty.ToString(CultureInfo.InvariantCulture),
                    ApportLength = detail.length.ToString(CultureInfo.InvariantCulture),
                    ApportWidth = detail.width.ToString(CultureInfo.InvariantCulture),
                    ApportHeight = detail.height.ToString(CultureInfo.InvariantCulture),
                    ApportVolume = detail.volumeGoods.ToString(CultureInfo.InvariantCulture),
                    ApportWeight = detail.weight.ToString(CultureInfo.InvariantCulture),
                };
            }

            return dimensions;
        }

        /// <summary>
        /// Maps the UBL invoice files of the invoice folder whose order is one of the orders.
        /// </summary>
        private static List<Invoice> MapInvoiceFiles(List<string> orders, Hashtable apportDimensions, string transporter)
        {
            var invoices = new List<Invoice>();
            // Each XML file in the folder is opened by a mapper just to read its order id, and it
            // is mapped only when that id is one of the requested orders; the match is exact and
            // case-sensitive.
            foreach (string file in Directory.GetFiles(ConfigurationManager.AppSettings["CustomsInvoiceFolder"], "*.xml"))
            {
                var mapper = new TaxDocumentMapper(file, apportDimensions, transporter);
                if (orders.Contains(mapper.GetOrderID()))
                {
                    invoices.Add(mapper.DoMapping());
                }
            }

            return invoices;
        }

        private List<Invoice> MapSalesInvoices(List<string> orders, string dataset, Hashtable apportDimensions, string transporter, string invoiceOption)
        {
            var invoiceFactory = new InvoiceFactory(StaticVariables.CurrentHqClientState);
            var invoices = new List<Invoice>();
            // Any option other than "ic", null included, reads the invoices from C5, one per
            // order.
            if (invoiceOption != "ic")
            {
                foreach (string order in orders)
                {
                    DataTable c5Invoice = invoiceFactory.GetC5InvoiceDatatable(order, dataset);
                    // An order with no C5 rows adds no invoice, so the result can hold fewer
                    // invoices than there were orders.
                    if (c5Invoice.Rows.Count > 0)
                    {
                        invoices.Add(new TaxDocumentMapper(c5Invoice, apportDimensions, null, transporter).DoMapping3(dataset));
                    }
                }

                return invoices;
            }

            // One order can return several sales invoices, and each one becomes its own customs
            // invoice.
            var salesInvoices = orders.SelectMany(o => invoiceFactory.GetSalesInvoiceFromOrderno(o).value).ToList();
            // The PIM items and the BOM rows are read once and shared by the mappers of all the
            // sales invoices.
            BcPimItems pimItems = new ItemFactory(StaticVariables.CurrentHqClientState).GetAllPimItems();
            var bomItems = new BcBomItems
            {
                value = dbFacade.GetDataTable("SELECT [parentItemNo], [lineNo], [type], [no], [description], [unitOfMeasureCode], [quantityPer] FROM [DatahubStaging].[bc_stg].[BomItems]").ParseDataTable<BcBomItem>().ToList()
            };
            foreach (BCSalesInvoice salesInvoice in salesInvoices)
            {
                invoices.Add(new TaxDocumentMapper(salesInvoice, apportDimensions, pimItems, transporter, bomItems).DoMapping2(dataset));
            }

            return invoices;
        }

        private static void WriteLts(string path, Invoice invoice)
        {
            // UTF8Encoding(false) writes the file without a byte-order mark, and append false
            // replaces any existing file at the path.
            using var writer = new StreamWriter(path, false, new UTF8Encoding(false));
            new XmlSerializer(typeof(Invoice)).Serialize(writer, invoice);
            Logging.GetInstance().LogInformation($"LTS invoice {invoice.InvoiceNumber} written to {path}");
        }

        private static void WriteExcel(string path, List<Invoice> invoices)
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Customs");
            // The heading order must match the order of the values array built for each line
            // below.
            string[] headings = { "InvoiceNumber", "InvoiceDate", "Currency", "ProductId", "ProductName", "Quantity", "SalesPrice", "CommodityCode", "CountryOfOrigin", "GrossMass", "NetMass", "Colli" };
            for (int c = 0; c < headings.Length; c++)
            {
                sheet.Cell(1, c + 1).Value = headings[c];
            }

            // Row 1 holds the headings, so the data lines start at row 2.
            int row = 2;
            foreach (Invoice invoice in invoices)
            {
                foreach (InvoiceLine line in invoice.InvoiceLines.InvoiceLine)
                {
                    Product p = line.Products.Product;
                    // Only the first variant of each product reaches the sheet.
                    Variant v = p.Variants.Variant.First();
                    object[] values = { invoice.InvoiceNumber, invoice.InvoiceDate, invoice.InvoiceCurrency, p.ProductId, p.ProductName, v.VariantQty, p.ProductSalesPrice, v.VariantCommodityCode, v.CountryOfOrigin, v.VariantGrossMass, v.VariantNetMass, line.Colli };
                    for (int c = 0; c < values.Length; c++)
                    {
                        // FromObject keeps VariantQty, a double, as a numeric cell, while the text
                        // fields stay text.
                        sheet.Cell(row, c + 1).Value = XLCellValue.FromObject(values[c]);
                    }

                    row++;
                }
            }

            workbook.SaveAs(path);
            // row - 2 is the number of data lines: two invoices with three and two lines leave row
            // at 7, so the log says 5.
            Logging.GetInstance().LogInformation($"Customs sheet with {row - 2} lines written to {path}");
        }
    }
}
