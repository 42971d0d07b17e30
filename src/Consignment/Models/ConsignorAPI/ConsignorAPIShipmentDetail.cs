/*
 * Pairs one detail kind with its value, which is kept as plain text whatever the kind.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentDetail
    {
        public ConsignorAPIDetailKind KindID { get; set; }

        public string Value { get; set; }
    }
}
