/*
 * Checks whether a string is a valid EAN-13 code and returns the outcome in a ValidEAN record
 * instead of throwing. A code shorter than 13 characters gets one leading zero first, and the
 * record keeps the raw input, the padded code and a note when padding happened.
 */
using System.Text.RegularExpressions;
namespace ValsaTor.Helpers
{
    public class EanHelper
    {
        /// <summary>
        /// Validate if the incoming string is a valid EAN
        /// </summary>
        /// <param name="ean"></param>
        /// <returns></returns>
        public ValidEAN ValidateEAN(string ean)
        {
            ValidEAN result = new ValidEAN();
            result.inputEan = ean;
            try
            {
                // Only one zero is added. A 12-digit UPC-A becomes 13 digits, but an 11-digit
                // input becomes 12 and fails the pattern check. A null input throws here and ends
                // in the catch with valid false.
                if (ean.Length < 13)
                {
                    ean = "0" + ean;
                    result.converted = true;
                }
                else
                {
                    result.converted = false;
                }

                // Check if the string only contains numbers
                if (!Regex.IsMatch(ean, @"^[0-9]{13}$"))
                {
                    // This early return leaves outputEan and convertedText null, while converted
                    // keeps the value set by the padding step.
                    result.valid = false;
                    return result;
                }

                // Calculate the valid checkdigit
                int sum = 0;
                // Digits at even 0-based positions weigh 1 and those at odd positions weigh 3. For
                // 4006381333931 the first twelve digits sum to 89, so the expected check digit is
                // (10 - 9) % 10 = 1.
                for (int i = 0; i < 12; i++)
                {
                    int digit = int.Parse(ean[i].ToString());
                    sum += (i % 2 == 0) ? digit : digit * 3;
                }

                if ((10 - sum % 10) % 10 == int.Parse(ean[12].ToString()))
                {
                    if (result.converted)
                    {
                        result.convertedText = "UPC has been converted to EAN-13.";
                    }
                    else
                    {
                        result.convertedText = "";
                    }
                    result.valid = true;
                }
                else
                {
                    result.valid = false;
                }
            }
            catch
            {
                result.valid = false;
                result.convertedText = "";
            }
            // Set for both valid and invalid check digits, so outputEan holds the padded form
            // whenever padding happened.
            result.outputEan = ean;
            return result;
        }
    }

    public class ValidEAN
    {
        public string inputEan { get; set; }
        public bool converted { get; set; }
        public string outputEan { get; set; }
        public string convertedText { get; set; }
        public bool valid { get; set; }
    }
}
