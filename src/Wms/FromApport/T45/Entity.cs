/*
 * Maps a type 45 XML message with a Header root onto a nested object tree for XmlSerializer. The
 * tree runs Header, then DetailTransportUnit, then DetailBox, then Detail, then
 * DetailInformationSerial and DetailInformationBestBefore. Every level keeps its children in a
 * get-only list created with the object, which the serializer fills in place. The DataAnnotations
 * limits apply only when a Validator checks an object. Validating the header alone does not
 * descend into list items, so nested limits need their own validation calls.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.FromApport.T45
{
	[System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
	[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
	[System.SerializableAttribute()]
	public class ShipmentRegistrationHeader
	{
		/// <summary>
		/// When the list is empty this returns false, and XmlSerializer then writes no
		/// InterfaceMessage element.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool InterfaceMessageSpecified
		{
			get => InterfaceMessage.Count != 0;
		}

		/// <summary>
		/// Only 45 as a whole string passes the pattern. Null fails Required.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Type")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.RegularExpression(@"45")]
		public string Type { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Typename")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=false)]
		[System.ComponentModel.DataAnnotations.MinLength(1)]
		[System.ComponentModel.DataAnnotations.MaxLength(50)]
		public string Typename { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.DateTime Created { get; set; }

		/// <summary>
		/// The XML name is TransportID while the property is TransportId, so renaming either side
		/// breaks the mapping. No length limit applies.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("TransportID")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public string TransportId { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Employee")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(10)]
		public string Employee { get; set; }

		/// <summary>
		/// Each DetailTransportUnit child element becomes one item here, in document order.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("DetailTransportUnit", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.Collections.Generic.List<ShipmentRegistrationDetailTransportUnit> DetailTransportUnit { get; } = new();

		[System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new();
	}

	/// <summary>
	/// One transport unit groups the boxes registered under a TransportNo of up to 200 characters.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("DetailTransportUnitType", Namespace="")]
	[System.SerializableAttribute()]
	public class ShipmentRegistrationDetailTransportUnit
	{

		[System.Xml.Serialization.XmlAttributeAttribute("TransportNo")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(200)]
		public string TransportNo { get; set; }

		/// <summary>
		/// An empty list passes Required, so a transport unit with no boxes still validates.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("DetailBox", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.Collections.Generic.List<ShipmentRegistrationDetailBox> DetailBox { get; } = new();
	}
	[System.Xml.Serialization.XmlTypeAttribute("DetailBoxType", Namespace="")]
	[System.SerializableAttribute()]
	public class ShipmentRegistrationDetailBox
	{

		/// <summary>
		/// Up to 20 characters. Empty passes, null fails.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Boxid")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(20)]
		public string Boxid { get; set; }

		/// <summary>
		/// This is a child element, not an attribute, so the text comes from a Boxlocation element
		/// inside DetailBox. When the value is null, nothing is written.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Boxlocation", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(30)]
		public string Boxlocation { get; set; }

		/// <summary>
		/// The item lines packed into this box.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.Collections.Generic.List<ShipmentRegistrationDetail> Detail { get; } = new();
	}

	/// <summary>
	/// An item line: its Order, Picknote, Recid, Material and Batch are checked separately from the
	/// header's own fields.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
	[System.SerializableAttribute()]
	public class ShipmentRegistrationDetail
	{
		/// <summary>
		/// Returns false for an empty list, so no DetailInformationSerial elements are written.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DetailInformationSerialSpecified
		{
			get => DetailInformationSerial.Count != 0;
		}

		/// <summary>
		/// Same rule for best-before entries.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DetailInformationBestBeforeSpecified
		{
			get => DetailInformationBestBefore.Count != 0;
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Order")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(20)]
		public string Order { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Picknote")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(10)]
		public string Picknote { get; set; }

		/// <summary>
		/// Kept as text with no length cap, unlike the integer Orderitem of type 48.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Orderitem")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public string Orderitem { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Recid")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(20)]
		public string Recid { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Material")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(30)]
		public string Material { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Batch")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(20)]
		public string Batch { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Desc")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(40)]
		public string Desc { get; set; }

		/// <summary>
		/// Parsed as xs:decimal, so 1.5 reads but 1,5 makes deserialization throw. A missing
		/// attribute leaves 0.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Qty")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public decimal Qty { get; set; }

		/// <summary>
		/// XmlSerializer writes this only when WeightSpecified is true.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Weight")]
		public decimal Weight { get; set; }

		/// <summary>
		/// XmlSerializer sets this while reading. For example, Weight="2.5" gives Weight 2.5 and
		/// true, while no Weight attribute gives 0 and false. It must be set to true by hand before
		/// writing, or Weight is left out.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool WeightSpecified { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("MaterialVariant")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(30)]
		public string MaterialVariant { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Warehouse")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(50)]
		public string Warehouse { get; set; }

		/// <summary>
		/// One entry per DetailInformationSerial element, each holding one serial.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("DetailInformationSerial", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<ShipmentRegistrationDetailInformationSerial> DetailInformationSerial { get; } = new();

		[System.Xml.Serialization.XmlElementAttribute("DetailInformationBestBefore", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<ShipmentRegistrationDetailInformationBestBefore> DetailInformationBestBefore { get; } = new();
	}

	/// <summary>
	/// A single serial number of up to 100 characters for the item line.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("DetailInformationSerialType", Namespace="")]
	[System.SerializableAttribute()]
	public class ShipmentRegistrationDetailInformationSerial
	{

		[System.Xml.Serialization.XmlAttributeAttribute("Serial")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(100)]
		public string Serial { get; set; }
	}

	/// <summary>
	/// Pairs a best-before date with the quantity carrying it, so one line can hold several date
	/// lots.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("DetailInformationBestBeforeType", Namespace="")]
	[System.SerializableAttribute()]
	public class ShipmentRegistrationDetailInformationBestBefore
	{

		/// <summary>
		/// Parsed from xs:dateTime text. Required never fails on this value type.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Bestbeforedate", DataType="dateTime")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.DateTime Bestbeforedate { get; set; }

		/// <summary>
		/// Parsed as xs:decimal. A missing attribute reads as 0.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Bestbeforeqty")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public decimal Bestbeforeqty { get; set; }
	}

	/// <summary>
	/// Diagnostic entry whose DateTime stays raw text of up to 1000 characters.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace="")]
	[System.SerializableAttribute()]
	public class InterfaceMessageType
	{

		[System.Xml.Serialization.XmlAttributeAttribute("Server")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(1000)]
		public string Server { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(1000)]
		public string DateTime { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Text")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(1000)]
		public string Text { get; set; }
	}
}
