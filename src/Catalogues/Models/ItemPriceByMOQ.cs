using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models;

/// <summary>
/// One quantity break in a price list.
/// </summary>
public class ItemPriceByMOQ
{
    /// <summary>
    /// Minimum ordering quantity of the price interval
    /// </summary>
    [XmlElement("MinimumQuantity")] 
    public int MinimumQuantity { get; set; }
    
    /// <summary>
    /// Price for the units in this interval
    /// </summary>
    [XmlElement("UnitPrice")] 
    public decimal UnitPrice { get; set; }
}
