/*
 * Builds the type 32 cancellation header for a purchase order from the purchase order number alone
 * and logs it as outbound. Unlike the sales-order cancellation, it sets no pick note.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport.ApportCancelOrder;


namespace ValsaTor.Wms.Mappers
{
    public class ApportCancelPurchaseOrderMapper
    {
        public ApportCancelPurchaseOrderMapper(){}
        public Header DoMapping(string orderNumber)
        {
            var header = new Header();
            header.Type = "32";
            WmsMetricsLogger.LogMapping("32", "ApportCancelPurchaseOrderMapper", "TO");
            header.Typename = "IndkøbsOrdreannullering";
            header.Created = HelperFunctions.GetApportTimestamp();
            header.Order = orderNumber;//our purchase order number

            return header;

        }
    }
}
