namespace ValsaTor.BC.Models.Requests
{
    /// <summary>
    /// A purchase order as it is posted to the ERP's standard purchaseOrders API.
    /// </summary>
    public class BCPurchaseOrder
    {
        public string number { get; set; }
        public string vendorNumber { get; set; }
    }
}
