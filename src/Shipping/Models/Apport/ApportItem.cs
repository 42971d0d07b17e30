/*
 * Holds per-item measurement data carried between the shipping models.
 */
namespace ValsaTor.Shipping.Models.Apport
{
    /// <summary>
    /// Every value, including weight, size and quantity, is kept as raw text, with no parsing or
    /// unit conversion.
    /// </summary>
    public class ApportItem
    {
        public string Itemnumber { get; set; }
        public string ApportVolume { get; set; }
        public string ApportLength { get; set; }
        public string ApportUoM { get; set; }
        public string ApportWeight { get; set; }
        public string ApportWidth { get; set; }
        public string ApportBaseUoMQty { get; set; }
        public string ApportHeight { get; set; }
    }
}
