using System.Collections.Generic;

namespace ValsaTor.Wms.Models.BC
{
    /// <summary>
    /// An ERP purchase order with its lines.
    /// </summary>
    public class PurchaseOrder
    {
        public string number { get; set; }
        public List<PurchaseOrderLine> purchaseOrderLines { get; set; }
    }
}
