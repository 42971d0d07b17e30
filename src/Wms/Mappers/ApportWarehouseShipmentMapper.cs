using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ValsaTor.BC.Models.Responses;
using CCUtilities.Models.ApportPrio;
using CCUtilities.RulesEngine;

namespace ValsaTor.Wms.Mappers
{
    /// <summary>
    /// Turns an ERP warehouse shipment into the sales order telegram (type 4) in its older
    /// all-text layout: the version 2 shipment mapper builds the telegram, with no order-type rules.
    /// </summary>
    public class ApportWarehouseShipmentMapper
    {
        BCWarehouseShipment InDocument;
        List<RuleSetCollection<PrioOrder, PriorityBucket>> PrioRuleSets;
        List<RuleSetCollection<PrioOrder, MaxWeightBucket>> MaxWeightRuleSets;
        string ClientState;
        string SalesEntityClientState;

        public ApportWarehouseShipmentMapper(BCWarehouseShipment indoc, List<RuleSetCollection<PrioOrder, PriorityBucket>> prioRuleSets, List<RuleSetCollection<PrioOrder, MaxWeightBucket>> maxWeightRuleSets, string clientState, string salesEntityClientState)
        {
            InDocument = indoc;
            PrioRuleSets = prioRuleSets;
            MaxWeightRuleSets = maxWeightRuleSets;
            ClientState = clientState;
            SalesEntityClientState = salesEntityClientState;
        }

        /// <summary>
        /// The telegram is read back under the older model, whose attributes carry the same names.
        /// </summary>
        public Models.ApportSalesOrder.Header DoMapping(string ordernumber)
        {
            var telegram = Wms_v2.Mappers.ApportWarehouseShipmentMapper.ToApport(InDocument, ordernumber, PrioRuleSets, MaxWeightRuleSets,
                new List<RuleSetCollection<PrioOrder, ApportOrderTypeDefinition>>(), ClientState, SalesEntityClientState);
            var xml = new StringWriter();
            new XmlSerializer(telegram.GetType()).Serialize(xml, telegram);
            return (Models.ApportSalesOrder.Header)new XmlSerializer(typeof(Models.ApportSalesOrder.Header)).Deserialize(new StringReader(xml.ToString()));
        }
    }
}
