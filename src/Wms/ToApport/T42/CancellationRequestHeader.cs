/*
 * Defines the XML of a cancellation request message for XmlSerializer. A Header root carries
 * order, picknote, type, type name and creation time attributes, followed by optional
 * InterfaceMessage children. DataAnnotations record the rules a separate validator checks, and the
 * serializer does not enforce them.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.ToApport.T42
{
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace = "")]
    [System.Xml.Serialization.XmlRootAttribute("Header", Namespace = "")]
    public class CancellationRequestHeader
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
        /// Only the whole value "42" matches. "4" or "420" fail, an empty Type passes, and null
        /// fails Required.
        /// </summary>
        [RegularExpression("42")]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type { get; set; }
        
        [MinLength(1), MaxLength(50)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
        public string Typename { get; set; }
        
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
        public System.DateTime Created { get; set; }
        
        /// <summary>
        /// Order must be 1 to 20 characters and not blank.
        /// </summary>
        [MinLength(1), MaxLength(20)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Order")]
        public string Order { get; set; }
        
        /// <summary>
        /// Picknote may be empty but not null, and is at most 10 characters. A null value leaves
        /// the attribute out of the XML, yet still fails Required.
        /// </summary>
        [MaxLength(10)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Picknote")]
        public string Picknote { get; set; }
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
