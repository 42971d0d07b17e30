/*
 * Maps an error body read with Newtonsoft.Json. The top level carries the error type, message and
 * correlation ID, plus an Errors array of per-field details, each with a level, message, field
 * name and group name. The detail members use camel-case wire names and the outer members use
 * Pascal case. Fields absent from the JSON, Errors included, stay null rather than empty.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentErrorDetail
    {
        [JsonProperty("shipmentKind")]
        public ConsignorAPIShipmentAddressKind ShipmentKind { get; set; }
        [JsonProperty("level")]
        public string Level { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("fieldName")]
        public string FieldName { get; set; }
        [JsonProperty("groupName")]
        public string GroupName { get; set; }
    }

    public class ConsignorAPIShipmentErrorResponse
    {
        [JsonProperty("ErrorType")]
        public string ErrorType { get; set; }
        [JsonProperty("Message")]
        public string Message { get; set; }
        [JsonProperty("Errors")]
        public ConsignorAPIShipmentErrorDetail[] Errors { get; set; }
        [JsonProperty("CorrelationID")]
        public string CorrelationID { get; set; }
    }
}
