/*
 * Describes one box in a consolidation, carrying the item lines packed into it and the order
 * numbers it covers.
 */
namespace ValsaTor.Consignment
{
    public class ConsolidationBox
    {
        /// <summary>
        /// Json.NET builds boxes through this constructor from box number, details and order
        /// numbers alone. ID, ConsolidationID and both dates stay null; row IDs are assigned only
        /// when CreateConsolidationShipment inserts the box.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConsolidationBox(string boxNumber, List<ConsolidationBoxDetail> details, List<ConsolidationBoxOrdernumber> ordernumbers)
        {
            BoxNumber = boxNumber;
            Details = details;
            Ordernumbers = ordernumbers;
        }

        public ConsolidationBox(int id, int consolidationId, string boxNumber, DateTime createdDate, DateTime modifiedDate, List<ConsolidationBoxDetail> boxDetails, List<ConsolidationBoxOrdernumber> ordernumbers)
        {
            ID = id;
            ConsolidationID = consolidationId;
            BoxNumber = boxNumber;
            CreatedDate = createdDate;
            ModifiedDate = modifiedDate;
            Details = boxDetails;
            Ordernumbers = ordernumbers;
        }
        
        public int? ID { get; set; }
        public int? ConsolidationID { get; set; }
        public string BoxNumber { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public List<ConsolidationBoxDetail> Details { get; set; }
        public List<ConsolidationBoxOrdernumber> Ordernumbers { get; set; }
    }
}
