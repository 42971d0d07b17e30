/*
 * Triggers the postApportReceipt bound action through BcConnect and returns the response as is.
 * The two methods differ only in the entity set they address: receipts for purchase receipts and
 * transferReceipt for transfer orders.
 */
using ValsaTor.Helpers;
using System;
using System.Collections.Generic;

namespace ValsaTor.BC.BoundActions
{
    public class BCPostPurchaseOrderAction
    {
        private BcConnect conn;
        private BCPostPurchaseOrderAction()
        {
        }
        public BCPostPurchaseOrderAction(String clientState)
        {
            this.conn = new BcConnect(clientState);
        }

        public RestfulResponse PostPurchaseOrder(String warehouseReceiptId)
        {
            String requestString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/receipts(" + warehouseReceiptId + ")/Microsoft.NAV.postApportReceipt";

            var res = conn.Post(requestString, new List<String[]>(), "json", null, new List<String[]>(), true, 1);
            return res;
        }

        public RestfulResponse PostTransferOrder(String transferOrderId)
        {
            // Same action as PostPurchaseOrder, so the id must belong to the transferReceipt set.
            String requestString = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() + ")/transferReceipt(" + transferOrderId + ")/Microsoft.NAV.postApportReceipt";

            var res = conn.Post(requestString, new List<String[]>(), "json", null, new List<String[]>(), true, 1);
            return res;
        }
    }

}
