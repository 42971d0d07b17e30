using System.Text.Json.Serialization;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    /// <summary>
    /// Dangerous-goods declaration for a shipment.
    /// </summary>
    public class ShipmentDangerousGoods
    {
        public ShipmentDangerousGoods() { }

        /// <summary>
        /// This attribute belongs to System.Text.Json. Only that serializer uses "class" as the JSON
        /// name; other serializers keep the property name.
        /// </summary>
        [JsonPropertyName("class")]
        public string Class { get; set; }
        public string un_number { get; set; }
        /// <summary>
        /// The weight is held twice: net_weight is an integer and net_weight_kg is a decimal.
        /// </summary>
        public int net_weight { get; set; }
        public decimal net_weight_kg { get; set; }
        public int quantity { get; set; }
        public string packaging { get; set; }
        public string description { get; set; }
        public string tunnel_restriction_code { get; set; }
        public string packing_group { get; set; }
        public bool environmentally_hazardous { get; set; }
    }
}
