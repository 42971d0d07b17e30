namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// Enum definition for ConsignorAPI shipment amount kinds, which specify the type of amount associated with a shipment, such as shipping charges, COD amount, insurance amount, etc. 
    /// These amount kinds help in categorizing and processing the various financial aspects related to a shipment, such as calculating the correct charges, handling cash on delivery transactions, and ensuring proper insurance coverage.
    /// </summary>
    public enum ConsignorAPIShipmentAmountKind : int
    {
        /// <summary>
        /// Each value is a fixed integer used as a category key. Several kinds can apply to the
        /// same shipment, so each kind must stay distinct, and no value should be reused.
        /// </summary>
        eSamkUnknown = 0,
        eSamkPrice1 = 1,
        eSamkPrice2 = 2,
        eSamkPrice3 = 3,
        eSamkInsuranceValue = 4,
        eSamkCodAmount = 5,
        eSamkCarrierSpecifiedPrice = 6,
        eSamkCarrierSpecificedCodAmount = 7,
        eSamkInsuranceAmountPerPackage = 8,
        eSamkFixedPrice = 9,
        eSamkInvoiceAmount = 10,
        eSamkCodAmountOriginal = 11,
        eSamkThirdPartyInsurance = 12,
    }
}
