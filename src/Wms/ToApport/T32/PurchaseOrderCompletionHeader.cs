/*
 * Defines the XML of a purchase order completion message for XmlSerializer. A Header root holds
 * order, type, type name and creation time attributes, plus optional InterfaceMessage children.
 * DataAnnotations record the rules a separate validator checks.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.ToApport.T32
{
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace = "")]
    [System.Xml.Serialization.XmlRootAttribute("Header", Namespace = "")]
    public class PurchaseOrderCompletionHeader
    {
        /// <summary>
        /// Written as repeated InterfaceMessage elements, and left out when the list is empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new System.Collections.Generic.List<InterfaceMessageType>();
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterfaceMessageSpecified { get {return this.InterfaceMessage.Count != 0;}  }
        
        #region duplicate code

        /// <summary>
        /// Whole-value match, so only "32" passes, and "3" or "320" fail. An empty value passes,
        /// while null fails Required.
        /// </summary>
        [RegularExpression("32")]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type { get; set; }
        
        [MinLength(1), MaxLength(50)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
        public string Typename { get; set; }
        
        /// <summary>
        /// Always written, as DateTime.MinValue if never set.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
        public System.DateTime Created { get; set; }
        
        /// <summary>
        /// Order must be 1 to 20 characters and not blank or whitespace-only.
        /// </summary>
        [MinLength(1), MaxLength(20)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Order")]
        public string Order { get; set; }
        #endregion

    }

    /// <summary>
    /// A distinct type from the same-named classes in other namespaces, even though the XML shape
    /// matches.
    /// </summary>
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace = "")]
    public class InterfaceMessageType
    {

        #region duplicate code
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Server")]
        public string Server { get; set; }

        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
        public string DateTime { get; set; }

        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Text")]
        public string Text { get; set; }
        #endregion

    }
}
