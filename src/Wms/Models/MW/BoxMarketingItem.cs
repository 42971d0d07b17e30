/*
 * Plain data holder with no serialization attributes. It links an item and quantity to a campaign
 * and rule, a selection type and value, and a customer, country and client state.
 */
namespace ValsaTor.Wms.Models.MW
{
    public class BoxMarketingItem
    {
        public string Itemnumber { get; set; }
        public string Description { get; set; }
        public double Qty { get; set; }
        public int CampaignId { get; set; }
        public int RuleId { get; set; }
        public string SelectionType { get; set; }
        public string Selection { get; set; }
        public string CustomerNumber { get; set; }
        public string CountryCode { get; set; }
        public string ClientState { get; set; }
    }
}
