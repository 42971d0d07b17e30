// Stand-in for CCUtilities.Helpers.PrinterHelper (company helper library): the company's label
// printers, read from the JSON file named by the app setting "PrintersFile" (an array of
// { PrinterSFNumber, Name, WarehouseFSNumber, Path }).
using System.Configuration;
using System.Data;
using Newtonsoft.Json;

namespace CCUtilities.Helpers
{
    public class Printer
    {
        public string PrinterSFNumber { get; set; }
        public string Name { get; set; }
        public string WarehouseFSNumber { get; set; }
        public string Path { get; set; }
    }

    public static class PrinterHelper
    {
        public static List<Printer> GetPrinters()
        {
            return JsonConvert.DeserializeObject<List<Printer>>(File.ReadAllText(ConfigurationManager.AppSettings["PrintersFile"]));
        }

        /// <summary>
        /// The printers whose column has the value, one row each, with the columns in the order
        /// PrinterSFNumber, Name, WarehouseFSNumber, Path.
        /// </summary>
        public static DataTable GetCCPrinters(string column, string value)
        {
            var table = new DataTable();
            foreach (var property in typeof(Printer).GetProperties())
            {
                table.Columns.Add(property.Name);
            }

            foreach (var printer in GetPrinters().Where(p => Convert.ToString(typeof(Printer).GetProperty(column).GetValue(p)) == value))
            {
                table.Rows.Add(printer.PrinterSFNumber, printer.Name, printer.WarehouseFSNumber, printer.Path);
            }

            return table;
        }
    }
}
