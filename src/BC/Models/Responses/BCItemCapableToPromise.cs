/*
 * Holds availability-to-promise data for an item. BCItemAvialableToPromise is a single record
 * carrying both an @odata.context and an @odata.etag. It also has the item, document line,
 * location, requested quantity, projected balances and promise dates. BCItemCapableToPromise is a
 * collection wrapper whose entries are of type Value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.BC.Models.Responses
{
    public class BCItemAvialableToPromise
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string itemNo { get; set; }
        public string documentType { get; set; }
        public string documentNo { get; set; }
        public int documentLine { get; set; }
        public string variantCode { get; set; }
        public string locationCode { get; set; }
        public string unitofMeasureCode { get; set; }
        public string requestedDeliveryDate { get; set; }
        public double quantity { get; set; }
        public string dateFilter { get; set; }
        public string salesEntityCode { get; set; }
        public double projectedAvailableBalance { get; set; }
        public double projectedAvailableBalanceToday { get; set; }
        /// <summary>
        /// availableToPromise and capableToPromise are non-nullable DateTime, so if the JSON omits
        /// them they read as DateTime.MinValue.
        /// </summary>
        public DateTime availableToPromise { get; set; }
        public DateTime capableToPromise { get; set; }
        public string bottleneckLeadTime { get; set; }
        /// <summary>
        /// calcBottleneck is a non-nullable bool, so it reads as false when absent.
        /// </summary>
        public bool calcBottleneck { get; set; }
        public string bottleneckItemNo { get; set; }

    }

    public class BCItemCapableToPromise
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<Value> value { get; set; }
    }
}
