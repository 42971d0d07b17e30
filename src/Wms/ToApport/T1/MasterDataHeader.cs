/*
 * Defines the XML shape of a material master-data message for XmlSerializer, plus DataAnnotations
 * rules that only take effect when an object is passed to a separate validator. A single Header
 * root carries the material as attributes. Under it come repeated Detail elements, each with its
 * own Detailinformation children, then optional DetailMaterialVariant and InterfaceMessage
 * elements. Value-typed attributes are paired with a FooSpecified flag. The serializer reads that
 * flag to decide whether to write the attribute, and sets it when it reads one.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.ToApport.T1
{
    /// <summary>
    /// The root element is Header and its schema type HeaderType, both in no namespace. The CLR
    /// class name never appears in the XML, so renaming the class leaves the wire format unchanged.
    /// </summary>
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace = "")]
    [System.Xml.Serialization.XmlRootAttribute("Header", Namespace = "")]
    public class MasterDataHeader
    {
        /// <summary>
        /// Material is one of two header strings, with Typename, that must be non-blank. Required
        /// with AllowEmptyStrings false rejects null, empty and whitespace-only values, and the
        /// length must be 1 to 30 characters.
        /// </summary>
        [MinLength(1), MaxLength(30)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Material")]
        public string Material { get; set; }

        /// <summary>
        /// AllowEmptyStrings true makes Required reject only null, so an empty Desc1 passes. A null
        /// string is not written at all, and an absent attribute leaves the property null when
        /// read.
        /// </summary>
        [MaxLength(40)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Desc1")]
        public string Desc1 { get; set; }

        [MaxLength(40)]
        [System.Xml.Serialization.XmlAttributeAttribute("Desc2")]
        public string Desc2 { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("Materialgroup")]
        public string Materialgroup { get; set; }

        [MaxLength(10)]
        [System.Xml.Serialization.XmlAttributeAttribute("Materialtype")]
        public string Materialtype { get; set; }

        /// <summary>
        /// The C# name differs from the XML attribute name Base_uom. Only the string in the
        /// attribute decides the wire format.
        /// </summary>
        [MaxLength(10)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Base_uom")]
        public string BaseUom { get; set; }

        /// <summary>
        /// RegularExpression must match the whole value, so only "1" or "2" pass, and "12" or " 1"
        /// fail. Null and empty values skip this check.
        /// </summary>
        [RegularExpression("1|2")]
        [System.Xml.Serialization.XmlAttributeAttribute("Uom_type")]
        public string UomType { get; set; }

        /// <summary>
        /// When non-empty, State must be exactly 1, 2 or 5. Required with empty strings allowed
        /// fails only on null, so an empty State passes both checks.
        /// </summary>
        [RegularExpression("1|2|5")]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("State")]
        public string State { get; set; }

        /// <summary>
        /// A decimal is never null, so without the paired flag the serializer would always write
        /// it, for example Costprice="0" for an unset price.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Costprice")]
        public decimal Costprice { get; set; }

        /// <summary>
        /// XmlSerializer links this flag to Costprice by the Specified suffix. It writes Costprice
        /// only when the flag is true, and sets the flag to true when it reads the attribute.
        /// XmlIgnore keeps the flag itself out of the XML. Every later FooSpecified follows the
        /// same rule.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CostpriceSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Salesprice")]
        public decimal Salesprice { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalespriceSpecified { get; set; }

        [MaxLength(10)]
        [System.Xml.Serialization.XmlAttributeAttribute("Warehousearea")]
        public string Warehousearea { get; set; }

        /// <summary>
        /// Bestbeforedate is a flag written as true or false. Like the other value-typed
        /// attributes, it is sent only when BestbeforedateSpecified is set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Bestbeforedate")]
        public bool Bestbeforedate { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BestbeforedateSpecified { get; set; }

        /// <summary>
        /// Kept as a string with no length or pattern rule, so any text passes validation.
        /// PickNumber, TestSamples and MaxLocations behave the same way.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("DurabilityDays")]
        public string DurabilityDays { get; set; }

        /// <summary>
        /// Whole-value match: only 0, 1 or 2 pass, as do null and empty values. Serial below
        /// follows the same rule.
        /// </summary>
        [RegularExpression("0|1|2")]
        [System.Xml.Serialization.XmlAttributeAttribute("Batch")]
        public string Batch { get; set; }

        [RegularExpression("0|1|2")]
        [System.Xml.Serialization.XmlAttributeAttribute("Serial")]
        public string Serial { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("PickNumber")]
        public string PickNumber { get; set; }

        /// <summary>
        /// No range rule applies, so any decimal, negative included, passes validation.
        /// Underlimit_pct follows the same rule.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Overlimit_pct")]
        public decimal OverlimitPct { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverlimitPctSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Underlimit_pct")]
        public decimal UnderlimitPct { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnderlimitPctSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("CaptureBatchCountryOfOrigin")]
        public bool CaptureBatchCountryOfOrigin { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CaptureBatchCountryOfOriginSpecified { get; set; }

        [MaxLength(1000)]
        [System.Xml.Serialization.XmlAttributeAttribute("Info")]
        public string Info { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("Style")]
        public string Style { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("Colour")]
        public string Colour { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("Size")]
        public string Size { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Packaging")]
        public bool Packaging { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PackagingSpecified { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("PackagingGroup")]
        public string PackagingGroup { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("StackablePallet")]
        public bool StackablePallet { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StackablePalletSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Hazardous")]
        public bool Hazardous { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HazardousSpecified { get; set; }

        /// <summary>
        /// The XML attribute name contains a hyphen, which a C# identifier cannot, so the property
        /// is UnNumber while the XML keeps UN-number.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("UN-number")]
        public string UnNumber { get; set; }

        /// <summary>
        /// MaxLength(1) allows a single character or an empty value, and no pattern limits which
        /// character.
        /// </summary>
        [MaxLength(1)]
        [System.Xml.Serialization.XmlAttributeAttribute("ABCGroup")]
        public string AbcGroup { get; set; }

        [MaxLength(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("PlacementArea")]
        public string PlacementArea { get; set; }

        [MaxLength(2)]
        [System.Xml.Serialization.XmlAttributeAttribute("MaterialManagementCode")]
        public string MaterialManagementCode { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("TestSamples")]
        public string TestSamples { get; set; }

        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Sequence")]
        public string Sequence { get; set; }

        [MaxLength(100)]
        [System.Xml.Serialization.XmlAttributeAttribute("EcatalogLink")]
        public string EcatalogLink { get; set; }

        [MaxLength(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("AutoStoreService")]
        public string AutoStoreService { get; set; }

        [MaxLength(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Binsize")]
        public string Binsize { get; set; }

        /// <summary>
        /// The AutoStore quantities have no rule tying Min, Max and Qty to each other. Each is sent
        /// only with its own Specified flag.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("AutoStoreQty")]
        public decimal AutoStoreQty { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoStoreQtySpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("MaxLocations")]
        public string MaxLocations { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("AutoStoreMin")]
        public decimal AutoStoreMin { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoStoreMinSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("AutoStoreMax")]
        public decimal AutoStoreMax { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoStoreMaxSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Fragile")]
        public bool Fragile { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FragileSpecified { get; set; }

        /// <summary>
        /// XmlElement on a list writes each entry as its own Detail element directly under Header,
        /// with no wrapping element. The property has no setter, so the serializer adds read
        /// entries to this pre-created list. Required always passes because the list is never null,
        /// even when empty.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlElementAttribute("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<MasterDataDetail> Detail { get; } = new System.Collections.Generic.List<MasterDataDetail>();

        [System.Xml.Serialization.XmlElementAttribute("DetailMaterialVariant", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<DetailMaterialVariantType> DetailMaterialVariant { get; } = new System.Collections.Generic.List<DetailMaterialVariantType>();
        
        /// <summary>
        /// Computed from the list, so it cannot be set directly. It is true only once at least one
        /// variant has been added.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DetailMaterialVariantSpecified { get {return this.DetailMaterialVariant.Count != 0;}  }

        [System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new System.Collections.Generic.List<InterfaceMessageType>();
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterfaceMessageSpecified { get {return this.InterfaceMessage.Count != 0;}  }
        
        #region duplicate code

        /// <summary>
        /// Type is fixed to "1" for this message. An empty Type still passes both checks, while
        /// null fails Required.
        /// </summary>
        [RegularExpression("1")]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type { get; set; }
        
        [MinLength(1), MaxLength(50)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
        public string Typename { get; set; }
        
        /// <summary>
        /// Created has no Specified flag, so it is always written, as DateTime.MinValue if never
        /// set. DataType dateTime selects the xs:dateTime text form, and Required cannot fail on a
        /// non-nullable DateTime.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
        public System.DateTime Created { get; set; }
        #endregion

    }

    /// <summary>
    /// Has no XmlRoot, so it is only read or written as a Detail child of a Header.
    /// </summary>
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace = "")]
    public class MasterDataDetail
    {
        /// <summary>
        /// Serialized as repeated Detailinformation elements inside their Detail element. Because
        /// the property is read-only, reading adds to this list instance.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Detailinformation", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<MasterDataDetailinformation> Detailinformation { get; } = new System.Collections.Generic.List<MasterDataDetailinformation>();

        #region duplicate code
        [MinLength(1), MaxLength(10)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Uom")]
        public string Uom { get; set; }

        /// <summary>
        /// Required cannot fail on a decimal. With no Specified flag, Baseqty is always written, as
        /// 0 when unset.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Baseqty")]
        public decimal Baseqty { get; set; }

        /// <summary>
        /// Length, Width, Height, Weight, Volume and NetWeight each go out only when their flag is
        /// true. No range rule stops zero or negative values.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Length")]
        public decimal Length { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LengthSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Width")]
        public decimal Width { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WidthSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Height")]
        public decimal Height { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeightSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Weight")]
        public decimal Weight { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Volume")]
        public decimal Volume { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VolumeSpecified { get; set; }

        [MaxLength(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("PackagingMaterial")]
        public string PackagingMaterial { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Reweight")]
        public bool Reweight { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReweightSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("NetWeight")]
        public decimal NetWeight { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NetWeightSpecified { get; set; }
        #endregion

        /// <summary>
        /// Matched to Detailinformation by name even though it is declared later. It is true only
        /// when entries exist.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DetailinformationSpecified { get {return this.Detailinformation.Count != 0;}  }
        
        /// <summary>
        /// XmlIgnore keeps Material out of the XML in both directions. It is never written inside
        /// Detail, and a deserialized Detail leaves it null, so code that relies on it must fill it
        /// after reading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Material { get; set; }
    }

    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("DetailinformationType", Namespace = "")]
    public class MasterDataDetailinformation
    {

        #region duplicate code
        /// <summary>
        /// Ean has MinLength(1) but no Required, so null passes. An empty string fails because its
        /// length 0 is below 1.
        /// </summary>
        [MinLength(1), MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("Ean")]
        public string Ean { get; set; }
        #endregion

    }

    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("DetailMaterialVariantType", Namespace = "")]
    public class DetailMaterialVariantType
    {

        #region duplicate code
        /// <summary>
        /// MaxLength(200) is the only rule, so null and empty values pass.
        /// </summary>
        [MaxLength(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("MaterialVariant")]
        public string MaterialVariant { get; set; }
        #endregion

    }

    /// <summary>
    /// Each namespace here declares its own InterfaceMessageType with the same XML shape. They are
    /// distinct CLR types, so an instance built for one message cannot be added to another
    /// message's list.
    /// </summary>
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace = "")]
    public class InterfaceMessageType
    {

        #region duplicate code
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Server")]
        public string Server { get; set; }

        /// <summary>
        /// DateTime here is a string, so no date format is checked. Inside this class the name
        /// DateTime refers to this property, so a date-typed member would need System.DateTime.
        /// </summary>
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
        public string DateTime { get; set; }

        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Text")]
        public string Text { get; set; }
        #endregion

    }
}
