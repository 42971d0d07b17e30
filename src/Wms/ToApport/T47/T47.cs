/*
 * Maps a Header XML message whose Type attribute must be "47" onto XmlSerializer classes: the root
 * carries Type, Typename, Created, Qtyxml and Xml_sequence as attributes and holds repeated Detail
 * elements, and each Detail carries warehouse, material and batch attributes plus repeated Need
 * elements. The Detail list on the root is a get-only property created with the object, so
 * deserialization and callers add to it in place. The DataAnnotations rules apply only when
 * validation is run; XmlSerializer ignores them.
 */
#pragma warning disable CS8632 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.
namespace ValsaTor.Wms.ToApport.T47 {

    /// <summary>
    /// Root of the type 47 item requirements forecast; one Detail per item.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
    [System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
    public partial class ItemRequirementsHeader {

        /// <summary>
        /// The whole value must equal "47"; because RegularExpressionAttribute accepts empty input
        /// and Required here allows empty strings, "" also passes, and only null or other text such
        /// as "4" fails.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("47")]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type { get; set; }

        [System.ComponentModel.DataAnnotations.MinLengthAttribute(1)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
        public string Typename { get; set; }

        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
        public System.DateTime Created { get; set; }

        /// <summary>
        /// Qtyxml and Xml_sequence are strings that must be non-null but may be empty; their
        /// content is not checked.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Qtyxml")]
        public string Qtyxml { get; set; }

        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Xml_sequence")]
        public string XmlSequence { get; set; }

        /// <summary>
        /// Initialized inline and without a setter, so it is never null and XmlSerializer fills it
        /// by calling Add; an empty list writes no Detail elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<ItemRequirementsDetail> Detail { get; } = new System.Collections.Generic.List<ItemRequirementsDetail>();
    }

    /// <summary>
    /// One need of an item: quantity, order lines and orders of one order type.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("NeedType", Namespace="")]
    public partial class ItemRequirementNeed {

        [System.Xml.Serialization.XmlAttributeAttribute("Ordertype")]
        public string Ordertype { get; set; }

        /// <summary>
        /// QtyNeeded, LinesNeeded and OrderNeeded are decimals without Specified flags, so each is
        /// always written, as 0 when never set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("QtyNeeded")]
        public decimal QtyNeeded { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("LinesNeeded")]
        public decimal LinesNeeded { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("OrderNeeded")]
        public decimal OrderNeeded { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
    public partial class ItemRequirementsDetail {
        
        private System.Collections.Generic.List<ItemRequirementNeed> needField;
        
        private string warehouseField;
        
        private string materialField;
        
        private string batchField;

        /// <summary>
        /// Creates the Need list up front so a Detail serializes and deserializes correctly even
        /// when no Need has been added.
        /// </summary>
        public ItemRequirementsDetail() {
            this.needField = new System.Collections.Generic.List<ItemRequirementNeed>();
        }
        
        /// <summary>
        /// Unlike the root's Detail list this property has a setter, so callers may replace the
        /// list or set it to null; Required then fails, while an empty list passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlElement("Need", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<ItemRequirementNeed> Need {
            get {
                return this.needField;
            }
            set {
                this.needField = value;
            }
        }
        
        /// <summary>
        /// Up to 50 characters, a wider limit than the 20 used for Warehouse in the type 4 message;
        /// null fails, empty passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Warehouse")]
        public string Warehouse {
            get {
                return this.warehouseField;
            }
            set {
                this.warehouseField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(30)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Material")]
        public string Material {
            get {
                return this.materialField;
            }
            set {
                this.materialField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Batch")]
        public string Batch {
            get {
                return this.batchField;
            }
            set {
                this.batchField = value;
            }
        }
    }


    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace="")]
    public partial class InterfaceMessageType {
        
        private string serverField;
        
        private string dateTimeField;
        
        private string textField;

        /// <summary>
        /// Same layout and limits as the InterfaceMessageType in the type 4 namespace, but a
        /// separate class, so instances cannot be shared between the two messages.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Server")]
        public string Server {
            get {
                return this.serverField;
            }
            set {
                this.serverField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
        public string DateTime {
            get {
                return this.dateTimeField;
            }
            set {
                this.dateTimeField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Text")]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }
}
#pragma warning restore CS8632
