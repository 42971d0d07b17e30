/*
 * Reads and updates warehouse receipts and purchase orders, sending every request on one BcConnect
 * built from the client state. Receipt lookups query the custom warehouse API by order, receipt
 * number, id or raw path, with lines expanded; purchase-order calls use the /api/v2.0 endpoints.
 * CreateWarehouseReceipt links the two: it finds the receipt for a purchase order, then PATCHes
 * each matching receipt line, with an If-Match header, using the quantity, state and completion
 * flag from the incoming document.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using ValsaTor.BC.Models.Responses.BCWarehousereceipt;

namespace ValsaTor.BC.FactoryClasses
{
    public class PurchaseOrderFactory
    {
        /// <summary>
        /// Only the public constructor sets this; the private one leaves it null.
        /// </summary>
        private BC.BcConnect conn;

        private PurchaseOrderFactory()
        {
        }

        public PurchaseOrderFactory(string clientState)
        {
            this.conn = new BcConnect(clientState);
        }

        /// <summary>
        /// Only the first receipt found is used. Each incoming line must match a receipt line; when
        /// one doesn't, the lines before it have already been PATCHed.
        /// </summary>
        public RestfulResponse CreateWarehouseReceipt(BCPurchaseReciept root)
        {
            RestfulResponse restfulResponse = new RestfulResponse();

            // find warehouse receipt by, ponumber
            BCWarehousereceipts receipt = LookupWarehouseReceiptFromPurchaseOrderNo(root.order);
            // Set before the not-found check; if that check throws, this response is discarded.
            restfulResponse.KeyValue = root.order;

            if (receipt.value.Count == 0) throw new Exception("Order number " + root.order + " not found in company " + conn.GetCompanyGuid());

            // get receiptid

            String receiptd = receipt.value[0].id;
            // patch files according to apport document
            foreach (Receiptline line in root.receiptLines)
            {
                string itemnumber = line.material;
                // A line matches when both material and orderItem are equal. Example: M1 with
                // orderItem 20 takes the warehouseReceiptLineId of the receipt line M1/20. First
                // throws InvalidOperationException when nothing matches.
                string changeLineID = receipt.value[0].warehouseReceiptLines.Where(x => x.material == itemnumber && x.orderItem == line.orderItem).First().warehouseReceiptLineId;

                String path = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})/receipts({receiptd})/receiptLines({changeLineID})";

                var anonymousType = new
                {
                    registeredQty = line.qtyConf,
                    registeredState = line.state,
                    registeredLineComplete = line.lineComplete
                }; 
              
                HttpContent content = new StringContent(JsonConvert.SerializeObject(anonymousType), Encoding.UTF8, "application/json");
                
                // Each pass replaces restfulResponse, so only the last line's PATCH result reaches
                // the caller.
                restfulResponse = this.conn.Patch(path, new List<string[]>(), "json", content,
                new List<string[]>(), true, includeIfMatch: true);
            }
            // Guid carries the receipt id. With no incoming lines, the caller gets the initial
            // response with only KeyValue and Guid set.
            restfulResponse.Guid = receiptd;
            return restfulResponse;
        }


        /// <summary>
        /// Returns the whole filtered list, which may be empty; it builds the same query as
        /// LookupWarehouseReceiptFromPurchaseOrderNo.
        /// </summary>
        public BCWarehousereceipts LookupWarehouseReceiptFromOrderNo(string orderno)
        {
            string path = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})"
                          + $"/warehouseReceipts/?$filter=order eq '{ODataStringLiteral(orderno)}'&$expand=warehouseReceiptLines";

            var willReturn = JsonConvert.DeserializeObject<BCWarehousereceipts>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if (willReturn != null)
            {
                return willReturn;                
            }            
            else
            {
                return null;
            }
        }
        /// <summary>
        /// The argument is matched against receiptNo, not order.
        /// </summary>
        public BCWarehousereceipts LookupWarehouseReceiptFromReceiptNo(string orderno)
        {
            string path = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})"
                          + $"/warehouseReceipts/?$filter=receiptNo eq '{ODataStringLiteral(orderno)}'&$expand=warehouseReceiptLines";

            var willReturn = JsonConvert.DeserializeObject<BCWarehousereceipts>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if (willReturn != null)
            {
                return willReturn;
            }
            else
            {
                return null;
            }
        }
        public BCWarehousereceipts LookupWarehouseReceiptFromPurchaseOrderNo(string orderno)
        {
            string path = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})"
                          + $"/warehouseReceipts/?$filter=order eq '{ODataStringLiteral(orderno)}'&$expand=warehouseReceiptLines";

            var willReturn = JsonConvert.DeserializeObject<BCWarehousereceipts>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if (willReturn != null)
            {
                return willReturn;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// ID is put into the entity key unescaped, and the single receipt comes back with its
        /// lines expanded.
        /// </summary>
        public BCWarehousereceipt LookupWarehouseReceiptFromID(string ID)
        {
            string path = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})"
                          + $"/warehouseReceipts({ID})?$expand=warehouseReceiptLines";

            var willReturn = JsonConvert.DeserializeObject<BCWarehousereceipt>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if (willReturn != null)
            {
                return willReturn;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// resource is used as the complete request path, so it must already carry any query
        /// options it needs.
        /// </summary>
        public BCWarehousereceipt LookupWarehouseReciptFromResourceString(string resource)
        {
            string path = $"{resource}";

            var willReturn = JsonConvert.DeserializeObject<BCWarehousereceipt>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if (willReturn != null)
            {
                return willReturn;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the first order whose number matches, with its lines, or null when none match or
        /// the body deserializes to null.
        /// </summary>
        public BCPurchaseOrder LookupPurchaseOrderFromNumber(string number)
        {
            string path = $"/api/v2.0/companies({this.conn.GetCompanyGuid()})/purchaseOrders?$expand=purchaseOrderLines&$filter=number eq '{ODataStringLiteral(number)}'";

            var willReturn = JsonConvert.DeserializeObject<BCPurchaseOrders>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if(willReturn != null && willReturn.value.Count > 0)
            {
                return willReturn.value[0];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Serializes the request model as the JSON body and returns the POST response without
        /// inspecting it.
        /// </summary>
        public RestfulResponse CreatePurchaseOrder(Models.Requests.BCPurchaseOrder purchaseOrder)
        {
            RestfulResponse response = new RestfulResponse();

            HttpContent content = new StringContent(JsonConvert.SerializeObject(purchaseOrder), Encoding.UTF8, "application/json");

            string path = $"/api/v2.0/companies({this.conn.GetCompanyGuid()})/purchaseOrders";
            response = this.conn.Post(path, new List<string[]>(), "json", content, new List<string[]>());
            return response;
        }
        /// <summary>
        /// Expands lines on every order; the result holds what one GET response returned.
        /// </summary>
        public BCPurchaseOrders GetAllPurchaseOrders()
        {
            string path = $"/api/v2.0/companies({this.conn.GetCompanyGuid()})/purchaseOrders?$expand=purchaseOrderLines";
            var willReturn = JsonConvert.DeserializeObject<BCPurchaseOrders>(conn.Get(path, new List<string[]>(), "json", new List<string[]>()).Content);

            if (willReturn != null)
            {
                return willReturn;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Quotes are doubled for the OData literal, then the value is percent-encoded. Example:
        /// "PO'7" becomes "PO''7" before encoding. Null or empty input gives "".
        /// </summary>
        private static string ODataStringLiteral(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return Uri.EscapeDataString(value.Replace("'", "''"));
        }
    }
}
