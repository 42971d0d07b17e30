/*
 * Maps the root Header element of a type 16 message for XmlSerializer. It carries type, name,
 * creation time and order as attributes, and collects its Detail and InterfaceMessage children in
 * lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.ToApport.T16;

[Serializable]
[XmlType("HeaderType", Namespace = "")]
[XmlRoot("Header", Namespace = "")]
public class ProductionOrderConsumptionHeader
{
    /// <summary>
    /// Accepts exactly "16": "1" fails because it does not match, and "160" fails because the match
    /// covers only two of its three characters.
    /// </summary>
    [XmlAttribute("Type")]
    [Required(AllowEmptyStrings = true)]
    [RegularExpression("16")]
    public string Type { get; set; }
    /// <summary>
    /// With AllowEmptyStrings false, Required rejects null, empty and whitespace-only names such as
    /// "  ".
    /// </summary>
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
    [MaxLength(20)]
    public string Order { get; set; }
    [XmlElement("Detail", Form = XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings = true)]
    public List<ProductionOrderConsumptionDetail> Detail { get; } = new();
    [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
    public List<InterfaceMessageType> InterfaceMessage { get; } = new();
    [XmlIgnore]
    public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
}
