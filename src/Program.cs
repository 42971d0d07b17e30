using ValsaTor.AGR;
using ValsaTor.AzureAI.datastorage;
using ValsaTor.BC;
using ValsaTor.Bynder;
using ValsaTor.Catalogues;
using ValsaTor.Common;
using ValsaTor.EffectConnect;
using ValsaTor.Eventing;
using ValsaTor.Images;
using ValsaTor.Inventory;
using ValsaTor.Masterdata.PriceLists;
using ValsaTor.POS;
using ValsaTor.ShoppingFeed;
using ValsaTor.Wms;

namespace ValsaTor
{
    /// <summary>
    /// The program start: <c>&lt;broker&gt; &lt;job&gt; [args...]</c> runs one job of the broker (see README.md).
    /// </summary>
    public static class Program
    {
        private static readonly (string Usage, Func<string[], Task> Run)[] Commands =
        {
            // Handlers, Wms
            ("wms ProcessFilesAsync", a => new WmsBrokerFromApport().ProcessFilesAsync()),

            // BC
            ("bcsubscriptions HandleSubscriptions", a => Sync(() => new BCSubscriptionHandler().HandleSubscriptions())),

            // Wms_v2, Consignment, Lasernet, Shipping

            // Order, Payment
            ("order magento [<parameter>]", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("magento", a.Length > 0 ? a[0] : ""))),
            ("order magentocustomer [<parameter>]", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("magentocustomer", a.Length > 0 ? a[0] : ""))),
            ("order truecommerce", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("truecommerce", ""))),
            ("order bizbrains [<parameter>]", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("bizbrains", a.Length > 0 ? a[0] : ""))),
            ("order hubbroker", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("hubbroker", ""))),
            ("order webapi [<parameter>]", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("webapi", a.Length > 0 ? a[0] : ""))),
            ("order shoppingfeed", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("shoppingfeed", ""))),
            ("order feedAIdatastorage", a => Sync(() => new ValsaTor.Order.OrderBroker("prod").RunCycle("feedAIdatastorage", ""))),
            ("orderfactory DoCleanup <clientState>", a => Sync(() => new OrderFactory(a[0]).DoCleanup())),
            ("orderfactory DoCleanupAndReinsert <clientState>", a => Sync(() => new OrderFactory(a[0]).DoCleanupAndReinsert())),
            ("orderfactory DoCleanup2 <clientState>", a => Sync(() => new OrderFactory(a[0]).DoCleanup2())),
            ("payment ProcessPaymentCaptureBatch", a => Sync(() => new ValsaTor.Payment.PaymentAutomations().ProcessPaymentCaptureBatch())),
            ("payment CreatePayment <paymentProvider> <dataset> <value> <terminal> <currency> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new ValsaTor.Payment.PaymentBroker().CreatePayment(a[0], a[1], double.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture), a[3], a[4], a[5], bool.Parse(a[6]), a[7]), Newtonsoft.Json.Formatting.Indented)))),
            ("payment CapturePayment <paymentProvider> <dataset> <value> <transactionID> <systemID> <testmode> <ERPordernumber> <currency> [<subPaymentProvider>]", a => Sync(() => Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new ValsaTor.Payment.PaymentBroker().CapturePayment(a[0], a[1], double.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture), a[3], a[4], bool.Parse(a[5]), a[6], a[7], a.Length > 8 ? a[8] : ""), Newtonsoft.Json.Formatting.Indented)))),
            ("payment GetTransactionInfo <paymentProvider> <dataset> <transactionID> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new ValsaTor.Payment.PaymentBroker().GetTransactionInfo(a[0], a[1], a[2], a[3], bool.Parse(a[4]), a[5]), Newtonsoft.Json.Formatting.Indented)))),
            ("payment GetPaymentInfo <paymentProvider> <dataset> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new ValsaTor.Payment.PaymentBroker().GetPaymentInfo(a[0], a[1], a[2], bool.Parse(a[3]), a[4]), Newtonsoft.Json.Formatting.Indented)))),
            ("payment RefundPayment <paymentProvider> <dataset> <value> <transactionID> <systemID> <testmode> <ERPordernumber>", a => Sync(() => Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(new ValsaTor.Payment.PaymentBroker().RefundPayment(a[0], a[1], double.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture), a[3], a[4], bool.Parse(a[5]), a[6]), Newtonsoft.Json.Formatting.Indented)))),

            // Masterdata, Catalogues, POS, Images, AGR, AzureAI, Inventory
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

        public static async Task<int> Main(string[] args)
        {
            Logging logging = Logging.GetInstance();
            string insightsConnectionString = Environment.GetEnvironmentVariable("APPLICATIONINSIGHTS_CONNECTION_STRING");
            if (!string.IsNullOrWhiteSpace(insightsConnectionString))
            {
                logging = Logging.InitializeApplicationInsights(insightsConnectionString, "ValsaTor", Environment.MachineName);
            }

            var command = args.Length < 2 ? default : Commands.FirstOrDefault(c => Matches(c.Usage, args));
            if (command.Run == null)
            {
                Console.Error.WriteLine("Usage: <broker> <job> [args...]. Commands:");
                foreach (var c in Commands)
                {
                    Console.Error.WriteLine("  " + c.Usage);
                }
                return 2;
            }

            try
            {
                await command.Run(args.Skip(2).ToArray());
                return 0;
            }
            catch (Exception ex)
            {
                logging.LogError(ex, $"Job {args[0]} {args[1]} failed: {ex.Message}");
                return 1;
            }
            finally
            {
                Logging.CloseAndFlush();
            }
        }

        /// <summary>
        /// A usage line matches when its broker and job are the first two arguments and the
        /// count of the others lies between its required and all its arguments.
        /// </summary>
        private static bool Matches(string usage, string[] args)
        {
            string[] words = usage.Split(' ');
            int required = words.Skip(2).Count(w => w.StartsWith('<'));
            int all = words.Length - 2;
            return words[0] == args[0] && words[1] == args[1] && args.Length - 2 >= required && args.Length - 2 <= all;
        }

        private static Task Sync(Action job)
        {
            job();
            return Task.CompletedTask;
        }
    }
}
