/*
 * Exports customers from a SQL table to a headerless, comma-separated ISO-8859-1 file for the
 * point-of-sale system. The constructor stores the client state and company code and reads the
 * base folder from app settings. GenerateCustomerFile chooses a subfolder from the company code,
 * and then queries the numeric, non-deleted B2B, B2G and Retail customers of that client state. It
 * cleans and shortens the text fields, prefixes an identifier to the name, and rewrites the file
 * with one record per customer.
 */
using ValsaTor.Helpers;
using ValsaTor.POS.Models;
using CsvHelper;
using CsvHelper.Configuration;
using System.Data;
using System.Globalization;
using System.Text;

namespace ValsaTor.POS
{
    public class POSCustomerHandler
    {
        private DBFacade dBFacade;
        private string filepath;
        private string ClientState { get; set; }
        private string CompanyCode { get; set; }
        public POSCustomerHandler(string clientState, string companyCode)
        {
            ClientState = clientState;
            CompanyCode = companyCode;
            dBFacade = new DBFacade(false);
            // If the setting is missing, filepath is null and the Path.Combine in
            // GenerateCustomerFile throws ArgumentNullException.
            filepath = System.Configuration.ConfigurationManager.AppSettings["DdDCustomerFileFolder"];
        }

        public void GenerateCustomerFile()
        {
            // Only "dk" and "fi" get an output path; any other code returns before the query runs,
            // and no file is written.
            switch (CompanyCode)
            {
                case "dk":
                    filepath = Path.Combine(filepath, "RalreTec", "Debitor.$$$");
                    break;
                case "fi":
                    filepath = Path.Combine(filepath, "Galvodex", "Debitor.$$$");
                    break;
                default:
                    return;
            }

            List<DdDCustomer> cList = new List<DdDCustomer>();
            #region getBCdbCustomers
            // The query shortens the number to 10 characters and the text fields to 30. ISNUMERIC
            // filters out non-numeric customer numbers before they reach the parse below.
            string dbString = "SELECT LEFT([number],10) AS [number]\r\n                                 ,LEFT([name],30) AS [name]\r\n                                 ,LEFT([addressLine1],30) AS [addressLine1]\r\n                                 ,LEFT([addressLine2],30) AS [addressLine2]\r\n                                 ,LEFT([city],30) AS [city]\r\n                                 ,LEFT([postCode],30) AS [postCode]\r\n                                 ,LEFT([country],30) AS [country]\r\n                                 ,LEFT([reference],30) AS [reference]\r\n                                 ,[vatRegistrationNo]\r\n                                 ,[eanNumber]\r\n                           FROM [DatahubMaster].[masterdb].[BcCustomers] where clientState = @clientState AND userType IN ('B2B','B2G','Retail') AND ISNUMERIC(number) = 1 AND [Datahub_Deleted] = 0 ORDER BY [number]";

            List<System.Data.SqlClient.SqlParameter> parameters = new List<System.Data.SqlClient.SqlParameter>();
            parameters.Add(new System.Data.SqlClient.SqlParameter("@clientState", ClientState));
            var dt = dBFacade.GetDataTable(dbString, parameters);

            foreach (DataRow row in dt.Rows)
            {
                // Commas are removed and double quotes become spaces in every text field.
                string companyName = row["name"].ToString().Replace(",", "").Replace("\"", " ");
                switch (CompanyCode)
                {
                    case "dk":
                        {
                            string eanNumber = row["eanNumber"].ToString();
                            //if eanNumber is not empty, add it to the beginning of the company name
                            if (!string.IsNullOrEmpty(eanNumber))
                            {
                                companyName = eanNumber + " " + companyName;
                            }
                            // The prefix can push the name past 30 characters, so it is cut again.
                            // A 13-digit EAN plus a space leaves 16 characters of a 30-character
                            // name.
                            companyName = companyName.Substring(0, companyName.Length > 30 ? 30 : companyName.Length);
                            break;
                        }
                    case "fi":
                        {
                            string vatRegistrationNo = row["vatRegistrationNo"].ToString();
                            //if vatRegistrationNo is not empty, add it to the beginning of the company name
                            if (!string.IsNullOrEmpty(vatRegistrationNo))
                            {
                                companyName = vatRegistrationNo + " " + companyName;
                            }
                            companyName = companyName.Substring(0, companyName.Length > 30 ? 30 : companyName.Length);
                            break;
                        }
                }

                // ISNUMERIC also accepts values such as "12.5" or "1e5", and ten digits can exceed
                // the int range; rows that int.TryParse rejects are skipped.
                if (!int.TryParse(row["number"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int customerNumber))
                {
                    continue;
                }
                // Postcode and city are joined with a space into one field, and the column order
                // follows CsvHelper's mapping of DdDCustomer.
                cList.Add(new DdDCustomer(customerNumber, companyName, row["reference"].ToString().Replace(",", "").Replace("\"", " "),
                    row["addressLine1"].ToString().Replace(",", "").Replace("\"", " "), row["addressLine2"].ToString().Replace(",", "").Replace("\"", " "), $"{row["postCode"]} {row["city"]}".Replace(",", "").Replace("\"", " ")));
            }
            #endregion

            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            #region check filepath
            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture);

            config.HasHeaderRecord = false;
            config.Delimiter = ",";

            // Every string field is quoted, while the numeric customer number is written unquoted.
            config.ShouldQuote = (args) =>
            {
                if (args.FieldType == typeof(string))
                {
                    return true;
                }
                return false;
            };
            #endregion


            // Characters outside Latin-1 cannot be encoded and are written as replacement
            // characters.
            using (var writer = new StreamWriter(filepath, false, System.Text.Encoding.GetEncoding("ISO-8859-1")))
            using (CsvWriter w = new CsvWriter(writer, config))
            {
                w.WriteRecords(cList);
            }
        }
    }
}
