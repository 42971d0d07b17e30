/*
 * Maps one catalogue line for XmlSerializer: item identity, descriptions, dimensions, prices,
 * packaging, classification, media, category levels and many prefixed values, each bound to the
 * child element named in its attribute. Only MinimumQuantity, UnitPrice and RetailPrice are
 * numeric. Every other scalar is kept as raw text, so malformed values pass through and callers
 * must parse them. Nested objects stay null when their elements are absent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    [XmlRoot(ElementName = "Line")]
    public class Line
    {
        /// <summary>
        /// LineNo is text, not a number, so "010" and "10" stay different and sorting by it is
        /// string ordering.
        /// </summary>
        [XmlElement(ElementName = "LineNo")]
        public string LineNo { get; set; }
        /// <summary>
        /// Width, Height, Depth and NetContent are separate child objects, and each is null when
        /// its element is missing.
        /// </summary>
        [XmlElement(ElementName = "Width")]
        public Width Width { get; set; }
        [XmlElement(ElementName = "Height")]
        public Height Height { get; set; }
        [XmlElement(ElementName = "Depth")]
        public Depth Depth { get; set; }
        [XmlElement(ElementName = "NetContent")]
        public NetContent NetContent { get; set; }
        [XmlElement(ElementName = "ItemNo")]
        public string ItemNo { get; set; }
        [XmlElement(ElementName = "CustomerAgreementID")]
        public string CustomerAgreementID { get; set; }
        [XmlElement(ElementName = "ItemEanNo")]
        public string ItemEanNo { get; set; }
        [XmlElement(ElementName = "Description")]
        public string Description { get; set; }
        [XmlElement(ElementName = "Description2")]
        public string Description2 { get; set; }
        /// <summary>
        /// Weights are kept as strings, so a value like "1,5" is stored as given instead of failing
        /// to parse; converting it is left to callers.
        /// </summary>
        [XmlElement(ElementName = "GrossWeight")]
        public string GrossWeight { get; set; }
        [XmlElement(ElementName = "NetWeight")]
        public string NetWeight { get; set; }
        [XmlElement(ElementName = "Quantities")]
        public Quantities Quantities { get; set; }
        /// <summary>
        /// As an int, a missing element leaves 0, which can't be told apart from an explicit 0, and
        /// an empty or non-integer value such as "2.5" makes deserialization throw.
        /// </summary>
        [XmlElement(ElementName = "MinimumQuantity")]
        public int MinimumQuantity { get; set; }
        /// <summary>
        /// Element names match case-sensitively, so the input must use UnitofMeasure with the
        /// lowercase o exactly as written here.
        /// </summary>
        [XmlElement(ElementName = "UnitofMeasure")]
        public string UnitofMeasure { get; set; }
        /// <summary>
        /// Parsed culture-invariantly by XmlSerializer: "12.50" becomes 12.5, while "12,50" or an
        /// empty element makes deserialization throw, and a missing element leaves 0.
        /// </summary>
        [XmlElement(ElementName = "UnitPrice")]
        public double UnitPrice { get; set; }
        [XmlElement(ElementName = "BrandCode")]
        public string BrandCode { get; set; }
        [XmlElement(ElementName = "BrandName")]
        public string BrandName { get; set; }
        /// <summary>
        /// Follows the same parsing and default-0 rules as UnitPrice.
        /// </summary>
        [XmlElement(ElementName = "RetailPrice")]
        public double RetailPrice { get; set; }
        [XmlElement(ElementName = "CountryOfOrigin")]
        public string CountryOfOrigin { get; set; }
        [XmlElement(ElementName = "TaxSubtotals")]
        public TaxSubtotals TaxSubtotals { get; set; }

        /// <summary>
        /// Reuses the same References type as the document Body, here attached to a single line.
        /// </summary>
        [XmlElement(ElementName = "References")]
        public References References { get; set; }
        [XmlElement(ElementName = "TariffNo")]
        public string TariffNo { get; set; }
        /// <summary>
        /// The element name starts with a lowercase i and must match exactly. The value stays text,
        /// so "true", "1" or "Y" are each stored as written and never turned into a bool.
        /// </summary>
        [XmlElement(ElementName = "isOrderableUnit")]
        public string isOrderableUnit { get; set; }
        [XmlElement(ElementName = "Classification")]
        public Classification Classification { get; set; }
        [XmlElement(ElementName = "PackageMarks")]
        public PackageMarks PackageMarks { get; set; }
        [XmlElement(ElementName = "MediaData")]
        public MediaData MediaData { get; set; }
        [XmlElement(ElementName = "ProductCategory")]
        public string ProductCategory { get; set; }
        [XmlElement(ElementName = "DelPriority")]
        public string DelPriority { get; set; }
        [XmlElement(ElementName = "RequestNotification")]
        public string RequestNotification { get; set; }
        /// <summary>
        /// Pack counts are strings, so no parse failure can happen here, and an absent element
        /// gives null rather than 0.
        /// </summary>
        [XmlElement(ElementName = "UnitsperParcel")]
        public string UnitsperParcel { get; set; }
        [XmlElement(ElementName = "UnitsperInner")]
        public string UnitsperInner { get; set; }
        [XmlElement(ElementName = "UnitsperMaster")]
        public string UnitsperMaster { get; set; }
        /// <summary>
        /// The property name differs from the element name. In the XML this is Rensato_ItemLabel,
        /// not ItemLabel.
        /// </summary>
        [XmlElement(ElementName = "Rensato_ItemLabel")]
        public string ItemLabel { get; set; }
        [XmlElement(ElementName = "Alias")]
        public string Alias { get; set; }
        /// <summary>
        /// With XmlElement on a list, each ProductAttributeValuePairs element sits directly under
        /// Line with no wrapper and becomes one list entry.
        /// </summary>
        [XmlElement(ElementName = "ProductAttributeValuePairs")]
        public List<ProductAttributeValuePairs> ProductAttributeValuePairs { get; set; }
        /// <summary>
        /// With IsNullable = false, a null value is simply left out on output rather than written
        /// as an xsi:nil element.
        /// </summary>
        [XmlElement(ElementName = "ProductDataResources", IsNullable = false)]
        public ProductDataResources ProductDataResources { get; set; }
        /// <summary>
        /// The prefixed values from here through the price group are all strings kept verbatim,
        /// including amounts and quantities, so any numeric checks belong to callers.
        /// </summary>
        [XmlElement(ElementName = "Rensato_UOM")]
        public string Rensato_UOM { get; set; }
        [XmlElement(ElementName = "Rensato_UOM_LOGISTIC")]
        public string Rensato_UOM_LOGISTIC { get; set; }
        [XmlElement(ElementName = "Rensato_QUANTITY_UOM_LOGISTIC")]
        public string Rensato_QUANTITY_UOM_LOGISTIC { get; set; }
        [XmlElement(ElementName = "Rensato_STOCK")]
        public string Rensato_STOCK { get; set; }
        [XmlElement(ElementName = "Rensato_LEAD")]
        public string Rensato_LEAD { get; set; }
        [XmlElement(ElementName = "Rensato_PACKED")]
        public string Rensato_PACKED { get; set; }
        [XmlElement(ElementName = "Rensato_SUPPLIER_CATEGORY")]
        public string Rensato_SUPPLIER_CATEGORY { get; set; }
        [XmlElement(ElementName = "Rensato_COUNTRY_CODE")]
        public string Rensato_COUNTRY_CODE { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_ACTION")]
        public string Rensato_PRICE_ACTION { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_AMOUNT")]
        public string Rensato_PRICE_AMOUNT { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_CURRENCY")]
        public string Rensato_PRICE_CURRENCY { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_QUANTITY_UOM")]
        public string Rensato_PRICE_QUANTITY_UOM { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_COMPARE_PRICE")]
        public string Rensato_PRICE_COMPARE_PRICE { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_COMPARE_UOM")]
        public string Rensato_PRICE_COMPARE_UOM { get; set; }
        [XmlElement(ElementName = "Rensato_PRICE_CONTRACT_ITEM")]
        public string Rensato_PRICE_CONTRACT_ITEM { get; set; }
        /// <summary>
        /// Category names and ids for three levels are flat strings on the line, separate from the
        /// Body's ProductCategoryHierarchy; nothing here checks that the two agree.
        /// </summary>
        [XmlElement(ElementName = "ProductCategoryLevel1")]
        public string ProductCategoryLevel1 { get; set; }
        [XmlElement(ElementName = "ProductCategoryLevel2")]
        public string ProductCategoryLevel2 { get; set; }
        [XmlElement(ElementName = "ProductCategoryLevel3")]
        public string ProductCategoryLevel3 { get; set; }
        [XmlElement(ElementName = "ProductCategoryIdLevel1")]
        public string ProductCategoryIdLevel1 { get; set; }
        [XmlElement(ElementName = "ProductCategoryIdLevel2")]
        public string ProductCategoryIdLevel2 { get; set; }
        [XmlElement(ElementName = "ProductCategoryIdLevel3")]
        public string ProductCategoryIdLevel3 { get; set; }
        [XmlElement(ElementName = "TransactionConditionsCode")]
        public string TransactionConditionsCode { get; set; }
        /// <summary>
        /// The property name differs from the element name: each repeated
        /// ItemPriceByMinimumQuantity child, placed directly under Line, becomes one ItemPriceByMOQ
        /// entry.
        /// </summary>
        [XmlElement(ElementName = "ItemPriceByMinimumQuantity")]
        public List<ItemPriceByMOQ> ItemDeals { get; set; }
        /// <summary>
        /// Even without an attribute, XmlSerializer still maps this public read/write property,
        /// here to an element named PriceType, both when reading and when writing.
        /// </summary>
        public string PriceType { get; set; }
    }
}
