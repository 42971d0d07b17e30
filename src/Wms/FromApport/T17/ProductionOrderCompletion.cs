/*
 * Maps a production order completion XML message for XmlSerializer. A Header root carries the
 * order number and state as attributes, with optional repeated Detail elements that report
 * confirmed quantities per material and batch, and optional InterfaceMessage elements. This
 * InterfaceMessageType is its own class with the same shape as the same-named classes in the other
 * message namespaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace ValsaTor.Wms.FromApport.T17
{
	[Serializable()]
	[XmlType("HeaderType", Namespace = "")]
	[XmlRootAttribute("Header", Namespace = "")]
	public class ProductionOrderCompletionHeader
	{

		[Required(AllowEmptyStrings = true)]
		[RegularExpression("17")]
		[XmlAttribute()]
		public string Type { get; set; }

		[Required(AllowEmptyStrings = false)]
		[MaxLength(50)]
		[MinLength(1)]
		[XmlAttribute()]
		public string Typename { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute(DataType = "dateTime")]
		public System.DateTime Created { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string Order { get; set; }


		/// <summary>
		/// Only "3" or "5" pass. Null fails Required, while an empty string passes both checks.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[RegularExpression("3|5")]
		[XmlAttribute()]
		public string State { get; set; }

		/// <summary>
		/// Unlike the other Detail lists this one has no Required. The serializer fills the
		/// existing instance, and DetailSpecified is true only when at least one Detail exists.
		/// </summary>
		[XmlElementAttribute("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<ProductionOrderCompletionDetail> Detail { get; } = new List<ProductionOrderCompletionDetail>();

		[XmlIgnore()]
		public bool DetailSpecified => Detail.Count > 0;

		[XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

		[XmlIgnore()]
		public bool InterfaceMessageSpecified => InterfaceMessage.Count > 0;
    }

	[Serializable()]
	[XmlType("DetailType", Namespace = "")]
	public class ProductionOrderCompletionDetail
	{

		[Required(AllowEmptyStrings = true)]
		[MaxLength(30)]
		[XmlAttribute()]
		public string Material { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string Batch { get; set; }

		/// <summary>
		/// Bound to the XML attribute Warehouse_to.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[MaxLength(30)]
		[XmlAttribute("Warehouse_to")]
		public string WarehouseTo { get; set; }

		[MaxLength(50)]
		[XmlAttribute()]
		public string Productionsite { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public decimal Qtyconf { get; set; }

		/// <summary>
		/// Written only when WeightSpecified is true. The serializer sets the flag on read when the
		/// attribute appears, so a weight of 0 differs from a missing one.
		/// </summary>
		[XmlAttribute()]
		public decimal Weight { get; set; }

		[XmlIgnore()]
		public bool WeightSpecified { get; set; }

		/// <summary>
		/// Written as an xs:boolean attribute. Required cannot fail on a bool, so a missing
		/// attribute reads as false.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public bool Linecomplete { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public string Orderitem { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string Recid { get; set; }

		[MaxLength(30)]
		[XmlAttribute()]
		public string MaterialVariant { get; set; }
	}

	[Serializable()]
	[XmlType("InterfaceMessageType", Namespace = "")]
	public class InterfaceMessageType
	{

		[Required(AllowEmptyStrings = true)]
		[MaxLength(1000)]
		[XmlAttribute()]
		public string Server { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(1000)]
		[XmlAttribute()]
		public string DateTime { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(1000)]
		[XmlAttribute()]
		public string Text { get; set; }
	}
}
