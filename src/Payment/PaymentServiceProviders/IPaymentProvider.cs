/*
 * Declares the contract each payment provider implements. It has request methods keyed by
 * terminal, order id or transaction id, and Process…Response methods that add system id, dataset,
 * test mode and ERP order number. Every member except ProviderName takes a PaymentBrokerStatus and
 * returns one.
 */
using ValsaTor.Payment.Models;

namespace ValsaTor.Payment.PaymentServiceProviders
{
    public interface IPaymentProvider
    {
        /// <summary>
        /// Gets the name of the payment provider.
        /// </summary>
        string ProviderName { get; }
        
        /// <summary>
        /// Amounts and currency are passed as strings, so parsing and number format are left to
        /// each implementation.
        /// </summary>
        PaymentBrokerStatus CreatePaymentRequest(string terminal, string orderid, string amount, string currency, PaymentBrokerStatus status);
        PaymentBrokerStatus CaptureReservation(string amount, string transactionId, string currency, PaymentBrokerStatus status);
        PaymentBrokerStatus GetPaymentInfo(string orderId, PaymentBrokerStatus status);
        PaymentBrokerStatus GetTransactionInfo(string transactionId, PaymentBrokerStatus status);
        /// <summary>
        /// Unlike CaptureReservation, this takes no currency argument.
        /// </summary>
        PaymentBrokerStatus RefundCaptureReservation(string amount, string transactionId, PaymentBrokerStatus status);
        PaymentBrokerStatus ProcessCreatePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber);
        /// <summary>
        /// subPaymentProvider is optional and defaults to an empty string; no other method takes
        /// it.
        /// </summary>
        PaymentBrokerStatus ProcessCapturePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string subPaymentProvider = "");
        PaymentBrokerStatus ProcessGetTransactionInfoResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber);
        /// <summary>
        /// This is the only Process method that also takes a transaction id.
        /// </summary>
        PaymentBrokerStatus ProcessGetPaymentInfoResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string transactionId);
        PaymentBrokerStatus ProcessRefundPaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber);
    }
    

}
