/*
 * Newtonsoft-annotated shapes for the product API. They cover a search result page, parent
 * products carrying child products, prices, multilingual attributes, and the bodies for search,
 * delete and stock updates. A parent can hold its children and a child can hold its parent, so the
 * same classes serve both nesting directions. Many properties use NullValueHandling.Ignore, so
 * unset reference and nullable values are left out when serialized with JsonConvert. Non-nullable
 * int and decimal values are always written.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace ValsaTor.EffectConnect.Models
{
    public class EffectConnectProducts
    {
        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }
        [JsonProperty("products")]
        public EffectConnectProduct[] Products { get; set; }
    }

    public class EffectConnectParentProduct
    {
        [JsonProperty("categoryIdentifiers")]
        public List<string> CategoryIdentifiers { get; set; }
        [JsonProperty("identifier")]
        public string Identifier { get; set; }
        [JsonProperty("title")]
        public Dictionary<string, string> Titles { get; set; }
        [JsonProperty("description")]
        public Dictionary<string, string> Descriptions { get; set; }
        [JsonProperty("brand")]
        public string Brand { get; set; }
        [JsonProperty("images")]
        public List<string> Images { get; set; }
        /// <summary>
        /// Only Products is omitted when null, so a parent can be sent without children. The
        /// parent's other fields are written as null when unset.
        /// </summary>
        [JsonProperty("products", NullValueHandling = NullValueHandling.Ignore)]
        public List<EffectConnectProduct> Products { get; set; }
    }

    public class EffectConnectProduct
    {
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }
        /// <summary>
        /// Lets a product in a search result carry its parent, reusing the parent type.
        /// </summary>
        [JsonProperty("productParent", NullValueHandling = NullValueHandling.Ignore)]
        public EffectConnectParentProduct ProductParent { get; set; }
        [JsonProperty("sku", NullValueHandling = NullValueHandling.Ignore)]
        public string Sku { get; set; }
        [JsonProperty("ean", NullValueHandling = NullValueHandling.Ignore)]
        public string Ean { get; set; }
        [JsonProperty("prices", NullValueHandling = NullValueHandling.Ignore)]
        public EffectConnectProductPrices Prices { get; set; }
        /// <summary>
        /// Stock is a non-nullable int, so Ignore never applies here and an unset stock is sent as
        /// 0.
        /// </summary>
        [JsonProperty("stock", NullValueHandling = NullValueHandling.Ignore)]
        public int Stock { get; set; }
        /// <summary>
        /// Weight is nullable, so, unlike Stock, it can be left out of the JSON.
        /// </summary>
        [JsonProperty("weight", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Weight { get; set; }
        [JsonProperty("deliveryTime", NullValueHandling = NullValueHandling.Ignore)]
        public string DeliveryTime { get; set; }
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Titles { get; set; }
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Descriptions { get; set; }
        [JsonProperty("images", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Images { get; set; }
        [JsonProperty("attributes", NullValueHandling = NullValueHandling.Ignore)]
        public List<EffectConnectProductAttribute> Attributes { get; set; }
    }

    public class EffectConnectProductPrices
    {
        /// <summary>
        /// All three prices are non-nullable decimals, so any price left unset is sent as 0.
        /// </summary>
        [JsonProperty("salePrice", NullValueHandling = NullValueHandling.Ignore)]
        public decimal SalePrice { get; set; }
        [JsonProperty("originalPrice", NullValueHandling = NullValueHandling.Ignore)]
        public decimal OriginalPrice { get; set; }
        [JsonProperty("costPrice", NullValueHandling = NullValueHandling.Ignore)]
        public decimal CostPrice { get; set; }
    }

    public class EffectConnectProductAttribute
    {
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Name { get; set; }
        [JsonProperty("values", NullValueHandling = NullValueHandling.Ignore)]
        public List<EffectConnectProductAttributeValue> Values { get; set; }
    }

    public class EffectConnectProductAttributeValue
    {
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Value { get; set; }
    }

    public class EffectConnectDeleteProductsRequest
    {
        [JsonProperty("productIdentifiers")]
        public List<EffectConnectDeleteProductsRequestProductidentifier> ProductIdentifiers { get; set; }

    }

    /// <summary>
    /// Pairs an identifier type with its value, in the same shape as the inventory identifier.
    /// </summary>
    public class EffectConnectDeleteProductsRequestProductidentifier
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("identifier")]
        public string Identifier { get; set; }
    }

    public class EffectConnectProductSearchRequest
    {
        [JsonProperty("productParentApiIdentifiers", NullValueHandling = NullValueHandling.Ignore)]
        public string[] ProductParentApiIdentifiers { get; set; }
        [JsonProperty("retrieveAttributes")]
        public bool RetrieveAttributes { get; set; }
    }

    public class EffectConnectUpdateInventoryRequest
    {
        [JsonProperty("identifier")]
        public EffectConnectUpdateInventoryRequestIdentifier Identifier { get; set; }
        [JsonProperty("stock")]
        public int Stock { get; set; }
    }

    public class EffectConnectUpdateInventoryRequestIdentifier
    {
        /// <summary>
        /// There is no parameterless constructor, so both values must be given when the object is
        /// created. The inventory handler passes "PRODUCT_API_IDENTIFIER" as the type.
        /// </summary>
        public EffectConnectUpdateInventoryRequestIdentifier(string type, string identifier)
        {
            this.Type = type;
            this.Identifier = identifier;
        }

        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("identifier")]
        public string Identifier { get; set; }
    }
}
