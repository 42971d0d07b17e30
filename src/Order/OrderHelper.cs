/*
 * Static, stateless helpers that convert inbound order values into a date string, a dataset code
 * taken from a country prefix, a VAT number with a country prefix, and a cleaned item number.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using ValsaTor.Helpers;
using ValsaTor.Order.Models.Inbound.BizBrains;

namespace ValsaTor.Order
{
    public class OrderHelper
    {
        /// <summary>
        /// file is not read; the returned type is fixed.
        /// </summary>
        public static Type GetDocumentType(string file)
        {
            return typeof(SalesOrderCustomXml);
        }

        public static string GetBCdate(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Prefixes are tested in order after lower-casing, e.g. "Norway" gives NOK and "dk" falls
        /// through to DAT; a null countrycode throws NullReferenceException.
        /// </summary>
        public static string MapCountrycodeToDataset(string countrycode)
        {
            if (countrycode.ToLower().StartsWith("de"))
            {
                return "TYS";
            }
            if (countrycode.ToLower().StartsWith("se"))
            {
                return "CC2";
            }
            if (countrycode.ToLower().StartsWith("no"))
            {
                return "NOK";
            }
            if (countrycode.ToLower().StartsWith("fr"))
            {
                return "FRA";
            }
            return "DAT";
        }

      


        /// <summary>
        /// Trace for vatnumber "12345678", countrycode "dk", buyerCountry "DK": the countries match
        /// and "DK" is not inside, so the result is "DK12345678". With buyerCountry "SE" the result
        /// is "12345678" with spaces removed. A number ending in mstatax becomes empty.
        /// </summary>
        public static string FormatVATnumber(string vatnumber, string countrycode, string buyerCountry) 
        {
            if (!string.IsNullOrEmpty(vatnumber))
            {
                string mstatax = "17472437";
                if (vatnumber.EndsWith(mstatax))
                {
                    return "";
                }
            }
            if (string.IsNullOrEmpty(vatnumber)) {
                return "";
            }

            if (buyerCountry != null && countrycode != null && buyerCountry.ToLower() != countrycode.ToLower())
            {
                return vatnumber.Replace(" ", "");
            }
            if (string.IsNullOrEmpty(vatnumber))
            {
                return "";
            }
            if (vatnumber.ToUpper().Contains(countrycode.ToUpper()))
            {
                return vatnumber;
            }
            return countrycode.ToUpper() + vatnumber.ToUpper();
        }

        /// <summary>
        /// Removal is case-sensitive and happens after Trim, so "AB NA" becomes "AB " with a
        /// trailing space, and "NA#12" becomes "12".
        /// </summary>
        public static string CleanItemnumber(string itemnumber) 
        {
            if (string.IsNullOrEmpty(itemnumber)) {
                return itemnumber;
            }
            itemnumber=itemnumber.Trim();
            itemnumber = itemnumber.Replace("#", "");
            itemnumber = itemnumber.Replace("NA","");
            return itemnumber;
        }
    }
}
