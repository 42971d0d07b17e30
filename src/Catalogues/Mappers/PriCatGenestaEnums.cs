/*
 * Enumerations for price-catalogue settings: generation timing, catalogue format and sender
 * identifier format.
 */
using System.ComponentModel;

namespace ValsaTor.Catalogues.Mappers;

public enum PriCatAutoGenTiming
{
    [Description("None")]
    None,
    [Description("Daily")]
    Daily,
    [Description("Weekly")]
    Weekly,
    [Description("Monthly")]
    Monthly,
    /// <summary>
    /// Here the Description text differs from the member name: HalfYearly reads "Half-yearly".
    /// </summary>
    [Description("Half-yearly")]
    HalfYearly,
    [Description("Yearly")]
    Yearly
}

public enum PriCatCatalogFormat
{
    OIOUBL,
    PEPPOL,
    EHF,
    BizIsland,
    BizBrains,
    Truetrade,
    TruetradeCatalogue,
    Alltron
}

public enum PriCatSenderFormat
{
    VAT,
    GLN,
    VATGLN
}
