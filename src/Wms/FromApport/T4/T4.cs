/*
 * Maps a "Header" XML document to objects and back through XmlSerializer. The document has
 * attribute fields, a Detail list marked Required, and optional packaging, transport-unit,
 * consumption-material and interface-message lists. Each detail can carry its own serial,
 * best-before, weight, box, batch and shipment lists. Every element and attribute is unqualified
 * and in no namespace, so the XML has no prefixes. Optional value-type attributes are paired with
 * Specified flags, which decide whether the value is written and record whether it was read. The
 * DataAnnotations limits apply only when a caller runs validation, because XmlSerializer does not
 * check them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Collections.Generic;

#pragma warning disable 1591

namespace ValsaTor.Wms.FromApport.T4;

/// <remarks/>
[Serializable]
[XmlTypeAttribute("HeaderType", Namespace = "")]
[XmlRootAttribute("Header", Namespace = "", IsNullable = false)]
public partial class SalesOrderInformationHeader
{
    /// <summary>
    /// Each entry becomes one repeated &lt;Detail&gt; element directly under &lt;Header&gt;, with
    /// no wrapping element. Unlike the other lists this one has a setter, so a caller can swap it
    /// out. Required fails validation only if the list is set to null: AllowEmptyStrings affects
    /// strings alone, and an empty list is not null.
    /// </summary>
    [XmlElement("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings = true)]
    public List<SalesOrderInformationDetail> Detail { get; set; } = new List<SalesOrderInformationDetail>();

    /// <remarks/>
    [XmlElement("DetailPackaging", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailPackaging> DetailPackaging { get; } = new List<SalesOrderInformationDetailPackaging>();

    /// <summary>
    /// XmlSerializer checks this before writing the DetailPackaging elements. It is computed from
    /// Count, so it always matches the list: two entries give true and two &lt;DetailPackaging&gt;
    /// elements, and zero entries give false. The list has no setter, so the serializer adds parsed
    /// elements to the instance created by the initializer.
    /// </summary>
    [XmlIgnore]
    public bool DetailPackagingSpecified => DetailPackaging.Count != 0;

    /// <remarks/>
    [XmlElement("DetailTransportUnit", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailTransportUnit> DetailTransportUnit { get; } = new List<SalesOrderInformationDetailTransportUnit>();

    /// <summary>
    /// Derived from the list on every read, so nothing has to be kept in step when transport units
    /// are added or removed.
    /// </summary>
    [XmlIgnore]
    public bool DetailTransportUnitSpecified => DetailTransportUnit.Count != 0;

    /// <remarks/>
    [XmlElement("Packaging", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationPackaging> Packaging { get; } = new List<SalesOrderInformationPackaging>();

    /// <summary>
    /// True only while at least one Packaging entry exists. Clearing the list makes it false
    /// without any other change.
    /// </summary>
    [XmlIgnore]
    public bool PackagingSpecified => Packaging.Count != 0;

    /// <remarks/>
    [XmlElement("ConsumptionMaterial", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationConsumptionMaterial> ConsumptionMaterial { get; } = new List<SalesOrderInformationConsumptionMaterial>();

    /// <summary>
    /// Tracks the ConsumptionMaterial list the same way, so an empty list writes no consumption
    /// material elements.
    /// </summary>
    [XmlIgnore]
    public bool ConsumptionMaterialSpecified => ConsumptionMaterial.Count != 0;

    /// <remarks/>
    [XmlElement("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

    /// <remarks/>
    [XmlIgnore]
    public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;

    /// <remarks/>
    [RegularExpression("4")]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Type")]
    public string? Type {get; set;}

    /// <remarks/>
    [MinLength(1)]
    [MaxLength(50)]
    [Required(AllowEmptyStrings = false)]
    [XmlAttribute("Typename")]
    public string? Typename {get; set;}

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Created", DataType = "dateTime")]
    public DateTime Created {get; set;}

    /// <remarks/>
    [MaxLength(20)]
    [XmlAttribute("Recid")]
    public string? Recid {get; set;}

    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Order")]
    public string? Order {get; set;}

    /// <remarks/>
    [XmlAttribute("Client")]
    public string? Client {get; set;}

    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Picknote")]
    public string? Picknote {get; set;}

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("State")]
    public string? State {get; set;}

    /// <remarks/>
    [XmlAttribute("Reftype")]
    public string? Reftype {get; set;}

    /// <remarks/>
    [XmlAttribute("Packagingqty")]
    public string? Packagingqty {get; set;}

    /// <remarks/>
    [MaxLength(200)]
    [XmlAttribute("Shippinglocation")]
    public string? Shippinglocation {get; set;}

    /// <remarks/>
    [MaxLength(40)]
    [XmlAttribute("Employee")]
    public string? Employee {get; set;}

}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailType", Namespace = "")]
public partial class SalesOrderInformationDetail
{
    /// <remarks/>
    [XmlElement("DetailInformationSerial", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailInformationSerial> DetailInformationSerial { get; } = new List<SalesOrderInformationDetailInformationSerial>();

    /// <summary>
    /// Follows DetailInformationSerial.Count, so a detail with no serials writes no serial child
    /// elements.
    /// </summary>
    [XmlIgnore]
    public bool DetailInformationSerialSpecified => DetailInformationSerial.Count != 0;

    /// <remarks/>
    [XmlElement("DetailInformationBestBefore", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailInformationBestBefore> DetailInformationBestBefore { get; } = new List<SalesOrderInformationDetailInformationBestBefore>();

    /// <summary>
    /// True once at least one best-before entry has been added to this detail.
    /// </summary>
    [XmlIgnore]
    public bool DetailInformationBestBeforeSpecified => DetailInformationBestBefore.Count != 0;

    /// <remarks/>
    [XmlElement("DetailInformationWeight", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailInformationWeight> DetailInformationWeight { get; } = new List<SalesOrderInformationDetailInformationWeight>();

    /// <summary>
    /// Reflects whether this detail holds any weight entries. Each entry's CrateWeigh has its own
    /// flag as well.
    /// </summary>
    [XmlIgnore]
    public bool DetailInformationWeightSpecified => DetailInformationWeight.Count != 0;

    /// <remarks/>
    [XmlElement("DetailBox", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailBox> DetailBox { get; } = new List<SalesOrderInformationDetailBox>();

    /// <summary>
    /// Computed from the box list, so a maintainer only ever edits the list, never this flag.
    /// </summary>
    [XmlIgnore]
    public bool DetailBoxSpecified => DetailBox.Count != 0;

    /// <remarks/>
    [XmlElement("DetailBatch", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationDetailBatch> DetailBatch { get; } = new List<SalesOrderInformationDetailBatch>();

    /// <summary>
    /// Follows the batch list. Each batch entry carries only an optional country-of-origin value.
    /// </summary>
    [XmlIgnore]
    public bool DetailBatchSpecified => DetailBatch.Count != 0;

    /// <remarks/>
    [XmlElement("Shipment", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public List<SalesOrderInformationShipment> Shipment { get; } = new List<SalesOrderInformationShipment>();

    /// <summary>
    /// True while shipment entries exist for this detail. Shipments are kept per detail line, not
    /// on the header.
    /// </summary>
    [XmlIgnore]
    public bool ShipmentSpecified => Shipment.Count != 0;

    /// <remarks/>
    [MaxLength(20)]
    [XmlAttribute("Recid")]
    public string? Recid { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Orderitem")]
    public string? Orderitem { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("State")]
    public string? State { get; set; }

    /// <remarks/>
    [MaxLength(30)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Material")]
    public string? Material { get; set; }

    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Batch")]
    public string? Batch { get; set; }

    /// <remarks/>
    [MaxLength(40)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Desc")]
    public string? Desc { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Qtyconf")]
    public decimal Qtyconf { get; set; }

    /// <remarks/>
    [XmlAttribute("Weight")]
    public decimal Weight { get; set; }
    /// <summary>
    /// Weight is written only when this is set to true together with the value, and XmlSerializer
    /// sets it to true when it reads a Weight attribute. For example, Weight = 12.5 with this flag
    /// left false produces no Weight attribute. After reading a document with no Weight, the flag
    /// stays false and Weight stays 0, which separates an absent value from a real 0.
    /// </summary>
    [XmlIgnore]
    public bool WeightSpecified { get; set; }

    /// <remarks/>
    [MaxLength(30)]
    [XmlAttribute("Substitutedmaterial")]
    public string? Substitutedmaterial { get; set; }

    /// <remarks/>
    [XmlAttribute("Substitutedqtyreq")]
    public decimal Substitutedqtyreq { get; set; }
    /// <summary>
    /// Must be set to true for Substitutedqtyreq to be written at all. After reading, false means
    /// the attribute was absent, so the 0 in the decimal is not a real quantity.
    /// </summary>
    [XmlIgnore]
    public bool SubstitutedqtyreqSpecified { get; set; }

    /// <remarks/>
    [MaxLength(30)]
    [XmlAttribute("MaterialVariant")]
    public string? MaterialVariant { get; set; }

    /// <remarks/>
    [MaxLength(50)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Warehouse")]
    public string? Warehouse { get; set; }

    /// <summary>
    /// Unlike most string attributes here, this has no MaxLength or Required, so any length and
    /// null both pass validation. A null value is simply left out of the output.
    /// </summary>
    [XmlAttribute(AttributeName = "Carrier")]
    public string? Carrier { get; set; }

    /// <summary>
    /// Same rules as Carrier: no length limit, and omitted from the XML while null.
    /// </summary>
    [XmlAttribute(AttributeName = "ParcelNumber")]
    public string? ParcelNumber { get; set; }

    /// <summary>
    /// Uses the attribute name exactly as spelled here. It has no length limit and is omitted while
    /// null.
    /// </summary>
    [XmlAttribute(AttributeName = "TTUrl")]
    public string? TTUrl { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailInformationSerialType", Namespace = "")]
public partial class SalesOrderInformationDetailInformationSerial
{
    /// <remarks/>
    [MaxLength(100)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Serial")]
    public string? Serial { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailInformationBestBeforeType", Namespace = "")]
public partial class SalesOrderInformationDetailInformationBestBefore
{
    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Bestbeforedate", DataType = "dateTime")]
    public DateTime Bestbeforedate { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Bestbeforeqty")]
    public decimal Bestbeforeqty { get; set; }

    /// <remarks/>
    [XmlAttribute("Weight")]
    public decimal Weight { get; set; }

    /// <summary>
    /// Controls whether this best-before entry's Weight is written, and is set to true when the
    /// attribute is read. Bestbeforedate and Bestbeforeqty have no such flag and are always
    /// written.
    /// </summary>
    [XmlIgnore]
    public bool WeightSpecified { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailInformationWeightType", Namespace = "")]
public partial class SalesOrderInformationDetailInformationWeight
{
    /// <remarks/>
    [XmlAttribute("Crate_weigh")]
    public decimal CrateWeigh { get; set; }
    /// <summary>
    /// The attribute is spelled "Crate_weigh" in the XML, although the property is CrateWeigh. It
    /// is written only while this flag is true, so setting CrateWeigh alone has no visible effect
    /// in the output.
    /// </summary>
    [XmlIgnore]
    public bool CrateWeighSpecified { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailBoxType", Namespace = "")]
public partial class SalesOrderInformationDetailBox
{
    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Packaging")]
    public string? Packaging { get; set; }

    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Boxid")]
    public string? Boxid { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("BoxQty")]
    public decimal BoxQty { get; set; }

    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Boxlocation")]
    public string? Boxlocation { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailBatchType", Namespace = "")]
public partial class SalesOrderInformationDetailBatch
{
    /// <remarks/>
    [MaxLength(10)]
    [XmlAttribute("BatchCountryOfOrigin")]
    public string? BatchCountryOfOrigin { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("ShipmentType", Namespace = "")]
public partial class SalesOrderInformationShipment
{
    /// <remarks/>
    [MaxLength(20)]
    [XmlAttribute("ShipmentId")]
    public string? ShipmentId { get; set; }

    /// <remarks/>
    [MaxLength(200)]
    [XmlAttribute("Parcelno")]
    public string? Parcelno { get; set; }

    /// <remarks/>
    [MaxLength(200)]
    [XmlAttribute("Shipmentno")]
    public string? Shipmentno { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailPackagingType", Namespace = "")]
public partial class SalesOrderInformationDetailPackaging
{
    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Packaging")]
    public string? Packaging { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Weight")]
    public decimal Weight { get; set; }

    /// <remarks/>
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Qty")]
    public string? Qty { get; set; }

    /// <remarks/>
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Deliverytype")]
    public string? Deliverytype { get; set; }

    /// <remarks/>
    [XmlAttribute("Freight")]
    public bool Freight { get; set; }

    /// <summary>
    /// A bool attribute needs this flag too. With Freight = true and the flag false, nothing is
    /// written. After reading, a false flag means no Freight attribute was present, rather than an
    /// explicit false.
    /// </summary>
    [XmlIgnore]
    public bool FreightSpecified { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("DetailTransportUnitType", Namespace = "")]
public partial class SalesOrderInformationDetailTransportUnit
{
    /// <remarks/>
    [XmlAttribute("TransportID")]
    public string? TransportId { get; set; }

    /// <remarks/>
    [MaxLength(200)]
    [XmlAttribute("TransportNo")]
    public string? TransportNo { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("PackagingType", Namespace = "")]
public partial class SalesOrderInformationPackaging
{
    /// <remarks/>
    [MaxLength(20)]
    [XmlAttribute("Packaging")]
    public string? Packaging { get; set; }

    /// <remarks/>
    [XmlAttribute("PackagingQty")]
    public decimal PackagingQty { get; set; }
    /// <summary>
    /// PackagingQty is written only when this is true. Otherwise the header-level packaging entry
    /// carries just its Packaging and PackagingBoxid strings.
    /// </summary>
    [XmlIgnore]
    public bool PackagingQtySpecified { get; set; }

    /// <remarks/>
    [MaxLength(20)]
    [XmlAttribute("PackagingBoxid")]
    public string? PackagingBoxid { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("ConsumptionMaterialType", Namespace = "")]
public partial class SalesOrderInformationConsumptionMaterial
{
    /// <remarks/>
    [MaxLength(50)]
    [XmlAttribute("ConsumptionType")]
    public string? ConsumptionType { get; set; }

    /// <remarks/>
    [XmlAttribute("Weight")]
    public decimal Weight { get; set; }
    /// <summary>
    /// Weight on a consumption material entry appears only when this flag is set. An entry can
    /// therefore carry only a ConsumptionType.
    /// </summary>
    [XmlIgnore]
    public bool WeightSpecified { get; set; }

    /// <remarks/>
    [XmlAttribute("CO2")]
    public decimal Co2 { get; set; }
    /// <summary>
    /// Guards the attribute named "CO2" in the XML. Co2 = 0.8 with the flag false writes nothing.
    /// </summary>
    [XmlIgnore]
    public bool Co2Specified { get; set; }

    /// <remarks/>
    [XmlAttribute("Recycling")]
    public bool Recycling { get; set; }
    /// <summary>
    /// Lets a reader tell a missing Recycling attribute apart from an explicit false.
    /// </summary>
    [XmlIgnore]
    public bool RecyclingSpecified { get; set; }

    /// <remarks/>
    [XmlAttribute("ProductResponsible")]
    public bool ProductResponsible { get; set; }
    /// <summary>
    /// Same pattern for ProductResponsible: set it to true with the value, or the attribute is
    /// dropped.
    /// </summary>
    [XmlIgnore]
    public bool ProductResponsibleSpecified { get; set; }

    /// <remarks/>
    [MaxLength(30)]
    [XmlAttribute("PackagingCategory")]
    public string? PackagingCategory { get; set; }
}

/// <remarks/>
[Serializable]
[XmlTypeAttribute("InterfaceMessageType", Namespace = "")]
public partial class InterfaceMessageType
{
    /// <remarks/>
    [MaxLength(1000)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Server")]
    public string? Server { get; set; }

    /// <remarks/>
    [MaxLength(1000)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("DateTime")]
    public string? DateTime { get; set; }

    /// <remarks/>
    [MaxLength(1000)]
    [Required(AllowEmptyStrings = true)]
    [XmlAttribute("Text")]
    public string? Text { get; set; }
}
