/*
 * Wraps a shipment and its request options in a JSON envelope with data and options members. In
 * the options class, each setting is left out of the JSON while it is null.
 */
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.ConsignorAPI
{
    public class ConsignorAPIShipmentRequest
    {
        /// <summary>
        /// No NullValueHandling is set here, so a null Data or Options is written as an explicit
        /// JSON null rather than omitted.
        /// </summary>
        [JsonProperty("data")]
        public ConsignorAPIShipment Data { get; set; }
        
        [JsonProperty("options")]
        public ConsignorAPIShipmentRequestOptions Options { get; set; }
    }
    
    /// <summary>
    /// Each JSON name is written with the exact casing given in its attribute, and the names mix
    /// capitalised and camelCase forms.
    /// </summary>
    public class ConsignorAPIShipmentRequestOptions
    {
        [JsonProperty("Labels", NullValueHandling = NullValueHandling.Ignore)]
        public string Labels { get; set; }
        /// <summary>
        /// Several options are int? rather than bool, so they serialize as numbers, and null leaves
        /// an option out entirely.
        /// </summary>
        [JsonProperty("TrackingURL", NullValueHandling = NullValueHandling.Ignore)]
        public int? TrackingURL { get; set; }
        [JsonProperty("ticketUserName", NullValueHandling = NullValueHandling.Ignore)]
        public string TicketUserName { get; set; }
        [JsonProperty("workstationID", NullValueHandling = NullValueHandling.Ignore)]
        public string WorkstationID { get; set; }

        [JsonProperty("dropZoneLabelPrinterKey", NullValueHandling = NullValueHandling.Ignore)]
        public string DropZoneLabelPrinterKey { get; set; }

        [JsonProperty("dropZoneDocPrinterKey", NullValueHandling = NullValueHandling.Ignore)]
        public string DropZoneDocPrinterKey { get; set; }

        [JsonProperty("useShippingRules", NullValueHandling = NullValueHandling.Ignore)]
        public int? UseShippingRules { get; set; }
        [JsonProperty("serviceLevel", NullValueHandling = NullValueHandling.Ignore)]
        public string ServiceLevel { get; set; }

        [JsonProperty("rerunCSROnError", NullValueHandling = NullValueHandling.Ignore)]
        public int? RerunCSROnError { get; set; }

        [JsonProperty("token", NullValueHandling = NullValueHandling.Ignore)]
        public string Token { get; set; }

        [JsonProperty("returnShipment", NullValueHandling = NullValueHandling.Ignore)]
        public int? ReturnShipment { get; set; }

        [JsonProperty("priceCalculation", NullValueHandling = NullValueHandling.Ignore)]
        public int? PriceCalculation { get; set; }

        [JsonProperty("useErrorLabels", NullValueHandling = NullValueHandling.Ignore)]
        public int? UseErrorLabels { get; set; }

        [JsonProperty("UseLocalPrint", NullValueHandling = NullValueHandling.Ignore)]
        public int? UseLocalPrint { get; set; }

        /// <summary>
        /// Unlike the numeric options above, this one is a string, so its value is sent as text.
        /// </summary>
        [JsonProperty("SaveShipmentOnError", NullValueHandling = NullValueHandling.Ignore)]
        public string SaveShipmentOnError { get; set; }

        [JsonProperty("Place", NullValueHandling = NullValueHandling.Ignore)]
        public string Place { get; set; }
    }
}
