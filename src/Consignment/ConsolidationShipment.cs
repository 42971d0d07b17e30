/*
 * Top level of the consolidation tree: a shipment reference with its consolidations. It also holds
 * the consignor-side IDs, booking and parcel numbers and processing flag that
 * UpdateConsolidationShipmentRecord writes back.
 */
namespace ValsaTor.Consignment
{
    public class ConsolidationShipment
    {
        /// <summary>
        /// Deserialized input goes through this constructor, which leaves every ID and consignor
        /// field null, IsProcessed false and both dates at DateTime.MinValue.
        /// CreateConsolidationShipment reads only Reference and the nested consolidations from it.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConsolidationShipment(string reference, List<Consolidation> consolidations)
        {
            Reference = reference;
            Consolidations = consolidations;
        }

        public ConsolidationShipment(int id, string reference, int? consignorShipmentID, int? consignorActorID, int? consignorCarrierCSID, int? consignorSubCarrierCSID, int? consignorStackCSID, int? consignorProductCSID, string bookingNumber, string parcelNumber, bool isProcessed, DateTime createdDate, DateTime modifiedDate, List<Consolidation> consolidations)
        {
            ID = id;
            Reference = reference;
            ConsignorShipmentID = consignorShipmentID;
            ConsignorActorID = consignorActorID;
            ConsignorCarrierCSID = consignorCarrierCSID;
            ConsignorSubCarrierCSID = consignorSubCarrierCSID;
            ConsignorStackCSID = consignorStackCSID;
            ConsignorProductCSID = consignorProductCSID;
            BookingNumber = bookingNumber;
            ParcelNumber = parcelNumber;
            IsProcessed = isProcessed;
            CreatedDate = createdDate;
            ModifiedDate = modifiedDate;
            Consolidations = consolidations;
        }
        
        public int? ID { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// These nullable consignor fields become DBNull when UpdateConsolidationShipmentRecord
        /// writes them, so a null here sets the column to SQL NULL.
        /// </summary>
        public int? ConsignorShipmentID { get; set; }
        public int? ConsignorActorID { get; set; }
        public int? ConsignorCarrierCSID { get; set; }
        public int? ConsignorSubCarrierCSID { get; set; }
        public int? ConsignorStackCSID { get; set; }
        public int? ConsignorProductCSID { get; set; }
        public string? BookingNumber { get; set; }
        public string? ParcelNumber { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public List<Consolidation> Consolidations { get; set; }
    }
}
