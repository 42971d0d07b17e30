/*
 * Maps the root Header element of a type 5 message for XmlSerializer. Header fields are XML
 * attributes, and repeated Detail and InterfaceMessage children fill the two lists. The
 * DataAnnotations limits apply only when a Validator checks an instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T5;

[Serializable]
[XmlType("HeaderType", Namespace = "")]
[XmlRoot("Header", Namespace = "")]
public class LossGainPostingsHeader
{
    /// <summary>
    /// The pattern must match the whole value, so only "5" passes. An empty string passes both
    /// checks, and null fails Required.
    /// </summary>
    [XmlAttribute("Type")]
    [Required(AllowEmptyStrings = true)]
    [RegularExpression("5")]
    public string Type { get; set; }
    [XmlAttribute("Typename")]
    [Required(AllowEmptyStrings = false)]
    [MinLength(1)]
    [MaxLength(50)]
    public string Typename { get; set; }
    [XmlAttribute("Created", DataType = "dateTime")]
    [Required(AllowEmptyStrings = true)]
    public DateTime Created { get; set; }
    /// <summary>
    /// The pattern must match the whole value: "2" passes, while "12" fails because the match found
    /// covers only its first character.
    /// </summary>
    [XmlAttribute("Difftype")]
    [Required(AllowEmptyStrings = true)]
    [RegularExpression(@"1|2|3")]
    public string Difftype { get; set; }
    [XmlAttribute("Order")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(20)]
    public string Order { get; set; }
    [XmlAttribute("User")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(40)]
    public string User { get; set; }
    [XmlElement("Detail", Form = XmlSchemaForm.Unqualified)]
    [Required(AllowEmptyStrings = true)]
    public List<LossGainPostingsDetail> Detail { get; } = new List<LossGainPostingsDetail>();
    [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
    public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();
    /// <summary>
    /// Computed from the list, so it is true exactly when at least one InterfaceMessage is present.
    /// XmlSerializer consults it when writing.
    /// </summary>
    [XmlIgnore]
    public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
}
