/*
 * Describes one parcel of a shipment: its weight, optional dimensions, volume and running metre,
 * and description, packaging and reference strings. Most properties carry a
 * ShipmondoFieldValidation attribute that gives a field name, an error message, the expected value
 * type and a required flag. Every flag in this class is false. pkg_no and internal_reference carry
 * no attribute.
 */
using ValsaTor.Consignment.Models.Attributes;
using ValsaTor.Consignment.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentParcel
    {
        public ShipmentParcel() { }

        [ShipmondoFieldValidation(FieldName: "quantity", ErrorMessage: "Parcel Quantity Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Int, required: false)]
        public int? quantity { get; set; }
        /// <summary>
        /// weight is a non-nullable int, so a parcel built without setting it reports 0, not null.
        /// The other numeric fields are nullable and stay null when unset.
        /// </summary>
        [Required]
        [ShipmondoFieldValidation(FieldName: "weight", ErrorMessage: "Parcel Weight Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Int, required: false)]
        public int weight { get; set; }
        /// <summary>
        /// weight_kg is held as a string, and its attribute declares String as the value type,
        /// unlike the Int declared for weight.
        /// </summary>
        [ShipmondoFieldValidation(FieldName: "weight_kg", ErrorMessage: "Parcel Weight_KG Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? weight_kg { get; set; }
        public string pkg_no { get; set; }
        [ShipmondoFieldValidation(FieldName: "length", ErrorMessage: "Parcel Length Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Int, required: false)]
        public int? length { get; set; }
        [ShipmondoFieldValidation(FieldName: "width", ErrorMessage: "Parcel Width Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Int, required: false)]
        public int? width { get; set; }
        [ShipmondoFieldValidation(FieldName: "height", ErrorMessage: "Parcel Height Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Int, required: false)]
        public int? height { get; set; }
        /// <summary>
        /// volume and running_metre are declared Decimal and can hold fractions, whereas length,
        /// width and height are whole numbers.
        /// </summary>
        [ShipmondoFieldValidation(FieldName: "volume", ErrorMessage: "Parcel Volume Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Decimal, required: false)]
        public decimal? volume { get; set; }
        [ShipmondoFieldValidation(FieldName: "running_metre", ErrorMessage: "Parcel Running Metre Empty", ValueField: ShipmondoFieldValidationAttributeValueType.Decimal, required: false)]
        public decimal? running_metre { get; set; }
        [ShipmondoFieldValidation(FieldName: "description", ErrorMessage: "Parcel Description Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? description { get; set; }
        [ShipmondoFieldValidation(FieldName: "packaging", ErrorMessage: "Parcel Packaging Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? packaging { get; set; }
        public string internal_reference { get; set; }
    }
}
