namespace ValsaTor.Consignment.Models.Enums
{
    /// <summary>
    /// Enum definition for the different types of shipments that can be processed.
    /// This enum helps in identifying the nature of the shipment, which is crucial for processing shipments correctly and ensuring that the appropriate logic is applied based on the shipment type.
    /// </summary>
    public enum ShipmentType
    {
        /// <summary>
        /// Shipment is 0 and the default. Values are implicit, so they depend on declaration order.
        /// </summary>
        Shipment,
        Return,
        Consolidation,
        ConsolidationContent        
    }
}
