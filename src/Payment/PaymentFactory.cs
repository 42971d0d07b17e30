using ValsaTor.Payment.Models;
using System.Collections.Generic;

namespace ValsaTor.Payment
{
    public class PaymentFactory
    {
        public PaymentFactory()
        {

        }

        /// <summary>
        /// Returns the payment entries to process; currently always an empty list.
        /// </summary>
        /// <returns></returns>
        public List<PaymentEntry> GetListOfPaymentEntries()
        {
            return new List<PaymentEntry>();
        }
    }
}
