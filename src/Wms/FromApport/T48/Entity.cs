/*
 * Maps a type 48 XML message with a Header root onto objects for XmlSerializer. Most attributes
 * carry only length limits, so they may be absent. The header holds a Detail list, and each detail
 * has serial and best-before lists, all created with their owners. No Specified flags exist, so
 * value-type attributes are always written and read back as their default when absent.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace ValsaTor.Wms.FromApport.T48
{
	[System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
	[System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
	[System.SerializableAttribute()]
	public class BoxNumberShippedHeader
	{
		/// <summary>
		/// The pattern must match the whole string, so only 48 passes, and null fails Required.
		/// </summary>
		[XmlAttribute("Type")]
		[Required(AllowEmptyStrings = true)]
		[RegularExpression(@"48")]
		public string Type { get; set; }

		[XmlAttribute("Typename")]
		[Required(AllowEmptyStrings = false)]
		[MinLength(1)]
		[MaxLength(50)]
		public string Typename { get; set; }

		[XmlAttribute("Created", DataType="dateTime")]
		[Required(AllowEmptyStrings = true)]
		public System.DateTime Created { get; set; }

		/// <summary>
		/// Optional: null passes validation and leaves the attribute unwritten.
		/// </summary>
		[XmlAttribute("Boxid")]
		[MaxLength(20)]
		public string Boxid { get; set; }

		[XmlAttribute("Packaging")]
		[MaxLength(20)]
		public string Packaging { get; set; }

		/// <summary>
		/// Always written, as 0 if never set. A missing attribute also reads as 0.
		/// </summary>
		[XmlAttribute("Weight")]
		public decimal Weight { get; set; }

		[XmlAttribute("Shippinglocation")]
		[MaxLength(200)]
		public string Shippinglocation { get; set; }

		[XmlAttribute("Deliverytype")]
		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		public string Deliverytype { get; set; }

		/// <summary>
		/// Read as xs:boolean, so true, false, 1 and 0 are accepted. Any other text makes
		/// deserialization throw.
		/// </summary>
		[XmlAttribute("Freight")]
		public bool Freight { get; set; }

		[XmlAttribute("ExternalReference")]
		[MaxLength(100)]
		public string ExternalReference { get; set; }

		/// <summary>
		/// XmlSerializer adds each Detail element here. An empty list passes Required.
		/// </summary>
		[XmlElement("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[Required(AllowEmptyStrings = true)]
		public System.Collections.Generic.List<BoxNumberShippedDetail> Detail { get; } = new();

		/// <summary>
		/// Without a Specified flag, an empty list still produces no InterfaceMessage elements,
		/// because unwrapped list elements are written per item.
		/// </summary>
		[XmlElement("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage { get; } = new();
	}

    [System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
    [System.SerializableAttribute()]
    public class BoxNumberShippedDetail
    {

        [XmlAttribute("Order")]
		[MaxLength(20)]
		public string Order { get; set; }

		[XmlAttribute("Picknote")]
		[MaxLength(10)]
		public string Picknote { get; set; }

		/// <summary>
		/// Parsed as an integer, so text such as 10A makes deserialization throw, and a missing
		/// attribute reads as 0.
		/// </summary>
		[XmlAttribute("Orderitem")]
		public int Orderitem { get; set; }

		[XmlAttribute("Recid")]
		[MaxLength(20)]
		public string Recid { get; set; }

		[XmlAttribute("Material")]
		[MaxLength(30)]
		public string Material { get; set; }

		[XmlAttribute("Batch")]
		[MaxLength(20)]
		public string Batch { get; set; }

		[XmlAttribute("Desc")]
		[MaxLength(40)]
		public string Desc { get; set; }

		/// <summary>
		/// Parsed as xs:decimal, using a dot as the separator. Absent means 0.
		/// </summary>
		[XmlAttribute("QtyConf")]
		public decimal QtyConf { get; set; }

		[XmlAttribute("Weight")]
		public decimal Weight { get; set; }

		[XmlAttribute("MaterialVariant")]
		[MaxLength(30)]
		public string MaterialVariant { get; set; }

		/// <summary>
		/// The only detail attribute marked Required: null fails and empty passes.
		/// </summary>
		[XmlAttribute("Warehouse")]
		[Required(AllowEmptyStrings = true)]
		[MaxLength(50)]
		public string Warehouse { get; set; }

		[XmlElement("DetailInformationSerial", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<BoxNumberShippedDetailInformationSerial> DetailInformationSerial { get; } = new();

		[XmlElement("DetailInformationBestBefore", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public System.Collections.Generic.List<BoxNumberShippedDetailInformationBestBefore> DetailInformationBestBefore { get; } = new();
}

    [System.Xml.Serialization.XmlTypeAttribute("DetailInformationSerialType", Namespace="")]
    [System.SerializableAttribute()]
    public class BoxNumberShippedDetailInformationSerial
    {

		[XmlAttribute("Serial")]
		[MaxLength(100)]
		public string Serial { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute("DetailInformationBestBeforeType", Namespace="")]
    [System.SerializableAttribute()]
    public class BoxNumberShippedDetailInformationBestBefore
    {

		/// <summary>
		/// Not marked Required. A missing attribute leaves DateTime.MinValue.
		/// </summary>
		[XmlAttribute("Bestbeforedate", DataType="dateTime")]
		public System.DateTime Bestbeforedate { get; set; }

		[XmlAttribute("Bestbeforeqty")]
		public decimal Bestbeforeqty { get; set; }
    }

    /// <summary>
    /// Diagnostic entry whose three attributes must be non-null text of up to 1000 characters.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace="")]
    [System.SerializableAttribute()]
    public class InterfaceMessageType
    {

		[XmlAttribute("Server")]
		[Required(AllowEmptyStrings = true)]
		[MaxLength(1000)]
		public string Server { get; set; }

		[XmlAttribute("DateTime")]
		[Required(AllowEmptyStrings = true)]
		[MaxLength(1000)]
		public string DateTime { get; set; }

		[XmlAttribute("Text")]
		[Required(AllowEmptyStrings = true)]
		[MaxLength(1000)]
		public string Text { get; set; }
    }
}
