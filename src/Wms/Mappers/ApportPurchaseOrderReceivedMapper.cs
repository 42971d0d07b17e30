/*
 * Parses an Apport purchase-order-received message from an XML string into Header. DoMapping only
 * logs the inbound mapping, using the message type or "unknown", and returns null.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.ApportPurchaseOrderRecieved;
using System.IO;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    public class ApportPurchaseOrderReceivedMapper
    {
        public Header InDocument { get; set; }

        /// <summary>
        /// Unlike the other mappers, it takes the XML content itself rather than a file path.
        /// </summary>
        public ApportPurchaseOrderReceivedMapper(string fileContent)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Header));
            using (TextReader reader = new StringReader(fileContent))
            {
                InDocument = (Header)xmlSerializer.Deserialize(reader);
            }
        }

        public object DoMapping()
        {
            WmsMetricsLogger.LogMapping(InDocument.Type ?? "unknown", "ApportPurchaseOrderReceivedMapper", "FROM");
            return null;
        }
    }

}
