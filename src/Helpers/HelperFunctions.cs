/*
 * Static helpers that format values as strings or numbers for an exchange format and turn them
 * back. The file also has file moves with note files, ADO.NET query wrappers and string trimming
 * and escaping for SQL text. The MoveFileToFolder overloads all end in the five-argument version.
 * The two SQL methods open a closed connection and close it afterwards.
 */
using System.Data;
using System.Data.SqlClient;
namespace ValsaTor.Helpers
{
    public static class HelperFunctions
    {
        public static string GetApportTimestamp()
        {
            // Uses local time to millisecond precision, for example 2024-03-05T14:07:09.123, with
            // invariant digits.
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetApportDateFromBC(string date)
        {
            // A null date or the "01-01-0001" marker is replaced by today's date. Any other input
            // must be exactly yyyy-MM-dd, or ParseExact throws a FormatException.
            if (date == null || date == "01-01-0001")
            {
                date = DateTime.Now.ToString("yyyy-MM-dd");
            }
            DateTime dt = DateTime.ParseExact(date, "yyyy-MM-dd",System.Globalization.CultureInfo.InvariantCulture);
            return dt.ToString("yyyy-MM-dd",System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetIsoCodeFromCountryname(string countryname)
        {
            if (countryname == "France métropolitaine") { countryname = "France"; }

            // The match is a case-sensitive substring test on the English region name, and the
            // first culture in GetCultures order wins. An empty name matches every region, so it
            // returns the first region found.
            var regionInfo = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
                   .Select(x => new System.Globalization.RegionInfo(x.LCID))
                   .FirstOrDefault(region => region.EnglishName.Contains(countryname));

            if (regionInfo != null)
                return regionInfo.TwoLetterISORegionName;

            return "UNKNOWN";
        }

        public static string GetApportDoubleStringValue(double v)
        {
            // Keeps up to three decimals and drops trailing zeros, so 2.50 gives "2.5" and 1.23456
            // gives "1.235". A comma decimal separator from the current culture is replaced by a
            // dot.
            return v.ToString("0.###").Replace(",", ".");
        }

        public static string GetApportBoolValue(bool v)
        {
            if (v)
                return "1";
            return "0";
        }

        /// <summary>
        /// Only exactly 1 maps to true. Zero, negative numbers and any other value give false.
        /// </summary>
        public static bool GetBCBoolValue(int v)
        {
            if (v == 1)
                return true;

            return false;
        }

        public static int GetIntBoolValue(bool v)
        {
            if (v)
                return 1;

            return 0;
        }
        public static bool MoveFileToFolder(String file, string subfolder)
        {
            var message = "";
            return MoveFileToFolder(file, subfolder, "", "", out message);
        }

        /// <summary>
        /// The file is first renamed inside its own directory when it exists, then moved into the
        /// subfolder under the new name. A missing file skips the rename and the move returns
        /// false.
        /// </summary>
        public static bool MoveFileToFolder(String file, string subfolder, string newfilename)
        {
            var message = "";
            if (File.Exists(file))
            {
                var newfile = Path.Combine(Path.GetDirectoryName(file), newfilename);
                File.Move(file, newfile);
                file = newfile;
                message = newfile;
            }

            return MoveFileToFolder(file, subfolder, "", "", out message);
        }

        public static bool MoveFileToFolder(String file, string subfolder, string message, string stacktrace)
        {
            var newfilename = "";
            return MoveFileToFolder(file, subfolder, message, stacktrace, out newfilename);
        }
        /// <summary>
        /// A note file is written only when message is non-empty, with message on the first line
        /// and stacktrace on the second. Any exception returns false with newfilename set to an
        /// empty string.
        /// </summary>
        public static bool MoveFileToFolder(String file, string subfolder, string message, string stacktrace, out string newfilename)
        {
            try
            {
                String Filename = Path.GetFileName(file);
                String Filepath = Path.GetDirectoryName(file);

                if (!Directory.Exists(Path.Combine(Filepath, subfolder)))
                    Directory.CreateDirectory(Path.Combine(Filepath, subfolder));

                newfilename = Path.Combine(Filepath, subfolder, Filename);

                if (!string.IsNullOrEmpty(message))
                    using (StreamWriter outputFile = new StreamWriter(newfilename + ".txt"))
                    {
                        outputFile.WriteLine(message);
                        outputFile.WriteLine(stacktrace);
                    }

                if (File.Exists(newfilename))
                    File.Delete(newfilename);

                File.Move(file, newfilename);
                return true;
            } catch (Exception)
            {
                newfilename = "";
                return false;
            }
        }

        /// <summary>
        /// The connection is closed after the fill even if the caller opened it. The default
        /// command timeout is 600 seconds.
        /// </summary>
        public static DataTable GetDataTable(String SQL, SqlConnection conn, int commandtimeout = 600, List<SqlParameter> parameters = null)
        {
            DataTable dt = new DataTable();

            SqlCommand cmd = new SqlCommand(SQL, conn);
            cmd.CommandTimeout = commandtimeout;

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            if (parameters != null)
                foreach (var p in parameters)
                {
                    cmd.Parameters.Add(p);
                }

            SqlDataAdapter sda = new SqlDataAdapter(cmd);

            sda.Fill(dt);

            conn.Close();
            sda.Dispose();

            return dt;
        }

        /// <summary>
        /// An error closes the connection and is thrown to the caller.
        /// </summary>
        public static int ExecuteNonQuery(String SQL, SqlConnection conn, List<SqlParameter> parameters = null)
        {
            // The timeout is fixed at 600 seconds. The result is the affected-row count that
            // ADO.NET reports.
            try
            {
                SqlCommand cmd = new SqlCommand(SQL, conn);
                cmd.CommandTimeout = 600;
                if (conn.State == ConnectionState.Closed)
                    conn.Open();

                if (parameters != null)
                    foreach (var p in parameters)
                    {
                        cmd.Parameters.Add(p);
                    }

                var updates = cmd.ExecuteNonQuery();

                // Closing here also closes a connection that the caller passed in already open.
                conn.Close();
                return updates;
            }
            catch (Exception)
            {
                conn.Close();
                throw;
            }
        }

        /// <summary>
        /// A null text is treated as empty, and a length of 0 means no limit.
        /// </summary>
        public static string CutToLength(this string text, int length)
        {
            if (text == null)
            {
                text = "";
            }

            if (length == 0)
                return text;

            if (text.Length > length)
            {
                return text.Substring(0, length - 1);
            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, so O'Brien
        /// becomes O''Brien. Null or empty input gives an empty string.
        /// </summary>
        public static string SafeSqlString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                s = "";
            }
            s = s.Replace("'", "''");
            return s;
        }
    }
}
