/*
 * Runs a batch capture: each payment entry from PaymentFactory, which as shown returns an empty
 * list, goes to PaymentBroker's six-argument CapturePayment with system ID "BatchProcessing", and
 * the returned statuses are discarded.
 */
using ValsaTor.Payment.Models;

namespace ValsaTor.Payment
{
    public class PaymentAutomations
    {
        public PaymentAutomations()
        {

        }

        public void ProcessPaymentCaptureBatch()
        {
            PaymentFactory pFactory = new PaymentFactory();
            PaymentBroker pBroker = new PaymentBroker();

            var pEntries = pFactory.GetListOfPaymentEntries();

            foreach (var pEntry in pEntries)
            {
                pBroker.CapturePayment(pEntry.PaymentProvider, pEntry.Dataset, pEntry.Value, pEntry.TransactionID, "BatchProcessing", true);
            }
        }
    }
}
