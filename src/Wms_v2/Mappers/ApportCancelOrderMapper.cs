/*
 * Builds the Apport order-cancellation telegram (type 42) for one order and its pick note, stamped
 * with the current UTC time.
 */
using System;

namespace ValsaTor.Wms_v2.Mappers
{
    public static class ApportCancelOrderMapper
    {
        private const string DefaultWarehouseArea = "NK";
        private const int DocumentType = 42;
        private const string DocumentTypename = "Ordreannullering";

        public static ValsaTor.Wms.ToApport.T42.CancellationRequestHeader ToApport(string ordernumber, string whsdoc)
        {

            var apportCancelOrder = new ValsaTor.Wms.ToApport.T42.CancellationRequestHeader();
            apportCancelOrder.Type = $"{DocumentType}";
            apportCancelOrder.Typename = DocumentTypename;
            apportCancelOrder.Created = DateTime.UtcNow;
            apportCancelOrder.Order = ordernumber;
            // Picknote carries the warehouse document number passed in as whsdoc.
            apportCancelOrder.Picknote = whsdoc;

            return apportCancelOrder;
        }
    }
}
