/*
 * Identifies a service point by id, along with its name and address. Only id carries a
 * ShipmondoFieldValidation attribute, keyed "service_point_id" and flagged not required. The name
 * and address fields have no validation attributes.
 */
using ValsaTor.Consignment.Models.Attributes;
using ValsaTor.Consignment.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentServicePoint
    {
        public ShipmentServicePoint() { }

        [ShipmondoFieldValidation(FieldName: "service_point_id", ErrorMessage: "Service Point ID Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? id { get; set; }
        public string name { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string zipcode { get; set; }
        public string city { get; set; }
        public string country_code { get; set; }
    }
}
