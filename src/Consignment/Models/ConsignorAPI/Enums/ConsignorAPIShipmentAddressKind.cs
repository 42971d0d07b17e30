namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// Enum definition for ConsignorAPI shipment address kinds, which specify the type of address associated with a shipment, such as sender address, receiver address, pickup address, delivery address, return address, etc. 
    /// </summary>
    public enum ConsignorAPIShipmentAddressKind : int
    {
        /// <summary>
        /// The values are explicit integers with no member for 17. Changing a value changes what
        /// stored or exchanged data means.
        /// </summary>
        eSakUnknown = 0,
        eSakReceiver = 1,
        eSakSender = 2,
        eSakPickUp = 3,
        eSakPayer = 4,
        eSakBuyer = 5,
        eSakTemporary = 6,
        eSakMessage = 7,
        eSakForwarder = 8,
        eSakReturnTo = 9,
        eSakDropPoint = 10,
        eSakDepot = 11,
        eSakComeback = 12,
        eSakBroker = 13,
        eSakDelivery = 14,
        eSakSortTo = 15,
        eSakImport = 16,
        eSakSeller = 18,
    }
}
