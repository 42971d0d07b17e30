using System.Net.Http.Json;
using System.Reflection;
using Newtonsoft.Json.Linq;
using ValsaTor.Payment;
using ValsaTor.Payment.Models;
using ValsaTor.Payment.PaymentServiceProviders;
using Xunit;

namespace ValsaTor.Tests
{
    /// <summary>
    /// The payment jobs against the stand-in's AltaPay and PayPal NVP APIs. Capture and refund
    /// (payment CapturePayment, payment RefundPayment) log to SQL Server afterwards, so their
    /// provider calls and status handling are tested without the log.
    /// </summary>
    public class PaymentTests
    {
        static string Register(string provider, decimal amount, string shopOrderId)
        {
            string transactionId = Guid.NewGuid().ToString("N")[..12];
            TestEnvironment.StandIn.PostAsJsonAsync("/_standin/payments", new { provider, amount, transactionId, shopOrderId, currency = "DKK" })
                .Result.EnsureSuccessStatusCode();
            return transactionId;
        }

        static JArray Calls() => (JArray)JObject.Parse(TestEnvironment.StandIn.GetStringAsync("/_standin/payments").Result)["calls"];

        /// <summary>payment ProcessPaymentCaptureBatch: the batch has no entries, so no provider is called.</summary>
        [Fact]
        public void ProcessPaymentCaptureBatch_CallsNoProvider()
        {
            int before = Calls().Count;

            new PaymentAutomations().ProcessPaymentCaptureBatch();

            Assert.Equal(before, Calls().Count);
        }

        /// <summary>payment CreatePayment: a payment request in test mode goes to the test gateway and returns its payment link.</summary>
        [Fact]
        public void CreatePayment_ReturnsThePaymentLinkOfTheTestGateway()
        {
            var status = new PaymentBroker().CreatePayment("AltaPay", "CC", 249.5, "Shop DKK", "DKK", "BC", true, "SO-3001");

            Assert.Equal((0, "Success", "SO-3001"), (status.BrokerStatusCode, status.BrokerStatusText, status.OrderNumber));
            Assert.StartsWith(TestEnvironment.StandInUrl + "/altapay/paymentpage/", status.PaymentLinkUrl);
            Assert.Equal("createPaymentRequest_terminal=Shop DKK_shop_orderid=SO-3001_amount=249.5_currency=DKK", status.InDoc);
        }

        /// <summary>
        /// payment CreatePayment and payment RefundPayment through PayPal: the checkout sends its
        /// return addresses and links to the token; an unregistered refund fails.
        /// </summary>
        [Fact]
        public void CreatePayment_PayPalLinksToTheTokenAndRefundsRegisteredPaymentsOnly()
        {
            var status = new PaymentBroker().CreatePayment("paypal", "CC", 249.5, "Shop DKK", "DKK", "BC", true, "SO-3008");
            var refund = PaymentProviderFactory.GetPaymentProvider("paypal", true).RefundCaptureReservation("10", "UNKNOWN", new PaymentBrokerStatus("RefundPayment", "Test", "CC"));

            Assert.Equal((0, TestEnvironment.StandInUrl + "/paypal/checkout?token=" + status.BrokerStatusReason), (status.BrokerStatusCode, status.PaymentLinkUrl));
            Assert.StartsWith("EC-", status.BrokerStatusReason);
            Assert.Equal(TestEnvironment.StandInUrl + "/paypal/return", (string)Calls().Last(c => (string)c["method"] == "SetExpressCheckout")["parameters"]["RETURNURL"]);
            Assert.Equal("Failure", ((Dictionary<string, string>)refund.PSPResponse)["ACK"]);
        }

        [Fact]
        public void CreatePayment_UnknownProviderComesBackAsError()
        {
            var status = new PaymentBroker().CreatePayment("valitor", "CC", 10, "T", "DKK", "BC", true, "SO-3002");

            Assert.Equal(("-1", "Payment provider 'valitor' is not supported."), (status.PSPErrorCode, status.PSPErrorMessage));
        }

        /// <summary>payment CapturePayment: a capture of the reserved amount succeeds; one above it is refused with the reserved amount that the broker's retry reads.</summary>
        [Fact]
        public void CaptureReservation_CapturesTheReservationAndRefusesMoreThanReserved()
        {
            IPaymentProvider altaPay = PaymentProviderFactory.GetPaymentProvider("altapay", true);
            string transactionId = Register("altapay", 100, "SO-3003");
            PaymentBrokerStatus Capture(string amount) => altaPay.ProcessCapturePaymentResponse(
                altaPay.CaptureReservation(amount, transactionId, "DKK", new PaymentBrokerStatus("CapturePayment", "Test", "CC")), "BC", "CC", true, "SO-3003");

            var refused = Capture("100.50");
            Assert.Equal((2, "100.00", "0.00"), (refused.BrokerStatusCode, refused.ReservedAmount, refused.CapturedAmount));

            var captured = Capture("100");
            Assert.Equal((0, "captured", "100.00"), (captured.BrokerStatusCode, captured.BrokerStatusReason, captured.CapturedAmount));
        }

        /// <summary>payment CapturePayment through PayPal: the authorization is captured and its id and amount kept, also when PayPal acknowledges it with a warning.</summary>
        [Fact]
        public void CaptureReservation_PayPalCapturesTheAuthorization()
        {
            IPaymentProvider payPal = PaymentProviderFactory.GetPaymentProvider("paypal", false);
            string transactionId = Register("paypal", 80, "SO-3004");

            var status = payPal.ProcessCapturePaymentResponse(
                payPal.CaptureReservation("80", transactionId, "DKK", new PaymentBrokerStatus("CapturePayment", "Prod", "CC")), "BC", "CC", false, "SO-3004");

            Assert.Equal((0, "Success", transactionId, "80.00"), (status.BrokerStatusCode, status.BrokerStatusText, status.TransactionID, status.CapturedAmount));

            var warned = payPal.ProcessCapturePaymentResponse(new PaymentBrokerStatus("CapturePayment", "Prod", "CC")
            {
                PSPResponse = new Dictionary<string, string> { ["ACK"] = "SuccessWithWarning", ["TIMESTAMP"] = "2026-12-01T10:00:00Z", ["TRANSACTIONID"] = "PP-3004", ["AMT"] = "80.00" },
            }, "BC", "CC", false, "SO-3004");
            Assert.Equal((0, "Success", "PP-3004", "80.00"), (warned.BrokerStatusCode, warned.BrokerStatusText, warned.TransactionID, warned.CapturedAmount));
        }

        /// <summary>
        /// payment GetTransactionInfo and payment GetPaymentInfo: a known transaction is found, an
        /// order without payments is not.
        /// </summary>
        [Fact]
        public void GetTransactionAndPaymentInfo_FindKnownPaymentsOnly()
        {
            string transactionId = Register("altapay", 60, "SO-3005");
            var broker = new PaymentBroker();

            var known = broker.GetTransactionInfo("altapay", "CC", transactionId, "BC", true, "SO-3005");
            var unknown = broker.GetPaymentInfo("altapay", "CC", "BC", true, "SO-NONE");

            Assert.Equal((0, "OK", "GetTransactionInfo"), (known.BrokerStatusCode, known.BrokerStatusText, known.EndpointName));
            Assert.Equal((42, "Transaction info not found!", "GetPaymentInfo"), (unknown.BrokerStatusCode, unknown.BrokerStatusReason, unknown.EndpointName));
        }

        /// <summary>payment GetTransactionInfo through PayPal: the lookup sends the dataset's credentials and reads the payment status from the reply.</summary>
        [Fact]
        public void GetTransactionInfo_PayPalReadsThePaymentStatus()
        {
            string transactionId = Register("paypal", 30, "SO-3006");

            var status = new PaymentBroker().GetTransactionInfo("paypal", "CC", transactionId, "BC", false, "SO-3006");

            Assert.Equal((0, "Pending", "DKK"), (status.BrokerStatusCode, status.BrokerStatusReason, status.Currency));
            var call = Calls().Last(c => (string)c["method"] == "GetTransactionDetails");
            Assert.Equal("local", (string)call["parameters"]["USER"]);
        }

        /// <summary>payment RefundPayment: part of a captured amount is refunded; a refund above what is captured is refused.</summary>
        [Fact]
        public void RefundCaptureReservation_RefundsOnlyWhatIsCaptured()
        {
            IPaymentProvider altaPay = PaymentProviderFactory.GetPaymentProvider("altapay", true);
            string transactionId = Register("altapay", 100, "SO-3007");
            altaPay.CaptureReservation("100", transactionId, "DKK", new PaymentBrokerStatus("CapturePayment", "Test", "CC"));
            PaymentBrokerStatus Refund(string amount) => altaPay.ProcessRefundPaymentResponse(
                altaPay.RefundCaptureReservation(amount, transactionId, new PaymentBrokerStatus("RefundPayment", "Test", "CC")), "BC", "CC", true, "SO-3007");

            var refunded = Refund("40");
            var refused = Refund("70");

            Assert.Equal((0, "refunded", "40.00"), (refunded.BrokerStatusCode, refunded.BrokerStatusReason, refunded.RefundedAmount));
            Assert.Equal((2, "40.00"), (refused.BrokerStatusCode, refused.RefundedAmount));
        }

        /// <summary>
        /// payment RefundPayment and payment GetTransactionInfo outside test mode: the call goes to
        /// the account of the status's dataset, not to the one the instance was last set to.
        /// </summary>
        [Fact]
        public void RefundCaptureReservation_UsesTheAccountOfTheDataset()
        {
            IPaymentProvider altaPay = PaymentProviderFactory.GetPaymentProvider("altapay", false);
            string transactionId = Register("altapay", 100, "SO-3009");
            altaPay.CaptureReservation("100", transactionId, "DKK", new PaymentBrokerStatus("CapturePayment", "Prod", "LA"));
            // Both accounts have the same address here, so the instance is left on one of neither.
            void LeaveAccount() => typeof(AltaPay).GetField("url", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(altaPay, TestEnvironment.StandInUrl + "/altapay/other/API/");

            LeaveAccount();
            var refunded = altaPay.ProcessRefundPaymentResponse(altaPay.RefundCaptureReservation("40", transactionId, new PaymentBrokerStatus("RefundPayment", "Prod", "LA")), "BC", "LA", false, "SO-3009");
            LeaveAccount();
            var info = altaPay.ProcessGetTransactionInfoResponse(altaPay.GetTransactionInfo(transactionId, new PaymentBrokerStatus("GetTransactionInfo", "Prod", "LA")), "BC", "LA", false, "SO-3009");

            Assert.Equal((0, "refunded", "40.00"), (refunded.BrokerStatusCode, refunded.BrokerStatusReason, refunded.RefundedAmount));
            Assert.Equal((0, "OK"), (info.BrokerStatusCode, info.BrokerStatusText));
        }
    }
}
