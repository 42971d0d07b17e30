namespace ValsaTor.Consignment.Models.LabelBroker.Enums
{
    /// <summary>
    /// Enum definition for the different comparators that can be used in a consignment ruleset condition.
    /// This enum helps in specifying the comparison operation to be performed between a field and a value when evaluating a consignment ruleset condition, allowing for flexible and dynamic evaluation of consignment data based on the defined rules.
    /// </summary>
    public enum ConsignmentRulesetConditionComparator
    {
        /// <summary>
        /// Starts at 1, leaving 0 undefined so an unset comparator is detectable. The ordering
        /// comparators need comparable values, while Contains and StartsWith work on text.
        /// </summary>
        Equals = 1,
        NotEquals = 2,
        LargerThan = 3,
        LargerEquals = 4,
        LessThan = 5,
        LessEquals = 6,
        Contains = 7,
        DoesNotContain = 8,
        StartsWith = 9,
        DoesNotStartWith = 10
    }
}
