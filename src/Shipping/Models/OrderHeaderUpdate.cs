using System.Collections.Generic;

namespace ValsaTor.Shipping.Models
{
    /// <summary>
    /// The status, carrier and parcel numbers of one dropship order, written onto the web order
    /// header and its lines.
    /// </summary>
    public class OrderHeaderUpdate
    {
        public int Id { get; set; }
        public string CustomerOrderNumber { get; set; }
        public string BillToCompany { get; set; }
        public string ShippingProduct { get; set; }
        public string Status { get; set; }
        public List<OrderLineUpdate> OrderLines { get; set; }
    }

    public class OrderLineUpdate
    {
        public string ParcelId { get; set; }
        public string ItemNumber { get; set; }
        public string LineStatus { get; set; }
    }
}
