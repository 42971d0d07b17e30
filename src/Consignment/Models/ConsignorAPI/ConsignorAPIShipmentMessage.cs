/*
 * Holds a message kind and its text; with no JsonProperty attributes, both use their C# property
 * names in JSON.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentMessage
    {
        public ConsignorAPIShipmentMessageKind Kind { get; set; }
        public string Text { get; set; }
    }
}
