/*
 * Holds one shipment label as a Type string and its Content text.
 */
namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentLabel
    {
        public string Type { get; set; }
        public string Content { get; set; }
    }
}
