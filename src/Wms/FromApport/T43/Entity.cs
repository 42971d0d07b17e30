/*
 * Maps a type 43 XML message with a Header root onto objects that XmlSerializer reads and writes.
 * Its DataAnnotations limits apply only when a Validator checks the object. The header holds
 * scalar attributes plus repeated Detail and InterfaceMessage child elements. Each of those lists
 * is created with the object, so it is never null.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.FromApport.T43
{
	[System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
	[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
	[System.SerializableAttribute()]
	public class BoxNumberCompletedHeader
	{
		/// <summary>
		/// XmlSerializer treats a bool named after a member plus Specified as the switch for
		/// writing that member. With no messages this returns false, so no InterfaceMessage element
		/// is emitted. XmlIgnore keeps the flag from being written itself.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool InterfaceMessageSpecified
		{
			get => InterfaceMessage.Count != 0;
		}

		/// <summary>
		/// Null fails Required, but an empty string passes. A non-empty value must equal 43
		/// exactly, because the regular expression has to match the whole string, so 143 fails.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Type")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.RegularExpression(@"43")]
		public string Type { get; set; }

		/// <summary>
		/// Unlike the other attributes, an empty Typename fails both Required and MinLength, and 51
		/// characters fail MaxLength.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Typename")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=false)]
		[System.ComponentModel.DataAnnotations.MinLength(1)]
		[System.ComponentModel.DataAnnotations.MaxLength(50)]
		public string Typename { get; set; }

		/// <summary>
		/// Text uses the xs:dateTime form. A missing attribute leaves DateTime.MinValue, and
		/// Required can never fail on this value type.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.DateTime Created { get; set; }

		/// <summary>
		/// Empty passes here; only null or more than 20 characters fail.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Order")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(20)]
		public string Order { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Picknote")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(10)]
		public string Picknote { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("State")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public string State { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Employee")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.MaxLength(10)]
		public string Employee { get; set; }

		/// <summary>
		/// XmlSerializer adds each Detail element to this get-only list. Required only rejects
		/// null, so a header with zero Detail elements still validates.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.Collections.Generic.List<BoxNumberCompletedDetail> Detail { get; } = new();

		[System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new();
	}

	/// <summary>
	/// DateTime is kept as raw text and never parsed, so any string of up to 1000 characters is
	/// accepted.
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

	/// <summary>
	/// A Detail element of the type 43 message. No code reads its attributes, so none is declared.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
	[System.SerializableAttribute()]
	public class BoxNumberCompletedDetail
	{
	}
}
