/*
 * Holds one serial of a consumed item as its Serial attribute, at most 50 characters. Null fails
 * Required, while an empty string passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.ToApport.T16;

[Serializable]
[XmlType("DetailInformationSerialType", Namespace = "")]
public class ProductionOrderConsumptionDetailInformationSerial
{
    [XmlAttribute("Serial")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(50)]
    public string Serial { get; set; }
}
