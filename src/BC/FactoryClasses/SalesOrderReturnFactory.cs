/*
 * Reads sales return receipts from the custom warehouse API and completes them from a warehouse
 * shipment document. PatchAndFinalizeReturnOrder looks up the return by order number, PATCHes the
 * quantity to receive on each matching line, and only then posts setStatusToFinished, so the
 * finish runs on the updated quantities. A failed line update or a failed finish throws, and the
 * exception carries the server response.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace ValsaTor.BC.FactoryClasses
{
    public class SalesOrderReturnFactory
    {
        /// <summary>
        /// Only the public constructor sets this; the private one leaves it null.
        /// </summary>
        private BC.BcConnect conn;

        private SalesOrderReturnFactory()
        {
        }

        public SalesOrderReturnFactory(string clientState)
        {
            this.conn = new BcConnect(clientState);
        }
        /// <summary>
        /// Filters returns on the order field and expands their lines; the list may be empty.
        /// </summary>
        public BCWarehouseReceiptSalesReturns LookupReturnOrderFromOrderno(string orderno)
        {
            string selectPath = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})/warehouseReceiptSalesReturns?$expand=warehouseReceiptSalesReturnLines&$filter=order eq '{ODataStringLiteral(orderno)}'";

            var willReturn = JsonConvert.DeserializeObject<BCWarehouseReceiptSalesReturns>(conn.Get(selectPath, new List<string[]>(), "json", new List<string[]>()).Content);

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
        /// Same query as LookupReturnOrderFromOrderno, but it filters on salesEntityOrderNo.
        /// </summary>
        public BCWarehouseReceiptSalesReturns LookupReturnOrderFromSalesEntityOrderno(string orderno)
        {
            string selectPath = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})/warehouseReceiptSalesReturns?$expand=warehouseReceiptSalesReturnLines&$filter=salesEntityOrderNo eq '{ODataStringLiteral(orderno)}'";

            var willReturn = JsonConvert.DeserializeObject<BCWarehouseReceiptSalesReturns>(conn.Get(selectPath, new List<string[]>(), "json", new List<string[]>()).Content);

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
        /// Only the first return found is updated and finished.
        /// </summary>
        public RestfulResponse PatchAndFinalizeReturnOrder(BCWarehouseShipment whsDoc)
        {
            int lineChanges = 0;
            BCWarehouseReceiptSalesReturns salesreturn = this.LookupReturnOrderFromOrderno(whsDoc.orderNo);
            foreach (var line in whsDoc.warehouseShipmentLines)
            {
                // A shipment line matches when material is equal and its warehouseShipmentLineNo
                // equals the return line's warehouseReceiptLineNo. Lines with no match are skipped
                // and not counted.
                WarehouseReceiptSalesReturnLine item = salesreturn.value[0].warehouseReceiptSalesReturnLines.Where(x => x.material == line.material
                                                                                                                        && line.warehouseShipmentLineNo == x.warehouseReceiptLineNo).FirstOrDefault();
                if (item != null)
                {
                    string path = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})/warehouseReceiptSalesReturnLines({item.id})";

                    // Example: qtyConf 3 sends {"qtyToReceive":3} to that return line.
                    var anonymousType = new
                    {
                        qtyToReceive = line.qtyConf
                    };

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(anonymousType), Encoding.UTF8, "application/json");
                    // A failed PATCH aborts before the receipt is finished, so lineChanges counts
                    // successful updates.
                    RestfulResponse patchResponse = this.conn.Patch(path, new List<string[]>(), "json", content, new List<string[]>(), true, includeIfMatch: true);
                    if (!patchResponse.IsSuccessStatusCode)
                    {
                        throw new OrderLinesNotPostedException("Return Order " + salesreturn.value[0].order + " line " + item.warehouseReceiptLineNo + " could not be updated: " + patchResponse.Content, patchResponse);
                    }
                    ++lineChanges;
                }
            }

            string postDataComplete = $"/api/pritelin/warehouse/v1.0/companies({this.conn.GetCompanyGuid()})/warehouseReceiptSalesReturns({salesreturn.value[0].id})/Microsoft.NAV.setStatusToFinished";

            // The finish action takes no body, so content is null. It runs after every matched
            // line has been PATCHed.
            RestfulResponse response = this.conn.Post(postDataComplete, new List<string[]>(), "json", null, new List<string[]>());

            if (response.IsSuccessStatusCode)
            {
                // Example: if 2 shipment lines matched and the return has 4 lines, the message
                // reports 2 lines of 4. The total counts return lines, not shipment lines.
                response.BrokerMessage = $"Order {salesreturn.value[0].order} was posted, and {lineChanges} lines of {salesreturn.value[0].warehouseReceiptSalesReturnLines.Count} were upodated";
                Logging.GetInstance().LogInformation($"Order {salesreturn.value[0].order} Post action: {response.HttpStatusCode} | {response.HttpStatusMessage}", salesreturn.value[0].order);
            }
            else
            {
                // The message is set on the same response object that is passed to the exception
                // below.
                response.BrokerMessage = $"Order {salesreturn.value[0].order} was NOT posted.  and {lineChanges} lines of {salesreturn.value[0].warehouseReceiptSalesReturnLines.Count} were upodated. Post action: {response.HttpStatusCode} | {response.HttpStatusMessage}";
                    throw new OrderNotPostedException("Return Order " + salesreturn.value[0].order + " could not be posted: " + response.Content, response);
            }

            return response;
        }

        /// <summary>
        /// Quotes are doubled, then the value is percent-encoded. Example: "R'1" becomes "R''1"
        /// before encoding. Null or empty input gives "".
        /// </summary>
        private static string ODataStringLiteral(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return Uri.EscapeDataString(value.Replace("'", "''"));
        }
    }
}
