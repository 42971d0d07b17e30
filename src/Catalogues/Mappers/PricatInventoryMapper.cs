/*
 * Builds an XML inventory report for one customer from database rows and writes it to two folders.
 * GeneratePricatCatalogue drives the flow. It stores the client state and customer number in
 * properties, which GetPricatInventoryCatalogue reads as query parameters, and it keeps the
 * resulting table in InDocument for DoMapping. DoMapping takes the buyer details from the first
 * row and builds one report line from every row. PushToOutFolder then serializes the report into
 * an archive file and a delivery file. Any exception along the way becomes a false result with an
 * empty path.
 */
using System.Data;
using System.Xml.Serialization;
using ValsaTor.Catalogues.Models;
using ValsaTor.Common;
using LanriNia.Helpers;
using System.Data.SqlClient;
using Serilog;

namespace ValsaTor.Catalogues.Mappers
{
    /// <summary>
    /// Holds per-run state: the document id given at construction, plus the client state and
    /// customer number set by GeneratePricatCatalogue. Later steps read these from the properties
    /// rather than from parameters, and each GeneratePricatCatalogue call overwrites them.
    /// </summary>
    public class PricatInventoryMapper
    {
        public string currentClientState { get; set; }
        public string currentCustomernumber { get; set; }
        /// <summary>
        /// Becomes DocumentIdentification in the report header and part of the output file name;
        /// PushToOutFolder replaces an empty value with a fixed one.
        /// </summary>
        public string currentDocid { get; set; }
        /// <summary>
        /// Query result with one row per item; every row repeats the customer columns, so the
        /// header data can come from any row.
        /// </summary>
        public DataTable InDocument { get; set; }
        public bool IsTest { get; set; }
        public string CatalogueCommand { get; set; }



        SqlConnection datahubConnection { get; set; }


        /// <summary>
        /// Keeps instances from being created without a document id.
        /// </summary>
        private PricatInventoryMapper() { }
        public PricatInventoryMapper(string id)
        {
            currentDocid = id;
        }

        /// <summary>
        /// Returns (true, archive file path) on success and (false, "") on any failure.
        /// </summary>
        public Tuple<Boolean, String> GeneratePricatCatalogue(string clientState, string customerNumber)
        {
            try
            {
                // The query takes customer and client state from these properties, so they must be
                // set before GetPricatInventoryCatalogue runs.
                currentClientState = clientState;
                currentCustomernumber = customerNumber;
                // Get the catalog to be processed
                InDocument = GetPricatInventoryCatalogue(currentDocid);

                // No rows means no match for the customer and client state; the throw is caught
                // below and turns into a false result.
                if (InDocument.Rows.Count == 0)
                {
                    throw new Exception("Catalogue not found");
                }

                var inventoryReport = DoMapping();

                if (inventoryReport == null)
                {
                    throw new Exception("Catalogue Not created");
                }

                string outMessage = "";
                // If writing fails, PushToOutFolder rethrows, so this method's catch is reached
                // instead of the return below.
                var outDoc = PushToOutFolder(inventoryReport, currentDocid, out outMessage);


                // Item2 is the archive file path, not the delivery file path.
                return new Tuple<bool, string>(true, outDoc);
            }
            catch (Exception)
            {

                // Exceptions from the query, the mapping and the file writing all end here; the
                // caller gets no detail, though PushToOutFolder logs its own failures first.
                return new Tuple<bool, string>(false, "");
            }

        }

        private DataTable GetPricatInventoryCatalogue(string id)
        {
            // One row per item on the customer's price list whose inventory and Swedish name rows
            // exist; the inner joins drop items lacking either, while the left join keeps items
            // without a lead-time attribute. EdiStatusComment is 'Expired' for Dead items, and for
            // PhasingOut items with webInventory 0; otherwise it is ''. Lead time strips 'D' from
            // the attribute, adds 5 days and adds the result to now: '30D' gives 35 days, and
            // empty or missing gives 185. CalculatedLeadtime holds that date as yyyy-MM-dd text
            // only for zero-stock items not expired; otherwise it is ''.
            string sql = $@"
                        WITH cte AS(
                        SELECT [number]
	                         , [name]
	                         , c.addressLine1
	                         , c.postCode
	                         , c.city
	                         , c.country
	                         , c.vatRegistrationNo
	                         , c.eanNumber
	                         , c.email
	                         , p.Itemnumber
	                         , p.Price
	                         , imdt.Attributevalue AS ItemName
	                         , imdt.LanguageCode
	                         , bi.webInventory
	                         , bi.ItemLifeCycleCode
	                         , CASE
		                           WHEN bi.ItemLifeCycleCode = 'Active' THEN ''
		                           WHEN bi.ItemLifeCycleCode = 'PhasingOut' AND
			                           bi.webInventory = 0 THEN 'Expired'
		                           WHEN bi.ItemLifeCycleCode = 'Dead' THEN 'Expired'
		                           ELSE ''
	                           END AS EdiStatusComment
	                         , bpd.Attributevalue

	                         , DATEADD(dd, CONVERT(INT, REPLACE(ISNULL(NULLIF(bpd.Attributevalue, ''),'180D'), 'D',''))+5, GETDATE()) AS leadtime
                        FROM [DatahubMaster].[bcprices].[vCustomer] c
	                        JOIN [DatahubMaster].[masterdb].[BCCalculatedSalesPrices] p ON c.PricelistCode = p.PricelistCode
		                        AND c.clientState = p.clientState
	                        JOIN DatahubMaster.masterdb.BcInventory bi ON p.Itemnumber = bi.Itemnumber
	                        JOIN DatahubMaster.masterdb.ItemMasterDataTranslation imdt ON p.Itemnumber = imdt.Itemnumber
		                        AND imdt.Attribute = 'NewWebname3'
		                        AND imdt.LanguageCode = 'sv'
	                        LEFT JOIN DatahubMaster.masterdb.BcProductData bpd ON p.Itemnumber = bpd.Itemnumber
		                        AND bpd.Attribute = 'leadTimeCalculation'
                        WHERE number = @customerNumber
	                        AND c.clientState = @clientState
	                        ) SELECT *
		                        , CASE WHEN webInventory=0 AND EdiStatusComment <> 'expired' THEN CAST(CAST(leadtime AS DATE) AS NVARCHAR(50)) ELSE '' end AS CalculatedLeadtime
	                        FROM cte";
            List<SqlParameter> parameters = new();
            // A null property becomes an empty string, so the parameter always has a value.
            parameters.Add(new SqlParameter("@customerNumber", currentCustomernumber ?? ""));
            parameters.Add(new SqlParameter("@clientState", currentClientState ?? ""));
            // The returned table becomes InDocument, and GeneratePricatCatalogue treats zero rows
            // as not found.
            return SqlHelper.GetDataTableMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
        }
        /// <summary>
        /// Turns InDocument into an InventoryReport whose header names the parties and whose lines
        /// mirror the rows in order.
        /// </summary>
        private InventoryReport DoMapping()
        {
            // Row 0 supplies the buyer fields; this relies on the caller having rejected an empty
            // table, since Rows[0] on no rows throws.
            var header = InDocument.Rows[0];
            InventoryReport outInventoryReport = new InventoryReport();
            InventoryReportHeader outInventoryReportHeader = new InventoryReportHeader();
            outInventoryReport.InventoryReportLines = new List<InventoryReportInventoryReportLine>();
            outInventoryReport.Header = outInventoryReportHeader;

            outInventoryReportHeader.DocumentIdentification = currentDocid;
            outInventoryReportHeader.DocumentType = "OnStock";
            InventoryReportHeaderParties outInventoryReportHeaderParties = new InventoryReportHeaderParties();
            outInventoryReportHeader.Parties = outInventoryReportHeaderParties;
            // The supplier party is built from fixed literals rather than query data, so it is
            // identical for every customer.
            PartyTypeAddress outSupplierAddress = new PartyTypeAddress
            {
                PostcodeIdentification = "1000",
                StreetNameAndNumber = "Example Street 1",
                CityName = "Sampletown",
                Country = new PartyTypeAddressCountry
                {
                    CountryName = "DK"
                }
            };
            PartyTypePartyIdentificationDetail partyTypePartyIdentificationDetail = new PartyTypePartyIdentificationDetail
            {
                GlobalLocationNumber = "111111",
                AcountNumber = "",
                VatNumber = "0000000000"
            };
            PartyTypeContact partyTypeContact = new PartyTypeContact
            {
                Email = "info@supplier.example",
                Attention = "Jane Doe"
            };
            PartyType outSupplier = new PartyType
            {
                Address = outSupplierAddress,
                PartyIdentificationDetail = partyTypePartyIdentificationDetail,
                Contact = partyTypeContact,
                Name = "Example Supplier AB"
            };
            outInventoryReportHeaderParties.SupplierParty = outSupplier;

            // Buyer fields come from the customer columns of the first row; a database null turns
            // into "" through ToString.
            PartyTypeAddress outPartyTypeAddress = new PartyTypeAddress
            {
                PostcodeIdentification = header["postCode"].ToString(),
                StreetNameAndNumber = header["addressLine1"].ToString(),
                CityName = header["city"].ToString(),
                Country = new PartyTypeAddressCountry
                {
                    CountryName = header["country"].ToString()
                }
            };
            PartyTypePartyIdentificationDetail partyIdentificationDetail = new PartyTypePartyIdentificationDetail
            {
                GlobalLocationNumber = header["eanNumber"].ToString(),
                AcountNumber = "",
                VatNumber = header["vatRegistrationNo"].ToString()
            };
            PartyTypeContact outContact = new PartyTypeContact
            {
                Email = header["email"].ToString(),
                Attention = header["name"].ToString()
            };
            PartyType outBuyer = new PartyType
            {
                Address = outPartyTypeAddress,
                PartyIdentificationDetail = partyIdentificationDetail,
                Contact = outContact,
                Name = header["name"].ToString()
            };
            outInventoryReportHeaderParties.BuyerParty = outBuyer;
            // The same supplier object fills the supplier, reporting-party and warehouse roles,
            // and the buyer object fills the ship-to role; each one is written out in full under
            // every element that refers to it.
            outInventoryReportHeaderParties.InventoryReportingParty = outSupplier;


            outInventoryReportHeaderParties.ShipToParty = outBuyer;
            outInventoryReportHeaderParties.WareHouse = outSupplier;



            // LineNumber is the 1-based row position, so the third row becomes line "3".
            for (int i = 0; i < InDocument.Rows.Count; i++)
            {
                DataRow row = InDocument.Rows[i];
                // Stock quantity is the web inventory, specified explicitly so the serializer
                // writes it. A database null in webInventory makes Convert.ToDecimal throw, which
                // fails the whole catalogue.
                InventoryReportInventoryReportLineQuantity outInventoryReportInventoryReportLineQuantity = new InventoryReportInventoryReportLineQuantity
                {
                    QuantityStock = Convert.ToDecimal(row["webInventory"]),
                    QuantityStockSpecified = true,
                    QuantityStockStatus = row["EdiStatusComment"].ToString()
                };
                // "Itemname" still finds the query's ItemName column because DataRow column lookup
                // ignores case; BuyersItemId is set to "", which is written as an empty element.
                InventoryReportInventoryReportLineItem outInventoryReportInventoryReportLineItem = new InventoryReportInventoryReportLineItem
                {
                    SupplierItemId = row["Itemnumber"].ToString(),
                    BuyersItemId = "",
                    ItemDescription = row["Itemname"].ToString()
                };
                // Each line gets its own DateTime.Now; StockAvailableDate copies the query's
                // CalculatedLeadtime text, either a yyyy-MM-dd date or "".
                InventoryReportInventoryReportLineDate outInventoryReportInventoryReportLineDate = new InventoryReportInventoryReportLineDate
                {
                    StockCountDate = DateTime.Now,
                    StockCountDateSpecified = true,
                    StockAvailableDate = row["CalculatedLeadtime"].ToString()
                };
                InventoryReportInventoryReportLine outInventoryReportInventoryReportLine = new InventoryReportInventoryReportLine
                {
                    Quantity = outInventoryReportInventoryReportLineQuantity,
                    Date = outInventoryReportInventoryReportLineDate,
                    Item = outInventoryReportInventoryReportLineItem,
                    LineNumber = (i + 1).ToString()
                };

                outInventoryReport.InventoryReportLines.Add(outInventoryReportInventoryReportLine);
            }
            return outInventoryReport;
        }


        /// <summary>
        /// Writes the serialized message to an archive path and to a delivery path and returns the
        /// archive path. outMessage is set only when serialization fails, just before the exception
        /// is rethrown.
        /// </summary>
        private string PushToOutFolder(object message, string docid, out string outMessage)
        {
            var random = new Random();
            // A 0–999 suffix goes into the file name: docid "AB/12" with x = 42 gives
            // BC_Pricat-inventory_out_AB_12_42.xml, slashes becoming underscores so they do not
            // create folders.
            var x = random.Next(0, 1000);
            outMessage = "";
            Type sourceType = message.GetType();
            // An empty id is replaced by a fixed value, and that value is also stored back into
            // currentDocid.
            if (string.IsNullOrEmpty(docid))
            {
                currentDocid = "skive";
                docid = currentDocid;
            }
            string filename = $"BC_Pricat-inventory_out_{docid.Replace("/", "_")}_{x}.xml";
            // The archive path is the archive-folder setting, then a Test subfolder, then the
            // client's short name, then the file name; the delivery path is the delivery-folder
            // setting plus the same file name.
            string outPath = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["InventoryCatalogueArchiveFolder"], "Test");
            string deliveryFolder = System.Configuration.ConfigurationManager.AppSettings["InventoryCatalogueDeliveryFolder"];
            string file = Path.Combine(outPath, StaticVariables.Clientstates[currentClientState].ShortName, filename);
            string deliveryFile = Path.Combine(deliveryFolder, filename);
            try
            {
                // The archive copy is written first, so it already exists if the delivery write
                // then fails; StreamWriter on a path overwrites any file of the same name.
                using (StreamWriter wr = new StreamWriter(file))
                {
                    XmlSerializer serializer = new XmlSerializer(sourceType);
                    serializer.Serialize(wr, message);
                    wr.Flush();
                }
                // The delivery copy is serialized again from the same object with the same runtime
                // type, so both files get the same content.
                using (StreamWriter wr = new StreamWriter(deliveryFile))
                {
                    XmlSerializer serializer = new XmlSerializer(sourceType);
                    serializer.Serialize(wr, message);
                    wr.Flush();
                }
                return file;
            }
            catch (Exception)
            {
                // Logs and rethrows, so GeneratePricatCatalogue still reports failure.
                Log.Error($"Error while converting XML to string");
                outMessage = "Malformed xml doc...";
                throw;
            }
            return file;
        }
    }
}
