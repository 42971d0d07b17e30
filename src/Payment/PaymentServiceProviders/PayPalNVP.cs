/*
 * Drives the PayPal NVP API. Each operation posts form-encoded name/value pairs that carry the
 * version and the dataset's credentials, parses the name=value reply into a dictionary on
 * status.PSPResponse, and keeps the raw reply on OutDoc. Credentials are read per call from the
 * secrets store into instance fields, so each request method loads them before posting; only the
 * endpoint URL is read at construction. The Process methods cast PSPResponse back to that
 * dictionary and map its ACK value to BrokerStatusCode, so each must follow the matching request
 * on the same status.
 */
using ValsaTor.Payment.Models;
using System.Net.Http;
using System.Web;
using static VaultConnector.SecretsConnector;

namespace ValsaTor.Payment.PaymentServiceProviders
{
    public class PayPalNVP : IPaymentProvider
    {
        string apiURL;
        /// <summary>
        /// The credentials are overwritten per request from that dataset's secrets, so they hold
        /// whichever dataset was loaded last.
        /// </summary>
        string apiUsername;
        string apiPassword;
        string apiSignature;

        public string ProviderName => "PayPal";

        /// <summary>
        /// Only the endpoint is read here; the credentials wait until a request names its dataset.
        /// </summary>
        public PayPalNVP(bool testmode)
        {
            // PayPal NVP API URL
            apiURL = GetSecretValue("PayPalAPI-NVP-Url");
        }

        /// <summary>
        /// Reads the credentials itself rather than through LoadCredentials, then posts DoCapture
        /// with COMPLETETYPE Complete and the status's OrderNumber as INVNUM. Unlike requests sent
        /// through Send, it does not touch InDoc.
        /// </summary>
        public PaymentBrokerStatus CaptureReservation(string amount, string transactionId, string currency, PaymentBrokerStatus status)
        {
            var dataset = status.Dataset;

            // Set up API credentials
            apiUsername = GetSecretValue("PayPalAPI-NVP" + "-" + dataset.ToUpper() + "-Username").ToString();
            apiPassword = GetSecretValue("PayPalAPI-NVP" + "-" + dataset.ToUpper() + "-Password").ToString();
            apiSignature = GetSecretValue("PayPalAPI-NVP" + "-" + dataset.ToUpper() + "-Signature").ToString();

            // Create HTTP client
            var client = new HttpClient();
            client.BaseAddress = new Uri(apiURL);

            // Prepare the request parameters
            var captureParams = new[]
            {
                new KeyValuePair<string, string>("METHOD", "DoCapture"),
                new KeyValuePair<string, string>("VERSION", "78.0"),
                new KeyValuePair<string, string>("PWD", apiPassword),
                new KeyValuePair<string, string>("USER", apiUsername),
                new KeyValuePair<string, string>("SIGNATURE", apiSignature),
                new KeyValuePair<string, string>("AUTHORIZATIONID", transactionId),
                new KeyValuePair<string, string>("AMT", amount),
                new KeyValuePair<string, string>("CURRENCYCODE", currency),
                new KeyValuePair<string, string>("COMPLETETYPE", "Complete"),
                new KeyValuePair<string, string>("INVNUM", status.OrderNumber)
            };

            // Send the NVP request
            var content = new FormUrlEncodedContent(captureParams);
            // The empty relative URI posts to BaseAddress itself. The call blocks on the task, and
            // PostAsync does not throw on an HTTP error status, so an error reply is read and
            // parsed like any other.
            HttpResponseMessage response = client.PostAsync("", content).GetAwaiter().GetResult();

            status.OutDoc = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            // Parse the QueryString response
            Dictionary<string, string> responseParams = status.OutDoc
                        .Split(new string[] { "\n", "&" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(part => HttpUtility.UrlDecode(part).Split('='))
                        .ToDictionary(split => split[0], split => split[1]);
            
            // These pairs are parsed the same way as in ParseResponse, and
            // ProcessCapturePaymentResponse casts them back.
            status.PSPResponse = responseParams;
            return status;
        }
        /// <summary>
        /// Sends the request with the dataset's credentials, prints the reply and keeps it on the
        /// status.
        /// </summary>
        public PaymentBrokerStatus GetTransactionInfo(string transactionId, PaymentBrokerStatus status)
        {
            // The request is built by hand rather than through Send, so InDoc keeps whatever value
            // it had.
            LoadCredentials(status.Dataset);
            var client = new HttpClient();
            client.BaseAddress = new Uri(apiURL);

            var requestParams = new[]
            {
                new KeyValuePair<string, string>("METHOD", "GetTransactionDetails"),
                new KeyValuePair<string, string>("VERSION", "78.0"),
                new KeyValuePair<string, string>("PWD", apiPassword),
                new KeyValuePair<string, string>("USER", apiUsername),
                new KeyValuePair<string, string>("SIGNATURE", apiSignature),
                new KeyValuePair<string, string>("TRANSACTIONID", transactionId)
            };

            var content = new FormUrlEncodedContent(requestParams);
            var response = client.PostAsync("", content).GetAwaiter().GetResult();
            var r = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Console.WriteLine(r);

            status.OutDoc = r;
            status.PSPResponse = ParseResponse(r);
            return status;
        }
        /// <summary>
        /// Maps a capture reply: 0 when ACK is "Success" or "SuccessWithWarning", otherwise 1; -1
        /// remains only if an exception interrupts.
        /// </summary>
        public PaymentBrokerStatus ProcessCapturePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string subPaymentProvider = "")
        {
            // The cast throws InvalidCastException unless PSPResponse holds the dictionary a
            // PayPal request stored, e.g. when an AltaPay response is passed in.
            Dictionary<string, string> res = (Dictionary<string, string>)status.PSPResponse;

            status.BrokerStatusCode = -1;
            status.PSPErrorCode = res.TryGetValue("L_ERRORCODE0", out var errCode) ? errCode : "";
            // TIMESTAMP is read with the indexer, so a reply without it throws
            // KeyNotFoundException, and an unreadable value makes DateTime.Parse throw
            // FormatException; the other fields fall back to defaults.
            status.TransactionTimestamp = DateTime.Parse(res["TIMESTAMP"]);
            status.RequestedAmount = res.TryGetValue("AMT", out var amt) ? amt : "0";
            status.SubPaymentProvider = subPaymentProvider;

            // Capture was successful
            if ((res.TryGetValue("ACK", out var ackVal) ? ackVal : "") is "Success" or "SuccessWithWarning")
            {
                status.BrokerStatusCode = 0;
                status.BrokerStatusText = "Success";
                status.BrokerStatusReason = res.TryGetValue("L_LONGMESSAGE0", out var longMessage) ? longMessage : "";
                status.TransactionID = res.TryGetValue("TRANSACTIONID", out var id) ? id : "";
                // AMT fills both RequestedAmount above and CapturedAmount, so the two agree on
                // success.
                status.CapturedAmount = res.TryGetValue("AMT", out var amount) ? amount : "0";
                status.FeeAmount = res.TryGetValue("FEEAMT", out var fee) ? fee : "0";
                status.Currency = res.TryGetValue("CURRENCYCODE", out var currency) ? currency : "";

            }
            else
            {
                status.BrokerStatusCode = 1;
                status.BrokerStatusText = "Failure";
                status.BrokerStatusReason = res.TryGetValue("L_LONGMESSAGE0", out var longMessage) ? longMessage : "";
            }

            return status;
        }

        /// <summary>
        /// Starts an express checkout for the order, authorizing the amount for a later capture.
        /// The terminal is an AltaPay notion and is not sent.
        /// </summary>
        public PaymentBrokerStatus CreatePaymentRequest(string terminal, string orderid, string amount, string currency, PaymentBrokerStatus status)
        {
            LoadCredentials(status.Dataset);
            // Send puts the version and credentials ahead of these pairs; the return and cancel
            // addresses are read from the secrets store on every call.
            return Send(new[]
            {
                new KeyValuePair<string, string>("METHOD", "SetExpressCheckout"),
                new KeyValuePair<string, string>("PAYMENTREQUEST_0_PAYMENTACTION", "Authorization"),
                new KeyValuePair<string, string>("PAYMENTREQUEST_0_AMT", amount),
                new KeyValuePair<string, string>("PAYMENTREQUEST_0_CURRENCYCODE", currency),
                new KeyValuePair<string, string>("PAYMENTREQUEST_0_INVNUM", orderid),
                new KeyValuePair<string, string>("RETURNURL", GetSecretValue("PayPalAPI-NVP-ReturnUrl")),
                new KeyValuePair<string, string>("CANCELURL", GetSecretValue("PayPalAPI-NVP-CancelUrl"))
            }, status);
        }

        /// <summary>
        /// Finds the order's payments by invoice number; the newest one's transaction id is put on
        /// the status.
        /// </summary>
        public PaymentBrokerStatus GetPaymentInfo(string orderId, PaymentBrokerStatus status)
        {
            LoadCredentials(status.Dataset);
            // TransactionSearch matches on INVNUM from a fixed early start date, so every payment
            // since then is searched.
            status = Send(new[]
            {
                new KeyValuePair<string, string>("METHOD", "TransactionSearch"),
                new KeyValuePair<string, string>("STARTDATE", "2000-01-01T00:00:00Z"),
                new KeyValuePair<string, string>("INVNUM", orderId)
            }, status);
            // L_TRANSACTIONID0 is the first result's id; with no result the key is absent and
            // TransactionID becomes null.
            status.TransactionID = ((Dictionary<string, string>)status.PSPResponse).TryGetValue("L_TRANSACTIONID0", out var id) ? id : null;
            return status;
        }

        public PaymentBrokerStatus RefundCaptureReservation(string amount, string transactionId, PaymentBrokerStatus status)
        {
            LoadCredentials(status.Dataset);
            // Every refund is sent as Partial with the given amount; the refund's own id comes
            // back as REFUNDTRANSACTIONID.
            return Send(new[]
            {
                new KeyValuePair<string, string>("METHOD", "RefundTransaction"),
                new KeyValuePair<string, string>("TRANSACTIONID", transactionId),
                new KeyValuePair<string, string>("REFUNDTYPE", "Partial"),
                new KeyValuePair<string, string>("AMT", amount)
            }, status);
        }

        /// <summary>
        /// 0 when ACK is "Success" or "SuccessWithWarning", otherwise 1; on success the payment link
        /// is the checkout address with the returned token.
        /// </summary>
        public PaymentBrokerStatus ProcessCreatePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            // Expects the pairs from CreatePaymentRequest on the same status; the cast fails on
            // anything else.
            Dictionary<string, string> res = (Dictionary<string, string>)status.PSPResponse;

            status.BrokerStatusCode = -1;
            status.PSPErrorCode = res.TryGetValue("L_ERRORCODE0", out var errCode) ? errCode : "";
            // As in the capture mapping, a missing TIMESTAMP throws here before ACK is looked at.
            status.TransactionTimestamp = DateTime.Parse(res["TIMESTAMP"]);
            status.OrderNumber = ERPordernumber;

            if ((res.TryGetValue("ACK", out var ackVal) ? ackVal : "") is "Success" or "SuccessWithWarning")
            {
                status.BrokerStatusCode = 0;
                status.BrokerStatusText = "Success";
                status.BrokerStatusReason = res.TryGetValue("TOKEN", out var token) ? token : "";
                // The token is URL-encoded into the link: token "A B" gives the checkout address
                // followed by ?token=A+B, while BrokerStatusReason keeps the token unencoded.
                status.PaymentLinkUrl = GetSecretValue("PayPalAPI-NVP-CheckoutUrl") + "?token=" + HttpUtility.UrlEncode(status.BrokerStatusReason);
            }
            else
            {
                status.BrokerStatusCode = 1;
                status.BrokerStatusText = "Failure";
                // On failure the first long error message becomes the reason and the payment link
                // is left untouched.
                status.BrokerStatusReason = res.TryGetValue("L_LONGMESSAGE0", out var longMessage) ? longMessage : "";
            }

            return status;
        }

        /// <summary>
        /// 0 with "OK" when the transaction was found, 42 with "error" if not; the payment status
        /// (e.g. "Pending" for a reservation, "Completed" once captured) becomes the reason.
        /// </summary>
        public PaymentBrokerStatus ProcessGetTransactionInfoResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            Dictionary<string, string> res = (Dictionary<string, string>)status.PSPResponse;

            status.BrokerStatusCode = -1;
            status.PSPErrorCode = res.TryGetValue("L_ERRORCODE0", out var errCode) ? errCode : "";
            status.TransactionTimestamp = DateTime.Parse(res["TIMESTAMP"]);
            status.OrderNumber = ERPordernumber;

            if ((res.TryGetValue("ACK", out var ackVal) ? ackVal : "") is "Success" or "SuccessWithWarning")
            {
                status.BrokerStatusCode = 0;
                // PAYMENTSTATUS is copied as it stands; a reply without it gives an empty reason
                // with code 0.
                status.BrokerStatusReason = res.TryGetValue("PAYMENTSTATUS", out var paymentStatus) ? paymentStatus : "";
                status.BrokerStatusText = "OK";
                // On success the reply's TRANSACTIONID and CURRENCYCODE overwrite the status's id
                // and currency.
                status.TransactionID = res.TryGetValue("TRANSACTIONID", out var id) ? id : "";
                status.Currency = res.TryGetValue("CURRENCYCODE", out var currency) ? currency : "";
            }
            else
            {
                status.BrokerStatusCode = 42;
                status.BrokerStatusReason = "Transaction info not found!";
                status.BrokerStatusText = "error";
            }

            return status;
        }

        /// <summary>
        /// Same codes as the transaction lookup; the status of the newest payment found for the
        /// order becomes the reason.
        /// </summary>
        public PaymentBrokerStatus ProcessGetPaymentInfoResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string transactionId)
        {
            Dictionary<string, string> res = (Dictionary<string, string>)status.PSPResponse;

            status.BrokerStatusCode = -1;
            status.PSPErrorCode = res.TryGetValue("L_ERRORCODE0", out var errCode) ? errCode : "";
            status.TransactionTimestamp = DateTime.Parse(res["TIMESTAMP"]);
            status.OrderNumber = ERPordernumber;

            // Success also needs a non-empty transactionId. If the caller passes the null that
            // GetPaymentInfo set for an empty search, the result is 42 even though ACK is Success.
            if ((res.TryGetValue("ACK", out var ackVal) ? ackVal : "") is "Success" or "SuccessWithWarning" && !string.IsNullOrEmpty(transactionId))
            {
                status.BrokerStatusCode = 0;
                // L_STATUS0 and L_CURRENCYCODE0 belong to the first search result, the same entry
                // whose id GetPaymentInfo read.
                status.BrokerStatusReason = res.TryGetValue("L_STATUS0", out var paymentStatus) ? paymentStatus : "";
                status.BrokerStatusText = "OK";
                status.Currency = res.TryGetValue("L_CURRENCYCODE0", out var currency) ? currency : "";
            }
            else
            {
                status.BrokerStatusCode = 42;
                status.BrokerStatusReason = "Transaction info not found!";
                status.BrokerStatusText = "error";
            }

            return status;
        }

        /// <summary>
        /// 0 when ACK is "Success" or "SuccessWithWarning", otherwise 1; on success the refund's own
        /// transaction id and amounts are kept.
        /// </summary>
        public PaymentBrokerStatus ProcessRefundPaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            Dictionary<string, string> res = (Dictionary<string, string>)status.PSPResponse;

            status.BrokerStatusCode = -1;
            status.PSPErrorCode = res.TryGetValue("L_ERRORCODE0", out var errCode) ? errCode : "";
            status.TransactionTimestamp = DateTime.Parse(res["TIMESTAMP"]);
            status.OrderNumber = ERPordernumber;

            if ((res.TryGetValue("ACK", out var ackVal) ? ackVal : "") is "Success" or "SuccessWithWarning")
            {
                status.BrokerStatusCode = 0;
                status.BrokerStatusText = "Success";
                // TransactionID is overwritten with the refund's own id, replacing whatever id the
                // status held.
                status.TransactionID = res.TryGetValue("REFUNDTRANSACTIONID", out var id) ? id : "";
                status.RefundedAmount = res.TryGetValue("GROSSREFUNDAMT", out var amount) ? amount : "0";
                status.FeeAmount = res.TryGetValue("FEEREFUNDAMT", out var fee) ? fee : "0";
                status.Currency = res.TryGetValue("CURRENCYCODE", out var currency) ? currency : "";
            }
            else
            {
                // On failure the first long error message is kept, and the amounts and ids stay as
                // they were.
                status.BrokerStatusCode = 1;
                status.BrokerStatusText = "Failure";
                status.BrokerStatusReason = res.TryGetValue("L_LONGMESSAGE0", out var longMessage) ? longMessage : "";
            }

            return status;
        }

        /// <summary>
        /// Loads the dataset's API credentials from the secrets store.
        /// </summary>
        private void LoadCredentials(string dataset)
        {
            // Secret names use the upper-cased dataset: "la" reads PayPalAPI-NVP-LA-Username,
            // -Password and -Signature; a null dataset throws NullReferenceException.
            apiUsername = GetSecretValue("PayPalAPI-NVP" + "-" + dataset.ToUpper() + "-Username").ToString();
            apiPassword = GetSecretValue("PayPalAPI-NVP" + "-" + dataset.ToUpper() + "-Password").ToString();
            apiSignature = GetSecretValue("PayPalAPI-NVP" + "-" + dataset.ToUpper() + "-Signature").ToString();
        }

        /// <summary>
        /// Posts the method's pairs with the version and credentials, and keeps the raw reply and
        /// its parsed pairs on the status.
        /// </summary>
        private PaymentBrokerStatus Send(KeyValuePair<string, string>[] methodParams, PaymentBrokerStatus status)
        {
            // Creates a new client per call, based at the NVP endpoint; the empty relative URI
            // below posts to that address.
            var client = new HttpClient();
            client.BaseAddress = new Uri(apiURL);

            // The version and credentials come first, followed by the method's pairs, all sent as
            // one form body.
            var requestParams = new[]
            {
                new KeyValuePair<string, string>("VERSION", "78.0"),
                new KeyValuePair<string, string>("PWD", apiPassword),
                new KeyValuePair<string, string>("USER", apiUsername),
                new KeyValuePair<string, string>("SIGNATURE", apiSignature)
            }.Concat(methodParams);

            var content = new FormUrlEncodedContent(requestParams);
            // Blocks on the post; an HTTP error status does not throw, so its body is parsed like
            // any other reply.
            HttpResponseMessage response = client.PostAsync("", content).GetAwaiter().GetResult();

            status.OutDoc = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            // InDoc is built from the method pairs alone, so the password and signature stay out
            // of it; a refund records e.g.
            // METHOD=RefundTransaction_TRANSACTIONID=T1_REFUNDTYPE=Partial_AMT=5.00.
            status.InDoc = string.Join("_", methodParams.Select(p => p.Key + "=" + p.Value));
            status.PSPResponse = ParseResponse(status.OutDoc);
            return status;
        }

        /// <summary>
        /// Splits a name/value reply into its decoded pairs.
        /// </summary>
        private static Dictionary<string, string> ParseResponse(string reply)
        {
            // Splits on '&' and newlines, then URL-decodes each part before splitting on '=', so
            // "ACK=Success&L_LONGMESSAGE0=Not%20found" gives ACK to Success and L_LONGMESSAGE0 to
            // Not found. A decoded value containing '=' keeps only the text before it. A part with
            // no '=' throws IndexOutOfRangeException, and a repeated name throws
            // ArgumentException.
            return reply
                        .Split(new string[] { "\n", "&" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(part => HttpUtility.UrlDecode(part).Split('='))
                        .ToDictionary(split => split[0], split => split[1]);
        }
    }
}
