/*
 * Holds process-wide values as mutable public static fields: a base URL read through
 * VaultConnector, client state key strings, message folders from app settings, and a table mapping
 * each client state key to its BCClientstate. CatalogueBroker indexes the table to get the short
 * name used in archive paths. FixNextLink turns a paging link that starts with the base URL into a
 * path without the base and its first segment.
 */
using ValsaTor.Common.Models;

namespace ValsaTor.Common
{
    public static class StaticVariables
    {
        /// <summary>
        /// Evaluated during static initialization, so the first use of any member, even
        /// Clientstates, triggers this lookup; an exception here surfaces as
        /// TypeInitializationException.
        /// </summary>
        public static string BcBaseUrl = VaultConnector.SecretsConnector.GetSecretValue("BC-BaseUrl");
        /// <summary>
        /// These strings are the dictionary keys below. Static initializers run in text order, so
        /// they must stay above Clientstates; otherwise the keys would still be null and Add would
        /// throw.
        /// </summary>
        public static string CurrentHqClientState = "ProductionCCGroup-CCHQ";
        public static string CurrentHqClientState_test = "Test-ProdCCGroup2026-CCHQ";
        public static string CurrentFRSalesClientState = "ProductionFRSales-frsales";
        public static string CurrentNoSalesClientState = "ProductionNOSales-nosales";
        public static string CurrentDESalesClientState = "ProductionDESales-desales";
        public static string CurrentSESalesClientState = "ProductionSESales-sesales";
        public static string CurrentDKRetailClientState = "ProductionDKRetail-dkshop";
        public static string CurrentFIRetailClientState = "ProductionFIRetail-shopsales";
        public static string CurrentFISalesClientState = "ProductionFISales-fisales";
        public static string CurrentNLSalesClientState = "ProductionNLSales-nlsales";
        public static string CurrentGBSalesClientState = "ProductionGBSales-gbsales";
        public static string CurrentDKSalesClientState = "ProductionDKSales-dksales";
        public static string CurrentDKSalesClientState_test = "Test-ProdDKSales2026-dksales";
        public static string CurrentLASalesClientState_test = "Test-ProdDK2026-selbevel";
        public static string CurrentLASalesClientState = "ProductionDK-selbevel";
        public static string CurrentCVSalesClientState = "ProductionFRSales-cvsales";
        

        /// <summary>
        /// Message-broker folders, read from the app settings of the same names.
        /// </summary>
        public static string FromApportMessagesToBC = System.Configuration.ConfigurationManager.AppSettings["FromApportMessagesToBC"];
        public static string FromBCMessagesToApport = System.Configuration.ConfigurationManager.AppSettings["FromBCMessagesToApport"];

        /// <summary>
        /// Built through Add, so a repeated key would throw during type initialization; there are
        /// 15 entries. CurrentHqClientState_test has no entry, so indexing with it throws
        /// KeyNotFoundException. Test and production entries share the short names DKCC and DKLA,
        /// so each pair resolves to the same archive subfolder.
        /// </summary>
        public static Dictionary<string, BCClientstate> Clientstates = new Dictionary<string, BCClientstate>()
        {
            { CurrentDKRetailClientState, new BCClientstate { Clientstate = CurrentDKRetailClientState, ShortName = "DKSH", CompanyName = "DK Retail", IsProduction = true, IcCustomerNumber = "ICD013", CountryCode = "DKRetail", EntityNumber = 13 }},
            { CurrentDESalesClientState, new BCClientstate { Clientstate = CurrentDESalesClientState, ShortName = "DECC", CompanyName = "DE Sales", IsProduction = true, IcCustomerNumber = "ICD017", CountryCode = "DE", HasPriCat = true, EntityNumber = 17 }},
            { CurrentFIRetailClientState, new BCClientstate { Clientstate = CurrentFIRetailClientState, ShortName = "FISI", CompanyName = "FI Retail", IsProduction = true, IcCustomerNumber = "ICD020", CountryCode = "FIRetail", EntityNumber = 20 }},
            { CurrentFRSalesClientState, new BCClientstate { Clientstate = CurrentFRSalesClientState, ShortName = "FRCC", CompanyName = "FR Sales", IsProduction = true, IcCustomerNumber = "ICD021", CountryCode = "FR", EntityNumber = 21 }},
            { CurrentHqClientState, new BCClientstate { Clientstate = CurrentHqClientState, ShortName = "HQ", CompanyName = "HQ", IsProduction = true, IcCustomerNumber = "", CountryCode = "", EntityNumber = 50 }},
            { CurrentNoSalesClientState, new BCClientstate { Clientstate = CurrentNoSalesClientState, ShortName = "NOCC", CompanyName = "NO Sales", IsProduction = true, IcCustomerNumber = "ICD015", CountryCode = "NO", HasPriCat = true, EntityNumber = 15 }},
            { CurrentSESalesClientState, new BCClientstate { Clientstate = CurrentSESalesClientState, ShortName = "SECC", CompanyName = "SE Sales", IsProduction = true, IcCustomerNumber = "ICD014", CountryCode = "SE", HasPriCat = true, EntityNumber = 14 }},
            { CurrentDKSalesClientState, new BCClientstate { Clientstate = CurrentDKSalesClientState, ShortName = "DKCC", CompanyName = "DK Sales", IsProduction = true, IcCustomerNumber = "ICD012", CountryCode = "DK", HasPriCat = true, EntityNumber = 12 }},
            { CurrentGBSalesClientState, new BCClientstate { Clientstate = CurrentGBSalesClientState, ShortName = "GBCC", CompanyName = "GB Sales", IsProduction = true, IcCustomerNumber = "ICD018", CountryCode = "UK", EntityNumber = 18 }},
            { CurrentFISalesClientState, new BCClientstate { Clientstate = CurrentFISalesClientState, ShortName = "FICC", CompanyName = "FI Sales", IsProduction = true, IcCustomerNumber = "ICD019", CountryCode = "FI", EntityNumber = 19 }},
            { CurrentNLSalesClientState, new BCClientstate { Clientstate = CurrentNLSalesClientState, ShortName = "NLCC", CompanyName = "NL Sales", IsProduction = true, IcCustomerNumber = "ICD016", CountryCode = "NL", EntityNumber = 16 }},
            { CurrentCVSalesClientState, new BCClientstate { Clientstate = CurrentCVSalesClientState, ShortName = "FRCV", CompanyName = "FR CV", IsProduction = true, IcCustomerNumber = "ICD022", CountryCode = "", EntityNumber = 22 }},
            { CurrentDKSalesClientState_test, new BCClientstate { Clientstate = CurrentDKSalesClientState_test, ShortName = "DKCC", CompanyName = "DK Sales", IsProduction = false, IcCustomerNumber = "ICD012", CountryCode = "DK", HasPriCat = true, EntityNumber = 12 }},
            { CurrentLASalesClientState_test, new BCClientstate { Clientstate = CurrentLASalesClientState_test, ShortName = "DKLA", CompanyName = "LA Sales", IsProduction = false, IcCustomerNumber = "ICD023", CountryCode = "DK", HasPriCat = true, EntityNumber = 12 }},
            { CurrentLASalesClientState, new BCClientstate { Clientstate = CurrentLASalesClientState, ShortName = "DKLA", CompanyName = "LA Sales", IsProduction = true, IcCustomerNumber = "ICD023", CountryCode = "DK", HasPriCat = true, EntityNumber = 12 }},
        };


        /// <summary>
        /// Example: for BcBaseUrl + "cs/items?page=2", the remainder is "cs/items?page=2", the
        /// first slash is at index 2, and "items?page=2" is returned. A remainder starting with a
        /// slash (index 0) or holding none is returned without that cut. Links not starting with
        /// BcBaseUrl come back unchanged, as do null and empty ones.
        /// </summary>
        public static string FixNextLink(string nextLink)
        {
            if (string.IsNullOrEmpty(nextLink))
            {
                return nextLink;
            }
            if (nextLink.StartsWith(BcBaseUrl))
            {
                var cleanedLink = nextLink.Substring(BcBaseUrl.Length);
                //remove the clientstate with a single slash 
                var slashIndex = cleanedLink.IndexOf('/');
                if (slashIndex > 0)
                {
                    cleanedLink = cleanedLink.Substring(slashIndex + 1);
                }
                
                return cleanedLink;
            }
            return nextLink;
        }
    }
}
