namespace ValsaTor.Consignment.Models.Enums
{
    /// <summary>
    /// Enum definition for the different value types that can be used in Shipmondo field validation attributes. 
    /// This enum helps in specifying the expected data type of a field when validating data against Shipmondo requirements, ensuring that the data is in the correct format and adheres to the expected types for proper processing by Shipmondo.
    /// </summary>
    public enum ShipmondoFieldValidationAttributeValueType
    {
        /// <summary>
        /// Object is 0, so an attribute that does not set a type defaults to Object. Appending new
        /// members keeps the existing numbers.
        /// </summary>
        Object,
        String,
        Int,
        Decimal
    }
}
