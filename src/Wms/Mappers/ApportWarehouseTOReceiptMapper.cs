/*
 * Turns a BC warehouse transfer-order receipt into an Apport purchase header of type 3, with one
 * detail per receipt line. Header comments and per-line comments are each joined with single
 * spaces. Fixed values fill the fields the source lacks. FormatOrderNumber joins two numbers into
 * the Apport order number, and ReverseFormatOrderNumber takes a 10-character number apart to
 * return its second half.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.ApportPurchaseOrder;
using Serilog;

namespace ValsaTor.Wms.Mappers
{
    public class ApportWarehouseTOReceiptMapper
    {
        BCWarehouseTOReceipt BCReciept { get; set; }

        public ApportWarehouseTOReceiptMapper(BCWarehouseTOReceipt wareReciept)
        {
            this.BCReciept = wareReciept;
        }

        public ApportPurchaseHeader DoMapping()
        {

            var ApportReceipt = new ApportPurchaseHeader();
            var bcReceipt = this.BCReciept;

            // Only a null line list is rejected; an empty list yields a header with no details.
            if (bcReceipt.warehouseReceiptLinesTra == null)
            {
                throw new Exception("No lines to map on warehouseTOreceipt" + bcReceipt.receiptNo);
            }

            ApportReceipt.Detail = new List<RecieptDetail>();

            //Indkøb
            ApportReceipt.Ordertype = "Indkøb";
            ApportReceipt.Customer_order = bcReceipt.receiptNo;
            // Plain concatenation with no separator: "12345" and "67890" give "1234567890".
            // ReverseFormatOrderNumber recovers the second part only when both parts are 5
            // characters long.
            ApportReceipt.Order = FormatOrderNumber(bcReceipt.purchaseOrderNo, bcReceipt.order);
            ApportReceipt.Supplierorder = "";
            var comments = "";

            if (bcReceipt.transferCommentLines != null)
            {
                // Comment texts are joined with spaces, and a null comment becomes an empty
                // segment.
                comments = string.Join(" ", bcReceipt.transferCommentLines.Select(x => x.comment));
            }

            ApportReceipt.Info = comments;
            ApportReceipt.Deliverydate = bcReceipt.deliveryDate;
            ApportReceipt.Typename = "IndkøbStamData";
            ApportReceipt.Type = "3";
            WmsMetricsLogger.LogMapping("3", "ApportWarehouseTOReceiptMapper", "TO");
            ApportReceipt.Created = HelperFunctions.GetApportTimestamp();
            ApportReceipt.Supplier = bcReceipt.vendorNo;
            ApportReceipt.Suppliername = bcReceipt.vendorName;


            foreach (var line in bcReceipt.warehouseReceiptLinesTra)
            {
                var apportRecieptDetail = new RecieptDetail();
                apportRecieptDetail.Orderitem = line.orderItem.ToString();
                apportRecieptDetail.Recid = "";
                apportRecieptDetail.Material = line.material;
                apportRecieptDetail.Batch = line.batch;
                apportRecieptDetail.Supplier_material = "";
                apportRecieptDetail.Desc = "";
                apportRecieptDetail.Deliverydate = line.deliveryDate;
                var comments1 = "";

                if (line.transferCommentLines != null)
                {
                    comments1 = string.Join(" ", line.transferCommentLines.Select(x => x.comment));
                }

                apportRecieptDetail.Info = comments1;
                apportRecieptDetail.Qtyreq = line.qtyReq.ToString();
                // Every line gets fixed receipt tolerances of 110 and 90 percent, sent as strings.
                apportRecieptDetail.Overlimit_pct = "110";
                apportRecieptDetail.Underlimit_pct = "90";
                apportRecieptDetail.Returned = "0";
                ApportReceipt.Detail.Add(apportRecieptDetail);
            }

            return ApportReceipt;
        }

        private string FormatOrderNumber(string PoOrderNumber, string ToOrdernumber)
        {
            return PoOrderNumber +ToOrdernumber ;
        }

        /// <summary>
        /// Only a string of exactly 10 characters is split: "1234567890" returns "67890". Any other
        /// length is returned unchanged, and a null input throws when Length is read.
        /// </summary>
        public string ReverseFormatOrderNumber(string number)
        {
            
            if (number.Length == 10)
            {
                var first = number.Substring(0, 5);
                var last = number.Substring(5, 5);

                return last;
            }

            return number;

        }
    }
}
