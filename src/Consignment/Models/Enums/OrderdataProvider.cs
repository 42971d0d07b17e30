namespace ValsaTor.Consignment.Models.Enums
{
    /// <summary>
    /// Enum definition for the different orderdata providers that can be used for retrieving order information. 
    /// This enum helps in identifying the source of the order data, which is crucial for processing orders correctly and ensuring that the relevant information is fetched from the appropriate provider.
    /// </summary>
    public enum OrderdataProvider
    {
        /// <summary>
        /// Values are implicit, 0 through 3. B2C is the default for an unset field, and reordering
        /// the members shifts any stored numbers.
        /// </summary>
        B2C,
        B2B,
        B2G,
        WebAPI
    }
}
