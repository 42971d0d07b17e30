/*
 * Models the older text-only purchase order telegram for XmlSerializer: header attributes name the
 * order and supplier, and each RecieptDetail becomes a Detail element under Header. Every value,
 * including quantities, percentages and dates, is a string the caller formats. Each one is written
 * as an attribute named like its property, and nulls are left out.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.ApportPurchaseOrder
{
    /// <summary>
    /// Type 3 purchase order telegram in its older all-text layout ("IndkøbStamData"), with one
    /// Detail per receipt line.
    /// </summary>
    [XmlRoot("Header", Namespace = "")]
    public class ApportPurchaseHeader
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Typename { get; set; }
        [XmlAttribute] public string Created { get; set; }
        [XmlAttribute] public string Ordertype { get; set; }
        [XmlAttribute] public string Order { get; set; }
        [XmlAttribute] public string Customer_order { get; set; }
        [XmlAttribute] public string Supplierorder { get; set; }
        [XmlAttribute] public string Info { get; set; }
        [XmlAttribute] public string Deliverydate { get; set; }
        [XmlAttribute] public string Supplier { get; set; }
        [XmlAttribute] public string Suppliername { get; set; }

        /// <summary>
        /// Starts as an empty list, so lines can be added without creating it first, and a header
        /// with no lines serializes with no Detail element.
        /// </summary>
        [XmlElement("Detail")]
        public List<RecieptDetail> Detail { get; set; } = new List<RecieptDetail>();
    }

    /// <summary>
    /// Qtyreq and Qtyconf both sit on the line, as do the two limit percentages, all as text.
    /// </summary>
    public class RecieptDetail
    {
        [XmlAttribute] public string Orderitem { get; set; }
        [XmlAttribute] public string Recid { get; set; }
        [XmlAttribute] public string Material { get; set; }
        [XmlAttribute] public string Batch { get; set; }
        [XmlAttribute] public string Supplier_material { get; set; }
        [XmlAttribute] public string Desc { get; set; }
        [XmlAttribute] public string Deliverydate { get; set; }
        [XmlAttribute] public string Info { get; set; }
        [XmlAttribute] public string Qtyreq { get; set; }
        [XmlAttribute] public string Overlimit_pct { get; set; }
        [XmlAttribute] public string Underlimit_pct { get; set; }
        [XmlAttribute] public string Returned { get; set; }
        [XmlAttribute] public string Qtyconf { get; set; }
    }
}
