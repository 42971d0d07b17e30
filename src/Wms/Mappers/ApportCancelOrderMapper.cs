/*
 * Builds the header of an order-cancellation message, type 42, from an order number and a
 * warehouse document number. It logs the mapping as outbound and stamps the header with the
 * current Apport timestamp.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport.ApportCancelOrder;
using System;

namespace ValsaTor.Wms.Mappers
{
    public class ApportCancelOrderMapper
    {
        public BCWarehouseShipment InDocument { get; set; }

        public ApportCancelOrderMapper()
        {
        }

        public ApportCancelOrderMapper(BCWarehouseShipment indoc)
        {
            InDocument = indoc;
        }
        /// <summary>
        /// Reads only its two arguments: ordernumber goes to Order and whsdoc to Picknote, both
        /// copied as given without a null check.
        /// </summary>
        public Header DoMapping(string ordernumber, string whsdoc)
        {

            var header = new Header();
            header.Type = "42";
            WmsMetricsLogger.LogMapping("42", "ApportCancelOrderMapper", "TO");
            header.Typename = "Ordreannullering";
            header.Created = HelperFunctions.GetApportTimestamp();
            header.Order = ordernumber;
            header.Picknote = whsdoc;

            return header;

        }
    }
}
