/*
 * Maps one Detail element of a type 16 message: production site, material, batch and quantity
 * attributes, plus any DetailInformationSerial children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.ToApport.T16;

[Serializable]
[XmlType("DetailType", Namespace = "")]
public class ProductionOrderConsumptionDetail
{
    [XmlAttribute("Productionsite")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(50)]
    public string Productionsite { get; set; }
    [XmlAttribute("Material")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(30)]
    public string Material { get; set; }
    [XmlAttribute("Batch")]
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    public string Batch { get; set; }
    /// <summary>
    /// Qty is a decimal, so Required always holds; an absent attribute reads as 0.
    /// </summary>
    [XmlAttribute("Qty")]
    [Required(AllowEmptyStrings = true)]
    public decimal Qty { get; set; }
    [XmlElement("DetailInformationSerial", Form = XmlSchemaForm.Unqualified)]
    public List<ProductionOrderConsumptionDetailInformationSerial> DetailInformationSerial { get; } =
        new();
    /// <summary>
    /// True once a serial is added; XmlSerializer consults it before writing the serial elements.
    /// </summary>
    [XmlIgnore]
    public bool DetailInformationSerialSpecified => DetailInformationSerial.Count != 0;
}
