/*
 * Maps a provider name, compared case-insensitively, to a new AltaPay or PayPalNVP instance built
 * with the test flag.
 */
using System;

namespace ValsaTor.Payment.PaymentServiceProviders
{
    public class PaymentProviderFactory
    {
        public static IPaymentProvider GetPaymentProvider(string providerName, bool testMode)
        {
            switch (providerName.ToLower())
            {
                case "altapay":
                    return new AltaPay(testMode);
                case "paypal":
                    return new PayPalNVP(testMode);
                default:
                    // Any other name is rejected with an exception rather than returning a null
                    // provider.
                    throw new ArgumentException($"Payment provider '{providerName}' is not supported.");
            }
        }
    }
}
