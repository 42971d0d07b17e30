/*
 * Builds a BCWarehouseShipment for an order number by one of two routes. Numbers starting with
 * "LSO" go to GetLAWhsDocument, which deserializes a stored XML sales order and fills only the
 * receiver, contact and service-point fields. Any other number is looked up in the WhsShipmentDocs
 * table, and the newest matching row is copied column by column. Both routes create their own
 * DBFacade per call and return null when their query finds no row.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Consignment.Models;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;

namespace ValsaTor.Helpers
{
	public class BCWarehouseShipmentHelper
	{
		/// <summary>
		/// Holds no state and the constructor does nothing, so one instance can serve any number of
		/// lookups.
		/// </summary>
		public BCWarehouseShipmentHelper()
		{
		}

		/// <summary>
		/// Returns null when no row matches; a null ordernumber throws at the StartsWith check
		/// before any query runs.
		/// </summary>
		public ValsaTor.BC.Models.Responses.BCWarehouseShipment GetWhsDocument(string ordernumber)
		{
			// The prefix test is case-sensitive, so "lso123" takes the table route below, not the
			// stored-message route.
			if (ordernumber.StartsWith("LSO"))
			{
				return GetLAWhsDocument(ordernumber);
			}

			// Each call creates its own facade; nothing is shared between calls or with
			// GetLAWhsDocument.
			var DBFacade = new DBFacade(false);


			// A number may match either SalesEntityOrderNo or OrderNo, and several rows may match.
			// TOP(1) with ORDER BY InsertTimestamp DESC keeps only the most recently inserted one,
			// so if two rows for "SO1001" were inserted one after the other, the later one is
			// returned.
			var sql = @"SELECT TOP(1) [ID]
                           ,[BcID]
                           ,[OrderNo]
                           ,[PickNote]
                           ,[CustomerOrder]
                           ,[Customer]
                           ,[CustomerName]
                           ,[DeliveryDate]
                           ,[OrderResp]
                           ,[CustomerDelivery]
                           ,[Address1]
                           ,[Address2]
                           ,[Street]
                           ,[Street2]
                           ,[ZipCode]
                           ,[City]
                           ,[CountryCode]
                           ,[LanguageCode]
                           ,[Contact]
                           ,[Email]
                           ,[DeliveryType]
                           ,[DeliverySubType]
                           ,[AutoReduce]
                           ,[PhoneNo]
                           ,[CustomerRef]
                           ,[SenderName]
                           ,[SenderAddress1]
                           ,[SenderAddress2]
                           ,[SenderZipCode]
                           ,[SenderCity]
                           ,[SenderPhoneNo]
                           ,[CellPhoneNo]
                           ,[DropPointNo]
                           ,[SalesOrderId]
                           ,[SalesEntityOrderId]
                           ,[SalesEntityOrderNo]
                           ,[SalesEntityCustId]
                           ,[SalesEntityCustNo]
                           ,[SalesEntityCustName]
                           ,[SalesEntityCustPhoneNumber]
                           ,[SalesEntitySellToEmail]
                           ,[SalesEntitySellToPhoneNo]
                           ,[SalesEntitySellToContact]
                           ,[SalesEntityShipToContact]
                           ,[SalesEntityShipToEmail]
                           ,[SalesEntityShipToPhoneNo]
                           ,[SalesEntityExternalDocumentNo]
                           ,[GlsParcelShop]
                           ,[OrderType]
                           ,[DocsOutSide]
                           ,[SalesEntityCustomerSegment]
                           ,[SalesEntityCreatedBy]
                           ,[SalesEntityYourReference]
                           ,[SalesEntityGLNNo]
                           ,[SalesEntityServicePoint]
                           ,[SalesEntityServicePointName]
                           ,[SalesEntityServicePointAddress]
                           ,[SalesEntityServicePointPostcode]
                           ,[SalesEntityServicePointCity]
                           ,[SalesEntityServicePointCountry]
                           ,[SalesEntityDropshipOrder]
                           ,[SalesEntitySenderName]
                           ,[SalesEntitySenderAddress]
                           ,[SalesEntitySenderAddress2]
                           ,[SalesEntitySenderPostCode]
                           ,[SalesEntitySenderCity]
                           ,[SalesEntitySenderCountryCode]
                           ,[SalesEntitySenderContactEmail]
                           ,[SalesEntitySenderContactPhoneNo]
                           ,[SalesEntitySenderWebsite]
                           ,[SalesEntityReturnName]
                           ,[SalesEntityReturnAddress]
                           ,[SalesEntityReturnAddress2]
                           ,[SalesEntityReturnPostCode]
                           ,[SalesEntityReturnCity]
                           ,[SalesEntityReturnCountryCode]
                           ,[SalesEntityReturnContactEmail]
                           ,[SalesEntityReturnContactPhoneNo]
                           ,[SalesEntityReturnWebsite]
                       FROM [ValsaTor].[shippingbroker].[WhsShipmentDocs]
                       WHERE [SalesEntityOrderNo] = @ordernumber
                       OR [OrderNo] = @ordernumber
                       ORDER BY [InsertTimestamp] DESC";
			List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>();
			parameters.Add(new System.Data.SqlClient.SqlParameter("@ordernumber", ordernumber));
			var dt = DBFacade.GetDataTable(sql, parameters);

			// An empty table falls through to the null return at the end of the method.
			if (dt.Rows.Count > 0)
			{
				// Because of the ORDER BY above, the first row is the newest matching row.
				var dr = dt.Rows[0];
				// Field<string> yields null for a database NULL, so any of these text properties
				// can be null in the result.
				ValsaTor.BC.Models.Responses.BCWarehouseShipment result = new BCWarehouseShipment()
				{
					id = dr.Field<string>("BcID"),
					orderNo = dr.Field<string>("OrderNo"),
					pickNote = dr.Field<string>("PickNote"),
					customerOrder = dr.Field<string>("CustomerOrder"),
					customer = dr.Field<string>("Customer"),
					customerName = dr.Field<string>("CustomerName"),
					deliveryDate = dr.Field<string>("DeliveryDate"),
					address1 = dr.Field<string>("Address1"),
					address2 = dr.Field<string>("Address2"),
					street = dr.Field<string>("Street"),
					street2 = dr.Field<string>("Street2"),
					zipCode = dr.Field<string>("ZipCode"),
					city = dr.Field<string>("City"),
					countryCode = dr.Field<string>("CountryCode"),
					languageCode = dr.Field<string>("LanguageCode"),
					contact = dr.Field<string>("Contact"),
					email = dr.Field<string>("Email"),
					deliveryType = dr.Field<string>("DeliveryType"),
					deliverySubType = dr.Field<string>("DeliverySubType")
				};
				// AutoReduce is read as text. Only the exact value "1" sets the flag, while "0",
				// "true", " 1" or NULL all leave it false.
				string? autoReduce = dr.Field<string>("AutoReduce");
				bool autoReduceb = false;
				if (autoReduce == "1")
				{
					autoReduceb = true;
				}
				result.autoReduce = autoReduceb;
				result.phoneNo = dr.Field<string>("PhoneNo");
				result.customerRef = dr.Field<string>("CustomerRef");
				result.senderName = dr.Field<string>("SenderName");
				result.senderAddress1 = dr.Field<string>("SenderAddress1");
				result.senderAddress2 = dr.Field<string>("SenderAddress2");
				result.senderZipCode = dr.Field<string>("SenderZipCode");
				result.senderCity = dr.Field<string>("SenderCity");
				result.senderPhoneNo = dr.Field<string>("SenderPhoneNo");
				result.cellPhoneNo = dr.Field<string>("CellPhoneNo");
				result.dropPointNo = dr.Field<string>("DropPointNo");
				result.salesOrderId = dr.Field<string>("SalesOrderId");
				result.salesEntityOrderId = dr.Field<string>("SalesEntityOrderId");
				result.salesEntityOrderNo = dr.Field<string>("SalesEntityOrderNo");
				result.salesEntityCustId = dr.Field<string>("SalesEntityCustId");
				result.salesEntityCustNo = dr.Field<string>("SalesEntityCustNo");
				result.salesEntityCustName = dr.Field<string>("SalesEntityCustName");
				result.salesEntityCustPhoneNumber = dr.Field<string>("SalesEntityCustPhoneNumber");
				result.salesEntitySellToEmail = dr.Field<string>("SalesEntitySellToEmail");
				result.salesEntitySellToPhoneNo = dr.Field<string>("SalesEntitySellToPhoneNo");
				result.salesEntitySellToContact = dr.Field<string>("SalesEntitySellToContact");
				result.salesEntityShipToContact = dr.Field<string>("SalesEntityShipToContact");
				result.salesEntityShipToEmail = dr.Field<string>("SalesEntityShipToEmail");
				result.salesEntityShipToPhoneNo = dr.Field<string>("SalesEntityShipToPhoneNo");
				result.salesEntityExternalDocumentNo = dr.Field<string>("SalesEntityExternalDocumentNo");
				result.glsParcelShop = dr.Field<string>("GlsParcelShop");
				result.orderType = dr.Field<string>("OrderType");
				result.docsOutSide = dr.Field<string>("DocsOutSide");
				result.salesEntityCustomerSegment = dr.Field<string>("SalesEntityCustomerSegment");
				result.salesEntityCreatedBy = dr.Field<string>("SalesEntityCreatedBy");
				result.salesEntityYourReference = dr.Field<string>("SalesEntityYourReference");
				result.salesEntityGLNNo = dr.Field<string>("SalesEntityGLNNo");
				result.salesEntityServicePoint = dr.Field<string>("SalesEntityServicePoint");
				result.salesEntityServicePointName = dr.Field<string>("SalesEntityServicePointName");
				result.salesEntityServicePointAddress = dr.Field<string>("SalesEntityServicePointAddress");
				result.salesEntityServicePointPostcode = dr.Field<string>("SalesEntityServicePointPostcode");
				result.salesEntityServicePointCity = dr.Field<string>("SalesEntityServicePointCity");
				result.salesEntityServicePointCountry = dr.Field<string>("SalesEntityServicePointCountry");
				// Unlike the string columns, Field<bool> throws InvalidCastException if this
				// column is NULL, so the matching row must hold a non-null bit here for the method
				// to succeed.
				result.salesEntityDropshipOrder = dr.Field<bool>("SalesEntityDropshipOrder");
				result.salesEntitySenderName = dr.Field<string>("SalesEntitySenderName");
				result.salesEntitySenderAddress = dr.Field<string>("SalesEntitySenderAddress");
				result.salesEntitySenderAddress2 = dr.Field<string>("SalesEntitySenderAddress2");
				result.salesEntitySenderPostCode = dr.Field<string>("SalesEntitySenderPostCode");
				result.salesEntitySenderCity = dr.Field<string>("SalesEntitySenderCity");
				result.salesEntitySenderCountryCode = dr.Field<string>("SalesEntitySenderCountryCode");
				result.salesEntitySenderContactEmail = dr.Field<string>("SalesEntitySenderContactEmail");
				result.salesEntitySenderContactPhoneNo = dr.Field<string>("SalesEntitySenderContactPhoneNo");
				result.salesEntitySenderWebsite = dr.Field<string>("SalesEntitySenderWebsite");
				result.salesEntityReturnName = dr.Field<string>("SalesEntityReturnName");
				result.salesEntityReturnAddress = dr.Field<string>("SalesEntityReturnAddress");
				result.salesEntityReturnAddress2 = dr.Field<string>("SalesEntityReturnAddress2");
				result.salesEntityReturnPostCode = dr.Field<string>("SalesEntityReturnPostCode");
				result.salesEntityReturnCity = dr.Field<string>("SalesEntityReturnCity");
				result.salesEntityReturnCountryCode = dr.Field<string>("SalesEntityReturnCountryCode");
				result.salesEntityReturnContactEmail = dr.Field<string>("SalesEntityReturnContactEmail");
				result.salesEntityReturnContactPhoneNo = dr.Field<string>("SalesEntityReturnContactPhoneNo");
				result.salesEntityReturnWebsite = dr.Field<string>("SalesEntityReturnWebsite");

				return result;
			}

			// When no row exists for the number, callers receive null rather than an empty
			// shipment.
			return null;
		}

		/// <summary>
		/// Reached only for numbers starting with "LSO"; returns null when no stored message exists
		/// for the number.
		/// </summary>
		private ValsaTor.BC.Models.Responses.BCWarehouseShipment GetLAWhsDocument(string ordernumber)
		{
			var DBFacade = new DBFacade(false);
			// Matches the number against MessageKey exactly. With no ORDER BY, if several
			// LKSalesOrder messages share a key, whichever row the server returns first is used.
			var sql = "SELECT [Message] FROM [CCMessageMapper].[document].[Message] WHERE DocType = 'LKSalesOrder' AND MessageKey = @ordernumber";

			List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>();
			parameters.Add(new System.Data.SqlClient.SqlParameter("@ordernumber", ordernumber));
			// Uses a fresh facade with the same constructor argument as GetWhsDocument.
			var dt = DBFacade.GetDataTable(sql, parameters);

			// With no matching message, the method skips parsing and returns null.
			if (dt.Rows.Count > 0)
			{
				var laSO = new LASalesOrder();
				// Reads the first column of the first row. A NULL Message becomes an empty string
				// through DBNull's ToString, and deserializing that throws.
				var m = dt.Rows[0][0].ToString();

				var ser = new XmlSerializer(typeof(LASalesOrder));
				// The text is encoded to ISO-8859-1 bytes for the XML reader, so characters
				// outside that code page are replaced by '?' before parsing. Both streams are
				// disposed when the block ends.
				using (var memStream = new MemoryStream(System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(m)))
				using (var reader = System.Xml.XmlReader.Create(memStream))
				{
					// The cast assumes the root element maps to LASalesOrder; a document that does
					// not fit makes Deserialize throw InvalidOperationException.
					laSO = (LASalesOrder)ser.Deserialize(reader);
				}
				// Takes the first telegram whose Type is exactly "SOH". If the message has none,
				// Find returns null and the initializer below throws NullReferenceException on the
				// first laSOH read.
				var laSOH = laSO.TelegramList.Telegram.Find(x => x.Type == "SOH");

				// Only receiver, contact, external document number and service-point fields come
				// from the SOH telegram, and salesEntityOrderNo echoes the number passed in. Every
				// other listed field is an empty string and autoReduce is false. Fields not set
				// here, such as salesEntityDropshipOrder and the SalesEntitySender and
				// SalesEntityReturn groups, keep whatever values the type gives them by default.
				var result = new ValsaTor.BC.Models.Responses.BCWarehouseShipment()
				{
					id = "",
					orderNo = "",
					pickNote = "",
					customerOrder = "",
					customer = "",
					customerName = "",
					deliveryDate = "",
					address1 = laSOH.ReceiverName,
					address2 = "",
					street = laSOH.ReceiverAddress1,
					street2 = laSOH.ReceiverAddress2,
					zipCode = laSOH.ReceiverZip,
					city = laSOH.ReceiverCity,
					countryCode = laSOH.ReceiverCountry,
					languageCode = "",
					contact = "",
					email = "",
					deliveryType = "",
					deliverySubType = "",
					autoReduce = false,
					phoneNo = "",
					customerRef = "",
					senderName = "",
					senderAddress1 = "",
					senderAddress2 = "",
					senderZipCode = "",
					senderCity = "",
					senderPhoneNo = "",
					cellPhoneNo = "",
					dropPointNo = "",
					salesOrderId = "",
					salesEntityOrderId = "",
					salesEntityOrderNo = ordernumber,
					salesEntityCustId = "",
					salesEntityCustNo = "",
					salesEntityCustName = "",
					salesEntityCustPhoneNumber = "",
					salesEntitySellToEmail = "",
					salesEntitySellToPhoneNo = "",
					salesEntitySellToContact = "",
					salesEntityShipToContact = laSOH.ReceiverContactPerson,
					salesEntityShipToEmail = laSOH.ReceiverEmail,
					salesEntityShipToPhoneNo = laSOH.ReceiverPhoneFax,
					salesEntityExternalDocumentNo = laSOH.OrderNumber,
					glsParcelShop = "",
					orderType = "",
					docsOutSide = "",
					salesEntityCustomerSegment = "",
					salesEntityCreatedBy = "",
					salesEntityYourReference = "",
					salesEntityGLNNo = "",
					salesEntityServicePoint = laSOH.ShippingProductCodeParameters,
					salesEntityServicePointName = laSOH.DroppointName,
					salesEntityServicePointAddress = laSOH.DroppointName,
					salesEntityServicePointPostcode = laSOH.DroppointZip,
					salesEntityServicePointCity = laSOH.DroppointCity,
					salesEntityServicePointCountry = laSOH.DroppointCountry
				};
				// The result carries the order number only in salesEntityOrderNo and leaves id and
				// orderNo empty, so callers that key on those fields get empty strings for LSO
				// orders.
				return result;
			}

			// When no stored message exists for the number, this route returns null, as the table
			// route does.
			return null;
		}
	}
}
