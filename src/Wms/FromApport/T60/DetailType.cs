/*
 * Maps one Detail element of a type 60 message. Every field is an XML attribute except the
 * repeated DetailInformationSerial children, which fill a list that the serializer appends to
 * while reading. The limits come from DataAnnotations and take effect only when a Validator runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace ValsaTor.Wms.FromApport.T60;

[Serializable]
[XmlType("DetailType", Namespace = "")]
public class DetailType
{
    [XmlAttribute("Order")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(10)]
    public string Order { get; set; }
    [XmlAttribute("Orderitem")]
    [Required(AllowEmptyStrings = true)]
    public string Orderitem { get; set; }
    /// <summary>
    /// Recid has no Required, so a missing attribute leaves it null and it still validates; only
    /// its length is limited, to 20.
    /// </summary>
    [XmlAttribute("Recid")]
    [MaxLength(20)]
    public string Recid { get; set; }
    [XmlAttribute("State")]
    [Required(AllowEmptyStrings = true)]
    public string State { get; set; }
    [XmlAttribute("Material")]
    [Required(AllowEmptyStrings = true)]
    [MaxLength(30)]
    public string Material { get; set; }
    [XmlAttribute("Batch")]
    [MaxLength(20)]
    [Required(AllowEmptyStrings = true)]
    public string Batch { get; set; }
    [XmlAttribute("Warehouse_to")]
    [MaxLength(30)]
    [Required(AllowEmptyStrings = true)]
    public string WarehouseTo { get; set; }
    /// <summary>
    /// Required is met by any decimal, since a value type is never null; a missing attribute leaves
    /// the value at 0.
    /// </summary>
    [XmlAttribute("Qtyconf")]
    [Required(AllowEmptyStrings = true)]
    public decimal Qtyconf { get; set; }
    [XmlAttribute("Linecomplete")]
    [Required(AllowEmptyStrings = true)]
    public bool Linecomplete { get; set; }
    [XmlAttribute("Transactiontype")]
    [MaxLength(50)]
    [Required(AllowEmptyStrings = true)]
    public string Transactiontype { get; set; }
    [XmlAttribute("VariantCode")]
    [MaxLength(200)]
    [Required(AllowEmptyStrings = true)]
    public string VariantCode { get; set; }
    [XmlAttribute("TransactionDesc")]
    [MaxLength(50)]
    [Required(AllowEmptyStrings = true)]
    public string TransactionDesc { get; set; }
    [XmlElement("DetailInformationSerial", Form = XmlSchemaForm.Unqualified)]
    public List<DetailInformationSerialType> DetailInformationSerial { get; } = new();
    /// <summary>
    /// True only while the list holds at least one serial; XmlSerializer checks it when writing.
    /// </summary>
    [XmlIgnore]
    public bool DetailInformationSerialSpecified => DetailInformationSerial.Count != 0;
}
