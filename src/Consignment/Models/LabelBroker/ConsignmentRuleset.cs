/*
 * Marten-stored rule documents: a ConsignmentRuleset holds lists of conditions and actions, each
 * with its own SequenceNumber, and refers to its category only by CategoryID. Each class has a
 * copy constructor that duplicates its fields, so a separate instance can be changed without
 * touching the one it was built from.
 */
using ValsaTor.Consignment.Models.LabelBroker.Enums;
using Marten.Schema;
using JasperFx;
using System.Text.Json.Serialization;

namespace ValsaTor.Consignment.Models.LabelBroker
{
    public class ConsignmentRuleset
    {
        public ConsignmentRuleset() { }

        /// <summary>
        /// Copies every field, including ID, so the copy names the same stored document. ToList
        /// gives new lists, but the condition and action objects are shared, so editing one of them
        /// through the copy also changes the original. A null Conditions or Actions throws
        /// ArgumentNullException.
        /// </summary>
        public ConsignmentRuleset(ConsignmentRuleset ruleset)
        {
            ID = ruleset.ID;
            Name = ruleset.Name;
            ClientState = ruleset.ClientState;
            Active = ruleset.Active;
            CategoryID = ruleset.CategoryID;
            SequenceNumber = ruleset.SequenceNumber;
            StopWhenRun = ruleset.StopWhenRun;
            Conditions = ruleset.Conditions.ToList();
            Actions = ruleset.Actions.ToList();
            CreatedDate = ruleset.CreatedDate;
            LastUpdatedDate = ruleset.LastUpdatedDate;
        }

        /// <summary>
        /// Marks ID as the Marten document identity.
        /// </summary>
        [Identity]
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string ClientState { get; set; }
        public bool Active { get; set; }
        public Guid CategoryID { get; set; }
        public int SequenceNumber { get; set; }
        public bool StopWhenRun { get; set; }
        public List<ConsignmentRulesetCondition> Conditions { get; set; }
        public List<ConsignmentRulesetAction> Actions { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastUpdatedDate { get; set; }
    }

    public class ConsignmentRulesetAction
    {
        public ConsignmentRulesetAction() { }

        /// <summary>
        /// Copies all five fields and keeps ID unchanged.
        /// </summary>
        public ConsignmentRulesetAction(ConsignmentRulesetAction rulesetAction)
        {
            ID = rulesetAction.ID;
            ActionType = rulesetAction.ActionType;
            SourceField = rulesetAction.SourceField;
            ActionValue = rulesetAction.ActionValue;
            SequenceNumber = rulesetAction.SequenceNumber;
        }

        [Identity]
        public Guid ID { get; set; }
        public ConsignmentRulesetActionType ActionType { get; set; }
        public string SourceField { get; set; }
        public string ActionValue { get; set; }
        public int SequenceNumber { get; set; }
    }

    public class ConsignmentRulesetCategory
    {
        public ConsignmentRulesetCategory() { }

        /// <summary>
        /// Copies ID, Name, SequenceNumber, Editable and IsNew; OriginalName is not copied and
        /// starts null on the new instance.
        /// </summary>
        public ConsignmentRulesetCategory(ConsignmentRulesetCategory rulesetCategory)
        {
            ID = rulesetCategory.ID;
            Name = rulesetCategory.Name;
            SequenceNumber = rulesetCategory.SequenceNumber;
            Editable = rulesetCategory.Editable;
            IsNew = rulesetCategory.IsNew;
        }

        /// <summary>
        /// No Identity attribute here, unlike the ruleset, action and condition classes.
        /// </summary>
        public Guid ID { get; set; }
        public string Name { get; set; }
        public int SequenceNumber { get; set; }

        /// <summary>
        /// Editable, IsNew and OriginalName carry the System.Text.Json JsonIgnore attribute, so
        /// they are left out when the category is serialized with System.Text.Json and come back at
        /// their defaults.
        /// </summary>
        [JsonIgnore]
        public bool Editable { get; set; }

        [JsonIgnore]
        public bool IsNew { get; set; }

        [JsonIgnore]
        public string OriginalName { get; set; }
    }

    public class ConsignmentRulesetCondition
    {
        public ConsignmentRulesetCondition() { }

        /// <summary>
        /// Copies all six fields, including ID; Comparator and Source are enum values, so they are
        /// copied by value.
        /// </summary>
        public ConsignmentRulesetCondition(ConsignmentRulesetCondition rulesetCondition)
        {
            ID = rulesetCondition.ID;
            Comparator = rulesetCondition.Comparator;
            Source = rulesetCondition.Source;
            SourceField = rulesetCondition.SourceField;
            ComparatorValue = rulesetCondition.ComparatorValue;
            SequenceNumber = rulesetCondition.SequenceNumber;
        }

        [Identity]
        public Guid ID { get; set; }
        public ConsignmentRulesetConditionComparator Comparator { get; set; }
        public ConsignmentRulesetConditionSource Source { get; set; }
        public string SourceField { get; set; }
        public string ComparatorValue { get; set; }
        public int SequenceNumber { get; set; }
    }
}
