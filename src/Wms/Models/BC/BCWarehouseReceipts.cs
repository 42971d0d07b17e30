/*
 * Plain models for a warehouse receipts response, each receipt naming its purchase order, supplier
 * and delivery date and holding its lines. With no Json.NET attributes here, each property binds
 * only to a JSON key of the same name, ignoring case.
 */
namespace ValsaTor.Wms.Models.BC
{
    public class BCWarehouseReceipts
    {
        public string odatacontext { get; set; }
        public Value[] value { get; set; }
    }

    public class Value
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
        /// An array rather than a list, and it stays null when the key is missing.
        /// </summary>
        public Warehousereceiptline[] warehouseReceiptLines { get; set; }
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
        /// The required quantity and the over and under limit percentages are whole numbers, unlike
        /// the double quantities in the assembly order models.
        /// </summary>
        public int qtyReq { get; set; }
        public int overLimitPct { get; set; }
        public int underLimitPct { get; set; }
    }
}
