/*
 * Holds the XmlSerializer types for a detail record of postings: a LossGainPostingsDetail with
 * optional serial and batch child lists, plus a separate interface-message type. Every element and
 * attribute is unqualified and in no namespace. Optional members use Specified flags, either
 * computed from a list's Count or settable for the one optional decimal. The DataAnnotations
 * limits apply only when a caller runs validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Collections.Generic;

#pragma warning disable 1591



namespace ValsaTor.Wms.FromApport.T5;

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
public partial class LossGainPostingsDetail {
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("DetailInformationSerial", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<LossGainPostingsDetailInformationSerial> DetailInformationSerial {
        // Get-only, so XmlSerializer adds each parsed <DetailInformationSerial> element to the
        // list created by the initializer. The list therefore starts empty, never null.
        get;
    } = new System.Collections.Generic.List<LossGainPostingsDetailInformationSerial>();

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DetailInformationSerialSpecified {
        // Checked before serial elements are written. The result always tracks the list.
        get {
            // Three serials give true and three elements are written; zero serials give false.
            return this.DetailInformationSerial.Count != 0;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("DetailBatch", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public System.Collections.Generic.List<LossGainPostingsDetailBatch> DetailBatch {
        // Filled the same way as the serial list, in place through the getter.
        get;
    } = new System.Collections.Generic.List<LossGainPostingsDetailBatch>();

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DetailBatchSpecified {
        // Mirrors the batch list, with no separate state to keep in step.
        get {
            return this.DetailBatch.Count != 0;
        }
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Orderitem")]
    public string Orderitem {
        // Required with AllowEmptyStrings = true rejects only null, so an empty Orderitem passes
        // validation.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("State")]
    public string State {
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Material")]
    public string Material {
        // Limited to 20 characters here, which is tighter than the 30 allowed for Material in the
        // sales-order detail model.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Batch")]
    public string Batch {
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Transactiontype")]
    public string Transactiontype {
        // Validation allows up to 50 characters and an empty string, but not null.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("TransactionDesc")]
    public string TransactionDesc {
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Qtyconf")]
    public decimal Qtyconf {
        // Required cannot fail on a decimal, because a decimal is never null, so any value
        // including 0 passes. It is always written as an attribute.
        get;
        set;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute("Weight")]
    public decimal Weight {
        // Written only while WeightSpecified is true.
        get;
        set;
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool WeightSpecified {
        // Set this to true with Weight to output it. XmlSerializer sets it to true when a Weight
        // attribute is read, so false after reading means the attribute was absent.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Warehouse_from")]
    public string WarehouseFrom {
        // The XML attribute name is "Warehouse_from", with an underscore, unlike the property
        // name.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Warehouse_to")]
    public string WarehouseTo {
        // Maps to "Warehouse_to". It has the same 20-character limit as WarehouseFrom.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(40)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Info")]
    public string Info {
        // Up to 40 characters, and an empty string is accepted.
        get;
        set;
    }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute("DetailInformationSerialType", Namespace="")]
public partial class LossGainPostingsDetailInformationSerial {

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(100)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Serial")]
    public string Serial {
        // A serial may be up to 100 characters.
        get;
        set;
    }
}

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlTypeAttribute("DetailBatchType", Namespace="")]
public partial class LossGainPostingsDetailBatch {

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(10)]
    [System.Xml.Serialization.XmlAttributeAttribute("BatchCountryOfOrigin")]
    public string BatchCountryOfOrigin {
        // No Required, so null passes validation and is omitted from the XML.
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
        // Each of the three string attributes allows up to 1000 characters. Empty is allowed, null
        // is not.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
    public string DateTime {
        // DateTime is kept as a string, so it is written exactly as set and is not parsed as a
        // date when read.
        get;
        set;
    }

    /// <remarks/>
    [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
    [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
    [System.Xml.Serialization.XmlAttributeAttribute("Text")]
    public string Text {
        // Free text, limited only by the 1000-character maximum.
        get;
        set;
    }
}
