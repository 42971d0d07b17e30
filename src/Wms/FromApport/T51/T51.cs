/*
 * Maps a "Header" root element of type "HeaderType" for arrival registration through
 * XmlSerializer. It pairs header attributes with an optional list of interface messages, all
 * unqualified and in no namespace. The DataAnnotations rules pin Type and State to fixed values
 * and bound several strings, but they apply only when a caller runs validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Collections.Generic;

#pragma warning disable 1591

namespace ValsaTor.Wms.FromApport.T51;

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="", IsNullable=false)]
public partial class ArrivalRegistrationHeader {

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage {
        // Get-only, so the serializer appends each <InterfaceMessage> element to the list made by
        // the initializer.
        get;
    } = new System.Collections.Generic.List<InterfaceMessageType>();

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool InterfaceMessageSpecified {
        // Computed from Count, so no messages means no InterfaceMessage elements are written.
        get {
            return this.InterfaceMessage.Count != 0;
        }
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("51")]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Type")]
    public string Type {
        // RegularExpression matches the whole value, so only "51" passes, and "510" fails. Empty
        // or null passes the pattern check, and Required then rejects only null.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MinLengthAttribute(1)]
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=false)]
    [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
    public string Typename {
        // Required with AllowEmptyStrings = false rejects null, empty and whitespace-only strings.
        // MinLength(1) and MaxLength(50) then bound the length, so a value of 60 characters fails.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
    public System.DateTime Created {
        // Written with the XML dateTime type. Required never fails on a DateTime, since it is
        // never null.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Order")]
    public string Order {
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("3")]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("State")]
    public string State {
        // Must be exactly "3" to pass validation; "30" fails because the pattern has to cover the
        // whole value.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Info")]
    public string Info {
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Qty_Colli")]
    public string QtyColli {
        // Maps to "Qty_Colli" and is held as a string, so the value is not parsed as a number on
        // read.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Weight")]
    public decimal Weight {
        // Always written, since it has no Specified flag. A decimal cannot be null, so Required
        // passes for 0.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(40)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Forwarder")]
    public string Forwarder {
        // Limited to 40 characters; an empty string is accepted.
        get;
        set;
    }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace="")]
public partial class InterfaceMessageType {

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Server")]
    public string Server {
        // Each string in this message type allows up to 1000 characters and may be empty, but not
        // null.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
    public string DateTime {
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Text")]
    public string Text {
        get;
        set;
    }
}
