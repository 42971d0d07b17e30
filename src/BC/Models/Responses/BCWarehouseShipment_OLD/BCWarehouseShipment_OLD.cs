/*
 * Shapes a warehouse shipment JSON layout separate from the one bound by BCWarehouseShipment: Root
 * holds the value array of Rootobject headers, each with a list of Warehouseshipmentline items.
 * None of these types carries JsonProperty attributes, so odatacontext and odataetag bind only to
 * keys spelled that way, ignoring case, and not to @odata-prefixed keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses.BCWarehouseShipment_OLD
{
    public class Root
    {
        public string odatacontext { get; set; }
        /// <summary>
        /// An array rather than a List, so it cannot be appended to after binding; it is null when
        /// value is absent.
        /// </summary>
        public Rootobject[] value { get; set; }
    }

    public class Rootobject
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        public string orderNo { get; set; }
        public string pickNote { get; set; }
        public string customerOrder { get; set; }
        public string customer { get; set; }
        public string customerName { get; set; }
        public string deliveryDate { get; set; }
        public string orderResp { get; set; }
        public string customerDelivery { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string street { get; set; }
        public string zipCode { get; set; }
        public string city { get; set; }
        public string countryCode { get; set; }
        public string languageCode { get; set; }
        public string contact { get; set; }
        public string email { get; set; }
        public string deliveryType { get; set; }
        public bool autoReduce { get; set; }
        public string phoneNo { get; set; }
        public string customerRef { get; set; }
        public string senderName { get; set; }
        public string senderAddress1 { get; set; }
        public string senderAddress2 { get; set; }
        public string senderZipCode { get; set; }
        public string senderCity { get; set; }
        public string senderPhoneNo { get; set; }
        public string senderCountryCode { get; set; }
        public string cellPhoneNo { get; set; }
        public string dropPointNo { get; set; }
        public string salesOrderId { get; set; }
        public string salesEntityOrderId { get; set; }
        public string salesEntityOrderNo { get; set; }
        /// <summary>
        /// Null when the header has no lines key, as no initializer is given.
        /// </summary>
        public List<Warehouseshipmentline> warehouseShipmentLines { get; set; }
    }

    public class Warehouseshipmentline
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        public string warehouseShipmentId { get; set; }
        public string warehouseShipmentNo { get; set; }
        public int orderItem { get; set; }
        public string material { get; set; }
        public string desc { get; set; }
        public double qtyReq { get; set; }
        public double qtyConf { get; set; }
        /// <summary>
        /// Declared int while qtyReq and qtyConf are double, so only whole outstanding quantities
        /// fit here, and arithmetic across the three mixes integer and floating values.
        /// </summary>
        public int qtyOutstanding { get; set; }
        public string salesOrderId { get; set; }
        public string salesOrderLineId { get; set; }
        public int salesOrderLineNo { get; set; }
        public string salesOrderNo { get; set; }
    }

}
