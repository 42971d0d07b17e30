/*
 * Maps the type 5 XML document: a Header root with Type, Typename and Created attributes, one
 * Detail child with Material, Qty and Location, and optional InterfaceMessage children.
 * XmlSerializer reads and writes it by the names given in the Xml attributes. The DataAnnotations
 * limits apply only when a validator is run on each object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ValsaTor.Wms.ToApport.T5
{
    [Serializable]
    [XmlType(TypeName = "HeaderType", Namespace = "")]
    [XmlRoot("Header", Namespace = "")]
    public class LossGainPostingsHeader
    {
        /// <summary>
        /// RegularExpressionAttribute must match the whole value, so among non-empty strings only
        /// "5" passes. Required with AllowEmptyStrings true rejects only null.
        /// </summary>
        [XmlAttribute("Type")]
        [RegularExpression("5")]
        [Required(AllowEmptyStrings = true)]
        public string Type { get; set; }

        [XmlAttribute("Typename")]
        [MinLength(1)]
        [MaxLength(50)]
        [Required(AllowEmptyStrings = false)]
        public string Typename { get; set; }

        [XmlAttribute("Created", DataType = "dateTime")]
        [Required(AllowEmptyStrings = true)]
        public DateTime Created { get; set; }

        [XmlElement("Detail", Form = XmlSchemaForm.Unqualified)]
        [Required(AllowEmptyStrings = true)]
        public LossGainPostingsDetail Detail { get; set; }

        [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
        public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

        /// <summary>
        /// XmlSerializer looks this up by its Specified name. With no items it returns false, so no
        /// InterfaceMessage element is written.
        /// </summary>
        [XmlIgnore]
        public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
    }

    [Serializable]
    [XmlType(TypeName = "DetailType", Namespace = "")]
    public class LossGainPostingsDetail
    {
        [XmlAttribute("Material")]
        [MaxLength(30)]
        [Required(AllowEmptyStrings = true)]
        public string Material { get; set; }

        [XmlAttribute("Qty")]
        [Required(AllowEmptyStrings = true)]
        public decimal Qty { get; set; }

        [XmlAttribute("Location")]
        [MaxLength(20)]
        [Required(AllowEmptyStrings = true)]
        public string Location { get; set; }
    }

    [Serializable]
    [XmlType(TypeName = "InterfaceMessageType", Namespace = "")]
    public class InterfaceMessageType
    {
        [XmlAttribute("Server")]
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        public string Server { get; set; }

        [XmlAttribute("DateTime")]
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        public string DateTime { get; set; }

        [XmlAttribute("Text")]
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        public string Text { get; set; }
    }


}
