/*
 * Turns a Business Central warehouse receipt for a sales return into an Apport return-order
 * header, with fixed header values, address and contact fields copied from the receipt, and one
 * detail line per receipt line. The caller passes the Apport order number, and InDocument must be
 * set first.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport.ApportSalesReturnOrder;

namespace ValsaTor.Wms.Mappers;

public class ApportWarehouseReturnShipmentMapper
{
    public BCWarehouseReceiptSalesReturn InDocument { get; set; }

    /// <summary>
    /// Leaves InDocument null, so DoMapping throws a NullReferenceException unless InDocument is
    /// assigned before the call.
    /// </summary>
    public ApportWarehouseReturnShipmentMapper()
    {

    }
    public ApportWarehouseReturnShipmentMapper(BCWarehouseReceiptSalesReturn indoc)
    {
        InDocument = indoc;
    }


    /// <summary>
    /// Each call builds a new header and detail list, so repeated calls share no state.
    /// </summary>
    public Models.Apport.ApportSalesReturnOrder.Header DoMapping(string ordernumber)
    {
        var apportSalesOrder = new Models.Apport.ApportSalesReturnOrder.Header();
        // Starts empty for the loop to fill; a receipt with no lines gives a header with no
        // details.
        apportSalesOrder.Detail = [];
        apportSalesOrder.Type = "4";
        // Logged with the same type code that is set on the line above.
        WmsMetricsLogger.LogMapping("4", nameof(ApportWarehouseReturnShipmentMapper), "TO");
        apportSalesOrder.Typename = "Ordrestamdata";
        apportSalesOrder.Created = HelperFunctions.GetApportTimestamp();
        apportSalesOrder.Returned = "1"; // needed for return shipments
        apportSalesOrder.Priority = "31";
        apportSalesOrder.Ordertype = "Retur";
        apportSalesOrder.MSMQReturnQueue = "";
        apportSalesOrder.ERPCreateDate = "";
        apportSalesOrder.Order = ordernumber;
        apportSalesOrder.Customer_order = InDocument.order;
        apportSalesOrder.Orderresp = InDocument.orderResp;
        apportSalesOrder.Customer = InDocument.salesEntityCustomerName;
        apportSalesOrder.Customer_delivery = "";
        apportSalesOrder.Customername = InDocument.salesEntityCustomerName;
        apportSalesOrder.Deliverydate = HelperFunctions.GetApportDateFromBC(InDocument.orderDate);
        apportSalesOrder.Address1 = InDocument.address1;
        apportSalesOrder.Address2 = InDocument.address2;
        apportSalesOrder.Address3 = "";
        apportSalesOrder.Street = "";
        apportSalesOrder.Zipcode = InDocument.zipCode;
        apportSalesOrder.City = InDocument.city;
        apportSalesOrder.Country = InDocument.countryCode;
        apportSalesOrder.Countrycode = InDocument.countryCode;
        apportSalesOrder.ShipToNumber = "";
        apportSalesOrder.Contact = InDocument.contact;
        apportSalesOrder.Email = InDocument.email;
        

        foreach (var wrsrLine in InDocument.warehouseReceiptSalesReturnLines)
        {
            var detail = new Detail();
            detail.Orderitem = wrsrLine.warehouseReceiptLineNo.ToString();
            detail.Recid = wrsrLine.salesReturnOrderNo + "-" + wrsrLine.salesReturnOrderLineNo.ToString();
            detail.Material = wrsrLine.material;
            detail.Batch = "";
            detail.Serial = "";
            detail.Desc = wrsrLine.desc;
            detail.Qtyreq = wrsrLine.qtyReq.ToString();
            detail.Info = "";
            // Marked as returned on each line as well as on the header.
            detail.Returned = "1"; // needed for return shipments

            apportSalesOrder.Detail.Add(detail);
        }
        


        return apportSalesOrder;
    }
}
