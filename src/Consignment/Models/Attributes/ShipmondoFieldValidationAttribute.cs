/*
 * Marks a property with the field name, error message, expected value type and required flag used
 * to validate it. The attribute applies only to properties and is not inherited by overriding
 * properties.
 */
using System;
using ValsaTor.Consignment.Models.Enums;

namespace ValsaTor.Consignment.Models.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false)]
    public class ShipmondoFieldValidationAttribute : Attribute
    {
        /// <summary>
        /// When omitted, ValueField defaults to String and required defaults to false.
        /// </summary>
        public ShipmondoFieldValidationAttribute(string FieldName, string ErrorMessage, ShipmondoFieldValidationAttributeValueType ValueField = ShipmondoFieldValidationAttributeValueType.String, bool required = false)
        {
            this.FieldName = FieldName;
            this.ValidationErrorMessage = ErrorMessage;
            this.ValueType = ValueField;
            this.AlwaysRequired = required;
        }

        public string FieldName { get; set; }
        public string ValidationErrorMessage { get; set; }
        public ShipmondoFieldValidationAttributeValueType ValueType { get; set; }
        public bool AlwaysRequired { get; set; }
    }
}
