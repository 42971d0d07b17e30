using System.Collections.Generic;
using ValsaTor.Wms.Models.Apport;
using ValsaTor.Wms.Models.BC;

namespace ValsaTor.Wms.Mappers
{
    /// <summary>
    /// Turns a production order confirmation into one ERP assembly confirmation per line, as the
    /// version 2 assembly order mapper does.
    /// </summary>
    public class ApportAssemblyOrderConfirmedMapper
    {
        public ApportAssemblyOrderConfirmedHeader InDocument { get; set; }

        public ApportAssemblyOrderConfirmedMapper(ApportAssemblyOrderConfirmedHeader indoc)
        {
            InDocument = indoc;
        }

        public List<BCAssemblyOrderConfirmed> DoMapping()
        {
            WmsMetricsLogger.LogMapping(InDocument.Type ?? "7", "ApportAssemblyOrderConfirmedMapper", "FROM");
            return Wms_v2.Mappers.ApportAssemblyOrderMapper.FromApport(InDocument);
        }
    }
}
