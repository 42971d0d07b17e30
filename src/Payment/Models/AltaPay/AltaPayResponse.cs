using System;
using System.Xml.Serialization;

namespace ValsaTor.Payment.Models.AltaPay
{
    /// <summary>
    /// The XML reply of every merchant API call: a header with the error code and time, and a
    /// body with the result and the payments it concerns.
    /// </summary>
    [XmlRoot(ElementName = "APIResponse")]
    public class AltaPayResponse
    {
        public Header Header { get; set; }
        public Body Body { get; set; }
    }

    public class Header
    {
        public DateTime Date { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class Body
    {
        public string Result { get; set; }
        public string Url { get; set; }
        public string CaptureResult { get; set; }
        public string MerchantErrorMessage { get; set; }
        public Transactions Transactions { get; set; }
    }

    public class Transactions
    {
        [XmlElement(ElementName = "Transaction")]
        public Transaction[] Transaction { get; set; }
    }

    /// <summary>
    /// One payment; amounts are kept as the provider's text.
    /// </summary>
    public class Transaction
    {
        public string CreatedDate { get; set; }
        public string TransactionStatus { get; set; }
        public string ReservedAmount { get; set; }
        public string CapturedAmount { get; set; }
        public string RefundedAmount { get; set; }
    }
}
