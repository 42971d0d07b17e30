/*
 * Reads a BC purchase order from an XML file and maps it to a type 3 "IndkøbStamData" purchase
 * header. The header carries the order number and one RecieptDetail per purchase order line. Those
 * details are added with no fields set, and the code adds them to header.Detail without creating
 * the list here.
 */
using ValsaTor.Wms.Models.ApportPurchaseOrder;
using ValsaTor.Wms.Models.BC;
using System.IO;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    class ApportPurchaseOrderMapper
    {
        public PurchaseOrder InDocument { get; set; }

        public ApportPurchaseOrderMapper()
        {
          
        }
        /// <summary>
        /// indoc is a path to the XML file, which is opened and deserialized into PurchaseOrder.
        /// </summary>
        public ApportPurchaseOrderMapper(string indoc)
        {
            using (StreamReader streamReader = new StreamReader(indoc))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PurchaseOrder));
                InDocument = (PurchaseOrder)xmlSerializer.Deserialize(streamReader);
            }
        }

        public Models.ApportPurchaseOrder.ApportPurchaseHeader DoMapping()
        {
            var header = new Models.ApportPurchaseOrder.ApportPurchaseHeader();
            header.Type = "3";
            WmsMetricsLogger.LogMapping("3", "ApportPurchaseOrderMapper", "TO");
            header.Typename = "IndkøbStamData";
            header.Created = Helpers.HelperFunctions.GetApportTimestamp();

            header.Ordertype = "Indkøb";
            header.Order = InDocument.number;

            foreach (PurchaseOrderLine ol in InDocument.purchaseOrderLines)
            {
                var detail = new RecieptDetail();
                header.Detail.Add(detail);
            }

            return header;
        }

    }
}
