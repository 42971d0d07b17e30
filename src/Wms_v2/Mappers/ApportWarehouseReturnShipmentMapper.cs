/*
 * Builds a type 3 goods reception header from a return receipt. Header text comes from the receipt
 * with null values replaced by "", and one detail is added per receipt line in list order. The
 * delivery date is worked out once and shared by the header and every detail.
 */
using ValsaTor.BC.Models.Responses;
using ApportGoodsReceptionInformationHeader = ValsaTor.Wms.ToApport.T3.GoodsReceptionInformationHeader;
using ApportGoodsReceptionInformationDetail = ValsaTor.Wms.ToApport.T3.GoodsReceptionInformationDetail;

namespace ValsaTor.Wms_v2.Mappers;

/// <summary>
/// Announces an ERP sales return receipt to the warehouse as a goods reception (type 3) of order
/// type "Retur", one detail per receipt line, as the version 1 return mapper fills its lines.
/// </summary>
public static class ApportWarehouseReturnShipmentMapper
{
    public static ApportGoodsReceptionInformationHeader ToApport(BCWarehouseReceiptSalesReturn receipt, string orderNumber)
    {
        // Only receipt itself is checked; orderNumber is copied into Order as given.
        ArgumentNullException.ThrowIfNull(receipt);

        // TryParse uses the current culture; a null or unparseable orderDate falls back to the
        // current UTC time.
        var deliveryDate = DateTime.TryParse(receipt.orderDate, out var _deliveryDate) ? _deliveryDate : DateTime.UtcNow;
        var header = new ApportGoodsReceptionInformationHeader
        {
            Type = "3",
            Typename = "IndkøbStamData",
            Created = DateTime.UtcNow,
            Ordertype = "Retur",
            Order = orderNumber,
            Supplierorder = receipt.order ?? "",
            Supplier = receipt.customer ?? "",
            Suppliername = receipt.salesEntityCustomerName ?? "",
            Deliverydate = deliveryDate,
            Info = ""
        };

        // Each detail's Orderitem is the receipt line number, the same number DoMappingReturn
        // keeps as its shipment line number.
        foreach (var line in receipt.warehouseReceiptSalesReturnLines)
        {
            header.Detail.Add(new ApportGoodsReceptionInformationDetail
            {
                Orderitem = line.warehouseReceiptLineNo.ToString(),
                ErpRecId = line.salesReturnOrderNo + "-" + line.salesReturnOrderLineNo.ToString(),
                Material = line.material ?? "",
                Desc = line.desc ?? "",
                Qtyreq = (decimal)line.qtyReq,
                Deliverydate = deliveryDate,
                Info = "",
                OverlimitPct = 100,
                UnderlimitPct = 100,
                OverlimitPctSpecified = true,
                UnderlimitPctSpecified = true
            });
        }

        return header;
    }
}
