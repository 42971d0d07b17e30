/*
 * Maps the type 6 XML document: a Header root naming a Material, with one Detail child per
 * replacement item (Materialsubst, Priority, Qty) and optional InterfaceMessage children. The
 * classes carry only serializer mappings and DataAnnotations limits. Their InterfaceMessageType is
 * a separate CLR type from the same-named classes in the other ToApport namespaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ValsaTor.Wms.ToApport.T6
{
    [Serializable]
    [XmlType(TypeName = "HeaderType", Namespace = "")]
    [XmlRoot("Header", Namespace = "")]
    public class ReplacementItemsHeader
    {
        [XmlAttribute("Type")]
        [RegularExpression("6")]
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

        [XmlAttribute("Material")]
        [MaxLength(30)]
        [Required(AllowEmptyStrings = true)]
        public string Material { get; set; }

        /// <summary>
        /// Required only rejects null, and this list is created along with the header. So a Detail
        /// list left empty still validates, and a document with zero Detail elements reads as an
        /// empty list.
        /// </summary>
        [XmlElement("Detail", Form = XmlSchemaForm.Unqualified)]
        [Required(AllowEmptyStrings = true)]
        public List<ReplacementItemsDetail> Detail { get; } = new List<ReplacementItemsDetail>();

        [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
        public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

        [XmlIgnore]
        public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
    }

    [Serializable]
    [XmlType(TypeName = "DetailType", Namespace = "")]
    public class ReplacementItemsDetail
    {
        [XmlAttribute("Materialsubst")]
        [MaxLength(30)]
        [Required(AllowEmptyStrings = true)]
        public string Materialsubst { get; set; }

        /// <summary>
        /// Priority stays a string, so the serializer copies its text as is without checking that
        /// it is numeric.
        /// </summary>
        [XmlAttribute("Priority")]
        [Required(AllowEmptyStrings = true)]
        public string Priority { get; set; }

        /// <summary>
        /// Qty has no Specified partner, so it is always written. An absent Qty attribute leaves
        /// the decimal at 0.
        /// </summary>
        [XmlAttribute("Qty")]
        [Required(AllowEmptyStrings = true)]
        public decimal Qty { get; set; }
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
