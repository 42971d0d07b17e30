/*
 * Posts cancel and reject-cancellation bound actions for warehouse shipments and receipts. Each
 * method builds a URL under the company id from the shared BcConnect and posts it with empty
 * parameter lists. The RestfulResponse is returned unchanged, so callers must check it for failure
 * themselves.
 */
using ValsaTor.Helpers;
using System;
using System.Collections.Generic;

namespace ValsaTor.BC.BoundActions
{
    public class BCCancelOrderAction
    {
        private BcConnect conn;
        /// <summary>
        /// Private, so every instance is built with a client state and conn is set.
        /// </summary>
        private BCCancelOrderAction()
        {
        }
        public BCCancelOrderAction(String clientState)
        {
            this.conn = new BcConnect(clientState);
        }
        public RestfulResponse HandleCancelOrderResponse(String warehouseShipmentId)
        {
            // The id is pasted into the key segment unquoted, so "abc" gives
            // warehouseShipmentUpdates(abc); it must already be in the form the service expects.
            String requestString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/warehouseShipmentUpdates(" + warehouseShipmentId + ")/Microsoft.NAV.setStatusToCancelled";

            var res = conn.Post(requestString, new List<String[]>(), "json", null, new List<String[]>(), true, 1);
            return res;
        }

        /// <summary>
        /// This targets warehouseReceiptUpdates, so the id is a receipt id.
        /// </summary>
        public RestfulResponse HandleCancelReturnOrderResponse(String warehouseReceiptId)
        {
            String requestString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/warehouseReceiptUpdates(" + warehouseReceiptId + ")/Microsoft.NAV.setStatusToCancelled";

            var res = conn.Post(requestString, new List<String[]>(), "json", null, new List<String[]>(), true, 1);
            return res;
        }

        public RestfulResponse HandleCancelReturnOrderRejectResponse(String warehouseReceiptId)
        {
            String requestString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/warehouseReceiptUpdates(" + warehouseReceiptId + ")/Microsoft.NAV.rejectCancellation";

            var res = conn.Post(requestString, new List<String[]>(), "json", null, new List<String[]>(), true, 1);
            return res;
        }

        public RestfulResponse HanldeCancelOrderRejectResponse(String warehouseShipmentId)
        {
            // Rejection addresses the warehouseShipmentCancels set, not warehouseShipmentUpdates
            // as HandleCancelOrderResponse does.
            String requestString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/warehouseShipmentCancels(" + warehouseShipmentId + ")/Microsoft.NAV.rejectCancellation";

            var res = conn.Post(requestString, new List<String[]>(), "json", null, new List<String[]>(), true, 1);
            return res;
        }

    }

}
