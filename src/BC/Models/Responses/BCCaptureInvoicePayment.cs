/*
 * Deserializes an OData collection of payment records. BCCaptureInvoicePayments wraps the context
 * and the list. Each BCCaptureInvoicePayment carries the document number, customer, provider,
 * transaction id and the captured and reserved amounts.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ValsaTor.BC.Models.Responses
{
    [JsonObject("root")]
    public class BCCaptureInvoicePayments
    {
        [JsonProperty("@odata.context")]
        public string odatacontext { get; set; }
        public List<BCCaptureInvoicePayment> value { get; set; }
    }

    [JsonObject("value")]
    public class BCCaptureInvoicePayment
    {
        [JsonProperty("@odata.etag")]
        public string odataetag { get; set; }
        public string id { get; set; }
        public string no { get; set; }
        public string sellToCustomerNo { get; set; }
        public string sellToCustomerName { get; set; }
        /// <summary>
        /// Both amounts are doubles stored side by side, and nothing here compares or derives one
        /// from the other.
        /// </summary>
        public double capturedPaymentAmount { get; set; }
        public double reservedPaymentAmount { get; set; }
        public string paymentProvider { get; set; }
        public string paymentTransactionId { get; set; }
    }
}
