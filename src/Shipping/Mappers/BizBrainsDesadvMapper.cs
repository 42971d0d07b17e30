/*
 * Reads an XML sales-order header once, when the mapper is constructed, and keeps it in InDocument
 * for DoMapping. DoMapping then builds a new dispatch-advice model whose header copies the order
 * number, creation date and client from that document. Each call returns a fresh object graph.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ValsaTor.Shipping.Models;



namespace ValsaTor.Shipping.Mappers
{
    public class BizBrainsDesadvMapper
    {
        ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader InDocument;
        public BizBrainsDesadvMapper(StreamReader xmlStream)
        {
            var serializer = new XmlSerializer(typeof(ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader));

            // The XML must match the serializer's root type, or the constructor throws and no
            // mapper exists.
            InDocument = (ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader)serializer.Deserialize(xmlStream);

        }
        public BizBrainsDesAdv DoMapping()
        {
            Models.BizBrainsDesAdv DesAdv = new();
            Models.Header Heading = new();
            DesAdv.Header = Heading;

            Heading.DocumentNumber = this.InDocument.Order;
            // Only the date part is kept, so two orders created on the same day get the same
            // delivery date.
            Heading.DeliveryDate = this.InDocument.Created.ToString("yyyy-MM-dd");
            // The order number fills both DocumentNumber and SupplierOrderNumber, while
            // BuyerOrderNumber is left empty.
            Models.References References = new() { BuyerOrderNumber = "", SupplierOrderNumber = this.InDocument.Order };
            Heading.References = References;
            Models.Buyer Buyer = new() { Gln = "", AccountNumber = this.InDocument.Client };
            Heading.Buyer = Buyer;

            return DesAdv;



        }


    }
}
