/*
 * A mutable record of one payment broker call. The constructor fixes the endpoint, environment
 * flag and dataset the call belongs to, and every other property keeps its default until a caller
 * assigns it.
 */
using System;

namespace ValsaTor.Payment.Models
{
    /// <summary>
    /// The outcome of one payment broker operation, as it is logged to the transaction log.
    /// Amounts are kept as the provider's text.
    /// </summary>
    public class PaymentBrokerStatus
    {
        /// <summary>
        /// Only these three values are required up front. BrokerStatusCode stays 0,
        /// TransactionTimestamp stays DateTime.MinValue and the other strings stay null until they
        /// are set.
        /// </summary>
        public PaymentBrokerStatus(string endpointName, string testProd, string dataset)
        {
            EndpointName = endpointName;
            TestProd = testProd;
            Dataset = dataset;
        }

        public string EndpointName { get; set; }
        public string TestProd { get; set; }
        public string Dataset { get; set; }
        public string PaymentServiceProvider { get; set; }
        public string SubPaymentProvider { get; set; }
        public int BrokerStatusCode { get; set; }
        public string BrokerStatusText { get; set; }
        public string BrokerStatusReason { get; set; }
        public string PSPErrorCode { get; set; }
        public string PSPErrorMessage { get; set; }
        /// <summary>
        /// Typed as object, so a reply of any type can be kept here; anyone reading it must cast it
        /// or serialize it.
        /// </summary>
        public object PSPResponse { get; set; }
        public DateTime TransactionTimestamp { get; set; }
        public string TransactionID { get; set; }
        public string OrderNumber { get; set; }
        public string OutDoc { get; set; }
        public string InDoc { get; set; }
        public string OutFile { get; set; }
        public string PaymentLinkUrl { get; set; }
        public string RequestedAmount { get; set; }
        public string ReservedAmount { get; set; }
        public string CapturedAmount { get; set; }
        public string RefundedAmount { get; set; }
        public string FeeAmount { get; set; }
        public string Currency { get; set; }
    }
}
