/*
 * XmlSerializer model for a type 9 stock retrieval telegram: a Header root with Qtyxml and
 * Xml_sequence attributes, repeated Detail elements each naming a warehouse, material and
 * quantity, and optional InterfaceMessage elements. It mirrors the type 8 model and keeps its own
 * copy of InterfaceMessageType in this namespace, so the two are separate C# types despite sharing
 * an XML shape.
 */
using System.CodeDom.Compiler;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.ToApport.T9
{
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="HeaderType", Namespace="")]
[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
public class StockRetrievalHeader {
    
    /// <summary>
    /// Specified companion: XmlSerializer emits InterfaceMessage elements only when the list is
    /// non-empty.
    /// </summary>
    [XmlIgnore]
    public bool InterfaceMessageSpecified
    {
        get { return this.InterfaceMessage.Count != 0; }
    }
    
    /// <summary>
    /// Only the exact string "9" passes; an empty string also passes, since the regex check skips
    /// empty values and AllowEmptyStrings permits it.
    /// </summary>
    [RegularExpressionAttribute("9")]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Type")]
    public string Type { get; set; }
    
    [MinLengthAttribute(1)]
    [MaxLengthAttribute(50)]
    [RequiredAttribute(AllowEmptyStrings=false)]
    [XmlAttributeAttribute("Typename")]
    public string Typename { get; set; }
    
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Created", DataType="dateTime")]
    public System.DateTime Created { get; set; }
    
    /// <summary>
    /// Both Qtyxml and Xml_sequence are carried as raw strings; nothing here parses them as
    /// numbers.
    /// </summary>
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Qtyxml")]
    public string Qtyxml { get; set; }
    
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Xml_sequence")]
    public string XmlSequence { get; set; }
    
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlElementAttribute("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<StockRetrievalDetail> Detail { get; } = new System.Collections.Generic.List<StockRetrievalDetail>();
    
    [XmlElementAttribute("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new System.Collections.Generic.List<InterfaceMessageType>();
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="DetailType", Namespace="")]
public class StockRetrievalDetail {
    
    [MaxLengthAttribute(50)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Warehouse")]
    public string Warehouse { get; set; }
    
    /// <summary>
    /// Material is one of the two required non-empty values in this model, limited to 30
    /// characters.
    /// </summary>
    [MinLengthAttribute(1)]
    [MaxLengthAttribute(30)]
    [RequiredAttribute(AllowEmptyStrings=false)]
    [XmlAttributeAttribute("Material")]
    public string Material { get; set; }
    
    /// <summary>
    /// Required cannot fail on this decimal; a missing Qty attribute deserializes as 0.
    /// </summary>
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Qty")]
    public decimal Qty { get; set; }
}

/// <summary>
/// Same shape as the type 8 InterfaceMessageType; its 1000-character caps take effect only under
/// validation.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="InterfaceMessageType", Namespace="")]
public class InterfaceMessageType {
    
    [MaxLengthAttribute(1000)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Server")]
    public string Server { get; set; }
    
    [MaxLengthAttribute(1000)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("DateTime")]
    public string DateTime { get; set; }
    
    [MaxLengthAttribute(1000)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Text")]
    public string Text { get; set; }
}

}
