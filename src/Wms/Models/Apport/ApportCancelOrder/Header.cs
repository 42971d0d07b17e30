using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.Apport.ApportCancelOrder
{
    /// <summary>
    /// Order cancellation telegram to the warehouse (type 42, or 32 for a purchase order), with
    /// its values as text.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class Header
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Typename { get; set; }
        [XmlAttribute] public string Created { get; set; }
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Picknote { get; set; }
    }
}
