/*
 * Moves warehouse requests from BC into the WMS. Files of BC webhook notifications are gathered
 * from folders, and each notification is resolved to its bcApportRequest, turned into an XML
 * telegram and posted over HTTP. Each file is then archived according to the outcome. The folder
 * constructor loads the rule sets and builds the ordered file list, and
 * InitiateBcApportRequestHandlerV2 must run next because it creates the request wrapper that
 * SendToApportV2 uses. HandleMessageV2 deletes or patches the BC request and rethrows, so the
 * caller decides where the file goes. InitiatePullBcApportRequestHandler feeds the same path by
 * writing one notification file per pending request, and order numbers are mapped through an
 * OrderNumberMapping table that adds per-document counters.
 */
using ValsaTor.BC;
using ValsaTor.BC.BoundActions;
using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using ValsaTor.Wms;
using CCUtilities.Helpers;
using CCUtilities.Models.ApportPrio;
using CCUtilities.RulesEngine;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace ValsaTor.Handlers
{
    /// <summary>
    /// Holds the rule sets, the file list and the request wrapper that a single run shares.
    /// Instances built with the folder constructor carry a file list; the parameterless one does
    /// not.
    /// </summary>
    public class FromBCMessageHandler_V2
    {
        /// <summary>
        /// Rule sets for priority buckets, which the sales shipment mapper receives. They default
        /// to empty lists and are only loaded by the folder constructor.
        /// </summary>
        public List<RuleSetCollection<PrioOrder, PriorityBucket>> PrioRuleSets { get; set; } =
            new List<RuleSetCollection<PrioOrder, PriorityBucket>>();
        public List<RuleSetCollection<PrioOrder, MaxWeightBucket>> MaxWeightRuleSets { get; set; } =
            new List<RuleSetCollection<PrioOrder, MaxWeightBucket>>();
        public List<RuleSetCollection<PrioOrder, ApportOrderTypeDefinition>> OrderTypeRuleSets { get; set; } =
            new List<RuleSetCollection<PrioOrder, ApportOrderTypeDefinition>>();
        /// <summary>
        /// Full paths of the files to handle, in processing order. Only the folder constructor
        /// fills this list, so InitiateBcApportRequestHandlerV2 needs an instance built that way.
        /// </summary>
        private List<string> filesToProcess;
        private DBFacade dBFacade;
        /// <summary>
        /// Created by InitiateBcApportRequestHandlerV2 with its test flag. SendToApportV2, and
        /// through it HandleMessageV2, post through this wrapper, so they depend on that method
        /// having run first.
        /// </summary>
        private ApportRequestWrapper RequestWrapper;
        /// <summary>
        /// Read once at construction from the static HQ client state. The cancellation
        /// local-storage inserts use this value, not the client state of the request being handled.
        /// </summary>
        private string currentClientState = StaticVariables.CurrentHqClientState;
        /// <summary>
        /// Sets up only the database access. The rule sets stay empty and no file list is built.
        /// </summary>
        public FromBCMessageHandler_V2()
        {
            dBFacade = new DBFacade(false);
        }
        public FromBCMessageHandler_V2(string folder, string subfolder)
        {
            dBFacade = new DBFacade(false);
            // The rules engine reads all three rule-set collections through the store resolver
            // from the connection manager, before any file is looked at.
            CCUtilities.RulesEngine.RulesEngine re = new CCUtilities.RulesEngine.RulesEngine(
                ConnectionManager.GetRuleSetCollectionStoreResolver()
                );

            PrioRuleSets = re.LoadCollections<PrioOrder, PriorityBucket>();
            MaxWeightRuleSets = re.LoadCollections<PrioOrder, MaxWeightBucket>();
            OrderTypeRuleSets = re.LoadCollections<PrioOrder, ApportOrderTypeDefinition>();


            // The source path is root/FromBC/folder/subfolder. When subfolder is empty,
            // Path.Combine drops the empty segment and the path ends at folder.
            string source = Path.Combine(StaticVariables.FromBCMessagesToApport, "FromBC", folder, subfolder);
            // The folder is created when it is missing, so the directory listing below does not
            // throw on a first run.
            if (!Directory.Exists(source))
            {
                Directory.CreateDirectory(source);
            }
            Logging.GetInstance().LogDebug("Contructing object... Looking in: " + source);
            string[] sourceSubFolders = Directory.GetDirectories(source);
            filesToProcess = new List<string>();
            // Without a subfolder, each child directory one level down is scanned. With a
            // subfolder, only the files directly in source are taken, in the branch after the
            // return.
            if (string.IsNullOrEmpty(subfolder))
            {
                foreach (var sourceSub in sourceSubFolders)
                {
                    if (Path.GetDirectoryName(sourceSub) != "bcApportRequests")
                    {
                        // Collection files are the .json files whose name contains "collection",
                        // ordered by creation time ascending. For example, with three of them
                        // created at 10:00, 10:05 and 10:10, only the 10:00 file is queued and the
                        // other two go to "obsolete".
                        var collectionFiles = new DirectoryInfo(sourceSub)
                            .GetFileSystemInfos()
                            .OrderBy(fi => fi.CreationTime)
                            .Where(fx => fx.Extension.ToLower() == ".json"
                                        && fx.Name.Contains("collection")
                                        ).ToList();

                        for (int i = 0; i < collectionFiles.Count; i++)
                        {
                            // The first entry is the oldest, and it is the only collection file
                            // kept for processing.
                            if (i == 0)
                                filesToProcess.Add(collectionFiles[i].FullName);
                            else
                                HelperFunctions.MoveFileToFolder(collectionFiles[i].FullName, "obsolete");

                        }


                        // The other .json files in the child folder are added after its collection
                        // file, oldest first. So within each child folder the collection file is
                        // processed before the rest.
                        new DirectoryInfo(sourceSub)
                            .GetFileSystemInfos()
                            .OrderBy(fi => fi.CreationTime)
                            .Where(fx => fx.Extension.ToLower() == ".json"
                                        && !fx.Name.Contains("collection")
                                        ).ToList().ForEach(f => filesToProcess.Add(f.FullName));
                    }
                }
                // The return keeps the direct scan of source from adding more files when child
                // folders were used.
                return;
            }
            // With a subfolder, every .json file in source is queued oldest first, with no special
            // handling of collection files.
            new DirectoryInfo(source)
                .GetFileSystemInfos()
                .OrderBy(fi => fi.CreationTime)
                .Where(fx => fx.Extension.ToLower() == ".json"
                    ).ToList().ForEach(f => filesToProcess.Add(f.FullName));


        }



        /// <summary>
        /// Reads each queued file, handles every non-deleted notification in it through
        /// HandleMessageV2, and then moves, keeps or deletes the file according to the result.
        /// Files are handled one at a time, in the order the constructor built.
        /// </summary>
        public async Task InitiateBcApportRequestHandlerV2(bool test = false)
        {
            // A new wrapper is created on every run, so the test flag of this call decides where
            // the telegrams are posted.
            RequestWrapper = new ApportRequestWrapper(test);

            foreach (var file in filesToProcess)
            {
                // FileShare.None locks the file while it is read. Every branch that moves the file
                // therefore closes the stream first, since the move needs the lock released.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                {

                    // A file without a .json extension is moved to UnknownFiles unread.
                    if (Path.GetExtension(file).ToLower() != ".json")
                    {
                        fs.Close();
                        FileHelper.MoveFileToFolder(file, "UnknownFiles", "");
                        continue;
                    }

                    using (StreamReader jsonStream = new StreamReader(fs, System.Text.Encoding.UTF8))
                    {

                        string odata = jsonStream.ReadToEnd();
                        BcWebhookMessage bcWebhookMessage = JsonConvert.DeserializeObject<BcWebhookMessage>(odata);
                        // Notifications whose changeType is "deleted" are dropped. A file with
                        // nothing left is deleted outright instead of being archived.
                        List<BcWebhookValue> bcWebhookValues = bcWebhookMessage.value
                                                                               .Where(m => m.changeType != "deleted")
                                                                               .ToList();
                        if (bcWebhookValues.Count == 0)
                        {
                            fs.Close();
                            File.Delete(file);
                            continue;
                        }
                        // telegramtype and orderNo hold the values from the most recent successful
                        // HandleMessageV2 call. The broker update and the decimal-values mail use
                        // them.
                        string telegramtype = ""; //used for logging
                        string orderNo = "";
                        bool shouldMoveToProcessed = true;
                        if (bcWebhookValues.Count > 0)
                        {
                            // Values are handled in file order. Any exception other than an
                            // accepted one stops the loop, and the file is then moved out of the
                            // queue.
                            foreach (var webhookRequest in bcWebhookValues)
                            {
                                BcApportRequestFactory factory = new BcApportRequestFactory(webhookRequest.clientState);
                                Logging.GetInstance().LogInformation("MsgID: " + Path.GetFileNameWithoutExtension(file) + " Messagtype: bcApportRequest", Path.GetFileNameWithoutExtension(file));
                                try
                                {
                                    (bool success, telegramtype, orderNo) = await HandleMessageV2(webhookRequest);
                                    // An unsuccessful send keeps the file in its source folder, so
                                    // a later run picks it up again. The remaining values are
                                    // still handled.
                                    if (!success)
                                    {
                                        shouldMoveToProcessed = false;
                                    }

                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file), "0", "OK", "OK", null, orderNo, telegramtype);
                                }
                                catch (OrderExistException)
                                {
                                    //acceptable exception - means the order already exists in apport
                                    shouldMoveToProcessed = true;

                                    // Remaining values are skipped. HandleMessageV2 has already
                                    // deleted the BC request, and the file is moved to Processed
                                    // below.
                                    break;
                                }
                                catch (WarehouseDocumentContainsDecimalValues ex)
                                {
                                    // The file goes to Error with the exception text and stack
                                    // trace, after a mail with the request resource.
                                    shouldMoveToProcessed = false;
                                    fs.Close();
                                    SendMailToITZendesk(orderNo, ex.Message, "", "WHS doc contains decimal values - please adjust. Resource: " + webhookRequest.resource);
                                    HelperFunctions.MoveFileToFolder(file, "Error", "WHS doc contains decimal values - please adjust. " + ex.Message, ex.StackTrace);
                                    break;
                                }
                                catch (UnknownDocumentType)
                                {
                                    // A request type or document type that GetApportTelegramV2
                                    // does not map lands in UnknownDocumentType.
                                    shouldMoveToProcessed = false;
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file, "UnknownDocumentType");
                                    break;
                                }
                                catch (WarehouseDocumentNotFound)
                                {
                                    // A missing warehouse document moves the file to
                                    // WarehouseDocumentNotFound.
                                    shouldMoveToProcessed = false;
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file, "WarehouseDocumentNotFound");
                                    break;
                                }
                                catch (ApportRequestDetailsNotFoundException)
                                {
                                    // A request lookup that found nothing uses the same
                                    // WarehouseDocumentNotFound folder as a missing warehouse
                                    // document.
                                    shouldMoveToProcessed = false;
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file, "WarehouseDocumentNotFound");
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // Any other failure mails the developer address and moves the
                                    // file to Error with the message and stack trace.
                                    shouldMoveToProcessed = false;
                                    fs.Close();
                                    SendMailToDeveloper(orderNo, "WHS document not found for resource: " + webhookRequest.resource + ", Error: " + ex.Message, "", "Unknown error on bcApportRequest");
                                    HelperFunctions.MoveFileToFolder(file, "Error", "Error processing message: " + ex.Message, ex.StackTrace);
                                    break;
                                }
                            }
                        }

                        // Every branch that has already moved the file sets the flag to false, so
                        // a file is never moved twice. An unsuccessful send also leaves the flag
                        // false and the file stays in place.
                        if (shouldMoveToProcessed)
                        {
                            fs.Close();
                            HelperFunctions.MoveFileToFolder(file, "Processed");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns (true, "") only when the WMS answers HTTP 200. Any other status returns false
        /// with the response body as the message. A null telegram is not sent and returns (false,
        /// "").
        /// </summary>
        public async Task<(bool, string)> SendToApportV2(object apportTelegram)
        {
            bool isSucccessFullyCreated = false;
            string message = "";

            RestResponse response = new RestResponse() { Content = "" };
            if (apportTelegram != null)
            {
                // Serializing with the runtime type writes the concrete telegram's own root
                // element and members. The declared object type would not give this.
                Type objectType = apportTelegram.GetType();
                var xmlString = "";
                using (StringWriter stringWriter = new StringWriter())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(objectType);
                    xmlSerializer.Serialize(stringWriter, apportTelegram);
                    xmlString = stringWriter.ToString();
                }

                // This needs RequestWrapper, which only InitiateBcApportRequestHandlerV2 sets.
                response = await RequestWrapper.SendApportRequest(xmlString);
                isSucccessFullyCreated = response.StatusCode == HttpStatusCode.OK;

                if (!isSucccessFullyCreated)
                {
                    message = response.Content;
                }
            }
            return (isSucccessFullyCreated, message);
        }
        /// <summary>
        /// Returns (success, telegram type, order number). Every handled exception first patches or
        /// deletes the request (when one was found) so it leaves the pending state, then rethrows it
        /// for the file-level handling.
        /// </summary>
        public async Task<(bool, string, string)> HandleMessageV2(BcWebhookValue bcWebhookValue)
        {
            // Both out values stay empty if the telegram lookup throws before setting them. The
            // patch texts in the catch blocks then end with an empty order number.
            string ordno = "";
            string telegramType = "";
            // The factory is bound to the notification's client state, so lookups, deletes and
            // patches go to the BC environment that sent it.
            BcApportRequestFactory factory = new BcApportRequestFactory(bcWebhookValue.clientState);
            string bCCompanyId = factory.GetBCCompanyIDFromResourceUrl(bcWebhookValue.resource);
            BcApportRequest request = null;
            //BC request for particular apport request
            try
            {
                // The request is resolved from the notification's resource URL. Its id is later
                // used to delete or patch it in BC and to update the local BcApportRequests row.
                BcApportRequests result = factory.LookupApportBcApportRequestFromResourceString(bcWebhookValue.resource, out _);
                // No request (e.g. already deleted by an earlier run) is handled as not found.
                request = result.value.FirstOrDefault() ?? throw new ApportRequestDetailsNotFoundException("bcApportRequest not found: " + bcWebhookValue.resource);
                //Get the apport request xml object -
                var apportObject = GetApportTelegramV2(request, bcWebhookValue.clientState, out telegramType, out ordno);
                //Send object to Apport -
                (bool successfullySent, string msg) = await SendToApportV2(apportObject);
                // For a cancellation telegram the send result is reported back to BC through the
                // cancel actions and the request is deleted. The method then returns true even
                // when the send failed.
                if (IsSyncroniousMessage(apportObject))
                {
                    await HandleSyncroniousMessage(request.sourceSubId, successfullySent, bcWebhookValue.clientState, telegramType);
                    factory.DeleteApportRequest(request.id);
                    return (true, telegramType, ordno);
                }

                // After a successful send the BC request is deleted and the local row is flagged
                // as deleted.
                if (successfullySent)
                {
                    //if ok -> delete and return true
                    factory.DeleteApportRequest(request.id);
                    UpdateApportmessageError(request.id);
                    return (true, telegramType, ordno);
                }
                else
                {
                    // The response is lowercased so either wording of the duplicate-order message
                    // matches. The OrderExistException thrown here is caught below, where the
                    // request is deleted, and the caller then treats the file as processed.
                    if (msg.ToLower().Contains("another active order with the same order number already exist") || msg.ToLower().Contains("another order with the same order number already exist"))
                    {
                        //acceptable excption. out message occurs with reuse of sales reutrn orders where Apport contaisna an unclosed order with same ordre number
                        throw new OrderExistException("Apport error: Another active order with the same order number already exist - " + ordno);
                    }
                    // Other rejections only flag the local row with an error text. The BC request
                    // is neither deleted nor patched, and the false result keeps the file in the
                    // queue.
                    UpdateApportmessageBrokerStatus(request.id, "Error sending to Apport");
                    return (false, telegramType, ordno);
                }

            }
            catch (WarehouseDocumentContainsDecimalValues ex)
            {
                //Error object. Doc contains decimals - no use for message now
                SendMailToITZendesk(request.sourceNo, ex.Message, "", "WHS doc " + request.sourceSubNo + " contains decimal values - please adjust");
                // The BC request is patched with a reason before the exception goes on to the
                // file-level handler, which moves the file to Error.
                factory.PatchBcApportRequest(request.id, "Order contains decimal values - " + ordno);

                throw ex;
            }
            catch (WarehouseDocumentNotFound ex)
            {
                factory.PatchBcApportRequest(request.id, "Warehousedoc not found - " + ordno);
                throw ex;
            }
            catch (ApportRequestDetailsNotFoundException ex)
            {
                // request is still null when the lookup found nothing, and then nothing is
                // patched.
                if (request != null) factory.PatchBcApportRequest(request.id, "Warehousedoc not found - " + ordno);
                throw ex;
            }
            catch (OrderExistException ex)
            {
                // A duplicate order means the WMS already has it, so the BC request is deleted
                // instead of patched.
                factory.DeleteApportRequest(request.id);
                throw ex;
            }
            catch (UnknownDocumentType ex)
            {
                factory.PatchBcApportRequest(request.id, "UnknownDocumentType");
                throw ex;
            }
            catch (Exception ex)
            {
                // For any other failure the exception message is written onto the request, when
                // one was found, before rethrowing.
                if (request != null) factory.PatchBcApportRequest(request.id, "Unknown error - " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Only an exact CancellationRequestHeader instance counts as synchronous. Other telegram
        /// types, and subclasses of it, do not.
        /// </summary>
        private bool IsSyncroniousMessage(object message)
        {
            if (message.GetType() == typeof(Wms.ToApport.T42.CancellationRequestHeader))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reports a cancellation result back to BC by telegram type: "T32" uses the return-order
        /// handlers and "T42" the sales-order handlers. The comparison ignores case, and any other
        /// type does nothing.
        /// </summary>
        private async Task HandleSyncroniousMessage(string bcid, bool isSuccesful, string clientState, string telegramtype)
        {
            BCCancelOrderAction cancel = new BCCancelOrderAction(clientState);
            if (telegramtype.ToUpper() == "T32")
            {
                if (isSuccesful)
                    cancel.HandleCancelReturnOrderResponse(bcid);
                else
                    cancel.HandleCancelReturnOrderRejectResponse(bcid);
            }

            if (telegramtype.ToUpper() == "T42")
            {
                if (isSuccesful)
                    cancel.HandleCancelOrderResponse(bcid);
                else
                    cancel.HanldeCancelOrderRejectResponse(bcid);
            }

        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted T-SQL literal. null gives
        /// null, which string interpolation and concatenation render as an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Sets BcDeleted=1 and stamps the current server time on the local row whose bcid equals
        /// the BC request id.
        /// </summary>
        private void UpdateApportmessageError(string id)
        {
            string query = "" +
                " update [ValsaTor].[msgbroker].[BcApportRequests] set BcDeleted=1, BcDeleteTimestamp=getdate() where bcid = '" + SqlEscape(id) + "'";
            dBFacade.ExecuteNonQuery(query);

        }
        /// <summary>
        /// Marks the local row as processed by the broker and stores the status text, with quotes
        /// escaped.
        /// </summary>
        private void UpdateApportmessageBrokerStatus(string id, string brokerstatus)
        {
            string query = $"" +
                $" update [ValsaTor].[msgbroker].[BcApportRequests] set [BrokerProcessed]=1, [BrokerMessage]='{SqlEscape(brokerstatus)}' where bcid = '{SqlEscape(id)}'";
            dBFacade.ExecuteNonQuery(query);

        }
        /// <summary>
        /// Chooses the telegram from requestType and sourceDocumentType. keyvalue1 receives the
        /// telegram type and keyvalue2 the order number sent to the WMS. Any combination that no
        /// branch returns from ends in UnknownDocumentType. Each document type is accepted both
        /// plainly and in the XML-encoded form, where _x0020_ stands for a space.
        /// </summary>
        private object GetApportTelegramV2(BcApportRequest bcApportRequest, string clientState, out string keyvalue1, out string keyvalue2)
        {
            keyvalue1 = "";
            keyvalue2 = "";
            // A T3 transfer order loads its warehouse receipt by sourceSubId and maps it to a
            // goods-reception telegram.
            if (bcApportRequest.requestType == "T3")
            {
                if (bcApportRequest.sourceDocumentType == "Transfer Order" || bcApportRequest.sourceDocumentType == "Transfer_x0020_Order")
                {
                    keyvalue1 = "T3";
                    string warehousedocid = bcApportRequest.sourceSubId;
                    BC.FactoryClasses.TransferOrderFactory factory = new BC.FactoryClasses.TransferOrderFactory(clientState);
                    BCWarehouseTOReceipt incommingGoods = factory.LookupWarehouseTOReceiptFromID(warehousedocid);
                    Wms.ToApport.T3.GoodsReceptionInformationHeader d = Wms_v2.Mappers.ApportPurchaseOrderMapper.ToApport(incommingGoods);
                    var testxml = JsonConvert.SerializeObject(incommingGoods);
                    keyvalue2 = d.Order;
                    return d;
                }
            }
            // A T4 sales order loads its warehouse shipment by sourceSubId and maps it to a
            // sales-order telegram.
            if (bcApportRequest.requestType == "T4")
            {
                if (bcApportRequest.sourceDocumentType == "Sales Order" || bcApportRequest.sourceDocumentType == "Sales_x0020_Order")
                {
                    keyvalue1 = "T4";
                    string warehousedocid = bcApportRequest.sourceSubId;
                    OrderFactory factory = new OrderFactory(clientState);
                    BCWarehouseShipment warehouseShipment = null;
                    try
                    {
                        warehouseShipment = factory.GetOrderByID(warehousedocid).value.FirstOrDefault();
                    }
                    catch (WarehouseDocumentNotFound w)
                    {
                        throw w;
                    }





                    string salesEntityClientState = "";
                    // If no client state has this customer's IC number, the default pair has a
                    // null Value and salesEntityClientState stays empty.
                    var currentClientstate = StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == warehouseShipment.customer).FirstOrDefault();
                    if (currentClientstate.Value != null)
                    {
                        salesEntityClientState = currentClientstate.Value.Clientstate;
                    }
                    // With addpostfix true the mapped number gets a two-digit counter. For
                    // example, the first shipment for sales order SO100 becomes "SO100-01".
                    string se_ordernumber = MapOrdernumberToSalesEntity(warehouseShipment.orderNo,
                                                                        warehouseShipment.salesEntityOrderNo,
                                                                        warehouseShipment.pickNote,
                                                                        warehouseShipment.customerName,
                                                                        clientState,
                                                                        salesEntityClientState, true, warehouseShipment.salesEntityYourReference,
                                                                        warehouseShipment.salesEntityCustNo);
                    keyvalue2 = se_ordernumber;
                    try
                    {
                        // The B2C log row is written before mapping, so it is written even when
                        // the mapper then throws.
                        dBFacade.UpdateB2CBoxmarketingLog(warehouseShipment.salesEntityOrderNo, warehouseShipment.salesEntityCustNo, salesEntityClientState);

                        Wms.ToApport.T4.SalesOrderInformationHeader s = Wms_v2.Mappers.ApportWarehouseShipmentMapper.ToApport(warehouseShipment,
                                                                            se_ordernumber,
                                                                            PrioRuleSets,
                                                                            MaxWeightRuleSets,
                                                                            OrderTypeRuleSets,
                                                                            clientState,
                                                                            salesEntityClientState);

                        var testxml = JsonConvert.SerializeObject(s);

                        // The shipment, relation and comment logs run only after mapping has
                        // succeeded, so a document with decimal values is not logged.
                        dBFacade.LogBCWarehouseShipment(warehouseShipment);
                        dBFacade.LogAIDatabaseRelation(warehouseShipment);
                        dBFacade.LogSalesCommentLines(warehouseShipment, se_ordernumber);
                        // Shipping e-mail data is optional. Any failure here, including the Value
                        // access throwing when no client state matches the customer, is swallowed
                        // and the telegram is still returned.
                        try
                        {
                            Shipping.ShippingBroker shipppingBroker = new Shipping.ShippingBroker();
                            string icCustomer = warehouseShipment.customer;
                            string client = StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == icCustomer).FirstOrDefault().Value.Clientstate;
                            string isB2c = warehouseShipment.salesEntityCustomerSegment.ToUpper();
                            string salespersoncode = warehouseShipment.salesEntityCreatedBy;
                            shipppingBroker.InsertShippingEmailInformation(s.Order,
                                                                            client,
                                                                            s.Contact,
                                                                            warehouseShipment.salesEntitySellToEmail,
                                                                            s.Address1,
                                                                            s.Address2,
                                                                            s.Zipcode + " " + s.City,
                                                                            s.Countrycode,
                                                                            warehouseShipment.deliveryType,
                                                                            warehouseShipment.salesEntityExternalDocumentNo,
                                                                            isB2c, warehouseShipment.salesEntityShipToEmail,
                                                                            salespersoncode,
                                                                            warehouseShipment.deliverySubType,
                                                                            warehouseShipment.salesEntityCustNo);
                        }
                        catch (Exception) { }

                        return s;
                    }
                    catch (WarehouseDocumentContainsDecimalValues ex)
                    {

                        throw ex;
                    }
                }
            }

            // A T4 sales return order is looked up by sourceNo rather than sourceSubId and is sent
            // as a T3 goods-reception telegram under the type "T4return".
            if (bcApportRequest.requestType == "T4")
            {
                if (bcApportRequest.sourceDocumentType == "Sales Return Order" || bcApportRequest.sourceDocumentType == "Sales_x0020_Return_x0020_Order")
                {
                    keyvalue1 = "T4return";
                    string warehousedocid = bcApportRequest.sourceSubId;
                    BC.FactoryClasses.SalesOrderReturnFactory factory = new BC.FactoryClasses.SalesOrderReturnFactory(clientState);
                    BCWarehouseReceiptSalesReturns returnOrders = factory.LookupReturnOrderFromOrderno(bcApportRequest.sourceNo);

                    // No result, or more than one result, raises a plain exception, which the file
                    // handler sends to Error. Zero results fall through to UnknownDocumentType at
                    // the end.
                    if (returnOrders == null)
                    {
                        throw new Exception("WHS document not found: " + bcApportRequest.sourceNo);
                    }
                    else if (returnOrders.value.Count > 1)
                    {
                        throw new Exception("WHS document not found, too many results: " + bcApportRequest.sourceNo);
                    }
                    else
                    {
                        if (returnOrders.value.Count == 1)
                        {
                            BCWarehouseReceiptSalesReturn firstDoc = returnOrders.value.First();
                            string salesEntityClientState = "";
                            var currentClientstate = StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == firstDoc.customer).FirstOrDefault();
                            if (currentClientstate.Value != null)
                            {
                                salesEntityClientState = currentClientstate.Value.Clientstate;
                            }
                            // When the return has no sales-entity order number, its external
                            // document number is used.
                            string salesEntityOrderno = firstDoc.salesEntityOrderNo;
                            if (string.IsNullOrEmpty(salesEntityOrderno))
                            {
                                salesEntityOrderno = firstDoc.externalDocumentNo;
                            }

                            // The result is not used. The call is made for the OrderNumberMapping
                            // row it inserts, and without a postfix it would only return the
                            // number unchanged.
                            MapOrdernumberToSalesEntity(firstDoc.order,
                                                        salesEntityOrderno,
                                                        "",
                                                        firstDoc.customerName,
                                                        clientState,
                                                        salesEntityClientState, false, "", "");
                            Wms.ToApport.T3.GoodsReceptionInformationHeader d = Wms_v2.Mappers.ApportWarehouseReturnShipmentMapper.ToApport(firstDoc,
                                                                                                                                      salesEntityOrderno);
                            keyvalue2 = d.Order;
                            return d;
                        }
                    }
                }
            }

            // A T7 assembly order is loaded by sourceId, not sourceSubId. A null result becomes
            // WarehouseDocumentNotFound.
            if (bcApportRequest.requestType == "T7")
            {
                keyvalue1 = "T7";
                string warehousedocid = bcApportRequest.sourceId;
                BC.FactoryClasses.AssemblyOrderFactory factory = new BC.FactoryClasses.AssemblyOrderFactory(clientState);
                Wms.Models.BC.BCAssemblyOrder bCAssemblyOrder = factory.GetAssemblyOrderByID(warehousedocid);
                if (bCAssemblyOrder == null)
                {
                    throw new WarehouseDocumentNotFound("WHS document not found: " + bcApportRequest.sourceNo);
                }
                else
                {
                    Wms.ToApport.T7.ProductionOrderInformationHeader d = Wms_v2.Mappers.ApportAssemblyOrderMapper.ToApport(bCAssemblyOrder);
                    keyvalue2 = d.Order;
                    return d;
                }
            }


            // A T42 request is a cancellation. A "Receipt" subtype means a return, which is sent
            // as T32, and anything else cancels a warehouse shipment.
            if (bcApportRequest.requestType == "T42")
            {
                keyvalue1 = "T42";
                string bcrequestid = bcApportRequest.sourceSubId;
                string orderno = bcApportRequest.sourceNo;
                string cancelrequestnumber = bcApportRequest.sourceSubNo;
                if (bcApportRequest.sourceSubtype == "Receipt")
                {
                    //it is a cancellation of a return (T32)
                    keyvalue1 = "T32";
                    BC.FactoryClasses.SalesOrderReturnFactory factory = new BC.FactoryClasses.SalesOrderReturnFactory(clientState);
                    BCWarehouseReceiptSalesReturns returnOrders = factory.LookupReturnOrderFromOrderno(bcApportRequest.sourceNo);
                    // First() throws when no return matches, and that ends in the generic Error
                    // handling.
                    string se_ordernumber = returnOrders.value.First().salesEntityOrderNo;
                    string customer = returnOrders.value.First().customer;

                    string salesEntityClientState = "";
                    var currentClientstate = StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == customer).FirstOrDefault();
                    if (currentClientstate.Value != null)
                    {
                        salesEntityClientState = currentClientstate.Value.Clientstate;
                    }
                    MapOrdernumberToSalesEntity(bcApportRequest.sourceNo,//I cloud orderno
                                                se_ordernumber,
                                                bcApportRequest.sourceSubNo,
                                                "",
                                                clientState,
                                                salesEntityClientState, false, "", "");

                    // The mapper gets the sales-entity order number and the request's sourceSubNo
                    // as the cancel request number. The telegram type is then set to "32".
                    var d = Wms_v2.Mappers.ApportCancelOrderMapper.ToApport(se_ordernumber, cancelrequestnumber);
                    keyvalue2 = d.Order;
                    d.Type = "32";
                    return d;

                }

                // The shipment is loaded by sourceSubId. null or more than one result throws, and
                // zero results fall through to UnknownDocumentType.
                OrderFactory factory2 = new OrderFactory(clientState);
                BCWarehouseShipments warehouseShipments = factory2.GetOrderByID(bcrequestid);
                if (warehouseShipments == null)
                {
                    throw new Exception("WHS document not found: " + bcApportRequest.sourceNo);
                }
                else if (warehouseShipments.value.Count > 1)
                {
                    throw new Exception("WHS document not found, too many results: " + bcApportRequest.sourceNo);
                }
                else
                {


                    if (warehouseShipments.value.Count == 1)
                    {
                        BCWarehouseShipment firstDoc = warehouseShipments.value.First();

                        string salesEntityClientState = "";
                        var currentClientstate = StaticVariables.Clientstates.Where(x => x.Value.IcCustomerNumber == firstDoc.customer).FirstOrDefault();
                        if (currentClientstate.Value != null)
                        {
                            salesEntityClientState = currentClientstate.Value.Clientstate;
                        }


                        // The same sales number and pick note as the original T4 find the existing
                        // mapping row. The cancellation therefore carries the same postfixed
                        // number, for example "SO100-01", that the order was sent with.
                        string mappedordernumber = MapOrdernumberToSalesEntity("" + firstDoc.orderNo,//I cloud orderno
                                                                       firstDoc.salesEntityOrderNo,
                                                                       firstDoc.pickNote,
                                                                       firstDoc.customerName,
                                                                       clientState,
                                                                       salesEntityClientState, true, "", "");

                        Wms.ToApport.T42.CancellationRequestHeader d;
                        // Both local-storage inserts use the client state captured at
                        // construction. Their failures are ignored so the cancellation is still
                        // sent.
                        try
                        {
                            string firstDocJson = JsonConvert.SerializeObject(firstDoc);
                            dBFacade.InsertMessageToLocalStorage("BcOrderCancellation",
                                                       firstDoc.orderNo,
                                                       firstDoc.id,
                                                       mappedordernumber,
                                                       firstDoc.salesEntityOrderId,
                                                       firstDocJson,
                                                       currentClientState, "", "", "");
                            dBFacade.InsertCancelMessageToLocalStorage(mappedordernumber, currentClientState, "BC", "T42 - cancellation received");
                        }
                        catch (Exception) { }
                        // The pick note is passed to the mapper as the cancel request number.
                        d = Wms_v2.Mappers.ApportCancelOrderMapper.ToApport(mappedordernumber, firstDoc.pickNote);

                        keyvalue2 = d.Order;

                        return d;
                    }
                }


            }

            throw new UnknownDocumentType();
        }




        /// <summary>
        /// Gives the order number the WMS sees for a sales order and warehouse document, and
        /// records it in OrderNumberMapping. The key is the pair of sales number and warehouse
        /// document number, and each pair keeps one counter. The counter is appended only when
        /// addpostfix is true.
        /// </summary>
        private string MapOrdernumberToSalesEntity(string hqordernumber,
                                                    string salesEntityOrdernumber,
                                                    string whsdoc,
                                                    string customername,
                                                    string clientState,
                                                    string salesEntityClientstate,
                                                    bool addpostfix,
                                                    string customerOrdernumber,
                                                    string customerNumber)
        {

            // An empty sales-entity number falls back to the HQ number, so the HQ number becomes
            // the key.
            if (string.IsNullOrEmpty(salesEntityOrdernumber))
            {
                salesEntityOrdernumber = hqordernumber;
            }


            int counter = 1;
            string query = $@"SELECT TOP (1) *
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                      where  SalesOrdernumber='{SqlEscape(salesEntityOrdernumber)}' and WarehouseShipmentNumber='{SqlEscape(whsdoc)}' ";
            System.Data.DataTable dt = dBFacade.GetDataTable(query);
            // TOP (1) returns 0 or 1 rows. A known pair reuses its stored counter and does not
            // insert a new row.
            if (dt.Rows.Count == 1)
            {
                //orderno already exists with this whsnumber
                counter = Convert.ToInt32(dt.Rows[0]["WhsCounter"]);
                if (addpostfix)
                {
                    return salesEntityOrdernumber + "-" + counter.ToString().PadLeft(2, '0');
                }
                else
                {
                    return salesEntityOrdernumber;
                }
            }
            else
            {
                // Apport contraint - order in same period with same ordrenumber is not allowed. So we add a counter to make it unigue
                string query2 = $@"SELECT TOP (1) *
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                      where SalesOrdernumber='" + SqlEscape(salesEntityOrdernumber) + "'  ";
                var dt2 = dBFacade.GetDataTable(query2);
                // A new document for a known sales number takes the highest counter + 1. For
                // example, SO100 with WS1 at counter 1 gives WS2 counter 2, which becomes
                // "SO100-02". A sales number never seen keeps counter 1.
                if (dt2.Rows.Count == 1)
                {
                    string query3 = $@"SELECT isnull(max(WhsCounter),0)
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                      where SalesOrdernumber='" + SqlEscape(salesEntityOrdernumber) + "'  ";
                    int dbCounter = Convert.ToInt32(dBFacade.ExecuteScalar(query3));
                    counter = dbCounter + 1;
                }

                // The new pair is stored with its counter, so the next call with the same pair
                // returns the same number.
                string query4 = $@"  insert into [ValsaTor].[msgbroker].[OrderNumberMapping]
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
	                          values ('{SqlEscape(hqordernumber)}','{SqlEscape(salesEntityOrdernumber)}','{SqlEscape(clientState)}' , '{SqlEscape(customername)}','{SqlEscape(whsdoc)}',{counter},'{SqlEscape(salesEntityClientstate)}','{SqlEscape(customerOrdernumber)}','{SqlEscape(customerNumber)}' ) ";
                dBFacade.ExecuteNonQuery(query4);
                // PadLeft only pads to two digits: counter 3 gives "-03", and counter 100 gives
                // "-100".
                if (addpostfix)
                {
                    return salesEntityOrdernumber + "-" + counter.ToString().PadLeft(2, '0');
                }
                else
                {
                    return salesEntityOrdernumber;
                }
            }
        }
        /// <summary>
        /// Sends a notice to the IT address. The body starts with a details-page link that ends in
        /// filename, then a fixed folder note and the error text. The MailMessage only holds the
        /// body, and MailManager does the sending.
        /// </summary>
        private void SendMailToITZendesk(string orderno, string errormsg, string filename, string subject)
        {
            MailMessage msg = new MailMessage("messagebroker@company.example", "it@company.example");
            msg.Body = "https://tools.company.example/Tools/IT/MessageBrokerDetails?filename=" + filename;
            msg.Body += "<br><br>File is moved to: apportRequestDocNotFound<br><br>";
            msg.Body += errormsg + "";
            CCUtilities.Helpers.MailManager.SendMail(new List<string>() { "it@company.example" }, subject, msg.Body);
        }
        /// <summary>
        /// Sends the error text, after filename, to the developer address through MailManager.
        /// </summary>
        private void SendMailToDeveloper(string orderno, string errormsg, string filename, string subject)
        {
            MailMessage msg = new MailMessage("messagebroker@company.example", "developer@company.example");
            msg.Body = filename;
            msg.Body += "<br><br>";
            msg.Body += errormsg + "";

            CCUtilities.Helpers.MailManager.SendMail(new List<string>() { "developer@company.example" }, subject, msg.Body);
        }
        /// <summary>
        /// Pulls pending requests from BC and writes each one as a single-value webhook file into
        /// the bcApportRequests pull folder, where the file handler picks it up.
        /// </summary>
        public async Task InitiatePullBcApportRequestHandler(bool isDevelopment)
        {
            string destinationfolder = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["BcApportRequestPullFolder"], "FromBC", "Production-HQ", "bcApportRequests");
            string bcClientstate = StaticVariables.CurrentHqClientState;
            // Development switches both the target folder and the BC client state to the test
            // values.
            if (isDevelopment)
            {
                destinationfolder = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["BcApportRequestPullFolder"], "FromBC", "Test-Prod2026-HQ", "bcApportRequests");
                bcClientstate = StaticVariables.CurrentHqClientState_test;
            }

            BcApportRequestFactory factory = new BcApportRequestFactory(bcClientstate);
            BcApportRequests bcApportRequests = factory.PullAllBcApportRequests(-3);
            foreach (BcApportRequest item in bcApportRequests.value)
            {

                // The resource is built from a fixed company path plus the request id, so
                // LookupApportBcApportRequestFromResourceString can resolve it later. changeType
                // "created" keeps the notification from being filtered out.
                BcWebhookMessage bcWebhookMessage = new BcWebhookMessage()
                {
                    value = new List<BcWebhookValue> {
                        new BcWebhookValue(){ subscriptionId="",
                                              clientState = bcClientstate,
                                              expirationDateTime = DateTime.Now,

                                              resource = "api/pritelin/warehouse/v1.0/companies(3e3c3913-3d3f-ed11-97e8-000d3ab78230)/bcApportRequests("+ item.id+")",
                                              changeType = "created",
                                              lastModifiedDateTime = DateTime.Now }
                    }
                };

                string jsonString = JsonConvert.SerializeObject(bcWebhookMessage);
                // Requests of type "Item" are deleted in BC and never written to a file.
                if (item.requestType == "Item")
                {
                    factory.DeleteApportRequest(item.id);
                    continue;
                }
                else
                {
                    //Write to folder
                    string bcMesasgeFile = Path.Combine(destinationfolder, "bcApportRequsts_" + item.id + "_" + bcClientstate + ".json");
                    try
                    {
                        if (File.Exists(bcMesasgeFile))
                        {
                            File.Delete(bcMesasgeFile);
                        }
                        using (FileStream fs = new FileStream(bcMesasgeFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                        {
                            using (StreamWriter streamWriter = new StreamWriter(fs, System.Text.Encoding.UTF8))
                            {
                                streamWriter.Write(jsonString);
                                // continue inside the using blocks still disposes the writer and
                                // stream, so the JSON is flushed before the next request.
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
