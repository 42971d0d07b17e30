/*
 * Maps a BC assembly order to an Apport production order of type 7. Header fields are copied from
 * the order or set to fixed values, and each assembly line becomes one detail with its quantities
 * rendered as strings. An order whose line list is null or empty throws instead of returning a
 * header without details.
 */
using System;
using System.Collections.Generic;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport;
using ValsaTor.Wms.Models.BC;

namespace ValsaTor.Wms.Mappers
{
    public class BCAssemblyOrderMapper
    {
        BCAssemblyOrder InDocument;

        public BCAssemblyOrderMapper (BCAssemblyOrder InDoc)
        {
            this.InDocument = InDoc;
        }

        public ApportAssemblyOrderHeader DoMapping()
        {
            var doc = new ApportAssemblyOrderHeader();
            
            //Produktionsordre
            doc.Type = "7";
            WmsMetricsLogger.LogMapping("7", "BCAssemblyOrderMapper", "TO");
            doc.Typename = "Produktionsordre";
            doc.Created = HelperFunctions.GetApportTimestamp();
            doc.Ordertype = "Produktionsordre";

            doc.Order = InDocument.order;
            doc.Deliverydate = InDocument.deliveryDate;
            doc.Orderresp = InDocument.orderResp;
            doc.Material = InDocument.material;
            doc.Qtyreq = InDocument.qtyReq.ToString();
            doc.Productionsite = "Produktion";
            doc.DeliveryType = "Palle";
            doc.Detail = new List<ApportAssemblyOrderDetail>();

            if (InDocument.assemblyLines == null || InDocument.assemblyLines.Count == 0)
            {
                throw new Exception("Unknown error in BCAssemblyOrderMapper.DoMapping, Order="+InDocument.order+", There is no lines on this order");
            }
            
            foreach (var line in InDocument.assemblyLines)
            {
                var detail = new ApportAssemblyOrderDetail();
                detail.Material = line.material;
                detail.Orderitem = line.orderItem.ToString();
                detail.Desc = line.desc;
                // Forces a dot as the decimal separator: under a culture that writes 2.5 as "2,5",
                // the result is still "2.5". The header quantity above is not normalized this way.
                detail.Qtyreq = line.qtyReq.ToString().Replace(",",".");
                doc.Detail.Add(detail);
            }
            
            return doc;
        
        }


    }
}
