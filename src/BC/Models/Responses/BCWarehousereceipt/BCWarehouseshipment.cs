/*
 * Binds warehouse receipts for purchase orders: BCWarehousereceipts wraps a value array of
 * BCWarehousereceipt headers, each listing Warehousereceiptline entries that carry purchase order
 * references, material, batch and the qtyReq, overLimitPct and underLimitPct integers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses.BCWarehousereceipt
{
    [JsonObject("root")]
    public class BCWarehousereceipts
    {
        public string odatacontext { get; set; }
        public List<BCWarehousereceipt> value { get; set; }
    }

    [JsonObject("value")]
    public class BCWarehousereceipt
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        public string receiptNo { get; set; }
        public string purchaseOrderId { get; set; }
        public string orderType { get; set; }
        public string order { get; set; }
        public string supplierOrder { get; set; }
        public string supplier { get; set; }
        public string supplierName { get; set; }
        public string purchaser { get; set; }
        public string deliveryDate { get; set; }

        /// <summary>
        /// Null when the header JSON has no lines key.
        /// </summary>
        public List<Warehousereceiptline> warehouseReceiptLines { get; set; }
    }

    public class Warehousereceiptline
    {
        public string odataetag { get; set; }
        public string warehouseReceiptHeaderNo { get; set; }
        public int orderItem { get; set; }
        public string warehouseReceiptHeaderId { get; set; }
        public string warehouseReceiptLineId { get; set; }
        public string purchaseOrderId { get; set; }
        public string purchaseOrderNo { get; set; }
        public string purchaseOrderLineId { get; set; }
        public string material { get; set; }
        public string batch { get; set; }
        public string supplierMaterial { get; set; }
        public string deliveryDate { get; set; }
        /// <summary>
        /// qtyReq, overLimitPct and underLimitPct are ints, holding whole numbers only, and read as
        /// 0 when absent.
        /// </summary>
        public int qtyReq { get; set; }
        public int overLimitPct { get; set; }
        public int underLimitPct { get; set; }
    }
}
