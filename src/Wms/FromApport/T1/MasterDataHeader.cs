/*
 * Maps a material description XML message for XmlSerializer. A root Header element carries its
 * scalar fields as attributes and holds repeated Detail elements, one per unit of measure, each
 * with optional Detailinformation children, plus optional InterfaceMessage elements. The
 * DataAnnotations attributes are checked only when a validator such as Validator.TryValidateObject
 * runs over an object. The setters themselves accept any value. Optional decimal attributes are
 * paired with Specified flags that the serializer uses to decide whether to write the attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace ValsaTor.Wms.FromApport.T1
{
	[Serializable()]
	[XmlType("HeaderType", Namespace = "")]
	[XmlRootAttribute("Header", Namespace = "")]
	public class MasterDataHeader
	{

		/// <summary>
		/// RegularExpressionAttribute must match the whole value, so only the exact string "1"
		/// passes. Required with AllowEmptyStrings = true rejects only null, and an empty string
		/// passes because RegularExpressionAttribute treats empty as valid.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[RegularExpression("1")]
		[XmlAttribute()]
		public string Type { get; set; }

		[Required(AllowEmptyStrings = false)]
		[MaxLength(50)]
		[MinLength(1)]
		[XmlAttribute()]
		public string Typename { get; set; }

		/// <summary>
		/// Required cannot fail on a non-nullable DateTime. If the attribute is missing on input,
		/// the property keeps DateTime.MinValue.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[XmlAttribute(DataType = "dateTime")]
		public System.DateTime Created { get; set; }

		[Required(AllowEmptyStrings = false)]
		[MaxLength(30)]
		[MinLength(1)]
		[XmlAttribute()]
		public string Material { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(40)]
		[XmlAttribute()]
		public string Desc1 { get; set; }

		[MaxLength(40)]
		[XmlAttribute()]
		public string Desc2 { get; set; }

		[MaxLength(30)]
		[XmlAttribute()]
		public string Materialgroup { get; set; }

		[MaxLength(10)]
		[XmlAttribute()]
		public string Materialtype { get; set; }

		/// <summary>
		/// Only "1", "2" or "5" pass. "12" fails because the match must cover the whole string.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[RegularExpression("1|2|5")]
		[XmlAttribute()]
		public string State { get; set; }

		[MaxLength(50)]
		[XmlAttribute()]
		public string PlacementArea { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(10)]
		[XmlAttribute("Base_uom")]
		public string BaseUom { get; set; }

		/// <summary>
		/// Optional: null or empty passes, otherwise exactly "0", "1" or "2".
		/// </summary>
		[RegularExpression("0|1|2")]
		[XmlAttribute()]
		public string Batch { get; set; }

		[RegularExpression("0|1|2")]
		[XmlAttribute()]
		public string Serial { get; set; }

		/// <summary>
		/// The list is get-only and created at construction, so XmlSerializer adds each Detail
		/// element to this instance. It is never null, input without Detail elements gives an empty
		/// list, and Required always passes.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[XmlElementAttribute("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
	    public List<MasterDataDetail> Detail { get;  } = new List<MasterDataDetail>();
		
		[XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

		[XmlIgnore()]
		public bool InterfaceMessageSpecified => InterfaceMessage.Count > 0;
    }

	[Serializable()]
	[XmlType("DetailType", Namespace = "")]
	public class MasterDataDetail
	{

		[Required(AllowEmptyStrings = true)]
		[MaxLength(10)]
		[XmlAttribute()]
		public string Uom { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public decimal Baseqty { get; set; }

		/// <summary>
		/// Length is written only when LengthSpecified is true. On read, the serializer sets the
		/// flag when the attribute appears, which lets 0 be told apart from a missing value. Width,
		/// Height, Weight and Volume work the same way.
		/// </summary>
		[XmlAttribute()]
		public decimal Length { get; set; }

		[XmlIgnore()]
		public bool LengthSpecified { get; set; }

		[XmlAttribute()]
		public decimal Width { get; set; }

		[XmlIgnore()]
		public bool WidthSpecified { get; set; }

		[XmlAttribute()]
		public decimal Height { get; set; }

		[XmlIgnore()]
		public bool HeightSpecified { get; set; }

		[XmlAttribute()]
		public decimal Weight { get; set; }

		[XmlIgnore()]
		public bool WeightSpecified { get; set; }

		[XmlAttribute()]
		public decimal Volume { get; set; }

		[XmlIgnore()]
		public bool VolumeSpecified { get; set; }

		[MaxLength(50)]
		[XmlAttribute()]
		public string PackagingMaterialMaterial { get; set; }

		[MaxLength(10)]
		[XmlAttribute()]
		public string Dimensiongroup { get; set; }

		[XmlElementAttribute("Detailinformation", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<MasterDataDetailinformation> Detailinformation { get; } = new List<MasterDataDetailinformation>();

		[XmlIgnore()]
		public bool DetailinformationSpecified => Detailinformation.Count > 0;
    }

	[Serializable()]
	[XmlType("DetailinformationType", Namespace = "")]
	public class MasterDataDetailinformation
	{

		[MaxLength(30)]
		[XmlAttribute()]
		public string Ean { get; set; }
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
