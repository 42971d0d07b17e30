/*
 * Passes inbound warehouse documents to BC through factory classes and returns the REST responses
 * gathered along the way. For a transfer-order receipt, the order number is reformatted first.
 * Warehouse receipts are then looked up by order number, or by purchase order number if that finds
 * nothing. Deviations are written next, and the first receipt found is posted only if every
 * deviation response succeeded. An item journal goes out as a single update.
 */
namespace ValsaTor.Handlers;

using System.Collections.Generic;
using System.Linq;

using ValsaTor.BC;
using ValsaTor.BC.BoundActions;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Wms.Mappers;
using ValsaTor.Wms.Models.BC;

using Newtonsoft.Json;

public class FromApportMessageHandler_V2 {
    private DBFacade dBFacade;
    private string currentClientState = StaticVariables.CurrentHqClientState;

    public FromApportMessageHandler_V2() {
        // Overrides the field initializer, so the posting action and the item factory both get
        // CurrentHqClientState_test.
        currentClientState = StaticVariables.CurrentHqClientState_test;
        this.dBFacade = new DBFacade(false);
    }

    public List<RestfulResponse> InitiatePurchaseOrderreceiptBroker_V2(BCWarehouseTOReceipt InDocument) {
        if (InDocument == null) {
            throw new System.Exception("Empty in document");
        }
        string ordercombo = InDocument.order;
        var toMapper = new ApportWarehouseTOReceiptMapper(null);
        string ordernumberwithoutregion = toMapper.ReverseFormatOrderNumber(ordercombo!);
        // The reformatted number is written back into the document, so both lookups and the
        // deviation call see it rather than the original combined value.
        InDocument.order = ordernumberwithoutregion;
        string keyValue = "";
        // keyValue comes back as the order number and is used only for the log line.
        var responses = FinishTransferOrderReceipt_V2(InDocument, out keyValue);
        Logging.GetInstance().LogInformation("Finish transfer order: " + keyValue, keyValue);
        return responses;
    }

    private List<RestfulResponse> FinishTransferOrderReceipt_V2(BCWarehouseTOReceipt mappedDocument, out string keyValue) {
        keyValue = "";
        List<RestfulResponse> results = new();
        if (mappedDocument != null) {
            keyValue = mappedDocument.order;
            TransferOrderFactory transferOrderFactory = new TransferOrderFactory(StaticVariables.CurrentHqClientState_test);
            try {
                Logging.GetInstance().LogInformation("Creating WR in BC with deviations ", keyValue);

                var warehouseReceipts = transferOrderFactory.LookupWarehouseTOReceiptFromOrderno(mappedDocument.order);
                // The fallback lookup runs only when the first lookup returns an empty list. An
                // empty second result throws, so there is nothing to post.
                if(warehouseReceipts.value!.Count == 0) {
                    warehouseReceipts = transferOrderFactory.LookupWarehouseTOReceiptFromPurchaseOrderno(mappedDocument.order);
                    if (warehouseReceipts.value != null && warehouseReceipts.value.Count == 0) {
                        throw new System.Exception("No warehouse receipt/transfer found for this ordernumber: " + mappedDocument.order);
                    }
                }

                List<RestfulResponse> response2 = transferOrderFactory.CreateWarehouseReceiptWithDeviations(mappedDocument);
                results.AddRange(response2);

                // If any deviation response failed, the failures are returned without posting.
                // Otherwise the post response is appended after them.
                if (!response2.Any(m => m.IsSuccessStatusCode == false)) {
                    //finished with handling deviations

                    var postTransferOrder = new BCPostPurchaseOrderAction(currentClientState!);
                    var response3 = postTransferOrder.PostTransferOrder(warehouseReceipts.value.First().id);
                    results.Add(response3);

                }

            } catch (System.Exception e) {
                throw e;
            }
        } else {
            throw new System.Exception("Empty out document");
        }
        return results;
    }

    public List<RestfulResponse> InitiateItemjournalBroker_V2(BCItemJournal item) {
        List<RestfulResponse> responses = new();

        ItemFactory itemFactory = new ItemFactory(currentClientState);
        

        // Exactly one update call is made, so the list always holds one response.
        var response = itemFactory.UpdateItemJournal(item);
        responses.Add(response);

        return responses;
    }

}
