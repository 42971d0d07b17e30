/*
 * Strips every single quote from text headed for SQL, and optionally shortens the result. A null
 * or empty text passes FormatSqlText unchanged, but FormatSqlTextAndCutLength then throws on null
 * at its Length check.
 */
using System;

namespace ValsaTor.Helpers
{
    public class SQLFormatHelper
    {
        public static string FormatSqlText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Quotes are removed rather than doubled, so O'Brien becomes OBrien, unlike
                // SafeSqlString.
                return text.Replace("'", "");
            }
            else
            {
                return text;
            }
        }

        public static string FormatSqlTextAndCutLength(string text, int length)
        {
            text = FormatSqlText(text);
            if (text.Length > length)
            {
                return text.Substring(0, length - 1);
            }
            else
            {
                return text;
            }
        }
    }
}
