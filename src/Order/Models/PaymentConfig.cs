namespace ValsaTor.Order.Models
{
    /// <summary>
    /// One row of the payment configuration table: how a web shop payment type is paid, captured
    /// and posted.
    /// </summary>
    public class PaymentConfig
    {
        public string MagentoPaymenttype { get; set; }
        public string AltapayTerminal { get; set; }
        public string WebsiteCode { get; set; }
        public string PaymentProvider { get; set; }
        public string PaymentMethod { get; set; }
        public string PaymentTermsCode { get; set; }
        public bool Capture { get; set; }
        public bool PostToWebpay { get; set; }
        public string InvoiceCode { get; set; }
        public string EcomCode { get; set; }
    }
}
