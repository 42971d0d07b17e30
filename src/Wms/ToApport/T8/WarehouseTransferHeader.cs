/*
 * Defines the XmlSerializer model for a type 8 transfer telegram: a Header root whose attributes
 * carry order and warehouse fields, with repeated Detail and optional InterfaceMessage child
 * elements read into lists. XML names come from the Xml attributes, not the property names, and
 * the DataAnnotations limits apply only when a Validator runs; XmlSerializer ignores them.
 */
using System.CodeDom.Compiler;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.ToApport.T8
{
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="HeaderType", Namespace="")]
[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
public class WarehouseTransferHeader {
    
    /// <summary>
    /// Follows the XmlSerializer Specified pattern, so InterfaceMessage elements are written only
    /// when the list has entries; XmlIgnore keeps this flag out of the XML.
    /// </summary>
    [XmlIgnore]
    public bool InterfaceMessageSpecified
    {
        get { return this.InterfaceMessage.Count != 0; }
    }
    
    /// <summary>
    /// The regex must match the whole value, so only "8" passes; null fails Required, while an
    /// empty string passes both checks.
    /// </summary>
    [RegularExpressionAttribute("8")]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Type")]
    public string Type { get; set; }
    
    /// <summary>
    /// Typename is the one header value that must be non-empty, 1 to 50 characters.
    /// </summary>
    [MinLengthAttribute(1)]
    [MaxLengthAttribute(50)]
    [RequiredAttribute(AllowEmptyStrings=false)]
    [XmlAttributeAttribute("Typename")]
    public string Typename { get; set; }
    
    /// <summary>
    /// Written in xs:dateTime form; Required can never fail on this non-nullable value.
    /// </summary>
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Created", DataType="dateTime")]
    public System.DateTime Created { get; set; }
    
    [MaxLengthAttribute(20)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Order")]
    public string Order { get; set; }
    
    [MaxLengthAttribute(40)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Warehouse_from")]
    public string WarehouseFrom { get; set; }
    
    [MaxLengthAttribute(40)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Warehouse_to")]
    public string WarehouseTo { get; set; }
    
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("ID")]
    public string Id { get; set; }
    
    /// <summary>
    /// Get-only list: XmlSerializer adds to the existing instance on read and writes one unwrapped
    /// Detail element per entry.
    /// </summary>
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlElementAttribute("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<WarehouseTransferDetail> Detail { get; } = new System.Collections.Generic.List<WarehouseTransferDetail>();
    
    [XmlElementAttribute("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new System.Collections.Generic.List<InterfaceMessageType>();
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="DetailType", Namespace="")]
public class WarehouseTransferDetail {
    
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Orderitem")]
    public string Orderitem { get; set; }
    
    [MaxLengthAttribute(30)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Material")]
    public string Material { get; set; }
    
    /// <summary>
    /// Decimal avoids floating-point rounding of the quantity.
    /// </summary>
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Qtyreq")]
    public decimal Qtyreq { get; set; }
    
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("ID")]
    public string Id { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(TypeName="InterfaceMessageType", Namespace="")]
public class InterfaceMessageType {
    
    [MaxLengthAttribute(1000)]
    [RequiredAttribute(AllowEmptyStrings=true)]
    [XmlAttributeAttribute("Server")]
    public string Server { get; set; }
    
    /// <summary>
    /// Kept as text, so the value passes through without date parsing.
    /// </summary>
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
