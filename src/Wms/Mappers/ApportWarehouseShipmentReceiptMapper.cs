using System.Linq;
using ValsaTor.BC.Models.Responses;
using Header = ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader;

namespace ValsaTor.Wms.Mappers
{
    /// <summary>
    /// Turns a sales order confirmation from the warehouse (type 4) into the ERP warehouse shipment
    /// or sales return receipt to post: the confirmed quantities are shared out over the document's
    /// lines as the version 2 shipment mapper does.
    /// </summary>
    public class ApportWarehouseShipmentReceiptMapper
    {
        public Header InDocument { get; set; }
        public BCWarehouseShipment WhsDoc { get; set; }
        public BCWarehouseReceiptSalesReturns ReturnOrder { get; set; }

        public ApportWarehouseShipmentReceiptMapper(Header indoc, BCWarehouseShipment whsDoc)
        {
            InDocument = indoc;
            WhsDoc = whsDoc;
        }

        public ApportWarehouseShipmentReceiptMapper(Header indoc, BCWarehouseReceiptSalesReturns returnOrder)
        {
            InDocument = indoc;
            ReturnOrder = returnOrder;
        }

        /// <summary>
        /// The shipment looked up by the caller already belongs to the HQ order and warehouse
        /// document, so those two only name it; no line description is changed here.
        /// </summary>
        public BCWarehouseShipment DoMapping(string hqOrderNumber, string mappedWhsdoc, out bool updatedescription)
        {
            updatedescription = false;
            WmsMetricsLogger.LogMapping(InDocument.Type ?? "4", "ApportWarehouseShipmentReceiptMapper", "FROM");
            return Wms_v2.Mappers.ApportWarehouseShipmentMapper.FromApport(InDocument, WhsDoc);
        }

        /// <summary>
        /// The first return receipt's lines stand as shipment lines under the return order number,
        /// each keeping its receipt line number, so the confirmed quantities can be posted on them.
        /// </summary>
        public BCWarehouseShipment DoMappingReturn(string returnOrderNumber)
        {
            WmsMetricsLogger.LogMapping(InDocument.Type ?? "4", "ApportWarehouseShipmentReceiptMapper", "FROM");
            var returnLines = new BCWarehouseShipment
            {
                orderNo = returnOrderNumber,
                warehouseShipmentLines = ReturnOrder.value.First().warehouseReceiptSalesReturnLines.Select(line => new WarehouseShipmentLine
                {
                    id = line.id,
                    warehouseShipmentLineNo = line.warehouseReceiptLineNo,
                    material = line.material,
                    desc = line.desc,
                    qtyReq = line.qtyReq,
                    qtyOutstanding = line.qtyOutstanding,
                }).ToList(),
            };
            return Wms_v2.Mappers.ApportWarehouseShipmentMapper.FromApport(InDocument, returnLines);
        }
    }
}
