/*
 * Mutable header settings for one catalogue run, with defaults for the dates, format and language.
 * Clone copies the assigned settings into a new instance, while Clear resets the current instance
 * in place.
 */
namespace ValsaTor.Catalogues.Mappers;

public class GeneralCatalogue : ICloneable
{
    /// <summary>
    /// Both dates default to the local time at construction, so a fresh instance covers a
    /// zero-length window.
    /// </summary>
    public DateTime StartingDate { get; set; } = DateTime.Now;
    public DateTime EndingDate { get; set; } = DateTime.Now;
    public string PriceListCode { get; set; } = string.Empty;
    public string DocID { get; set; } = string.Empty;
    public string CatalogueName { get; set; } = string.Empty;
    public string CatalogueDescription { get; set; } = string.Empty;
    public string ReceiverName { get; set; } = string.Empty;
    public string ReceiverGLN { get; set; } = string.Empty;
    public string ReceiverVAT { get; set; } = string.Empty;
    public PriCatCatalogFormat CatalogFormat { get; set; } = PriCatCatalogFormat.BizBrains;
    /// <summary>
    /// Language tag used for the catalogue, Danish by default.
    /// </summary>
    public string LanguageCode { get; set; } = "da-DK";
    public PriCatSenderFormat SenderFormat { get; set; }
    public bool TestMode { get; set; } = false;

    public bool AutoGen { get; set; } = false;
    public PriCatAutoGenTiming AutoGenTiming { get; set; }


    /// <summary>
    /// Shallow copy of the properties assigned below. Dates and enums are copied by value, and
    /// strings share their immutable instances.
    /// </summary>
    public object Clone()
    {

        return new GeneralCatalogue
        {
            StartingDate = this.StartingDate,
            EndingDate = this.EndingDate,
            PriceListCode = this.PriceListCode,
            DocID = this.DocID,
            CatalogueName = this.CatalogueName,
            CatalogueDescription = this.CatalogueDescription,
            ReceiverName = this.ReceiverName,
            ReceiverGLN = this.ReceiverGLN,
            ReceiverVAT = this.ReceiverVAT,
            CatalogFormat = this.CatalogFormat,
            SenderFormat = this.SenderFormat,
            TestMode = this.TestMode
        };
    }

    /// <summary>
    /// Resets in place, so every holder of this reference sees the reset values. The dates take the
    /// current local time again, and the sender format is set to VAT explicitly.
    /// </summary>
    public void Clear()
    {
        this.StartingDate = DateTime.Now;
        this.EndingDate = DateTime.Now;
        this.PriceListCode = string.Empty;
        this.DocID = string.Empty;
        this.CatalogueName = string.Empty;
        this.CatalogueDescription = string.Empty;
        this.ReceiverName = string.Empty;
        this.ReceiverGLN = string.Empty;
        this.ReceiverVAT = string.Empty;
        this.CatalogFormat = PriCatCatalogFormat.BizBrains;
        this.SenderFormat = PriCatSenderFormat.VAT;
        this.TestMode = false;
    }
}
