/*
 * Maps the root Header element of a type 60 message for XmlSerializer. Header fields are
 * attributes, and the Detail and InterfaceMessage children are collected into lists of this
 * namespace's DetailType and InterfaceMessageType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T60;

[Serializable]
[XmlType("HeaderType", Namespace = "")]
[XmlRoot("Header", Namespace = "")]
public class ReturnsWithoutOrderlinesHeader
{
    /// <summary>
    /// The value must equal "60" in full; "600" fails because the match covers only its first two
    /// characters.
    /// </summary>
    [XmlAttribute("Type")]
    [Required(AllowEmptyStrings = true)]
    [RegularExpression("60")]
    public string Type { get; set; }
    [XmlAttribute("Typename")]
    [Required(AllowEmptyStrings = false)]
    [MinLength(1)]
    [MaxLength(50)]
    public string Typename { get; set; }
    [XmlAttribute("Created", DataType = "dateTime")]
    [Required(AllowEmptyStrings = true)]
    public DateTime Created { get; set; }
    [XmlAttribute("Order")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(10)]
    public string Order { get; set; }
    [XmlAttribute("State")]
    [Required(AllowEmptyStrings = true)]
    public string State { get; set; }
    [XmlElement("Detail", Form = XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings = true)]
    public List<DetailType> Detail { get; } = new();
    [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
    public List<InterfaceMessageType> InterfaceMessage { get; } = new();
    /// <summary>
    /// Lets XmlSerializer skip writing InterfaceMessage elements when the list is empty.
    /// </summary>
    [XmlIgnore]
    public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
}
