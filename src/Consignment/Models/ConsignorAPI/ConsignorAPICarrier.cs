/*
 * Plain data classes that Newtonsoft.Json fills from a carrier products response: the root holds
 * carriers, each carrier holds subcarriers and external documents, each subcarrier holds products,
 * and each product holds detail groups (with their details), services and goods types. No class
 * has behaviour, and every property carries a JsonProperty name, so the wire key is fixed by the
 * attribute string and the C# name can differ from it. Any array key missing from the JSON leaves
 * its property null rather than empty, so code walking the tree must check each level before
 * iterating.
 */
namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    using Newtonsoft.Json;

    /// <summary>
    /// Root object; Carriers stays null if the response has no Carriers key.
    /// </summary>
    public class ConsignorAPIProductsResponse
    {
        [JsonProperty("Carriers")]
        public ConsignorAPICarrier[] Carriers { get; set; }
    }

    public class ConsignorAPICarrier
    {
        /// <summary>
        /// Nullable, so a missing or JSON null concept ID reads as null, while the non-nullable
        /// CarrierCSID below reads a missing key as 0 and fails deserialization on an explicit
        /// null.
        /// </summary>
        [JsonProperty("CarrierConceptID")]
        public int? CarrierConceptID { get; set; }
        
        [JsonProperty("CarrierCSID")]
        public int CarrierCSID { get; set; }
        
        [JsonProperty("CountryCode")]
        public string CountryCode { get; set; }
        
        [JsonProperty("CarrierFullName")]
        public string CarrierFullName { get; set; }
        
        [JsonProperty("CarrierShortName")]
        public string CarrierShortName { get; set; }
        
        /// <summary>
        /// The JSON key Icon is bound to CarrierIcon; renaming the property keeps the wire format,
        /// while changing the attribute string does not.
        /// </summary>
        [JsonProperty("Icon")]
        public string CarrierIcon { get; set; }
        
        [JsonProperty("Subcarriers")]
        public ConsignorAPISubCarrier[] SubCarriers { get; set; }
        
        [JsonProperty("ExternalDocuments")]
        public ConsignorAPICarrierExternalDocument[] ExternalDocuments { get; set; }
    }

    public class ConsignorAPISubCarrier
    {
        /// <summary>
        /// Same pattern as the carrier: a nullable concept ID, and a non-nullable CSID that
        /// defaults to 0 when the key is absent.
        /// </summary>
        [JsonProperty("SubcarrierConceptID")]
        public int? SubCarrierConceptID { get; set; }
        
        [JsonProperty("SubcarrierCSID")]
        public int SubCarrierCSID { get; set; }
        
        [JsonProperty("SubcarrierName")]
        public string SubCarrierName { get; set; }
        
        [JsonProperty("Icon")]
        public string SubCarrierIcon { get; set; }
        
        [JsonProperty("Products")]
        public ConsignorAPISubCarrierProduct[] Products { get; set; }
    }

    /// <summary>
    /// Has the same field set and JSON keys as ConsignorAPISubCarrierProductPriceCalculation
    /// further down, so a change to the keys of one is not reflected in the other.
    /// </summary>
    public class ConsignorAPISubCarrierPriceCalculation
    {
        /// <summary>
        /// This and the other Enabled fields are ints, not bools, so callers receive the raw number
        /// and must decide for themselves which values count as on.
        /// </summary>
        [JsonProperty("Enabled")]
        public int Enabled { get; set; }
        
        [JsonProperty("Index1")]
        public int Index1 { get; set; }
        
        [JsonProperty("Index2")]
        public int Index2 { get; set; }
        
        [JsonProperty("Index1AppliesTo")]
        public string Index1AppliesTo { get; set; }
        
        [JsonProperty("Index2AppliesTo")]
        public string Index2AppliesTo { get; set; }
        
        /// <summary>
        /// Price types arrive as string arrays; a missing key leaves them null.
        /// </summary>
        [JsonProperty("Price1Type")]
        public string[] Price1Type { get; set; }
        
        [JsonProperty("Price2Type")]
        public string[] Price2Type { get; set; }
        
        [JsonProperty("Price1Enabled")]
        public int Price1Enabled { get; set; }
        
        [JsonProperty("Price2Enabled")]
        public int Price2Enabled { get; set; }
        
        [JsonProperty("DealNumberValue")]
        public string DealNumberValue { get; set; }
        
        [JsonProperty("DealNumberEnabled")]
        public int DealNumberEnabled { get; set; }
        
        [JsonProperty("UserNameEnabled")]
        public int UserNameEnabled { get; set; }
        
        [JsonProperty("UserName")]
        public string UserName { get; set; }
        
        [JsonProperty("PasswordEnabled")]
        public int PasswordEnabled { get; set; }
        
        [JsonProperty("Password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// One product of a subcarrier; its nested arrays list the detail groups, services and goods
    /// types returned for it.
    /// </summary>
    public class ConsignorAPISubCarrierProduct
    {
        /// <summary>
        /// Unlike the carrier and subcarrier concept IDs, this one is non-nullable, so a missing
        /// key gives 0 and a JSON null fails deserialization.
        /// </summary>
        [JsonProperty("ProdConceptID")]
        public int ProductConceptID { get; set; }
        
        [JsonProperty("ProdCSID")]
        public int ProductCSID { get; set; }
        
        [JsonProperty("ProdName")]
        public string ProductName { get; set; }
        
        /// <summary>
        /// Five separate file-code slots map one-to-one to the keys ProdFileCode through
        /// ProdFileCode5; there is no list form.
        /// </summary>
        [JsonProperty("ProdFileCode")]
        public string ProductFileCode { get; set; }
        
        [JsonProperty("ProdFileCode2")]
        public string ProductFileCode2 { get; set; }
        
        [JsonProperty("ProdFileCode3")]
        public string ProductFileCode3 { get; set; }
        
        [JsonProperty("ProdFileCode4")]
        public string ProductFileCode4 { get; set; }
        
        [JsonProperty("ProdFileCode5")]
        public string ProductFileCode5 { get; set; }
        
        /// <summary>
        /// The JSON keys AllowDG and AllowCOD bind to longer C# names, and all three allow flags
        /// stay ints like the other switches.
        /// </summary>
        [JsonProperty("AllowDG")]
        public int AllowDangerousGoods { get; set; }
        
        [JsonProperty("AllowInsurance")]
        public int AllowInsurance { get; set; }
        
        [JsonProperty("AllowCOD")]
        public int AllowCashOnDelivery { get; set; }
        
        [JsonProperty("DetailGroups")]
        public ConsignorAPISubCarrierProductDetailGroup[] DetailGroups { get; set; }
        
        [JsonProperty("Services")]
        public ConsignorAPISubCarrierProductService[] Services { get; set; }
        
        [JsonProperty("ProdAvailableAsReturn")]
        public int ProdAvailableAsReturn { get; set; }
        
        [JsonProperty("GoodsTypes")]
        public ConsignorAPISubCarrierProductGoodsType[] GoodsTypes { get; set; }
        
        [JsonProperty("SupportsDropPoint")]
        public int SupportsDropPoint { get; set; }
    }

    /// <summary>
    /// Same fields and JSON keys as ConsignorAPISubCarrierPriceCalculation, kept as a separate
    /// type.
    /// </summary>
    public class ConsignorAPISubCarrierProductPriceCalculation
    {
        [JsonProperty("Enabled")]
        public int Enabled { get; set; }
        
        [JsonProperty("Index1")]
        public int Index1 { get; set; }
        
        [JsonProperty("Index2")]
        public int Index2 { get; set; }
        
        [JsonProperty("Index1AppliesTo")]
        public string Index1AppliesTo { get; set; }
        
        [JsonProperty("Index2AppliesTo")]
        public string Index2AppliesTo { get; set; }
        
        [JsonProperty("Price1Type")]
        public string[] Price1Type { get; set; }
        
        [JsonProperty("Price2Type")]
        public string[] Price2Type { get; set; }
        
        [JsonProperty("Price1Enabled")]
        public int Price1Enabled { get; set; }
        
        [JsonProperty("Price2Enabled")]
        public int Price2Enabled { get; set; }
        
        [JsonProperty("DealNumberValue")]
        public string DealNumberValue { get; set; }
        
        [JsonProperty("DealNumberEnabled")]
        public int DealNumberEnabled { get; set; }
        
        [JsonProperty("UserNameEnabled")]
        public int UserNameEnabled { get; set; }
        
        [JsonProperty("UserName")]
        public string UserName { get; set; }
        
        [JsonProperty("PasswordEnabled")]
        public int PasswordEnabled { get; set; }
        
        [JsonProperty("Password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// Groups product details under a label; Listing is kept as a raw string, and Details is null
    /// when the key is absent.
    /// </summary>
    public class ConsignorAPISubCarrierProductDetailGroup
    {
        [JsonProperty("DetailGroupID")]
        public int DetailGroupID { get; set; }
        
        [JsonProperty("Label")]
        public string Label { get; set; }
        
        [JsonProperty("Listing")]
        public string Listing { get; set; }
        
        [JsonProperty("Details")]
        public ConsignorAPISubCarrierProductDetailGroupDetail[] Details { get; set; }
    }

    public class ConsignorAPISubCarrierProductDetailGroupDetail
    {
        [JsonProperty("DetailID")]
        public int DetailID { get; set; }
        
        [JsonProperty("Label")]
        public string Label { get; set; }
        
        /// <summary>
        /// DataType is an integer code passed through unchanged; nothing here maps it to a type.
        /// </summary>
        [JsonProperty("DataType")]
        public int DataType { get; set; }
    }

    /// <summary>
    /// The int flags Restricted, Default, RefreshDropPoint and ReadOnly are passed through as raw
    /// numbers, like the product switches.
    /// </summary>
    public class ConsignorAPISubCarrierProductService
    {
        [JsonProperty("ServiceID")]
        public int ServiceID { get; set; }
        
        [JsonProperty("ServiceName")]
        public string ServiceName { get; set; }
        
        [JsonProperty("CategoryID")]
        public int CategoryID { get; set; }
        
        [JsonProperty("GroupID")]
        public int GroupID { get; set; }
        
        [JsonProperty("Kind")]
        public int Kind { get; set; }
        
        [JsonProperty("ServiceCode")]
        public string ServiceCode { get; set; }
        
        [JsonProperty("Restricted")]
        public int Restricted { get; set; }
        
        [JsonProperty("Default")]
        public int Default { get; set; }
        
        [JsonProperty("RefreshDropPoint")]
        public int RefreshDropPoint { get; set; }
        
        [JsonProperty("ReadOnly")]
        public int ReadOnly { get; set; }
    }

    /// <summary>
    /// Two key strings and a keyword, each an optional string that stays null when absent.
    /// </summary>
    public class ConsignorAPISubCarrierProductGoodsType
    {
        [JsonProperty("GoodsTypeID")]
        public int GoodsTypeID { get; set; }
        
        [JsonProperty("GoodsTypeKey1")]
        public string GoodsTypeKey1 { get; set; }
        
        [JsonProperty("GoodsTypeKey2")]
        public string GoodsTypeKey2 { get; set; }
        
        [JsonProperty("GoodsTypeKeyword")]
        public string GoodsTypeKeyword { get; set; }
    }

    /// <summary>
    /// One kind of external document for a carrier; AllowedFileExtensions is a single string, not
    /// an array, so any splitting of it is up to the caller.
    /// </summary>
    public class ConsignorAPICarrierExternalDocument
    {
        [JsonProperty("Type")]
        public string Type { get; set; }
        
        [JsonProperty("Default")]
        public int Default { get; set; }
        
        [JsonProperty("Description")]
        public string Description { get; set; }
        
        [JsonProperty("AllowedFileExtensions")]
        public string AllowedFileExtensions { get; set; }
    }
}
