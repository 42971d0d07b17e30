/*
 * Maps one Detail element of a type 7 message to attributes plus a list of DetailInformationSerial
 * children. The serial list has no Specified property, and an empty list writes no child elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T7;

[Serializable]
[XmlType("DetailType", Namespace = "")]
public class ProductionOrderInformationDetail
{
    [XmlAttribute("Orderitem")]
    [Required(AllowEmptyStrings = true)]
    public string Orderitem { get; set; }
    [XmlAttribute("Recid")]
    [MaxLength(20)]
    public string Recid { get; set; }
    [XmlAttribute("State")]
    [Required(AllowEmptyStrings = true)]
    public string State { get; set; }
    [XmlAttribute("Material")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(30)]
    public string Material { get; set; }
    [XmlAttribute("Desc")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(40)]
    public string Desc { get; set; }
    [XmlAttribute("Qtyconf")]
    [Required(AllowEmptyStrings = true)]
    public decimal Qtyconf { get; set; }
    /// <summary>
    /// Weight is written only when WeightSpecified is true. When reading, the serializer sets
    /// WeightSpecified to true if the attribute was present, so a Weight of 0 with the flag false
    /// means the attribute was absent, not that the weight was zero.
    /// </summary>
    [XmlAttribute("Weight")]
    public decimal Weight { get; set; }
    [XmlIgnore]
    public bool WeightSpecified { get; set; }
    /// <summary>
    /// The warehouse, batch and variant attributes carry no Required, so any of them may be missing
    /// and read as null.
    /// </summary>
    [XmlAttribute("Warehouse_from")]
    [MaxLength(20)]
    public string WarehouseFrom { get; set; }
    [XmlAttribute("Warehouse_to")]
    [MaxLength(20)]
    public string WarehouseTo { get; set; }
    [XmlAttribute("Batch")]
    [MaxLength(20)]
    public string Batch { get; set; }
    [XmlAttribute("MaterialVariant")]
    [MaxLength(30)]
    public string MaterialVariant { get; set; }
    [XmlElement("DetailInformationSerial", Form = XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings = true)]
    public List<ProductionOrderInformationDetailInformationSerial> DetailInformationSerial { get; } =
        new();
}
