namespace ValsaTor.Consignment.Models.Providers
{
    /// <summary>
    /// Enum definition for the different document types that can be used in a Lasernet consignment provider.
    /// This enum helps in specifying the type of document to be generated or processed when using Lasernet as a consignment provider, allowing for appropriate handling and formatting of documents based on their intended use in the consignment process.
    /// </summary>
    public enum LasernetConsignmentProviderDocumentType
    {
        /// <summary>
        /// None is 0 and the default. Any new document type should be appended so that existing
        /// numbers keep their meaning.
        /// </summary>
        None,
        PickupLabel,
        GalvodexShopPickupLabel,
        PalletLabel,
        BoxInfoLabel,
        AssemblyLabel
    }
}
