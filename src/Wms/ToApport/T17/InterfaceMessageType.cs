/*
 * Represents one InterfaceMessage element of a type 17 message. Server, DateTime and Text are free
 * strings limited to 1000 characters; Required rejects only null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.ToApport.T17;

[Serializable]
[XmlType("InterfaceMessageType", Namespace = "")]
public class InterfaceMessageType
{
    [XmlAttribute("Server")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(1000)]
    public string Server { get; set; }
    [XmlAttribute("DateTime")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(1000)]
    public string DateTime { get; set; }
    [XmlAttribute("Text")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(1000)]
    public string Text { get; set; }
}
