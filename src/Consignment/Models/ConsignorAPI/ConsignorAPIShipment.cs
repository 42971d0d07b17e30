/*
 * Maps a shipment for JSON exchange through Newtonsoft.Json, nesting the sibling model types for
 * addresses, lines, references, amounts, messages, dangerous goods, events and labels. Every
 * member has a JsonProperty wire name and NullValueHandling.Ignore, so a null member is left out
 * of the written JSON, and a null JSON value is skipped on read, leaving the member at its null
 * default. The type holds data only, with no validation and no required call order: callers set
 * just the fields they need and the rest drop out of the payload.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    /// <summary>
    /// Every list and array starts as null rather than empty, so code reading a deserialized
    /// instance must check each one for null before iterating.
    /// </summary>
    public class ConsignorAPIShipment
    {
        [JsonProperty("ShpCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? ShpCSID { get; set; } = null;
        [JsonProperty("ShpTag", NullValueHandling = NullValueHandling.Ignore)]
        public string? ShpTag { get; set; } = null;
        [JsonProperty("ShpESID", NullValueHandling = NullValueHandling.Ignore)]
        public int? ShpESID { get; set; } = null;
        [JsonProperty("InstallationID", NullValueHandling = NullValueHandling.Ignore)]
        public string? InstallationID { get; set; } = null;
        [JsonProperty("PhysicalInstallationID", NullValueHandling = NullValueHandling.Ignore)]
        public string? PhysicalInstallationID { get; set; } = null;
        /// <summary>
        /// Kind is the only value-type member without ?, so Ignore never applies to it: an unset
        /// Kind is still written, as the enum's zero value.
        /// </summary>
        [JsonProperty("Kind", NullValueHandling = NullValueHandling.Ignore)]
        public ConsignorAPIShipmentKind Kind { get; set; }
        [JsonProperty("ShpNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? ShpNo { get; set; } = null;
        [JsonProperty("OverrideShpNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? OverrideShpNo { get; set; } = null;
        [JsonProperty("OrderNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? OrderNo { get; set; } = null;
        /// <summary>
        /// Under Newtonsoft's default settings these DateTime? members are written as ISO 8601
        /// text, and the DateTimeKind of each value decides whether a zone offset, a Z or nothing
        /// is appended.
        /// </summary>
        [JsonProperty("PickupDt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? PickupDt { get; set; } = null;
        [JsonProperty("LabelPrintDt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LabelPrintDt { get; set; } = null;
        [JsonProperty("TransmitDt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? TransmitDt { get; set; } = null;
        [JsonProperty("ImportDt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ImportDt { get; set; } = null;
        [JsonProperty("ExpireDt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ExpireDt { get; set; } = null;
        [JsonProperty("SubmitDt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? SubmitDt { get; set; } = null;
        /// <summary>
        /// Weight, DimensionalWeight and the three dimensions are int?, so the caller must round
        /// any fractional measure before assigning it; this type does no unit conversion.
        /// </summary>
        [JsonProperty("Weight", NullValueHandling = NullValueHandling.Ignore)]
        public int? Weight { get; set; } = null;
        [JsonProperty("DimensionalWeight", NullValueHandling = NullValueHandling.Ignore)]
        public int? DimensionalWeight { get; set; } = null;
        [JsonProperty("Height", NullValueHandling = NullValueHandling.Ignore)]
        public int? Height { get; set; } = null;
        [JsonProperty("Length", NullValueHandling = NullValueHandling.Ignore)]
        public int? Length { get; set; } = null;
        [JsonProperty("Width", NullValueHandling = NullValueHandling.Ignore)]
        public int? Width { get; set; } = null;
        [JsonProperty("ActorCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? ActorCSID { get; set; } = null;
        [JsonProperty("StackCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? StackCSID { get; set; } = null;
        [JsonProperty("BatchCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? BatchCSID { get; set; } = null;
        [JsonProperty("BatchDate", NullValueHandling = NullValueHandling.Ignore)]
        public int? BatchDate { get; set; } = null;
        [JsonProperty("ComebackParentCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? ComebackParentCSID { get; set; } = null;
        [JsonProperty("GroupParentCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? GroupParentCSID { get; set; } = null;
        [JsonProperty("BulksplitMainCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? BulksplitMainCSID { get; set; } = null;
        /// <summary>
        /// Tempature and CarriagePayer are nullable enums, so unlike Kind they are left out of the
        /// JSON until a value is set.
        /// </summary>
        [JsonProperty("Tempature", NullValueHandling = NullValueHandling.Ignore)]
        public ConsignorAPIShipmentTempature? Tempature { get; set; } = null;
        [JsonProperty("CarriagePayer", NullValueHandling = NullValueHandling.Ignore)]
        public ConsignorAPICarriagePayer? CarriagePayer { get; set; } = null;
        [JsonProperty("CarrierConceptID", NullValueHandling = NullValueHandling.Ignore)]
        public int? CarrierConceptID { get; set; } = null;
        [JsonProperty("CarrierCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? CarrierCSID { get; set; } = null;
        /// <summary>
        /// Wire names and property names differ here. SubCarrierConceptID and SubCarrierCSID are
        /// sent as SubcarrierConceptID and SubcarrierCSID, and the two Product properties below are
        /// sent as ProdConceptID and ProdCSID. The attribute string decides the JSON name, so
        /// renaming a property leaves the payload unchanged, while editing the string changes it.
        /// </summary>
        [JsonProperty("SubcarrierConceptID", NullValueHandling = NullValueHandling.Ignore)]
        public int? SubCarrierConceptID { get; set; } = null;
        [JsonProperty("SubcarrierCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? SubCarrierCSID { get; set; } = null;
        [JsonProperty("ProdConceptID", NullValueHandling = NullValueHandling.Ignore)]
        public int? ProductConceptID { get; set; } = null;
        [JsonProperty("ProdCSID", NullValueHandling = NullValueHandling.Ignore)]
        public int? ProductCSID { get; set; } = null;
        [JsonProperty("Loadmeter", NullValueHandling = NullValueHandling.Ignore)]
        public int? Loadmeter { get; set; } = null;
        [JsonProperty("Barcode1", NullValueHandling = NullValueHandling.Ignore)]
        public string? Barcode1 { get; set; } = null;
        [JsonProperty("Barcode2", NullValueHandling = NullValueHandling.Ignore)]
        public string? Barcode2 { get; set; } = null;
        [JsonProperty("OriginPostcode", NullValueHandling = NullValueHandling.Ignore)]
        public string? OriginPostcode { get; set; } = null;
        [JsonProperty("OriginTerminal", NullValueHandling = NullValueHandling.Ignore)]
        public string? OriginTerminal { get; set; } = null;
        [JsonProperty("PickupTerminal", NullValueHandling = NullValueHandling.Ignore)]
        public string? PickupTerminal { get; set; } = null;
        [JsonProperty("AgentNo", NullValueHandling = NullValueHandling.Ignore)]
        public string? AgentNo { get; set; } = null;
        [JsonProperty("PayerAccountAtCarrier", NullValueHandling = NullValueHandling.Ignore)]
        public string? PayerAccountAtCarrier { get; set; } = null;
        [JsonProperty("SenderAccountAtCarrier", NullValueHandling = NullValueHandling.Ignore)]
        public string? SenderAccountAtCarrier { get; set; } = null;
        [JsonProperty("SenderAccountAtBank", NullValueHandling = NullValueHandling.Ignore)]
        public string? SenderAccountAtBank { get; set; } = null;
        [JsonProperty("InsuranceGroup", NullValueHandling = NullValueHandling.Ignore)]
        public int? InsuranceGroup { get; set; } = null;
        [JsonProperty("ReturnPackaging", NullValueHandling = NullValueHandling.Ignore)]
        public int? ReturnPackaging { get; set; } = null;
        [JsonProperty("LabelsCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? LabelsCount { get; set; } = null;               //Int
        [JsonProperty("FreightBillsCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? FreightBillsCount { get; set; } = null;         //Int
        /// <summary>
        /// NullValueHandling only drops null, so an empty array is still written as []. Set
        /// Services to null to leave the field out entirely; the same holds for each list below.
        /// </summary>
        [JsonProperty("Services", NullValueHandling = NullValueHandling.Ignore)]
        public int[]? Services { get; set; } = null;
        /// <summary>
        /// Each ConsignorAPIShipmentAddress entry carries its own Kind, and the same Newtonsoft
        /// null rules apply inside each entry.
        /// </summary>
        [JsonProperty("Addresses", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentAddress>? Addresses { get; set; } = null;
        [JsonProperty("Lines", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentLine>? Lines { get; set; } = null;
        [JsonProperty("References", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentReference>? References { get; set; } = null;
        /// <summary>
        /// ShpConnections and Amounts are declared without ?, yet they start as null like the other
        /// lists, so they too are omitted until assigned.
        /// </summary>
        [JsonProperty("ShpConnections", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentShpConnection> ShpConnections { get; set; } = null;
        [JsonProperty("DetailGroups", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentDetailGroup>? DetailGroups { get; set; } = null;
        /// <summary>
        /// Amount entries have no NullValueHandling of their own, so under default settings a null
        /// CurrencyCode inside one is written as null.
        /// </summary>
        [JsonProperty("Amounts", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentAmount> Amounts { get; set; } = null;
        [JsonProperty("Messages", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentMessage>? Messages { get; set; } = null;
        [JsonProperty("DangerousGoods", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentDangerousGood>? DangerousGoods { get; set; } = null;
        /// <summary>
        /// CSEvents entries keep their Date as a string, so no date parsing happens when this list
        /// is read.
        /// </summary>
        [JsonProperty("CSEvents", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentCSEvent>? CSEvents { get; set; } = null;
        [JsonProperty("Labels", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConsignorAPIShipmentLabel>? Labels { get; set; } = null;
    }
}
