/*
 * Maps a type 44 XML message with a Header root onto objects for XmlSerializer. It checks more
 * strictly than type 43: Order and Picknote must be non-empty. Packagingqty and Employee are
 * optional. The Detail and InterfaceMessage lists are created with the header and filled in place
 * while reading.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaTor.Wms.FromApport.T44
{
	[System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
	[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
	[System.SerializableAttribute()]
	public class PickJobCompletedHeader
	{
		/// <summary>
		/// Returning false for an empty list tells XmlSerializer to skip InterfaceMessage when
		/// writing. The value is derived, so it is only consulted on output.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool InterfaceMessageSpecified
		{
			get => InterfaceMessage.Count != 0;
		}

		/// <summary>
		/// A non-empty value must be exactly 44, since the pattern must match the whole string.
		/// Null fails Required.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Type")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		[System.ComponentModel.DataAnnotations.RegularExpression(@"44")]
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
		/// AllowEmptyStrings=false plus MinLength(1) make an empty order fail validation. For
		/// example, Order="" is rejected while Order="A" passes, up to 20 characters.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Order")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=false)]
		[System.ComponentModel.DataAnnotations.MinLength(1)]
		[System.ComponentModel.DataAnnotations.MaxLength(20)]
		public string Order { get; set; }

		/// <summary>
		/// Same rule as Order, capped at 10 characters, so an empty picknote is rejected.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Picknote")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=false)]
		[System.ComponentModel.DataAnnotations.MinLength(1)]
		[System.ComponentModel.DataAnnotations.MaxLength(10)]
		public string Picknote { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("State")]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public string State { get; set; }

		/// <summary>
		/// Kept as unparsed text with no limits. Null simply leaves the attribute out when writing.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Packagingqty")]
		public string Packagingqty { get; set; }

		/// <summary>
		/// Optional: null passes and only more than 10 characters fail.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Employee")]
		[System.ComponentModel.DataAnnotations.MaxLength(10)]
		public string Employee { get; set; }

		/// <summary>
		/// Filled by XmlSerializer through Add on the existing list. An empty list still satisfies
		/// Required.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
		public System.Collections.Generic.List<PickJobCompletedDetail> Detail { get; } = new();

		[System.Xml.Serialization.XmlElementAttribute("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new();
	}

	/// <summary>
	/// Declared again in this namespace, so it is a separate CLR type from the type 43 one with the
	/// same XML name.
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
	/// A Detail element of the type 44 message. No code reads its attributes, so none is declared.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
	[System.SerializableAttribute()]
	public class PickJobCompletedDetail
	{
	}
}
