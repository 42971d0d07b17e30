namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// Enum definition for ConsignorAPI shipment message kinds, which specify the type of message associated with a shipment, such as messages for delivery drivers, carriers, or receivers. 
    /// These message kinds help in organizing and retrieving relevant messages for different parties involved in the shipment process.
    /// </summary>
    public enum ConsignorAPIShipmentMessageKind : int
    {
        /// <summary>
        /// Each message kind names its recipient. 0 is Unknown, which is also the default value of
        /// an uninitialized field.
        /// </summary>
        eSmkUnknown = 0,
        eSmkDriver = 1,
        eSmkCarrier = 2,
        eSmkReceiver = 3,
    }
}
