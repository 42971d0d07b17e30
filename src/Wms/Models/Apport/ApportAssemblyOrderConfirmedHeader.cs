using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.Apport
{
    /// <summary>
    /// Production order confirmation from the warehouse (type 7 picked, type 17 completed): the
    /// type 7 production order telegram read under the name its handlers use.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class ApportAssemblyOrderConfirmedHeader : ValsaTor.Wms.FromApport.T7.ProductionOrderInformationHeader
    {
    }
}
