/*
 * Describes a warehouse receipt for a sales return as it arrives in JSON: the envelope's value
 * array holds headers, and each header nests its own list of lines. Each line carries
 * warehouseReceiptNo and the salesReturnOrder fields, so it can be tied to both the receipt and
 * the return order. Every date, including orderDate, stays a string and is not parsed on binding.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("root")]
    public class BCWarehouseReceiptSalesReturns
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        /// <summary>
        /// Has no initializer, so it is null, not empty, when the JSON lacks a value key.
        /// </summary>
        public List<BCWarehouseReceiptSalesReturn> value { get; set; }
    }

    [JsonObject("value")]
    public class BCWarehouseReceiptSalesReturn
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string receiptNo { get; set; }
        public string returnOrderId { get; set; }
        public string order { get; set; }
        public string orderDate { get; set; }
        public string customer { get; set; }
        public string customerName { get; set; }
        public string orderResp { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string zipCode { get; set; }
        public string city { get; set; }
        public string countryCode { get; set; }
        public string languageCode { get; set; }
        public string contact { get; set; }
        public string email { get; set; }
        public string phoneNo { get; set; }

        public string salesEntityOrderNo { get; set; }
        public string salesEntityCustomerName { get; set; }
        public string vendorShipmentNo { get; set; }
        public string externalDocumentNo { get; set; }



        /// <summary>
        /// Null when the header JSON carries no lines, so code iterating it must allow for that.
        /// </summary>
        public List<WarehouseReceiptSalesReturnLine> warehouseReceiptSalesReturnLines { get; set; }
    }

    public class WarehouseReceiptSalesReturnLine
    {

        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string warehouseReceiptNo { get; set; }
        public int warehouseReceiptLineNo { get; set; }
        public string material { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// Quantities are doubles, so fractional amounts bind as sent, and a missing one reads as
        /// 0.
        /// </summary>
        public double qtyReq { get; set; }
        public double qtyConf { get; set; }
        public double qtyOutstanding { get; set; }
        public string salesReturnOrderId { get; set; }
        public string salesReturnOrderLineId { get; set; }
        public int salesReturnOrderLineNo { get; set; }
        public string salesReturnOrderNo { get; set; }
    }
}
