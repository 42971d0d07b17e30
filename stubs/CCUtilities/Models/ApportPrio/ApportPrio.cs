// Stand-in for CCUtilities.Models.ApportPrio (company models library): the order facts that the
// Apport rule sets are evaluated on, and the results (buckets) they give.
namespace CCUtilities.Models.ApportPrio
{
    public enum Segment
    {
        B2C,
        B2B,
        B2G,
    }

    /// <summary>
    /// The integer sub segments of the customer table. Their names are not known here, so none is
    /// defined and the callers leave the sub segment unset.
    /// </summary>
    public enum SubSegment
    {
    }

    public class PrioOrder
    {
        public string DeliveryType { get; set; }
        public string DeliverySubType { get; set; }
        public string BCInstance { get; set; }
        public bool DropshipCustomer { get; set; }
        public string CountryCode { get; set; }
        public Segment Segment { get; set; }
        public SubSegment? SubSegment { get; set; }
        public string Municipality { get; set; }
    }

    public class PriorityBucket
    {
        public int Prio { get; set; }
    }

    public class MaxWeightBucket
    {
        public decimal MaxWeight { get; set; }
    }

    public class ApportOrderTypeDefinition
    {
        public string OrderType { get; set; }
    }
}
