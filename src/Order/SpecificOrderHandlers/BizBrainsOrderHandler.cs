/*
 * Reads inbound order XML files, maps each one to a sales order and posts it to a pre-production
 * and/or production client state according to company-specific migration settings. The constructor
 * loads value and customer mapping lists and downloads a list of SKI customer numbers from a
 * SharePoint workbook through Microsoft Graph. GetOrders then takes each file through
 * deserialization, customer mapping, company config lookup, per-target adjustments and sending.
 * Every outcome is written to the order broker message table, and the file is moved into a
 * Processed or Error subfolder of the proxy directory. Passing a parameter replays one earlier
 * file as a dry run.
 */
using ValsaTor.BC;
using ValsaTor.BC.Models.Requests;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Models;
using ValsaTor.Order.Mappers.BC;
using ValsaTor.Order.Models.Inbound.BizBrains;
using ValsaTor.Wms.Models.BC;
using LanriNia;
using LanriNia.Helpers;
using ClosedXML.Excel;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using MySql.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using Azure.Identity;

namespace ValsaTor.Order.SpecificOrderHandlers
{
    /// <summary>
    /// Instance state is filled once by the constructor and then only read by GetOrders, except
    /// that SkiCustomerNumbers is replaced when the SKI workbook loads.
    /// </summary>
    public class BizBrainsOrderHandler : OrderHandler
    {
        private const string In = "In";
        private const string Processed = "Processed";
        private const string Error = "Error";
        /// <summary>
        /// Only orders whose header contract number equals this value get the SKI check in
        /// HandleSKIComment.
        /// </summary>
        private const string SKIContractNumber = "50210124";
        /// <summary>
        /// Resolved once when the type is first used; a relative setting is resolved against the
        /// process's current directory. Handled files are moved into subfolders of this directory,
        /// and the replay search in GetOrders looks through all of its subfolders.
        /// </summary>
        private static readonly string C5ProxyDirectory = Path.GetFullPath(ConfigurationManager.AppSettings["BizBrainsC5ProxyDirectory"]);
        private DBFacade dbFacade;
        private string Provider { get; set; }
        private string Environment { get; set; }
        private string BaseDirectory { get; set; }
        private string InDirectory { get; set; }
        private string ProcessedDirectory { get; set; }
        private string ErrorDirectory { get; set; }
        public OrderBrokerConfig Config { get; set; }
        public MappingLists mappingLists { get; set; }
        public MappingLists customerMappingLists { get; set; }
        /// <summary>
        /// Stays empty when the workbook load fails, and HandleSKIComment then skips its check
        /// entirely.
        /// </summary>
        private List<string> SkiCustomerNumbers = new List<string>();

        /// <summary>
        /// Builds the input folder from an app setting keyed by provider and environment. With
        /// ConfigName "P" and Environment "Test", the key is "P_Test_BCFileLocationIn" and the
        /// input folder is that value plus "In".
        /// </summary>
        public BizBrainsOrderHandler(OrderBrokerConfig config)
        {
            dbFacade = new DBFacade();
            Provider = config.ConfigName;
            Environment = config.Environment;
            Config = config;
            string tempBaseDirectory = ConfigurationManager.AppSettings[Provider + "_" + Environment + "_BCFileLocationIn"];
            // Path.Combine with a single argument returns it unchanged, so BaseDirectory is the
            // raw setting.
            BaseDirectory = System.IO.Path.Combine(tempBaseDirectory);
            InDirectory = System.IO.Path.Combine(BaseDirectory, In);
            ProcessedDirectory = System.IO.Path.Combine(BaseDirectory, Processed);
            ErrorDirectory = System.IO.Path.Combine(BaseDirectory, Error);

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + Provider, "");
            
            // Both mapping lists are taken once here and shared by every file handled in this
            // instance.
            ValueMappingFactory factory = ValueMappingFactory.GetInstance();
            mappingLists = factory.GetMappingLists();

            CustomerMappingFactory customerMappingFactory = CustomerMappingFactory.GetInstance();
            customerMappingLists = customerMappingFactory.GetCustomerMappingLists();

            // A failure to read the SKI workbook is only logged, so the handler still constructs
            // and orders are processed without the SKI check.
            try
            {
                SetupSkiCustomerNumbers();
            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("Error setting up SKI customer numbers: " + ex.Message, "");
            }
        }

        /// <summary>
        /// With an empty parameter, every file in the input folder is processed, newest first. With
        /// a non-empty parameter, the folder listing is discarded, and only the file named by the
        /// latest message row whose Keyvalue1 matches is processed, with dryRun set on both sends.
        /// </summary>
        public void GetOrders(string parameter)
        {
            var dir = new DirectoryInfo(InDirectory);
            // OrderByDescending on CreationTime puts the newest file first.
            var orderedFiles = dir.GetFileSystemInfos().OrderByDescending(fi => fi.CreationTime).ToList();

            if (!string.IsNullOrEmpty(parameter))
            {
                orderedFiles.Clear();

                // Single quotes in the parameter are doubled before being spliced into the SQL
                // text. TOP (1) with timestamp descending picks the most recent message for that
                // key.
                var sqlCommand = "SELECT TOP (1) [Filename] " +
                                 " FROM [ValsaTor].[orderbroker].[Message] " +
                                 " WHERE Keyvalue1='" + parameter.Replace("'", "''") + "' order by timestamp desc";
                var ds = dbFacade.GetDataTable(sqlCommand);

                if (ds.Rows.Count == 1)
                {
                    var filename = ds.Rows[0][0].ToString(); ;
                    // find file in destination folder

                    var destinationPath = C5ProxyDirectory;

                    // The search covers all subdirectories because earlier runs have moved the
                    // file into the Processed or Error subfolder. FirstOrDefault keeps the first
                    // path found.
                    var result = System.IO.Directory.GetFiles(destinationPath, filename, SearchOption.AllDirectories).FirstOrDefault();

                    FileInfo xmlFile = new FileInfo(result);

                    orderedFiles.Add(xmlFile);
                }
            }

            foreach (var file in orderedFiles)
            {
                // Entries whose extension is not .xml in any letter case are skipped and left
                // where they are.
                if (file.Extension.ToLower() != @".xml")
                {
                    continue;
                }
                else
                {
                    // only accept XML
                    BizBrainsOrderMapper bizBrainsOrderMapper = null;
                    // These start empty so the error logging below can still write a row when
                    // deserialization fails before they are set.
                    string dbStoreXml = "";
                    string orderNo = "";
                    string gln = "";

                    try
                    {
                        // The mapper's constructor reads and deserializes the file. Its InDocument
                        // is then serialized back to XML text, which is stored with every message
                        // row for this file.
                        bizBrainsOrderMapper = new BizBrainsOrderMapper(file.FullName, customerMappingLists);
                        XmlSerializer serializer = new XmlSerializer(typeof(SalesOrderCustomXml));

                        using (var sw = new StringWriter())
                        using (var writer = XmlWriter.Create(sw))
                        {
                            serializer.Serialize(writer, bizBrainsOrderMapper.InDocument);
                            dbStoreXml = sw.ToString();
                        }

                        orderNo = bizBrainsOrderMapper.InDocument.Header.BuyerOrderNumber;
                        gln = bizBrainsOrderMapper.InDocument.Header.Buyer.Gln;
                    }
                    catch (InvalidOperationException ex)
                    {
                        HelperFunctions.MoveFileToFolder(file.FullName, Path.Combine(C5ProxyDirectory, "InvalidOperationException"));
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // ignore if we can't save XML in db
                        if (bizBrainsOrderMapper == null)
                        {
                            // Only reached when the mapper could not be built. It logs code -1 and
                            // moves the file to Error. If the mapper exists and a later step in
                            // the try threw, processing goes on with whatever orderNo, gln and XML
                            // text were captured.
                            dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", "", dbStoreXml,
                                System.IO.Path.GetFileName(file.FullName), "Read and not forwarded", "ERROR", orderNo, gln, -1, ex.Message, "", "", "", "", "", "");
                            HelperFunctions.MoveFileToFolder(file.FullName, Path.Combine(C5ProxyDirectory, Error));
                            continue;
                        }
                    }

                    var companyName = "";
                    bool containsItemRefs = false;
                    BCCustomOrder bizErpOrder = null;

                    // Exact customer mapping is tried first. Any exception from it falls back to
                    // manual matching, and an exception from the fallback is not caught here, so
                    // it leaves GetOrders.
                    try
                    {
                        bizErpOrder = bizBrainsOrderMapper.DoMappingToExactCustomer(Config, out companyName, out containsItemRefs);
                    }
                    catch (Exception ex)
                    {
                        bizErpOrder = bizBrainsOrderMapper.DoMappingToManualMatch(Config, out companyName, out containsItemRefs);
                    }

                    // A null result is logged as a mapping error with code -3. Both send branches
                    // below require a non-null order, so the file is not moved and stays in the
                    // input folder.
                    if (bizErpOrder == null)
                    {
                        dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", "OrderBroker", dbStoreXml,
                           System.IO.Path.GetFileName(file.FullName), "Mapping errors", "ERROR", orderNo, gln, -3, "",
                           companyName, "", "", "", "", "");
                    }

                    // For customers whose lower-cased name contains the fixed text, an existing
                    // order with the same external document number is looked up and deleted first,
                    // so the order can be sent again.
                    if (bizErpOrder != null && bizErpOrder.customerName1.ToLower().Contains("cultura"))
                    {
                        ValsaTor.BC.OrderFactory orderFactory = new BC.OrderFactory(ValsaTor.Common.StaticVariables.CurrentDKSalesClientState);
                        orderFactory.LookupCustomOrderAndDelete(bizErpOrder.externalDocumentNumber);
                    }

                    MigrationConfig migrationConfig = null;

                    try
                    {
                        // The company name from the mapping picks the company-specific target
                        // settings.
                        migrationConfig = Config.GetCompanySpecificMigrationConfig(companyName);
                    }
                    catch (Exception ex)
                    {
                        // When no company-specific config is found, this is logged with code -1. A
                        // default-constructed MigrationConfig is used instead, so whether either
                        // branch runs depends on that type's default flags.
                        dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", "", dbStoreXml,
                            System.IO.Path.GetFileName(file.FullName), "Read and not forwarded", "ERROR", orderNo, gln, -1, ex.Message, companyName, "", "", "", "", "");

                        migrationConfig = new MigrationConfig();
                    }

                    // The pre-production and production branches are independent. When both flags
                    // are set, the same order object goes through both, and changes made in the
                    // first branch carry into the second.
                    if (migrationConfig.InsertOrderInBcPreProd && bizErpOrder != null)
                    {
                        // Created before the try so that the catch can log its status and content
                        // even when the failure happens before any send.
                        RestfulResponse response = new RestfulResponse();

                        try
                        {
                            // The tracking key joins destination, client state, order number and
                            // GLN with underscores. Values "D", "S", "1001" and "579" give
                            // "D_S_1001_579".
                            var tempKeyValue = Config.OrderDestination + "_" + migrationConfig.PreprodClientState + "_" + orderNo + "_" + gln;

                            // Each adjustment returns the order it changed, and the result is put
                            // back into bizErpOrder. The SKI remark is applied only on this
                            // pre-production path.
                            bizErpOrder = HandleB2GCustomerSpecificChanges(bizBrainsOrderMapper.InDocument, bizErpOrder, migrationConfig.PreprodClientState);
                            bizErpOrder = FindEdiComment(bizErpOrder);
                            bizErpOrder = HandleSKIComment(bizErpOrder, bizBrainsOrderMapper.InDocument.Header.ContractNumber);

                            // The text is appended to any remark that the earlier adjustments
                            // already wrote.
                            var b2gComment = GetB2Gcomment(bizErpOrder.customerNumber, migrationConfig.PreprodClientState);
                            bizErpOrder.orderRemark += b2gComment;

                            if (containsItemRefs)
                            {
                                // Call the function if the flag is true
                                HandleCustomerItemRefs(bizErpOrder, migrationConfig.PreprodClientState);
                            }

                            // The replay mode driven by the parameter never makes a live post.
                            bool dryRun = false;
                            if (!string.IsNullOrEmpty(parameter))
                            {
                                // during testing
                                dryRun = true;
                            }

                            response = SendOrderToERP(bizErpOrder, Config.OrderDestination,
                               migrationConfig.PreprodClientState, tempKeyValue, dryRun);

                            // Any status other than 201 Created is turned into an exception
                            // carrying the response body. The catch below then logs rejections and
                            // transport failures the same way.
                            if (response.HttpStatusCode != System.Net.HttpStatusCode.Created)
                            {
                                throw new Exception(response.Content); 
                            }

                            // Success logs the real HTTP status and reason, records the order in
                            // the order tracker, and moves the file to Processed.
                            dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", migrationConfig.PreprodClientState, dbStoreXml,
                            System.IO.Path.GetFileName(file.FullName), "Read and forwarded", "OK", orderNo, gln,
                                (int)response.HttpStatusCode, response.ReasonPhrase + " " + response.HttpStatusMessage, companyName, "", "", "", "", "");

                            LogToOrderTracker(orderNo, migrationConfig.PreprodClientState, "OK", orderNo, bizErpOrder.customerNumber);

                            HelperFunctions.MoveFileToFolder(file.FullName, Path.Combine(C5ProxyDirectory, Processed));
                        }
                        catch (Exception ex)
                        {
                            // For a failure before the send, the status and content logged here
                            // are those of the fresh RestfulResponse created above.
                            dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", migrationConfig.PreprodClientState, dbStoreXml,
                             System.IO.Path.GetFileName(file.FullName), "Read but not forwarded", "ERROR", orderNo, gln,
                                (int)response.HttpStatusCode, response.Content, companyName,
                                "", "", "", "", "");

                            LogToOrderTracker(orderNo, migrationConfig.PreprodClientState, "ERROR", orderNo, bizErpOrder.customerNumber);

                            HelperFunctions.MoveFileToFolder(file.FullName, Path.Combine(C5ProxyDirectory, Error));
                        }
                    }

                    // Production runs an extra HandleAIorderMatch step before the B2G changes, and
                    // it does not apply the SKI remark.
                    if (migrationConfig.InsertOrderInBcProd && bizErpOrder != null)
                    {
                        RestfulResponse response = new RestfulResponse();
                        try
                        {
                            var tempKeyValue = Config.OrderDestination + "_" + migrationConfig.ProdClientState + "_" + orderNo + "_" + gln;

                            bizErpOrder = HandleAIorderMatch(bizErpOrder, migrationConfig.ProdClientState);
                            bizErpOrder = HandleB2GCustomerSpecificChanges(bizBrainsOrderMapper.InDocument, bizErpOrder, migrationConfig.ProdClientState);
                            bizErpOrder = FindEdiComment(bizErpOrder);
                            var b2gComment = GetB2Gcomment(bizErpOrder.customerNumber, migrationConfig.ProdClientState);
                            bizErpOrder.orderRemark += b2gComment;

                            // store the original order and the mapped one:
                            var inJson = Newtonsoft.Json.JsonConvert.SerializeObject(bizBrainsOrderMapper.InDocument);
                            // Both documents are logged to the database before item references are
                            // handled and before the send, so a record exists even when the send
                            // fails.
                            var outJson = Newtonsoft.Json.JsonConvert.SerializeObject(bizErpOrder);

                            LogOrderToDatabase(inJson, outJson, orderNo, gln, bizErpOrder.customerName1);

                            if (containsItemRefs)
                            {
                                // Call the function if the flag is true
                                HandleCustomerItemRefs(bizErpOrder, migrationConfig.ProdClientState);
                            }

                            bool dryRun = false;
                            if (!string.IsNullOrEmpty(parameter))
                            {
                                // during testing
                                dryRun = true;
                            }

                            // Same rules as the pre-production send: a non-Created status throws,
                            // success goes to Processed, and a failure goes to Error.
                            response = SendOrderToERP(bizErpOrder, Config.OrderDestination,
                                migrationConfig.ProdClientState, tempKeyValue, dryRun);

                            if (response.HttpStatusCode != System.Net.HttpStatusCode.Created)
                            {
                                throw new Exception(response.Content);
                            }

                            dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", migrationConfig.ProdClientState, dbStoreXml,
                                System.IO.Path.GetFileName(file.FullName), "Read and forwarded", "OK", orderNo, gln,
                                (int)response.HttpStatusCode, response.ReasonPhrase + " " + response.HttpStatusMessage, companyName, "", "", "", "", "");

                            LogToOrderTracker(orderNo, migrationConfig.ProdClientState, "OK", orderNo, bizErpOrder.customerNumber);

                            HelperFunctions.MoveFileToFolder(file.FullName, Path.Combine(C5ProxyDirectory, Processed));
                        }
                        catch (Exception ex)
                        {
                            dbFacade.InsertOrderBrokerMessage("BizBrains-inbound-order", "BizBrains", "BC", migrationConfig.ProdClientState, dbStoreXml,
                                System.IO.Path.GetFileName(file.FullName), "Read but not forwarded", "ERROR", orderNo, gln,
                                (int)response.HttpStatusCode, response.Content, companyName, "", "", "", "", "");

                            LogToOrderTracker(orderNo, migrationConfig.ProdClientState, "ERROR", orderNo, bizErpOrder.customerNumber);

                            HelperFunctions.MoveFileToFolder(file.FullName, Path.Combine(C5ProxyDirectory, Error));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a remark only when the contract number equals SKIContractNumber, the SKI list is
        /// not empty, and the order's VAT registration number is not in it. Matching is exact and
        /// case-sensitive. A null or empty contract number returns the order unchanged.
        /// </summary>
        private BCCustomOrder HandleSKIComment(BCCustomOrder outDoc, string contractNumber)
        {
            if (string.IsNullOrEmpty(contractNumber))
            {
                return outDoc;
            }
            if (contractNumber != SKIContractNumber)
            {
                return outDoc;
            }
            // An empty list means the workbook did not load or held no numbers. The order is then
            // passed through without a remark rather than flagged.
            if (SkiCustomerNumbers.Count == 0)
            {
                // no list was setup. we do it anyway
                return outDoc;
            }
            if (SkiCustomerNumbers.Contains(outDoc.vatRegistrationNo))
            {
                // skip the comment, its ok for k-ski customers to order skis
            }
            else
            {
                outDoc.orderRemark += "SKI Order from non SKI customer";
            }

            return outDoc;
        }
        
        /// <summary>
        /// Keeps the customer's own item numbers as item references in the target system. When no
        /// matching B2B customer is found, or the order has no customer number, every line's
        /// reference is cleared instead. The order is changed in place and returned.
        /// </summary>
        private BCCustomOrder HandleCustomerItemRefs(BCCustomOrder order, string clientState)
        {
            // GLN mapping used, but we need to store item refs for customer
            var sqlCommand = $"  SELECT TOP (1) COALESCE(NULLIF([billToCustNo],''),number) AS customernumber\r\n" +
                             $"                  FROM [DatahubMaster].[masterdb].[BcCustomers]\r\n" +
                             $"                  WHERE number='{order.customerNumber?.Replace("'", "''")}' AND clientState='{clientState?.Replace("'", "''")}' AND userType='B2B'";
            
            // The query returns the bill-to customer number when it is set, and otherwise the
            // customer's own number. With billToCustNo '' and number 'C1', the result is 'C1'.
            var ds = dbFacade.GetDataTable(sqlCommand);
            // The empty-customer test comes after the query, so the query also runs with an empty
            // number.
            if (ds.Rows.Count == 0 || string.IsNullOrEmpty(order.customerNumber))
            {
                // No item refs created on anonymous customer
                foreach (var line in order.customSalesOrderLines)
                {
                    line.itemReferenceNo = "";
                }
                return order;
            }

            var customerNumber = Convert.ToString(ds.Rows[0]["customernumber"]);
            if (string.IsNullOrEmpty(customerNumber)) { return order; }

            // we must store the item ref. Check if we have it upon the customer allready:
            var itemFactory = new ItemFactory(clientState);
            // Fetches the references of type Customer that already exist for this customer number.
            var itemsRefsForThisCustomer = itemFactory.GetDeltaItems("?$filter=referenceType eq 'Customer' and referenceTypeNo eq '" + customerNumber + "' ");
            // find items from the order:
            foreach (var item in order.customSalesOrderLines)
            {
                var buyerItemNumber = item.itemReferenceNo;
                // Matches on the exact reference number. The fetched list is not refreshed after
                // an insert, so two lines with the same new reference each lead to an insert call.
                var existingitem = itemsRefsForThisCustomer.value.Where(x => x.referenceNo == buyerItemNumber).FirstOrDefault();

                if (existingitem == null)
                {
                    // create the item ref:
                    var bcItemReference = new BCItemReference()
                    {
                        itemNo = item.lineObjectNumber,
                        referenceNo = buyerItemNumber,
                        referenceTypeNo = customerNumber,
                        description = item.description
                    };

                    // Links the line's item number to the customer's reference, with the line
                    // description copied in.
                    itemFactory.InsertItemReference(bcItemReference);
                }
            }

            return order;
        }

        /// <summary>
        /// Changes the ship-to fields of orders whose customer row in the master data carries
        /// certain municipality codes. It uses a parameterized query, and rows flagged deleted are
        /// excluded. Customers with no customer number, no row, an empty municipality or an
        /// unlisted code are returned unchanged.
        /// </summary>
        private BCCustomOrder HandleB2GCustomerSpecificChanges(SalesOrderCustomXml indoc, BCCustomOrder order, string clientstate)
        {
            if (string.IsNullOrEmpty(order.customerNumber))
            {
                return order;
            }

            var sqlCommand = @"SELECT [municipality]
                           FROM [DatahubMaster].[masterdb].[BcCustomers]
                           WHERE [clientState] = @clientState
                           AND [number] = @number
                           AND [Datahub_Deleted] = 0";

            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            sqlParameters.Add(new SqlParameter("@clientState", clientstate));
            sqlParameters.Add(new SqlParameter("@number", order.customerNumber));

            DataTable dt = SqlHelper.GetDataTableMsSql(sqlCommand, ConnectionManager.GetDatahubConnection(), sqlParameters);

            string municipalityCode = "";
            if (dt.Rows.Count > 0)
            {
                // Only the first matching row is used.
                municipalityCode = dt.Rows[0].Field<string>("municipality");
            }

            if (string.IsNullOrEmpty(municipalityCode))
            {
                return order;
            }

            // The codes are compared as exact strings. Each case copies buyer or contact names
            // from the inbound header into the ship-to fields.
            switch (municipalityCode)
            {
                case "DK-0101":
                    order.shipToContact = indoc.Header.Buyer.Contact.Name;
                    break;
                case "DK-0230":
                    order.shipToName = indoc.Header.Buyer.Name;
                    break;
                case "DK-0185":
                    order.shipToName = indoc.Header.Buyer.Name;
                    break;
                case "DK-0550":
                    order.shipToName = indoc.Header.Buyer.Name;
                    break;
                case "DK-0147":
                    order.shipToName = indoc.Header.Buyer.Name;
                    if (indoc.Header.Delivery.Contact.Name.Contains('.'))
                    {
                        // Split with a limit of 2 keeps everything after the first dot. "Unit.
                        // Contact Name" becomes "Contact Name", and "A.B.C" becomes "B.C".
                        order.shipToContact = indoc.Header.Delivery.Contact.Name.Split('.', 2)[1].Trim();
                    }
                    break;
                case "DK-0159":
                    order.shipToName = indoc.Header.Buyer.Name;
                    if (indoc.Header.Delivery.Contact.Name.Contains('.'))
                    {
                        order.shipToContact = indoc.Header.Delivery.Contact.Name.Split('.', 2)[1].Trim();
                    }
                    break;
            }

            return order;
        }
        
        /// <summary>
        /// Fills SkiCustomerNumbers from one worksheet of an Excel file on a SharePoint site,
        /// reached through Microsoft Graph with app-only credentials. Every Graph call blocks
        /// synchronously, and any exception goes up to the constructor, which logs it.
        /// </summary>
        private void SetupSkiCustomerNumbers()
        {
            string[] scopes = { "https://graph.microsoft.com/.default" };
            // Missing secrets become empty strings, so the failure shows up later when a token is
            // requested, not here.
            string tenantId = VaultConnector.SecretsConnector.GetSecretValue("MicrosoftGraphAccess-TenantID") ?? string.Empty;
            string clientId = VaultConnector.SecretsConnector.GetSecretValue("MicrosoftGraphAccess-ApplicationID") ?? string.Empty;
            string clientSecret = VaultConnector.SecretsConnector.GetSecretValue("MicrosoftGraphAccess-SecretValue") ?? string.Empty;


            // The ".default" scope asks for the application permissions already granted to this
            // client ID.
            var credential = new ClientSecretCredential(tenantId: tenantId, clientId: clientId, clientSecret: clientSecret);

            var client = new GraphServiceClient(credential, scopes);

            List<Site> sites = new List<Site>();
            // Sites are listed page by page, following OdataNextLink until a page has none, so
            // that every site is searched by name.
            SiteCollectionResponse result = client.Sites.GetAsync().GetAwaiter().GetResult();

            while (result is not null)
            {
                if (result.Value is not null)
                {
                    sites.AddRange(result.Value);
                }

                if (string.IsNullOrWhiteSpace(result.OdataNextLink))
                {
                    break;
                }

                result = client.Sites.WithUrl(result.OdataNextLink).GetAsync().GetAwaiter().GetResult();
            }

            // The site name is compared case-insensitively. When no site matches, this throws, and
            // the list keeps its previous value.
            var targetSite = sites.Where(s => (s.Name ?? string.Empty).Equals("Tender - EDU / Pritelin company", StringComparison.OrdinalIgnoreCase)).FirstOrDefault()
                ?? throw new InvalidOperationException("SharePoint site 'Tender - EDU / Pritelin company' was not found.");

            // The first document library of the site is used.
            var drives = client.Sites[targetSite.Id].Drives.GetAsync().GetAwaiter().GetResult();
            var tenderDrive = drives.Value.FirstOrDefault();

            // The first search hit for the text is treated as the folder. Its children are then
            // filtered by the exact workbook file name.
            var referenceFolder = client.Drives[tenderDrive.Id].SearchWithQ("REFERENCELISTE").GetAsync().GetAwaiter().GetResult().Value.FirstOrDefault();

            var referenceFile = client.Drives[tenderDrive.Id].Items[referenceFolder.Id].Children.GetAsync(req =>
            {
                req.QueryParameters.Filter = "name eq 'Referencelisten med BC-Special Price Groups og kontaktpersoner.xlsx'";
            }).GetAwaiter().GetResult().Value.FirstOrDefault();

            // The downloaded stream is opened directly as an Excel workbook with ClosedXML and
            // disposed after reading.
            using (var stream = client.Drives[tenderDrive.Id].Items[referenceFile.Id].Content.GetAsync().GetAwaiter().GetResult())
            {
                using (var wb = new XLWorkbook(stream))
                {
                    // Row 3 of this sheet is treated as the header row, and columns are found by
                    // their header text.
                    var ws = wb.Worksheet("SKI frivillige kunder");

                    // Get the column headers
                    int? customerNameColunm = ws.Row(3).Cells().FirstOrDefault(c => c.Value.ToString() == "Navn")?.Address.ColumnNumber;
                    int? customerTypeColunm = ws.Row(3).Cells().FirstOrDefault(c => c.Value.ToString() == "Kundetype")?.Address.ColumnNumber;
                    // A missing "CVR nr." header falls back to column number 0.
                    int cvrNumberColumn = ws.Row(3).Cells().FirstOrDefault(c => c.Value.ToString() == "CVR nr.")?.Address.ColumnNumber ?? 0;

                    // Skip(3) drops the first three used cells of the column, not the first three
                    // rows, so blank cells above the header change which cells are dropped. Empty
                    // values are removed.
                    List<string> allCellsUsed = ws.Column(cvrNumberColumn)
                        .CellsUsed()
                        .Skip(3)
                        .Select(c => c.Value.ToString())
                        .Where(v => !string.IsNullOrEmpty(v)) // Filter out null or empty values
                        .ToList();

                    // The new list replaces the previous one. Values are kept as the cell text,
                    // because HandleSKIComment compares them to VAT numbers as plain strings.
                    SkiCustomerNumbers = allCellsUsed;
                }
            }

        }
    }
}
