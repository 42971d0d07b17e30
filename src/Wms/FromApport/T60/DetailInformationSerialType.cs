/*
 * Holds one serial number from a DetailInformationSerial element as its Serial attribute, limited
 * to 100 characters. Null fails Required, while an empty string passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T60;

[Serializable]
[XmlType("DetailInformationSerialType", Namespace = "")]
public class DetailInformationSerialType
{
    [XmlAttribute("Serial")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(100)]
    public string Serial { get; set; }
}
