/*
 * Builds an Apport type 32 purchase order completion telegram for one purchase order number, with
 * the fixed type name and the current UTC time as its creation stamp.
 */
using System;

namespace ValsaTor.Wms_v2.Mappers
{
    public static class ApportCancelPurchaseOrderMapper
    {
        private const string DefaultWarehouseArea = "NK";
        private const int DocumentType = 32;
        private const string DocumentTypename = "IndkøbsOrdreannullering";

        public static ValsaTor.Wms.ToApport.T32.PurchaseOrderCompletionHeader ToApport(string ordernumber)
        {

            var apportCancelOrder = new ValsaTor.Wms.ToApport.T32.PurchaseOrderCompletionHeader();
            apportCancelOrder.Type = $"{DocumentType}";
            apportCancelOrder.Typename = DocumentTypename;
            apportCancelOrder.Created = DateTime.UtcNow;
            apportCancelOrder.Order = ordernumber;

            return apportCancelOrder;
        }
    }
}
