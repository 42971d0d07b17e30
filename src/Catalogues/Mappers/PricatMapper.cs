/*
 * Builds an outgoing price catalogue from database rows and archives it as XML.
 * GeneratePricatCatalogue drives a run: it loads the rows for the current client state and price
 * list into InDocument, DoMapping turns them into a Document with header, parties and one line per
 * supplier item, and SaveToArchive serializes that document into the archive folder. In test mode
 * the source rows are also written to an Excel workbook beside the XML. Progress is reported
 * through CurrentMaxItems and CurrentProcessedItems, whose setter raises PricatMappingUpdate. The
 * run parameters set by the constructor are read throughout, so one instance serves one catalogue
 * run.
 */
using LanriNia.Helpers;
using System;
using System.Collections.Generic;
using CsvHelper;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using ValsaTor.Helpers;
using ValsaTor.Common;
using ValsaTor.Catalogues.Models;
using ClosedXML.Excel;
using System.Web;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Mappers
{
    public class PricatMapper
    {
        private List<string> CurrentCatalogueCodes;
        public string CurrentPriceListCode;
        /// <summary>
        /// Dataset name used to filter the source view and to choose the sender company.
        /// ExportToExcel and SaveToArchive replace a null value with the DK sales state before
        /// looking up its folder short name.
        /// </summary>
        public string currentClientState { get; set; }
        public string currentDocid { get; set; }
        /// <summary>
        /// Source rows loaded by GeneratePricatCatalogue. DoMapping reads them and the Excel export
        /// writes them, so this must be filled before mapping.
        /// </summary>
        public DataTable InDocument { get; set; }
        public bool IsTest { get; set; }
        public GeneralCatalogue currentCatalog { get; set; }
        public string CustomerNumber { get; set; }
        private int _currentProcessedItems;

        public event EventHandler PricatMappingUpdate;

        private SqlConnection datahubConnection { get; set; }
        private DBFacade dBFacade;

        /// <summary>
        /// Number of distinct supplier items in the run. DoMapping sets it before its line loop so
        /// listeners can measure progress against it.
        /// </summary>
        public int CurrentMaxItems { get; set; }
        public int CurrentProcessedItems
        {
            get { return _currentProcessedItems; }
            // Every assignment raises PricatMappingUpdate synchronously, including the reset to
            // zero, each increment and the final jump to the maximum.
            set { _currentProcessedItems = value; PricatMappingUpdate?.Invoke(this, new EventArgs()); }
        }

        /// <summary>
        /// Hidden so that an instance can only be built with the full set of run parameters.
        /// </summary>
        private PricatMapper()
        {
        }

        /// <summary>
        /// Stores the run parameters without validating them. A null catalogue shows up later as an
        /// exception inside GeneratePricatCatalogue's try block and comes back as a failure
        /// message.
        /// </summary>
        public PricatMapper(string docid, string clientstate, bool isTest, string customerNumber, string priceListCode, GeneralCatalogue catalogue)
        {
            currentClientState = clientstate;
            CurrentPriceListCode = priceListCode;
            currentDocid = docid;
            IsTest = isTest;
            dBFacade = new DBFacade(false);
            CurrentCatalogueCodes = new List<string>();
            currentCatalog = catalogue;
            CustomerNumber = customerNumber;
        }

        /// <summary>
        /// Runs one catalogue end to end and returns a pair. On success the flag is true and the
        /// string is the archived XML file name, not the full path. On failure the flag is false
        /// and the string is an error message, because every exception is caught below and turned
        /// into that result.
        /// </summary>
        public Tuple<bool, string> GeneratePricatCatalogue()
        {
            CurrentMaxItems = 0;
            // Progress is reset before loading so listeners see a fresh run, and this assignment
            // raises the update event once.
            CurrentProcessedItems = 0;

            try
            {
                InDocument = GetPricatCatalogue();

                // An empty result means no rows matched the legacy dataset, price list and client
                // state. The exception is reported as not found through the catch below.
                if (InDocument.Rows.Count == 0)
                    throw new Exception($"Catalogue {currentDocid} in {currentClientState} not found");

                DataRow erroredLine;

                // DoMapping also sets CurrentMaxItems and advances progress while it runs.
                var mapped = DoMapping(IsTest, out erroredLine);

                if (erroredLine != null && !string.IsNullOrEmpty(erroredLine.Field<string>("Line supplier item number")))
                {
                    Serilog.Log.Logger.Error("Error while mapping line: {LineNo}", erroredLine.Field<string>("Line supplier item number"));

                    return new Tuple<bool, string>(false, "Error while mapping line: " + erroredLine.Field<string>("Line supplier item number"));
                }

                if (mapped == null)
                    throw new Exception("Catalogue " + currentDocid + " Not created");

                // SaveToArchive must run before the Excel export, because it creates the archive
                // folder that ExportToExcel writes into without creating it.
                var filename = SaveToArchive(mapped, currentDocid);

                if (IsTest)
                {
                    // Reuses the archived name with a new extension, so BC_Pricat_out_X_42.xml
                    // becomes BC_Pricat_out_X_42.xlsx in the same folder.
                    string path = Path.GetFileNameWithoutExtension(filename) + ".xlsx";

                    ExportToExcel(InDocument, path);
                }

                return new Tuple<bool, string>(true, filename);
            }
            catch (Exception ex)
            {
                return new Tuple<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// Writes a DataTable as a one-sheet workbook into the client state's archive folder. The
        /// workbook is saved to a memory stream first and then copied to disk. The folder path is
        /// built the same way as in SaveToArchive, so the workbook lands next to the XML.
        /// </summary>
        private void ExportToExcel(DataTable dt, string filename)
        {
            XLWorkbook wb = new();
            wb.Worksheets.Add(dt, "Exceldata");

            MemoryStream stream = new();
            wb.SaveAs(stream);
            stream.Position = 0;

            string path = System.Configuration.ConfigurationManager.AppSettings["CatalogueArchiveFolder"];
            if (IsTest)
                path = Path.Combine(path, "Test");
            else
                path = Path.Combine(path, "Prod");

            // The null client state is replaced on the instance itself, so later steps also see
            // the DK sales state.
            if (currentClientState == null)
                currentClientState = "ProductionDKSales-dksales";

            // The last folder level is the short name looked up by the full client state string.
            path = Path.Combine(path, StaticVariables.Clientstates[currentClientState].ShortName);

            filename = Path.Combine(path, filename);

            // Any existing workbook with the same name is removed before writing.
            if (File.Exists(filename))
                File.Delete(filename);

            using var file = new FileStream(filename, FileMode.Create, FileAccess.Write);

            stream.WriteTo(file);
        }

        /// <summary>
        /// Loads every source row for the run from the pricing view, filtered by legacy dataset,
        /// price list code and client state. All three values are passed as SQL parameters.
        /// </summary>
        private DataTable GetPricatCatalogue()
        {
            // The legacy dataset defaults to DAT and is overridden by client state. The customer
            // number check comes last, so for that customer TYS wins over NOK or CC2.
            var legacydataset = "DAT";

            if (currentClientState == "ProductionNOSales-nosales") legacydataset = "NOK";
            if (currentClientState == "ProductionSESales-sesales") legacydataset = "CC2";
            if (CustomerNumber == "507419") legacydataset = "TYS";

            var query = @$"SELECT * FROM [DatahubSubscriber_FullDatasets].[pricat].[vCatalogTC_BC_B2B] 
              WHERE LegacyDataset = @legacydataset AND priceListCode = @pricelistcode AND dataset = @ClientState";

            List<SqlParameter> parameters = new List<SqlParameter>()
            {
                new SqlParameter("@legacydataset", legacydataset),
                new SqlParameter("@pricelistcode", CurrentPriceListCode),
                new SqlParameter("@ClientState", currentClientState),
             };

            return SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
        }

        /// <summary>
        /// Builds the catalogue Document from InDocument. Header, body and parties come from the
        /// first row and the catalogue settings, and lines come from the rows grouped by supplier
        /// item number. erroredLine is set to the item being mapped during the loop and cleared
        /// once the loop finishes. When InDocument is empty, a Document with no header or body is
        /// returned.
        /// </summary>
        private Document DoMapping(bool istest, out DataRow erroredLine)
        {
            erroredLine = null;
            var catalogformat = currentCatalog.CatalogFormat.ToString();
            Document document = new Document();

            if (InDocument.Rows.Count > 0)
            {
                var companyGLN = "";
                var companyName = "";
                var companyVAT = "";

                // Picks the sender company details by client state. Any other state leaves all
                // three values empty, and the SE state sets no GLN.
                switch (currentClientState)
                {
                    case "ProductionDKSales-dksales":
                        companyGLN = "5790001704735";
                        companyName = "Pritelin Company A/S";
                        companyVAT = "28692927";
                        break;
                    case "ProductionNOSales-nosales":
                        companyGLN = "7080010003799";
                        companyName = "Pritelin Company AS";
                        companyVAT = "991477756";
                        break;
                    case "ProductionSESales-sesales":
                        companyName = "Pritelin Company AB";
                        companyVAT = "5566720875";
                        break;
                }

                // Header and body values come only from the first row, so the rows are expected to
                // share these values.
                var row = InDocument.Rows[0];
                document.Version = "0";

                var header = new Header();
                document.Header = header;

                header.SenderEndpointID = new SenderEndpointID()
                {
                    Qualifier = row["Header_Sender Qualifier"].ToString(),
                    Text = Convert.ToDouble(row["Header_Sender ID"])
                };

                header.ReceiverEndpointID = new ReceiverEndpointID()
                {
                    Qualifier = row["Header_Receiver Qualifier"].ToString(),
                    Text = catalogformat
                };

                header.CreatedDate = row["Header_Interchange date"].ToString();
                header.CreatedTime = row["Header_Interchange time"].ToString();
                // The document number grows with each earlier production run for the same doc id
                // and receiver VAT; see GetDocumentNumber.
                header.EDIRefNo = GetDocumentNumber(currentDocid, currentCatalog.ReceiverVAT, istest);
                header.Test = istest;
                header.AcknowledgementRequest = "No";
                header.MailBounce = false;

                var body = new Body();
                document.Body = body;

                body.DocumentType = row["Body_Document type"].ToString();
                body.DocumentNo = header.EDIRefNo;
                // References the previous run's number. For example, EDIRefNo 4 references 3, and
                // a first run with number 1 references 0.
                body.ReferencedCatalogueNo = body.DocumentNo - 1;
                body.DocumentDate = row["Body_Document date"].ToString();
                // Validity dates come from the catalogue settings rather than the rows, formatted
                // as year-month-day.
                body.StartDateCatalogue = currentCatalog.StartingDate.ToString("yyyy-MM-dd");
                body.EndDateCatalogue = currentCatalog.EndingDate.ToString("yyyy-MM-dd");

                body.CurrencyCode = row["Body_Currency code"].ToString();
                body.SeasonText = currentCatalog.DocID;
                body.CatalogueName = currentCatalog.CatalogueName;
                body.CatalogueFunctionCode = Convert.ToInt32(row["Body_/Document/Body/CatalogueFunctionCode"]);

                var references = new References();
                var ref1 = new Ref() { Type = row["References_Reference type"].ToString(), Reference = row["References_Reference"].ToString() };
                // The second reference carries the run's doc id rather than a row value.
                var ref2 = new Ref() { Type = row["References_Reference type2"].ToString(), Reference = currentDocid };

                references.Ref = new List<Ref>();
                references.Ref.Add(ref1);
                references.Ref.Add(ref2);

                body.References = references;

                var parties = new Parties();
                parties.Party = new List<Party>();
                body.Parties = parties;

                // The first party is the receiver from the catalogue settings, whose GLN also
                // serves as its endpoint id. The second party is the sender company chosen above.
                var party1 = new Party()
                {
                    Type = row["Parties1_Party type"].ToString(),
                    No = currentCatalog.ReceiverGLN,
                    Name = currentCatalog.ReceiverName,
                    VATRegNo = currentCatalog.ReceiverVAT,
                    EndpointId = currentCatalog.ReceiverGLN
                };

                var party2 = new Party()
                {
                    Type = row["Parties2_Party type"].ToString(),
                    No = companyGLN,
                    Name = companyName,
                    VATRegNo = companyVAT
                };

                parties.Party.Add(party1);
                parties.Party.Add(party2);

                var lines = new Lines();
                lines.Line = new List<Line>();
                body.Lines = lines;

                int lineNumber = 1;

                var debref = row["debref"].ToString();
                var dataset = row["Dataset"].ToString();

                // Groups rows by supplier item number with ordinal comparison, so numbers that
                // differ only in case become separate lines. Each group becomes one line: its
                // first row supplies the line fields, and every row adds one price tier. For
                // example, three rows for item A with minimum quantities 1, 10 and 50 give one
                // line with three deals.
                var items = InDocument.AsEnumerable()
                    .GroupBy(row => row["Line supplier item number"].ToString() ?? string.Empty, StringComparer.Ordinal)
                    .ToList();

                // The progress maximum counts groups, not rows.
                CurrentMaxItems = items.Count;

                foreach (var item in items)
                {
                    var firstItem = item.First();
                    var currentItemPrices = item;

                    erroredLine = firstItem;

                    var line = new Line();

                    line.LineNo = lineNumber.ToString();

                    // For this debref in the NOK dataset, the line number is the supplier item
                    // number instead of the running counter.
                    if (debref == "9999116" && dataset == "NOK") line.LineNo = firstItem["Line supplier item number"].ToString();

                    line.RequestNotification = "2";
                    line.UnitsperParcel = firstItem["UnitsperParcel"].ToString();

                    line.Width = new Width()
                    {
                        Unitofmeasure = "CM",
                        Text = firstItem["Line_Product width"].ToString()
                    };

                    line.Height = new Height()
                    {
                        Unitofmeasure = "CM",
                        Text = firstItem["Line_Product height"].ToString()
                    };

                    line.Depth = new Depth()
                    {
                        Unitofmeasure = "CM",
                        Text = firstItem["Line_Product depth"].ToString()
                    };

                    line.NetContent = new NetContent()
                    {
                        Unitofmeasure = "",
                        Text = 1
                    };

                    line.ItemNo = firstItem["Line supplier item number"].ToString();
                    line.Description = firstItem["Line description"].ToString();
                    line.Description2 = firstItem["Line description 2"].ToString();
                    line.GrossWeight = firstItem["Line gross weight"].ToString();
                    line.NetWeight = firstItem["Line net weight"].ToString();
                    line.ProductCategory = firstItem["Line article group"].ToString();
                    line.ItemLabel = firstItem["EnvironmentMarks"].ToString();
                    line.Alias = firstItem["Alias"].ToString();

                    var quantities = new Quantities();
                    QuantityGroup quantityGroup = new QuantityGroup();
                    quantities.QuantityGroup = quantityGroup;

                    quantityGroup.Type = firstItem["QuantityGroup_Line quantity type"].ToString();
                    quantityGroup.Quantity = Convert.ToDouble(firstItem["QuantityGroup_Line quantity"]);
                    quantityGroup.UnitOfMeasure = firstItem["QuantityGroup_Line unit of measure"].ToString();


                    line.Quantities = quantities;

                    line.MinimumQuantity = Convert.ToInt32(firstItem["Line minimum quantity"]);
                    line.UnitofMeasure = firstItem["Line unit of measure"].ToString();

                    // An item without a price is skipped before lineNumber and
                    // CurrentProcessedItems are incremented. Line numbers therefore stay
                    // consecutive over the written items, and the assignment after the loop still
                    // moves progress to the maximum.
                    if (firstItem["Line unit price"] == DBNull.Value)
                    {
                        Serilog.Log.Information("No price on item: " + line.ItemNo + " skipping...");
                        continue;
                    }

                    // The line price is taken only from the group's first row; other rows
                    // contribute only to ItemDeals.
                    line.UnitPrice = Convert.ToDouble(firstItem["Line unit price"]);

                    line.BrandCode = firstItem["Line brand code"].ToString();
                    line.BrandName = firstItem["Line brand name"].ToString();

                    // A zero or negative retail price is written as 0; for example, -5 becomes 0.
                    var retailprice = Convert.ToDouble(firstItem["Line retail price"]);
                    if (retailprice > 0)
                        line.RetailPrice = retailprice;
                    else
                        line.RetailPrice = 0;

                    line.CountryOfOrigin = firstItem["CountryOfOrigin"].ToString();
                    line.DelPriority = firstItem["OVARER"].ToString();
                    line.ItemEanNo = firstItem["ItemEanNo"].ToString();

                    line.TariffNo = firstItem["ItemTariffNumber"].ToString();

                    line.ProductCategoryLevel1 = firstItem["CategoryOne"].ToString();
                    line.ProductCategoryLevel2 = firstItem["CategoryTwo"].ToString();
                    line.ProductCategoryLevel3 = firstItem["CategoryThree"].ToString();

                    line.ProductCategoryIdLevel1 = firstItem.Field<string>("Category1ID");
                    line.ProductCategoryIdLevel2 = firstItem.Field<string>("Category2ID");
                    line.ProductCategoryIdLevel3 = firstItem.Field<string>("Category3ID");

                    line.UnitsperInner = firstItem["UnitsPerInner"].ToString();
                    line.UnitsperMaster = firstItem["UnitsPerMaster"].ToString();

                    var taxsubtotals = new TaxSubtotals();

                    var taxsubtotal = new TaxSubtotal();
                    taxsubtotals.TaxSubtotal = taxsubtotal;

                    // For this price list code the tax percent is fixed at 0. For any other code
                    // it comes from the first row.
                    if (CurrentPriceListCode == "12EU_X_X_507419")
                    {
                        taxsubtotal.TaxCategory = new TaxCategory()
                        {
                            ID = "S",
                            Percent = 0,
                            TaxScheme = new TaxScheme() { ID = "VAT" }
                        };
                    }
                    else
                    {
                        taxsubtotal.TaxCategory = new TaxCategory()
                        {
                            ID = "S",
                            Percent = Convert.ToDouble(firstItem["TaxSubtotals_Line tax percent"]),
                            TaxScheme = new TaxScheme() { ID = "VAT" }
                        };
                    }

                    line.TaxSubtotals = taxsubtotals;

                    var refs = new References();
                    refs.Ref = new List<Ref>();

                    refs.Ref.Add(new Ref()
                    {
                        Type = firstItem["Line_Reference type"].ToString(),
                        Reference = firstItem["Line_Reference_Reference"].ToString()
                    });

                    line.References = refs;

                    line.Classification = new Classification()
                    {
                        Text = firstItem["Goods Classification_Code for goods classification"].ToString(),
                        Type = firstItem["Goods Classification_Classification code"].ToString()
                    };

                    line.isOrderableUnit = "true";

                    var packagemarks = new PackageMarks()
                    {
                        PackageMarksGroup = new List<PackageMarksGroup>()
                    };

                    var pg1 = new PackageMarksGroup();

                    var environment1 = new Models.Environment();
                    environment1.Type = "xsd:string";
                    environment1.Text = firstItem["PackageMarks1_Packaging mark environment"].ToString();

                    pg1.Environment = environment1;

                    var pg2 = new PackageMarksGroup();

                    var environment2 = new Models.Environment();
                    environment2.Type = "xsd:string";
                    environment2.Text = firstItem["PackageMarks2_Packaging mark environment"].ToString();

                    pg2.Environment = environment2;

                    packagemarks.PackageMarksGroup.Add(pg1);
                    packagemarks.PackageMarksGroup.Add(pg2);

                    var mediaData = new MediaData();
                    mediaData.URL = new List<URL>();

                    mediaData.URL.Add(new URL()
                    {
                        Type = firstItem["MediaData1_Media data URL type"].ToString(),
                        Format = firstItem["MediaData1_Media data URL file extensien"].ToString(),
                        Text = firstItem["MediaData1_Media data URL file name"].ToString(),
                        Name = ""
                    });

                    mediaData.URL.Add(new URL()
                    {
                        Type = firstItem["MediaData2_Media data URL type"].ToString(),
                        Format = firstItem["MediaData2_Media data URL file extensien"].ToString(),
                        Text = firstItem["MediaData2_Media data URL file name"].ToString(),
                        Name = line.ItemNo + "_1.jpg"
                    });

                    line.MediaData = mediaData;

                    // A non-empty contract attribute gives the line one value pair, with the
                    // attribute as type and true as text. The attribute is also copied into
                    // Rensato_PRICE_CONTRACT_ITEM below.
                    var productAttributeProp = firstItem["ADDPRODUCTATTRIBUTEPROP"].ToString();

                    if (!String.IsNullOrEmpty(productAttributeProp))
                    {
                        var pav = new ProductAttributeValuePairs();
                        pav.Type = productAttributeProp;
                        pav.Text = "true";

                        line.ProductAttributeValuePairs = new List<ProductAttributeValuePairs>();
                        line.ProductAttributeValuePairs.Add(pav);
                    }
                    else
                    {
                        line.ProductAttributeValuePairs = null;
                    }

                    // The second packaging mark text is split on the pipe sign into one value pair
                    // per mark. When it is present it replaces the list built above, so the
                    // contract attribute pair is not kept. For example, A|B gives two pairs of
                    // type Mærkning with texts A and B.
                    var packagingMarks = firstItem["PackageMarks2_Packaging mark environment"].ToString();

                    if (!String.IsNullOrEmpty(packagingMarks))
                    {
                        var marks = packagingMarks.Split('|');

                        line.ProductAttributeValuePairs = new List<ProductAttributeValuePairs>();

                        foreach (var mark in marks)
                        {
                            var pav = new ProductAttributeValuePairs();
                            pav.Type = "Mærkning";
                            pav.Text = mark;

                            line.ProductAttributeValuePairs.Add(pav);
                        }
                    }


                    line.Rensato_UOM = firstItem["SalesPackUnit_Mercelvalue"].ToString();
                    line.Rensato_UOM_LOGISTIC = firstItem["SalesQtyUnit"].ToString();
                    line.Rensato_QUANTITY_UOM_LOGISTIC = firstItem["SalesPackQty"].ToString();

                    var upp = firstItem["SalesPackQty"].ToString();
                    var upi = firstItem["SalesQty"].ToString();
                    var rpp = firstItem["RetailPackQty_PIMvalue"].ToString();

                    line.Rensato_STOCK = "Lagervare";
                    line.Rensato_LEAD = "2";
                    line.Rensato_PACKED = firstItem["ItemSalesPackQTYDescription"].ToString();
                    line.Rensato_SUPPLIER_CATEGORY = firstItem["categories"].ToString();
                    line.Rensato_COUNTRY_CODE = firstItem["CountryOfOrigin"].ToString();
                    line.Rensato_PRICE_ACTION = "UPDATE";
                    // The price text always uses a dot as decimal separator, so a culture that
                    // prints 12,5 yields 12.5.
                    line.Rensato_PRICE_AMOUNT = line.UnitPrice.ToString().Replace(",", ".");
                    line.Rensato_PRICE_CURRENCY = "DKK";
                    line.Rensato_PRICE_QUANTITY_UOM = "1";

                    // The compare price is the unit price divided by a pack multiplier. The
                    // multiplier is the sales pack quantity alone when it equals the retail pack
                    // quantity, and their product otherwise. For example, price 120 with
                    // quantities 6 and 6 gives 20, and with 6 and 4 gives 120 / 24 = 5. The result
                    // is rounded to two decimals and written with a dot.
                    if (!String.IsNullOrEmpty(upp))
                    {
                        double upp_dbl = Convert.ToDouble(upp);
                        double rpp_dbl = Convert.ToDouble(rpp);
                        double multipler = 1;

                        if (upp_dbl == rpp_dbl)
                            multipler = upp_dbl;
                        else
                            multipler = upp_dbl * rpp_dbl;

                        double d = line.UnitPrice / multipler;

                        line.Rensato_PRICE_COMPARE_PRICE = Math.Round(d, 2).ToString().Replace(",", ".");
                    }

                    line.Rensato_PRICE_COMPARE_UOM = firstItem["SalesQtyUnit"].ToString();
                    line.Rensato_PRICE_CONTRACT_ITEM = productAttributeProp;

                    List<Models.ItemPriceByMOQ> itemDeals = new();

                    // Every row in the item's group, including the first, becomes one
                    // minimum-quantity price tier, kept in source row order.
                    foreach (var groupedItem in currentItemPrices)
                    {
                        var deal = new ItemPriceByMOQ
                        {
                            MinimumQuantity = Convert.ToInt32(groupedItem["Line minimum quantity"]),
                            UnitPrice = Convert.ToDecimal(groupedItem["Line unit price"])
                        };
                        itemDeals.Add(deal);
                    }

                    line.ItemDeals = itemDeals;

                    lines.Line.Add(line);

                    lineNumber++;
                    CurrentProcessedItems++;
                }

                // Only the Alltron format carries the full category tree, which is built after all
                // lines are mapped.
                if (currentCatalog.CatalogFormat == PriCatCatalogFormat.Alltron)
                {
                    document.Body.ProductCategoryHierarchy = GetProductCategoryHierarchy();
                }

                erroredLine = null;
            }

            // Forces progress to the maximum, which covers skipped items and also the empty case
            // where both values are zero.
            CurrentProcessedItems = CurrentMaxItems;

            return document;
        }

        /// <summary>
        /// Returns the next document number. In test mode it is 1; otherwise it is the count of
        /// logged production runs for this doc id and receiver VAT, excluding PunchoutWebAssortment
        /// entries, plus one. For example, three logged runs give 4.
        /// </summary>
        private int GetDocumentNumber(string docId, string receiverVat, bool istest)
        {
            if (istest)
                return 1;

            var query = @"SELECT COUNT(*)
                           FROM [DatahubMaster].[masterdb].[BcCatalogGeneratorLog]
                           WHERE [DocId] = @docId
                           AND ReceiverVAT = @receiverVat
                           AND ISNULL([CatalogFormat], N'') <> N'PunchoutWebAssortment'
                           AND TestMode = 0";

            var parameters = new List<SqlParameter> {
                new SqlParameter("@docId", docId),
                new SqlParameter("@receiverVat", receiverVat)
            };

            var dataTable = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

            if (dataTable.Rows.Count > 0)
                return Convert.ToInt32(dataTable.Rows[0][0]) + 1;
            else
                return 1;
        }

        /// <summary>
        /// Loads the three-level category tree for the catalogue language and nests it into level
        /// 1, level 2 and level 3 objects. Rows arrive sorted by the three ids. The loop therefore
        /// only watches for changes in the level 1 and level 2 ids, closing the open level 2
        /// object, and the open level 1 object too when that id changes.
        /// </summary>
        public ProductCategoryHierarchy GetProductCategoryHierarchy()
        {
            var productCategoryHierarchy = new ProductCategoryHierarchy();
            productCategoryHierarchy.ProductCategoryLevel1 = new List<ProductCategoryLevel1>();

            var query = @$"SELECT CAST(cvlt1.KeyValue AS INT) AS [Category1ID],
                                  cvlt1.Value AS [Category1Name],
                                  CAST(cvlt2.KeyValue AS INT) AS [Category2ID],
                                  cvlt2.Value AS [Category2Name],
                                  CAST(cvlt3.KeyValue AS INT) AS [Category3ID],
                                  cvlt3.Value AS [Category3Name]
                           FROM [DatahubMaster].[masterdb].[CVLListTranslation] cvlt3
                           JOIN [DatahubConfig].[MappingSheet].[ISO639Mappings] ism ON ism.[PimLanguageCode] = @languageCode
                           JOIN [DatahubMaster].[masterdb].[CVLListTranslation] cvlt2 ON cvlt2.[KeyValue] = cvlt3.[InRiverParentKey]
                           			              AND cvlt2.[CVLName] = 'Category2'
                           			              AND cvlt2.[ISOLanguageCode] = ism.[PimLanguageCode]
                           JOIN [DatahubMaster].[masterdb].[CVLListTranslation] cvlt1 ON cvlt1.[KeyValue] = cvlt2.[InRiverParentKey]
                           				    AND cvlt1.[CVLName] = 'Category1'
                           				    AND cvlt1.[ISOLanguageCode] = ism.[PimLanguageCode]
                           WHERE cvlt3.[CVLName] = 'Category3'
                           AND cvlt3.[ISOLanguageCode] = ism.[PimLanguageCode]
                           ORDER BY [Category1ID], [Category2ID], [Category3ID] ASC";

            var parameters = new List<SqlParameter>() { new SqlParameter("@languageCode", currentCatalog.LanguageCode) };

            var dataTable = SqlHelper.GetDataTableMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);

            // Ids of the previous row, where 0 means no row has been processed yet. Category ids
            // are therefore taken to be non-zero.
            var _tempCategory1 = 0;
            var _tempCategory2 = 0;

            var productCategoryLevel1 = new ProductCategoryLevel1();
            var productCategoryLevel2 = new ProductCategoryLevel2();

            foreach (DataRow row in dataTable.Rows)
            {
                var category1 = row.Field<int>("Category1ID");
                var category2 = row.Field<int>("Category2ID");
                var category3 = row.Field<int>("Category3ID");

                // On the first row, the open level 1 and level 2 objects are started. The checks
                // below then do nothing, because both previous ids are still 0.
                if (_tempCategory1 == 0)
                {
                    productCategoryLevel1.ProductCategoryLevel2 = new List<ProductCategoryLevel2>();
                    productCategoryLevel1.Id = category1;
                    productCategoryLevel1.Name = row.Field<string>("Category1Name");
                    productCategoryLevel2.Id = category2;
                    productCategoryLevel2.Name = row.Field<string>("Category2Name");
                    productCategoryLevel2.ProductCategoryLevel3 = new List<ProductCategoryLevel3>();
                }

                // When the level 1 id changes, the open level 2 is closed into level 1, level 1 is
                // closed into the result, and fresh objects are opened for this row. With rows
                // (1,10,100), (1,11,102), (2,20,200), the third row closes level 2 with id 11 and
                // level 1 with id 1, then opens 2 and 20.
                if (_tempCategory1 is not 0 && _tempCategory1 != category1)
                {
                    productCategoryLevel1.ProductCategoryLevel2.Add(productCategoryLevel2);
                    productCategoryHierarchy.ProductCategoryLevel1.Add(productCategoryLevel1);

                    productCategoryLevel1 = new ProductCategoryLevel1();
                    productCategoryLevel1.ProductCategoryLevel2 = new List<ProductCategoryLevel2>();
                    productCategoryLevel1.Id = category1;
                    productCategoryLevel1.Name = row.Field<string>("Category1Name");
                    productCategoryLevel2 = new ProductCategoryLevel2();
                    productCategoryLevel2.ProductCategoryLevel3 = new List<ProductCategoryLevel3>();
                    productCategoryLevel2.Id = row.Field<int>("Category2ID");
                    productCategoryLevel2.Name = row.Field<string>("Category2Name");
                }
                else if (_tempCategory2 is not 0 && _tempCategory2 != category2)
                {
                    // When only the level 2 id changes within the same level 1, the open level 2
                    // is closed and the next one started. In the example above, row (1,11,102)
                    // closes level 2 with id 10.
                    productCategoryLevel1.ProductCategoryLevel2.Add(productCategoryLevel2);

                    productCategoryLevel2 = new ProductCategoryLevel2();
                    productCategoryLevel2.ProductCategoryLevel3 = new List<ProductCategoryLevel3>();
                    productCategoryLevel2.Id = row.Field<int>("Category2ID");
                    productCategoryLevel2.Name = row.Field<string>("Category2Name");
                }

                // Each row adds its level 3 entry to whichever level 2 object is open after the
                // checks above.
                var productCategoryLevel3 = new ProductCategoryLevel3();
                productCategoryLevel3.Id = row.Field<int>("Category3ID");
                productCategoryLevel3.Name = row.Field<string>("Category3Name");
                productCategoryLevel2.ProductCategoryLevel3.Add(productCategoryLevel3);

                _tempCategory1 = category1;
                _tempCategory2 = category2;
            }

            // The last open level 2 and level 1 objects are never closed inside the loop, so they
            // are added here.
            productCategoryLevel1.ProductCategoryLevel2.Add(productCategoryLevel2);
            productCategoryHierarchy.ProductCategoryLevel1.Add(productCategoryLevel1);

            return productCategoryHierarchy;
        }

        /// <summary>
        /// Serializes the message to XML under the archive folder, in Test or Prod and then the
        /// client state's short name. Only the file name is returned, which the caller uses to
        /// derive the Excel name.
        /// </summary>
        private string SaveToArchive(object message, string docid)
        {
            // A random suffix from 0 to 999 is appended to the name. For example, doc id A/B with
            // 42 gives BC_Pricat_out_A_B_42.xml, since slashes become underscores so the doc id
            // cannot add folder levels.
            int x = Random.Shared.Next(0, 1000);

            Type objectType = message.GetType();

            // A blank or whitespace doc id is replaced by the literal skive in the file name.
            docid = string.IsNullOrWhiteSpace(docid) ? "skive" : docid;
            string filename = @"BC_Pricat_out_" + docid.Replace(@"/", @"_") + $"_{x}.xml";

            var path = System.Configuration.ConfigurationManager.AppSettings["CatalogueArchiveFolder"];
            if (IsTest)
                path = Path.Combine(path, "Test");
            else
                path = Path.Combine(path, "Prod");

            if (currentClientState == null)
                currentClientState = "ProductionDKSales-dksales";

            path = Path.Combine(path, StaticVariables.Clientstates[currentClientState].ShortName);

            string fullPath = Path.Combine(path, filename);

            // Creates the folder if it is missing. ExportToExcel relies on this having run first.
            Directory.CreateDirectory(path);

            using (StreamWriter sw = new StreamWriter(fullPath))
            {
                // The serializer is built from the message's runtime type rather than the declared
                // object type.
                XmlSerializer xmlSerializer = new XmlSerializer(objectType);
                xmlSerializer.Serialize(sw, message);
            }

            return filename;

        }
    }
}
