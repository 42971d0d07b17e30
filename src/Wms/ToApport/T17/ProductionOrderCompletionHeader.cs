/*
 * Maps the root Header element of a type 17 message. The item's material, batch, pallet and
 * quantity sit directly on the header as attributes, with no Detail children. Serial numbers and
 * interface messages are child elements collected into lists, and each list is written only when
 * it is not empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.ToApport.T17;

[Serializable]
[XmlType("HeaderType", Namespace = "")]
[XmlRoot("Header", Namespace = "")]
public class ProductionOrderCompletionHeader
{
    /// <summary>
    /// Only "17" matches in full. An empty string passes because both Required here and
    /// RegularExpression accept it.
    /// </summary>
    [XmlAttribute("Type")]
    [Required(AllowEmptyStrings = true)]
    [RegularExpression("17")]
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
    [MaxLength(20)]
    public string Order { get; set; }
    [XmlAttribute("Material")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(30)]
    public string Material { get; set; }
    [XmlAttribute("Batch")]
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    public string Batch { get; set; }
    /// <summary>
    /// Bestbefore is written only when BestbeforeSpecified is true, and reading sets that flag when
    /// the attribute appears. Otherwise Bestbefore stays at DateTime.MinValue.
    /// </summary>
    [XmlAttribute("Bestbefore", DataType = "dateTime")]
    public DateTime Bestbefore { get; set; }
    [XmlIgnore]
    public bool BestbeforeSpecified { get; set; }
    [XmlAttribute("Palletid")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(20)]
    public string Palletid { get; set; }
    /// <summary>
    /// Required never fails for a decimal; an absent Qty reads as 0.
    /// </summary>
    [XmlAttribute("Qty")]
    [Required(AllowEmptyStrings = true)]
    public decimal Qty { get; set; }
    [XmlElement("DetailInformationSerial", Form = XmlSchemaForm.Unqualified)]
    public List<ProductionOrderCompletionDetailInformationSerial> DetailInformationSerial { get; } =
        new();
    [XmlIgnore]
    public bool DetailInformationSerialSpecified => DetailInformationSerial.Count != 0;
    [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
    public List<InterfaceMessageType> InterfaceMessage { get; } = new();
    [XmlIgnore]
    public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
}
