using ValsaTor.Payment.Models;
using System.Net.Http;
using System.Web;
using static VaultConnector.SecretsConnector;

namespace ValsaTor.Payment.PaymentServiceProviders
{
    /// <summary>
    /// Adapter for the PayPal NVP API, which takes form-encoded name/value pairs and replies in the
    /// same format.
    /// </summary>
    public class PayPalNVP : IPaymentProvider
    {
        string apiURL;
        string apiUsername;
        string apiPassword;
        string apiSignature;

        public string ProviderName => "PayPal";

        /// <summary>
        /// The URL is the same for test and live calls; the test flag is not used.
        /// </summary>
        public PayPalNVP(bool testmode)
        {
            // PayPal NVP API URL
            apiURL = "https://api-3t.paypal.com/nvp";
        }

        /// <summary>
        /// Loads the dataset's credentials into fields that GetTransactionInfo also uses, so that
        /// call needs a capture on the same instance first.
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
            HttpResponseMessage response = client.PostAsync("", content).GetAwaiter().GetResult();

            status.OutDoc = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            // Parse the QueryString response
            Dictionary<string, string> responseParams = status.OutDoc
                        .Split(new string[] { "\n", "&" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(part => HttpUtility.UrlDecode(part).Split('='))
                        .ToDictionary(split => split[0], split => split[1]);
            
            status.PSPResponse = responseParams;
            return status;
        }
        /// <summary>
        /// Sends the request and prints the reply, but returns the status unchanged.
        /// </summary>
        public PaymentBrokerStatus GetTransactionInfo(string transactionId, PaymentBrokerStatus status)
        {
            var client = new HttpClient();
            client.BaseAddress = new Uri(apiURL);

            var captureParams = new[]
            {
                new KeyValuePair<string, string>("METHOD", "GetTransactionDetails"),
                new KeyValuePair<string, string>("VERSION", "78.0"),
                new KeyValuePair<string, string>("PWD", apiPassword),
                new KeyValuePair<string, string>("USER", apiUsername),
                new KeyValuePair<string, string>("SIGNATURE", apiSignature),
                new KeyValuePair<string, string>("TRANSACTIONID", transactionId)
            };

            var content = new FormUrlEncodedContent(captureParams);
            var response = client.PostAsync("", content).GetAwaiter().GetResult();
            var r = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            Console.WriteLine(r);

            return status;
        }
        /// <summary>
        /// Maps a capture reply: 0 when ACK is exactly "Success", otherwise 1; -1 remains only if
        /// an exception interrupts.
        /// </summary>
        public PaymentBrokerStatus ProcessCapturePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string subPaymentProvider = "")
        {
            Dictionary<string, string> res = (Dictionary<string, string>)status.PSPResponse;

            status.BrokerStatusCode = -1;
            status.PSPErrorCode = res.TryGetValue("L_ERRORCODE0", out var errCode) ? errCode : "";
            // Throws if TIMESTAMP is missing or not parseable, before any code is set beyond -1.
            status.TransactionTimestamp = DateTime.Parse(res["TIMESTAMP"]);
            status.RequestedAmount = res.TryGetValue("AMT", out var amt) ? amt : "0";
            status.SubPaymentProvider = subPaymentProvider;

            // Capture was successful
            if ((res.TryGetValue("ACK", out var ackVal) ? ackVal : "") == "Success")
            {
                status.BrokerStatusCode = 0;
                status.BrokerStatusText = "Success";
                status.BrokerStatusReason = res.TryGetValue("L_LONGMESSAGE0", out var shortMessage) ? shortMessage : "";
                status.TransactionID = res.TryGetValue("TRANSACTIONID", out var id) ? id : "";
                status.CapturedAmount = res.TryGetValue("AMT", out var amount) ? amount : "0";
                status.FeeAmount = res.TryGetValue("FEEAMT", out var fee) ? fee : "0";
                status.Currency = res.TryGetValue("CURRENCYCODE", out var currency) ? currency : "";

            }
            else
            {
                status.BrokerStatusCode = 1;
                status.BrokerStatusText = "Failure";
                status.BrokerStatusReason = res.TryGetValue("L_LONGMESSAGE0", out var shortMessage) ? shortMessage : "";
            }

            return status;
        }
    }
}
