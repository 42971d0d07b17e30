/*
 * Describes the XML of a goods reception message for XmlSerializer. A Header root carries
 * order-level attributes, followed by one Detail element per order line and optional
 * InterfaceMessage elements. DataAnnotations rules apply only through a separate validator.
 * Optional value-typed attributes travel only when their paired Specified flag is true, while the
 * dates, Qtyreq and Created have no flag and are always written.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.ToApport.T3
{
    /// <summary>
    /// Uses the same Header root and HeaderType names as other message types, so the CLR type
    /// chosen for the serializer, not the XML root, decides which shape a document is read into.
    /// </summary>
    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace = "")]
    [System.Xml.Serialization.XmlRootAttribute("Header", Namespace = "")]
    public class GoodsReceptionInformationHeader
    {
        /// <summary>
        /// ERPDocID has only a length limit, so it may be null, empty or absent.
        /// </summary>
        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("ERPDocID")]
        public string ErpDocId { get; set; }

        /// <summary>
        /// Whole-value match, so only these four words pass; any other spelling, casing or extra
        /// text fails.
        /// </summary>
        [MaxLength(50)]
        [RegularExpression("Indkøb|Retur|Purchase|Return")]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Ordertype")]
        public string Ordertype { get; set; }

        /// <summary>
        /// Order may be empty but not null, and is at most 20 characters.
        /// </summary>
        [MaxLength(20)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Order")]
        public string Order { get; set; }

        /// <summary>
        /// With no Specified flag, Deliverydate is always written in xs:dateTime form, as
        /// DateTime.MinValue if left unset. Required never fails for it.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Deliverydate", DataType = "dateTime")]
        public System.DateTime Deliverydate { get; set; }

        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Supplierorder")]
        public string Supplierorder { get; set; }

        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Supplier")]
        public string Supplier { get; set; }

        [MaxLength(40)]
        [System.Xml.Serialization.XmlAttributeAttribute("Suppliername")]
        public string Suppliername { get; set; }

        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Purchaser")]
        public string Purchaser { get; set; }

        [MaxLength(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("Info")]
        public string Info { get; set; }

        /// <summary>
        /// CrossDocking and Control are written as true or false only when their flags are set. If
        /// an attribute is absent, reading leaves the value false and the flag false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("CrossDocking")]
        public bool CrossDocking { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CrossDockingSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Control")]
        public bool Control { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ControlSpecified { get; set; }

        /// <summary>
        /// Each entry becomes a Detail element directly under Header. The list exists from
        /// construction, so Required passes even with zero lines.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlElementAttribute("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<GoodsReceptionInformationDetail> Detail { get; } = new System.Collections.Generic.List<GoodsReceptionInformationDetail>();

        /// <summary>
        /// Uses this namespace's own InterfaceMessageType, so messages built for other types cannot
        /// be added here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new System.Collections.Generic.List<InterfaceMessageType>();
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterfaceMessageSpecified { get {return this.InterfaceMessage.Count != 0;}  }
        
        #region duplicate code

        /// <summary>
        /// Only the whole value "3" matches. An empty Type passes, while null fails Required.
        /// </summary>
        [RegularExpression("3")]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type { get; set; }
        
        /// <summary>
        /// Typename must be 1 to 50 characters and not blank. Whitespace-only text fails Required.
        /// </summary>
        [MinLength(1), MaxLength(50)]
        [Required(AllowEmptyStrings = false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
        public string Typename { get; set; }
        
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
        public System.DateTime Created { get; set; }
        #endregion

    }

    [System.SerializableAttribute]
    [System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace = "")]
    public class GoodsReceptionInformationDetail
    {
        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("ERPRecID")]
        public string ErpRecId { get; set; }

        /// <summary>
        /// Orderitem has no length limit, and Required with empty strings allowed rejects only
        /// null.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Orderitem")]
        public string Orderitem { get; set; }

        [MaxLength(30)]
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Material")]
        public string Material { get; set; }

        /// <summary>
        /// Each line carries its own Deliverydate, always written, independent of the header date.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Deliverydate", DataType = "dateTime")]
        public System.DateTime Deliverydate { get; set; }

        /// <summary>
        /// Qtyreq is always written, as 0 when unset. No rule requires it to be positive.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Qtyreq")]
        public decimal Qtyreq { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Weight")]
        public decimal Weight { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightSpecified { get; set; }

        /// <summary>
        /// Only 0 or 1 as the whole value pass, along with null or empty.
        /// </summary>
        [RegularExpression("0|1")]
        [System.Xml.Serialization.XmlAttributeAttribute("Line_type")]
        public string LineType { get; set; }

        /// <summary>
        /// Per-line percentages are sent only with their Specified flags, and no range is checked.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Overlimit_pct")]
        public decimal OverlimitPct { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverlimitPctSpecified { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Underlimit_pct")]
        public decimal UnderlimitPct { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnderlimitPctSpecified { get; set; }

        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Batch")]
        public string Batch { get; set; }

        [MaxLength(40)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customername")]
        public string Customername { get; set; }

        [MaxLength(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Warehouse")]
        public string Warehouse { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("CustomGRID")]
        public string CustomGrid { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("MaterialVariant")]
        public string MaterialVariant { get; set; }

        [MaxLength(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("Supplier_material")]
        public string SupplierMaterial { get; set; }

        [MaxLength(1000)]
        [System.Xml.Serialization.XmlAttributeAttribute("Desc")]
        public string Desc { get; set; }

        [MaxLength(240)]
        [System.Xml.Serialization.XmlAttributeAttribute("Info")]
        public string Info { get; set; }

        /// <summary>
        /// GoodsReceiptScenarios and Breakdown are unconstrained strings, left out of the XML when
        /// null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("GoodsReceiptScenarios")]
        public string GoodsReceiptScenarios { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("Breakdown")]
        public string Breakdown { get; set; }

    }

    /// <summary>
    /// Has the same XML shape as the InterfaceMessageType classes in the other namespaces, but is a
    /// separate type.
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
