/*
 * Fetches Business Central sales invoices through the v2.0 API with their lines expanded, saves
 * invoice PDFs to a shared folder, and reads invoice lines from the C5 SQL database. The lookup
 * methods throw when the HTTP call fails; otherwise they return the deserialised collection, which
 * can be empty. GetPdfInvoiceFromOrdernumber builds on the order-number lookup and keeps one PDF
 * per order and invoice in a folder named after the client state. It downloads a PDF only when
 * that file is missing. The C5 query runs through HelperFunctions.GetDataTable on the connection
 * from ConnectionManager.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common;
using ValsaTor.Connections;
using ValsaTor.Helpers;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses
{
    public class InvoiceFactory : Factory
    {
	    private readonly BcConnect conn;
	    private readonly ConnectionManager connectionManager;
	    /// <summary>
	    /// Names the per-client subfolder where PDFs are saved.
	    /// </summary>
	    private string currentClientState;

        public InvoiceFactory(string clientState)
        {
	        conn = new BcConnect(clientState);
	        connectionManager = new ConnectionManager();
	        currentClientState = clientState;
        }

        private InvoiceFactory()
        {

        }

        /// <summary>
        /// A successful call with no matching invoice returns an empty value list; only a failed
        /// HTTP status throws.
        /// </summary>
        public BCSalesInvoices GetSalesInvoiceFromOrderno(string ordernumber)
        {
			var url = $"api/v2.0/companies({conn.GetCompanyGuid()})/salesInvoices?$filter=orderNumber eq '{ordernumber}'&$expand=salesInvoiceLines";
			var call = conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>());
			if (call.IsSuccessStatusCode)
			{
				return JsonConvert.DeserializeObject<BCSalesInvoices>(call.Content);
			}

			throw new Exception("SalesInvoice is not found");
        }

		/// <summary>
		/// Wraps the number lookup and throws when it matches nothing, so it never returns null. A
		/// failed call throws from the inner method.
		/// </summary>
		public BCSalesInvoice GetSalesInvoiceFromInvoicenumber(string invoicenumber)
		{
            var invoice = GetSalesInvoicesFromInvoiceNumber(invoicenumber);
            if (invoice.value.FirstOrDefault() != null) return invoice.value.FirstOrDefault();

            throw new Exception("SalesInvoice is not found");
        }

        public BCSalesInvoices GetSalesInvoicesFromInvoiceNumber(string invoicenumber)
        {
	        var url = $"api/v2.0/companies({conn.GetCompanyGuid()})/salesInvoices?$filter=number eq '{invoicenumber}'&$expand=salesInvoiceLines";
	        var call = conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>());
	        if (call.IsSuccessStatusCode)
	        {
		        return JsonConvert.DeserializeObject<BCSalesInvoices>(call.Content);
            }

            throw new Exception("SalesInvoice is not found");
        }

        /// <summary>
        /// Uses resource verbatim as the URL, so it must already be a path or link the connection
        /// accepts, with the company and any filter included.
        /// </summary>
        public BCSalesInvoices GetSalesInvoceRequestFromResourceString(string resource)
        {
	        var url = resource;
	        var call = conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>());
	        if (call.IsSuccessStatusCode)
	        {
		        return JsonConvert.DeserializeObject<BCSalesInvoices>(call.Content);
	        }

	        throw new Exception("SalesInvoice is not found");
        }

        /// <summary>
        /// Returns the PDF path for the order's first invoice. It returns null when there is no
        /// invoice, the download fails or any exception is raised, because every exception is
        /// caught below.
        /// </summary>
        public string GetPdfInvoiceFromOrdernumber(string ordernumber)
        {
	        try
	        {
		        // This throws on a failed lookup; the catch below turns that into null.
		        var invc = GetSalesInvoiceFromOrderno(ordernumber);
		        if (invc != null && invc.value.Count > 0)
		        {
			        var id = invc.value[0].id;
			        var number = invc.value[0].number;

			        // Each client state gets its own subfolder under this share, created on first
			        // use.
			        string invoicesfolder = @"\\fileserver.example\shared\IT\_WorkingDirectory\BridaRo\Prod\Invoices\";
                    var folder = Path.Combine(invoicesfolder, currentClientState);
                    if (!Directory.Exists(folder))
			        {
				        Directory.CreateDirectory(folder);
			        }

			        // File name example: order 1001 with invoice number 103045 gives
			        // 1001-103045.pdf.
			        var filename = Path.Combine(folder, ordernumber + "-" + number + ".pdf");
			        // An existing file is returned without calling the API again, so later changes
			        // to the invoice are not picked up.
			        if (File.Exists(filename))
			        {
                        return filename;
			        }


					#region if not exists, we have to make it

					var url = $"/api/v2.0/companies({conn.GetCompanyGuid()})/salesInvoices({id})/pdfDocument/pdfDocumentContent";
			        var callresult = conn.Get(url, new System.Collections.Generic.List<string[]>(), "json", new System.Collections.Generic.List<string[]>());
			        // A failed call or an empty body returns null before any file is created, so
			        // no empty PDF is left in the folder.
			        if (!callresult.IsSuccessStatusCode || callresult.ByteArrayContent == null || callresult.ByteArrayContent.Length == 0)
			        {
				        return null;
			        }

			        // FileMode.Create replaces any existing file of that name.
			        using (var sourceStream = new FileStream(filename,
				               FileMode.Create, FileAccess.Write))
			        {
				        // Writes the raw response bytes of a successful, non-empty download.
				        sourceStream.Write(callresult.ByteArrayContent, 0, callresult.ByteArrayContent.Length);
			        }

                    return filename;
                    #endregion
		        }
	        }
	        catch (Exception)
	        {
			}
	        return null;
        }

        /// <summary>
        /// Returns C5 invoice lines for one order reference and dataset, limited by the
        /// DOCUMENTDATE &gt; GETDATE() - 8 test to documents dated in the last eight days. A line
        /// whose item is a BOM type that joins to INVENBOM expands into one row per component. Each
        /// such row carries the component's item number, tariff number and country code in place of
        /// the parent's.
        /// </summary>
        public DataTable GetC5InvoiceDatatable(string ordernumber, string dataset)
		{
			// Each single quote is doubled before the value goes into the SQL string literal, so
			// AB'12 becomes AB''12. A null argument stays null and is interpolated as an empty
			// string.
			var safeOrdernumber = ordernumber?.Replace("'", "''");
			var safeDataset = dataset?.Replace("'", "''");
			// divideby counts the rows per sold document line, so a BOM line that splits into components
			// shares its price; for example, a price of 30 over 3 components gives 10 each, and a
			// zero result falls back to 10.
			return HelperFunctions.GetDataTable(
				$@"
                        WITH cte
                        AS
                        (SELECT
		                        REFERENCENUMBER
	                           ,DOCUMENTDATE
	                           ,INVOICEAMOUNT
	                           ,VATAMOUNT
	                           ,sta.CURRENCY
	                           ,sla.LINENUMBER
	                           ,COALESCE(bom.ITEMNUMBER, sla.ITEMNUMBER) AS Itemnumber

	                           ,TXT
	                           ,sla.QTY
	                           ,PRICE
	                           ,AMOUNT
	                           ,sta.NUMBER_
	                           ,kbt.ITEMTYPE
	                           ,kbt.NEGATIVEINVENTORY

	                           ,COALESCE(REPLACE(c2.INTRASTATCODE, CHAR(2), ''), REPLACE(c.INTRASTATCODE, CHAR(2), '')) AS COUNTRYOFORIGIN
	                           ,COALESCE(kbt2.TARIFFNUMBER, kbt.TARIFFNUMBER) AS TARIFFNUMBER
	                           ,COUNT(*) OVER (PARTITION BY sla.NUMBER_, sla.TRANSACTION_, sla.LINENUMBER ORDER BY sla.ITEMNUMBER) AS divideby
	                        FROM [C5_2012].[dbo].[SALESTABLEARCH] sta WITH (NOLOCK)
	                        JOIN [C5_2012].[dbo].[SALESLINEARCH] sla WITH (NOLOCK)
		                        ON sta.NUMBER_ = sla.NUMBER_
		                        AND sla.DATASET = sta.DATASET
		                        AND sta.TRANSACTION_ = sla.TRANSACTION_

	                        JOIN [C5_2012].[dbo].KITEMBASETABLE kbt WITH (NOLOCK)
		                        ON sla.ITEMNUMBER = kbt.ITEMNUMBER
		                        AND kbt.DATASET = 'dat' --and kbt.ITEMTYPE<>2 and kbt.NEGATIVEINVENTORY<>0
	                        JOIN c5_2012.dbo.COUNTRY c WITH (NOLOCK)
		                        ON kbt.COUNTRYOFORIGIN = c.COUNTRY
		                        AND c.INTRASTATCODE <> CHAR(2)
		                        AND c.DATASET = 'dat'
	                        LEFT OUTER JOIN dbo.INVENBOM bom WITH (NOLOCK)
		                        ON sla.ITEMNUMBER = bom.BOMITEMNUMBER
		                        AND kbt.ITEMTYPE = 2
		                        AND kbt.NEGATIVEINVENTORY = 0
		                        AND bom.DATASET = kbt.DATASET
	                        LEFT OUTER JOIN [C5_2012].[dbo].KITEMBASETABLE kbt2 WITH (NOLOCK)
		                        ON bom.ITEMNUMBER = kbt2.ITEMNUMBER
		                        AND kbt2.DATASET = 'dat'
	                        LEFT OUTER JOIN c5_2012.dbo.COUNTRY c2 WITH (NOLOCK)
		                        ON kbt2.COUNTRYOFORIGIN = c2.COUNTRY
		                        AND c2.INTRASTATCODE <> CHAR(2)
		                        AND c2.DATASET = 'dat'
	                        WHERE sta.REFERENCENUMBER = '{safeOrdernumber}'
	                        AND sta.DATASET = '{safeDataset}'
	                        AND sta.DOCUMENTDATE > GETDATE() - 8)
                        SELECT
	                        *
                           ,COALESCE( nullif( CONVERT(DECIMAL(18, 2), (price / divideby)),0),10) AS CalculatedPrice -- we do this to split the cost of a BOM
   
                        FROM cte
                ", connectionManager.GetC5Connection());
		}
    }
}
