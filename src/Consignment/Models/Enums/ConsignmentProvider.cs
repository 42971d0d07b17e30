namespace ValsaTor.Consignment.Models.Enums
{
    /// <summary>
    /// Enum definition for the different consignment providers that can be used for shipping and consignment management. 
    /// This enum helps in identifying which service provider is being utilized for a particular shipment, allowing for the correct integration and handling of the consignment process based on the selected provider.
    /// </summary>
    public enum ConsignmentProvider
    {
        /// <summary>
        /// None is first, so it is 0 and the default for an unset field. Values are implicit, so
        /// inserting a member shifts every later number.
        /// </summary>
        None,
        Shipmondo,
        Lasernet,
        Consignor,
        ConsignorAPI
    }
}
