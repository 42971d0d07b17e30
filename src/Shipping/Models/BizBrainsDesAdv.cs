namespace ValsaTor.Shipping.Models
{
    /// <summary>
    /// A despatch advice for the BizBrains EDI service, as BizBrainsDesadvMapper fills it.
    /// </summary>
    public class BizBrainsDesAdv
    {
        public Header Header { get; set; }
    }

    public class Header
    {
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Formatted as yyyy-MM-dd.
        /// </summary>
        public string DeliveryDate { get; set; }
        public References References { get; set; }
        public Buyer Buyer { get; set; }
    }

    public class References
    {
        public string BuyerOrderNumber { get; set; }
        public string SupplierOrderNumber { get; set; }
    }

    public class Buyer
    {
        public string Gln { get; set; }
        public string AccountNumber { get; set; }
    }
}
