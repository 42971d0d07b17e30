/*
 * Maps warehouse receipts for transfer orders from JSON: BCTransferWarehouseReceipts wraps the
 * value array of BCWarehouseTOReceipt headers, and each header has its own comment lines plus a
 * list of receipt lines, which carry further comment lines. TransferCommentLine is used at both
 * levels and carries documentNo and documentLineNo alongside its own lineNo.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    public class BCTransferWarehouseReceipts
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        /// <summary>
        /// No initializer, so value is null when the key is missing.
        /// </summary>
        public List<BCWarehouseTOReceipt> value { get; set; }
    }

    [JsonObject("value")]
    public class BCWarehouseTOReceipt
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string receiptNo { get; set; }
        public string transferOrderId { get; set; }
        public string order { get; set; }
        public string deliveryDate { get; set; }
        public string whseHandlingDeadline { get; set; }
        public string purchaseOrderNo { get; set; }
        public string vendorNo { get; set; }
        public string vendorName { get; set; }
        public string warehouseEmployee { get; set; }
        public List<TransferCommentLine> transferCommentLines { get; set; }
        public List<WarehouseReceiptLinesTra> warehouseReceiptLinesTra { get; set; }
    }

    public class WarehouseReceiptLinesTra
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        /// <summary>
        /// The line has no id property; warehouseReceiptLineId marks the line, and
        /// warehouseReceiptHeaderId with warehouseReceiptHeaderNo points to its header.
        /// </summary>
        public string warehouseReceiptHeaderNo { get; set; }
        public int orderItem { get; set; }
        public string warehouseReceiptHeaderId { get; set; }
        public string warehouseReceiptLineId { get; set; }
        public string material { get; set; }
        public string batch { get; set; }
        public string deliveryDate { get; set; }
        /// <summary>
        /// qtyReq is a double, so fractional quantities bind as sent, and a missing value reads as
        /// 0.
        /// </summary>
        public double qtyReq { get; set; }
        public string returnReasonCode { get; set; }
        public List<TransferCommentLine> transferCommentLines { get; set; }
    }

    public class TransferCommentLine
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string documentNo { get; set; }
        public int lineNo { get; set; }
        public int documentLineNo { get; set; }
        public string code { get; set; }
        public string date { get; set; }
        public string comment { get; set; }
    }

}
