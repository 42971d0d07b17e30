/*
 * Reads transfer warehouse receipts from the pritelin warehouse API and writes received quantities
 * and deviations back to them. The two create methods first look up the receipt by order number.
 * They then map each incoming line to a receipt line by material and order item and send either a
 * PATCH of qtyReq or a POST to postDeviation for it. Lookups return the deserialized body. Writes
 * return the connection's RestfulResponse objects, some carrying the order number in KeyValue and
 * the receipt id in Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    public class TransferOrderFactory
    {
        private BcConnect conn;
        private TransferOrderFactory()
        {
        }
        public TransferOrderFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }

        public BCWarehouseTOReceipt LookupWarehouseTOReceiptFromID(string ID)
        {
            // Expands the receipt lines, each line's comment lines and the header's comment lines
            // in one request.
            String request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferWarehouseReceipts({ID})" +
                $"?$expand=warehouseReceiptLinesTra($expand=transferCommentLines),transferCommentLines";

            RestfulResponse result = conn.Get(request);
            BCWarehouseTOReceipt WarehouseTransferOrder = null;

            WarehouseTransferOrder = JsonConvert.DeserializeObject<BCWarehouseTOReceipt>(result.Content); ;
            if (WarehouseTransferOrder != null)
            {
                return WarehouseTransferOrder;
            }
            return null;
        }

        public BCWarehouseTOReceipt LookupWarehouseReciptFromResourceString(String resource)
        {
            // resource is requested verbatim, so it has to be a path or URL the connection accepts
            // as it stands.
            String request = resource;

            RestfulResponse result = conn.Get(request);
            BCWarehouseTOReceipt WarehouseTransferOrder = null;

            WarehouseTransferOrder = JsonConvert.DeserializeObject<BCWarehouseTOReceipt>(result.Content); ;
            if (WarehouseTransferOrder != null)
            {
                return WarehouseTransferOrder;
            }
            return null;
        }

        public BCTransferWarehouseReceipts LookupWarehouseTOReceiptFromOrderno(string orderno)
        {
            // Filters by order number and expands the lines; both create methods use this result
            // to find receipt and line ids.
            String request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferWarehouseReceipts?$filter=order eq '{orderno}'" +
                $"&$expand=warehouseReceiptLinesTra";

            RestfulResponse result = conn.Get(request);
            BCTransferWarehouseReceipts WarehouseTransferOrder = null;

            WarehouseTransferOrder = JsonConvert.DeserializeObject<BCTransferWarehouseReceipts>(result.Content); ;
            if (WarehouseTransferOrder != null)
            {
                return WarehouseTransferOrder;
            }
            return null;
        }

        public BCTransferWarehouseReceipts LookupWarehouseTOReceiptFromPurchaseOrderno(string purchaseOrderno)
        {
            // Works like the order number lookup, keyed on purchaseOrderNo instead.
            String request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferWarehouseReceipts?$filter=purchaseOrderNo eq '{purchaseOrderno}'" +
      $"&$expand=warehouseReceiptLinesTra";

            RestfulResponse result = conn.Get(request);
            BCTransferWarehouseReceipts WarehouseTransferOrder = null;

            WarehouseTransferOrder = JsonConvert.DeserializeObject<BCTransferWarehouseReceipts>(result.Content); ;
            if (WarehouseTransferOrder != null)
            {
                return WarehouseTransferOrder;
            }
            return null;
        }

        public RestfulResponse CreateWarehouseReceipt(BCWarehouseTOReceipt root)
        {
            RestfulResponse returnResponse = new RestfulResponse();
            BCTransferWarehouseReceipts lookup = LookupWarehouseTOReceiptFromOrderno(root.order);
            returnResponse.KeyValue = root.order;

            // A null lookup result makes this check throw; an empty result throws an Exception
            // naming the order and the company GUID.
            if (lookup.value.Count == 0)
            {
                throw new System.Exception("Transfer order number " + root.order + " not found in company " + conn.GetCompanyGuid());
            }
            // When several receipts match, the first one is used.
            var id = lookup.value[0].id;

            foreach (var line in root.warehouseReceiptLinesTra)
            {
                string itemnumber = line.material;
                // Material has to match exactly, case included, along with orderItem; First throws
                // InvalidOperationException when no receipt line matches, which also stops the
                // remaining lines.
                var warehouseReceiptLineId = lookup.value[0].warehouseReceiptLinesTra.Where(x => x.material == itemnumber && x.orderItem == line.orderItem).First().warehouseReceiptLineId;
                String request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferReceipt({id})" +
                    $"/whTransferReceiptLineLines({warehouseReceiptLineId})";

                dynamic patch = new
                {
                    qtyReq = line.qtyReq
                };


                var body = new StringContent(
                JsonConvert.SerializeObject(patch),
                Encoding.UTF8,
                "application/json"
                );

                // Each PATCH result replaces returnResponse, so the caller gets the last line's
                // response; the KeyValue set above survives only when the request has no lines.
                returnResponse = conn.Patch(request, new List<string[]>(), "json", body, new List<string[]>(), true, true, 1);
            }


            // Guid is the receipt id, set on whichever response is returned.
            returnResponse.Guid = id;
            return returnResponse;
        }



        /// <summary>
        /// Returns one response per request sent, in send order: for each CWH line a PATCH response
        /// and possibly a deviation response, and for every other line one deviation response.
        /// </summary>
        public List<RestfulResponse> CreateWarehouseReceiptWithDeviations(BCWarehouseTOReceipt root)
        {
            List<RestfulResponse> returnResponses = new List<RestfulResponse>();
            BCTransferWarehouseReceipts lookup = LookupWarehouseTOReceiptFromOrderno(root.order);
            if (lookup.value.Count == 0)
            {
                throw new System.Exception("Transfer order number " + root.order + " not found in company " + conn.GetCompanyGuid());
            }
            var id = lookup.value[0].id;
            foreach (var line in root.warehouseReceiptLinesTra)
            {

                string itemnumber = line.material;

                // Only lines with return reason code "CWH" adjust the received quantity; all
                // others are posted directly as deviations.
                if (line.returnReasonCode == "CWH")
                {
                    WarehouseReceiptLinesTra theLine;
                    try
                    {
                        // Material is compared ignoring case. If no receipt line also matches
                        // orderItem, First throws and the catch falls back to the first receipt
                        // line with that material, which throws in turn if there is none.
                        theLine = lookup.value[0].warehouseReceiptLinesTra.Where(x => x.material.ToLower() == itemnumber.ToLower() && x.orderItem == line.orderItem).First();
                    }
                    catch (Exception e)
                    {
                        theLine = lookup.value[0].warehouseReceiptLinesTra.Where(x => x.material.ToLower() == itemnumber.ToLower()).First();
                    }
                    var warehouseReceiptLineId = theLine.warehouseReceiptLineId;
                    // Quantities from every incoming line that resolves to this same receipt line
                    // are summed, so split lines add up.
                    var receiptLines = lookup.value[0].warehouseReceiptLinesTra;
                    // This repeats the resolution used for theLine and does not look at
                    // returnReasonCode, so an incoming non-CWH line of the same material that
                    // resolves to this receipt line is summed too.
                    var sameLines = root.warehouseReceiptLinesTra.Where(x => x.material.ToLower() == itemnumber.ToLower()
                        && (receiptLines.FirstOrDefault(r => r.material.ToLower() == itemnumber.ToLower() && r.orderItem == x.orderItem)
                            ?? receiptLines.First(r => r.material.ToLower() == itemnumber.ToLower())) == theLine).ToList();
                    // Example: incoming lines of 6 and 7 that resolve to a receipt line expecting
                    // 10 sum to 13, which is capped to 10 below.
                    var sumQty = sameLines.Sum(x => x.qtyReq);
                    double ammendedQty = sumQty;
                    if (sumQty > theLine.qtyReq)
                    {
                        ammendedQty = theLine.qtyReq;
                    }
                    String request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferReceipt({id})" +
                        $"/whTransferReceiptLineLines({warehouseReceiptLineId})";

                    // Every CWH line of a group sends the same capped quantity, so a group of n
                    // lines sends n identical PATCHes to one receipt line.
                    dynamic patch = new
                    {
                        qtyReq = ammendedQty
                    };


                    var body = new StringContent(
                    JsonConvert.SerializeObject(patch),
                    Encoding.UTF8,
                    "application/json"
                    );
                    var response = conn.Patch(request, new List<string[]>(), "json", body, new List<string[]>(), true, true, 1);

                    returnResponses.Add(response);
                    // The summed quantity is compared with the expected one, once, on the last
                    // line of the group. Example: 12 against 10 posts a deviation of 2 with an
                    // empty reason code. The 6 and 7 above post 3.
                    if (sumQty > theLine.qtyReq && sameLines.Last() == line)
                    {
                        // The deviation is posted against the same receipt line id and carries
                        // only the excess.
                        request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferDeviation({warehouseReceiptLineId})/Microsoft.NAV.postDeviation";
                        var deviationBody = new StringContent(
                        JsonConvert.SerializeObject(new
                        {
                            qty = (sumQty - theLine.qtyReq),
                            returnReasonCode = "",
                            postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                            employeeNumber = root.warehouseEmployee
                        }),
                        Encoding.UTF8,
                        "application/json"
                        );

                        var response3 = conn.Post(request, new List<string[]>(), "json", deviationBody, new List<string[]>());
                        // The deviation response carries the order number but, unlike the
                        // responses of the non-CWH branch, no receipt id.
                        response3.KeyValue = root.order;
                        returnResponses.Add(response3);
                    }
                }
                else
                {
                    WarehouseReceiptLinesTra theLine;
                    // There is no fallback here: a line whose material and orderItem match nothing
                    // throws InvalidOperationException out of the method, and the responses
                    // gathered so far are not returned.
                    theLine = lookup.value[0].warehouseReceiptLinesTra.Where(x => x.material.ToLower() == itemnumber.ToLower() && x.orderItem == line.orderItem).First();

                    var warehouseReceiptLineId = theLine.warehouseReceiptLineId;
                    // The whole incoming quantity is posted as a deviation with the line's own
                    // reason code, and qtyReq is not patched.
                    String request = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/transferDeviation({warehouseReceiptLineId})/Microsoft.NAV.postDeviation";
                    var deviationBody = new StringContent(
                    JsonConvert.SerializeObject(new
                    {
                        qty = line.qtyReq,
                        returnReasonCode = line.returnReasonCode,
                        postingDate = DateTime.Now.ToString("yyyy-MM-dd"),
                        employeeNumber = root.warehouseEmployee
                    }),
                    Encoding.UTF8,
                    "application/json"
                    );

                    var response = conn.Post(request, new List<string[]>(), "json", deviationBody, new List<string[]>());
                    response.KeyValue = root.order;
                    response.Guid = id;
                    returnResponses.Add(response);
                }





            }

            return returnResponses;
        }
    }
}
