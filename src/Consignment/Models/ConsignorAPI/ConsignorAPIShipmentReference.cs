/*
 * A kind and value pair; the empty constructor serves deserialization, and the other builds
 * references in code.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentReference
    {
        public ConsignorAPIShipmentReference() { }
        public ConsignorAPIShipmentReference(ConsignorAPIReferenceKind kind, string value)
        {
            this.Kind = kind;
            this.Value = value;
        }
        /// <summary>
        /// Kind is a non-nullable enum, so the Ignore setting never omits it; only a null Value is
        /// dropped.
        /// </summary>
        [JsonProperty("Kind", NullValueHandling = NullValueHandling.Ignore)]
        public ConsignorAPIReferenceKind Kind { get; set; }
       
        [JsonProperty("Value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
    }
}
