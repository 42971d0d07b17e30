/*
 * Holds one sub shop order as plain data with no parsing or checks: every header value, the order
 * date included, is kept as the text it was read as, and only the line quantity is typed, as an
 * int.
 */
using System.Collections.Generic;

namespace ValsaTor.Order.Models.Inboound
{
    /// <summary>
    /// A sub shop order read from its semicolon-separated file.
    /// </summary>
    public class SubShopOrder
    {
        public string CustomerNumber { get; set; }
        public string YourOrderNo { get; set; }
        public string OrderDate { get; set; }
        public string YourRef { get; set; }
        public string OrderRemark { get; set; }
        public string DeliveryName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Att { get; set; }
        public string DeliveryRemark { get; set; }
        public string mobile { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Starts as an empty list, never null on a new order, so lines can be added straight away.
        /// </summary>
        public List<SubShopOrderLine> OrderLines { get; set; } = new List<SubShopOrderLine>();
    }

    public class SubShopOrderLine
    {
        public string itemnumber { get; set; }
        public int quantity { get; set; }
    }
}
