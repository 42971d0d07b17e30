/*
 * Reads JSON webhook files that BC drops into folders, and pulls BC documents on demand, then
 * turns them into Datahub and msgbroker rows, order-tracker updates, payment captures, PIM entity
 * changes and XML telegrams written to a listener folder. The folder constructor picks the files
 * and loads the priority and max-weight rule sets that the shipment mapper needs.
 * InitiateMessageHandler sends each webhook value to the posted-invoice, sales-order or item
 * handler by entity type. InitiateBcApportRequestHandler fetches warehouse requests, turns each
 * into a telegram through GetApportTelegram and writes it with SerializeFile. Each handled file is
 * closed, then moved by HelperFunctions.MoveFileToFolder into a named folder such as processed,
 * error or deleted, or deleted outright, while the remaining public methods are batch jobs that
 * re-read tables and replay the same capture, posting, masterdata and telegram steps.
 */
using CCBc.Events;
using ValsaTor.BC;
using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Responses;
using ValsaTor.BC.Models.Responses.BCWarehousereceipt;
using ValsaTor.Common;
using ValsaTor.Common.Models;
using ValsaTor.Eventing;
using ValsaTor.Exceptions;
using ValsaTor.Handlers.Models;
using ValsaTor.Helpers;
using ValsaTor.Masterdata;
using ValsaTor.Order;
using ValsaTor.Order.Models;
using ValsaTor.Payment;
using ValsaTor.Payment.Models;
using ValsaTor.Shipping;
using ValsaTor.Wms.Mappers;
using ValsaTor.Wms.Models.Apport.ApportCancelOrder;
using ValsaTor.Wms.Models.BC;
using CCUtilities.Helpers;
using CCUtilities.Models;
using CCUtilities.Models.ApportPrio;
using CCUtilities.RulesEngine;
using Newtonsoft.Json;
using RestSharp;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Text;
using System.Xml.Serialization;


namespace ValsaTor.Handlers
{



    public class FromBCMessageHandler
    {
        /// <summary>
        /// Full paths of the files the handlers walk, in the order they were queued. The
        /// parameterless constructor leaves it null, so CleanUpItemfolder, InitiateMessageHandler
        /// and InitiateBcApportRequestHandler need one of the other constructors.
        /// </summary>
        List<string> filesToProcess;
        /// <summary>
        /// Shared database access for the msgbroker, orderbroker and Datahub queries; every
        /// constructor creates it with the same argument, while SerializeFile and
        /// FindMissingApportTelegrams open their own.
        /// </summary>
        DBFacade dBFacade;
        /// <summary>
        /// PIM repository used only by the item handler to create or update entities and link items
        /// to products.
        /// </summary>
        ValsaTor.Masterdata.InRiver.InRiverRepository rep;
        List<ValsaTor.Order.Models.PaymentConfig> paymentConfigurations { get; set; }
        /// <summary>
        /// Client state read once when the object is built; the item update jobs and the
        /// local-storage rows written in GetApportTelegram use it instead of the message's own
        /// client state.
        /// </summary>
        string currentClientState = ValsaTor.Common.StaticVariables.CurrentHqClientState;

        /// <summary>
        /// Priority rule sets handed to ApportWarehouseShipmentMapper. They stay empty lists unless
        /// the folder constructor loaded them, so sales-order telegrams built through the other
        /// constructors are mapped without rules.
        /// </summary>
        public List<RuleSetCollection<PrioOrder, PriorityBucket>> PrioRuleSets { get; set; } = new List<RuleSetCollection<PrioOrder, PriorityBucket>>();
        /// <summary>
        /// Max-weight rule sets, loaded and passed together with PrioRuleSets; they are empty by
        /// default in the same way.
        /// </summary>
        public List<RuleSetCollection<PrioOrder, MaxWeightBucket>> MaxWeightRuleSets { get; set; } = new List<RuleSetCollection<PrioOrder, MaxWeightBucket>>();


        /// <summary>
        /// For handling all incomming json files
        /// </summary>
        /// <param name="files"></param>
        public FromBCMessageHandler(List<String> files)
        {
            // The caller's list is taken as given; non-JSON paths are skipped later by each
            // handler rather than filtered here.
            filesToProcess = files;
            dBFacade = new DBFacade(false);
            ValsaTor.Order.PaymentConfigFactory paymentConfigFactory = new Order.PaymentConfigFactory();
            // Payment configurations are loaded once per instance, and only by this constructor.
            paymentConfigurations = paymentConfigFactory.GetPaymentConfigurations(); 
            rep = new Masterdata.InRiver.InRiverRepository();
        }

        /// <summary>
        /// Creates an instance with no file list and no rule sets, for the jobs that read their
        /// input from the database or from arguments, such as the payment, item-update and
        /// invoice-pull methods.
        /// </summary>
        public FromBCMessageHandler()
        {
            dBFacade = new DBFacade(false);
            rep = new Masterdata.InRiver.InRiverRepository();
        }

        /// <summary>
        /// Builds the work list from FromBCMessagesToApport/FromBC/folder/subfolder. With a
        /// filename it queues that single file; with no subfolder it walks each subfolder of
        /// folder; otherwise it queues every JSON file in the subfolder itself. Rule sets are
        /// loaded first, before any file is touched.
        /// </summary>
        public FromBCMessageHandler(string folder, string subfolder, string filename = "", string[] excludedSubFolders = null)
        {

            dBFacade = new DBFacade(false);
            // The rule engine reads its collections from the store resolved by ConnectionManager;
            // both loads run on every construction.
            RulesEngine prioRulesEngine = new RulesEngine(ConnectionManager.GetRuleSetCollectionStoreResolver());
            PrioRuleSets = prioRulesEngine.LoadCollections<PrioOrder, PriorityBucket>();
            MaxWeightRuleSets = prioRulesEngine.LoadCollections<PrioOrder, MaxWeightBucket>();

            rep = new Masterdata.InRiver.InRiverRepository();

            // Path.Combine skips empty parts, so folder "orders" with an empty subfolder gives
            // FromBC/orders under the root, and the subfolder walk below applies.
            string FolderPath = Path.Combine(ValsaTor.Common.StaticVariables.FromBCMessagesToApport, "FromBC", folder, subfolder);

            // Creating the folder on first use keeps Directory.GetDirectories and
            // GetFileSystemInfos below from throwing on a missing path.
            if (!Directory.Exists(FolderPath))
            {
                Directory.CreateDirectory(FolderPath);
            }
    

            Logging.GetInstance().LogDebug("Contructing object... Looking in: " + FolderPath);


            // Immediate subdirectories only; the list is read only in the branch with no filename
            // and no subfolder.
            var pathes = Directory.GetDirectories(FolderPath);
            filesToProcess = new List<string>();

            if (!string.IsNullOrEmpty(filename))
            {
                // The filename acts as a search pattern over the error folder and every folder
                // below it, and the first returned match is used. Directory.GetFiles throws when
                // FolderPath has no error subfolder.
                var existingf = Directory.GetFiles(Path.Combine(FolderPath, "error"), filename, SearchOption.AllDirectories).FirstOrDefault();
                if (string.IsNullOrEmpty(existingf))
                {
                    // With no match under error, the same name in the processed folder is queued
                    // instead, so a handled file can be re-run by name.
                    existingf = Path.Combine(FolderPath, "processed", filename);
                }
                filesToProcess.Add(existingf);
            }
            else
            {

                // Walking every subfolder: each folder contributes at most one collection file,
                // followed by its other JSON files, so folders are handled one after another
                // rather than interleaved by date.
                if (string.IsNullOrEmpty(subfolder))
                {
                    foreach (var path in pathes)
                    {
                        // Excluded names are compared with the folder's own name exactly and
                        // case-sensitively, as is the fixed bcApportRequests name on the next
                        // line.
                        if (excludedSubFolders != null && excludedSubFolders.Contains(new DirectoryInfo(path).Name)) continue;
                        if (Path.GetFileName(path) == "bcApportRequests") continue;


                        // Handle collection json files first and move all but the oldest one to obsolete..
                        var colls = new DirectoryInfo(path).GetFileSystemInfos().OrderBy(fi => fi.CreationTime).Where(fx => fx.Extension.ToLower() == ".json" && fx.Name.Contains("collection")).ToList();
                        // colls is sorted by CreationTime ascending, so index 0 is the oldest.
                        // With collection files made at 10:00, 10:05 and 10:10, only the 10:00
                        // file is queued and the other two go to obsolete. The name test is
                        // case-sensitive; the extension test is not.
                        for (int i = 0; i < colls.Count; i++)
                        {
                            if (i == 0)
                                filesToProcess.Add(colls[i].FullName);
                            else
                            {
                                HelperFunctions.MoveFileToFolder(colls[i].FullName, "obsolete");
                            }
                        }

                        // The same folder is listed a second time for the remaining JSON files,
                        // again oldest first, leaving out every name that contains collection.
                        new DirectoryInfo(path).GetFileSystemInfos().OrderBy(fi => fi.CreationTime).Where(fx => fx.Extension.ToLower() == ".json" && !fx.Name.Contains("collection")).ToList().ForEach(f => { filesToProcess.Add(f.FullName); });
                    }
                }
                else
                {
                    // A named subfolder gets no collection handling: every JSON file directly in
                    // it, collection files included, is queued oldest first, and folders below it
                    // are not searched.
                    new DirectoryInfo(FolderPath).GetFileSystemInfos().OrderBy(fi => fi.CreationTime).Where(fx => fx.Extension.ToLower() == ".json").ToList().ForEach(f => { filesToProcess.Add(f.FullName); });
                }
            }
        }

        /// <summary>
        /// Runs the item pass in a fixed order: CleanUpItemfolder first, so update notifications
        /// only set the BcHasChanged flag and are removed, then the generic handler over the same
        /// list, then the staging procedure. InitiateMessageHandler finishes its loop before
        /// returning its task, so the procedure runs after every file has been handled.
        /// </summary>
        public void HandleItemMasterdataMessagesFromBC()
        {
            CleanUpItemfolder();
            InitiateMessageHandler();

            // ... and finally call stored proc to update [DatahubMaster].masterdb]
            dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].p_BC_CleanStaging_ItemMasterdata", null, true);
        }

        /// <summary>
        /// Replays every item that UpdateBcPimItemInDatahub flagged: for each row with
        /// BcHasChanged=1 it fetches the item, PIM item, warehouse item, references and units of
        /// measure from BC, writes them through MasterdataBroker, runs the staging procedure and
        /// clears the flag. A row whose processing throws keeps its flag, and so do all rows after
        /// it, so the next run picks them up again.
        /// </summary>
        public void UpdateDeltaItemsToDatahub()
        {
            ValsaTor.Masterdata.MasterdataBroker mdb = new Masterdata.MasterdataBroker(ValsaTor.Common.StaticVariables.CurrentHqClientState);
            ValsaTor.BC.ItemFactory itemFactory = new ValsaTor.BC.ItemFactory(ValsaTor.Common.StaticVariables.CurrentHqClientState);
            var sql = "SELECT [Itemnumber], bcId  FROM [DatahubMaster].[masterdb].[BcPimItems]  WHERE BcHasChanged=1";

            foreach (DataRow dr in dBFacade.GetDataTable(sql).Rows)
            {
                var itemnumber = dr["Itemnumber"].ToString();
                var bcid = dr["bcId"].ToString();


                // FirstOrDefault passes null on to InsertItemMasterdata when BC returns no item
                // for the number.
                var item = itemFactory.GetOneItem(itemnumber).value.FirstOrDefault();
                var bcPimItem = itemFactory.GetPimItem(itemnumber);
                var apportItem = itemFactory.LookupApportItemFromBCID(bcid);
                var itemref = itemFactory.LookupPimItemReferenceFromItemnumber(itemnumber);
                var itemUom = itemFactory.LookupPimItemUomFromItemnumber(itemnumber);

                mdb.InsertItemMasterdata(apportItem, item, itemref, bcPimItem, itemUom);
                // The staging procedure runs per item and before the flag is cleared, so a failure
                // in the procedure leaves the row flagged.
                dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].p_BC_CleanStaging_ItemMasterdata", null, true);
                dBFacade.ExecuteNonQuery("update [DatahubMaster].[masterdb].[BcPimItems] set BcHasChanged=0 where bcId='" + EscapeSql(bcid) + "'", null, true);
            }
            // The item-reference staging procedure runs once after all flagged rows, including
            // when there were none.
            dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].[p_BC_CleanStaging_ItemMasterdata_ItemRefs]", null, true);
        }

        /// <summary>
        /// Pre-pass over the item files that looks only at the first webhook value of each file. An
        /// updated change marks the item in BcPimItems and deletes the file when a row was changed;
        /// notifications for unit-of-measure and item-reference resources are deleted without any
        /// database work.
        /// </summary>
        private void CleanUpItemfolder()
        {
            foreach (var file in filesToProcess)
            {
                if (Path.GetExtension(file).ToLower() != ".json") continue;
                // FileShare.None holds the file exclusively while it is read; each branch closes
                // the stream before File.Delete so the delete is not blocked by this handle.
                using (FileStream fileStream = new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        ValsaTor.BC.Models.Responses.BcWebhookMessage webhookmessage = JsonConvert.DeserializeObject<ValsaTor.BC.Models.Responses.BcWebhookMessage>(streamReader.ReadToEnd());

                        // Only the first value is inspected. An empty value array makes First
                        // throw, and as nothing here catches it the loop stops for the remaining
                        // files.
                        var jsonItem = webhookmessage.value.First();

                        // changeType is compared in lower case here, while the other handlers
                        // compare it exactly.
                        if (jsonItem.changeType.ToLower() == "updated")
                        {

                            // Zero rows means no BC id could be read or the stored timestamp
                            // already matches; the file is kept for the next handler, and the
                            // continue also skips the resource checks below.
                            if (UpdateBcPimItemInDatahub(jsonItem) == 0) continue;
                            fileStream.Close();
                            if (File.Exists(file)) File.Delete(file);

                        }
                        // Reached for non-updated changes and for updated ones that changed a row;
                        // in the latter case the file is already gone and File.Exists keeps this
                        // branch from deleting twice.
                        if (jsonItem.resource.Contains("pimItemUnitOfMeasures"))
                        {
                            fileStream.Close();
                            if (File.Exists(file)) File.Delete(file);

                        }
                        if (jsonItem.resource.Contains("pimItemReferences"))
                        {
                            fileStream.Close();
                            if (File.Exists(file)) File.Delete(file);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks a PIM item as changed and returns the number of rows updated. The WHERE clause
        /// skips rows whose BcLastModified already equals the message time, so a repeated
        /// notification with the same lastModifiedDateTime returns 0.
        /// </summary>
        private int UpdateBcPimItemInDatahub(ValsaTor.BC.Models.Responses.BcWebhookValue message)
        {

            // An empty id returns 0 before any SQL runs, which tells CleanUpItemfolder to keep the
            // file.
            string bcid = ValsaTor.Helpers.BcHelper.SafeExtractBcID(message.resource);
            if (string.IsNullOrEmpty(bcid))
            {
                return 0;
            }

            // In a custom .NET format the colon is the culture's time separator; a culture that
            // uses a dot would produce 10.15.00, and Replace turns that back into 10:15:00. The
            // same string is both written and compared.
            string sql = $"update [DatahubMaster].[masterdb].[BcPimItems] SET BcLastModified='{message.lastModifiedDateTime.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":")}', BcHasChanged=1 WHERE bcId='{EscapeSql(bcid)}' AND BcLastModified <> '{message.lastModifiedDateTime.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":")}'";

            // The count comes straight from ExecuteNonQuery; the caller only distinguishes zero
            // from non-zero.
            return dBFacade.ExecuteNonQuery(sql);

        }


        /// <summary>
        /// Returns the response content as text when the count call succeeds. A failed status and
        /// any exception both give an empty string, so callers cannot tell them apart from an empty
        /// answer.
        /// </summary>
        public string CountCustomOrders(string clientState)
        {
            try
            {
                ValsaTor.BC.OrderFactory of = new BC.OrderFactory(clientState);
                var response = of.CountCustomSalesOrders();
                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ToString();

                }

            }
            catch (Exception)
            {

            }
            return "";
        }

        /// <summary>
        /// Runs InitiateBcApportRequestHandler on the thread pool; the returned task completes when
        /// the handler finishes and carries any exception it throws.
        /// </summary>
        public Task InitiateBcApportRequestHandlerAsync()
        {
            return Task.Run(async () =>
            {
                await InitiateBcApportRequestHandler();
            });
        }

        /// <summary>
        /// Finds, per client state, the lowest entry number logged in PostedSalesInvoice within a
        /// recent time window and pulls all later invoices from BC for that client state, one
        /// client state after the other.
        /// </summary>
        public async Task InitiatePullPostedSalesInvoiceRequestHandlerAllClientStates()
        {


            // getdate()-10 is ten days ago. The first part groups by client state over days ten to
            // one, the second over days five to one with a shipment-number match, and the third
            // adds one row for the HQ client state over order numbers with a fixed prefix. UNION
            // ALL keeps duplicates, so a client state can appear twice and is then pulled twice.
            string sql = @"
                 

                                 SELECT  onm.SalesEntityClientstate, MIN(psi.entryNo) AS entryNo, MIN(psi.Timestamp) AS maxTimestamp
        FROM [ValsaTor].[msgbroker].[PostedSalesInvoice]  psi
        JOIN [ValsaTor].[msgbroker].[OrderNumberMapping] onm ON psi.salesOrderNo=onm.SalesOrdernumber --AND psi.WarehouseShipment=onm.WarehouseShipmentNumber
        --WHERE entryNo=312963 AND onm.SalesEntityClientstate='ProductionDKSales-dksales'
        WHERE psi.Timestamp>getdate()-10 AND psi.Timestamp<getdate()-1
        GROUP BY onm.SalesEntityClientstate
        UNION ALL 
          SELECT  onm.SalesEntityClientstate, MIN(psi.entryNo) AS entryNo, MIN(psi.Timestamp) AS maxTimestamp
        FROM [ValsaTor].[msgbroker].[PostedSalesInvoice]  psi
        JOIN [ValsaTor].[msgbroker].[OrderNumberMapping] onm ON psi.salesOrderNo=onm.SalesOrdernumber AND psi.WarehouseShipment=onm.WarehouseShipmentNumber
        WHERE psi.Timestamp>getdate()-5 AND psi.Timestamp<getdate()-1
        GROUP BY onm.SalesEntityClientstate
		        UNION ALL 
          SELECT  'ProductionCCGroup-CCHQ', MIN(psi.entryNo) AS entryNo, MIN(psi.Timestamp) AS maxTimestamp
        FROM [ValsaTor].[msgbroker].[PostedSalesInvoice]  psi
        WHERE psi.Timestamp>getdate()-10 AND psi.Timestamp<getdate()-1 and psi.salesOrderNo like 'S60%'
        

                    ";

            var dt = dBFacade.GetDataTable(sql);


            foreach (DataRow row in dt.Rows)
            {
                var clientstate = row["SalesEntityClientstate"].ToString();
                // The row's minimum entry number becomes the lower bound handed to the BC query.
                int entryno = Convert.ToInt32(row["entryNo"]);

                // Each client state is awaited before the next starts; an exception ends the loop
                // and the remaining client states are not pulled.
                await InitiatePullPostedSalesInvoiceRequestHandler(clientstate, entryno);
            }




        }


        /// <summary>
        /// Fetches posted invoices above entryNumber from BC and, per invoice, logs it, removes it
        /// from BC, captures payment, posts the captured amount and stamps OrderTracker. The method
        /// has no await, so all of this runs on the caller's thread before the returned task
        /// completes.
        /// </summary>
        public async Task InitiatePullPostedSalesInvoiceRequestHandler(string clientstate, int entryNumber)
        {


            var facBc = new ValsaTor.BC.FactoryClasses.PostedInvoiceFactory(clientstate);

            // Only the value collection of the returned page is walked.
            var pagedResult = facBc.GetAllPostedSalesInvoicesByEntryGreaterThan(entryNumber);

            foreach (var invoice in pagedResult.value)
            {

                // First find out if this invoiceline is already in DB, in that case insert to Datahub and Ignore  
                string sql1 = $@"SELECT TOP (1) psi.entryNo, onm.SalesEntityClientstate, psi.[ID]
                  FROM [ValsaTor].[msgbroker].[PostedSalesInvoice]  psi
                  JOIN [ValsaTor].[msgbroker].[OrderNumberMapping] onm ON psi.salesOrderNo=onm.SalesOrdernumber --AND psi.WarehouseShipment=onm.WarehouseShipmentNumber
                  WHERE entryNo={invoice.entryNo} AND onm.SalesEntityClientstate='{EscapeSql(clientstate)}'";

                // A header is looked up by entry number and sales client state, joined through
                // OrderNumberMapping on the order number.
                var dt = dBFacade.GetDataTable(sql1);
                // An invoice counts as already handled only when its header also has at least one
                // stored line; it is then only deleted in BC. A header without lines falls through
                // and is logged again as a new header row.
                if (dt.Rows.Count == 1)
                {
                    int ID = Convert.ToInt32(dt.Rows[0]["ID"]);

                    string sql2 = $@"SELECT TOP (1) [ID]
                      FROM [ValsaTor].[msgbroker].[PostedSalesInvoiceLines]
                      where PostedSalesInvoiceLines_ID={ID}";
                    var dtL = dBFacade.GetDataTable(sql2);
                    if (dtL.Rows.Count == 1)
                    {
                        facBc.DeletePostedSalesInvoicesByGuid(invoice.id);
                        continue;
                    }


                }





                var jSonInvoice = JsonConvert.SerializeObject(invoice);
                Logging.GetInstance().LogInformation("Done creating JSON");



                // Logging comes first: if the insert throws, nothing else happens and the invoice
                // stays in BC for the next pull. Once deleted in BC it is not returned by a later
                // pull, so the payment steps below run once per invoice whatever their outcome.
                LogPostedInvoiceToDB(clientstate, invoice);
                facBc.DeletePostedSalesInvoicesByGuid(invoice.id);


                // payment
                string transactionId = CleanTransactionId(invoice?.paymentTransactionId);
                // CleanTransactionId turns the listed non-card payment methods into an empty id,
                // which skips the whole payment block below.
                double invoiceAmount = invoice.invoiceAmount;

                if (!string.IsNullOrEmpty(transactionId))
                {


                    // Get payment config
                    var paymentSytemConfig = GetPaymentSytemConfigs().Where(x => x.Clientstate == clientstate && x.SubPaymentSystem == invoice.paymentProvider)
                        .FirstOrDefault();

                    // Configs are matched on client state and the invoice's payment provider. With
                    // no match the payment is captured with the fixed provider code and the amount
                    // is always posted to BC; with a match, DoCapture and DoBCPosting each decide
                    // their own step.
                    if (paymentSytemConfig == null)
                    {
                        PaymentBroker pb = new PaymentBroker();
                       pb.CapturePayment("altapay", clientstate, invoiceAmount, transactionId, "BC",false, invoice.salesOrderNo, invoice.currencyCode, invoice.paymentProvider);
                       facBc.PostCapturedInvoiceAmount(invoice.salesInvoiceNo, invoice.invoiceAmount, DateTime.Now.ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        if (paymentSytemConfig.DoCapture)
                        {
                            PaymentBroker pb = new PaymentBroker();
                            pb.CapturePayment("altapay", clientstate,invoiceAmount, transactionId, "BC", false, invoice.salesOrderNo, invoice.currencyCode, invoice.paymentProvider);
                        }

                        if (paymentSytemConfig.DoBCPosting)
                        {
                            facBc.PostCapturedInvoiceAmount(invoice.salesInvoiceNo, invoice.invoiceAmount, DateTime.Now.ToString("yyyy-MM-dd"));
                        }
                    }
                }

                // Update in DB
                string sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [PostedInvoice]=getdate(), [PostedInvoiceNo]='{EscapeSql(invoice.salesInvoiceNo)}', PostedInvoiceAmount='{invoiceAmount}' where Ordernumber='{EscapeSql(invoice.salesOrderNo)}' and Clientstate='{EscapeSql(clientstate)}'";
                // OrderTracker is stamped whether or not a capture ran; when no order row matches,
                // nothing is updated.
                dBFacade.ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Handles warehouse request webhooks. Per file it deserializes the webhook, moves deleted
        /// notifications aside and, for bcApportRequest resources, fetches the requests from BC,
        /// records each in BcApportRequests, builds its telegram, writes it with SerializeFile and
        /// deletes the request in BC. Files of other entity types are left where they are.
        /// </summary>
        public async Task InitiateBcApportRequestHandler()
        {
            Logging.GetInstance().LogInformation($"Starting apport request message handlder on {filesToProcess.Count} files ");


            foreach (var file in filesToProcess)
            {
                if (Path.GetExtension(file).ToLower() != ".json") continue;
                // The exclusive handle must be released before each MoveFileToFolder call, which
                // is why every exit path below calls fileStream.Close first.
                using (FileStream fileStream = new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        var originalMsg = streamReader.ReadToEnd();

                        BcWebhookMessage webhookmessage = null;
                        // The parser message and stack trace go along with the moved file, so the
                        // error folder records why it failed.
                        try
                        {
                            // the original
                            webhookmessage = JsonConvert.DeserializeObject<BcWebhookMessage>(originalMsg);
                        }
                        catch (Exception ex)
                        {
                            fileStream.Close();
                            HelperFunctions.MoveFileToFolder(file, "error", ex.Message, ex.StackTrace);
                            continue;
                        }

                        // When the file is a single webhook value rather than a wrapper with
                        // "value", it is wrapped into a one-element list. A file that is not valid
                        // json is moved to the error folder above.
                        if (webhookmessage.value == null)
                        {
                            webhookmessage = new ValsaTor.BC.Models.Responses.BcWebhookMessage
                            {
                                value = new List<ValsaTor.BC.Models.Responses.BcWebhookValue>() { JsonConvert.DeserializeObject<BcWebhookValue>(originalMsg) }
                            };
                        }
                        var origFilename = Path.GetFileNameWithoutExtension(file);

                        if (webhookmessage.value == null) continue;
                        foreach (var message in webhookmessage.value)
                        {
                            // Each value is re-serialized on its own, and that single-value JSON
                            // is what gets stored as the webhook message in BcApportRequests.
                            string msgString = JsonConvert.SerializeObject(message);


                            // A deleted notification is not looked up in BC at all; the whole file
                            // goes to the deleted folder.
                            if (message.changeType == "deleted")
                            {
                                fileStream.Close();
                                HelperFunctions.MoveFileToFolder(file, "deleted");
                                continue;
                            }

                            // handlerstatus turns true only when the requests came from the local
                            // database fallback below; it then skips the duplicate check and the
                            // insert, because that row already exists.
                            bool handlerstatus = false;

                            string resourceUrl = message.resource;
                            string clientState = message.clientState;
                            //  This is needed to lower company ref in BRCconnect
                            var bcc = new ValsaTor.BC.BcConnect(clientState);
                            // Only bcApportRequest resources are processed; the company id is read
                            // from the resource URL and passed on to GetApportTelegram.
                            if (ValsaTor.Helpers.BcHelper.GetEnityTypeFromResource(resourceUrl) == ValsaTor.Helpers.BcMessageType.bcApportRequest)
                            {
                                Logging.GetInstance().LogInformation("MsgID: " + origFilename + " Messagtype: bcApportRequest", origFilename);
                                ValsaTor.BC.BcApportRequestFactory af = new ValsaTor.BC.BcApportRequestFactory(clientState);
                                string companyid = af.GetBCCompanyIDFromResourceUrl(resourceUrl);

                                Logging.GetInstance().LogInformation("MsgID: " + origFilename + " GetCompanyID done: " + companyid, origFilename);


                                ValsaTor.Exceptions.ApportRequestDetailsNotFoundException arExceptionMessage = null;
                                ValsaTor.BC.Models.Requests.BcApportRequests bcApportRequests = null;
                                string resourceId = "";
                                try
                                {
                                    

                                    // The out value resourceId is later stored in the HttpStatus
                                    // column by InsertApportmessage.
                                    bcApportRequests = af.LookupApportBcApportRequestFromResourceString(resourceUrl, out resourceId);
                                    

                                }
                                catch (ApportRequestDetailsNotFoundException e)
                                {
                                    // When BC has no request details, a request stored earlier for
                                    // the same resource URL is reused, so a notification arriving
                                    // after the request was removed in BC can still produce a
                                    // telegram.
                                    arExceptionMessage = e;

                                    bcApportRequests = GetApportRequestFromLocalDb(resourceUrl);
                                    handlerstatus = true;

                                    // With nothing stored either, an error row with an empty BcID
                                    // records the webhook, the file goes to
                                    // apportRequestDocNotFound and a mail with the exception text
                                    // is sent.
                                    if (bcApportRequests == null)
                                    {
                                        InsertApportmessageError("", resourceUrl, msgString);
                                        fileStream.Close();
                                        HelperFunctions.MoveFileToFolder(file, "apportRequestDocNotFound");
                                        SendMailToPelmelix("Whs doc not found...", arExceptionMessage.Message, Path.GetFileName(file), "WHS doc not found");

                                        continue;
                                    }
                                }

                                // The whole request list is kept as JSON and later saved against
                                // the written telegram by UpdateMessageOutDetails.
                                string apportjson = JsonConvert.SerializeObject(bcApportRequests);

                                string keyvalue1 = "";
                                string keyvalue2 = "";


                                foreach (var bcApportRequest in bcApportRequests.value)
                                {

                                    try
                                    {

                                        if (!handlerstatus)
                                        {
                                            // A request already marked BrokerProcessed is only
                                            // deleted again in BC and marked deleted, so a
                                            // repeated notification does not produce a second
                                            // telegram.
                                            if (IsResourceProcessed(bcApportRequest.id))
                                            {
                                                af.DeleteApportRequest(bcApportRequest.id);
                                                UpdateApportmessageError(bcApportRequest.id);
                                                continue;
                                            }
                                            // The row is inserted with route PUSH before mapping
                                            // so that the status updates in the success and catch
                                            // paths below have a row to update.
                                            InsertApportmessage(bcApportRequest, resourceUrl, msgString, resourceId, "PUSH");
                                        }



                                        string keyValue;
                                        // keyvalue1 receives the telegram's order number,
                                        // keyvalue2 the request-type tag and keyValue the
                                        // priority. GetApportTelegram returns null for an unknown
                                        // type or a failed mapping, and that null becomes
                                        // ApportRequestCouldBeMapped.
                                        var apporttelegram = GetApportTelegram(bcApportRequest, companyid,clientState, null, out keyvalue1, out keyvalue2, out keyValue);
                                        if (apporttelegram == null)
                                        {
                                            throw new ApportRequestCouldBeMapped();
                                        }
                                        else
                                        {

                                            string outfilename = "";
                                            // The telegram is written to the listener folder; only
                                            // a successful write deletes the request in BC and
                                            // marks the rows OK.
                                            var success = SerializeFile(apporttelegram, clientState, Path.GetFileName(file), out outfilename, keyvalue1, keyvalue2);
                                            if (success)
                                            {
                                                af.DeleteApportRequest(bcApportRequest.id);
                                                UpdateApportmessageError(bcApportRequest.id);
                                                UpdateApportmessageBrokerStatus(bcApportRequest.id, "OK");

                                                dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "0", "OK", "OK", null, keyvalue2, keyvalue1, keyValue);
                                            }
                                            // Message-out details and the move to processed happen
                                            // whether or not the write succeeded; SerializeFile
                                            // has already recorded a failed write.
                                            dBFacade.UpdateMessageOutDetails(outfilename, apportjson);
                                            fileStream.Close();


                                            Logging.GetInstance().LogDebug("Moving message to processed Msgid: " + origFilename, origFilename);
                                            HelperFunctions.MoveFileToFolder(file, "processed");


                                        }

                                    }

                                    catch (ValsaTor.Exceptions.WarehouseDocumentContainsDecimalValues wex)
                                    {

                                        // A document with decimal quantities is recorded with
                                        // status -3, moved to error and reported to the IT
                                        // mailbox. The exception is not rethrown, so the next
                                        // request and file are still handled.
                                        UpdateApportmessageBrokerStatus(bcApportRequest.id, wex.Message);
                                        Logging.GetInstance().LogInformation(wex.Message, origFilename);
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "-3", wex.Message + " " + bcApportRequest.sourceNo + "/" + bcApportRequest.sourceSubNo, "", new ValsaTor.Helpers.RestfulResponse(), keyvalue1, "", "");
                                        fileStream.Close();


                                        HelperFunctions.MoveFileToFolder(file, "error", wex.Message, wex.StackTrace);
                                        Logging.GetInstance().LogDebug("Moving message to error Msgid: " + origFilename, origFilename);
                                        SendMailToITZendesk(keyvalue1, wex.Message, Path.GetFileName(file), "WHS doc " + bcApportRequest.sourceSubNo + " contains decimal values - please adjust");


                                    }
                                    catch (ApportRequestCouldBeMapped aex)
                                    {
                                        // An unmappable request is recorded with status -10 and
                                        // moved to a folder named after the exception; this path
                                        // also continues with the next request.
                                        SendMailToPelmelix("", "", Path.GetFileName(file), "Whs doc could not be converted to Apport telegram");

                                        UpdateApportmessageBrokerStatus(bcApportRequest.id, "Apport telegram is null");
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "-10", aex.Message + " " + bcApportRequest.sourceNo + "/" + bcApportRequest.sourceSubNo, "", new ValsaTor.Helpers.RestfulResponse(), keyvalue1, "", "");
                                        fileStream.Close();
                                        HelperFunctions.MoveFileToFolder(file, "ApportRequestCouldBeMapped", aex.Message, aex.StackTrace);


                                    }
                                    catch (Exception ex)
                                    {
                                        // Any other exception is recorded with status -2 and the
                                        // file is moved to error; the rethrow then ends the whole
                                        // run, leaving later files in place for the next call.
                                        UpdateApportmessageBrokerStatus(bcApportRequest.id, ex.Message);
                                        Logging.GetInstance().LogInformation("MsgID: " + origFilename + " GetApportTelegram is null", origFilename);
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "-2", ex.Message + " " + bcApportRequest.sourceNo + "/" + bcApportRequest.sourceSubNo, "", new ValsaTor.Helpers.RestfulResponse(), keyvalue1, "", "");
                                        fileStream.Close();
                                        HelperFunctions.MoveFileToFolder(file, "error", ex.Message, ex.StackTrace);
                                        Logging.GetInstance().LogDebug("Moving message to error Msgid: " + origFilename, origFilename);
                                        throw ex;
                                    }





                                }



                            }


                        }
                    }
                }


            }
        }

        private void SendMailToITZendesk(string orderno, string errormsg, string filename, string subject)
        {
            // Mails the IT mailbox a link to the broker-details page for the file, a fixed line
            // naming the apportRequestDocNotFound folder and the error text, joined with HTML line
            // breaks; sending goes through MailManager with a one-recipient list.
            MailMessage msg = new MailMessage("messagebroker@mailhost.example", "it@mailhost.example");
            var body = "https://tools.intranet.example/Tools/IT/CCMessageBrokerDetails?filename=" + filename;
            body += "<br><br>File is moved to: apportRequestDocNotFound<br><br>";
            body += errormsg;
            CCUtilities.Helpers.MailManager.SendMail(new List<string>() { "it@mailhost.example" }, subject, body);

        }

        private void SendMailToPelmelix(string orderno, string errormsg, string filename, string subject)
        {
            // Same body layout as the IT mail without the folder line, sent to the developer
            // mailbox; callers pass a subject that says what failed.
            MailMessage msg = new MailMessage("messagebroker@mailhost.example", "developer@mailhost.example");
            var body = "https://tools.intranet.example/Tools/IT/CCMessageBrokerDetails?filename=" + filename;
            body += "<br><br>";
            body += errormsg;
            CCUtilities.Helpers.MailManager.SendMail(new List<string>() { "developer@mailhost.example" }, subject, body);

        }


        /// <summary>
        /// True when BcApportRequests holds a row for this BC id with BrokerProcessed=1; TOP (1)
        /// makes several matching rows count once.
        /// </summary>
        bool IsResourceProcessed(string bcid)
        {
            string sql = @"SELECT TOP (1)
	            [ID]
            FROM [ValsaTor].[msgbroker].[BcApportRequests]
            WHERE [BcID] = '" + EscapeSql(bcid) + @"' and BrokerProcessed =1";

            var dt = dBFacade.GetDataTable(sql);
            if (dt.Rows.Count == 1)
            {
                return true;
            }
            return false;

        }




        /// <summary>
        /// Stores one request with its webhook JSON. sourceNo goes to Keyvalue1, requestType to
        /// Keyvalue2 and sourceSubNo to Keyvalue3, which are the columns FindMissingWhsdocs filters
        /// and joins on; entryNo is written as an unquoted number.
        /// </summary>
        void InsertApportmessage(ValsaTor.BC.Models.Requests.BcApportRequest apportRequest, string resourceUrl, string webhookjson, string httpstatus, string MessageRoute)
        {

            string apportMessage = JsonConvert.SerializeObject(apportRequest);

            string sql = $@"
                  insert into [ValsaTor].[msgbroker].[BcApportRequests]
                  ([BcID]      ,[MessageType]      ,[ResourceUrl]      ,[WebhookMessage]      ,[ApportMessage] ,[HttpStatus]      ,[Keyvalue1]      ,[Keyvalue2],[EntryNo], [Keyvalue3],[MessageRoute])
	                  values (	  '{EscapeSql(apportRequest.id)}','{EscapeSql(apportRequest.sourceDocumentType)}','{EscapeSql(resourceUrl)}','{EscapeSql(webhookjson)}','{EscapeSql(apportMessage)}','{EscapeSql(httpstatus)}','{EscapeSql(apportRequest.sourceNo)}','{EscapeSql(apportRequest.requestType)}',{apportRequest.entryNo},'{EscapeSql(apportRequest.sourceSubNo)}','{EscapeSql(MessageRoute)}'	)";

            dBFacade.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Error row written when no request details exist anywhere; only the BC id, a fixed
        /// message type, the URL and the webhook JSON are filled.
        /// </summary>
        void InsertApportmessageError(string id, string resourceUrl, string webhookjson)
        {

            string sql = $@"
                  insert into  [ValsaTor].[msgbroker].[BcApportRequests]
                      (		[BcID]      ,[MessageType]      ,[ResourceUrl]      ,[WebhookMessage]  )
                      values ('{EscapeSql(id)}','WebhookMessage','{EscapeSql(resourceUrl)}','{EscapeSql(webhookjson)}')";

            dBFacade.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Marks every row with this BC id as deleted in BC with the current time; it is called
        /// right after DeleteApportRequest so the table mirrors the BC state.
        /// </summary>
        void UpdateApportmessageError(string id)
        {


            string sql = $" update [ValsaTor].[msgbroker].[BcApportRequests] set BcDeleted=1, BcDeleteTimestamp=getdate() where bcid = '" + EscapeSql(id) + "'";

            dBFacade.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Sets BrokerProcessed=1 and the status text on every row with this BC id. Every outcome
        /// of the request loop calls it, success or failure, so IsResourceProcessed afterwards
        /// reports any request that reached mapping as processed.
        /// </summary>
        void UpdateApportmessageBrokerStatus(string id, string brokerstatus)
        {


            string sql = $" update [ValsaTor].[msgbroker].[BcApportRequests] set [BrokerProcessed]=1, [BrokerMessage]='{EscapeSql(brokerstatus)}' where bcid = '{EscapeSql(id)}'";

            dBFacade.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Rebuilds a one-element request list from a stored ApportMessage for the resource URL,
        /// taking whichever row TOP (1) returns since there is no ORDER BY; returns null when none
        /// is stored.
        /// </summary>
        BcApportRequests GetApportRequestFromLocalDb(string resource)
        {
            string sql = @"SELECT TOP (1) [ApportMessage]
                  FROM [ValsaTor].[msgbroker].[BcApportRequests]
                  where ResourceUrl = '" + EscapeSql(resource) + @"' --and BrokerProcessed = 0";


            var dt = dBFacade.GetDataTable(sql);
            if (dt.Rows.Count == 1)
            {
                var br = JsonConvert.DeserializeObject<BcApportRequest>(dt.Rows[0]["ApportMessage"].ToString());
                // A collection initializer on value calls Add on the list the BcApportRequests
                // object already holds, so that list must exist after construction.
                var bcRequestList = new BcApportRequests() { value = { br } };
                return bcRequestList;

            }
            return null;

          
        }

        /// <summary>
        /// Runs the synchronous InitiateMessageHandler on the thread pool; exceptions surface
        /// through the returned task.
        /// </summary>
        public Task InitiateMessageHandlerAsync()
        {
            return Task.Run(async () =>
            {
                await InitiateMessageHandler();
            });
        }

        /// <summary>
        /// Generic handler for posted invoices, sales orders and items. Per file it deletes files
        /// that carry only deleted notifications, sends every other value to the handler matching
        /// its entity type, records the outcome in the message broker table and moves handled files
        /// to Processed. All work is finished before the task is returned.
        /// </summary>
        public Task InitiateMessageHandler()
        {
            Logging.GetInstance().LogInformation($"Starting generic message handlder on {filesToProcess.Count} files ");


            foreach (var file in filesToProcess)
            {
                if (Path.GetExtension(file).ToLower() != ".json") continue;
                try
                {
                    using (FileStream fileStream = new FileStream(file, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                    {
                        using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8))
                        {


                            // Deserialization errors reach the outer catch and stop the run; the
                            // file stays where it is.
                            BcWebhookMessage webhookmessage = JsonConvert.DeserializeObject<BcWebhookMessage>(streamReader.ReadToEnd());

                            var origFilename = Path.GetFileNameWithoutExtension(file);

                            // A file with no value array is skipped and left in place.
                            if (webhookmessage.value == null) continue;
                            string keyValue = "";
                            string keyValue2 = "";

                            // Files holding only deleted notifications are removed outright. An
                            // empty value array passes this test too, since Any is false, and is
                            // deleted the same way.
                            if (!webhookmessage.value.Any(x => x.changeType != "deleted"))
                            {
                                fileStream.Close();
                                if (File.Exists(file))
                                {
                                    File.Delete(file);
                                }

                                continue;
                            }
                            foreach (var message in webhookmessage.value)
                            {

                                var statuscode = "";
                                var statustext = "";

                                // The entity type is read from the resource URL; at most one of
                                // the three blocks below matches, and a value of any other type
                                // leaves handled false so the file stays in place.
                                ValsaTor.Helpers.BcMessageType enityType = ValsaTor.Helpers.BcHelper.GetEnityTypeFromResource(message.resource);
                                bool handled = false;

                                if (enityType == ValsaTor.Helpers.BcMessageType.PostedSalesInvoice)
                                {
                                    try
                                    {
                                        // keyValue is an out parameter, so whatever the handler
                                        // assigned before throwing is visible in the catch and
                                        // goes into the error record.
                                        handled = InitiatePostedInvoiceRequestHandler(message, out keyValue);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure moves the file to error and records status
                                        // -17; handled stays false, so the file is not moved a
                                        // second time below.
                                        fileStream.Close();
                                        if (File.Exists(file))
                                        {
                                            HelperFunctions.MoveFileToFolder(file, "error", ex.Message, ex.StackTrace);
                                        }

                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "-17", ex.Message, "", null, keyValue);
                                    }
                                }

                                if (enityType == ValsaTor.Helpers.BcMessageType.SalesOrder)
                                {
                                    try
                                    {
                                        // Sales-order failures follow the same pattern with status
                                        // -16.
                                        handled = InitiateSalesorderRequestHandler(message, out keyValue, out keyValue2);
                                    }
                                    catch (Exception ex)
                                    {
                                        fileStream.Close();
                                        if (File.Exists(file))
                                        {
                                            HelperFunctions.MoveFileToFolder(file, "error", ex.Message, ex.StackTrace);
                                        }

                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "-16", ex.Message, "", null, keyValue);
                                    }
                                }
                                if (enityType == ValsaTor.Helpers.BcMessageType.Item)
                                {
                                    try
                                    {
                                        // The number of queued files is passed so the item handler
                                        // can skip or reduce work during large bursts; statuscode
                                        // and statustext are filled only by this handler, and
                                        // failures record status -15.
                                        handled = InitiateBcItemHandler(message, filesToProcess.Count, out keyValue, out statuscode, out statustext);
                                    }
                                    catch (Exception ex)
                                    {
                                        fileStream.Close();
                                        if (File.Exists(file))
                                        {
                                            HelperFunctions.MoveFileToFolder(file, "error", ex.Message, ex.StackTrace);
                                        }

                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "-15", ex.Message, "", null, keyValue);
                                    }
                                }



                                // A handled value records its status and moves the file to
                                // Processed; with several values in one file this runs for each of
                                // them, and File.Exists stops repeated moves.
                                if (handled)
                                {
                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), statuscode, statustext, "", null, keyValue, keyValue2);
                                    fileStream.Close();

                                    if (File.Exists(file))
                                    {
                                        HelperFunctions.MoveFileToFolder(file, "Processed");
                                    }
                                }
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    // Rethrowing stops the loop, so later files stay in their folder for the next
                    // run.
                    throw ex;
                }
            }
            // All work is done synchronously, so the task is already complete when returned.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Batch job over temp_payments rows above a fixed id for the FI retail client state:
        /// captures each payment where possible, posts the order total to BC as the captured
        /// invoice amount, and writes the combined outcome into the row's status column.
        /// </summary>
        public void FindMissingPayments()
        {
            var clientState = ValsaTor.Common.StaticVariables.CurrentFIRetailClientState;
            var facBc = new ValsaTor.BC.FactoryClasses.PostedInvoiceFactory(clientState);

            var sql = $@"SELECT TOP (1000) [id]
                          ,[ordernumber]
                          ,[transactionid]
                          ,[currency]
                          ,[ordertotal]
                          ,[invoicenumber]
                          ,[status]
                      FROM [ValsaTor].[dbo].[temp_payments] where id>1280";

            foreach (DataRow row in dBFacade.GetDataTable(sql).Rows)
            {
                var transactionid = CleanTransactionId(row["transactionid"].ToString());
                var ordertotal = Convert.ToDouble(row["ordertotal"]);
                var invoicenumber = row["invoicenumber"].ToString();
                var ordernumber = row["ordernumber"].ToString();
                var curr = row["currency"].ToString();
                var rowid = row["id"].ToString();

                // The config lookup uses an empty provider name, so only a configuration row with
                // an empty PaymentProvider for this client state matches.
                var paymentSytemConfig = GetPaymentSytemConfigs().Where(x => x.Clientstate == clientState && x.SubPaymentSystem == "")
                                      .FirstOrDefault();

                string status = "";
                // With no config and a transaction id, the payment is captured with the fixed
                // provider code. The else branch is only entered with a non-null config: a null
                // config with an id takes the first branch, and a null config without one fails
                // both tests.
                if (paymentSytemConfig == null && !string.IsNullOrEmpty(transactionid))
                {
                    PaymentBroker pb = new PaymentBroker();
                    var doCapture = pb.CapturePayment("altapay", clientState, ordertotal, transactionid, "BC", false, ordernumber, curr, "Altapay");

                    status += doCapture.BrokerStatusReason;

                }
                else if (paymentSytemConfig != null || !string.IsNullOrEmpty(transactionid))
                {
                    if (paymentSytemConfig.DoCapture && !string.IsNullOrEmpty(transactionid))
                    {
                        PaymentBroker pb = new PaymentBroker();
                        var doCapture = pb.CapturePayment(paymentSytemConfig.PaymentProviderCode, clientState, ordertotal, transactionid, "BC", false, ordernumber, curr, "Altapay");
                        status += doCapture.BrokerStatusReason;

                    }
                }

                // Post BC
                var resp3 = facBc.PostCapturedInvoiceAmount(invoicenumber, ordertotal, DateTime.Now.ToString("yyyy-MM-dd"));
                // status ends as the capture reason, if any, then the literal marker text and the
                // HTTP status code of the BC post.
                status = status + "3rd try... POST status:" + resp3.HttpStatusCode.ToString();

                // Update in DB
                string sql2 = "update [ValsaTor].[dbo].[temp_payments] SET status='" + EscapeSql(status) + "' WHERE id = " + rowid;
                // The row id is appended unquoted, as read from the id column.
                dBFacade.ExecuteNonQuery(sql2);
            }
        }

        /// <summary>
        /// Batch job that posts each amount in temptable1 to BC as a captured invoice amount for
        /// that row's client state, then stamps postingdate and stores the HTTP status, content and
        /// broker message in comment.
        /// </summary>
        public void AdhocPostPayments()
        {


            var sql = @"SELECT TOP (10000) [clientstate]
                      ,[invoicenumber]
                      ,[amount]
                      ,[postingdate]
                  FROM [DatahubSubscriber_PaymentBroker].[dbo].[temptable1]
                ";

            foreach (DataRow row in dBFacade.GetDataTable(sql).Rows)
            {
                // The client state value goes through CleanTransactionId, which returns it
                // unchanged unless it equals one of that method's payment keywords.
                var clientState = CleanTransactionId(row["clientstate"].ToString());
                var amount = Convert.ToDouble(row["amount"]);
                var invoicenumber = row["invoicenumber"].ToString();

                // A new invoice factory is created per row because each row can name a different
                // client state.
                var facBc = new ValsaTor.BC.FactoryClasses.PostedInvoiceFactory(clientState);

                var resp3 = facBc.PostCapturedInvoiceAmount(invoicenumber, amount, DateTime.Now.ToString("yyyy-MM-dd"));
                string status = resp3.HttpStatusCode.ToString() + " " + resp3.Content + " " + resp3.BrokerMessage;
                // Update in DB
                string sql2 = $"update [DatahubSubscriber_PaymentBroker].[dbo].[temptable1] SET postingdate=getdate(), comment='{EscapeSql(status)}' WHERE invoicenumber = '{EscapeSql(invoicenumber)}'";
                // The update is keyed by invoice number only, so every row sharing that number
                // receives the same stamp and comment.
                dBFacade.ExecuteNonQuery(sql2);
            }
        }

        /// <summary>
        /// Webhook path for a single posted invoice: fetches it from BC, logs it, captures and
        /// posts the payment, stamps OrderTracker and finally deletes it in BC. Returns false when
        /// the resource is not a posted sales invoice.
        /// </summary>
        bool InitiatePostedInvoiceRequestHandler(BcWebhookValue message, out string keyvalue)
        {
            keyvalue = "";
            string resourceUrl = message.resource;
            string clientState = message.clientState;
            //  This is needed to lower company ref in BRCconnect
            var bcc = new ValsaTor.BC.BcConnect(clientState);


            if (ValsaTor.Helpers.BcHelper.GetEnityTypeFromResource(resourceUrl) == ValsaTor.Helpers.BcMessageType.PostedSalesInvoice)
            {
                Logging.GetInstance().LogInformation("Starting PostedInvoiceFactory");

                var facBc = new ValsaTor.BC.FactoryClasses.PostedInvoiceFactory(clientState);
                string companyid = facBc.GetBCCompanyIDFromResourceUrl(resourceUrl);

                Logging.GetInstance().LogInformation("GetCompanyID done: " + companyid);


                // The full invoice is fetched from BC by the resource URL; a failure here
                // propagates to InitiateMessageHandler with keyvalue still empty.
                var response = facBc.LookupApportPostedSalesInvoiceRequestFromResourceString(resourceUrl);

                Logging.GetInstance().LogInformation("Lookup BCPostedSalesInvoice from url... Done");



                string msgString = JsonConvert.SerializeObject(response);
                Logging.GetInstance().LogInformation("Done creating JSON");


                // keyvalue is set before the try, so the caller's error record carries the sales
                // order number if a later step throws.
                keyvalue = response.salesOrderNo;

                try
                {
                    // Unlike the pull job, the BC delete comes last here: if logging, capture,
                    // posting or the tracker update throws, the invoice stays in BC.
                    LogPostedInvoiceToDB(clientState, response);






                    // payment
                    string transactionId = CleanTransactionId(response?.paymentTransactionId);
                    double invoiceAmount = response.invoiceAmount;

                    // Get payment config
                    var paymentSytemConfig = GetPaymentSytemConfigs().Where(x => x.Clientstate == clientState && x.SubPaymentSystem == response.paymentProvider).FirstOrDefault();

                    // Same branch rule as FindMissingPayments: a null config with a transaction id
                    // captures with the fixed provider code and always posts. The else branch runs
                    // only with a non-null config, where DoCapture also needs an id and
                    // DoBCPosting posts even without one.
                    if (paymentSytemConfig == null && !string.IsNullOrEmpty(transactionId))
                    {
                        PaymentBroker pb = new PaymentBroker();
                        var doCapture = pb.CapturePayment("altapay", clientState, invoiceAmount, transactionId, "BC", false, response.salesOrderNo, response.currencyCode, response.paymentProvider);

                        facBc.PostCapturedInvoiceAmount(response.salesInvoiceNo, response.invoiceAmount, DateTime.Now.ToString("yyyy-MM-dd"));
                    }
                    else if (paymentSytemConfig != null || !string.IsNullOrEmpty(transactionId))
                    {
                        if (paymentSytemConfig.DoCapture && !string.IsNullOrEmpty(transactionId))
                        {
                            PaymentBroker pb = new PaymentBroker();
                            var doCapture = pb.CapturePayment(paymentSytemConfig.PaymentProviderCode, clientState, invoiceAmount, transactionId, "BC", false, response.salesOrderNo, response.currencyCode, response.paymentProvider);

                        }

                        if (paymentSytemConfig.DoBCPosting)
                        {
                            facBc.PostCapturedInvoiceAmount(response.salesInvoiceNo, response.invoiceAmount, DateTime.Now.ToString("yyyy-MM-dd"));
                        }
                    }

                    // Update in DB
                    string sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [PostedInvoice]=getdate(), [PostedInvoiceNo]='{EscapeSql(response.salesInvoiceNo)}', PostedInvoiceAmount='{invoiceAmount}' where Ordernumber='{EscapeSql(response.salesOrderNo)}' and Clientstate='{EscapeSql(message.clientState)}'";
                    // The WHERE uses the message's client state, the same value as clientState
                    // above.
                    dBFacade.ExecuteNonQuery(sql);

                    // Remove in BC
                    facBc.DeletePostedSalesInvoicesByGuid(response.id);


                    return true;
                }

                catch (Exception ex)
                {
                    // Exceptions go to InitiateMessageHandler, which moves the file to error and
                    // records status -17.
                    throw ex;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Reads the whole PaymentConfiguration table on every call; the column aliases line up
        /// with the PaymentSystemConfig property names, so Capture and PostToWebpay become the
        /// DoCapture and DoBCPosting flags.
        /// </summary>
        List<PaymentSystemConfig> GetPaymentSytemConfigs()
        {
            var ret = new List<PaymentSystemConfig>();
            string sql = $"SELECT pc.PaymentProvider AS SubPaymentSystem, pc.Clientstate,pc.Capture AS DoCapture, pc.PostToWebpay AS DoBCPosting, PaymentProviderCode FROM ValsaTor.shared.PaymentConfiguration pc";
            foreach (DataRow row in dBFacade.GetDataTable(sql).Rows)
            {
                ret.Add(new PaymentSystemConfig()
                {
                    SubPaymentSystem = row["SubPaymentSystem"].ToString(),
                    Clientstate = row["Clientstate"].ToString(),
                    DoCapture = Convert.ToBoolean(row["DoCapture"]),
                    DoBCPosting = Convert.ToBoolean(row["DoBCPosting"]),
                    PaymentProviderCode = Convert.ToString(row["PaymentProviderCode"])
                });
            }
            return ret;
        }

        /// <summary>
        /// Inserts the invoice header with parameters and reads the new ID through OUTPUT
        /// INSERTED.[ID]. With a positive ID it writes every line under it and raises an
        /// invoice-posted event; only the first warehouse shipment of the invoice is stored.
        /// </summary>
        private void LogPostedInvoiceToDB(string clientstate, BCPostedSalesInvoice invoice)
        {
            // A null or empty shipment list leaves this null, and both shipment columns are then
            // written as DBNull.
            var invoiceWarehouseShipment = invoice.apiPSIWarehouseShipments?.FirstOrDefault();

            string sql = @"INSERT INTO [ValsaTor].[msgbroker].[PostedSalesInvoice]
                                        ([bcid]
                                        ,[entryNo]
                                        ,[salesOrderNo]
                                        ,[salesInvoiceNo]
                                        ,[salesInvoiceId]
                                        ,[paymentProvider]
                                        ,[paymentTransactionId]
                                        ,[currencyCode]
                                        ,[reservedPaymentAmount]
                                        ,[invoiceAmount]
                                        ,[orderBroker]
                                        ,[sellToEmail]
                                        ,[WarehouseShipment]
                                        ,[WarehouseShipmentLineNo]
                                        ,[paymentMethodCode]
                                        ,[clientstate])
                                        OUTPUT INSERTED.[ID]
                                        VALUES
                                        (@bcid
                                        ,@entryNo
                                        ,@salesOrderNo
                                        ,@salesInvoiceNo
                                        ,@salesInvoiceId
                                        ,@paymentProvider
                                        ,@paymentTransactionId
                                        ,@currencyCode
                                        ,@reservedPaymentAmount
                                        ,@invoiceAmount
                                        ,@orderBroker
                                        ,@sellToEmail
                                        ,@warehouseShipment
                                        ,@warehouseShipmentLineNo
                                        ,@paymentMethodCode 
                                        ,@clientstate)";


            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(new SqlParameter("@bcid", invoice.id));
            parms.Add(new SqlParameter("@entryNo", invoice.entryNo));
            parms.Add(new SqlParameter("@salesOrderNo", invoice.salesOrderNo));
            parms.Add(new SqlParameter("@salesInvoiceNo", invoice.salesInvoiceNo));
            parms.Add(new SqlParameter("@salesInvoiceId", invoice.salesInvoiceId));
            parms.Add(new SqlParameter("@paymentProvider", invoice.paymentProvider));
            parms.Add(new SqlParameter("@paymentTransactionId", invoice.paymentTransactionId));
            parms.Add(new SqlParameter("@currencyCode", invoice.currencyCode));
            parms.Add(new SqlParameter("@reservedPaymentAmount", invoice.reservedPaymentAmount));
            parms.Add(new SqlParameter("@invoiceAmount", invoice.invoiceAmount));
            parms.Add(new SqlParameter("@orderBroker", invoice.orderBroker));
            parms.Add(new SqlParameter("@sellToEmail", invoice.sellToEmail));
            parms.Add(new SqlParameter("@warehouseShipment", invoiceWarehouseShipment?.documentNo ?? (object)DBNull.Value));
            parms.Add(new SqlParameter("@warehouseShipmentLineNo", invoiceWarehouseShipment?.lineNo ?? (object)DBNull.Value));
            parms.Add(new SqlParameter("@paymentMethodCode", invoice.paymentMethodCode));
            parms.Add(new SqlParameter("@clientstate", clientstate));

            var result = CCUtilities.Helpers.SqlHelper.ExecuteScalarMsSql(sql, CCUtilities.Helpers.ConnectionManager.GetDatahubConnection(), parms);
            int rowId = (int)result;

            // Lines are written only under a positive header ID; a zero-quantity line is skipped
            // by LogPostedInvoiceLineToDb.
            if (rowId > 0)
            {
                foreach (var invoiceLine in invoice.postedSalesInvoiceLines)
                {
                    LogPostedInvoiceLineToDb(rowId, invoiceLine);
                }

                // The event is raised after the lines are stored, on the invoice.posted.outbound
                // topic.
                var eb = new EventingBroker("Production");
                var psiEvent = new PostedSalesInvoiceEvent(clientstate, invoice?.salesOrderNo, invoice?.salesInvoiceNo, invoice.orderBroker);
                var receiver = "bc";
                // The receiver is bc unless the client state is known and not production: a client
                // state registered with IsProduction false sends to development_bc, while an
                // unregistered name still sends to bc.
                if (StaticVariables.Clientstates.TryGetValue(clientstate, out var clientstateEntity) && !clientstateEntity.IsProduction)
                {
                    receiver = "development_" + receiver;
                }
                eb.TriggerEvent(psiEvent, receiver, "invoice.posted.outbound");
            }
        }


        /// <summary>
        /// Writes one invoice line with per-unit prices derived from the line totals; returns
        /// whether a row was inserted.
        /// </summary>
        private bool LogPostedInvoiceLineToDb(int invoiceHeaderId, BcPostedSalesInvoiceLine invoiceLine)
        {
            // A zero quantity is skipped, which also avoids the division by zero below.
            if (invoiceLine.quantity == 0)
            {
                return false;
            }

            decimal quantity = invoiceLine.quantity;
            decimal invoiceLineTotal = invoiceLine.lineTotal;
            // Unit prices are the line totals divided by quantity, e.g. lineTotal 100 over
            // quantity 3 gives 33.333…; lineTotalInclVat is divided the same way on the next
            // lines.
            decimal pricePerUnit = invoiceLineTotal / quantity;

            decimal invoiceLineTotalInclVat = invoiceLine.lineTotalInclVat;
            decimal pricePerUnitInclVat = invoiceLineTotalInclVat / quantity;
            

            string sql = @"INSERT INTO [ValsaTor].[msgbroker].[PostedSalesInvoiceLines]
                                       ([PostedSalesInvoiceLines_ID]
                                       ,[DocumentNo]
                                       ,[LineNo]
                                       ,[LineType]
                                       ,[ItemNumber]
                                       ,[ItemName]
                                       ,[Quantity]
                                       ,[UnitPrice]
                                       ,[UnitPriceInclVat]
                                       ,[LineTotal]
                                       ,[LineTotalInclVat])
                                       VALUES
                                       (@postedSalesInvoiceLinesId
                                       ,@documentNo
                                       ,@lineNo
                                       ,@lineType
                                       ,@itemNumber
                                       ,@itemName
                                       ,@quantity
                                       ,@unitPrice
                                       ,@unitPriceInclVat
                                       ,@lineTotal
                                       ,@lineTotalInclVat )";


            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(new SqlParameter("@postedSalesInvoiceLinesId", invoiceHeaderId));
            parms.Add(new SqlParameter("@documentNo", invoiceLine.documentNo));
            parms.Add(new SqlParameter("@lineNo", invoiceLine.lineNo));
            parms.Add(new SqlParameter("@lineType", invoiceLine.lineType));
            parms.Add(new SqlParameter("@itemNumber", invoiceLine.itemNumber));
            parms.Add(new SqlParameter("@itemName", invoiceLine.itemName));
            parms.Add(new SqlParameter("@quantity", invoiceLine.quantity));
            // Math.Round on a decimal with no digits rounds to a whole number with ties to even,
            // so 33.333 becomes 33, 12.5 becomes 12 and 13.5 becomes 14; the totals are stored
            // unrounded.
            parms.Add(new SqlParameter("@unitPrice", Math.Round(pricePerUnit)));
            parms.Add(new SqlParameter("@unitPriceInclVat", Math.Round(pricePerUnitInclVat)));
            parms.Add(new SqlParameter("@lineTotal", invoiceLine.lineTotal));
            parms.Add(new SqlParameter("@lineTotalInclVat", invoiceLine.lineTotalInclVat));

            if (CCUtilities.Helpers.SqlHelper.ExecuteNonQueryMsSql(sql, CCUtilities.Helpers.ConnectionManager.GetDatahubConnection(), parms) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps payment-method words that carry no capturable transaction to an empty string;
        /// matching ignores case, so BankTransfer and banktransfer both give empty. Anything else,
        /// null included, is returned unchanged.
        /// </summary>
        private string CleanTransactionId(string transactionId)
        {
            switch (transactionId?.ToLower())
            {
                case "checkmo":
                    return "";
                case "eanpayment":
                    return "";
                case "banktransfer":
                    return "";
                case "cashondelivery":
                    return "";
                case "free":
                    return "";
                default:
                    return transactionId;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a SQL string literal, e.g. it's becomes
        /// it''s. Null stays null and then appears as empty text inside an interpolated string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Updates OrderTracker for a sales order notification and returns true for created,
        /// collection, updated and deleted changes. HQ client states, recognised by cchq in the
        /// name, are read through the migration sales order and matched on SalesOrderNumber; all
        /// others are matched on Ordernumber and Clientstate. Any other change type or entity
        /// returns false.
        /// </summary>
        public bool InitiateSalesorderRequestHandler(BcWebhookValue message, out string keyvalue, out string keyvalue2)
        {


            keyvalue = "";
            keyvalue2 = "";


            string resourceUrl = message.resource;
            string clientState = message.clientState;
            //  This is needed to lower company ref in BRCconnect
            var bcc = new ValsaTor.BC.BcConnect(clientState);

            if (ValsaTor.Helpers.BcHelper.GetEnityTypeFromResource(resourceUrl) == ValsaTor.Helpers.BcMessageType.SalesOrder)
            {
                Logging.GetInstance().LogInformation("Messagtype: SalesOrder");

                // A collection change is handled exactly like a created one.
                if (message.changeType == "created" || message.changeType == "collection")
                {
                    // The test ignores case, so any client state containing cchq in any casing
                    // takes the HQ branch.
                    if (clientState.ToLower().Contains("cchq"))
                    {
                        var orderFac = new ValsaTor.BC.OrderFactory(clientState);
                        var order = orderFac.GetOrderByResourceString(message.resource);
                        var migrationSalesOrderLines = orderFac.GetMigrationSalesOrder(order.number);
                        // Every field comes from the first migration line; an empty result makes
                        // First throw, which InitiateMessageHandler records with status -16.
                        keyvalue = migrationSalesOrderLines.value.First().salesEntityOrderNo;
                        keyvalue2 = migrationSalesOrderLines.value.First().status;

                        var sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [HqOrderInserted]=getdate(), [HqOrderStatus]='{EscapeSql(migrationSalesOrderLines.value.First().status)}', [HqOrdernumber]='{EscapeSql(migrationSalesOrderLines.value.First().number)}' where [SalesOrderNumber]='{EscapeSql(migrationSalesOrderLines.value.First().salesEntityOrderNo)}'";
                        // A released status also stamps HqReleasedForWms, so the release time is
                        // recorded on creation.
                        if (migrationSalesOrderLines.value.First().status.ToLower() == "released")
                        {
                           sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [HqOrderInserted]=getdate(), [HqOrderStatus]='{EscapeSql(migrationSalesOrderLines.value.First().status)}', [HqOrdernumber]='{EscapeSql(migrationSalesOrderLines.value.First().number)}', HqReleasedForWms=GetDate()  where [SalesOrderNumber]='{EscapeSql(migrationSalesOrderLines.value.First().salesEntityOrderNo)}'";
                        }


                        // Unlike the sales-entity branch, a zero count here inserts nothing.
                        var recs = dBFacade.ExecuteNonQuery(sql);

                        // this is needed 
                        if (recs == 0)
                        {
                            // not ok
                        }
                    }
                    else
                    {
                        var orderFac = new ValsaTor.BC.OrderFactory(clientState);
                        var order = orderFac.GetOrderByResourceString(message.resource);
                        keyvalue = order.number;
                        var hqordernumber = order.number;

                        // The order number is written as SalesOrderNumber and used as the
                        // Ordernumber match key, with status OK.
                        var sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [SalesOrderInserted]=getdate(), [SalesOrderStatus]='OK', [SalesOrderNumber]='{EscapeSql(hqordernumber)}' where Ordernumber='{EscapeSql(hqordernumber)}' and Clientstate='{EscapeSql(message.clientState)}'";
                        var recs = dBFacade.ExecuteNonQuery(sql);
                        // no records to update... this is needed when manual messages inserted into OrderTracker
                        if (recs == 0)
                        {
                            // With no tracker row yet, one is created with BufferStatus Manual
                            // order and both timestamps set to now, so later updates find it.
                            dBFacade.ExecuteNonQuery($@"insert into [ValsaTor].[orderbroker].[OrderTracker] 
                                    ([Ordernumber] ,[Clientstate] ,[BufferInserted] ,[BufferStatus], [SalesOrderInserted], [SalesOrderStatus], [SalesOrderNumber] ) 
                                        values('{EscapeSql(hqordernumber)}', '{EscapeSql(clientState)}', GETDATE(), 'Manual order', getdate(), 'OK', '{EscapeSql(hqordernumber)}')");
                        }

                    }

                    // true tells the caller to record the message and move the file to Processed.
                    return true;


                }
                if (message.changeType == "updated")
                {
                    if (clientState.ToLower().Contains("cchq"))
                    {
                        var orderFac = new ValsaTor.BC.OrderFactory(clientState);
                        var order = orderFac.GetOrderByResourceString(message.resource);
                        var migrationSalesOrderLines = orderFac.GetMigrationSalesOrder(order.number);
                        keyvalue = migrationSalesOrderLines.value.First().salesEntityOrderNo;
                        keyvalue2 = migrationSalesOrderLines.value.First().status;

                        var sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set ";
                        sql += $" [HqOrderStatus]='{EscapeSql(migrationSalesOrderLines.value.First().status)}', [HqOrdernumber]='{EscapeSql(migrationSalesOrderLines.value.First().number)}'";
                        if (migrationSalesOrderLines.value.First().status.ToLower() == "released")
                        {
                            // For a released update the row is matched only while HqReleasedForWms
                            // is null, so the first release time is kept; a second released update
                            // matches nothing and leaves status and number as they were.
                            sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [HqOrderStatus]='{EscapeSql(migrationSalesOrderLines.value.First().status)}', [HqOrdernumber]='{EscapeSql(migrationSalesOrderLines.value.First().number)}', HqReleasedForWms=GetDate()  where [SalesOrderNumber]='{EscapeSql(migrationSalesOrderLines.value.First().salesEntityOrderNo)}' and HqReleasedForWms is null";
                        }
                        else
                        {
                            // Non-released updates refresh status and HQ number without touching
                            // HqOrderInserted.
                            sql += $" where [SalesOrderNumber]='{EscapeSql(migrationSalesOrderLines.value.First().salesEntityOrderNo)}'";
                        }

                        //if hqReleasedForWms not in null, we set it
                        var recs = dBFacade.ExecuteNonQuery(sql);

                        // this is needed 
                        if (recs == 0)
                        {
                            // not ok
                        }
                    }
                    else
                    {
                        var orderFac = new ValsaTor.BC.OrderFactory(clientState);
                        var order = orderFac.GetOrderByResourceString(message.resource);
                        var hqordernumber = order.number;
                        keyvalue = order.number;

                        var sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [SalesOrderInserted]=getdate(), [SalesOrderStatus]='OK', [SalesOrderNumber]='{EscapeSql(hqordernumber)}' where Ordernumber='{EscapeSql(hqordernumber)}' and Clientstate='{EscapeSql(message.clientState)}'";
                        var recs = dBFacade.ExecuteNonQuery(sql);
                        if (recs == 0)
                        {
                            dBFacade.ExecuteNonQuery($@"insert into [ValsaTor].[orderbroker].[OrderTracker] 
                                    ([Ordernumber] ,[Clientstate] ,[BufferInserted] ,[BufferStatus], [SalesOrderInserted], [SalesOrderStatus], [SalesOrderNumber] ) 
                                        values('{EscapeSql(hqordernumber)}', '{EscapeSql(clientState)}', GETDATE(), 'Manual order', getdate(), 'OK', '{EscapeSql(hqordernumber)}')");
                        }

                    }


                    return true;

                }
                if (message.changeType == "deleted")
                {
                    if (clientState.ToLower().Contains("cchq"))
                    {
                        var orderFac = new ValsaTor.BC.OrderFactory(clientState);
                        var order = orderFac.GetOrderByResourceString(message.resource);
                        var migrationSalesOrderLines = orderFac.GetMigrationSalesOrder(order.number);
                        keyvalue = migrationSalesOrderLines.value.First().salesEntityOrderNo;

                        // A deleted HQ order still goes through the BC order and migration lookups
                        // to find the sales order number; status becomes Deleted.
                        var sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [HqOrderInserted]=getdate(), [HqOrderStatus]='Deleted', [HqOrdernumber]='{EscapeSql(migrationSalesOrderLines.value.First().number)}' where [SalesOrderNumber]='{EscapeSql(migrationSalesOrderLines.value.First().salesEntityOrderNo)}'";
                        var recs = dBFacade.ExecuteNonQuery(sql);
                    }
                    else
                    {

                        var orderFac = new ValsaTor.BC.OrderFactory(clientState);
                        var order = orderFac.GetOrderByResourceString(message.resource);
                        var hqordernumber = order.number;
                        keyvalue = order.number;

                        // The sales-entity branch marks Deleted and inserts nothing when no row
                        // matches.
                        var sql = $"update [ValsaTor].[orderbroker].[OrderTracker] set [SalesOrderInserted]=getdate(), [SalesOrderStatus]='Deleted', [SalesOrderNumber]='{EscapeSql(hqordernumber)}' where Ordernumber='{EscapeSql(hqordernumber)}' and Clientstate='{EscapeSql(message.clientState)}'";
                        var recs = dBFacade.ExecuteNonQuery(sql);

                    }

                    return true;

                }
            }
            // Reached for other entity types and for change types not handled above.
            return false;
        }






        /// <summary>
        /// Handles an item notification by reading the item list behind the resource, writing
        /// masterdata and creating or updating the PIM entity and its product link. filesToProcess
        /// is the size of the current batch and throttles the work; statuscode ends as 0 on
        /// success.
        /// </summary>
        public bool InitiateBcItemHandler(BcWebhookValue message, int filesToProcess, out string keyvalue, out string statuscode, out string statustext)
        {


            keyvalue = "";
            statuscode = "";
            statustext = "";


            Logging.GetInstance().LogDebug("Stariting InitiateBcItemHandler");

            // This is to optimize the handling of Bc resetting the messagebase, so we will ignore the updates
            if (message.changeType == "updated" && filesToProcess > 1000)
            {
                // Returning true makes InitiateMessageHandler record the message and move the file
                // to Processed, so a batch of more than 1000 files drops its update notifications
                // without reading BC; 1000 files or fewer are handled normally.
                return true; //---------------------------------- EXIT
            }

            ValsaTor.BC.ItemFactory itemFactory = new ValsaTor.BC.ItemFactory(ValsaTor.Common.StaticVariables.CurrentHqClientState);
            ValsaTor.Masterdata.MasterdataBroker mdb = new Masterdata.MasterdataBroker(ValsaTor.Common.StaticVariables.CurrentHqClientState);
            // Items are read through the HQ client state, whatever client state the message
            // carries.
            ItemMasterdataList bcItemsList = itemFactory.LookupListOfItemFromResourceString(message.resource);

            bool update = true;
            // Above 300 files, updated items still get masterdata written but existing PIM
            // entities are not updated; 301 files triggers this, 300 does not. Creations are not
            // throttled.
            if (filesToProcess > 300)
            {
                update = false;
            }
            foreach (var bcItem in bcItemsList.value)
            {
                bool inRiverReady = true; ;
                // The PIM item is looked up by BC id; without it, or without a pimId, the item is
                // not PIM-ready and only masterdata is written.
                var bcPimItem = itemFactory.LookupPimItemFromBCID(bcItem.id);
                keyvalue = bcItem.number;

                if (bcPimItem == null || string.IsNullOrEmpty(bcPimItem.pimId)) inRiverReady = false;

                // A null lookup leaves the item fields of the status text empty.
                statustext = $"Item {bcPimItem?.itemNo} found, pimid:{bcPimItem?.pimId}, blocked " + bcPimItem?.blocked;


                var entityType = message.changeType;
                statustext = statustext + ", changetype: " + entityType;

                if (entityType == "deleted")
                {
                    string bcidFromResource = "";
                    // The BC id is the text after the items segment: companies(x)/items(abc)
                    // splits into companies(x)/ and (abc), giving abc once the parentheses are
                    // stripped. Any other number of parts leaves the id empty.
                    string[] temparr = message.resource.Split(new[] { "items" }, StringSplitOptions.RemoveEmptyEntries);
                    if (temparr.Length == 2)
                    {
                        bcidFromResource = temparr[1].Replace("(", "").Replace(")", "");
                    }


                    // Deletion is a soft delete in BcPimItems with a fixed comment; PIM and
                    // masterdata are not touched.
                    string sql1 = $"update [DatahubMaster].[masterdb].[BcPimItems] SET Datahub_Deleted=1, MwComment='Delete command sent from BC MDM', Datahub_DeletedDate=getdate()  WHERE BcId='{EscapeSql(bcidFromResource)}'";
                    dBFacade.ExecuteNonQuery(sql1);

                }

                else
                {



                    // Insert Masterdata

                    if (entityType == "created")
                    {
                        // For a new item the image patch runs first, then the warehouse item,
                        // references and units of measure are fetched and written together.
                        mdb.PatchItemsWithImage(bcItem.number);


                        ValsaTor.Wms.Models.BC.BCApportItem apportItem = itemFactory.LookupApportItemFromBCID(bcItem.id);
                        ValsaTor.Wms.Models.BC.BCItemReferences itemref = itemFactory.LookupPimItemReferenceFromItemnumber(bcItem.number);
                        ValsaTor.Wms.Models.BC.BCItemUOMcollection itemUom = itemFactory.LookupPimItemUomFromItemnumber(bcItem.number);

                        mdb.InsertItemMasterdata(apportItem, bcItem, itemref, bcPimItem, itemUom);


                        // PIM work happens only for PIM-ready items, and the staging procedure
                        // runs before each repository create or update.
                        if (inRiverReady)
                        {

                            // 2. ...then we make the PIM update in Product relation...
                            if (CheckifItemIsInPIM(bcPimItem.itemNo, bcPimItem.pimId))
                            {
                                // *************************************************
                                dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].p_BC_CleanStaging_ItemMasterdata");
                                rep.UpdateEntity(bcPimItem.itemNo);
                                // *************************************************
                            }
                            else
                            {
                                dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].p_BC_CleanStaging_ItemMasterdata");
                                rep.CreateEntity(bcPimItem.itemNo);
                            }
                            // A created item is linked to its product whether its entity was
                            // updated or newly created.
                            rep.AddProductToItem(bcPimItem.itemNo, bcPimItem.pimId);

                        }

                    }
                    // An updated item rewrites masterdata the same way as a created one, but
                    // without the image patch.
                    if (entityType == "updated")
                    {



                        ValsaTor.Wms.Models.BC.BCApportItem apportItem = itemFactory.LookupApportItemFromBCID(bcItem.id);
                        ValsaTor.Wms.Models.BC.BCItemReferences itemref = itemFactory.LookupPimItemReferenceFromItemnumber(bcItem.number);
                        ValsaTor.Wms.Models.BC.BCItemUOMcollection itemUom = itemFactory.LookupPimItemUomFromItemnumber(bcItem.number);

                        mdb.InsertItemMasterdata(apportItem, bcItem, itemref, bcPimItem, itemUom);


                        if (inRiverReady)
                        {
                            if (CheckifItemIsInPIM(bcPimItem.itemNo, bcPimItem.pimId))
                            {
                                // 2. ...then we make the PIM update in Product relation...
                                // *************************************************
                                if (update)
                                {
                                    // Existing PIM entities are updated only when the batch has at
                                    // most 300 files.
                                    dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].p_BC_CleanStaging_ItemMasterdata");
                                    rep.UpdateEntity(bcPimItem.itemNo);
                                }


                                // *************************************************
                            }
                            else
                            {
                                dBFacade.ExecuteNonQuery("EXEC	[DatahubMaster].[delta].p_BC_CleanStaging_ItemMasterdata");
                                var entity= rep.CreateEntity(bcPimItem.itemNo);
                                // A missing entity is created even in large batches, and the
                                // product link is checked with CheckProductItemRelation instead of
                                // being added directly.
                                rep.CheckProductItemRelation(entity, bcPimItem.itemNo);
                            }

                        }


                    }
                }
            }
            // Success always reports 0; keyvalue holds the number of the last item in the list, or
            // stays empty for an empty list.
            statuscode = "0";
            return true;
        }



        /// <summary>
        /// True when a live ProductItem link exists from the entity whose Itemnumber is productId
        /// to the item entity. Otherwise it queues an update row in the subscriber
        /// TransactionTable, ignores any insert error and returns false, and callers then create
        /// the entity.
        /// </summary>
        bool CheckifItemIsInPIM(string itemnumber, string productId)
        {
            var sql = $@"SELECT TOP (1) 
                      e.[Itemnumber]
                      ,e2.Itemnumber AS ProductId
                  FROM [DatahubMaster].[pim].[Entity] e
                  JOIN DatahubMaster.pim.Link l ON e.InRiverId=l.DestinationID AND l.LinkType='ProductItem' AND l.Datahub_Deleted=0
                  JOIN [DatahubMaster].[pim].[Entity] e2 ON l.SourceID=e2.InRiverId
                  WHERE e.EntityType='item' AND e.Itemnumber='{EscapeSql(itemnumber)}' and e2.itemnumber='{EscapeSql(productId)}'
                  ORDER BY L.Datahub_ModifiedDate desc";
            // TOP (1) with the newest link first; the result is only tested for having a row.
            var dt = dBFacade.GetDataTable(sql);

            if (dt.Rows.Count == 1)
            {
                return true;
            }
            else
            {
                // The item number is passed as a parameter, with DBNull for null; the source table
                // name and row id 0 are fixed.
                var sql2 = "INSERT INTO [DatahubSubscriber_InRiver].[dbo].[TransactionTable] (SourceTable, SourceRowID, Itemnumber) values ('BcProductData_UpdateProductId', 0, @itemnumber)";
                try
                {
                    List<SqlParameter> parms = new List<SqlParameter>();
                    parms.Add(new SqlParameter("@itemnumber", (object)itemnumber ?? DBNull.Value));
                    CCUtilities.Helpers.SqlHelper.ExecuteNonQueryMsSql(sql2, CCUtilities.Helpers.ConnectionManager.GetDatahubConnection(), parms);
                }
                catch (Exception)
                {
                    // allready exists
                }
                return false;
            }
        }

        /// <summary>
        /// Fetches BC items matching the unit-of-measure filter and refreshes each through
        /// UpdateSIngleItem.
        /// </summary>
        public void UpdateDeltaItems()
        {
            var ifac = new ValsaTor.BC.ItemFactory(currentClientState);
            // The filter text is passed as written, spaces included, to GetDeltaItems.
            string filterString = "?$filter = unitOfMeasure eq 'SHOP'";



            var col = ifac.GetDeltaItems(filterString);
            foreach (var item in col.value)
            {
                UpdateSIngleItem(item.itemNo);
            }


        }

        /// <summary>
        /// Refreshes one item's masterdata from BC: the PIM item found by number supplies the BC id
        /// used for the item and warehouse-item lookups, while references and units of measure are
        /// read by number.
        /// </summary>
        public void UpdateSIngleItem(string itemnumber)
        {
            var ifac = new ValsaTor.BC.ItemFactory(currentClientState);
            var bcPimItem = ifac.GetPimItem(itemnumber);
            var item = ifac.LookupItemFromBCID(bcPimItem.id);
            var apportItem = ifac.LookupApportItemFromBCID(bcPimItem.id);
            var itemref = ifac.LookupPimItemReferenceFromItemnumber(itemnumber);
            var itemUom = ifac.LookupPimItemUomFromItemnumber(itemnumber);


            ValsaTor.Masterdata.MasterdataBroker mdb = new Masterdata.MasterdataBroker(currentClientState);
            mdb.InsertItemMasterdata(apportItem, item, itemref, bcPimItem, itemUom);
        }
        /// <summary>
        /// Rebuilds masterdata for every MDM-sourced item that has no BcProductData row yet, then
        /// cleans staging once after the loop.
        /// </summary>
        public void UpdateAllItems()
        {
            var ifac = new ValsaTor.BC.ItemFactory(currentClientState);
            ValsaTor.Masterdata.MasterdataBroker mdb = new Masterdata.MasterdataBroker(currentClientState);

            var sql = "SELECT [Itemnumber] ,[bcPimId] ,[bcId]  FROM [DatahubMaster].[masterdb].[BcPimItems] WHERE Source = 'ProductionCCGroup-MDM' and itemnumber not in (SELECT DISTINCT [Itemnumber] FROM [DatahubMaster].[masterdb].[BcProductData])";

            foreach (var row in dBFacade.GetDataTable(sql).Rows)
            {
                // DataRow looks up column names without regard to case, so itemnumber finds the
                // Itemnumber column.
                var itemnumber = ((DataRow)row)["itemnumber"].ToString();
                var bcPimItem = ifac.GetPimItem(itemnumber);
                var item = ifac.LookupItemFromBCID(bcPimItem.id);
                var apportItem = ifac.LookupApportItemFromBCID(bcPimItem.id);
                var itemref = ifac.LookupPimItemReferenceFromItemnumber(itemnumber);
                var itemUom = ifac.LookupPimItemUomFromItemnumber(itemnumber);
                mdb.InsertItemMasterdata(apportItem, item, itemref, bcPimItem, itemUom);
            }


            // Staging is cleaned once for the whole batch, unlike UpdateDeltaItemsToDatahub, which
            // runs its procedure per item.
            mdb.CleanBcStaging();


        }

        /// <summary>
        /// Re-sends warehouse shipment telegrams for stored BC shipments that have no supply-chain
        /// Activity row. Each stored JSON is remapped with the rule sets and written with
        /// SerializeFile, using the stored order key as order number and file key; the write result
        /// is not checked.
        /// </summary>
        public void FindMissingApportTelegrams()
        {
            // A separate DBFacade with the same argument reads the candidate list.
            var dBF = new DBFacade(false);

            // Candidates are shipments stored after a fixed cutoff, with a real BC id, no Activity
            // row for the order key, and older than GETDATE()-0.1, which is 0.1 days or 144
            // minutes, so shipments stored in the last 144 minutes are left out.
            var sql = @"SELECT TOP (100000) 
                      [BcMessageType]
                      ,bm.[Timestamp]
                      ,[HQMessageKey]
                      ,[HQBcId]
                      ,[OrigMessageKey]
                      ,[OrigBcId]
                      ,[Json]
                      ,m.Keyvalue2
	                  ,a.Orderno
                  FROM [ValsaTor].[msgbroker].[BcMessageStorage] bm WITH (NOLOCK)
                  LEFT JOIN [ValsaTor].[msgbroker].[Message] M WITH (NOLOCK) ON bm.OrigMessageKey=m.Keyvalue2
                  LEFT JOIN DatahubMaster.supplychain.Activity a ON bm.OrigMessageKey=a.Orderno
                  --WHERE OrigMessageKey LIKE '%1101062839%'
                  WHERE bm.Timestamp> '2026-03-24'
                  AND bm.OrigBcId<>'Not avail'
                  AND a.Orderno IS NULL
                  --AND bm.OrigMessageKey='1101061888-01'
                    AND bm.BcMessageType='BcWarehousShipment'
                  AND bm.Timestamp< GETDATE()-0.1
                  ORDER BY bm.Timestamp DESC";

            foreach (DataRow dr in dBF.GetDataTable(sql).Rows)
            {
                var Json = dr["Json"].ToString();
                var hqordernumber = dr["OrigMessageKey"].ToString();

                // The rule sets are the instance lists, which are empty unless the folder
                // constructor loaded them.
                var mapping = new ValsaTor.Wms.Mappers.ApportWarehouseShipmentMapper(JsonConvert.DeserializeObject<ValsaTor.BC.Models.Responses.BCWarehouseShipment>(Json), PrioRuleSets, MaxWeightRuleSets, ValsaTor.Common.StaticVariables.CurrentHqClientState, "");
                var result = mapping.DoMapping(hqordernumber);

                string outfilename = "";
                var success = SerializeFile(result, ValsaTor.Common.StaticVariables.CurrentHqClientState, hqordernumber, out outfilename, hqordernumber, "");




            }
        }


        /// <summary>
        /// Re-sends sales-order shipment telegrams for t4 requests of the last ten days that never
        /// reached message storage and have no order mapping or no Activity row. Each stored
        /// request is remapped through GetApportTelegram and written unless Activity already has
        /// the order; any exception skips the row.
        /// </summary>
        public void FindMissingWhsdocs()
        {
            // Keyvalue3 > '' drops empty and null shipment numbers, and Keyvalue1 NOT LIKE 'R%'
            // drops source numbers starting with R. The outer query keeps rows where the mapping
            // join or the Activity join found nothing.
            var sql = @"  WITH cte AS(
  SELECT TOP (1000) 
                      [BcID]
                      ,[MessageType]
                      ,ap.[Timestamp]
                      ,[ResourceUrl]
                      ,[WebhookMessage]
                      ,[ApportMessage]
                      ,[HttpStatus]
                      ,[Keyvalue1]
                      ,[Keyvalue2]
					  ,ap.Keyvalue3
                      ,[BcDeleted]
                      ,[BcDeleteTimestamp]
                      ,[BrokerProcessed]
                      ,[BrokerMessage]
                      ,[EntryNo]
	                  ,m.HQMessageKey
					  
                  FROM [ValsaTor].[msgbroker].[BcApportRequests] ap WITH(NOLOCK)
                  LEFT JOIN [ValsaTor].[msgbroker].[BcMessageStorage] M WITH(NOLOCK) ON ap.Keyvalue3=m.whsdoc 
                  WHERE ap.Keyvalue2='t4' AND m.whsdoc IS NULL AND ap.Keyvalue1 NOT LIKE 'R%' AND ap.Timestamp > GETDATE()-10
				  AND ap.Keyvalue3>''
				  )
                  SELECT cte.*, onm.ApportOrderNumber,a.Orderno from cte
				  LEFT JOIN ValsaTor.msgbroker.OrderNumberMapping onm ON cte.Keyvalue3=onm.WarehouseShipmentNumber
				  LEFT JOIN DatahubMaster.supplychain.Activity a ON onm.ApportOrderNumber=a.Orderno
				  WHERE onm.ApportOrderNumber IS NULL OR a.Orderno IS null";
            foreach (DataRow dr in dBFacade.GetDataTable(sql).Rows)
            {
                var apportrequest = JsonConvert.DeserializeObject<ValsaTor.BC.Models.Requests.BcApportRequest>(dr["ApportMessage"].ToString());
                try
                {
                    string hqordernumber, keyValue2, apportPrio;
                    // GetApportTelegram runs before the Activity check, so its mapping-table and
                    // storage writes happen even for rows skipped on the next lines.
                    var apporttelegram = GetApportTelegram(apportrequest, "", ValsaTor.Common.StaticVariables.CurrentHqClientState, null, out hqordernumber, out keyValue2, out apportPrio);

                    var sql2 = @"SELECT TOP (1) * FROM [DatahubMaster].[supplychain].[Activity] WHERE Orderno='" + EscapeSql(hqordernumber) + "'";

                    // The Activity check uses the order number taken from the mapped telegram.
                    if (dBFacade.GetDataTable(sql2).Rows.Count > 0) continue;




                    if (apporttelegram == null) continue;

                    string outfilename = "";
                    var success = SerializeFile(apporttelegram, ValsaTor.Common.StaticVariables.CurrentHqClientState, hqordernumber, out outfilename, hqordernumber, keyValue2);
                }
                catch (Exception)
                {

                }
            }
        }


        /// <summary>
        /// Builds the telegram object for one request by requestType: Item, T3, T4 (return or sales
        /// order), T42, T32 or T7. keyValue gets the telegram's order or material number, keyValue2
        /// a type tag and apportprio the priority, for sales-order shipments only. Mapping failures
        /// return null, while missing or ambiguous BC documents throw.
        /// </summary>
        private object GetApportTelegram(BcApportRequest bcApportRequest, string companyid, string clientState, BCWarehouseShipments warehouseShipments, out string keyValue, out string keyValue2, out string apportprio)
        {

            keyValue = "";
            keyValue2 = "";
            apportprio = "";


            // Item requests map the warehouse item found by sourceId; keyValue becomes the
            // material number.
            if (bcApportRequest.requestType == "Item")
            {
                keyValue2 = "T1";
                string itemid = bcApportRequest.sourceId;
                var itemFactory = new ValsaTor.BC.ItemFactory(clientState);
                ValsaTor.Wms.Mappers.ApportMasterdataMapper2 mapper = new ValsaTor.Wms.Mappers.ApportMasterdataMapper2(itemFactory.LookupApportItemFromBCID(itemid));
                try
                {
                    var ApportItem = mapper.DoMapping("", "");
                    keyValue = ApportItem.Material;
                    return ApportItem;

                }
                catch (Exception)
                {
                    return null;
                }

            }
            if (bcApportRequest.requestType == "T3")
            {
                // Both spellings are accepted: _x0020_ is the XML name encoding of a space.
                if (bcApportRequest.sourceDocumentType == "Transfer Order" || bcApportRequest.sourceDocumentType == "Transfer_x0020_Order")
                {
                    keyValue2 = "T3_TO";
                    string whsdocid = bcApportRequest.sourceSubId;
                    var transferOrderFactory = new ValsaTor.BC.FactoryClasses.TransferOrderFactory(clientState);
                    var warehouseTOReceipt = transferOrderFactory.LookupWarehouseTOReceiptFromID(whsdocid);

                    ValsaTor.Wms.Mappers.ApportWarehouseTOReceiptMapper mapper = new ApportWarehouseTOReceiptMapper(warehouseTOReceipt);
                    try
                    {
                        var apportTOWhsdoc = mapper.DoMapping();
                        keyValue = apportTOWhsdoc.Order;

                        string originalJson = JsonConvert.SerializeObject(warehouseTOReceipt);
                        // The raw transfer receipt JSON is kept in local storage under the current
                        // client state before returning.
                        dBFacade.InsertMessageToLocalStorage("BcTransferOrder", bcApportRequest.sourceNo, warehouseTOReceipt.id, keyValue, "Not avail", originalJson, currentClientState, "", "", "");

                        return apportTOWhsdoc;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    keyValue2 = "T3";
                    string whsdocid = bcApportRequest.sourceSubId;
                    var orderFactory = new ValsaTor.BC.OrderFactory(clientState);
                    // Other T3 documents are warehouse receipts fetched by sourceSubId; the fetch
                    // is outside the try, so its exceptions reach the caller.
                    ValsaTor.Wms.Mappers.ApportWarehouseReceiptMapper mapper = new ApportWarehouseReceiptMapper(orderFactory.GetWarehouseRecieptByID(whsdocid));
                    try
                    {
                        var apportwhsdoc = mapper.DoMapping();
                        keyValue = apportwhsdoc.Order;

                        return apportwhsdoc;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

            }

            // Sales return order T4
            if (bcApportRequest.requestType == "T4")
            {
                // Return orders are found by sourceNo. Null throws, more than one throws, exactly
                // one is mapped; zero results fall out of this block, miss the sales-order test
                // below and end with null.
                if (bcApportRequest.sourceDocumentType == "Sales Return Order" || bcApportRequest.sourceDocumentType == "Sales_x0020_Return_x0020_Order")
                {
                    keyValue2 = "T4return";
                    var returnFactory = new ValsaTor.BC.FactoryClasses.SalesOrderReturnFactory(clientState);
                    BCWarehouseReceiptSalesReturns returnOrders = returnFactory.LookupReturnOrderFromOrderno(bcApportRequest.sourceNo);

                    if (returnOrders == null)
                    {
                        throw new Exception("WHS document not found: " + bcApportRequest.sourceNo);
                    }
                    if (returnOrders.value.Count > 1)
                    {
                        throw new Exception("WHS document not found, too many results: " + bcApportRequest.sourceNo);
                    }
                    if (returnOrders.value.Count == 1)
                    {
                        var firstDoc = returnOrders.value.First();

                        var clientState2 = "";
                        // Client states are matched on IcCustomerNumber; with no match
                        // FirstOrDefault gives a default pair whose Value is null, and
                        // clientState2 stays empty.
                        var clientstateEntry = ValsaTor.Common.StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == firstDoc.customer).FirstOrDefault();
                        if (clientstateEntry.Value != null)
                        {
                            clientState2 = clientstateEntry.Value.Clientstate;
                        }



                        // Returns use no counter postfix, so the sales-entity order number is used
                        // as is.
                        var salesordernumberSE = MapOrdernumberToSalesEntity(firstDoc.order, firstDoc.salesEntityOrderNo, "", firstDoc.customerName, clientState, clientState2, false, "", "");
                        ValsaTor.Wms.Mappers.ApportWarehouseReturnShipmentMapper mapper = new ApportWarehouseReturnShipmentMapper(firstDoc);




                        // A storage failure is ignored and mapping still runs.
                        string originalJson = JsonConvert.SerializeObject(firstDoc);
                        try
                        {
                            dBFacade.InsertMessageToLocalStorage("BcReturnOrder", bcApportRequest.sourceNo, firstDoc.id, salesordernumberSE, "Not avail", originalJson, currentClientState, "", "", "");
                        }
                        catch (Exception)
                        {
                            // Table is maybe missing fields, ignore failure
                        }

                        try
                        {
                            var apportwhsdoc = mapper.DoMapping(salesordernumberSE);
                            keyValue = apportwhsdoc.Order;

                            return apportwhsdoc;

                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }


                }
            }

            // Sales-order shipments: the caller may pass warehouseShipments, but every call in
            // this class passes null, so the document is fetched by sourceSubId and a failed fetch
            // returns null.
            if (bcApportRequest.requestType == "T4")
            {
                if (bcApportRequest.sourceDocumentType == "Sales Order" || bcApportRequest.sourceDocumentType == "Sales_x0020_Order")
                {
                    keyValue2 = "T4";
                    string whsDocId = bcApportRequest.sourceSubId;
                    var orderFactory = new ValsaTor.BC.OrderFactory(clientState);
                    if (warehouseShipments == null)
                    {
                        try
                        {
                            warehouseShipments = orderFactory.GetOrderByID(whsDocId);
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }

                    ShippingBroker shippingBroker = new ShippingBroker();



                    // Same count rules as returns: null or more than one throws, and zero falls
                    // through to the final null.
                    if (warehouseShipments == null)

                    {
                        throw new Exception("WHS document not found: " + bcApportRequest.sourceNo);
                    }

                    if (warehouseShipments.value.Count > 1)
                    {
                        throw new Exception("WHS document not found, too many results: " + bcApportRequest.sourceNo);
                    }
                    if (warehouseShipments.value.Count == 1)
                    {
                        var firstDoc = warehouseShipments.value.First();

                        var createdBy = firstDoc.salesEntityCreatedBy;
                        var clientState2 = "";
                        var clientstateEntry = ValsaTor.Common.StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == firstDoc.customer).FirstOrDefault();
                        if (clientstateEntry.Value != null)
                        {
                            clientState2 = clientstateEntry.Value.Clientstate;
                        }



                        // With the postfix flag the order number gains a two-digit shipment
                        // counter, e.g. 1001-02 for the second shipment of order 1001.
                        var salesordernumberSE = MapOrdernumberToSalesEntity(firstDoc.orderNo, firstDoc.salesEntityOrderNo, firstDoc.pickNote, firstDoc.customerName, clientState, clientState2, true, firstDoc.salesEntityYourReference, firstDoc.salesEntityCustNo);


                        Logging.GetInstance().LogInformation("Order: " + salesordernumberSE);
                        // The mapper gets the BC client state and the customer's client state
                        // along with both rule sets.
                        ValsaTor.Wms.Mappers.ApportWarehouseShipmentMapper mapper = new ApportWarehouseShipmentMapper(firstDoc, PrioRuleSets, MaxWeightRuleSets, clientState, clientState2);




                        string originalJson = JsonConvert.SerializeObject(firstDoc);
                        // The four storage writes share one try, so a failure in one skips the
                        // ones after it without stopping the mapping.
                        try
                        {
                            dBFacade.InsertMessageToLocalStorage("BcWarehousShipment", bcApportRequest.sourceNo, firstDoc.id, salesordernumberSE, firstDoc.salesEntityOrderId, originalJson, currentClientState, firstDoc.salesEntityYourReference, firstDoc.salesEntityCustNo, firstDoc.pickNote);
                            dBFacade.LogBCWarehouseShipment(firstDoc);
                            dBFacade.LogAIDatabaseRelation(firstDoc);
                            dBFacade.LogSalesCommentLines(firstDoc, salesordernumberSE);
                        }
                        catch (Exception)
                        {
                            // Table is maybe missing fields, ignore failure
                        }

                        ValsaTor.Wms.Models.ApportSalesOrder.Header apportSalesorderWhsdoc = null;

                        try
                        {
                            apportSalesorderWhsdoc = mapper.DoMapping(salesordernumberSE);
                            apportprio = apportSalesorderWhsdoc.Priority;

                        }
                        catch (Exception)
                        {
                            return null;
                        }

                        // this need clientstate of output (customer),
                        var icCustomer = firstDoc.customer;
                        // Shipping e-mail data is stored under the customer's client state, looked
                        // up again by IcCustomerNumber.
                        var clientStateOut = ValsaTor.Common.StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == icCustomer).FirstOrDefault().Value.Clientstate;

                        var deliveryroute = apportSalesorderWhsdoc.Deliveryroute;
                        // Zipcode and city are joined with one space into a single address field.
                        shippingBroker.InsertShippingEmailInformation(apportSalesorderWhsdoc.Order, clientStateOut, apportSalesorderWhsdoc.Contact, firstDoc.salesEntitySellToEmail, apportSalesorderWhsdoc.Address1, apportSalesorderWhsdoc.Address2, apportSalesorderWhsdoc.Zipcode + " " + apportSalesorderWhsdoc.City, apportSalesorderWhsdoc.Country, firstDoc.deliveryType, firstDoc.salesEntityExternalDocumentNo, deliveryroute, firstDoc.salesEntityShipToEmail, createdBy, firstDoc.deliverySubType, firstDoc.salesEntityCustNo);
                        keyValue = apportSalesorderWhsdoc.Order;

                        return apportSalesorderWhsdoc;

                    }
                }
            }

            // T42 cancellations: a Receipt subtype cancels a sales return; otherwise the warehouse
            // shipment is fetched and cancelled.
            if (bcApportRequest.requestType == "T42")
            {
                keyValue2 = "T42";
                string whsDocId = bcApportRequest.sourceSubId;
                var apportrequestNo = bcApportRequest.sourceSubNo;

                if (bcApportRequest.sourceSubtype == "Receipt")
                {
                    var returnFactory = new ValsaTor.BC.FactoryClasses.SalesOrderReturnFactory(clientState);
                    BCWarehouseReceiptSalesReturns returnOrders = returnFactory.LookupReturnOrderFromOrderno(bcApportRequest.sourceNo);
                    var salesordernumberseOrg = returnOrders.value.First().salesEntityOrderNo;
                    var customer = returnOrders.value.First().customer;
                    var clientState2 = "";
                    var clientstateEntry = ValsaTor.Common.StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == customer).FirstOrDefault();
                    if (clientstateEntry.Value != null)
                    {
                        clientState2 = clientstateEntry.Value.Clientstate;
                    }


                    // This call is made for its insert into OrderNumberMapping; the cancel below
                    // uses the original sales-entity order number instead of its result.
                    MapOrdernumberToSalesEntity(bcApportRequest.sourceNo, salesordernumberseOrg, bcApportRequest.sourceSubNo, "", clientState, clientState2, false, "", "");
                    try
                    {
                        ValsaTor.Wms.Mappers.ApportCancelOrderMapper cancelOrderMapper = new ApportCancelOrderMapper(null);
                        Header apportCancelOrderHeader = cancelOrderMapper.DoMapping(salesordernumberseOrg, apportrequestNo);
                        // Return cancellations have their telegram type set to 32 after mapping.
                        apportCancelOrderHeader.Type = "32";
                        keyValue = apportCancelOrderHeader.Order;

                        return apportCancelOrderHeader;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }



                // The shipment fetch sits outside any try, so lookup errors and the count checks
                // below throw to the caller.
                var orderFactory = new ValsaTor.BC.OrderFactory(clientState);
                warehouseShipments = orderFactory.GetOrderByID(whsDocId);



                if (warehouseShipments == null)
                {
                    throw new Exception("WHS document not found: " + bcApportRequest.sourceNo);
                }

                if (warehouseShipments.value.Count > 1)
                {
                    throw new Exception("WHS document not found, too many results: " + bcApportRequest.sourceNo);
                }
                if (warehouseShipments.value.Count == 1)
                {
                    var firstDoc = warehouseShipments.value.First();

                    var clientState2 = "";
                    var clientstateEntry = ValsaTor.Common.StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == firstDoc.customer).FirstOrDefault();
                    if (clientstateEntry.Value != null)
                    {
                        clientState2 = clientstateEntry.Value.Clientstate;
                    }


                    var salesordernumberSE = MapOrdernumberToSalesEntity(firstDoc.orderNo, firstDoc.salesEntityOrderNo, firstDoc.pickNote, firstDoc.customerName, clientState, clientState2, true, "", "");
                    try
                    {
                        string originalJson = JsonConvert.SerializeObject(firstDoc);
                        dBFacade.InsertMessageToLocalStorage("BcOrderCancellation", firstDoc.orderNo, firstDoc.id, salesordernumberSE, firstDoc.salesEntityOrderId, originalJson, currentClientState, "", "", "");

                        // The cancellation is recorded in both local storage tables inside the
                        // same try; a failure is ignored.
                        dBFacade.InsertCancelMessageToLocalStorage(salesordernumberSE, currentClientState, "BC", "T42 - cancellation received");

                    }
                    catch (Exception)
                    {
                        // Table is maybe missing fields, ignore failure
                    }
                    try
                    {
                        ValsaTor.Wms.Mappers.ApportCancelOrderMapper cancelOrderMapper = new ApportCancelOrderMapper(null);
                        // The cancel telegram is mapped from the postfixed order number and the
                        // request's sourceSubNo.
                        Header apportCancelOrderHeader = cancelOrderMapper.DoMapping(salesordernumberSE, apportrequestNo);
                        keyValue = apportCancelOrderHeader.Order;

                        return apportCancelOrderHeader;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }


            // T32 cancels a purchase receipt; the warehouse receipt is fetched by sourceSubId and
            // its order number goes to the cancel mapper.
            if (bcApportRequest.requestType == "T32")
            {

                keyValue2 = "T32";
                string whsdocid = bcApportRequest.sourceSubId;

                var facBc = new ValsaTor.BC.FactoryClasses.PurchaseOrderFactory(clientState);
                var warehouseReceipt = facBc.LookupWarehouseReceiptFromID(whsdocid);
                try
                {
                    ValsaTor.Wms.Mappers.ApportCancelPurchaseOrderMapper cancelPurchaseOrderMapper = new ApportCancelPurchaseOrderMapper();
                    ValsaTor.Wms.Models.Apport.ApportCancelOrder.Header cancelHeader = cancelPurchaseOrderMapper.DoMapping(warehouseReceipt.order);

                    keyValue = cancelHeader.Order;

                    return cancelHeader;
                }
                catch (Exception)
                {
                    return null;
                }

            }
            else if (bcApportRequest.requestType == "T7")
            {
                keyValue2 = "T7";
                // T7 reads the assembly order by sourceId rather than sourceSubId.
                string whsdocid = bcApportRequest.sourceId;

                var facBc = new ValsaTor.BC.FactoryClasses.AssemblyOrderFactory(clientState);
                var assemblyOrder = facBc.GetAssemblyOrderByID(whsdocid);


                BCAssemblyOrderMapper assemblyOrderMapper = new BCAssemblyOrderMapper(assemblyOrder);

                string originalJson = JsonConvert.SerializeObject(assemblyOrder);
                try
                {
                    dBFacade.InsertMessageToLocalStorage("BcAssemblyOrder", bcApportRequest.sourceNo, assemblyOrder.id, keyValue, "Not avail", originalJson, currentClientState, "", "", "");
                }
                catch (Exception)
                {
                    // Table is maybe missing fields, ignore failure
                }

                try
                {
                    ValsaTor.Wms.Models.Apport.ApportAssemblyOrderHeader assemblyOrderHeader = assemblyOrderMapper.DoMapping();

                    keyValue = assemblyOrderHeader.Order;

                    return assemblyOrderHeader;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            // Unknown request types, and document types not matched above, return null.
            return null;
        }



        /// <summary>
        /// Serializes the telegram as XML into the production listener folder, or the test folder
        /// when test is true, under a timestamp-based name. It returns whether the write succeeded
        /// and records the outcome in the message-out table under keyValue1, keyValue2 and the
        /// input file name.
        /// </summary>
        public bool SerializeFile(object apporttelegram, string BcEnvironment, string inFilename, out string outfilename, string keyValue1 = "", string keyValue2 = "", bool test = false)
        {
            var dBF = new DBFacade(false);
            string ftpFilename = "";

            // in prod
            ftpFilename = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["CCApportListenerProdFolder"], DateTime.Now.ToFileTimeUtc().ToString()) + ".xml";

            if (test)
            {
                // Both folders come from appSettings; a missing key gives null, and Path.Combine
                // throws on it before the try.
                ftpFilename = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["CCApportListenerTestFolder"], DateTime.Now.ToFileTimeUtc().ToString()) + ".xml";
            }

            // outfilename is the bare name, a number from ToFileTimeUtc followed by .xml, which
            // callers pass to UpdateMessageOutDetails.
            outfilename = Path.GetFileName(ftpFilename);

            bool success = false;
            try
            {
                // A file already at that path is deleted so FileMode.CreateNew, which fails on an
                // existing file, can succeed.
                if (File.Exists(ftpFilename)) File.Delete(ftpFilename);

                using (FileStream f = new FileStream(ftpFilename, FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                {
                    using (StreamWriter s = new StreamWriter(f, Encoding.UTF8))
                    {

                        // The runtime type drives the XmlSerializer, so each telegram class is
                        // serialized by its own shape; a null telegram throws here and is reported
                        // as not written.
                        var t = apporttelegram.GetType();

                        if (t != null)
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(t);
                            xmlSerializer.Serialize(s, apporttelegram);
                            s.Flush();

                        }
                        success = true;


                    }
                }
            }
            catch (Exception)
            {
                // Any write or serialization failure returns false and records File not written
                // with the target folder.
                success = false;
                dBF.InsertMessageOutBrokerMessage("WebhookMessage", "BC", "Apport", BcEnvironment, "", Path.GetFileName(ftpFilename), "File not written", "CCMessageBroker", keyValue1, keyValue2, Path.GetFileName(inFilename), Path.GetDirectoryName(ftpFilename));

            }
            try
            {
                // Database errors while recording are logged and do not change the returned value.
                dBF.InsertMessageOutBrokerMessage("WebhookMessage", "BC", "Apport", BcEnvironment, "", Path.GetFileName(ftpFilename), "File written", "CCMessageBroker", keyValue1, keyValue2, Path.GetFileName(inFilename), Path.GetDirectoryName(ftpFilename));
            }
            catch (Exception e)
            {
                Logging.GetInstance().LogError("No DB connection or SQL error, (InsertMessageOutBrokerMessage) " + e.Message, outfilename);
            }

            return success;
        }


        /// <summary>
        /// 
        /// Finds or creates ordernumber
        /// </summary>
        /// <param name="hqordernumber"></param>
        /// <param name="customername"></param>
        /// <returns></returns>
        private string MapOrdernumberToSalesEntity(string hqordernumber, string salesEntityOrdernumber, string whsdoc, string customername, string clientState, string salesEntityClientstate, bool addpostfix, string customerOrdernumber, string customerNumber)
        {
            // An empty sales-entity number falls back to the HQ number. Trace for order 1001:
            // document A first gets counter 1 and 1001-01; document B then finds a row, takes max
            // 1 plus 1 and gets 1001-02; A again reuses its stored 1 and 1001-01.
            if (string.IsNullOrEmpty(salesEntityOrdernumber)) salesEntityOrdernumber = hqordernumber;
            int whsCounter = 1;
            // When a whsdocemnt is unknown then return hq ordernumber with counter
            string sql = $@"SELECT TOP (1) *
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                      where  SalesOrdernumber='{EscapeSql(salesEntityOrdernumber)}' and WarehouseShipmentNumber='{EscapeSql(whsdoc)}' ";
            DataTable dt = dBFacade.GetDataTable(sql);
            if (dt.Rows.Count == 1)
            {
                whsCounter = Convert.ToInt32(dt.Rows[0]["WhsCounter"]);
                // Counters pad to two digits, so 3 gives -03 and 12 gives -12; 100 or more keeps
                // all its digits.
                if (addpostfix)
                {
                    return salesEntityOrdernumber + "-" + whsCounter.ToString().PadLeft(2, '0');
                }
                else
                {
                    return salesEntityOrdernumber;
                }
            }

            // find whscounter
            string sql2 = @"SELECT TOP (1) *
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                      where SalesOrdernumber='" + EscapeSql(salesEntityOrdernumber) + @"'  ";
            // Any row for the order, whatever its document, means the counter continues from the
            // highest stored value; otherwise it stays 1.
            if (dBFacade.GetDataTable(sql2).Rows.Count == 1)
            {
                // find max whscounter
                string sql3 = @"SELECT isnull(max(WhsCounter),0)
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                      where SalesOrdernumber='" + EscapeSql(salesEntityOrdernumber) + @"'  ";
                whsCounter = Convert.ToInt32(dBFacade.ExecuteScalar(sql3)) + 1;
            }

            // InsertDC
            string sql1 = $@"  insert into [ValsaTor].[msgbroker].[OrderNumberMapping]
                          ( [HqOrdernumber]
                              ,[SalesOrdernumber]
                              ,[Environment]
                              ,[SalesEntity]
                                ,[WarehouseShipmentNumber]
                                ,[WhsCounter]
                                ,SalesEntityClientstate
                            ,CustomerOrdernumber
                            ,CustomerNumber
                                )
	                          values ('{EscapeSql(hqordernumber)}','{EscapeSql(salesEntityOrdernumber)}','{EscapeSql(clientState)}' , '{EscapeSql(customername)}','{EscapeSql(whsdoc)}',{whsCounter},'{EscapeSql(salesEntityClientstate)}','{EscapeSql(customerOrdernumber)}','{EscapeSql(customerNumber)}' ) ";

            // The new mapping row stores the HQ number, the environment client state, customer
            // name, document, counter and sales-entity client state.
            dBFacade.ExecuteNonQuery(sql1);


            if (addpostfix)
            {
                return salesEntityOrdernumber + "-" + whsCounter.ToString().PadLeft(2, '0');
            }
            else
            {
                return salesEntityOrdernumber;
            }
        }


    }

}
