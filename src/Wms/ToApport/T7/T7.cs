/*
 * Maps the type 7 XML document for a production order: a Header root with order, site, date,
 * customer and subcontractor attributes, repeated ProductionDetail and ConsumptionDetail children,
 * and optional InterfaceMessage children. Optional value-typed attributes are each paired with an
 * XmlIgnore bool named with a Specified suffix. XmlSerializer writes the attribute only when that
 * bool is true, and sets the bool to true when it reads the attribute. Callers that fill such a
 * value must also set its flag, or the value is dropped on output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ValsaTor.Wms.ToApport.T7
{
    [Serializable]
    [XmlType(TypeName = "HeaderType", Namespace = "")]
    [XmlRoot("Header", Namespace = "")]
    public class ProductionOrderInformationHeader
    {
        /// <summary>
        /// Only the whole string "7" matches the pattern. Required with AllowEmptyStrings true
        /// rejects only null.
        /// </summary>
        [XmlAttribute("Type")]
        [RegularExpression("7")]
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

        [XmlAttribute("Productiontype")]
        public string Productiontype { get; set; }

        [XmlAttribute("Order")]
        [MaxLength(20)]
        [Required(AllowEmptyStrings = true)]
        public string Order { get; set; }

        [XmlAttribute("Productionsite")]
        [MaxLength(50)]
        [Required(AllowEmptyStrings = true)]
        public string Productionsite { get; set; }

        /// <summary>
        /// Unlike Pickdate, Deliverydate has no Specified flag, so it is always written. An unset
        /// value goes out as DateTime.MinValue in xs:dateTime form.
        /// </summary>
        [XmlAttribute("Deliverydate", DataType = "dateTime")]
        [Required(AllowEmptyStrings = true)]
        public DateTime Deliverydate { get; set; }

        [XmlAttribute("Pickdate", DataType = "dateTime")]
        public DateTime Pickdate { get; set; }

        /// <summary>
        /// When this flag is false, the Pickdate attribute is left out on write. When the attribute
        /// is missing on read, Pickdate stays DateTime.MinValue with this flag false, so check the
        /// flag before using the date.
        /// </summary>
        [XmlIgnore]
        public bool PickdateSpecified { get; set; }

        [XmlAttribute("Warehouse")]
        [MaxLength(20)]
        public string Warehouse { get; set; }

        [XmlAttribute("Orderresp")]
        [MaxLength(60)]
        public string Orderresp { get; set; }

        [XmlAttribute("Info")]
        [MaxLength(1000)]
        public string Info { get; set; }

        [XmlAttribute("Priority")]
        [MaxLength(2)]
        public string Priority { get; set; }

        [XmlAttribute("Tool")]
        [MaxLength(20)]
        public string Tool { get; set; }

        [XmlAttribute("TimeEstimate")]
        [MaxLength(20)]
        public string TimeEstimate { get; set; }

        [XmlAttribute("Cycle")]
        [MaxLength(20)]
        public string Cycle { get; set; }

        [XmlAttribute("Customer")]
        [MaxLength(10)]
        public string Customer { get; set; }

        [XmlAttribute("Customername")]
        [MaxLength(40)]
        public string Customername { get; set; }

        [XmlAttribute("AdvancePrint")]
        [MaxLength(1)]
        public string AdvancePrint { get; set; }

        [XmlAttribute("Commentline1")]
        [MaxLength(50)]
        public string Commentline1 { get; set; }

        /// <summary>
        /// All the SubContract attributes are optional strings with no Required, and each is
        /// omitted from the XML when null.
        /// </summary>
        [XmlAttribute("SubContractWorkDescription")]
        [MaxLength(1000)]
        public string SubContractWorkDescription { get; set; }

        [XmlAttribute("SubContractName1")]
        [MaxLength(40)]
        public string SubContractName1 { get; set; }

        [XmlAttribute("SubContractName2")]
        [MaxLength(50)]
        public string SubContractName2 { get; set; }

        [XmlAttribute("SubContractStreet1")]
        [MaxLength(50)]
        public string SubContractStreet1 { get; set; }

        [XmlAttribute("SubContractStreet2")]
        [MaxLength(50)]
        public string SubContractStreet2 { get; set; }

        [XmlAttribute("SubContractZipcode")]
        [MaxLength(10)]
        public string SubContractZipcode { get; set; }

        [XmlAttribute("SubContractCity")]
        [MaxLength(50)]
        public string SubContractCity { get; set; }

        [XmlAttribute("SubContractCountrycode")]
        [MaxLength(4)]
        public string SubContractCountrycode { get; set; }

        [XmlAttribute("SubContractContact")]
        [MaxLength(80)]
        public string SubContractContact { get; set; }

        /// <summary>
        /// Required never fails on these lists because they are created with the header, so a
        /// header with no ProductionDetail still validates. Validator.TryValidateObject checks only
        /// the header's own properties, so each detail object must be validated separately.
        /// </summary>
        [XmlElement("ProductionDetail", Form = XmlSchemaForm.Unqualified)]
        [Required(AllowEmptyStrings = true)]
        public List<ProductionOrderInformationProductionDetail> ProductionDetail { get; } = new List<ProductionOrderInformationProductionDetail>();

        [XmlElement("ConsumptionDetail", Form = XmlSchemaForm.Unqualified)]
        [Required(AllowEmptyStrings = true)]
        public List<ProductionOrderInformationConsumptionDetail> ConsumptionDetail { get; } = new List<ProductionOrderInformationConsumptionDetail>();

        [XmlElement("InterfaceMessage", Form = XmlSchemaForm.Unqualified)]
        public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

        /// <summary>
        /// With no items this returns false, so the serializer writes no InterfaceMessage element.
        /// </summary>
        [XmlIgnore]
        public bool InterfaceMessageSpecified => InterfaceMessage.Count != 0;
    }

    /// <summary>
    /// Describes one product line to produce. Its Material is the only detail-level attribute in
    /// these types that must be non-empty, enforced both by MinLength(1) and by Required with
    /// AllowEmptyStrings false.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ProductionDetailType", Namespace = "")]
    public class ProductionOrderInformationProductionDetail
    {
        [XmlAttribute("Material")]
        [MinLength(1)]
        [MaxLength(30)]
        [Required(AllowEmptyStrings = false)]
        public string Material { get; set; }

        /// <summary>
        /// Qtyreq is a non-nullable decimal with no Specified flag. It is always written, reads as
        /// 0 when absent, and Required cannot fail on it.
        /// </summary>
        [XmlAttribute("Qtyreq")]
        [Required(AllowEmptyStrings = true)]
        public decimal Qtyreq { get; set; }

        /// <summary>
        /// Orderitem is kept as text, so any string the sender uses passes through unparsed.
        /// </summary>
        [XmlAttribute("Orderitem")]
        [Required(AllowEmptyStrings = true)]
        public string Orderitem { get; set; }

        [XmlAttribute("Batch")]
        [MaxLength(20)]
        public string Batch { get; set; }

        [XmlAttribute("MaterialVariant")]
        [MaxLength(30)]
        public string MaterialVariant { get; set; }

        [XmlAttribute("Weight")]
        public decimal Weight { get; set; }

        [XmlIgnore]
        public bool WeightSpecified { get; set; }

        [XmlAttribute("Desc")]
        [MaxLength(40)]
        public string Desc { get; set; }

        [XmlAttribute("WaitTime")]
        [MaxLength(30)]
        public string WaitTime { get; set; }

        /// <summary>
        /// TestSamples is written as xs:boolean true or false only when TestSamplesSpecified is
        /// true. Otherwise readers see no attribute rather than false.
        /// </summary>
        [XmlAttribute("TestSamples")]
        public bool TestSamples { get; set; }

        [XmlIgnore]
        public bool TestSamplesSpecified { get; set; }

        [XmlAttribute("QASamples")]
        [MaxLength(10)]
        public string QaSamples { get; set; }

        [XmlAttribute("ProductionUom")]
        [MaxLength(10)]
        public string ProductionUom { get; set; }

        /// <summary>
        /// UnitsProductionUom, ProductionCarrierQty and NoOuterColli are decimals written with
        /// invariant formatting. Each is emitted only when its Specified flag is set.
        /// </summary>
        [XmlAttribute("UnitsProductionUom")]
        public decimal UnitsProductionUom { get; set; }

        [XmlIgnore]
        public bool UnitsProductionUomSpecified { get; set; }

        [XmlAttribute("ProductionCarrierQty")]
        public decimal ProductionCarrierQty { get; set; }

        [XmlIgnore]
        public bool ProductionCarrierQtySpecified { get; set; }

        [XmlAttribute("NoOuterColli")]
        public decimal NoOuterColli { get; set; }

        [XmlIgnore]
        public bool NoOuterColliSpecified { get; set; }

        [XmlAttribute("PackagingInstruction1")]
        [MaxLength(30)]
        public string PackagingInstruction1 { get; set; }

        [XmlAttribute("PackagingInstruction2")]
        [MaxLength(30)]
        public string PackagingInstruction2 { get; set; }

        [XmlAttribute("PackagingInstruction3")]
        [MaxLength(30)]
        public string PackagingInstruction3 { get; set; }

        [XmlAttribute("PackagingInstruction4")]
        [MaxLength(30)]
        public string PackagingInstruction4 { get; set; }

        [XmlAttribute("Version")]
        [MaxLength(30)]
        public string Version { get; set; }
    }

    /// <summary>
    /// Describes one material consumed by the order. Unlike the production line, its Material may
    /// be empty. Info and Orderitem are Required, while Batch, MaterialVariant, Recid and WaitTime
    /// are optional.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ConsumptionDetailType", Namespace = "")]
    public class ProductionOrderInformationConsumptionDetail
    {
        [XmlAttribute("Material")]
        [MaxLength(30)]
        [Required(AllowEmptyStrings = true)]
        public string Material { get; set; }

        [XmlAttribute("Qtyreq")]
        [Required(AllowEmptyStrings = true)]
        public decimal Qtyreq { get; set; }

        [XmlAttribute("Weight")]
        public decimal Weight { get; set; }

        /// <summary>
        /// Weight follows the same Specified pattern as in the production detail: leave
        /// WeightSpecified false and no Weight attribute is written.
        /// </summary>
        [XmlIgnore]
        public bool WeightSpecified { get; set; }

        [XmlAttribute("Info")]
        [MaxLength(1000)]
        [Required(AllowEmptyStrings = true)]
        public string Info { get; set; }

        [XmlAttribute("Orderitem")]
        [Required(AllowEmptyStrings = true)]
        public string Orderitem { get; set; }

        [XmlAttribute("Batch")]
        [MaxLength(20)]
        public string Batch { get; set; }

        [XmlAttribute("MaterialVariant")]
        [MaxLength(30)]
        public string MaterialVariant { get; set; }

        [XmlAttribute("Recid")]
        [MaxLength(20)]
        public string Recid { get; set; }

        /// <summary>
        /// WaitTime is capped at 10 characters here but at 30 in ProductionDetail, so a value
        /// copied from there can fail validation here.
        /// </summary>
        [XmlAttribute("WaitTime")]
        [MaxLength(10)]
        public string WaitTime { get; set; }
    }

    /// <summary>
    /// This has the same shape as the InterfaceMessageType classes in the other ToApport namespaces
    /// but is a distinct CLR type. Its DateTime is plain text and is not parsed as a date.
    /// </summary>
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
