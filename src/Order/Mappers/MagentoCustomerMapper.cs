/*
 * Builds a new-customer order record from one customer header row. The constructor stores the
 * header, and DoMapping copies its columns into a BCCustomOrder that has no order lines and
 * carries the broker value "New Cust". The displayed customer name comes from GetToName, which
 * combines the person and the company. That name and the city both pass through
 * CutToLengthAndOutputMessage, which shortens over-long text. Columns are read through the DataRow
 * string indexer, so a header that lacks any of the named columns makes DoMapping throw.
 */
using System;
using ValsaTor.Order.Models;
using ValsaTor.BC.Models.Requests;

namespace ValsaTor.Order.Mappers
{
    public class MagentoCustomerMapper
    {
        private System.Data.DataRow OrderHeader { get; set; }

        public MagentoCustomerMapper(System.Data.DataRow orderHeader)
        {
            OrderHeader = orderHeader;
        }

        public BCCustomOrder DoMapping(OrderBrokerConfig config)
        {
            //formatting orderheader - customer data
            string webcode = OrderHeader["website"].ToString();
            string customerType = Convert.ToString(OrderHeader["usertype"]);
            BCCustomOrder bcOrder = new BCCustomOrder();
            string message = "";
            // Map head
            string name = OrderHeader["firstname"].ToString() + " " + OrderHeader["lastname"].ToString();
            // Square brackets are stripped before the company is compared with the name, so
            // "[Shop]" is handled as "Shop".
            string company = OrderHeader["companyname"].ToString().Replace("[", "").Replace("]", "");
            // Name always holds at least the joining space, so it is never empty here; blank first
            // and last names with no company give " ".
            string totname = GetToName(name, company);
            bcOrder.customerName1 = CutToLengthAndOutputMessage(totname, 100, "customername1", out message);
            bcOrder.externalDocumentNumber = OrderHeader["id"].ToString();
            bcOrder.sellToAddressLine1 = OrderHeader["address1"].ToString();
            bcOrder.sellToAddressLine2 = OrderHeader["address2"].ToString();
            bcOrder.sellToPostCode = OrderHeader["postcode"].ToString();
            bcOrder.sellToCity = CutToLengthAndOutputMessage(OrderHeader["city"].ToString(), 30, "sellToCity", out message);
            bcOrder.sellToCountry = OrderHeader["country"].ToString();
            bcOrder.sellToPhoneNumber = OrderHeader["phone"].ToString();
            // Only the VAT number is trimmed; the other columns are copied exactly as read.
            bcOrder.vatRegistrationNo = OrderHeader["cvrnumber"].ToString().Trim();
            bcOrder.sellToEmail = OrderHeader["email"].ToString();
            bcOrder.glnNo = Convert.ToString(OrderHeader["eannumber"]);
            bcOrder.yourReference = Convert.ToString(OrderHeader["reference"]);
            bcOrder.customerSegment = customerType;
            bcOrder.sellToContactName = name;
            bcOrder.orderBroker = "New Cust";

            return bcOrder;

        }
        /// <summary>
        /// Returns text unchanged when length is 0 or the text fits. Otherwise it writes the field
        /// and the original text into message and returns the first length - 1 characters, e.g. a
        /// 35-character city with limit 30 yields 29 characters.
        /// </summary>
        private string CutToLengthAndOutputMessage(string text, int length, string field, out string message)
        {
            message = "";
            if (length == 0) return text;
            if (text.Length > length)
            {
                message = field + " is cut. Original text was: " + text + " ";
                return text.Substring(0, length - 1);
            }
            return text;
        }

        private string GetToName(string name, string company)
        {
            // The comparison ignores case and surrounding spaces, and a company equal to the
            // person name is dropped so the name is not repeated.
            if (name.ToLower().Trim() == company.ToLower().Trim()) company = "";
            // The length check uses the untrimmed company, so "X" is cleared and " ." is cleared
            // through the trimmed "." test.
            if (company.ToLower().Trim() == "." || company.Length < 2) company = "";

            // "no name" stays only when both parts are empty; company and name together give e.g.
            // "Shop / A B".
            string totname = "no name";
            if (!string.IsNullOrEmpty(company) && string.IsNullOrEmpty(name))
            {
                totname = company;
            }
            if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(company))
            {
                totname = name;
            }
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(company))
            {
                totname = company + " / " + name;
            }

            return totname;
        }
    }
}
