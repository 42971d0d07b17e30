/*
 * Maps the type 60 XML document: a Header root whose data lies entirely in attributes (Ordertype,
 * State, Order, Customer, Customername, Orderresp, Info, ERPDocID) plus optional InterfaceMessage
 * children. It has no detail elements. XmlSerializer uses the attribute names given here, and the
 * DataAnnotations limits apply only when a validator runs over the header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ValsaTor.Wms.ToApport.T60
{
    [Serializable]
    [XmlType(TypeName = "HeaderType", Namespace = "")]
    [XmlRoot("Header", Namespace = "")]
    public class ReturnsWithoutOrderlinesHeader
    {
        /// <summary>
        /// The pattern must match the whole string, so "6" and "600" fail while "60" passes.
        /// Required with AllowEmptyStrings true rejects only null.
        /// </summary>
        [XmlAttribute("Type")]
        [RegularExpression("60")]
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

        [XmlAttribute("Ordertype")]
        [MaxLength(50)]
        [Required(AllowEmptyStrings = true)]
        public string Ordertype { get; set; }

        /// <summary>
        /// State has no length limit and no Required, so any value, including null, passes
        /// validation. A null string is simply not written as an attribute.
        /// </summary>
        [XmlAttribute("State")]
        public string State { get; set; }

        [XmlAttribute("Order")]
        [MaxLength(20)]
        [Required(AllowEmptyStrings = true)]
        public string Order { get; set; }

        [XmlAttribute("Customer")]
        [MaxLength(10)]
        [Required(AllowEmptyStrings = true)]
        public string Customer { get; set; }

        [XmlAttribute("Customername")]
        [MaxLength(40)]
        [Required(AllowEmptyStrings = true)]
        public string Customername { get; set; }

        [XmlAttribute("Orderresp")]
        [MaxLength(30)]
        [Required(AllowEmptyStrings = true)]
        public string Orderresp { get; set; }

        [XmlAttribute("Info")]
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        public string Info { get; set; }

        /// <summary>
        /// The XML attribute ERPDocID maps to ErpDocId. It is the only length-limited attribute in
        /// this header without Required, so null passes here.
        /// </summary>
        [XmlAttribute("ERPDocID")]
        [MaxLength(20)]
        public string ErpDocId { get; set; }

        [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
        public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

        [XmlIgnore]
        public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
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
