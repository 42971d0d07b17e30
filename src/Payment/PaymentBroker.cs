/*
 * Sends payment operations to a payment service provider chosen by name. Each public operation
 * builds a PaymentBrokerStatus tagged with the operation, "Test" or "Prod", and the dataset. It
 * gets an IPaymentProvider from PaymentProviderFactory, sends the request, and passes the result
 * to the matching Process...Response call, so one status object carries the outcome through both
 * steps. Exceptions are stored in that status as PSPErrorCode "-1" rather than thrown. Captures
 * and refunds are also logged through the dBFacade field, which every call that uses it replaces
 * on the shared instance.
 */
using ValsaTor.Payment.Models;
using ValsaTor.Payment.Models.AltaPay;
using ValsaTor.Payment.PaymentServiceProviders;
using System;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace ValsaTor.Payment
{
    /// <summary>
    /// A PaymentBroker takes a PSP as a parameter (string)
    /// </summary>
    public class PaymentBroker
    {
        /// <summary>
        /// Assigned at the start of each operation, before its try block, so the catch handlers can
        /// always log through it.
        /// </summary>
        private Helpers.DBFacade dBFacade;

        /// <summary>
        /// Requests a new payment for the ERP order number and processes the reply; this method's
        /// own code writes no database log entry.
        /// </summary>
        public PaymentBrokerStatus CreatePayment(string paymentProvider, string dataset, double value, string terminal, string currency,
            string systemID, bool testmode, string ERPordernumber)
        {
            PaymentBrokerStatus pbStatus = new PaymentBrokerStatus("CreatePayment", (testmode?"Test":"Prod"), dataset);
            dBFacade = new Helpers.DBFacade(false);

            try
            {
                IPaymentProvider pProvider = PaymentProviderFactory.GetPaymentProvider(paymentProvider, testmode);
                // Amounts go out with at most two decimals and a dot separator, whatever the
                // current culture: 12.345 becomes "12.35", and a comma culture's "12,35" becomes
                // "12.35". Because "#" suppresses zeros, 0 becomes an empty string and 0.5 becomes
                // ".5".
                pbStatus = pProvider.CreatePaymentRequest(terminal, ERPordernumber, value.ToString("#.##").Replace(",","."), currency, pbStatus);
                pbStatus = pProvider.ProcessCreatePaymentResponse(pbStatus, systemID, dataset,testmode, ERPordernumber);
            }
            catch (Exception oEx)
            {
                // Failures come back in the status instead of as exceptions, so callers must check
                // PSPErrorCode for "-1".
                pbStatus.PSPErrorCode = "-1";
                pbStatus.PSPErrorMessage = oEx.Message;
            }
            return pbStatus;
        }

        /// <summary>
        /// Connects to the PSPs API service
        /// </summary>
        /// <param name="paymentProvider"></param>
        /// <returns>PaymentBrokerStatus</returns>
        public PaymentBrokerStatus CapturePayment(string paymentProvider, string dataset, double value, string transactionID, string systemID, bool testmode, string ERPordernumber, string currency, string subPaymentProvider = "")
        {
            PaymentBrokerStatus pbStatus = new PaymentBrokerStatus("CapturePayment", (testmode ? "Test" : "Prod"), dataset);
            dBFacade = new Helpers.DBFacade(false);

            try
            {
                IPaymentProvider pProvider = PaymentProviderFactory.GetPaymentProvider(paymentProvider, testmode);
                pbStatus = pProvider.CaptureReservation(value.ToString("#.##").Replace(",", "."), transactionID, currency, pbStatus);
                // The retry decision below reads BrokerStatusCode and ReservedAmount from the
                // status this step returns.
                pbStatus = pProvider.ProcessCapturePaymentResponse(pbStatus, systemID, dataset, testmode, ERPordernumber, subPaymentProvider);
                // Whenever the status code is 2, a second log record follows this one: either for
                // the retry or for the decision not to retry.
                dBFacade.LogPaymentEntryRecord(pbStatus, systemID, paymentProvider, "", "");

                Logging.GetInstance().LogInformation($"Status {pbStatus.BrokerStatusCode} {pbStatus.BrokerStatusReason} {pbStatus.BrokerStatusText} {pbStatus.ReservedAmount} {value}");
                //if amount reserved in Altapay is below invoiced amount we retry with reserved amount
                if (pbStatus.BrokerStatusCode == 2)
                {
                    // ReservedAmount comes back as text. The comma is normalised before parsing,
                    // and the dot is then read with the invariant culture.
                    double reservedAmount = Convert.ToDouble(pbStatus.ReservedAmount.Replace(",", "."), CultureInfo.InvariantCulture);
                    // A positive diff means less was reserved than invoiced. Example: invoiced
                    // 100.50 DKK with "100,00" reserved gives diff 0.50, below the DKK limit of 1,
                    // so "100" is captured again. Invoiced 50 EUR with 49.80 reserved gives 0.20,
                    // which is not below 0.13, so there is no retry.
                    double diff = value - reservedAmount;
                    // Currencies missing from the switch keep a limit of 0 and are never retried.
                    // The code is upper-cased, so "dkk" matches. A null ReservedAmount or currency
                    // throws and lands in the catch.
                    double maxdiff = 0;
                    switch (currency.ToUpper())
                    {
                        case "DKK":
                            maxdiff = 1;
                            break;
                        case "EUR":
                            maxdiff = 0.13;
                            break;
                        case "GBP":
                            maxdiff = 0.2;
                            break;
                        case "SEK":
                            maxdiff = 1;
                            break;
                        case "NOK":
                            maxdiff = 1;
                            break;
                    }

                    // Both bounds are strict: a diff of exactly the limit, of zero, or a negative
                    // diff (more reserved than invoiced) is not retried.
                    if (diff < maxdiff && diff > 0)
                    {
                        // The retry reuses the provider, the transaction and the status object, so
                        // the returned status reflects only the second attempt.
                        pbStatus = pProvider.CaptureReservation(reservedAmount.ToString("#.##").Replace(",", "."), transactionID, currency, pbStatus);
                        pbStatus = pProvider.ProcessCapturePaymentResponse(pbStatus, systemID, dataset, testmode, ERPordernumber, subPaymentProvider);
                        dBFacade.LogPaymentEntryRecord(pbStatus, systemID, paymentProvider, $"Retry - reservedAmount:{reservedAmount} (invoicedAmount {value})", "");
                    }
                    else
                    {
                        dBFacade.LogPaymentEntryRecord(pbStatus, systemID, paymentProvider, $"No retry committed -Currency: {currency} -maxdiff: {maxdiff} -Diff: {diff} -reservedAmount: {reservedAmount} -invoicedAmount: {value})", "");
                    }
                }
            }
            catch (Exception oEx)
            {
                // Logging here works even if provider lookup failed, because dBFacade was set
                // before the try. An exception thrown by this logging call itself escapes the
                // method.
                pbStatus.PSPErrorCode = "-1";
                pbStatus.PSPErrorMessage = oEx.Message;
                dBFacade.LogPaymentEntryRecord(pbStatus, systemID, paymentProvider, oEx.Message, oEx.StackTrace);
            }
            return pbStatus;
        }

        /// <summary>
        /// Looks up a transaction by ID and processes the reply. Errors go into the status, and
        /// this method writes nothing to the database.
        /// </summary>
        public PaymentBrokerStatus GetTransactionInfo(string paymentProvider, string dataset, string transactionID, string systemID, bool testmode, string ERPordernumber)
        {
            PaymentBrokerStatus pbStatus = new PaymentBrokerStatus("GetTransactionInfo", (testmode ? "Test" : "Prod"), dataset);
            dBFacade = new Helpers.DBFacade(false);

            try
            {
                IPaymentProvider pProvider = PaymentProviderFactory.GetPaymentProvider(paymentProvider, testmode);
                pbStatus = pProvider.GetTransactionInfo(transactionID, pbStatus);
                pbStatus = pProvider.ProcessGetTransactionInfoResponse(pbStatus, systemID, dataset, testmode, ERPordernumber);
            }
            catch (Exception oEx)
            {
                pbStatus.PSPErrorCode = "-1";
                pbStatus.PSPErrorMessage = oEx.Message;
            }
            return pbStatus;
        }

        public PaymentBrokerStatus GetPaymentInfo(string paymentProvider, string dataset,  string systemID, bool testmode, string ERPordernumber)
        {
            PaymentBrokerStatus pbStatus = new PaymentBrokerStatus("GetPaymentInfo", (testmode ? "Test" : "Prod"), dataset);
            dBFacade = new Helpers.DBFacade(false);

            try
            {
                IPaymentProvider pProvider = PaymentProviderFactory.GetPaymentProvider(paymentProvider, testmode);
                pbStatus = pProvider.GetPaymentInfo(ERPordernumber, pbStatus);
                // pbStatus.TransactionID is read after the previous line has replaced pbStatus, so
                // it carries the ID that lookup set. Swapping the two calls would pass the value
                // from before the lookup.
                pbStatus = pProvider.ProcessGetPaymentInfoResponse(pbStatus, systemID, dataset, testmode, ERPordernumber, pbStatus.TransactionID);
            }
            catch (Exception oEx)
            {
                pbStatus.PSPErrorCode = "-1";
                pbStatus.PSPErrorMessage = oEx.Message;
            }
            return pbStatus;
        }

        /// <summary>
        /// This overload resolves and contacts no provider and logs nothing. It returns a status
        /// with code 0, empty mode and dataset, and a fixed text.
        /// </summary>
        public PaymentBrokerStatus CapturePayment(string paymentProvider, string dataset, double value, string transactionID, string systemID, object orderLines)
        {
            PaymentBrokerStatus pbStatus = new PaymentBrokerStatus("CapturePayment", "", "");
            pbStatus.BrokerStatusCode = 0;
            pbStatus.BrokerStatusText = "Not implemnetd yet";

            return pbStatus;
        }

        /// <summary>
        /// Refunds against a transaction without passing a currency. It uses the same "#.##"
        /// formatting as capture, so a refund of 0 is sent as an empty string.
        /// </summary>
        public PaymentBrokerStatus RefundPayment(string paymentProvider, string dataset, double value, string transactionID, string systemID, bool testmode, string ERPordernumber)
        {
            PaymentBrokerStatus pbStatus = new PaymentBrokerStatus("RefundPayment", (testmode ? "Test" : "Prod"), dataset);
            dBFacade = new Helpers.DBFacade(false);

            try
            {
                IPaymentProvider pProvider = PaymentProviderFactory.GetPaymentProvider(paymentProvider, testmode);

                string refundValue = value.ToString("#.##").Replace(",", ".");
                pbStatus = pProvider.RefundCaptureReservation(refundValue, transactionID, pbStatus);
                pbStatus = pProvider.ProcessRefundPaymentResponse(pbStatus, systemID, dataset, testmode, ERPordernumber);
                dBFacade.LogPaymentEntryRecord(pbStatus, systemID, paymentProvider, "", "");
            }
            catch (Exception oEx)
            {
                pbStatus.PSPErrorCode = "-1";
                pbStatus.PSPErrorMessage = oEx.Message;
                dBFacade.LogPaymentEntryRecord(pbStatus, systemID, paymentProvider, oEx.Message, oEx.StackTrace);
            }
            return pbStatus;
        }

        /// <summary>
        /// Writes an AltaPay response as XML and returns the path. The folder comes from the
        /// ValitorTestDirectory or ValitorDirectory app setting, depending on testmode. An existing
        /// file is overwritten, and a missing directory makes StreamWriter throw.
        /// </summary>
        public string SerializeToFile(AltaPayResponse res, string dataset, string transactionID, string fileExtension, bool testmode, string ERPordernumber = null)
        {
            string folder = System.Configuration.ConfigurationManager.AppSettings["ValitorTestDirectory"];
            if (!testmode)
            {
                folder = System.Configuration.ConfigurationManager.AppSettings["ValitorDirectory"];
            }

            // Default path: dataset "abc", ID "T1" and extension "xml" give "ABC\T1.xml" under the
            // folder. The dataset is upper-cased even when a later rule replaces the path, so a
            // null dataset always throws.
            string file = Path.Combine(folder, dataset.ToUpper(), $"{transactionID}.{fileExtension}");

            if(transactionID == null)
            {
                // Without a transaction ID, the file goes under PaymentLink and is named by order
                // number with the dataset as extension, for example "PaymentLink\4711.abc".
                file = Path.Combine(folder, "PaymentLink\\", ERPordernumber + "." + dataset);
            }

            // This check comes last, so "trans" overrides both rules above and names the file by
            // order number in the dataset folder.
            if (fileExtension == "trans")
                file = Path.Combine(folder, dataset.ToUpper(), $"{ERPordernumber}.{fileExtension}");

            using (StreamWriter outputFile = new StreamWriter(file))
            {
                    XmlSerializer ser = new XmlSerializer(res.GetType());
                    // An empty prefix mapping stops XmlSerializer from adding the default xsi and
                    // xsd namespace declarations to the root element.
                    var emptyNamepsaces = new XmlSerializerNamespaces();
                    emptyNamepsaces.Add("", "");
                    ser.Serialize(outputFile, res, emptyNamepsaces);
                    outputFile.Flush();
            }

            return file;
        }

        /// <summary>
        /// Maps an AltaPayResponse onto the status. The exact-type check skips subclasses; any
        /// other response type, or null, leaves the status untouched.
        /// </summary>
        private void ProcessProviderResponse(PaymentBrokerStatus status, string systemID, string dataset, bool testmode, string ERPordernumber)
        {
            if (status.PSPResponse != null)
            {
                if (status.PSPResponse.GetType() == typeof(AltaPayResponse))
                {
                    //get the responsemessage from altapay
                    AltaPayResponse altaPayResponse = (AltaPayResponse)status.PSPResponse;

                    // Starts at -1, so a missing body or a result other than "success" or "error"
                    // still reads as failure. Success sets 0 and error sets 2, matched
                    // case-insensitively.
                    status.BrokerStatusCode = -1; //init as error
                    status.PSPErrorCode = altaPayResponse.Header.ErrorCode;
                    // Header and its ErrorMessage must be non-null, or these lines throw and
                    // nothing here catches it.
                    status.PSPErrorMessage = altaPayResponse.Header.ErrorMessage.ToString();
                    status.TransactionTimestamp = altaPayResponse.Header.Date;
                    status.OrderNumber = ERPordernumber;

                    if (altaPayResponse.Body != null)
                    {
                        // A null Result becomes "", so the ToLower calls below cannot throw.
                        status.BrokerStatusText = (altaPayResponse.Body.Result == null) ? "" : altaPayResponse.Body.Result;
       
                        if (status.BrokerStatusText.ToLower() == "success")
                        {
                            status.BrokerStatusReason = altaPayResponse.Body.Result;
                            status.BrokerStatusCode = 0;
                        }

                        if (status.BrokerStatusText.ToLower() == "error")
                        {
                            status.BrokerStatusReason = altaPayResponse.Header.ErrorMessage;
                            status.BrokerStatusCode = 2;
                        }
                    }
                    else
                    {
                        status.BrokerStatusText = "Unknown error...";
                    }

                    // For system "c5", in any letter case, the response is saved too. Passing a
                    // null transaction ID with the dataset as extension selects the PaymentLink
                    // path, unless the dataset is "trans".
                    if (systemID.ToLower() == "c5")
                    {
                        string outfile = SerializeToFile(altaPayResponse, dataset, null, dataset, testmode, ERPordernumber);
                        status.OutFile = outfile;
                    }
                }
            }
        }
    }
}
