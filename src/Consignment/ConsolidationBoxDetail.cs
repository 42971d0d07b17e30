/*
 * Records one item line in a box: item number, description, quantity and weight, with database
 * identity and timestamps.
 */
namespace ValsaTor.Consignment
{
    public class ConsolidationBoxDetail
    {
        /// <summary>
        /// Unlike the other consolidation types, ID and ConsolidationBoxID here are non-nullable,
        /// so a detail built from JSON through this constructor reports 0 for both rather than
        /// null. CreateConsolidationShipment ignores them and supplies the parent box ID itself.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConsolidationBoxDetail(string itemnumber, string description, decimal quantity, decimal weight)
        {
            Itemnumber = itemnumber;
            Description = description;
            Quantity = quantity;
            Weight = weight;
        }

        public ConsolidationBoxDetail(int id, int consolidationBoxId, string itemnumber, string description, decimal quantity, decimal weight, DateTime createdDate, DateTime modifiedDate)
        {
            ID = id;
            ConsolidationBoxID = consolidationBoxId;
            Itemnumber = itemnumber;
            Description = description;
            Quantity = quantity;
            Weight = weight;
            CreatedDate = createdDate;
            ModifiedDate = modifiedDate;
        }

        public int ID { get; set; }
        public int ConsolidationBoxID { get; set; }
        public string Itemnumber { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal Weight { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
