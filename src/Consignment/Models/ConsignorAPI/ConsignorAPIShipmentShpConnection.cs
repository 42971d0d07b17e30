/*
 * Links a connection kind to a ChildCSID value; with no attributes, the JSON names equal the
 * property names.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentShpConnection
    {
        public ConsignorAPIShipmentConnectionKind Kind { get; set; }
        public int ChildCSID { get; set; }
    }
}
