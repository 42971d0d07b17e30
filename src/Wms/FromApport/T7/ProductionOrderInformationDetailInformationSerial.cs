/*
 * Holds one serial from a DetailInformationSerial element, at most 50 characters. A null Serial
 * fails Required, while an empty string passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T7;

[Serializable]
[XmlType("DetailInformationSerialType", Namespace = "")]
public class ProductionOrderInformationDetailInformationSerial
{
    [XmlAttribute("Serial")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(50)]
    public string Serial { get; set; }
}
