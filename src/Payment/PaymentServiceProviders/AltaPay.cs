/*
 * Talks to the AltaPay merchant API and turns its XML replies into broker statuses. Outside test
 * mode, the six methods that take a status first select the account from status.Dataset, which
 * rewrites the shared url and auth fields. They then send through Restful with a fresh
 * Basic-authenticated HttpClient, keep the request summary in InDoc and the raw reply in OutDoc,
 * and deserialize the reply into an AltaPayResponse on PSPResponse. The Process methods map that
 * response to BrokerStatusCode and text, and for system c5 they write it to an XML file.
 * ReleaseReservation and GetTerminals skip the selection, so they use whichever account was loaded
 * last.
 */
using ValsaTor.Helpers;
using ValsaTor.Payment.Models;
using ValsaTor.Payment.Models.AltaPay;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Serialization;
using RestReturnStatus = ValsaTor.Helpers.RestfulResponse;

namespace ValsaTor.Payment.PaymentServiceProviders
{
    /// <summary>
    /// An instance holds one account's url and auth at a time. Outside test mode, request methods
    /// overwrite them from the status they receive, so a call for one dataset changes the account
    /// used by every later call on the same instance.
    /// </summary>
    public class AltaPay : IPaymentProvider
    {
        /// <summary>
        /// These are the account prefixes ConfigureAccount accepts; CC is also the fallback for a
        /// null or unknown company.
        /// </summary>
        private const string SynoTecAccountPrefix = "CC";
        private const string SelbeVelAccountPrefix = "LA";

        /// <summary>
        /// Base address of every request, set by the constructor in test mode or by
        /// ConfigureAccount; only ConfigureAccount ensures a trailing slash.
        /// </summary>
        string url = "";
        /// <summary>
        /// Passed to Restful on every call; all parsing below expects XML replies.
        /// </summary>
        string mediaType = "xml";
        /// <summary>
        /// Fixed at construction; when true, request methods keep the test account instead of
        /// selecting one from status.Dataset.
        /// </summary>
        private readonly bool testMode;

        public string ProviderName => provider;

        string provider = "AltaPay";

        /// <summary>
        /// Value placed after "Basic" in the Authorization header: in test mode it is the Base64 of
        /// user:password built here, otherwise the account's ApiKey secret used as is.
        /// </summary>
        string auth = "";

        /// <summary>
        /// Test mode reads the test URL and encodes the credentials here; otherwise the CC account
        /// is loaded at once, so the instance can serve calls before any dataset is known.
        /// </summary>
        public AltaPay(bool testmode)
        {
            testMode = testmode;

            if (testmode)
            {
                // Test endpoint
                url = VaultConnector.SecretsConnector.GetSecretValue("AltaPay-Test-ApiUrl");

                // Test credentials
                string username = "test.merchant@shop.example";
                string password = "<altapay-test-password>";
                // Encoding.ASCII turns any non-ASCII character into '?' before Base64, so the
                // credentials must be ASCII to match.
                var plainTextBytes = Encoding.ASCII.GetBytes($"{username}:{password}");
                auth = Convert.ToBase64String(plainTextBytes);
            }
            else
            {
                // Default to the standard account for backwards compatibility.
                ConfigureAccount(null);
            }
        }

        /// <summary>
        /// Selects the account whose API key and URL are read from the secrets store. The company
        /// is matched case-insensitively against the two prefixes but kept in the caller's casing:
        /// "la" builds the names AltaPay-la-ApiKey and AltaPay-la-ApiUrl, while null or "XX" falls
        /// back to CC and reads AltaPay-CC-ApiKey and AltaPay-CC-ApiUrl.
        /// </summary>
        private void ConfigureAccount(string? company)
        {
            var account = SynoTecAccountPrefix;

            if (company != null &&
                new[] { SynoTecAccountPrefix, SelbeVelAccountPrefix }
                    .Contains(company, StringComparer.OrdinalIgnoreCase))
            {
                account = company;
            }

            auth = VaultConnector.SecretsConnector.GetSecretValue($"AltaPay-{account}-ApiKey");
            url = VaultConnector.SecretsConnector.GetSecretValue($"AltaPay-{account}-ApiUrl");

            // Without a trailing slash, resolving a relative endpoint against the base address
            // replaces the last path segment. A base of .../a/api plus "payments" would give
            // .../a/payments, while .../a/api/ gives .../a/api/payments.
            if (!url.EndsWith("/", StringComparison.Ordinal))
            {
                url += "/";
            }
        }

        /// <summary>
        /// Builds a new client per call that carries the current auth, so it must run after
        /// ConfigureAccount for an account switch to apply; the caller sets BaseAddress.
        /// </summary>
        private HttpClient Authenticate()
        {
            HttpClient httpClient = new();
            AuthenticationHeaderValue authenticationString = new AuthenticationHeaderValue("Basic", auth);
            httpClient.DefaultRequestHeaders.Authorization = authenticationString;

            return httpClient;
        }

        /// <summary>
        /// Outside test mode the account is reconfigured from status.Dataset before posting.
        /// </summary>
        public PaymentBrokerStatus CreatePaymentRequest(string terminal, string orderid, string amount, string currency, PaymentBrokerStatus status)
        {
            // Must run before Post, which reads url and auth; this is what lets one instance serve
            // several datasets.
            if (!testMode)
            {
                ConfigureAccount(status.Dataset);
            }

            // Both lists stay empty here, because the order data travels only in the form body.
            var headers = new List<string[]>();
            var param = new List<string[]>();

            // Define required body data
            Dictionary<string, string> keyValues = new Dictionary<string, string>()
            {
                { "terminal", terminal },
                { "shop_orderid", orderid },
                { "amount", amount },
                { "currency", currency },
            };

            // FormUrlEncodedContent escapes each value and encodes spaces as '+', e.g. terminal
            // "Test Terminal EUR" becomes terminal=Test+Terminal+EUR.
            HttpContent body = new FormUrlEncodedContent(keyValues);

            // PSP Endpoint
            var endpoint = "createPaymentRequest";

            // Call REST Service
            string response = Post(endpoint, headers, mediaType, body, param);

            // OutDoc and InDoc are set before parsing, so both are on status even if Deserialize
            // throws. InDoc reads e.g.
            // createPaymentRequest_terminal=T1_shop_orderid=1001_amount=10.00_currency=EUR, with
            // the values unescaped.
            status.OutDoc = response;

            // ALTA_PAY INDOC _s
            status.InDoc = $"{endpoint}" +
                $"_terminal={keyValues["terminal"]}" +
                $"_shop_orderid={keyValues["shop_orderid"]}" +
                $"_amount={keyValues["amount"]}" +
                $"_currency={keyValues["currency"]}";

            // Deserialize throws InvalidOperationException when the reply is not an
            // AltaPayResponse document; nothing here catches it, so it reaches the caller.
            XmlSerializer serializer = new XmlSerializer(typeof(AltaPayResponse));

            using (TextReader reader = new StringReader(response))
            {
                status.PSPResponse = (AltaPayResponse)serializer.Deserialize(reader);
            }

            // PSPResponse is left uninterpreted; ProcessCreatePaymentResponse maps it to a broker
            // code.
            return status;
        }

        /// <summary>
        /// Same request as CreatePaymentRequest but with a hand-built body; outside test mode the
        /// account is likewise reconfigured from status.Dataset.
        /// </summary>
        public PaymentBrokerStatus CreatePaymentRequestV2(string terminal, string orderid, string amount, string currency, PaymentBrokerStatus status)
        {
            if (!testMode)
            {
                ConfigureAccount(status.Dataset);
            }

            var headers = new List<string[]>();
            var param = new List<string[]>();

            // Build the request parameters
            // Define required body data
            string[] arrayterminal = { "terminal", terminal };  // "Test AltaPay Terminal EUR"
            string[] arrayorderid = { "shop_orderid", orderid };
            string[] arraydamount = { "amount", amount };
            string[] arraydcurrency = { "currency", currency };

            // Add all arrays to the headers list
            headers.Add(arrayterminal);
            headers.Add(arrayorderid);
            headers.Add(arraydamount);
            headers.Add(arraydcurrency);

            // PSP Endpoint
            var endpoint = "createPaymentRequest";

            // Manually construct the URL-encoded string for the body
            var bodyBuilder = new StringBuilder();
            foreach (var param1 in headers)
            {
                // The '&' is added only once a pair exists, giving
                // terminal=...&shop_orderid=...&amount=...&currency=... with no leading separator.
                if (bodyBuilder.Length > 0)
                    bodyBuilder.Append("&");

                // Uri.EscapeDataString encodes a space as %20 rather than the '+' used by
                // FormUrlEncodedContent, so "Test Terminal EUR" goes out as Test%20Terminal%20EUR.
                bodyBuilder.Append(Uri.EscapeDataString(param1[0]) + "=" + Uri.EscapeDataString(param1[1]));
            }

            // The content type is given explicitly because StringContent would otherwise label the
            // body text/plain.
            var body = new StringContent(bodyBuilder.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");

            // Call REST Service
            string res = Post(endpoint, headers, mediaType, body, param);

            status.OutDoc = res;
            status.InDoc = endpoint;
            // ALTA_PAY INDOC _s
            foreach (var param2 in headers)
            {
                // InDoc takes the unescaped values in list order, matching the format
                // CreatePaymentRequest records.
                status.InDoc += "_" + param2[0] + "=" + param2[1];
            }

            XmlSerializer serializer = new XmlSerializer(typeof(AltaPayResponse));
            using (TextReader reader = new StringReader(res))
            {
                status.PSPResponse = (AltaPayResponse)serializer.Deserialize(reader);
            }

            return status;
        }

        /// <summary>
        /// Looks up payments by shop order id with no body; the id goes only in the param list.
        /// </summary>
        public PaymentBrokerStatus GetPaymentInfo(string orderid, PaymentBrokerStatus status)
        {
            if (!testMode)
            {
                ConfigureAccount(status.Dataset);
            }

            var headers = new List<string[]>();
            var param = new List<string[]>();

            // PSP Endpoint
            var endpoint = "payments";

            // Build the request parameters
            string[] arrayorderid = { "shop_orderid", orderid };
            HttpContent? body = null;

            param.Add(arrayorderid);

            // Call REST Service
            string res = Post(endpoint, headers, mediaType, body, param);

            status.OutDoc = res;
            // Example: order 1001 gives InDoc payments_shop_orderid=1001.
            status.InDoc = endpoint + "_" + arrayorderid[0] + "=" + arrayorderid[1];

            XmlSerializer serializer = new XmlSerializer(typeof(AltaPayResponse));
            using (TextReader reader = new StringReader(res))
            {
                status.PSPResponse = (AltaPayResponse)serializer.Deserialize(reader);

            }

            return status;
        }

        /// <summary>
        /// Uses the same payments endpoint as GetPaymentInfo but is keyed by transaction_id
        /// instead, so InDoc reads e.g. payments_transaction_id=T1.
        /// </summary>
        public PaymentBrokerStatus GetTransactionInfo(string transactionId, PaymentBrokerStatus status)
        {
            if (!testMode)
            {
                ConfigureAccount(status.Dataset);
            }

            var headers = new List<string[]>();
            var param = new List<string[]>();

            // PSP Endpoint
            var endpoint = "payments";

            // Build the request parameters
            string[] arrayorderid = { "transaction_id", transactionId };
            HttpContent? body = null;

            param.Add(arrayorderid);

            // Call REST Service
            string res = Post(endpoint, headers, mediaType, body, param);

            status.OutDoc = res;
            status.InDoc = endpoint + "_" + arrayorderid[0] + "=" + arrayorderid[1];

            XmlSerializer serializer = new XmlSerializer(typeof(AltaPayResponse));
            using (TextReader reader = new StringReader(res))
            {
                status.PSPResponse = (AltaPayResponse)serializer.Deserialize(reader);

            }

            return status;
        }

        /// <summary>
        /// The body holds amount and transaction_id, and InDoc records e.g.
        /// captureReservation_amount=10.00_transaction_id=T1.
        /// </summary>
        public PaymentBrokerStatus CaptureReservation(string amount, string transactionId, string currency, PaymentBrokerStatus status)
        {
            if (!testMode)
            {
                ConfigureAccount(status.Dataset);
            }

            var headers = new List<string[]>();
            var param = new List<string[]>();

            // PSP Endpoint
            var endpoint = "captureReservation";

            // Define optional body data
            Dictionary<string, string> keyValues = new Dictionary<string, string>()
            {
                { "amount", amount },
                { "transaction_id", transactionId },
            };

            HttpContent body = new FormUrlEncodedContent(keyValues);

            // Call REST Service
            string res = Post(endpoint, headers, mediaType, body, param);

            status.OutDoc = res;
            status.InDoc = $"{endpoint}_amount={keyValues["amount"]}_transaction_id={keyValues["transaction_id"]}";

            XmlSerializer serializer = new XmlSerializer(typeof(AltaPayResponse));

            using (TextReader reader = new StringReader(res))
            {
                status.PSPResponse = (AltaPayResponse)serializer.Deserialize(reader);

            }

            return status;
        }

        /// <summary>
        /// Outside test mode the account is reconfigured from status.Dataset before posting.
        /// </summary>
        public PaymentBrokerStatus RefundCaptureReservation(string amount, string transactionId, PaymentBrokerStatus status)
        {
            if (!testMode)
            {
                ConfigureAccount(status.Dataset);
            }

            var headers = new List<string[]>();
            var param = new List<string[]>();

            // PSP Endpoint
            var endpoint = "refundCapturedReservation";

            // Sends the same body as CaptureReservation, but to refundCapturedReservation; the
            // amount is passed through as given.
            Dictionary<string, string> keyValues = new Dictionary<string, string>()
            {
                { "amount", amount },
                { "transaction_id", transactionId },
            };

            HttpContent body = new FormUrlEncodedContent(keyValues);

            // Call REST Service
            string res = Post(endpoint, headers, mediaType, body, param);

            status.OutDoc = res;
            status.InDoc = $"{endpoint}_amount={keyValues["amount"].ToString()}_transaction_id={keyValues["transaction_id"].ToString()}";

            XmlSerializer serializer = new XmlSerializer(typeof(AltaPayResponse));

            using (TextReader reader = new StringReader(res))
            {
                status.PSPResponse = (AltaPayResponse)serializer.Deserialize(reader);

            }

            return status;
        }

        /// <summary>
        /// Unlike the methods that take a status, this neither reselects the account nor parses the
        /// reply. It sends a GET with transaction_id in the param list and returns the raw text.
        /// </summary>
        public string ReleaseReservation(string transactionId)
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();

            // PSP Endpoint
            var endpoint = "releaseReservation";

            // Build the request parameters
            string[] arraytransaction_id = { "transaction_id", transactionId };

            param.Add(arraytransaction_id);

            // Call REST Service
            string res = Get(endpoint, headers, mediaType, param);

            return res;
        }

        /// <summary>
        /// Returns the raw terminal list for whichever account is currently loaded.
        /// </summary>
        public string GetTerminals()
        {
            var headers = new List<string[]>();
            var param = new List<string[]>();

            // PSP Endpoint
            var endpoint = "getTerminals";

            // Call REST Service
            string res = Get(endpoint, headers, mediaType, param);

            return res;
        }

        /// <summary>
        /// Each GET uses a new authenticated client based at the current url and returns only the
        /// reply content.
        /// </summary>
        private string Get(string endpoint, List<string[]> headers, string mediaType, List<string[]> param)
        {
            HttpClient client = Authenticate();
            // new Uri throws UriFormatException if url is not an absolute URI.
            client.BaseAddress = new Uri(url);

            RestReturnStatus restResponse = Restful.RestGET(client, endpoint, headers, mediaType, param);

            return restResponse.Content;
        }

        /// <summary>
        /// Works like Get but posts; body is null for the payments lookups, which put their key in
        /// param.
        /// </summary>
        private string Post(string endpoint, List<string[]> headers, string mediaType, HttpContent? body, List<string[]> param)
        {
            HttpClient client = Authenticate();
            client.BaseAddress = new Uri(url);

            RestReturnStatus restResponse = Restful.RestPOST(client, endpoint, headers, mediaType, body, param);

            return restResponse.Content;
        }

        /// <summary>
        /// The code starts at -1 and changes only for Result "success" (0) or "error" (2), compared
        /// case-insensitively; any other Result, or a missing Body, leaves -1.
        /// </summary>
        public PaymentBrokerStatus ProcessCreatePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            AltaPayResponse res = (AltaPayResponse)status.PSPResponse;

            status.BrokerStatusCode = -1;

            status.PSPErrorCode = res.Header.ErrorCode;
            status.PSPErrorMessage = res.Header.ErrorMessage.ToString();
            status.TransactionTimestamp = res.Header.Date;

            status.OrderNumber = ERPordernumber;


            if (res.Body != null) {
                // A missing Url gives an empty link rather than null.
                status.PaymentLinkUrl = res.Body.Url != null ? res.Body.Url : string.Empty;
                status.BrokerStatusText = res.Body.Result == null ? "" : res.Body.Result;

                // On success the reason repeats the Result text; on error it takes the header's
                // error message instead.
                if (status.BrokerStatusText.ToLower() == "success")
                {
                    status.BrokerStatusReason = res.Body.Result;
                    status.BrokerStatusCode = 0;
                }

                if (status.BrokerStatusText.ToLower() == "error")
                {
                    status.BrokerStatusReason = res.Header.ErrorMessage;
                    status.BrokerStatusCode = 2;
                }
            }
            else
            {
                // Without a Body the text is a fixed message and the code stays -1.
                status.BrokerStatusText = "Unknown error...";
            }

            // systemID is matched case-insensitively, so C5 also writes a file. Passing a null
            // transactionID sends the file to the PaymentLink folder, named by order and dataset:
            // order 5001 in dataset la gives PaymentLink\5001.la.
            if (systemID.ToLower() == "c5")
            {
                var outfile = SerializeToFile(res, dataset, null, dataset, testmode, ERPordernumber);
                status.OutFile = outfile;
            }

            return status;
        }

        /// <summary>
        /// Works like the create mapping, but reads CaptureResult and takes the amounts from the
        /// newest transaction whether the result is success, error or neither.
        /// </summary>
        public PaymentBrokerStatus ProcessCapturePaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string subPaymentProvider = "")
        {
            AltaPayResponse res = (AltaPayResponse)status.PSPResponse;

            status.BrokerStatusCode = -1;

            status.PSPErrorCode = res.Header.ErrorCode;
            status.PSPErrorMessage = res.Header.ErrorMessage.ToString();
            status.TransactionTimestamp = res.Header.Date;

            status.OrderNumber = ERPordernumber;

            status.SubPaymentProvider = subPaymentProvider;

            if (res.Body != null && res.Body.Transactions != null)
            {
                status.BrokerStatusText = res.Body.CaptureResult == null ? "" : res.Body.CaptureResult;

                // First throws InvalidOperationException on an empty Transaction list; with
                // several entries, the one with the latest CreatedDate supplies the reason and
                // amounts.
                var transactionInfo = res.Body.Transactions.Transaction.OrderByDescending(x => x.CreatedDate).First();
                if (status.BrokerStatusText.ToLower() == "success")
                {
                    status.BrokerStatusReason = transactionInfo.TransactionStatus;
                    status.BrokerStatusCode = 0;
                }

                if (status.BrokerStatusText.ToLower() == "error")
                {
                    status.BrokerStatusReason = res.Body.MerchantErrorMessage;
                    status.BrokerStatusCode = 2;
                }

                status.ReservedAmount = transactionInfo.ReservedAmount;
                status.CapturedAmount = transactionInfo.CapturedAmount;
                status.RefundedAmount = transactionInfo.RefundedAmount;
            }
            else
            {
                status.BrokerStatusText = "Unknown error...";
            }

            if (systemID.ToLower() == "c5")
            {
                // The file is named by status.TransactionID with extension cap, e.g. LA\T1.cap for
                // dataset la and id T1. With a null TransactionID it goes to the PaymentLink
                // folder, named only "." plus the dataset, because no order number is passed.
                var outfile = SerializeToFile(res, dataset, status.TransactionID, "cap", testmode);
                status.OutFile = outfile;
            }

            return status;
        }

        /// <summary>
        /// Success here needs only a Body with Transactions, giving 0 and OK; anything else gives
        /// 42 and error, and no result string is read.
        /// </summary>
        public PaymentBrokerStatus ProcessGetTransactionInfoResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            AltaPayResponse res = (AltaPayResponse)status.PSPResponse;

            status.BrokerStatusCode = -1;

            status.PSPErrorCode = res.Header.ErrorCode;
            status.PSPErrorMessage = res.Header.ErrorMessage.ToString();
            status.TransactionTimestamp = res.Header.Date;

            status.OrderNumber = ERPordernumber;

            if (res.Body != null && res.Body.Transactions != null)
            {
                status.BrokerStatusCode = 0;
                status.BrokerStatusReason = "Transaction info received";
                status.BrokerStatusText = "OK";
            }
            else
            {
                status.BrokerStatusCode = 42;
                status.BrokerStatusReason = "Transaction info not found!";
                status.BrokerStatusText = "error";
            }

            if (systemID.ToLower() == "c5")
            {
                status.OutFile = "Not generated yet";
                // OutFile is overwritten with the written path once SerializeToFile returns; the
                // file is named by status.TransactionID with extension info.
                var outfile = SerializeToFile(res, dataset, status.TransactionID, "info", testmode);
                status.OutFile = outfile;
            }

            return status;
        }

        /// <summary>
        /// Uses the same mapping as the transaction lookup. Only the file differs: it takes
        /// extension trans and the order number as its name, so order 5001 in dataset la gives
        /// LA\5001.trans even when transactionId is null.
        /// </summary>
        public PaymentBrokerStatus ProcessGetPaymentInfoResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber, string? transactionId)
        {
            AltaPayResponse res = (AltaPayResponse)status.PSPResponse;

            status.BrokerStatusCode = -1;

            status.PSPErrorCode = res.Header.ErrorCode;
            status.PSPErrorMessage = res.Header.ErrorMessage.ToString();
            status.TransactionTimestamp = res.Header.Date;

            status.OrderNumber = ERPordernumber;

            if (res.Body != null && res.Body.Transactions != null)
            {
                status.BrokerStatusCode = 0;
                status.BrokerStatusReason = "Transaction info received";
                status.BrokerStatusText = "OK";
            }
            else
            {
                status.BrokerStatusCode = 42;
                status.BrokerStatusReason = "Transaction info not found!";
                status.BrokerStatusText = "error";
            }

            if (systemID.ToLower() == "c5")
            {
                status.OutFile = "Not generated yet";
                var outfile = SerializeToFile(res, dataset, transactionId, "trans", testmode, ERPordernumber);
                status.OutFile = outfile;
            }

            return status;
        }

        /// <summary>
        /// Reads Body.Result rather than CaptureResult, then maps success to 0 and error to 2 as
        /// the capture mapping does, copying the newest transaction's amounts.
        /// </summary>
        public PaymentBrokerStatus ProcessRefundPaymentResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            AltaPayResponse res = (AltaPayResponse)status.PSPResponse;

            status.BrokerStatusCode = -1;

            status.PSPErrorCode = res.Header.ErrorCode;
            status.PSPErrorMessage = res.Header.ErrorMessage.ToString();
            status.TransactionTimestamp = res.Header.Date;

            status.OrderNumber = ERPordernumber;


            if (res.Body != null && res.Body.Transactions != null)
            {
                status.BrokerStatusText = res.Body.Result == null ? "" : res.Body.Result;

                var transactionInfo = res.Body.Transactions.Transaction.OrderByDescending(x => x.CreatedDate).First();
                if (status.BrokerStatusText.ToLower() == "success")
                {
                    status.BrokerStatusReason = transactionInfo.TransactionStatus;
                    status.BrokerStatusCode = 0;
                }

                if (status.BrokerStatusText.ToLower() == "error")
                {
                    status.BrokerStatusReason = res.Body.MerchantErrorMessage;
                    status.BrokerStatusCode = 2;
                }

                status.ReservedAmount = transactionInfo.ReservedAmount;
                status.CapturedAmount = transactionInfo.CapturedAmount;
                status.RefundedAmount = transactionInfo.RefundedAmount;
            }
            else
            {
                status.BrokerStatusText = "Unknown error...";
            }

            if (systemID.ToLower() == "c5")
            {
                status.OutFile = "Not generated yet";
                // Refund files take extension ref and are named by the status's TransactionID.
                var outfile = SerializeToFile(res, dataset, status.TransactionID, "ref", testmode);
                status.OutFile = outfile;
            }

            return status;
        }

        /// <summary>
        /// Writes the response as XML and returns the path. The base directory is the
        /// ValitorTestDirectory app setting, or ValitorDirectory outside test mode. The name is
        /// chosen in three steps, each overriding the last: first id.extension in the upper-cased
        /// dataset folder; then, if the id is null, order.dataset in PaymentLink; then, if the
        /// extension is trans, order.trans in the dataset folder. Dataset la, id T1 and extension
        /// ref give LA\T1.ref under the directory.
        /// </summary>
        private string SerializeToFile(AltaPayResponse res, string dataset, string? transactionID, string fileExtension, bool testmode, string? ERPordernumber = null)
        {
            string path = System.Configuration.ConfigurationManager.AppSettings["ValitorTestDirectory"];
            if (!testmode)
                path = System.Configuration.ConfigurationManager.AppSettings["ValitorDirectory"];
            // A missing app setting leaves path null, and Path.Combine then throws
            // ArgumentNullException; a null dataset throws at ToUpper.
            string outfile = Path.Combine(path, dataset.ToUpper(), $"{transactionID}.{fileExtension}");
            if (transactionID == null)
            {
                outfile = Path.Combine(path, "PaymentLink\\", ERPordernumber + "." + dataset);
            }

            if (fileExtension == "trans")
            {
                outfile = Path.Combine(path, dataset.ToUpper(), $"{ERPordernumber}.{fileExtension}");
            }

            // StreamWriter creates or overwrites the file, so a later write under the same name
            // replaces the earlier one; a missing folder throws DirectoryNotFoundException.
            using (StreamWriter sw = new StreamWriter(outfile))
            {
                var ser = new XmlSerializer(res.GetType());
                var xmlns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding
                // xsi and xsd declarations to the root element.
                xmlns.Add(string.Empty, string.Empty);
                ser.Serialize(sw, res, xmlns);
                sw.Flush();
            }

            return outfile;
        }
    }
}
