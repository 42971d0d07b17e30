/*
 * Enumerations for detail groups, detail kinds, dangerous-goods data and carriage payer used by
 * the ConsignorAPI models. Every member has an explicit integer, so casts to and from int depend
 * on these exact numbers, and renumbering changes what an existing integer means. Every enum
 * except ConsignorAPIDangerousGoodsKind puts an unknown or none member at 0, which is the value an
 * unassigned field holds.
 */
namespace ValsaTor.Consignment.Models.ConsignorAPI.Enums
{
    /// <summary>
    /// No member has the value 3, so casting 3 gives an unnamed value that Enum.IsDefined rejects.
    /// </summary>
    public enum ConsignorAPIDetailGroupKind
    {
        DgrkUnknown = 0,
        DgrkCustomsArticle = 1,
        DgrkCustomsInfo = 2,
        DgrkFedFexCustomsInformation = 4,
        /// <summary>
        /// The name is spelled Drgk, unlike the Dgrk prefix used elsewhere in this enum; refer to
        /// it as written.
        /// </summary>
        DrgkDHLFiling = 5,
        OrderData = 6
    }

    /// <summary>
    /// Values fall in three bands, 1 to 36, 174 to 193 and 501 to 522, so a simple range check
    /// cannot validate a number; use Enum.IsDefined instead.
    /// </summary>
    public enum ConsignorAPIDetailKind
    {
        DekUnknown = 0,
        eDekArticleNo = 1,
        eDekUnitValue = 2,
        eDekTariffCode = 3,
        eDekCountryOfOrigin = 4,
        eDekQuantity = 5,
        eDekUnitWeight = 6,
        eDekDescrOfGoods = 7,
        eDekUnitOfMeasure = 8,
        eDekTotalWeight = 9,
        eDekTotalValue = 10,
        eDekVATSender = 11,
        eDekVATReceiver = 12,
        eDekVATBuyer = 13,
        eDekOtherComments = 14,
        /// <summary>
        /// No member has the value 15; the sequence jumps from 14 to 16.
        /// </summary>
        eDekCustomsValue = 16,
        eDekCustomsArticleCurrency = 17,
        eDekCustomsArticleCommodityCode = 18,
        eDekInvoiceNumber = 19,
        eDekReasonForExport = 20,
        eDekCustomsInfoCurrency = 21,
        eDekDeclarationStatement = 22,
        eDekCustomsInfoCommodityCode = 23,
        eDekInvoiceDate = 24,
        eDekTermsofShipment = 25,
        eDekDiscount = 26,
        eDekFreightCharges = 27,
        eDekInsuranceCharges = 28,
        eDekChargesValue = 29,
        eDekChargesDesc = 30,
        eDekBookingNumber = 31,
        eDekNumberOfPieces = 32,
        eDekContents = 33,
        eDekGrossWeight = 34,
        eDekTDocNo = 35,
        eDekNettoWeight = 36,

        eDekCustomsAmount = 174,
        eDekCustomsCurrency = 175,
        eDekVATBroker = 176,
        eDekDescriptionOfGoods = 177,
        eDekSpecialInstructions = 178,
        eDekCustomsCreditorNo = 179,
        eDekNumberOfItems = 180,
        eDekTotalValue2 = 181,
        eDekShippersEORI = 182,
        eDekFDARegistration = 183,
        eDekProductDescription = 184,
        eDekProductComposition = 185,
        eDekProductCode = 186,
        eDekProductSize = 187,
        eDekPreference = 188,
        eDekProcedureCode = 189,
        eDekSupplementaryUnit = 190,
        eDekCertificatesCode = 191,
        eDekCertificates = 192,
        eDekGoodsLineNo = 193,

        eDekFilingType = 501,
        eDekFTSR = 502,
        eDekINT = 503,
        eDekAES4EIN = 504,
        eDekUnitVolume = 505,
        eDekGender = 506,
        eDekConstruction = 507,
        eDekFabricMarked = 508,
        eDekFabricMutilated = 509,
        eDekManufacturer = 510,
        eDekProductionAddress = 511,
        eDekProductionPostalCode = 512,
        eDekProductionCity = 513,
        eDekOrderTotalValue = 514,
        eDekOrderVAT = 515,
        eDekPurchaseURL = 516,
        eDekWeightUOM = 517,
        eDekExportLicense = 518,
        eDekOriginCertificateNumber = 519,
        eDekCustomsBulkID = 520,
        eDekInvoiceSignature = 521,
        eDekInvoiceSignatureDate = 522
    }

    /// <summary>
    /// Here 0 is a real choice, eDgkADRRID, so an unset field reads as that kind rather than as
    /// unknown.
    /// </summary>
    public enum ConsignorAPIDangerousGoodsKind
    {
        eDgkADRRID = 0,
        eDgkIMD = 1
    }

    /// <summary>
    /// Unknown at 0 and the explicit none at 1 are different values and must be kept apart.
    /// </summary>
    public enum ConsignorAPIDangerousGoodsMarinePollutant
    {
        edgmpUnknown = 0,
        edgmpNone = 1,
        edgmpIMDG = 2,
        edgmpADR = 3
    }

    public enum ConsignorAPIDangerousGoodsPackingGroup
    {
        eDgPgNone = 0,
        eDgPgI = 1,
        eDgPgII = 2,
        eDgPgIII = 3
    }

    /// <summary>
    /// Numbers do not follow class order: eDgC_2_1 is 3, eDgC_2_2 is 49 and eDgC_4_3 is 50, and 14
    /// is unused, so do not sort or compare classes by value.
    /// </summary>
    public enum ConsignorAPIDangerousGoodsClass
    {
        eDgCUnknown = 0,
        eDgC_1 = 1,
        eDgC_2 = 2,
        eDgC_2_1 = 3,
        eDgC_3 = 4,
        eDgC_4_1 = 5,
        eDgC_4_2 = 6,
        eDgC_5_1 = 7,
        eDgC_5_2 = 8,
        eDgC_6_1 = 9,
        eDgC_6_2 = 10,
        eDgC_7 = 11,
        eDgC_8 = 12,
        eDgC_9 = 13,
        eDgC_1_1A = 15,
        eDgC_1_1B = 16,
        eDgC_1_1C = 17,
        eDgC_1_1D = 18,
        eDgC_1_1E = 19,
        eDgC_1_1F = 20,
        eDgC_1_1G = 21,
        eDgC_1_1J = 22,
        eDgC_1_1L = 23,
        eDgC_1_2B = 24,
        eDgC_1_2C = 25,
        eDgC_1_2D = 26,
        eDgC_1_2E = 27,
        eDgC_1_2F = 28,
        eDgC_1_2G = 29,
        eDgC_1_2H = 30,
        eDgC_1_2J = 31,
        eDgC_1_2K = 32,
        eDgC_1_2L = 33,
        eDgC_1_3C = 34,
        eDgC_1_3G = 35,
        eDgC_1_3H = 36,
        eDgC_1_3J = 37,
        eDgC_1_3K = 38,
        eDgC_1_3L = 39,
        eDgC_1_4B = 40,
        eDgC_1_4C = 41,
        eDgC_1_4D = 42,
        eDgC_1_4E = 43,
        eDgC_1_4F = 44,
        eDgC_1_4G = 45,
        eDgC_1_4S = 46,
        eDgC_1_5D = 47,
        eDgC_1_6N = 48,
        eDgC_2_2 = 49,
        eDgC_4_3 = 50
    }

    /// <summary>
    /// 0 marks an unknown payer, which is distinct from eCpOther at 3.
    /// </summary>
    public enum ConsignorAPICarriagePayer
    {
        eCpUnknown = 0,
        eCpSender = 1,
        eCpReceiver = 2,
        eCpOther = 3
    }
}
