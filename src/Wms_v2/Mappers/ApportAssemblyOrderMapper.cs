/*
 * Converts assembly orders into Apport production-order telegrams (type 7), and Apport production
 * confirmations back. ToApport fills a header with fixed type, production and subcontract values
 * and copies the order data. It turns each assembly line into a consumption detail and adds one
 * production detail for the assembled item. FromApport yields one confirmation for each detail
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValsaTor.Wms.ToApport.T7.ProductionOrderInformationHeader;

namespace ValsaTor.Wms_v2.Mappers
{
    public static class ApportAssemblyOrderMapper
    {
        private const int DocumentType = 7;
        private const string DocumentTypename = "Produktionsordre";

        public static ValsaTor.Wms.ToApport.T7.ProductionOrderInformationHeader ToApport(ValsaTor.Wms.Models.BC.BCAssemblyOrder InDocument)
        {


            var apportProductionOrderHeader = new ValsaTor.Wms.ToApport.T7.ProductionOrderInformationHeader();
            apportProductionOrderHeader.Type = $"{DocumentType}";
            apportProductionOrderHeader.Typename = DocumentTypename;
            apportProductionOrderHeader.Productiontype = "5";


            apportProductionOrderHeader.SubContractWorkDescription = "Bestilt af Planning";
            apportProductionOrderHeader.SubContractName1 = "Sample Company";
            apportProductionOrderHeader.SubContractName2 = "Planning";
            apportProductionOrderHeader.SubContractStreet1 = "Example Street 1";
            apportProductionOrderHeader.SubContractStreet2 = "Stengulvet";
            apportProductionOrderHeader.SubContractContact = "Planning";
            apportProductionOrderHeader.SubContractCity = "Exampletown";
            apportProductionOrderHeader.SubContractCountrycode = "DK";
            apportProductionOrderHeader.SubContractZipcode = "1234";

            // Created is stamped in UTC at mapping time, not taken from the source order.
            apportProductionOrderHeader.Created = DateTime.UtcNow;
            apportProductionOrderHeader.Order = InDocument.order;
            // DateTime.TryParse uses the current culture, so accepted formats depend on machine
            // settings. An unparsable date stops the mapping with an InvalidCastException naming
            // the order and the raw value.
            if (DateTime.TryParse(InDocument.deliveryDate, out DateTime tmpDate))
            {
                apportProductionOrderHeader.Deliverydate = tmpDate;
            }
            else
            {
                throw new InvalidCastException($"Could not parse date format in {nameof(ApportAssemblyOrderMapper)}.ToApport, Order={InDocument.order}, DeliveryDate={InDocument.deliveryDate}");
            }

            apportProductionOrderHeader.Orderresp = InDocument.orderResp;
            apportProductionOrderHeader.Productionsite = "Produktion";

            // An order with an empty line list is rejected with an exception.
            if (InDocument?.assemblyLines?.Count < 1) 
            {
                throw new Exception($"Unknown error in {nameof(ApportAssemblyOrderMapper)}.DoMapping, Order={InDocument.order}, There is no lines on this order");
            }


            foreach (var assemblyLine in InDocument.assemblyLines)
            {
                var consumeLines = new ValsaTor.Wms.ToApport.T7.ProductionOrderInformationConsumptionDetail();
                // Each material goes through one database lookup per line, and the stored number
                // replaces it when exactly one match exists.
                consumeLines.Material = ApportHelper.GetAutostoreItemnumber(assemblyLine.material ?? "");
                consumeLines.Orderitem = $"{assemblyLine.orderItem}";
                // Convert.ToDecimal throws if qtyReq cannot be converted.
                consumeLines.Qtyreq = Convert.ToDecimal(assemblyLine.qtyReq);
                consumeLines.Info = "";

                apportProductionOrderHeader.ConsumptionDetail.Add(consumeLines);
            }

            // Exactly one production detail is added. It has the fixed Orderitem "10000", the
            // header's material without the lookup used for consumption lines, and the order's
            // required quantity.
            var productionLine = new ValsaTor.Wms.ToApport.T7.ProductionOrderInformationProductionDetail();
            productionLine.Material = InDocument.material;
            productionLine.Orderitem = "10000";
            productionLine.Desc = "";
            productionLine.Qtyreq = Convert.ToDecimal(InDocument.qtyReq);
            apportProductionOrderHeader.ProductionDetail.Add(productionLine);

            return apportProductionOrderHeader;
        }

        public static List<ValsaTor.Wms.Models.BC.BCAssemblyOrderConfirmed> FromApport(ValsaTor.Wms.FromApport.T7.ProductionOrderInformationHeader InDocument)
        {
            List<ValsaTor.Wms.Models.BC.BCAssemblyOrderConfirmed> _bcAssemblyConfirmed = new List<ValsaTor.Wms.Models.BC.BCAssemblyOrderConfirmed> { };
            // Detail must be non-null. Each line gives one confirmation with the header's Order,
            // the line's material and its confirmed quantity as a double.
            foreach (var line in InDocument.Detail)
            {

                var tmpBcConfirmed = new ValsaTor.Wms.Models.BC.BCAssemblyOrderConfirmed();

                tmpBcConfirmed.qtyConf = Convert.ToDouble(line.Qtyconf);
                tmpBcConfirmed.Order = InDocument.Order;
                tmpBcConfirmed.itemnumber = line.Material;


                _bcAssemblyConfirmed.Add(tmpBcConfirmed);
            };


            return _bcAssemblyConfirmed;
        }
    }
}
