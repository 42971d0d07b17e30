namespace ValsaTor.Consignment.Models.LabelBroker.Enums
{
    /// <summary>
    /// Enum definition for the different actions that can be defined in a consignment ruleset action. 
    /// This enum helps in specifying the type of action to be performed when a consignment ruleset condition is met, allowing for flexible and dynamic handling of consignment data based on the defined rules.
    /// </summary>
    public enum ConsignmentRulesetActionAction
    {
        /// <summary>
        /// Values are implicit and order-dependent, starting at 0. Only append new actions if these
        /// numbers are stored anywhere.
        /// </summary>
        RemoveTrailingCommas,
        CalculateDeliverySortingCode,
        GetPostNordBookingNumber,
        CutName1PastMaxLength,
        Temp
    }
}
