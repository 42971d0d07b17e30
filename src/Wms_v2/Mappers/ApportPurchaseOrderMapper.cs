/*
 * Converts BC warehouse transfer receipts into Apport goods reception messages, and converts
 * Apport's reception confirmations back into BC receipts. ToApport copies header and line fields,
 * joins comment lines into info text, and falls back through receipt-level and current dates for
 * unparsable dates. FromApport builds one BC line per Apport detail and sets containsDeviations
 * when any mapped return code is not "CWH". It then makes sure every deviating order item and
 * material pair also has a "CWH" line, which carries the deviating quantity.
 */
using System.Data;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.FromApport.T3;
using LanriNia.Helpers;
using ApportGoodsReceptionInformationHeader = ValsaTor.Wms.ToApport.T3.GoodsReceptionInformationHeader;
using ApportGoodsReceptionInformationDetail = ValsaTor.Wms.ToApport.T3.GoodsReceptionInformationDetail;

namespace ValsaTor.Wms_v2.Mappers;

public static class ApportPurchaseOrderMapper
{
    private const int DefaultDocumentType = 3;
    private const string DefaultDocumentTypename = "IndkøbStamData";
    private const string DefaultOrderType = "Indkøb";

    public static ApportGoodsReceptionInformationHeader ToApport(BCWarehouseTOReceipt warehouseTOReceipt)
    {
        ArgumentNullException.ThrowIfNull(warehouseTOReceipt);
        
        // A null or empty line list throws, and the message names the receipt number.
        if (warehouseTOReceipt.warehouseReceiptLinesTra == null || !warehouseTOReceipt.warehouseReceiptLinesTra.Any())
        {
            throw new ArgumentException("No lines to map on warehouseTOreceipt " + warehouseTOReceipt.receiptNo, nameof(warehouseTOReceipt));
        }
        var info = "";
        if (warehouseTOReceipt.transferCommentLines !=null)
        {
            // Comments are joined with single spaces; a null comment adds an empty piece.
            info = string.Join(" ", warehouseTOReceipt.transferCommentLines.Select( x => x.comment) );
        }

        // defaultDate is used only as the fallback for line dates, while the header Deliverydate
        // comes from whseHandlingDeadline. Either falls back to the current UTC time when its text
        // does not parse.
        var defaultDate = DateTime.TryParse(warehouseTOReceipt.deliveryDate, out var _defaultDate) ? _defaultDate : DateTime.UtcNow ;
        var deliveryDate = DateTime.TryParse(warehouseTOReceipt.whseHandlingDeadline, out var _deliveryDate) ? _deliveryDate : DateTime.UtcNow;

        
        var header = new ApportGoodsReceptionInformationHeader
        {
            Type = DefaultDocumentType.ToString(), // Indkøbsordre type
            Typename = DefaultDocumentTypename,
            Created = DateTime.UtcNow,
            Ordertype = DefaultOrderType, // Indkøb
            Order = FormatOrderNumber(warehouseTOReceipt.purchaseOrderNo, warehouseTOReceipt.order),
            Supplierorder = "",
            Supplier = warehouseTOReceipt.vendorNo ?? "",
            Suppliername = warehouseTOReceipt.vendorName ?? "",
            Deliverydate = deliveryDate,
            Info = info
        };

        foreach (var line in warehouseTOReceipt.warehouseReceiptLinesTra )
        {
            var lineInfo = "";
            if (line.transferCommentLines != null)
            {
                lineInfo = string.Join(" ", line.transferCommentLines.Select( x => x.comment) );
            }

           
            // Example: a line with an empty deliveryDate takes the receipt deliveryDate. If that
            // also failed to parse, it takes the UtcNow value captured once above.
            var lineDeliveryDate = DateTime.TryParse(line.deliveryDate, out var _lineDeliveryDate) ? _lineDeliveryDate : defaultDate;


            // Over and under limits are both fixed at 100 percent, with their Specified flags set.
            var detail = new ApportGoodsReceptionInformationDetail
            {
                Orderitem = line.orderItem.ToString(),
                Material = ApportHelper.GetAutostoreItemnumber( line.material ?? ""),
                Batch = line.batch ?? "",
                Qtyreq = (decimal)(line.qtyReq),
                Deliverydate = lineDeliveryDate,
                Info = lineInfo,
                OverlimitPct = 100,
                UnderlimitPct = 100,
                OverlimitPctSpecified = true,
                UnderlimitPctSpecified = true
            };
            header.Detail.Add(detail);

        }

        return header;
    }

    private static string FormatOrderNumber(string poOrderNumber, string toOrderNumber)
    {
        // Plain concatenation, and a null part adds nothing. Example: "PO1" and "TO7" give
        // "PO1TO7".
        return poOrderNumber + toOrderNumber;
    }

    public static BCWarehouseTOReceipt FromApport(GoodsReceptionInformationHeader header, out bool containsDeviations)
    {
        ArgumentNullException.ThrowIfNull(header);

        if (header.Detail == null || !header.Detail.Any())
        {
            throw new ArgumentException("No lines to map on Apport header " + header.Order, nameof(header));
        }

        // Set only after the checks that can throw; any line mapped below can turn it to true.
        containsDeviations = false;


        var warehouseTOReceipt = new BCWarehouseTOReceipt
        {
            order = header.Order,
            warehouseEmployee = header.Employee,
            warehouseReceiptLinesTra = new List<WarehouseReceiptLinesTra>()
        };

            
        foreach (var detail in header.Detail)
        {
            // An Orderitem that does not parse as an integer becomes 0.
            var orderItem = int.TryParse(detail.Orderitem, out var _orderItem) ? _orderItem : 0 ;
            var returnCode = BcHelper.MapReturnCode(detail.WarehouseTo);

            // qtyReq is filled from Apport's confirmed quantity, Qtyconf, not from a requested
            // quantity.
            var line = new WarehouseReceiptLinesTra
            {
                orderItem = orderItem,
                material = detail.Material ?? string.Empty,
                batch = detail.Batch ?? string.Empty,
                
                qtyReq = Convert.ToDouble(detail.Qtyconf),
                returnReasonCode = returnCode
            };

            // Any line whose mapped return code is not "CWH" marks the whole receipt as having
            // deviations.
            if (returnCode != "CWH")
            {
                containsDeviations = true;
            }

            warehouseTOReceipt.warehouseReceiptLinesTra.Add(line);
        }

        var newLines = new List<WarehouseReceiptLinesTra>();

        // New lines are collected in newLines rather than added here, because adding to the list
        // while the Where query enumerates it would throw InvalidOperationException.
        foreach (var line in warehouseTOReceipt.warehouseReceiptLinesTra.Where(l => l.returnReasonCode != "CWH"))
        {
            // The match uses order item and material and ignores batch.
            var existing = warehouseTOReceipt.warehouseReceiptLinesTra
                .FirstOrDefault(x => x.orderItem == line.orderItem && x.material == line.material && x.returnReasonCode == "CWH");

            if (existing == null)
            {
                // newLines is not searched. So two deviating lines for the same pair, with no
                // existing "CWH" line, each queue their own "CWH" line.
                newLines.Add(new WarehouseReceiptLinesTra
                {
                    orderItem = line.orderItem,
                    material = line.material,
                    batch = line.batch,
                    qtyReq = line.qtyReq,
                    returnReasonCode = "CWH"
                });
            }
            else
            {
                // Example: lines (item 10, "CWH", 5) and (item 10, code X, 2) leave the "CWH" line
                // at 7, and the deviating line stays as well.
                existing.qtyReq += line.qtyReq;
            }
        }

        if (newLines.Any())
        {
            // The added "CWH" lines come after all the lines mapped from Apport.
            warehouseTOReceipt.warehouseReceiptLinesTra.AddRange(newLines);
        }                    
           
        

        return warehouseTOReceipt;
    }
}
