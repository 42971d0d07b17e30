/*
 * Converts an Apport purchase receipt into a BC purchase receipt with one line per detail, in
 * input order. Each line is set to the fixed destination "PRIMÆR", state 0 and not complete.
 */
using System;
using System.Linq;
using ValsaTor.Wms.Models.Apport;
using ValsaTor.Wms.Models.ApportPurchaseOrder;
using Serilog;

namespace ValsaTor.Wms.Mappers
{
    public class BCWarehouseReceiptMapper
    {
        ApportPurchaseHeader apportReciept;

        public BCWarehouseReceiptMapper(ApportPurchaseHeader wareReciept)
        {
            this.apportReciept = wareReciept;
        }

        public BCPurchaseReciept DoMapping()
        {

            WmsMetricsLogger.LogMapping(this.apportReciept.Type?? "3", "BCWarehouseReceiptMapper", "FROM");

            var bcWarehouseReceipt = new BCPurchaseReciept();
            bcWarehouseReceipt.order = apportReciept.Order;
            // Created is parsed with the current culture, so the text format it expects follows
            // the machine's settings, and an unparseable value throws.
            bcWarehouseReceipt.created = Convert.ToDateTime(apportReciept.Created);
            bcWarehouseReceipt.deliveryNote = "";
            bcWarehouseReceipt.state = 0;

            var lineCount = apportReciept.Detail.Count();

            // The array is sized from the detail count up front and filled through the counter i,
            // one slot per detail.
            bcWarehouseReceipt.receiptLines = new Receiptline[lineCount];

            int i = 0;
            foreach (var rec in this.apportReciept.Detail)
            {

                var line = new Receiptline();

                line.orderItem = Convert.ToInt32(rec.Orderitem);
                line.state = 0;
                line.material = rec.Material;
                line.batch = rec.Batch;
                line.serial = "";
                line.warehouseTo = "PRIMÆR";
                line.lineComplete = false;

                Int32.TryParse(rec.Orderitem, out int temp);

                line.orderItem = temp;

                Int32.TryParse(rec.Qtyconf, out int temp2);

                // The comma is swapped for a dot and parsed invariantly, so "3,0" becomes 3.0, and
                // a null Qtyconf throws.
                line.qtyConf = Convert.ToDouble(rec.Qtyconf.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                bcWarehouseReceipt.receiptLines[i] = line;
                i++;
            }

            return bcWarehouseReceipt;
        }
    }
}
