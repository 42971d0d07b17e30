/*
 * Maps BC warehouse receipts to an Apport type 3 purchase header. Each receipt line becomes a
 * RecieptDetail with fixed tolerances and a delivery date ten days ahead.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.ApportPurchaseOrder;
using ValsaTor.Wms.Models.BC;
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    public class ApportWarehouseReceiptMapper
    {
        /// <summary>
        /// Set by the only constructor; DoMapping iterates its value list.
        /// </summary>
        BCWarehouseReceipts BCReciept = null;
        public ApportWarehouseReceiptMapper(BCWarehouseReceipts wareReciept)
        {
            BCReciept = wareReciept;
            
        }

        public Models.ApportPurchaseOrder.ApportPurchaseHeader DoMapping()
        {
            var header = new Models.ApportPurchaseOrder.ApportPurchaseHeader();
            // Each receipt resets Detail and overwrites the header fields, so the returned header
            // holds only the last receipt. An empty value list returns a header with none of these
            // fields set.
            foreach (Value Value in BCReciept.value)
            {
                if (Value.warehouseReceiptLines == null)
                {
                    // A receipt whose line list is null stops the whole mapping with an exception;
                    // an empty list is accepted.
                    throw new Exception("No lines to map on warehousereceipt" + Value.receiptNo);
                }
                header.Detail = new List<RecieptDetail>();
                header.Ordertype = "Indkøb";
                header.Customer_order = Value.receiptNo;
                header.Order = Value.order; 
                header.Supplierorder = Value.supplierOrder;
                header.Info = "Purchaseorder";
                // Computed from the local clock at mapping time, e.g. a mapping run on the 1st
                // gives the 11th. Each detail computes the same date again.
                header.Deliverydate = System.DateTime.Now.AddDays(10).ToString("yyyy-MM-dd");
                header.Typename = "IndkøbStamData";
                header.Type = "3";
                // Logged once per receipt, so several receipts produce several log entries for one
                // returned header.
                WmsMetricsLogger.LogMapping("3", "ApportWarehouseReceiptMapper", "TO");
                header.Created = HelperFunctions.GetApportTimestamp();
                header.Supplier = Value.supplier;
                header.Suppliername = Value.supplierName;
                foreach (Warehousereceiptline ol in Value.warehouseReceiptLines)
                {
                    var detail = new RecieptDetail();
                    detail.Orderitem = ol.orderItem.ToString();
                    detail.Recid = "";
                    detail.Material = ol.material;
                    detail.Batch = ol.batch;
                    detail.Supplier_material = "";
                    detail.Desc = "";
                    detail.Deliverydate = System.DateTime.Now.AddDays(10).ToString("yyyy-MM-dd");
                    detail.Info = "";
                    detail.Qtyreq = ol.qtyReq.ToString();
                    // Receipt tolerances are fixed at 110 and 90 percent for every line.
                    detail.Overlimit_pct = "110";
                    detail.Underlimit_pct = "90";
                    detail.Returned = "0";
                    header.Detail.Add(detail);
                }
            }
            return header;

        }
    }
}
