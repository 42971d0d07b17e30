namespace ValsaTor.Consignment.Models.LabelBroker.Enums
{
    /// <summary>
    /// Enum definition for the different types of actions that can be defined in a consignment ruleset action.
    /// This enum helps in specifying the nature of the action to be performed when a consignment ruleset condition is met, allowing for flexible and dynamic handling of consignment data based on the defined rules.
    /// </summary>
    public enum ConsignmentRulesetActionType
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a defined type, and an unset value can be detected.
        /// </summary>
        Remap = 1,
        Set = 2,
        Action = 3,
    }
}
