/*
 * Looks up the HQ order number for a sales order number through a SQL mapping table. An optional
 * "-n" suffix on the input is used as the warehouse counter.
 */
using System;
using System.Data.SqlClient;
using System.Net.Mail;

namespace ValsaTor.Helpers
{
    public class OrderHelper
    {
        private DBFacade dbFacade;
        public OrderHelper()
        {
            dbFacade = new DBFacade(false);
        }
        public string MapOrdernumberToHQOrdernumber(string Ordernumber)
        {
            // A null or empty order number is returned unchanged without a query.
            if (string.IsNullOrEmpty(Ordernumber))
            {
                return Ordernumber;
            }
            //the expected scenario is either orderNumber = 430404-2 OR orderNumber = 430404
            var splitted = Ordernumber.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            string orderNumber = "";
            int whscounter = 1;
            // "430404-2" gives order 430404 with counter 2. "430404" and inputs with more than one
            // dash use the first part with counter 1. A non-numeric suffix throws a
            // FormatException, and an input of only dashes leaves the array empty and throws on
            // index 0.
            if (splitted.Length == 2)
            {
                orderNumber = splitted[0];
                whscounter = Convert.ToInt32(splitted[1]);
            }
            else
            {
                orderNumber = splitted[0];
                whscounter = 1;
            }

            string sql = $"  SELECT top(1)\r\n\t                         HqOrdernumber \r\n                        FROM [ValsaTor].[msgbroker].[OrderNumberMapping]\r\n                        WHERE SalesOrdernumber = '{HelperFunctions.SafeSqlString(orderNumber)}' and WhsCounter = {whscounter}\r\n                       ";
            var result = dbFacade.ExecuteScalar(sql, null, true);
            // No mapping row gives an empty string instead of null.
            if (result == null)
            {
                return "";
            }
            else
            {
                return (string)result;
            }
        }

    }
}
