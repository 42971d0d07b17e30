/*
 * Maps a job-started XML message for XmlSerializer. A Header root identifies an order, a pick note
 * and a TransCode through attributes and has optional InterfaceMessage child elements but no
 * Detail list. The validation attributes take effect only when a validator runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace ValsaTor.Wms.FromApport.T41
{
	[Serializable()]
	[XmlType("HeaderType", Namespace = "")]
	[XmlRootAttribute("Header", Namespace = "")]
	public class JobStartedHeader
	{

		[Required(AllowEmptyStrings = true)]
		[RegularExpression("41")]
		[XmlAttribute()]
		public string Type { get; set; }

		[Required(AllowEmptyStrings = false)]
		[MinLength(1)]
		[MaxLength(50)]
		[XmlAttribute()]
		public string Typename { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute(DataType = "dateTime")]
		public System.DateTime Created { get; set; }

		/// <summary>
		/// Order must be 1 to 20 characters. AllowEmptyStrings = false makes Required reject an
		/// empty string as well as null.
		/// </summary>
		[Required(AllowEmptyStrings = false)]
		[MinLength(1)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string Order { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(10)]
		[XmlAttribute()]
		public string Picknote { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(200)]
		[XmlAttribute()]
		public string TransCode { get; set; }

		/// <summary>
		/// InterfaceMessageSpecified follows the list count and is true exactly when at least one
		/// entry exists.
		/// </summary>
		[XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

		[XmlIgnore()]
		public bool InterfaceMessageSpecified => InterfaceMessage.Count > 0;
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
