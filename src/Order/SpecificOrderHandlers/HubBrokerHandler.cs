/*
 * Scans the In folder under a configured base directory, maps each XML order file to a BC order
 * and sends it to the prod and/or preprod client state chosen by the buyer's GLN. The constructor
 * loads the value and customer mapping lists once, and GetOrders reuses them for every file.
 * Mapping failures and each send's outcome are written to the order broker message log, and sends
 * are also written to the order tracker. A file moves to Error on a mapping failure or any failed
 * send, and to Processed when every enabled send succeeded.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.Helpers;
using ValsaTor.Order.Mappers.BC;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace ValsaTor.Order.SpecificOrderHandlers
{
    /// <summary>
    /// Imports the hub's EDI order files (the same sales order XML as BizBrains) from the In
    /// folder; the buyer GLN picks the company through the hub's customer mapping.
    /// </summary>
    public class HubBrokerHandler : OrderHandler
    {
        private const string In = "In";
        private const string Processed = "Processed";
        private const string Error = "Error";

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
        /// Maps a buyer GLN to the legacy dataset key that selects the company's migration config.
        /// </summary>
        private MappingList HubbrokerCustomers { get; set; }
        private DBFacade dbFacade { get; set; }

        public HubBrokerHandler(OrderBrokerConfig config)
        {
            dbFacade = new DBFacade();

            Provider = config.ConfigName;
            Environment = config.Environment;
            Config = config;

            // The app setting key is "<ConfigName>_<Environment>_BCFileLocationIn"; the In,
            // Processed and Error paths are built from it as full paths.
            BaseDirectory = Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings[Provider + "_" + Environment + "_BCFileLocationIn"]);
            InDirectory = Path.Combine(BaseDirectory, In);
            ProcessedDirectory = Path.Combine(BaseDirectory, Processed);
            ErrorDirectory = Path.Combine(BaseDirectory, Error);

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + Provider, "");

            ValueMappingFactory valueMappingFactory = ValueMappingFactory.GetInstance();
            mappingLists = valueMappingFactory.GetMappingLists();
            HubbrokerCustomers = mappingLists.GetMappingList("hubbroker-customer");

            CustomerMappingFactory customerMappingFactory = CustomerMappingFactory.GetInstance();
            customerMappingLists = customerMappingFactory.GetCustomerMappingLists();
        }

        /// <summary>
        /// Files are read oldest first; a file that cannot be mapped or routed goes to Error.
        /// </summary>
        public void GetOrders()
        {
            // GetFileSystemInfos returns subfolders as well as files; sorting by creation time
            // sends older orders before newer ones.
            var files = new DirectoryInfo(InDirectory).GetFileSystemInfos().OrderBy(fi => fi.CreationTime).ToList();
            foreach (var file in files)
            {
                // The extension check ignores case; files of any other kind are left in In and
                // seen again on every run.
                if (file.Extension.ToLower() != ".xml")
                {
                    continue;
                }

                // The raw text is read before mapping so the message log can store the original
                // document when mapping fails.
                string orderData = File.ReadAllText(file.FullName);
                // Order number and GLN start empty so the error log still has values when the file
                // fails before they are read.
                string orderNo = "";
                string gln = "";
                BCCustomOrder bcOrder = null;
                MigrationConfig migrationConfig = null;
                try
                {
                    BizBrainsOrderMapper mapper = new BizBrainsOrderMapper(file.FullName, customerMappingLists);
                    orderNo = mapper.InDocument.Header.BuyerOrderNumber;
                    gln = mapper.InDocument.Header.Buyer.Gln;

                    // The GLN is looked up in the hub customer list, and the result picks the
                    // migration config, which decides the target client states.
                    migrationConfig = Config.GetCompanySpecificMigrationConfigFromLegacyDataset(HubbrokerCustomers.GetMapping(gln));

                    try
                    {
                        // An exact customer match is tried first and any exception falls back to
                        // the manual match; if that also throws, the outer catch sends the file to
                        // Error.
                        bcOrder = mapper.DoMappingToExactCustomer(Config, out _, out _);
                    }
                    catch (Exception)
                    {
                        bcOrder = mapper.DoMappingToManualMatch(Config, out _, out _);
                    }
                }
                catch (Exception ex)
                {
                    Logging.GetInstance().LogError(ex.Message, orderNo);
                    dbFacade.InsertOrderBrokerMessage("HubBroker-inbound-order", "HubBroker", "OrderBroker-mapping engine", "OrderBroker", orderData, file.Name, "Mapping errors", "ERROR", orderNo, gln, -1, ex.Message);
                    HelperFunctions.MoveFileToFolder(file.FullName, ErrorDirectory, ex.Message, ex.StackTrace);
                    continue;
                }

                // Starts true and is ANDed, so one failed send marks the whole file as failed even
                // when the other client state accepted it.
                bool sent = true;
                if (migrationConfig.InsertOrderInBcProd)
                {
                    // Prod and preprod are sent independently, so preprod is still tried when prod
                    // failed.
                    sent &= SendToClientState(bcOrder, migrationConfig.ProdClientState, orderNo, gln, orderData, file.Name);
                }
                if (migrationConfig.InsertOrderInBcPreProd)
                {
                    sent &= SendToClientState(bcOrder, migrationConfig.PreprodClientState, orderNo, gln, orderData, file.Name);
                }

                // With neither send switched on, the file stays in In.
                if (migrationConfig.InsertOrderInBcProd || migrationConfig.InsertOrderInBcPreProd)
                {
                    // For example, if prod is enabled and accepted but preprod is enabled and
                    // rejected, sent is false and the file goes to Error.
                    HelperFunctions.MoveFileToFolder(file.FullName, sent ? ProcessedDirectory : ErrorDirectory);
                }
            }
        }

        /// <summary>
        /// Sends the order to one client state and logs the outcome; only 201 Created counts as
        /// sent.
        /// </summary>
        private bool SendToClientState(BCCustomOrder bcOrder, string clientState, string orderNo, string gln, string orderData, string fileName)
        {
            RestfulResponse response = new RestfulResponse();
            try
            {
                // For destination A, client state B, order 123 and GLN 456, the key is
                // A_B_123_456.
                var orderprefixkey = Config.OrderDestination + "_" + clientState + "_" + orderNo + "_" + gln;

                response = SendOrderToERP(bcOrder, Config.OrderDestination, clientState, orderprefixkey);
                // Any status other than 201, including 200, is turned into an exception so the
                // catch below logs it as not forwarded.
                if (response.HttpStatusCode != HttpStatusCode.Created)
                {
                    throw new Exception(response.Content);
                }

                dbFacade.InsertOrderBrokerMessage("HubBroker-inbound-order", "HubBroker", "BC", clientState, orderData, fileName, "Read and forwarded", "OK", orderNo, gln, (int)response.HttpStatusCode, "");
                LogToOrderTracker(orderNo, clientState, "OK", bcOrder.externalDocumentNumber, bcOrder.customerNumber);
                return true;
            }
            catch (Exception ex)
            {
                // If the send itself threw, the logged status and content come from the empty
                // response created above.
                dbFacade.InsertOrderBrokerMessage("HubBroker-inbound-order", "HubBroker", "BC", clientState, orderData, fileName, "Read and not forwarded", "ERROR", orderNo, gln, (int)response.HttpStatusCode, response.Content);
                LogToOrderTracker(orderNo, clientState, "ERROR", bcOrder.externalDocumentNumber, bcOrder.customerNumber);
                return false;
            }
        }
    }
}
