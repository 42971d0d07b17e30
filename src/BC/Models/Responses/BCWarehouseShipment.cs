/*
 * Maps a warehouse shipment read as JSON into objects: BCWarehouseShipments wraps the value array,
 * and each BCWarehouseShipment header carries delivery, sender, return and service-point details
 * plus three nested lists of shipment lines, sales comments and flex comments. Several fields are
 * kept but marked Obsolete, which makes the compiler warn where they are used while Newtonsoft
 * still reads and writes them. A few properties bind to JSON keys that differ from their C# names
 * through JsonProperty, so renaming those properties leaves the wire format unchanged, but
 * changing the attribute strings does not.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("root")]
    public class BCWarehouseShipments
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        /// <summary>
        /// Initialized empty, so an envelope without value gives an empty list; under Newtonsoft's
        /// default object creation handling, bound items are added to this existing list.
        /// </summary>
        public List<BCWarehouseShipment> value { get; set; } = new();
    }

    [JsonObject("value")]
    public class BCWarehouseShipment
    {

        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string orderNo { get; set; }
        public string pickNote { get; set; }
        public string customerOrder { get; set; }
        public string customer { get; set; }
        public string customerName { get; set; }
        public string deliveryDate { get; set; }
        public string orderResp { get; set; }
        /// <summary>
        /// Obsolete only raises a compile-time warning; the value is still filled from JSON and
        /// written on serialization.
        /// </summary>
        [Obsolete("No longer in use.")]
        public string customerDelivery { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string street { get; set; }
        public string street2 { get; set; }
        public string zipCode { get; set; }
        public string city { get; set; }
        public string countryCode { get; set; }
        public string languageCode { get; set; }
        public string contact { get; set; }
        public string email { get; set; }
        public string deliveryType { get; set; }
        public string deliverySubType { get; set; }
        /// <summary>
        /// A missing autoReduce reads as false, and a JSON null here makes Newtonsoft throw because
        /// bool is not nullable.
        /// </summary>
        public bool autoReduce { get; set; }
        public string phoneNo { get; set; }
        [Obsolete("Use salesEntityYourReference/salesEntityExternalDocumentNo instead.")]
        public string customerRef { get; set; }
        public string senderName { get; set; }
        public string senderAddress1 { get; set; }
        public string senderAddress2 { get; set; }
        public string senderZipCode { get; set; }
        public string senderCity { get; set; }
        public string senderPhoneNo { get; set; }
        public string senderCountryCode { get; set; }
        [Obsolete("Use salesEntitySellToPhoneNo or salesEntityShipToPhoneNo instead.")]
        public string cellPhoneNo { get; set; }
        [Obsolete("Use salesEntityServicePoint instead.")]
        public string dropPointNo { get; set; }
        public string salesOrderId { get; set; }
        public string salesEntityOrderId { get; set; }
        public string salesEntityOrderNo { get; set; }
        public string salesEntityCustId { get; set; }
        public string salesEntityCustNo { get; set; }
        public string salesEntityCustName { get; set; }
        public string salesEntityCustPhoneNumber { get; set; }
        public string salesEntitySellToEmail { get; set; }
        public string salesEntitySellToPhoneNo { get; set; }
        public string salesEntitySellToContact { get; set; }
        public string salesEntityShipToContact { get; set; }
        public string salesEntityShipToEmail { get; set; }
        public string salesEntityShipToPhoneNo { get; set; }
        public string salesEntityShipToEmployeeId { get; set; }
        public string salesEntityExternalDocumentNo { get; set; }
        /// <summary>
        /// This, dropPointNo and the salesEntityServicePoint group are separate properties; nothing
        /// here copies one into another, so code moving off the obsolete names must read the
        /// salesEntityServicePoint fields itself.
        /// </summary>
        [Obsolete("Use salesEntityServicePoint instead.")]
        public string glsParcelShop { get; set; }
        public string orderType { get; set; }
        public string docsOutSide { get; set; }
        public string salesEntityCustomerSegment { get; set; }
        public string salesEntityCreatedBy { get; set; }
        public string salesEntityYourReference { get; set; }
        public string salesEntityGLNNo { get; set; }
        public string salesEntityServicePoint { get; set; }
        public string salesEntityServicePointName { get; set; }
        public string salesEntityServicePointAddress { get; set; }
        public string salesEntityServicePointPostcode { get; set; }
        public string salesEntityServicePointCity { get; set; }
        public string salesEntityServicePointCountry { get; set; }
        /// <summary>
        /// Defaults to false when absent; only an explicit true in the JSON sets it.
        /// </summary>
        public bool salesEntityDropshipOrder { get; set; }
        public string salesEntitySenderName { get; set; }
        public string salesEntitySenderAddress { get; set; }
        public string salesEntitySenderAddress2 { get; set; }
        public string salesEntitySenderPostCode { get; set; }
        public string salesEntitySenderCity { get; set; }
        /// <summary>
        /// Binds from the key salesEntitySenderCountryRegion, so JSON using the C# name
        /// salesEntitySenderCountryCode would not fill it.
        /// </summary>
        [JsonProperty("salesEntitySenderCountryRegion")]
        public string salesEntitySenderCountryCode { get; set; }
        public string salesEntitySenderContactEmail { get; set; }
        /// <summary>
        /// Read from salesEntitySenderContPhoneNo; the shorter JSON key is why the attribute is
        /// needed.
        /// </summary>
        [JsonProperty("salesEntitySenderContPhoneNo")]
        public string salesEntitySenderContactPhoneNo { get; set; }
        public string salesEntitySenderWebsite { get; set; }
        public string salesEntityReturnName { get; set; }
        public string salesEntityReturnAddress { get; set; }
        public string salesEntityReturnAddress2 { get; set; }
        public string salesEntityReturnPostCode { get; set; }
        public string salesEntityReturnCity { get; set; }
        /// <summary>
        /// The return-address block mirrors the sender block, including the CountryRegion and
        /// ContPhoneNo key renames.
        /// </summary>
        [JsonProperty("salesEntityReturnCountryRegion")]
        public string salesEntityReturnCountryCode { get; set; }
        public string salesEntityReturnContactEmail { get; set; }
        [JsonProperty("salesEntityReturnContPhoneNo")]
        public string salesEntityReturnContactPhoneNo { get; set; }
        public string salesEntityReturnWebsite { get; set; }


        /// <summary>
        /// None of the three nested lists is initialized, so each is null when its key is missing
        /// and must be checked before iterating.
        /// </summary>
        public List<WarehouseShipmentLine> warehouseShipmentLines { get; set; }
        public List<SalesCommentLine> salesCommentLines { get; set; }
        public List<FlexCommentLine> flexCommentLines { get; set; }
    }

    /// <summary>
    /// One shipment line; warehouseShipmentId and warehouseShipmentNo tie it back to its header,
    /// and the salesOrder fields to the sales order line.
    /// </summary>
    public class WarehouseShipmentLine
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string warehouseShipmentLineId { get; set; }
        public string warehouseShipmentId { get; set; }
        public string warehouseShipmentNo { get; set; }
        public int warehouseShipmentLineNo { get; set; }
        /// <summary>
        /// When the JSON has no assembly data these strings stay null and assemblyOrderLineNo stays
        /// 0, so a real 0 cannot be told apart from a missing value.
        /// </summary>
        public string assemblyOrderId { get; set; }
        public string assemblyOrderNo { get; set; }
        public int assemblyOrderLineNo { get; set; }
        public string assemblyOrderLineId { get; set; }
        public string material { get; set; }
        public bool isComponent { get; set; }
        public string desc { get; set; }
        public double qtyReq { get; set; }
        public double qtyConf { get; set; }
        public double qtyOutstanding { get; set; }
        public string salesOrderId { get; set; }
        public string salesOrderLineId { get; set; }
        public int salesOrderLineNo { get; set; }
        public string salesOrderNo { get; set; }

        /// <summary>
        /// The parentItem fields hold quantities next to the line's own qtyReq, qtyConf and
        /// qtyOutstanding; each is bound separately and nothing here derives one set from the
        /// other.
        /// </summary>
        public string parentItemNo { get; set; }
        public string parentItemDesc { get; set; }
        public double parentItemQtyReq { get; set; }
        public double parentItemQtyConf { get; set; }
        public double parentItemQtyOutstanding { get; set; }


        public string unitOfMeasureCode { get; set; }
    }

    public class SalesCommentLine
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public int lineNo { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Parsed into DateTime by Newtonsoft; a string that is not a date fails deserialization,
        /// and a missing date gives DateTime.MinValue.
        /// </summary>
        public DateTime date { get; set; }
        public string comment { get; set; }
    }
    public class FlexCommentLine
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public int lineNo { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Kept as the raw string, unlike SalesCommentLine.date, so any format passes through
        /// unchecked and callers must parse it themselves.
        /// </summary>
        public string date { get; set; }
        public string comment { get; set; }
    }
}
