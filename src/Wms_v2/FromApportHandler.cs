/*
 * Turns incoming Apport telegrams into postings elsewhere. HandleMessage dispatches on the
 * telegram type to one of three handlers. Each handler deserializes the XML into its header with
 * DeserializeXml, maps it with a mapper class, then passes the result to
 * FromApportMessageHandler_V2 or OrderFactory. Errors in that last step are caught and become a
 * null result, while deserialization and mapping errors propagate out of HandleMessage.
 */
using ValsaTor.BC;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Handlers;
using ValsaTor.Helpers;
using ValsaTor.Wms;
using ValsaTor.Wms_v2.Mappers;
using CCUtilities.Models.Eventing.Apport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ValsaTor.Wms_v2
{
    public class FromApportHandler
    {

        public FromApportHandler()
        {
        }

        /// <summary>
        /// Returns true for every telegram type, including unhandled ones, and discards the
        /// handlers' response lists; only an escaping exception reaches the caller.
        /// </summary>
        public bool HandleMessage(int messageId, string message, ApportTelegramType telegramType)
        {
            switch (telegramType)
            {
                case ApportTelegramType.GoodReceptionInformation:
                    HandleGoodReceptionInformation(message);
                    break;
                case ApportTelegramType.LoosGainPosting:
                    HandleLoosGainPostings(message);
                    break;
                case ApportTelegramType.SalesOrderInformation:
                    HandleSalesOrderInformation(message);
                    break;
                // Other telegram types are ignored.
                default:
                    break;
            }

            return true;
        }

        private List<RestfulResponse> HandleGoodReceptionInformation(string xml)
        {

            // The XML is deserialized into exactly this type, so the as-cast succeeds; malformed
            // XML throws here, before the try.
            var apportPurchaseOrderHeader = DeserializeXml(xml, typeof(ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationHeader)) as ValsaTor.Wms.FromApport.T3.GoodsReceptionInformationHeader;

            bool lineMissmatch = false;
            var transferReceiptLines = ApportPurchaseOrderMapper.FromApport(apportPurchaseOrderHeader, out lineMissmatch);

            try
            {
                var messageHandler = new FromApportMessageHandler_V2();
                return messageHandler.InitiatePurchaseOrderreceiptBroker_V2(transferReceiptLines);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private List<RestfulResponse> HandleLoosGainPostings(string xml)
        {

            var responseFromAp = DeserializeXml(xml, typeof(ValsaTor.Wms.FromApport.T5.LossGainPostingsHeader)) as ValsaTor.Wms.FromApport.T5.LossGainPostingsHeader;

            var itemJournalLines = ValsaTor.Wms_v2.Mappers.ApportLossGainPostingMapper.FromApport(responseFromAp);

            try
            {
                var messageHandler = new FromApportMessageHandler_V2();
                var bcResponse = new List<RestfulResponse>();
                // If the mapper returned null because the telegram had no Detail list, this loop
                // throws inside the try and the method returns null.
                foreach (var itemJournalLine in itemJournalLines)
                {
                    // Each journal line is sent separately, and all the responses are merged into
                    // one list.
                    bcResponse.AddRange(messageHandler.InitiateItemjournalBroker_V2(itemJournalLine));
                }
                return bcResponse;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private List<RestfulResponse> HandleSalesOrderInformation(string xml)
        {

            var responseFromAp = DeserializeXml(xml, typeof(ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader)) as ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader;

            var bcOrderFacoty = new OrderFactory(Common.StaticVariables.CurrentHqClientState_test);

            // The lookup by the telegram's pick note runs outside the try, so a failed lookup
            // propagates. Its orderNo is reused when the receipt is created.
            var wsh = bcOrderFacoty.LookupWarehouseShipmentReceiptFromWHSDocNo(responseFromAp.Picknote);

            var bcWarehouseShipment = ValsaTor.Wms_v2.Mappers.ApportWarehouseShipmentMapper.FromApport(responseFromAp, wsh);

            try
            {
                var messageHandler = new FromApportMessageHandler_V2();
                var bcResponse = bcOrderFacoty.CreateWarehouseShipmentReceipt(bcWarehouseShipment, wsh.orderNo); 
            
                List <RestfulResponse> _restfulResponses = new List<RestfulResponse>();
                _restfulResponses.Add(bcResponse);


                return _restfulResponses;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object DeserializeXml(string xml, Type targetType)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentException("XML input must not be null or empty.", nameof(xml));
            if (targetType == null)
                throw new ArgumentNullException(nameof(targetType));

            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                IgnoreComments = true,
                IgnoreWhitespace = true
            };

            using (var sr = new StringReader(xml))
            using (var xr = XmlReader.Create(sr, settings))
            {
                var ser = new XmlSerializer(targetType);
                // Throws InvalidOperationException when the XML is malformed or its root element
                // does not match the target type.
                return ser.Deserialize(xr);
            }
        }

    }
}
