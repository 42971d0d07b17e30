namespace ValsaTor.Consignment.Models.LabelBroker.Enums
{
    /// <summary>
    /// Enum definition for the different sources that can be used in a consignment ruleset condition.
    /// This enum helps in specifying the source of the data to be used when evaluating a consignment ruleset condition, allowing for flexible and dynamic evaluation of consignment data based on the defined rules.
    /// </summary>
    public enum ConsignmentRulesetConditionSource
    {
        /// <summary>
        /// BC is 0 and therefore the default source. Values are implicit and order-dependent.
        /// </summary>
        BC,
        WMS
    }
}
