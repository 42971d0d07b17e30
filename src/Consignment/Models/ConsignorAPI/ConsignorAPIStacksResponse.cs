/*
 * Models the Consignor stacks response as a tree of carriers, their subcarriers and each
 * subcarrier's stacks. The mapping uses System.Text.Json attributes rather than Newtonsoft ones.
 */
namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIStacksResponse
    {
        public ConsignorAPIStacksCarrier[] Carriers { get; set; }
    }

    public class ConsignorAPIStacksCarrier
    {
        [System.Text.Json.Serialization.JsonPropertyName("CarrierConceptID")]
        public int CarrierConceptID { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("CarrierCSID")]
        public int CarrierCSID { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("CarrierFullName")]
        public string? CarrierFullName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("CarrierShortName")]
        public string? CarrierShortName { get; set; }

        public ConsignorAPIStacksCarrierSubCarrier[] Subcarriers { get; set; }
    }
    public class ConsignorAPIStacksCarrierSubCarrier
    {
        /// <summary>
        /// The JSON name SubcarrierConceptID differs in casing from the property name, and the
        /// attribute is what lets the default case-sensitive System.Text.Json matching bind it.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("SubcarrierConceptID")]
        public int SubCarrierConceptID { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("SubcarrierCSID")]
        public int SubcarrierCSID { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("SubcarrierName")]
        public string SubCarrierName { get; set; }

        /// <summary>
        /// Carriers, Subcarriers and Stacks have no attribute, so they bind by their property
        /// names.
        /// </summary>
        public ConsignorAPIStacksCarrierSubCarrierStack[] Stacks { get; set; }
    }

    public class ConsignorAPIStacksCarrierSubCarrierStack
    {
        /// <summary>
        /// The stack count and flag values are kept as strings, not numbers or bools.
        /// </summary>
        public int StackCSID { get; set; }

        public string? StackName { get; set; }

        public string? StackCount { get; set; }

        public string? TransmitOption { get; set; }

        public string? SupportsLeadGroups { get; set; }

        public string? SupportsBreakBulk { get; set; }
    }
}
