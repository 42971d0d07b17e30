namespace ValsaTor.Payment.Models
{
    /// <summary>
    /// One reservation waiting to be captured by the batch capture.
    /// </summary>
    public class PaymentEntry
    {
        public string PaymentProvider { get; set; }
        public string Dataset { get; set; }
        public double Value { get; set; }
        public string TransactionID { get; set; }
    }
}
