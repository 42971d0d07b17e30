/*
 * Defines the JSON data shapes for inventory rows in OData form and for the articles, customers,
 * gift certificates and parameter settings of a POS service. BcPosItemsInventory is one OData
 * page, and its value list holds BCPosItemInventory rows. To create articles, DdDVariant lists
 * nest inside DdDCreateArticle, which nests inside DdDCreateArticles. Updates use a parallel pair
 * of types. Fields marked JsonIgnore stay on the object for local bookkeeping but are left out of
 * the serialized body. ParameterConfig describes, per group, the ten slots that match the
 * styleParameter and variantParameter fields of the article types.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ValsaTor.POS.Models
{
    /// <summary>
    /// An inventory adjustment for one item at one location, carrying a quantity change rather than
    /// a stock level. C# names are case sensitive, so it is a distinct type from BCPosItemInventory
    /// below. The string passed to JsonObject is a Newtonsoft container id, not a property name, so
    /// it neither wraps nor renames the JSON.
    /// </summary>
    [JsonObject("Rootobject")]
    public class BcPosItemInventory
    {
        public string itemNo { get; set; }
        public decimal adjustmentQty { get; set; }
        public string locationCode { get; set; }
        public string description { get; set; }
    }

    [JsonObject("Root")]
    public class BcPosItemsInventory
    {

        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }

        [JsonProperty("@odata.nextLink")]
        public string odatanextLink { get; set; }

        /// <summary>
        /// Holds BCPosItemInventory with an upper-case C, the row that carries a stock level, not
        /// the adjustment type above.
        /// </summary>
        public List<BCPosItemInventory> value { get; set; }
    }


    [JsonObject("Values")]
    public class BCPosItemInventory
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string itemNo { get; set; }
        public string locationCode { get; set; }
        public decimal inventory { get; set; }
    }

    /// <summary>
    /// One flat article from the POS service. It combines style-level fields (styleId, style
    /// prices, styleParameter1 to 5) with a single variant's fields (variantId, barcode, variant
    /// prices, variantParameter1 to 5).
    /// </summary>
    public class DdDArticle
    {
        public int groupId { get; set; }
        public int styleId { get; set; }
        public int supplierId { get; set; }
        public int itemGroupId { get; set; }
        public int itemGroup { get; set; }
        public int variantId { get; set; }
        public string barcode { get; set; }

        public decimal styleSalesPrice { get; set; }
        public decimal styleCostPrice { get; set; }
        public decimal salesPrice { get; set; }
        public decimal costPrice { get; set; }
        public decimal variantSalesPrice { get; set; }
        public decimal variantCostPrice { get; set; }

        public string styleParameter1 { get; set; }
        public string styleParameter2 { get; set; }
        public string styleParameter3 { get; set; }
        public string styleParameter4 { get; set; }
        public string styleParameter5 { get; set; }
        public string variantParameter1 { get; set; }
        public string variantParameter2 { get; set; }
        public string variantParameter3 { get; set; }
        public string variantParameter4 { get; set; }
        public string variantParameter5 { get; set; }


    }


    /// <summary>
    /// One page of articles as the POS service returns it, with the number of pages in all.
    /// </summary>
    public class DdDArticles
    {
        public int totalNumberOfPages { get; set; }
        public List<DdDArticle> results { get; set; }
    }

/// <summary>
/// Request wrapper that serializes to an object with one articleArray property holding the articles
/// to create.
/// </summary>
public class DdDCreateArticles
    {
        public DdDCreateArticle[] articleArray { get; set; }
    }

    public class DdDCreateArticle
    {
        /// <summary>
        /// command and datahubRowId live only on the object in code; JsonIgnore keeps them out of
        /// the request JSON.
        /// </summary>
        [JsonIgnore]
        public string command { get; set; }

        [JsonIgnore]
        public int datahubRowId { get; set; }
        public int groupId { get; set; }
        public int supplierId { get; set; }
        public int itemGroup { get; set; }
        public bool matchOnEan { get; set; }
        public string styleParameter1 { get; set; }
        public string styleParameter2 { get; set; }
        public string styleParameter3 { get; set; }
        public string styleParameter4 { get; set; }
        public string styleParameter5 { get; set; }
        public decimal salesPrice { get; set; }
        public decimal costPrice { get; set; }

        /// <summary>
        /// Variants are serialized here, so one create body carries the style and all its variants.
        /// Each variant's variantId is ignored, so only its EAN, parameters and prices are sent.
        /// </summary>
        public List<DdDVariant> variantInformation { get; set; }

    }

    public class DdDVariant
    {
        [JsonIgnore]
        public int variantId { get; set; }
        public string eAN { get; set; }
        public string variantParameter1 { get; set; }
        public string variantParameter2 { get; set; }
        public string variantParameter3 { get; set; }
        public string variantParameter4 { get; set; }
        public string variantParameter5 { get; set; }
        public decimal salesPrice { get; set; }
        public decimal costPrice { get; set; }
    }

    /// <summary>
    /// Same fields as DdDCreateArticle, except that it identifies the article by styleId instead of
    /// groupId.
    /// </summary>
    public class DdDUpdateArticle
    {
        [JsonIgnore]
        public string command { get; set; }

        [JsonIgnore]
        public int datahubRowId { get; set; }

        public int styleId { get; set; }
        public int supplierId { get; set; }
        public int itemGroup { get; set; }
        public bool matchOnEan { get; set; }
        public string styleParameter1 { get; set; }
        public string styleParameter2 { get; set; }
        public string styleParameter3 { get; set; }
        public string styleParameter4 { get; set; }
        public string styleParameter5 { get; set; }
        public decimal salesPrice { get; set; }
        public decimal costPrice { get; set; }

        /// <summary>
        /// Because of JsonIgnore, a serialized update carries only style-level fields, and any
        /// variants in this list are not part of that JSON.
        /// </summary>
        [JsonIgnore]
        public List<DdDUpdateVariant> variantInformation { get; set; }
    }

    public class DdDUpdateVariant
    {
        [JsonIgnore]
        public int variantId { get; set; }
        public string eAN { get; set; }
        public string variantParameter1 { get; set; }
        public string variantParameter2 { get; set; }
        public string variantParameter3 { get; set; }
        public string variantParameter4 { get; set; }
        public string variantParameter5 { get; set; }
        public decimal salesPrice { get; set; }
        public decimal costPrice { get; set; }
    }

/// <summary>
/// variantId is a string here, unlike the int variantId on the article types.
/// </summary>
public class DdDBarChange
    {
        public int SourceRowID { get; set; }
        public string SourceTable { get; set; }
        public string CCItemnumber { get; set; }
        public string retailItemNumber { get; set; }
        public string BARSALES { get; set; }
        public string variantId { get; set; }

    }

    public class DdDCustomer
    {
        /// <summary>
        /// Sets the name and address fields from the arguments and starts CreditMax and Amount at
        /// 0.00 and Discount at 0. A new customer therefore has zero values for those three until
        /// they are set.
        /// </summary>
        public DdDCustomer(int accountNumber, string name, string attention, string address1, string address2, string zipCity)
        {
            this.AccountNumber = accountNumber;
            this.Name = name;
            this.Attention = attention;
            this.Address1 = address1;
            this.Address2 = address2;
            this.ZipCity = zipCity;
            this.CreditMax = 0.00m;
            this.Amount = 0.00m;
            this.Discount = 0;
        }

        public int AccountNumber { get; set; }
        public string Name { get; set; }

        public string Attention { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string ZipCity { get; set; }

        public decimal CreditMax { get; set; }

        public decimal Amount { get; set; }

        public  int Discount { get; set; }
    }

    #region GiftCertificates

    public class GiftCertificate
    {
        /// <summary>
        /// This is the System.Text.Json ignore attribute, so it applies when System.Text.Json
        /// serializes the object. Newtonsoft's serializer does not read it.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public int dataHubRowId { get; set; }

        public string voucherNumber { get; set; }

        public string alternativeVoucherNumber { get; set; }

        public decimal amount { get; set; }
        public string state { get; set; }

        public int issuedAtShopId { get; set; }
        public int redeemedAtShopId { get; set; }

        public int issuedTransactionNumber { get; set; }
        public int redeemedTransactionNumber { get; set; }
        /// <summary>
        /// DateTime is not nullable, so a date missing from incoming JSON stays at
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime issuedDate { get; set; }
        public DateTime redeemedDate { get; set; }

    }
    #endregion


    public class DdDItemGroups
    {
        public int groupId { get; set; }
        public int id { get; set; }
        public string description { get; set; }
        public string posText { get; set; }
        public int vatType { get; set; }
        public int barcodeType { get; set; }
        public string controlType { get; set; }
        public bool eanOn { get; set; }
    }
    public class DdDTransType
    {
        public string description { get; set; }
        public int transactionType { get; set; }
    }

    /// <summary>
    /// Gives, for one group, a name and a maximum content length for each of the ten parameter
    /// slots. Each slot has its own class with the same two properties, so a value of one slot's
    /// type cannot be assigned to another slot without copying.
    /// </summary>
    public class ParameterConfig
    {
        public int groupId { get; set; }
        public Styleparameter1 styleParameter1 { get; set; }
        public Styleparameter2 styleParameter2 { get; set; }
        public Styleparameter3 styleParameter3 { get; set; }
        public Styleparameter4 styleParameter4 { get; set; }
        public Styleparameter5 styleParameter5 { get; set; }
        public Variantparameter1 variantParameter1 { get; set; }
        public Variantparameter2 variantParameter2 { get; set; }
        public Variantparameter3 variantParameter3 { get; set; }
        public Variantparameter4 variantParameter4 { get; set; }
        public Variantparameter5 variantParameter5 { get; set; }
    }

    public class Styleparameter1
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Styleparameter2
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Styleparameter3
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Styleparameter4
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Styleparameter5
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Variantparameter1
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Variantparameter2
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Variantparameter3
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Variantparameter4
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

    public class Variantparameter5
    {
        public string name { get; set; }
        public int maxContentLength { get; set; }
    }

}
