/*
 * Forwards inbound XML order files to the ERP, one company subfolder of a configured base
 * directory at a time. GetOrders lists the subfolders and GetOrdersInFolder handles each. It reads
 * every .xml file oldest first and maps it with the SE, NO or default mapping chosen by folder
 * name. Then, as the company's migration config directs, it sends the result to the production
 * and/or pre-production client state. Each outcome is recorded as an order broker message and in
 * the order tracker, and the file is moved to Processed or Error.
 */
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Order.Mappers;
using Microsoft.ApplicationInsights.Channel;
using Serilog.Filters;
using System;
using System.IO;
using System.Linq;
using System.Net;
using static System.Collections.Specialized.BitVector32;

namespace ValsaTor.Order.SpecificOrderHandlers
{
    public class TrueCommerceHandler : OrderHandler
    {
        private string Provider { get; set; }
        private string Environment { get; set; }
        private string BaseDirectory { get; set; }
        private string InDirectory { get; set; }
        private string ProcessedDirectory { get; set; }
        private string ErrorDirectory { get; set; }

        /// <summary>
        /// Folder names passed to HelperFunctions.MoveFileToFolder and combined with BaseDirectory
        /// in the constructor.
        /// </summary>
        private const string In = "In";
        private const string Processed = "Processed";
        private const string Error = "Error";

        public OrderBrokerConfig Config { get; set; }
        private string MigrationOutDirectory { get; set; }
        public MappingLists mappingLists { get; set; }
        private DBFacade dbFacade { get; set; }

        public TrueCommerceHandler(OrderBrokerConfig config)
        {
            dbFacade = new DBFacade();

            Provider = config.ConfigName;
            Environment = config.Environment;

            Config = config;

            // The app setting key is built as provider_environment_BCFileLocationIn, e.g. P and
            // Test give P_Test_BCFileLocationIn. A missing setting leaves BaseDirectory null, and
            // the Path.Combine calls below then throw.
            BaseDirectory = System.Configuration.ConfigurationManager.AppSettings[Provider + "_" + Environment + "_BCFileLocationIn"];
            MigrationOutDirectory = @"\\fileserver.example\shared\IT\_WorkingDirectory\UBL_ORDRE";
            InDirectory = Path.Combine(BaseDirectory, In);
            ProcessedDirectory = Path.Combine(BaseDirectory, Processed);
            ErrorDirectory = Path.Combine(BaseDirectory, Error);

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + Provider, "");

            ValueMappingFactory valueMappingFactory = ValueMappingFactory.GetInstance();
            mappingLists = valueMappingFactory.GetMappingLists();
        }

        /// <summary>
        /// The folder's own name, e.g. SE or NO, picks the mapping method and the company's
        /// migration config, and it is stored with every broker message.
        /// </summary>
        private void GetOrdersInFolder(string folder)
        {
            string folderNameOnly = new DirectoryInfo(folder).Name;
            // Entries are processed in creation-time order, oldest first.
            var filesInOrders = new DirectoryInfo(folder).GetFileSystemInfos().OrderBy(fi => fi.CreationTime).ToList();

            string migrationOutPath = Path.Combine(MigrationOutDirectory, "Staging" + folderNameOnly);

            foreach (var file in filesInOrders)
            {
                // ToLower makes the extension test case-insensitive, so .XML files are handled
                // too.
                if (file.Extension.ToLower() != ".xml")
                {
                    continue;
                }

                TrueCommerceOrderMapper mapper = new ValsaTor.Order.Mappers.TrueCommerceOrderMapper(file.FullName, folderNameOnly);

                // The raw file text is kept so every broker message, success or failure, stores
                // the full order.
                string orderData = File.ReadAllText(file.FullName);
                string orderId = string.Empty;
                string buyerCountry = string.Empty;
                string buyerGln = string.Empty;
                ValsaTor.BC.Models.Requests.BCCustomOrder bcOrder = null;

                // Each mapping branch catches its own failure, records it with status code -1 and
                // leaves bcOrder null. Neither send block below then runs and no move is
                // attempted, so the file is read again on the next pass.
                if (folderNameOnly == "SE")
                {
                    try
                    {
                        bcOrder = mapper.DoMappingSE(folder, out orderId, out buyerGln, out buyerCountry);
                    }
                    catch (Exception ex)
                    {
                        Logging.GetInstance().LogError(ex.Message, orderId);
                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "OrderBroker-mapping engine", "OrderBroker", orderData, Path.GetFileName(file.FullName), "Mapping errors", "ERROR", orderId, buyerGln, -1, ex.Message, folderNameOnly, "", "", "", "");
                    }
                }
                else if (folderNameOnly == "NO")
                {
                    try
                    {
                        bcOrder = mapper.DoMappingNO(folder, out orderId, out buyerGln, out buyerCountry);
                    }
                    catch (Exception ex)
                    {
                        Logging.GetInstance().LogError(ex.Message, orderId);
                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "OrderBroker-mapping engine", "OrderBroker", orderData, Path.GetFileName(file.FullName), "Mapping errors", "ERROR", orderId, buyerGln, -1, ex.Message, folderNameOnly, "", "", "", "");
                    }
                }
                else
                {
                    try
                    {
                        bcOrder = mapper.DoMapping(folder, out orderId, out buyerGln, out buyerCountry);
                    }
                    catch (Exception ex)
                    {
                        Logging.GetInstance().LogError(ex.Message, orderId);
                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "OrderBroker-mapping engine", "OrderBroker", orderData, Path.GetFileName(file.FullName), "Mapping errors", "ERROR", orderId, buyerGln, -1, ex.Message, folderNameOnly, "", "", "", "");
                    }
                }

                // Both flags are checked independently, so an order can go to production,
                // pre-production, both or neither.
                MigrationConfig migrationConfig = Config.GetCompanySpecificMigrationConfig(folderNameOnly);

                if (migrationConfig.InsertOrderInBcProd && bcOrder != null)
                {
                    RestfulResponse response = new RestfulResponse();
                    try
                    {
                        // Joins BC, the client state, the order id and the buyer GLN with
                        // underscores, e.g. BC_P_123_G.
                        var orderprefixkey = "BC_" + migrationConfig.ProdClientState + "_" + orderId + "_" + buyerGln;

                        response = this.SendOrderToERP(bcOrder, Config.OrderDestination, migrationConfig.ProdClientState, orderprefixkey, false, false, true);
                        // Only 201 Created counts as success; any other status, including other
                        // 2xx codes, is thrown with the response body as the message.
                        if (response.HttpStatusCode != HttpStatusCode.Created)
                        {
                            throw new Exception(response.Content);
                        }

                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "BC", migrationConfig.ProdClientState, orderData, Path.GetFileName(file.FullName), "Read and forwarded", "OK", orderId, buyerGln, 0, "", folderNameOnly, "", "", "", "");
                        LogToOrderTracker(orderId, migrationConfig.ProdClientState, "OK", "", "");
                        HelperFunctions.MoveFileToFolder(file.FullName, Processed);
                    }
                    catch (Exception ex)
                    {
                        // If SendOrderToERP itself threw, response is still the new
                        // RestfulResponse created above, so its default status and content are
                        // what get recorded.
                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "BC", migrationConfig.ProdClientState, orderData, Path.GetFileName(file.FullName), "Read and not forwarded", "ERROR", orderId, buyerGln, (int)response.HttpStatusCode, response.Content, folderNameOnly, "", "", "", "");
                        LogToOrderTracker(orderId, migrationConfig.ProdClientState, "ERROR", "", "");
                        HelperFunctions.MoveFileToFolder(file.FullName, Error, ex.Message, ex.StackTrace);
                    }
                }

                // Same steps as the production block, with the pre-production client state used in
                // the key, the send and the records.
                if (migrationConfig.InsertOrderInBcPreProd && bcOrder != null)
                {
                    RestfulResponse response = new RestfulResponse();
                    try
                    {
                        var orderprefixkey = "BC_" + migrationConfig.PreprodClientState + "_" + orderId + "_" + buyerGln;

                        response = this.SendOrderToERP(bcOrder, Config.OrderDestination, migrationConfig.PreprodClientState, orderprefixkey, false, false, true);
                        if (response.HttpStatusCode != HttpStatusCode.Created)
                        {
                            throw new Exception(response.Content);
                        }

                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "BC", migrationConfig.PreprodClientState, orderData, Path.GetFileName(file.FullName), "Read and forwarded", "OK", orderId, buyerGln, 0, "", folderNameOnly, "", "", "", "");
                        LogToOrderTracker(orderId, migrationConfig.PreprodClientState, "OK", "", "");
                        HelperFunctions.MoveFileToFolder(file.FullName, Processed);
                    }
                    catch (Exception ex)
                    {
                        dbFacade.InsertOrderBrokerMessage("TrueCommerce-inbound-order", "TrueCommerce", "BC", migrationConfig.PreprodClientState, orderData, Path.GetFileName(file.FullName), "Read and not forwarded", "ERROR", orderId, buyerGln, (int)response.HttpStatusCode, response.Content, folderNameOnly, "", "", "", "");
                        LogToOrderTracker(orderId, migrationConfig.PreprodClientState, "ERROR", "", "");
                        HelperFunctions.MoveFileToFolder(file.FullName, Error, ex.Message, ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Every subdirectory of BaseDirectory is treated as a company folder and handled in turn;
        /// an exception escaping one folder ends the whole pass.
        /// </summary>
        public void GetOrders()
        {
            var companyFolders = Directory.GetDirectories(BaseDirectory).ToList();
            foreach (var folder in companyFolders)
            {
                Logging.GetInstance().LogInformation("Looking for TC orders in " + folder, "");
                GetOrdersInFolder(folder);
            }
        }
    }
}
