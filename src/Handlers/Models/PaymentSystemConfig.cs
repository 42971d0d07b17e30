/*
 * Plain settings holder with no logic; the strings start null and both flags start false until a
 * caller sets them.
 */
namespace ValsaTor.Handlers.Models
{
    public class PaymentSystemConfig
    {
        public PaymentSystemConfig()
        {
        }


        public string SubPaymentSystem { get; set; }

        public string Clientstate { get; set; }
        public bool DoCapture { get; set; }
        public bool DoBCPosting { get; set; }
        public string PaymentProviderCode { get; set; }
    }
}
