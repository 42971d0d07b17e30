/*
 * Pairs a field name with a validation message, both strings.
 */
namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoFieldValidationEntry
    {
        public string FieldName { get; set; }
        public string ValidationMessage { get; set; }
    }
}
