/*
 * Holds one consolidation within a shipment: a reference, an optional database identity, a link to
 * its parent shipment and the boxes packed into it.
 */
namespace ValsaTor.Consignment
{
    public class Consolidation
    {
        /// <summary>
        /// Json.NET uses this constructor, so deserialized input carries only reference and boxes,
        /// with IDs left null and dates at default, which is all CreateConsolidationShipment reads
        /// before the database assigns IDs.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public Consolidation(string reference, List<ConsolidationBox> boxes)
        {
            Reference = reference;
            Boxes = boxes;
        }

        public Consolidation(int id, int consolidationShipmentId, string reference, string sscc, string? bookingNumber, string? parcelNumber, DateTime createdDate, DateTime modifiedDate, List<ConsolidationBox> boxes)
        {
            ID = id;
            ConsolidationShipmentID = consolidationShipmentId;
            Reference = reference;
            SSCC = sscc;
            ParcelNumber = parcelNumber;
            CreatedDate = createdDate;
            ModifiedDate = modifiedDate;
            Boxes = boxes;
        }
        
        
        public int? ID { get; set; }
        public int? ConsolidationShipmentID { get; set; }
        public string Reference { get; set; }
        public string SSCC { get; set; }
        public string? ParcelNumber { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public List<ConsolidationBox> Boxes { get; set; }
    }
}
