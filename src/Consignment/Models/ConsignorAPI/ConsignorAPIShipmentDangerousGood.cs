/*
 * Holds one dangerous-goods entry of a shipment as a flat set of properties for JSON exchange.
 * Only one member carries a name attribute, and that attribute comes from System.Text.Json; every
 * other member is matched by its property name. No member is nullable in type and none has
 * NullValueHandling, so value-type fields are always written and are 0, or the enum's zero value,
 * when absent from the input.
 */
using ValsaTor.Consignment.Models.ConsignorAPI.Enums;
using System.Text.Json.Serialization;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentDangerousGood
    {
        public string AdditionalHandlingInformation { get; set; }
        public string ADRtankSpecialProvisions { get; set; }
        public string ADRtankTankCode { get; set; }
        public string ArticleNo { get; set; }
        public string ArticleName { get; set; }
        public string AutoSummarizeMass { get; set; }
        /// <summary>
        /// JsonPropertyName maps this property to the wire name Class when System.Text.Json handles
        /// the type; the C# name DangerousGoodsClass is used only in code.
        /// </summary>
        [JsonPropertyName("Class")]
        public ConsignorAPIDangerousGoodsClass DangerousGoodsClass { get; set; }
        public string Classification { get; set; }
        public string ClassName { get; set; }
        public int Count { get; set; }
        public string DeclarantName { get; set; }
        public string Description { get; set; }
        public string DGMId { get; set; }
        public string EMSNo { get; set; }
        public string EMSProc { get; set; }
        public string ExceptedQuantities { get; set; }
        public string FlashPoint { get; set; }
        public int GoodsLineID { get; set; }
        public int GoodsLineNo { get; set; }
        /// <summary>
        /// Weights use two widths. GrossWeight, NetWeight, LQGrossWeight and TotalGross are int,
        /// while ItemGrossweight and ItemNetWeight are long, so values above int.MaxValue
        /// (2,147,483,647) fit only in the two item fields.
        /// </summary>
        public int GrossWeight { get; set; }
        public string IdentificationNo { get; set; }
        public long ItemGrossweight { get; set; }
        public long ItemNetWeight { get; set; }
        public ConsignorAPIDangerousGoodsKind Kind { get; set; }
        public string KindName { get; set; }
        public int KitAmount { get; set; }
        public string Labels { get; set; }
        public string LimitiedQuantities { get; set; }
        public int LQCount { get; set; }
        public int LQGrossWeight { get; set; }
        public ConsignorAPIDangerousGoodsMarinePollutant MarinePollutant { get; set; }
        public string MfagNo { get; set; }
        public string MixedPackingProvision { get; set; }
        public string Name { get; set; }
        public string NameRoad { get; set; }
        public string NameSea { get; set; }
        /// <summary>
        /// NEQ and Point are decimal, so fractional values keep their exact decimal digits, unlike
        /// the whole-number weight fields.
        /// </summary>
        public decimal NEQ { get; set; }
        public int NetWeight { get; set; }
        public string NOS { get; set; }
        public int OuterPackingAmount { get; set; }
        public int OuterPackingBundleID { get; set; }
        public string OuterPackingType { get; set; }
        public string OuterPackingTypeID { get; set; }
        public ConsignorAPIDangerousGoodsPackingGroup PackingGroup { get; set; }
        public string PackingGroupName { get; set; }
        public string PackingInstructions { get; set; }
        public int PackingTypeID { get; set; }
        public string PackingTypeKey { get; set; }
        public string PackingTypeName { get; set; }
        public string PageNo { get; set; }
        public decimal Point { get; set; }
        public string PortTankBulkContInstructions { get; set; }
        public string PortTankBulkcontSpecialProvisions { get; set; }
        public string SecondaryClasses { get; set; }
        public string ShipperReference { get; set; }
        public string ShortName { get; set; }
        public string SpecialPackingProvisions { get; set; }
        public string SpecialProvisions { get; set; }
        public string SpecialProvisionsBulk { get; set; }
        public string SpecialProvisionsHandling { get; set; }
        public string SpecialProvisionsOperation { get; set; }
        public string SpecialProvisionsPackages { get; set; }
        public string StowingCategory { get; set; }
        public int TARE { get; set; }
        public int TotalGross { get; set; }
        public string TransportCategory { get; set; }
        public string TransportInTank { get; set; }
        public int TransportMode { get; set; }
        public string TransportModeName { get; set; }
        /// <summary>
        /// UN is stored as an int, so it keeps no leading zeros and reads as 0 when absent, which
        /// cannot be told apart from an explicit 0.
        /// </summary>
        public int UN { get; set; }
        public string UnitOfMeasure { get; set; }
        public string UnitOfMeasureName { get; set; }
        public string Vehicle { get; set; }
        public int Vol { get; set; }
    }
}
