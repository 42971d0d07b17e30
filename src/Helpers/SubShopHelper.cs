/*
 * Builds an order from a semicolon-separated file. The first row supplies the customer, delivery
 * and contact fields, and each row supplies one order line from its item and quantity columns. The
 * country name is turned into a two-letter ISO code, which may be "UNKNOWN".
 */
using ValsaTor.Order.Models.Inboound;
using Newtonsoft.Json;

namespace ValsaTor.Helpers
{
    public class SubShopHelper
    {
        public static SubShopOrder CreateOrder(string file)
        {
            SubShopOrder order = new SubShopOrder();

            using (StreamReader reader = new StreamReader(file))
            {
                var orderfile = new List<string[]>();
                while (!reader.EndOfStream)
                {
                    // A plain split is used without quote handling, so a semicolon inside a value
                    // shifts all later columns.
                    string[] rows = reader.ReadLine().Split(';');
                    orderfile.Add(rows);
                }

                // An empty file throws here. The first row needs at least 17 columns, because
                // mobile and email come from columns 15 and 16.
                order.CustomerNumber = orderfile[0][0];
                order.YourOrderNo = orderfile[0][1];
                order.OrderDate = orderfile[0][2];
                order.YourRef = orderfile[0][3];
                order.OrderRemark = orderfile[0][4];
                order.DeliveryName = orderfile[0][5];
                order.Address1 = orderfile[0][6];
                order.Address2 = orderfile[0][7];
                order.Zip = orderfile[0][8];
                order.City = orderfile[0][9];
                order.Country = HelperFunctions.GetIsoCodeFromCountryname(orderfile[0][10]);
                order.Att = orderfile[0][11];
                order.DeliveryRemark = orderfile[0][12];
                order.mobile = orderfile[0][15];
                order.email = orderfile[0][16];

                // The first row is also a header row, and it yields an order line too. Every row
                // needs at least 15 columns, and a non-integer quantity throws a FormatException.
                foreach (string[] rows in orderfile)
                {
                    var line = new SubShopOrderLine();
                    line.itemnumber = rows[13];
                    line.quantity = Convert.ToInt32(rows[14]);
                    order.OrderLines.Add(line);
                }
            }
            return order;
        }
    }
}
