using System;

namespace ValsaTor.Wms.Models.Apport
{
    /// <summary>
    /// A purchase order receipt from the warehouse, as it is posted to the ERP's receipt lines.
    /// </summary>
    public class BCPurchaseReciept
    {
        public string order { get; set; }
        public DateTime created { get; set; }
        public string deliveryNote { get; set; }
        public int state { get; set; }
        public Receiptline[] receiptLines { get; set; }
    }

    public class Receiptline
    {
        public string material { get; set; }
        public int orderItem { get; set; }
        public double qtyConf { get; set; }
        public int state { get; set; }
        public bool lineComplete { get; set; }
        public string batch { get; set; }
        public string serial { get; set; }
        public string warehouseTo { get; set; }
    }
}
