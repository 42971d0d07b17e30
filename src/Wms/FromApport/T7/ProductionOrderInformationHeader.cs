/*
 * Maps the root Header element of a type 7 message. Header fields are attributes, and Detail and
 * InterfaceMessage children are added to read-only lists that XmlSerializer fills in place during
 * reading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T7;

[Serializable]
[XmlType("HeaderType", Namespace = "")]
[XmlRoot("Header", Namespace = "")]
public class ProductionOrderInformationHeader
{
    /// <summary>
    /// Only the exact string "7" matches. Null is stopped by Required, and an empty string passes
    /// both checks.
    /// </summary>
    [XmlAttribute("Type")]
    [Required(AllowEmptyStrings = true)]
    [RegularExpression("7")]
    public string Type { get; set; }
    [XmlAttribute("Typename")]
    [Required(AllowEmptyStrings = false)]
    [MinLength(1)]
    [MaxLength(50)]
    public string Typename { get; set; }
    /// <summary>
    /// DataType dateTime writes the value in xs:dateTime form, and reading expects that form.
    /// </summary>
    [XmlAttribute("Created", DataType = "dateTime")]
    [Required(AllowEmptyStrings = true)]
    public DateTime Created { get; set; }
    [XmlAttribute("Order")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(20)]
    public string Order { get; set; }
    [XmlAttribute("State")]
    [Required(AllowEmptyStrings = true)]
    public string State { get; set; }
    [XmlElement("Detail", Form = XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings = true)]
    public List<ProductionOrderInformationDetail> Detail { get; } = new();
    [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
    public List<InterfaceMessageType> InterfaceMessage { get; } = new();
    /// <summary>
    /// False for an empty list, so no InterfaceMessage elements are written.
    /// </summary>
    [XmlIgnore]
    public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
}
