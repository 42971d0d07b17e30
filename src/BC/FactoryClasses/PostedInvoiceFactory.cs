/*
 * Reads, deletes and settles posted sales invoices through the company-scoped warehouse API,
 * sending every request on one BcConnect built from the client state. Lookups build an OData path,
 * send a GET and deserialize the JSON with Newtonsoft. The paged readers add each page to an
 * instance field and reset it only when called without a next link, so each read must start with
 * no next link, and calls on one instance must not overlap. Capturing a payment first looks up the
 * capture record, then posts to its bound action.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.BC;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace ValsaTor.BC.FactoryClasses
{
    public class PostedInvoiceFactory : Factory
    {
        /// <summary>
        /// Supplies the company GUID and sends every request; only the public constructor sets it.
        /// </summary>
        private BC.BcConnect conn;
        /// <summary>
        /// Shared by the posted-invoice page readers: each page is appended here and this same
        /// object is returned.
        /// </summary>
        private BCPostedSalesInvoices bCPostedSalesInvoices;
        private ItemMasterdataList deltaItemMasterdataList;

        public PostedInvoiceFactory(string clientState)
        {
            this.conn = new BcConnect(clientState);
        }

        /// <summary>
        /// Keeps outside code from building an instance without client state; an instance built
        /// here has no connection.
        /// </summary>
        private PostedInvoiceFactory()
        {
            
        }

        /// <summary>
        /// The "?" is appended directly, so resource must not carry its own query string. Any
        /// non-success status throws rather than returning null.
        /// </summary>
        public BCPostedSalesInvoice LookupApportPostedSalesInvoiceRequestFromResourceString(string resource)
        {
            string selectPath = resource
                + "?$expand=apiPSIWarehouseShipments,postedSalesInvoiceLines&$schemaversion=1.0";

            RestfulResponse response = this.conn.Get(selectPath,new List<string[]>(),"json",new List<string[]>());
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<BCPostedSalesInvoice>(response.Content);
            else
                throw new Exception("PostedSalesInvoice is not found");
        }
        /// <summary>
        /// Returns the first match, or null when the list is empty. Example: "SO1001" gives
        /// salesOrderNo eq 'SO1001'.
        /// </summary>
        public BCPostedSalesInvoice LookupApportPostedSalesInvoceFromOrdernumber(string ordernumber)
        {
            string selectPath = $"/api/pritelin/sales/v1.0/companies({this.conn.GetCompanyGuid()})"
                + $"/postedSalesInvoices?$filter=salesOrderNo eq '{ODataStringLiteral(ordernumber)}'";

            RestfulResponse response = this.conn.Get(selectPath, new List<string[]>(), "json", new List<string[]>());
            if (response.IsSuccessStatusCode) 
                return JsonConvert.DeserializeObject<BCPostedSalesInvoices>(response.Content).value.FirstOrDefault();
            else
                throw new Exception("PostedSalesInvoice is not found");
        }



        /// <summary>
        /// Callers pass only entryNumber; nextLink is filled in when a later page is read. Example:
        /// 500 gives the filter entryNo gt 500, with shipments and lines expanded.
        /// </summary>
        public BCPostedSalesInvoices GetAllPostedSalesInvoicesByEntryGreaterThan(int entryNumber, string nextLink = "")
        {
            // An empty nextLink marks the first page, so only then is the shared list replaced.
            if (string.IsNullOrEmpty(nextLink))
            {
                bCPostedSalesInvoices = new BCPostedSalesInvoices();
                bCPostedSalesInvoices.value = new List<BCPostedSalesInvoice>();
            }

            string path = $"/api/pritelin/sales/v1.0/companies({this.conn.GetCompanyGuid()})/postedSalesInvoices?$expand=apiPSIWarehouseShipments,postedSalesInvoiceLines&$schemaversion=1.0&$filter=entryNo gt {entryNumber}";

            // On later pages, the server's next link (after FixNextLink) replaces the built path,
            // so the paging token and filter come from the server.
            if (!string.IsNullOrEmpty(nextLink))
            {
                nextLink = StaticVariables.FixNextLink(nextLink);
                path = nextLink;
            }

            var response = this.conn.Get(path, new List<string[]>(), "json", new List<string[]>());
            var deserializedItem = JsonConvert.DeserializeObject<BCPostedSalesInvoices>(response.Content);
            bCPostedSalesInvoices.value.AddRange(deserializedItem.value);

            if (deserializedItem.odatanextLink != null)
                this.GetAllPostedSalesInvoicesByEntryLessThan(entryNumber, deserializedItem.odatanextLink);

            return this.bCPostedSalesInvoices;
        }
        /// <summary>
        /// Same paging as the greater-than reader, but it filters entryNo lt entryNumber and
        /// expands only warehouse shipments.
        /// </summary>
        public BCPostedSalesInvoices GetAllPostedSalesInvoicesByEntryLessThan(int entryNumber, string nextLink = "")
        {
            if (string.IsNullOrEmpty(nextLink))
            {
                bCPostedSalesInvoices = new BCPostedSalesInvoices();
                bCPostedSalesInvoices.value = new List<BCPostedSalesInvoice>();
            }

            string path = $"/api/pritelin/sales/v1.0/companies({this.conn.GetCompanyGuid()})/postedSalesInvoices?$expand=apiPSIWarehouseShipments&$schemaversion=1.0&$filter=entryNo lt {entryNumber}";

            if (!string.IsNullOrEmpty(nextLink))
            {
                nextLink = StaticVariables.FixNextLink(nextLink);
                path = nextLink;
            }

            var response = this.conn.Get(path, new List<string[]>(), "json", new List<string[]>());
            var deserializedItem = JsonConvert.DeserializeObject<BCPostedSalesInvoices>(response.Content);
            bCPostedSalesInvoices.value.AddRange(deserializedItem.value);

            // Each nested call appends to the same field and its return value is ignored; the
            // outer call returns that field once every page has been read.
            if (deserializedItem.odatanextLink != null)
                this.GetAllPostedSalesInvoicesByEntryLessThan(entryNumber, deserializedItem.odatanextLink);

            return this.bCPostedSalesInvoices;
        }

        /// <summary>
        /// Reads /items page by page into deltaItemMasterdataList, following odatanextLink in the
        /// same way; call with no argument so the list is reset.
        /// </summary>
        public ItemMasterdataList LookupItemCollection(string nextLink = "")
        {
            if (string.IsNullOrEmpty(nextLink))
            {
                this.deltaItemMasterdataList = new ItemMasterdataList();
                this.deltaItemMasterdataList.value = new List<ItemMasterdata>();
            }

            string selectPath = "/items";

            if (!string.IsNullOrEmpty(nextLink))
            {
                nextLink = StaticVariables.FixNextLink(nextLink);
                selectPath = nextLink;
            }            
            var response = this.conn.Get(selectPath, new List<string[]>(), "json", new List<string[]>());

            var deserializedItem = JsonConvert.DeserializeObject<ItemMasterdataList>(response.Content);
            this.deltaItemMasterdataList.value.AddRange(deserializedItem.value);

            if (deserializedItem.odatanextLink != null)
                this.LookupItemCollection(deserializedItem.odatanextLink);

            return this.deltaItemMasterdataList;
        }

        /// <summary>
        /// guid is put into the key segment unescaped, and the DELETE response is returned
        /// unchecked.
        /// </summary>
        public RestfulResponse DeletePostedSalesInvoicesByGuid(string guid)
        {
        
            string path = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/postedSalesInvoices({guid})";
            return this.conn.Delete(path, new List<string[]>(), "json", new List<string[]>());
            
        }

        /// <summary>
        /// Filters capture records on the no field. A failed request throws; an empty value list is
        /// returned as is.
        /// </summary>
        public BCCaptureInvoicePayments LookupCaptureInvoicePaymentsRequest(string invoiceno)
        {
            string selectPath = $"/api/pritelin/sales/v1.0/companies({this.conn.GetCompanyGuid()})/captureInvoicePayments"
                + $"?$filter=no eq '{ODataStringLiteral(invoiceno)}'";

            RestfulResponse response = this.conn.Get(selectPath,new List<string[]>(),"json",new List<string[]>());
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<BCCaptureInvoicePayments>(response.Content);
            else
            {
                throw new Exception("PostedSalesInvoice is not found");
            }
        }
        /// <summary>
        /// If more than one record is found, it throws. If none is found, it returns a response
        /// with only BrokerMessage set and sends nothing.
        /// </summary>
        public RestfulResponse PostCapturedInvoiceAmount(string invoiceNumber, double amount, string postedDate)
        {
            BCCaptureInvoicePayments bc = this.LookupCaptureInvoicePaymentsRequest(invoiceNumber);
            if (bc.value.Count > 1)
                throw new Exception($"Too many invoices found ({bc.value.Count}) on invoicenumber: {invoiceNumber}");

            if (bc.value.Count == 0)
                return new RestfulResponse() { BrokerMessage = "Nothing to capture... this is not a prepaid order" };

            var inv = bc.value.First();

            // capturePayment is bound to the single record and addressed by its id.
            string path = $"/api/pritelin/sales/v1.0/companies({this.conn.GetCompanyGuid()})/captureInvoicePayments({inv.id})/Microsoft.NAV.capturePayment";

            // postedDate is sent exactly as given, so the caller decides its format. Example: 12.5
            // serializes as "amountToCapture":12.5.
            var ctx = new { amountToCapture = amount, postedDateTime = postedDate };

            HttpContent content = new StringContent(JsonConvert.SerializeObject(ctx), Encoding.UTF8, "application/json");
            
            RestfulResponse response = this.conn.Post(path, new List<string[]>(), "json", content, new List<string[]>());
            return response;
        }

        /// <summary>
        /// Doubles quotes so the value fits an OData single-quoted literal, then percent-encodes it
        /// for the URL. Example: "A'B" becomes "A''B" before encoding. Null or empty input gives
        /// "", so the filter compares against ''.
        /// </summary>
        private static string ODataStringLiteral(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return Uri.EscapeDataString(value.Replace("'", "''"));
        }
    }
}
