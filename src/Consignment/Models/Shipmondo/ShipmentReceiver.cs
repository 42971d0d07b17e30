/*
 * Describes the recipient of a shipment: address, contact data, delivery instructions, a delivery
 * date and time window, and member and access codes. Every property carries a
 * ShipmondoFieldValidation attribute. name, address1, zipcode, city and country_code are flagged
 * required and also have [Required]. The rest are flagged optional and declared as nullable
 * strings. Every attribute declares String as the value type, so the date and times are kept as
 * text.
 */
using ValsaTor.Consignment.Models.Attributes;
using ValsaTor.Consignment.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmentReceiver
    {
        public ShipmentReceiver() { }

        /// <summary>
        /// The attribute's FieldName differs from the property name by a "receiver_" prefix.
        /// Renaming the property leaves the name in the attribute unchanged, and the reverse holds
        /// too.
        /// </summary>
        [Required]
        [ShipmondoFieldValidation(FieldName: "receiver_name", ErrorMessage: "Receiver Name Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: true)]
        public string name { get; set; }
        /// <summary>
        /// Optional fields are string? with required: false and no [Required], so DataAnnotations
        /// validation accepts null for them.
        /// </summary>
        [ShipmondoFieldValidation(FieldName: "receiver_attention", ErrorMessage: "Receiver Attention Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? attention { get; set; }
        [Required]
        [ShipmondoFieldValidation(FieldName: "receiver_address1", ErrorMessage: "Receiver Address1 Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: true)]
        public string address1 { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_address2", ErrorMessage: "Receiver Address2 Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? address2 { get; set; }
        [Required]
        [ShipmondoFieldValidation(FieldName: "receiver_zipcode", ErrorMessage: "Receiver Zipcode Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: true)]
        public string zipcode { get; set; }
        /// <summary>
        /// Required in both ways: [Required] makes DataAnnotations validation reject null or empty
        /// text, and the attribute's required flag is true.
        /// </summary>
        [Required]
        [ShipmondoFieldValidation(FieldName: "receiver_city", ErrorMessage: "Receiver City Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: true)]
        public string city { get; set; }
        [Required]
        [ShipmondoFieldValidation(FieldName: "receiver_country_code", ErrorMessage: "Receiver Country Code Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: true)]
        public string country_code { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_vat_id", ErrorMessage: "Receiver Vat ID Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? vat_id { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_email", ErrorMessage: "Receiver Email Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? email { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_mobile", ErrorMessage: "Receiver Mobile Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? mobile { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_telephone", ErrorMessage: "Receiver Telephone Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? telephone { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_instructions", ErrorMessage: "Receiver Instructions Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? instructions { get; set; }
        /// <summary>
        /// The delivery date and time window break the prefix pattern. Their FieldNames start with
        /// "delivery_" instead, and their messages say "Empty or Invalid" rather than only "Empty".
        /// </summary>
        [ShipmondoFieldValidation(FieldName: "delivery_date", ErrorMessage: "Receiver Date Empty or Invalid", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? date { get; set; }
        [ShipmondoFieldValidation(FieldName: "delivery_from_time", ErrorMessage: "Receiver From Time Empty or Invalid", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? from_time { get; set; }
        [ShipmondoFieldValidation(FieldName: "delivery_to_time", ErrorMessage: "Receiver To Time Empty or Invalid", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? to_time { get; set; }
        /// <summary>
        /// member_id and access_code are optional strings like the contact fields, keyed
        /// receiver_member_id and receiver_access_code.
        /// </summary>
        [ShipmondoFieldValidation(FieldName: "receiver_member_id", ErrorMessage: "Receiver Member ID Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? member_id { get; set; }
        [ShipmondoFieldValidation(FieldName: "receiver_access_code", ErrorMessage: "Receiver Access Code Empty", ValueField: ShipmondoFieldValidationAttributeValueType.String, required: false)]
        public string? access_code { get; set; }
    }
}
