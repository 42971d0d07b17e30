namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// Enum definition for ConsignorAPI shipment temperature, which specifies the temperature requirements for a shipment. 
    /// This is crucial for shipments that require specific temperature conditions during transit, ensuring that the goods are maintained within the required temperature range to prevent spoilage or damage.
    /// </summary>
    public enum ConsignorAPIShipmentTempature : int
    {
        /// <summary>
        /// Zero is Unknown, so an unset temperature is distinguishable from an explicit Normal.
        /// </summary>
        eStUnknown = 0,
        eStNormal = 1,
        eStHeat = 2,
        eStCool = 3,
    }
}
