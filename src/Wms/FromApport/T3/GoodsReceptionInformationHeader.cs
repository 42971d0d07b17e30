/*
 * Maps a goods reception XML message for XmlSerializer. A Header root with order, delivery note
 * and state attributes holds repeated Detail elements. Each Detail may carry its own lists of
 * serial numbers, best-before entries and batch origin entries. Scalar fields travel as attributes
 * and child collections as unqualified elements with no namespace. The validation attributes
 * describe the allowed values but take effect only when a DataAnnotations validator runs on an
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace ValsaTor.Wms.FromApport.T3
{

	[Serializable()]
	[XmlType("HeaderType", Namespace = "")]
	[XmlRootAttribute("Header", Namespace = "")]
	public class GoodsReceptionInformationHeader
	{

		/// <summary>
		/// Only the exact value "3" passes.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[RegularExpression("3")]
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

		[MaxLength(20)]
		[XmlAttribute()]
		public string Recid { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string Order { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(10)]
		[XmlAttribute()]
		public string Deliverynote { get; set; }

		/// <summary>
		/// Header and Detail both limit State to "2" or "3", but nothing here ties a Detail's State
		/// to its Header's.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[RegularExpression("2|3")]
		[XmlAttribute()]
		public string State { get; set; }

		/// <summary>
		/// Optional: null or empty passes, otherwise only "8".
		/// </summary>
		[RegularExpression("8")]
		[XmlAttribute()]
		public string Reftype { get; set; }

		[MaxLength(40)]
		[XmlAttribute()]
		public string Employee { get; set; }

		[MaxLength(50)]
		[XmlAttribute()]
		public string Ordertype { get; set; }

		/// <summary>
		/// PayedByCus is written only when PayedByCusSpecified is true. On read the flag is set
		/// when the attribute appears, so false and missing can be told apart.
		/// </summary>
		[XmlAttribute()]
		public bool PayedByCus { get; set; }

		[XmlIgnore()]
		public bool PayedByCusSpecified { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlElementAttribute("Detail", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<GoodsReceptionInformationDetail> Detail { get; } = new List<GoodsReceptionInformationDetail>();

		[XmlElementAttribute("InterfaceMessage", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<InterfaceMessageType> InterfaceMessage { get; } = new List<InterfaceMessageType>();

		[XmlIgnore()]
		public bool InterfaceMessageSpecified => InterfaceMessage.Count > 0;
    }

	[Serializable()]
	[XmlType("DetailType", Namespace = "")]
	public class GoodsReceptionInformationDetail
	{

        [MaxLength(20)]
		[XmlAttribute()]
		public string Recid { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string Order { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public string Orderitem { get; set; }
        
        [Required(AllowEmptyStrings = true)]
		[RegularExpression("2|3")]
		[XmlAttribute()]
		public string State { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(30)]
		[XmlAttribute()]
		public string Material { get; set; }

		/// <summary>
		/// Qtyconf and Totqtyconf have no Specified flag, so they are always written and read as 0
		/// when missing. Required cannot fail on them.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public decimal Qtyconf { get; set; }

		[XmlAttribute()]
		public decimal Weight { get; set; }

		[XmlIgnore()]
		public bool WeightSpecified { get; set; }

		[Required(AllowEmptyStrings = true)]
		[XmlAttribute()]
		public decimal Totqtyconf { get; set; }

		[MaxLength(20)]
		[XmlAttribute()]
		public string Batch { get; set; }

		[MaxLength(30)]
		[XmlAttribute("Warehouse_to")]
		public string WarehouseTo { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(10)]
		[XmlAttribute()]
		public string Transactiontype { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(10)]
		[XmlAttribute()]
		public string Transactiondesc { get; set; }

		/// <summary>
		/// Bound to the XML attribute CustomGRID, whose casing differs from the property name.
		/// </summary>
		[MaxLength(30)]
		[XmlAttribute("CustomGRID")]
		public string CustomGrid { get; set; }

		[Required(AllowEmptyStrings = true)]
		[MaxLength(20)]
		[XmlAttribute()]
		public string SalesOrder { get; set; }

		[MaxLength(30)]
		[XmlAttribute()]
		public string MaterialVariant { get; set; }

		/// <summary>
		/// Each of the three child lists is filled in place by the serializer and is never null.
		/// Its Specified property is true only when the list has entries.
		/// </summary>
		[XmlElementAttribute("DetailInformationSerial", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<DetailInformationSerialType> DetailInformationSerial { get; } = new List<DetailInformationSerialType>();

		[XmlIgnore()]
		public bool DetailInformationSerialSpecified => DetailInformationSerial.Count > 0;


		[XmlElementAttribute("DetailInformationBestBefore", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<DetailInformationBestBeforeType> DetailInformationBestBefore { get; } = new List<DetailInformationBestBeforeType>();

		[XmlIgnore()]
		public bool DetailInformationBestBeforeSpecified => DetailInformationBestBefore.Count > 0;


		[XmlElementAttribute("DetailBatch", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<DetailBatchType> DetailBatch { get; } = new List<DetailBatchType>();

		[XmlIgnore()]
		public bool DetailBatchSpecified => DetailBatch.Count > 0;
    }

	[Serializable()]
	[XmlType("DetailInformationSerialType", Namespace = "")]
	public class DetailInformationSerialType
	{

		/// <summary>
		/// Required with AllowEmptyStrings = true rejects only a null Serial. An empty one passes,
		/// and up to 100 characters are allowed.
		/// </summary>
		[Required(AllowEmptyStrings = true)]
		[MaxLength(100)]
		[XmlAttribute()]
		public string Serial { get; set; }
    }

	[Serializable()]
	[XmlType("DetailInformationBestBeforeType", Namespace = "")]
	public class DetailInformationBestBeforeType
	{

		/// <summary>
		/// BestBeforeDate and BestBeforeqty each have their own flag, so an entry may carry a date,
		/// a quantity, both or neither. Only flagged values are written.
		/// </summary>
		[XmlAttribute(DataType = "dateTime")]
		public System.DateTime BestBeforeDate { get; set; }

		[XmlIgnore()]
		public bool BestBeforeDateSpecified { get; set; }

		[XmlAttribute()]
		public decimal BestBeforeqty { get; set; }

		[XmlIgnore()]
		public bool BestBeforeqtySpecified { get; set; }
	}

	[Serializable()]
	[XmlType("DetailBatchType", Namespace = "")]
	public class DetailBatchType
	{

		[MaxLength(10)]
		[XmlAttribute()]
		public string BatchCountryOfOrigin { get; set; }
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
