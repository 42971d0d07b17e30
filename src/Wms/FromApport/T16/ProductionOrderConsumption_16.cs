/*
 * Defines the XML shape of a type 16 message that reports material consumed against a production
 * order. A Header root carries attributes that identify the message, order and user, followed by
 * repeated Detail lines and optional InterfaceMessage entries. XmlSerializer maps each member to
 * an XML attribute or to an unqualified element with no namespace. The DataAnnotations attributes
 * only state rules, and a validator has to check them separately.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace ValsaTor.Wms.FromApport.T16
{
    [Serializable]
    [XmlType("HeaderType", Namespace = "")]
    [XmlRoot("Header", Namespace = "")]
    public class ProductionOrderConsumptionHeader
    {
        /// <summary>
        /// The pattern must match the whole value, so "16" is the only non-empty Type that
        /// validates.
        /// </summary>
        [XmlAttribute("Type"), Required(AllowEmptyStrings = true), RegularExpression("16")]
        public string Type { get; set; }
        [XmlAttribute("Typename"), Required(AllowEmptyStrings = false), MinLength(1), MaxLength(50)]
        public string Typename { get; set; }
        /// <summary>
        /// Required can never fail on a non-nullable DateTime, and the value is written in
        /// xs:dateTime form.
        /// </summary>
        [XmlAttribute("Created", DataType = "dateTime"), Required(AllowEmptyStrings = true)]
        public DateTime Created { get; set; }
        [XmlAttribute("Order"), Required(AllowEmptyStrings = true), MaxLength(20)]
        public string Order { get; set; }
        [XmlAttribute("User"), Required(AllowEmptyStrings = true), MaxLength(40)]
        public string User { get; set; }

        /// <summary>
        /// The list is getter-only and created up front, so XmlSerializer adds each Detail element
        /// to it on read; those elements sit directly under Header with no wrapper. Required still
        /// passes when the list is empty.
        /// </summary>
        [XmlElement("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified), Required(AllowEmptyStrings = true)]
        public List<ProductionOrderConsumptionDetail> Detail { get; } = [];

        [XmlElement("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<InterfaceMessageType> InterfaceMessage { get; } = [];
        /// <summary>
        /// XmlSerializer checks this NameSpecified flag and writes no InterfaceMessage elements
        /// while the list is empty.
        /// </summary>
        [XmlIgnore]
        public bool InterfaceMessageSpecified { get { return InterfaceMessage.Count > 0; } }
    }

    [Serializable]
    [XmlType("DetailType", Namespace = "")]
    public class ProductionOrderConsumptionDetail
    {
        [XmlAttribute("Productionsite"), Required(AllowEmptyStrings = true), MaxLength(50)]
        public string Productionsite { get; set; }
        [XmlAttribute("Material"), Required(AllowEmptyStrings = true), MaxLength(30)]
        public string Material { get; set; }
        [XmlAttribute("Batch"), Required(AllowEmptyStrings = true), MaxLength(20)]
        public string Batch { get; set; }
        [XmlAttribute("Qty"), Required(AllowEmptyStrings = true)]
        public decimal Qty { get; set; }
        [XmlAttribute("Weight")]
        public decimal Weight { get; set; } = 0m;
        /// <summary>
        /// XmlSerializer writes Weight only while this flag is true, so a Weight of 2.5 with the
        /// flag left false is dropped; on read it sets the flag when the attribute is present.
        /// </summary>
        [XmlIgnore]
        public bool WeightSpecified { get; set; } = false;
        [XmlAttribute("MaterialVariant"), MaxLength(30)]
        public string? MaterialVariant { get; set; }
    }

    [Serializable]
    [XmlType("InterfaceMessageType", Namespace = "")]
    public class InterfaceMessageType
    {
        [XmlAttribute("Server"), Required(AllowEmptyStrings = true), MaxLength(1000)]
        public string Server { get; set; }
        [XmlAttribute("DateTime"), Required(AllowEmptyStrings = true), MaxLength(1000)]
        public string DateTime { get; set; }
        [XmlAttribute("Text"), Required(AllowEmptyStrings = true), MaxLength(1000)]
        public string Text { get; set; }
    }
}
