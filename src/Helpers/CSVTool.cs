/*
 * Runs a SQL query, buffers its full result in a DataTable, then writes it as a delimited text
 * file with a header row of column names followed by one record per result row. Short string codes
 * choose the delimiter and the quoting mode, and every value is written as its ToString text.
 */
using System.IO;
using System.Data;
using CsvHelper.Configuration;
using System.Globalization;
using System.Data.SqlClient;
using CsvHelper;
namespace ValsaTor.Helpers
{
    class CSVTool
    {
        /// <summary>
        /// The connection must arrive closed because Open is called here, and the method leaves it
        /// open afterwards.
        /// </summary>
        public static void ViewToCsv(SqlConnection conn, string sql, string path, string delimiter = "comma", string quotation = "y")
        {
            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand(sql, conn);
            // The timeout is in seconds, so the query may run for up to ten minutes.
            cmd.CommandTimeout = 600;

            conn.Open();
            dt.Load(cmd.ExecuteReader());

            CsvHelper.Configuration.CsvConfiguration csvconfig = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture);
            // Any other code leaves the configuration's default delimiter in place.
            switch (delimiter)
            {
                case "semicolon":
                    csvconfig.Delimiter = ";";
                    break;
                case "comma":
                    csvconfig.Delimiter = ",";
                    break;
                case "tabulator":
                    csvconfig.Delimiter = "\t";
                    break;
                case "none":
                    csvconfig.Delimiter = "";
                    break;
            }



            // Any existing file at the path is overwritten.
            using (var writer = new StreamWriter(path))
            using (var csv = new CsvWriter(writer, csvconfig))
            {
                foreach (DataColumn cl in dt.Columns)
                {
                    // "y" forces quotes, "n" suppresses them, and "?" lets CsvHelper quote only
                    // where needed. Any other code writes no fields, so each record comes out
                    // empty.
                    switch (quotation)
                    {
                        case "y":
                            csv.WriteField(cl.ColumnName, true);
                            break;
                        case "n":
                            csv.WriteField(cl.ColumnName, false);
                            break;
                        case "?":
                            csv.WriteField(cl.ColumnName);
                            break;
                    }

                }
                csv.NextRecord();
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (DataColumn column in dt.Columns)
                    {
                        switch (quotation)
                        {
                            case "y":
                                // DBNull values become empty text here.
                                csv.WriteField(dr[column].ToString(), true);
                                break;
                            case "n":
                                csv.WriteField(dr[column].ToString(), false);
                                break;
                            case "?":
                                csv.WriteField(dr[column].ToString());
                                break;
                        }
                    }
                    csv.NextRecord();
                }
            }
        }
    }
}
