/*
 * Holds one event of a shipment for Newtonsoft.Json: a non-nullable Kind that is always written,
 * plus Date and User as plain strings, with Date neither parsed nor checked here.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentCSEvent
    {
        [JsonProperty("Kind", NullValueHandling = NullValueHandling.Ignore)]
        public ConsignorAPIConsignorEventKind Kind { get; set; }

        [JsonProperty("Date", NullValueHandling = NullValueHandling.Ignore)]
        public string Date { get; set; }

        [JsonProperty("User", NullValueHandling = NullValueHandling.Ignore)]
        public string User { get; set; }
    }
}
