/*
 * Converts an Apport transfer-order receipt back into a BC warehouse receipt and reports through
 * containsDeviations whether any line carries a return reason other than "CWH". A first pass maps
 * each detail into a line. A second pass makes sure each deviating line has a matching "CWH" line,
 * either by adding its quantity to an existing one or by creating a new one. The created lines are
 * appended at the end.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport;
using ValsaTor.Wms.Models.ApportPurchaseOrderRecieved;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaTor.Wms.Mappers
{
    public class BCTransferOrderReceiptMapper
    {
        Header apportReciept;
        public BCTransferOrderReceiptMapper(Header wareReciept)
        {
            this.apportReciept = wareReciept;
        }

        public BCWarehouseTOReceipt DoMapping(out bool containsDeviations)
        {
            containsDeviations = false;

            WmsMetricsLogger.LogMapping(this.apportReciept.Type?? "3", "BCTransferOrderReceiptMapper", "FROM");

            var bcWarehouseReceipt = new BCWarehouseTOReceipt();
            bcWarehouseReceipt.order = apportReciept.Order;

            bcWarehouseReceipt.warehouseEmployee = apportReciept.Employee;
            var lineCount = apportReciept.Detail.Count();
            bcWarehouseReceipt.warehouseReceiptLinesTra = new List<WarehouseReceiptLinesTra>();

            var i = 0;
            foreach (var rec in this.apportReciept.Detail)
            {
                
                var line = new WarehouseReceiptLinesTra();

                // Convert.ToInt32 throws on a non-numeric Orderitem and gives 0 for null, so the
                // TryParse below stores the same value again.
                line.orderItem = Convert.ToInt32(rec.Orderitem);
                line.material = rec.Material;
                line.batch = rec.Batch;
                line.returnReasonCode = BcHelper.MapReturnCode(rec.Warehouse_to);
                

                // A single line without "CWH" is enough to flag the whole receipt.
                if (line.returnReasonCode != "CWH")
                {
                    containsDeviations = true;
                }

                Int32.TryParse(rec.Orderitem, out int temp);

                line.orderItem = temp;

                Int32.TryParse(rec.Qtyconf, out int temp2);

                // The comma becomes a dot before an invariant-culture parse, so "2,5" and "2.5"
                // both give 2.5.
                line.qtyReq = Convert.ToDouble(rec.Qtyconf.Replace(",",".")  , System.Globalization.CultureInfo.InvariantCulture);
                

                bcWarehouseReceipt.warehouseReceiptLinesTra.Add(line);
                
                i++;
            }

            //Sum up QtyReq for missing "CWH" codes, we don't want duplicate errors for every line for every code.
            List<WarehouseReceiptLinesTra> newlines = new List<WarehouseReceiptLinesTra>();
            for (int j = 0; j < bcWarehouseReceipt.warehouseReceiptLinesTra.Count; j++)
            {
                var item = bcWarehouseReceipt.warehouseReceiptLinesTra[j];
                
                if (item.returnReasonCode != "CWH")
                {
                    //If anything other than "CWH" is specific, then there is missing "CWH". 
                    var itemnumber = item.material;
                    var quantity = item.qtyReq;
                    var linenumber = item.orderItem;


                    var existingItem = bcWarehouseReceipt.warehouseReceiptLinesTra.Where(x => x.material == itemnumber && x.returnReasonCode == "CWH" && x.orderItem == linenumber).FirstOrDefault();

                    if (existingItem == null)
                    {
                        var newline = new WarehouseReceiptLinesTra();
                        newline.qtyReq = quantity;
                        newline.material = itemnumber; 
                        newline.returnReasonCode = "CWH";

                        newlines.Add(newline);
                    }
                    else
                    {
                        existingItem.qtyReq += quantity;
                    }
                }
            }

            bcWarehouseReceipt.warehouseReceiptLinesTra.AddRange(newlines);
            return bcWarehouseReceipt;
        }
    }
}
