namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// Enum definition for ConsignorAPI shipment kinds, which specify the type of shipment, such as Normal, Comeback, or Group. 
    /// These shipment kinds help in organizing and managing different types of shipments.
    /// </summary>
    public enum ConsignorAPIShipmentKind : int
    {
        /// <summary>
        /// Zero is reserved for Unknown, so a default-initialized field never reads as Normal.
        /// </summary>
        eSkUnknown = 0,
        eSkNormal = 1,
        eSkComeback = 2,
        eSkGroup = 3,
    }
}
