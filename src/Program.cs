/*
 * Runs one broker job chosen on the command line. Main sets up logging and picks the first entry
 * of the Commands table whose usage line matches the broker word, the job word and the number of
 * remaining arguments. It then awaits that entry's delegate with only the job's own arguments.
 * Synchronous jobs are wrapped by Sync, so every entry has the same Task-returning shape. Helper
 * methods load the JSON, XML and CSV files whose paths a job takes as arguments. The exit code is
 * 0 on success, 1 when the job throws (after the error is logged) and 2 when nothing matches
 * (after the usage list is printed).
 */
using System.Globalization;
using System.Xml.Serialization;
using CsvHelper.Configuration;
using CsvHelper;
using LanriNia.Services;
using Marten;
using Newtonsoft.Json;
using ValsaTor.AGR;
using ValsaTor.AzureAI.datastorage;
using ValsaTor.BC.Models.Responses;
using ValsaTor.BC;
using ValsaTor.Bynder;
using ValsaTor.Catalogues;
using ValsaTor.Common;
using ValsaTor.Consignment.Models.Enums;
using ValsaTor.Consignment.Models.Shipmondo;
using ValsaTor.Consignment.Models;
using ValsaTor.Consignment.Providers;
using ValsaTor.Consignment.Providors;
using ValsaTor.Consignment;
using ValsaTor.EffectConnect;
using ValsaTor.Eventing;
using ValsaTor.Handlers;
using ValsaTor.Images;
using ValsaTor.Inventory;
using ValsaTor.Lasernet;
using ValsaTor.Masterdata.Apport;
using ValsaTor.Masterdata.PriceLists;
using ValsaTor.Masterdata;
using ValsaTor.Order;
using ValsaTor.Payment;
using ValsaTor.POS;
using ValsaTor.Shipping;
using ValsaTor.ShoppingFeed;
using ValsaTor.Wms.FromApport.T48;
using ValsaTor.Wms;

namespace ValsaTor
{
    /// <summary>
    /// The program start: <c>&lt;broker&gt; &lt;job&gt; [args...]</c> runs one job of the broker (see README.md).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each usage string is both the help text and the matching rule. Words in angle brackets
        /// are required, and words starting with a square bracket are optional. Lookup takes the
        /// first match, so entries that share a broker and job stay apart only by their argument
        /// counts. For example, "masterdata PatchItemsWithImage" with one argument reaches the
        /// clientState entry and with two reaches the itemNumber entry. Each delegate receives the
        /// arguments after broker and job, so a[0] is the first placeholder. Arguments are taken
        /// strictly by position, so an optional one can only be given when every earlier one is
        /// given too.
        /// </summary>
        private static readonly (string Usage, Func<string[], Task> Run)[] Commands =
        {
            // Handlers, Wms
            ("wms ProcessFilesAsync", a => new WmsBrokerFromApport().ProcessFilesAsync()),
            ("fromapport StartMessageProcessing [<filename>]", a => new FromApportMessageHandler(a.Length > 0 ? a[0] : "").StartMessageProcessing()),
            ("fromapport CheckForErrorT4Telegrams <path> <subPath> <searchPattern>", a => Sync(() => new FromApportMessageHandler("").CheckForErrorT4Telegrams(a[0], a[1], a[2]))),
            ("fromapport UpdateMagento", a => Sync(() => new FromApportMessageHandler("").UpdateMagento())),
            ("fromapport ManualCancelWhsdoc <whsdoc>", a => Sync(() => new FromApportMessageHandler("").ManualCancelWhsdoc(a[0]))),
            ("frombc InitiateMessageHandler <folder> <subfolder> [<filename>] [<excludedSubFolders>]", a => FromBC(a).InitiateMessageHandler()),
            ("frombc InitiateMessageHandlerAsync <folder> <subfolder> [<filename>] [<excludedSubFolders>]", a => FromBC(a).InitiateMessageHandlerAsync()),
            ("frombc HandleItemMasterdataMessagesFromBC <folder> <subfolder> [<filename>] [<excludedSubFolders>]", a => Sync(() => FromBC(a).HandleItemMasterdataMessagesFromBC())),
            ("frombc InitiateBcApportRequestHandler <folder> <subfolder> [<filename>] [<excludedSubFolders>]", a => FromBC(a).InitiateBcApportRequestHandler()),
            ("frombc InitiateBcApportRequestHandlerAsync <folder> <subfolder> [<filename>] [<excludedSubFolders>]", a => FromBC(a).InitiateBcApportRequestHandlerAsync()),
            ("frombc InitiatePullPostedSalesInvoiceRequestHandlerAllClientStates", a => new FromBCMessageHandler().InitiatePullPostedSalesInvoiceRequestHandlerAllClientStates()),
            ("frombc InitiatePullPostedSalesInvoiceRequestHandler <clientstate> <entryNumber>", a => new FromBCMessageHandler().InitiatePullPostedSalesInvoiceRequestHandler(a[0], int.Parse(a[1]))),
            ("frombc UpdateDeltaItemsToDatahub", a => Sync(() => new FromBCMessageHandler().UpdateDeltaItemsToDatahub())),
            ("frombc UpdateDeltaItems", a => Sync(() => new FromBCMessageHandler().UpdateDeltaItems())),
            ("frombc UpdateSIngleItem <itemnumber>", a => Sync(() => new FromBCMessageHandler().UpdateSIngleItem(a[0]))),
            ("frombc UpdateAllItems", a => Sync(() => new FromBCMessageHandler().UpdateAllItems())),
            ("frombc FindMissingApportTelegrams", a => Sync(() => new FromBCMessageHandler("Production-HQ", "bcApportRequests").FindMissingApportTelegrams())),
            ("frombc FindMissingWhsdocs", a => Sync(() => new FromBCMessageHandler("Production-HQ", "bcApportRequests").FindMissingWhsdocs())),
            ("frombc FindMissingPayments", a => Sync(() => new FromBCMessageHandler().FindMissingPayments())),
            ("frombc AdhocPostPayments", a => Sync(() => new FromBCMessageHandler().AdhocPostPayments())),
            ("frombc CountCustomOrders <clientState>", a => Sync(() => Console.WriteLine(new FromBCMessageHandler().CountCustomOrders(a[0])))),
            ("frombc2 InitiateBcApportRequestHandlerV2 <folder> <subfolder>", a => new FromBCMessageHandler_V2(a[0], a[1]).InitiateBcApportRequestHandlerV2()),
            ("frombc2 InitiateBcApportRequestHandlerV2 <test> <folder> <subfolder>", a => new FromBCMessageHandler_V2(a[1], a[2]).InitiateBcApportRequestHandlerV2(bool.Parse(a[0]))),
            ("frombc2 InitiatePullBcApportRequestHandler <isDevelopment>", a => new FromBCMessageHandler_V2().InitiatePullBcApportRequestHandler(bool.Parse(a[0]))),
            ("datahub DoForecastSync", a => new FromDatahubMessageHandler().DoForecastSync()),

            // BC
            ("bcsubscriptions HandleSubscriptions", a => Sync(() => new BCSubscriptionHandler().HandleSubscriptions())),

            // Wms_v2, Consignment, Lasernet, Shipping
            ("apport HandleMessage <messageId> <message> <telegramType>", a => Sync(() => new Wms_v2.FromApportHandler().HandleMessage(int.Parse(a[0]), File.ReadAllText(a[1]), Enum.Parse<CCUtilities.Models.Eventing.Apport.ApportTelegramType>(a[2])))),
            ("apport TrySendApportMessage <message> <environment>", a => Sync(() => TrySendApportMessage(a[0], a[1]))),
            ("consignment ImportConsignorCarrierSetup <isDevelopment>", a => new ConsignmentBroker(bool.Parse(a[0])).ImportConsignorCarrierSetup()),
            ("consignment TryImportCarrierSetup", a => new ConsignmentBroker(false).TryImportCarrierSetup()),
            ("consignment TryProcessCsvData <csvData> <clientstate>", a => Sync(() => TryProcessCsvData(a[0], a[1]))),
            ("consignment ProcessConsignment <csvData> <boxNumberShippedHeader> <warehouseShipment> <consignmentProviderData>", a => ProcessConsignment(a)),
            ("consignment PrintLabel <shipment> <settings> <ordernumber> <boxId> <shipmentType> <createdBy>", a => Sync(() => Console.WriteLine(new ShipmondoConsignmentProvider(new MemoryCacheService()).PrintLabel(Json<Shipment>(a[0]), Json<ShipmondoShipmentSettings>(a[1]), a[2], a[3], Enum.Parse<ShipmentType>(a[4]), a[5])))),
            ("consignment CreateConsolidation <shipment> <settings>", a => Sync(() => Console.WriteLine(new ShipmondoConsignmentProvider(new MemoryCacheService()).CreateConsolidation(Json<Shipment>(a[0]), Json<ShipmondoShipmentSettings>(a[1]))))),
            ("consignment ReprintLabel <shipmondoShipmentId> <printerName>", a => Sync(() => Console.WriteLine(new ShipmondoConsignmentProvider(new MemoryCacheService()).ReprintLabel(int.Parse(a[0]), a[1])))),
            ("consignment RetrieveLabel <shipmondoShipmentId>", a => Sync(() => Console.WriteLine(Convert.ToBase64String(new ShipmondoConsignmentProvider(new MemoryCacheService()).RetrieveLabel(int.Parse(a[0])))))),
            ("consignment CreateConsolidationShipment <consolidationShipment> <isDevelopment>", async a => Console.WriteLine(await new ConsolidationHandler(bool.Parse(a[1])).CreateConsolidationShipment(Json<ConsolidationShipment>(a[0])))),
            ("lasernet RetrieveTranslations [<clientstate>]", a => new LasernetBroker().RetrieveTranslations(a.Length > 0 ? a[0] : "")),
            ("shipping la-lts-waybill <parameter> <transporter>", a => Sync(() => new ShippingBroker().RunCycle("la-lts-waybill", a[0], a[1], "", ""))),
            ("shipping ccno-lts-waybill <parameter>", a => Sync(() => new ShippingBroker().RunCycle("ccno-lts-waybill", a[0], "", "", ""))),
            ("shipping ccuk-lts-waybill <parameter> <transporter>", a => Sync(() => new ShippingBroker().RunCycle("ccuk-lts-waybill", a[0], a[1], "", ""))),
            ("shipping ccuk-excel-waybill <parameter> <transporter>", a => Sync(() => new ShippingBroker().RunCycle("ccuk-excel-waybill", a[0], a[1], "", ""))),
            ("shipping ccno-excel-waybill <parameter> <transporter>", a => Sync(() => new ShippingBroker().RunCycle("ccno-excel-waybill", a[0], a[1], "", ""))),
            ("shipping la-excel-waybill <parameter> <transporter>", a => Sync(() => new ShippingBroker().RunCycle("la-excel-waybill", a[0], a[1], "", ""))),
            ("shipping la-lts-orders <parameter> <transporter>", a => Sync(() => new ShippingBroker().RunCycle("la-lts-orders", a[0], a[1], "", ""))),
            ("shipping ccno-lts-orders <parameter> <transporter> <invoiceoption> <colli>", a => Sync(() => new ShippingBroker().RunCycle("ccno-lts-orders", a[0], a[1], a[2], a[3]))),
            ("shipping ccuk-lts-orders <parameter> <transporter> <invoiceoption> <colli>", a => Sync(() => new ShippingBroker().RunCycle("ccuk-lts-orders", a[0], a[1], a[2], a[3]))),
            ("shipping ccdk-lts-orders <parameter> <transporter> <invoiceoption> <colli>", a => Sync(() => new ShippingBroker().RunCycle("ccdk-lts-orders", a[0], a[1], a[2], a[3]))),
            ("shipping CheckForReadyOutDocuments", a => Sync(() => new ShippingBroker().CheckForReadyOutDocuments())),
            ("shippingautomations RunShippingUpdateStatus", a => Sync(() => new ShippingAutomations().RunShippingUpdateStatus())),
            ("shippingautomations RunWebapiOrderStatusStatus", a => Sync(() => new ShippingAutomations().RunWebapiOrderStatusStatus())),
            ("shippingautomations CheckAndUpdateParcelnumberInfo", a => Sync(() => new ShippingAutomations().CheckAndUpdateParcelnumberInfo())),
            ("shippingautomations MigrationCleanup", a => Sync(() => new ShippingAutomations().MigrationCleanup())),

            // Order, Payment
            ("order magento [<parameter>]", a => Sync(() => new OrderBroker("prod").RunCycle("magento", a.Length > 0 ? a[0] : ""))),
            ("order magentocustomer [<parameter>]", a => Sync(() => new OrderBroker("prod").RunCycle("magentocustomer", a.Length > 0 ? a[0] : ""))),
            ("order truecommerce", a => Sync(() => new OrderBroker("prod").RunCycle("truecommerce", ""))),
            ("order bizbrains [<parameter>]", a => Sync(() => new OrderBroker("prod").RunCycle("bizbrains", a.Length > 0 ? a[0] : ""))),
            ("order hubbroker", a => Sync(() => new OrderBroker("prod").RunCycle("hubbroker", ""))),
            ("order webapi [<parameter>]", a => Sync(() => new OrderBroker("prod").RunCycle("webapi", a.Length > 0 ? a[0] : ""))),
            ("order shoppingfeed", a => Sync(() => new OrderBroker("prod").RunCycle("shoppingfeed", ""))),
            ("order feedAIdatastorage", a => Sync(() => new OrderBroker("prod").RunCycle("feedAIdatastorage", ""))),
            ("orderfactory DoCleanup <clientState>", a => Sync(() => new OrderFactory(a[0]).DoCleanup())),
            ("orderfactory DoCleanupAndReinsert <clientState>", a => Sync(() => new OrderFactory(a[0]).DoCleanupAndReinsert())),
            ("orderfactory DoCleanup2 <clientState>", a => Sync(() => new OrderFactory(a[0]).DoCleanup2())),
            ("payment ProcessPaymentCaptureBatch", a => Sync(() => new PaymentAutomations().ProcessPaymentCaptureBatch())),
            ("payment CreatePayment <paymentProvider> <dataset> <value> <terminal> <currency> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Print(new PaymentBroker().CreatePayment(a[0], a[1], double.Parse(a[2], CultureInfo.InvariantCulture), a[3], a[4], a[5], bool.Parse(a[6]), a[7])))),
            ("payment CapturePayment <paymentProvider> <dataset> <value> <transactionID> <systemID> <testmode> <ERPordernumber> <currency> [<subPaymentProvider>]", a => Sync(() => Print(new PaymentBroker().CapturePayment(a[0], a[1], double.Parse(a[2], CultureInfo.InvariantCulture), a[3], a[4], bool.Parse(a[5]), a[6], a[7], a.Length > 8 ? a[8] : "")))),
            ("payment GetTransactionInfo <paymentProvider> <dataset> <transactionID> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Print(new PaymentBroker().GetTransactionInfo(a[0], a[1], a[2], a[3], bool.Parse(a[4]), a[5])))),
            ("payment GetPaymentInfo <paymentProvider> <dataset> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Print(new PaymentBroker().GetPaymentInfo(a[0], a[1], a[2], bool.Parse(a[3]), a[4])))),
            ("payment RefundPayment <paymentProvider> <dataset> <value> <transactionID> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Print(new PaymentBroker().RefundPayment(a[0], a[1], double.Parse(a[2], CultureInfo.InvariantCulture), a[3], a[4], bool.Parse(a[5]), a[6])))),

            // Masterdata, Catalogues, POS, Images, AGR, AzureAI, Inventory
            ("masterdata StartApportMasterdataFullSync <fullload> <test>", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).StartApportMasterdataFullSync(bool.Parse(a[0]), bool.Parse(a[1])))),
            ("masterdata GetInspiration", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).GetInspiration())),
            ("masterdata PatchItemsWithImage <clientState>", a => Sync(() => new MasterdataBroker(a[0]).PatchItemsWithImage())),
            ("masterdata PatchItemsWithImage <itemNumber> <clientState>", a => Sync(() => new MasterdataBroker(a[1]).PatchItemsWithImage(a[0]))),
            ("masterdata GetAllBCItems <clientState>", a => Sync(() => new MasterdataBroker(a[0]).GetAllBCItems())),
            ("masterdata GetAllBCItemData <clientState>", a => Sync(() => new MasterdataBroker(a[0]).GetAllBCItemData())),
            ("masterdata GetAllRetailItems <clientState>", a => Sync(() => new MasterdataBroker(a[0]).GetAllRetailItems())),
            ("masterdata InitiateAttributeHandler", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).InitiateAttributeHandler())),
            ("masterdata InitiateMessageHandler", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).InitiateMessageHandler())),
            ("masterdata InitiateMessageHandlerPimUnits", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).InitiateMessageHandlerPimUnits())),
            ("masterdata InitiateMessageTranslationHandler", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).InitiateMessageTranslationHandler())),
            ("masterdata CleanBcStaging", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).CleanBcStaging())),
            ("masterdata CheckAndCreateItemInPIM <itemnumber>", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).CheckAndCreateItemInPIM(a[0]))),
            ("masterdata ForceProductImageFilesToWebapi", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).ForceProductImageFilesToWebapi())),
            ("masterdata ForceProductToMagento", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).ForceProductToMagento())),
            ("masterdata GetAllImages", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).GetAllImages())),
            ("masterdata GetMagentoImage <itemnumber>", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).GetMagentoImage(a[0]))),
            ("masterdata SyncBomItems", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).SyncBomItems())),
            ("masterdata AddBomitemsToPIM", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).AddBomitemsToPIM())),
            ("masterdata DoItemSubstitutionSync", a => Sync(() => new MasterdataBroker(StaticVariables.CurrentHqClientState).DoItemSubstitutionSync())),
            ("apportmasterdata UpdateApportFromDatahub [<deltaDays>]", a => Sync(() => { if (a.Length > 0) new ApportMasterdataController().UpdateApportFromDatahub(int.Parse(a[0])); else new ApportMasterdataController().UpdateApportFromDatahub(); })),
            ("pricelists SyncronizePricelistsFromBC <fullload> <clientState>", a => Sync(() => new PriceListsFromBC(a[1]).SyncronizePricelistsFromBC(bool.Parse(a[0])))),
            ("pricelists GetCustomerPricelistLines", a => Sync(() => new PriceListsFromBC(StaticVariables.CurrentHqClientState).GetCustomerPricelistLines())),
            ("pricelists GenerateEduCatalogues", a => Sync(() => new PriceListsFromBC(StaticVariables.CurrentHqClientState).GenerateEduCatalogues())),
            ("pricelists GetEduCatalogues <clientState>", a => Sync(() => new PriceListsFromBC(a[0]).GetEduCatalogues())),
            ("customers SyncAllCustomers", a => Sync(() => new CustomersFromBC("", "").SyncAllCustomers())),
            ("customers SyncAllCustomers <usertype> <clientState>", a => Sync(() => new CustomersFromBC("", "").SyncAllCustomers(a[0], a[1]))),
            ("customers RunCustomerCleanup", a => Sync(() => new CustomersFromBC("", "").RunCustomerCleanup())),
            ("customers GetMagentoLoginsPerCustomer <website>", a => Sync(() => new CustomersFromBC("", "").GetMagentoLoginsPerCustomer(a[0]))),
            ("agr CheckAgrDwhUpdated", a => Sync(() => new AgrHandler().CheckAgrDwhUpdated())),
            ("catalogue CreateInventoryCatalogue", a => Sync(() => new CatalogueBroker().CreateInventoryCatalogue())),
            ("catalogue SendPriCatalogues", a => Sync(() => new CatalogueBroker().SendPriCatalogues())),
            ("pos GetProducts <store>", a => Sync(() => new POSBroker().GetProducts(a[0]))),
            ("pos GetItemGroups <store>", a => Sync(() => new POSBroker().GetItemGroups(a[0]))),
            ("pos Gettransactions <shopId> <fromDate> <toDate>", a => Sync(() => new POSBroker().Gettransactions(a[0], a[1], a[2]))),
            ("pos SendTransactionsToBC <clientState> <shopid>", a => Sync(() => new POSBroker().SendTransactionsToBC(a[0], a[1]))),
            ("pos UpdateArticlesDdD <store>", a => Sync(() => new POSBroker().UpdateArticlesDdD(a[0]))),
            ("pos UpdateBarcode <store>", a => Sync(() => new POSBroker().UpdateBarcode(a[0]))),
            ("pos GenerateCustomerFile <clientState> <companyCode>", a => Sync(() => new POSBroker().GenerateCustomerFile(a[0], a[1]))),
            ("pos CreateUpdateItems <companyCode>", a => Sync(() => new POSBroker().CreateUpdateItems(a[0]))),
            ("pos RepairOldRnumberIssue <companyCode>", a => Sync(() => new POSBroker().RepairOldRnumberIssue(a[0]))),
            ("images ProcessDeletedImages", a => Sync(() => new ImageBroker().ProcessDeletedImages())),
            ("azureai ConnectAsync", a => new FeedAzureDatastorage().ConnectAsync(default)),
            ("inventory DoAvailabilitySync", a => Sync(() => new InventoryBroker().DoAvailabilitySync())),
            ("inventory DoAvialableToPromiseSync", a => Sync(() => new InventoryBroker().DoAvialableToPromiseSync())),
            ("inventory DoCapableToPromiseSync", a => Sync(() => new InventoryBroker().DoCapableToPromiseSync())),
            ("inventory DoLogInventoryToHistory", a => Sync(() => new InventoryBroker().DoLogInventoryToHistory())),
            ("inventory DoSyncFromWmsView", a => Sync(() => new InventoryBroker().DoSyncFromWmsView())),
            ("inventory DoInventoryAdjustmentsFromS2k", a => Sync(() => new InventoryBroker().DoInventoryAdjustmentsFromS2k())),
            ("inventory GenerateT9 [<test>]", a => new InventoryBroker().GenerateT9(a.Length > 0 && bool.Parse(a[0]))),
            ("inventory SyncBCInventoryToDatahub [<test>]", a => Sync(() => new InventoryBroker().SyncBCInventoryToDatahub(a.Length > 0 && bool.Parse(a[0])))),
            ("inventory SyncApportInventoryToDatahub", a => Sync(() => new InventoryBroker().SyncApportInventoryToDatahub())),
            ("inventory RevertInventoryAdjust", a => Sync(() => new InventoryBroker().RevertInventoryAdjust())),

            // ShoppingFeed, EffectConnect, Bynder, Eventing
            ("shoppingfeed GenerateFeeds", a => Sync(() => new ShoppingFeedBroker().GenerateFeeds())),
            ("shoppingfeed UpdateInventory", a => Sync(() => new ShoppingFeedBroker().UpdateInventory())),
            ("shoppingfeed AdviseShipments", a => Sync(() => new ShoppingFeedBroker().AdviseShipments())),
            ("shoppingfeed CheckForCanceledOrders", a => Sync(() => new ShoppingFeedBroker().CheckForCanceledOrders())),
            ("effectconnect RetrieveCategories", a => Sync(() => new EffectConnectBroker().RetrieveCategories())),
            ("effectconnect CreateUpdateCategories", a => Sync(() => new EffectConnectBroker().CreateUpdateCategories())),
            ("effectconnect DeleteCategories", a => Sync(() => new EffectConnectBroker().DeleteCategories())),
            ("effectconnect RetrieveProducts", a => Sync(() => new EffectConnectBroker().RetrieveProducts())),
            ("effectconnect CreateUpdateProducts", a => Sync(() => new EffectConnectBroker().CreateUpdateProducts())),
            ("effectconnect DeleteProducts", a => Sync(() => new EffectConnectBroker().DeleteProducts())),
            ("effectconnect UpdateInventory", a => Sync(() => new EffectConnectBroker().UpdateInventory())),
            ("bynder SyncMetaProperties", a => new BynderBroker().SyncMetaProperties()),
            ("bynder SyncAssets", a => new BynderBroker().SyncAssets()),
            ("bynder SyncCollections", a => new BynderBroker().SyncCollections()),
            ("eventing TriggerDatabaseEvents <environment>", a => Sync(() => new EventingBroker(a[0]).TriggerDatabaseEvents())),
        };

        /// <summary>
        /// Returns the process exit code: 0 when the job completes, 1 when it throws and 2 when no
        /// usage line matches.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // The shared default logger. It is used unless an Application Insights connection
            // string is configured.
            Logging logging = Logging.GetInstance();
            // Application Insights is switched on only when this environment variable holds a
            // non-blank value.
            string insightsConnectionString = Environment.GetEnvironmentVariable("APPLICATIONINSIGHTS_CONNECTION_STRING");
            if (!string.IsNullOrWhiteSpace(insightsConnectionString))
            {
                // Replaces the default logger for the rest of the run and tags entries with the
                // machine name.
                logging = Logging.InitializeApplicationInsights(insightsConnectionString, "ValsaTor", Environment.MachineName);
            }

            // With fewer than two arguments, matching is skipped and the default tuple leaves Run
            // null. This also keeps Matches from indexing args[0] or args[1] when they do not
            // exist.
            var command = args.Length < 2 ? default : Commands.FirstOrDefault(c => Matches(c.Usage, args));
            // A null Run covers both too few arguments and no usage line matching. Both cases
            // print the usage list and exit with 2.
            if (command.Run == null)
            {
                // Help goes to standard error so it does not mix with the job results that are
                // printed to standard output.
                Console.Error.WriteLine("Usage: <broker> <job> [args...]. Commands:");
                foreach (var c in Commands)
                {
                    Console.Error.WriteLine("  " + c.Usage);
                }
                // Returned before the try block, so the finally flush does not run on this path.
                return 2;
            }

            // Exceptions from a delegate are caught here whether the delegate throws directly, as
            // Sync-wrapped jobs and parse failures do, or returns a faulted task that the await
            // rethrows.
            try
            {
                // Drops the broker and job words. For "pos SendTransactionsToBC X Y", the delegate
                // receives ["X", "Y"].
                await command.Run(args.Skip(2).ToArray());
                return 0;
            }
            catch (Exception ex)
            {
                // A consignment error carries its reason in its error document.
                string reason = ex is ValsaTor.Exceptions.ConsignmentErrorException { ErrorDocument: not null } consignmentError
                    ? $" ({consignmentError.ErrorDocument.ErrorSource}: {consignmentError.ErrorDocument.ErrorDetails})" : "";
                // Indexing args[0] and args[1] cannot fail here, because a job only runs after
                // Matches has confirmed at least two arguments.
                logging.LogError(ex, $"Job {args[0]} {args[1]} failed: {ex.Message}{reason}");
                // The job has failed and its error has been logged.
                return 1;
            }
            finally
            {
                // Runs after both success and failure, so buffered log entries are written before
                // the process exits.
                Logging.CloseAndFlush();
            }
        }

        /// <summary>
        /// A usage line matches when its broker and job are the first two arguments and the
        /// count of the others lies between its required and all its arguments.
        /// </summary>
        private static bool Matches(string usage, string[] args)
        {
            // The first two words are the broker and job names, and the rest are argument
            // placeholders.
            string[] words = usage.Split(' ');
            // Only angle-bracket words count as required. Optional words such as "[<filename>]"
            // start with '[' and are left out of this count.
            int required = words.Skip(2).Count(w => w.StartsWith('<'));
            // Counts every placeholder word, required or optional, as the upper bound on the
            // argument count.
            int all = words.Length - 2;
            // Broker and job names are compared exactly and case-sensitively. For "frombc
            // InitiateMessageHandler <folder> <subfolder> [<filename>] [<excludedSubFolders>]",
            // required is 2 and all is 4, so 2 to 4 job arguments match and 1 or 5 do not.
            return words[0] == args[0] && words[1] == args[1] && args.Length - 2 >= required && args.Length - 2 <= all;
        }

        // Wms_v2, Consignment, Lasernet, Shipping
        private static T Json<T>(string path)
        {
            // The argument is a file path, not JSON text. The whole file is read and deserialized
            // with Newtonsoft's default settings.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        /// <summary>
        /// The first row of a warehouse label CSV file (no header, columns by position).
        /// </summary>
        private static CsvData ReadCsvData(string path)
        {
            // With no header row, the columns map to CsvData by position. The delimiter is
            // detected from the file, and the invariant culture fixes how numbers and dates are
            // parsed.
            using var csv = new CsvReader(new StreamReader(path), new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false, DetectDelimiter = true });
            // Only the first record is used. First throws when the file has no records, and Main
            // then logs the failure and exits with 1.
            CsvData csvData = csv.GetRecords<CsvData>().First();
            // The source file's details are attached after parsing because they do not come from
            // the CSV columns.
            csvData.FileInfo = new FileInfo(path);
            return csvData;
        }

        /// <summary>
        /// Prints the CSV data after the client state's ruleset has been applied to it.
        /// </summary>
        private static void TryProcessCsvData(string csvDataPath, string clientstate)
        {
            // The label database connection string comes from the secret store, and the Marten
            // session is disposed when the method returns.
            using var session = DocumentStore.For(VaultConnector.SecretsConnector.GetSecretValue("LabelBroker-DB-ConnectionString")).LightweightSession();
            // The ruleset handler returns the possibly changed data through the out parameter, and
            // that result is printed rather than the input.
            new RulesetHandler(clientstate, session).TryProcessCsvData(ReadCsvData(csvDataPath), out CsvData replacedCsvData);
            // Printed as indented JSON on standard output.
            Console.WriteLine(JsonConvert.SerializeObject(replacedCsvData, Formatting.Indented));
        }

        /// <summary>
        /// The provider named in the consignment provider data does the work.
        /// </summary>
        private static Task ProcessConsignment(string[] a)
        {
            // The fourth argument is a JSON file whose Provider value decides which implementation
            // processes the consignment.
            var providerData = Json<ConsignmentProviderData>(a[3]);
            // Only Shipmondo, Lasernet and Consignor are handled. Any other value throws
            // NotSupportedException, which Main logs as a failed job with exit code 1.
            IConsignmentProvider provider = providerData.Provider switch
            {
                ConsignmentProvider.Shipmondo => new ShipmondoConsignmentProvider(new MemoryCacheService()).EnableCaching(),
                ConsignmentProvider.Lasernet => new LasernetConsignmentProvider(),
                ConsignmentProvider.Consignor => new ConsignorConsignmentProvider(false),
                _ => throw new NotSupportedException($"No consignment provider for {providerData.Provider}"),
            };
            // The reader is needed only for the synchronous deserialization below, so disposing it
            // when the method returns does not affect the task handed back to Main.
            using var boxReader = new StreamReader(a[1]);
            // The second argument is an XML file deserialized straight into the box-shipped header
            // type.
            var boxNumberShippedHeader = (BoxNumberShippedHeader)new XmlSerializer(typeof(BoxNumberShippedHeader)).Deserialize(boxReader);
            // The argument order is: the CSV file (a[0]), the box XML (a[1]), the warehouse
            // shipment JSON (a[2]) and the provider data JSON (a[3]). The returned task is awaited
            // by Main, so asynchronous failures are logged there as well.
            return provider.ProcessConsignment(ReadCsvData(a[0]), boxNumberShippedHeader, Json<BCWarehouseShipment>(a[2]), providerData);
        }

        /// <summary>
        /// Prints a job's result as indented JSON.
        /// </summary>
        private static void Print(object result)
        {
            // A null result prints the text null.
            Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
        }

        /// <summary>
        /// Adapts a synchronous job to the Task shape of the Commands table.
        /// </summary>
        private static Task Sync(Action job)
        {
            // The job runs to completion on the calling thread. Any exception it throws escapes
            // from this call instead of being stored in a task, and Main's try block catches it
            // either way.
            job();
            // Returned only after the job has finished, so awaiting it never waits.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The webhook handler of <c>&lt;folder&gt; &lt;subfolder&gt; [&lt;filename&gt;] [&lt;excludedSubFolders&gt;]</c>;
        /// the excluded subfolders are given comma-separated.
        /// </summary>
        private static FromBCMessageHandler FromBC(string[] a)
        {
            // A missing filename becomes an empty string and missing exclusions become null. For
            // example, "bin,tmp" becomes the two subfolders bin and tmp.
            return new FromBCMessageHandler(a[0], a[1], a.Length > 2 ? a[2] : "", a.Length > 3 ? a[3].Split(',') : null);
        }

        /// <summary>
        /// A ToApport telegram file is read with the header class of its Type
        /// (ValsaTor.Wms.ToApport.T&lt;Type&gt;); prints whether it was sent, else the reasons.
        /// </summary>
        private static void TrySendApportMessage(string message, string environment)
        {
            // The argument is the path of the telegram XML file.
            string xml = File.ReadAllText(message);
            // Reads the Type attribute of the root element, or null when the attribute is absent.
            string type = System.Xml.Linq.XDocument.Parse(xml).Root.Attribute("Type")?.Value;
            // The Type value selects a namespace. Type="5" looks in ValsaTor.Wms.ToApport.T5 for
            // the one type marked XmlRoot, and Single throws when that namespace has no such type
            // or has several.
            Type telegramType = typeof(Program).Assembly.GetTypes().Single(t => t.Namespace == "ValsaTor.Wms.ToApport.T" + type && t.IsDefined(typeof(XmlRootAttribute), false));
            // The XML is deserialized into the header class selected above.
            object telegram = new XmlSerializer(telegramType).Deserialize(new StringReader(xml));
            // The dynamic cast moves overload resolution to run time, so the TrySendApportMessage
            // overload matching the telegram's actual class is called. A class with no matching
            // overload fails at run time.
            bool sent = Wms_v2.ApportService.CreateForEnvironment(environment).TrySendApportMessage((dynamic)telegram, out List<string> responses);
            // On failure, the service's responses are joined with "; " into one line.
            Console.WriteLine(sent ? "Sent" : "Not sent: " + string.Join("; ", responses));
        }
    }
}
