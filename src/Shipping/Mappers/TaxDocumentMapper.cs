/*
 * Turns an incoming sales invoice into an outgoing shipment Invoice. The source can be an XML
 * invoice file, a BCSalesInvoice object or a DataTable of invoice rows. Each public constructor
 * fills only the source field that one mapping method reads: DoMapping needs the file constructor,
 * DoMapping2 the BCSalesInvoice one and DoMapping3 the DataTable one. Each mapping sets fixed
 * header values and party blocks, then walks the source lines. For each kept line it builds one
 * product with one variant and adds quantity times price, and the line's tax, to the totals that
 * replace the header amounts. Weights come from the ApportDimensions table through GetApportValue,
 * and DoMapping2 first splits bill-of-material parents into their components.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using ValsaTor.Shipping.Models.LTS;
using System.Globalization;
using ValsaTor.Helpers;
using ValsaTor.Shipping.Models.Apport;
using ValsaTor.BC.Models.Responses;

namespace ValsaTor.Shipping.Mappers
{
    public class TaxDocumentMapper
    {
        public string Transporter { get; set; }
        /// <summary>
        /// Deserialized XML invoice read by GetOrderID and DoMapping. It is set only by the
        /// file-path constructor and stays null otherwise.
        /// </summary>
        public Models.Invoice.Invoice InDocument;
        /// <summary>
        /// Business invoice read and rewritten by DoMapping2. Its line list is replaced with the
        /// exploded list before mapping.
        /// </summary>
        public BCSalesInvoice InDocument2;

        /// <summary>
        /// Item master data that DoMapping2 searches by itemNo for the tariff number and country of
        /// origin.
        /// </summary>
        public BcPimItems bcPimItems;
        

        public object OutDocument;
        /// <summary>
        /// Row source for DoMapping3. The first row also supplies the header fields.
        /// </summary>
        public DataTable invoiceDatatable { get; set; }
        /// <summary>
        /// Maps a trimmed item number to an ApportItem whose ApportWeight string GetApportValue
        /// reads.
        /// </summary>
        Hashtable ApportDimensions;
        /// <summary>
        /// Database access used only by GetCurrentNOICCprice.
        /// </summary>
        private DBFacade dBFacade;
        /// <summary>
        /// Bill-of-material rows keyed by parentItemNo. Only the BCSalesInvoice constructor sets
        /// them, and ExplodeBomItemsonInvoiceLines needs them whenever the line list is not empty.
        /// </summary>
        private BcBomItems bcBomItems;
   

        private TaxDocumentMapper() {
            dBFacade= new DBFacade(false);
        }
        /// <summary>
        /// indoc is a file path. The file is read as ISO-8859-1 and deserialized at once, so a
        /// missing file or invalid XML fails here rather than in DoMapping.
        /// </summary>
        public TaxDocumentMapper(string indoc, Hashtable apportDimensions, string transporter)
        {
            this.dBFacade = new DBFacade(false);
            this.ApportDimensions = apportDimensions;
            Transporter = transporter;
            using (StreamReader sr = new StreamReader(indoc, Encoding.GetEncoding("iso-8859-1")))
            {
                
                XmlSerializer xsInv = new XmlSerializer(typeof(Models.Invoice.Invoice));
                this.InDocument = (Models.Invoice.Invoice)xsInv.Deserialize(sr);
            }



        }

        public TaxDocumentMapper(DataTable dt, Hashtable apportDimensions,BcPimItems pimItems,string transporter)
        {

            ApportDimensions = apportDimensions;
            Transporter = transporter;
            invoiceDatatable = dt;
            bcPimItems = pimItems;
            dBFacade = new DBFacade(false);
        }
        public TaxDocumentMapper(BCSalesInvoice indoc, Hashtable apportDimensions, BcPimItems pimItems, string transporter,BcBomItems bcbomitems)
        {
            
            ApportDimensions = apportDimensions;
            InDocument2 = indoc;
            bcPimItems = pimItems;
            Transporter = transporter;
            dBFacade= new DBFacade(false);
            bcBomItems=bcbomitems;
        }

        
            
        /// <summary>
        /// Returns the sales order ID with an "L" prefix, the same prefix DoMapping adds to item
        /// numbers for weight lookups. Without an XML document it returns an empty string.
        /// </summary>
        public string GetOrderID()
        {
            if (InDocument != null)
            {
                 return  "L" + InDocument.OrderReference.SalesOrderID;
            }
            return "";
        }

        /// <summary>
        /// Maps the XML invoice. Issue date serves as invoice, payment and departure date, and the
        /// party blocks are fixed values.
        /// </summary>
        public Invoice DoMapping()
        {
            Invoice outdoc = new Invoice();
            
            outdoc.InvoiceType = "SHIPMENT";
            outdoc.MakeExport = "N";
            outdoc.AutoSendExport = "N";
            outdoc.AutoSendAtd = "N";
            outdoc.InvoiceId = this.InDocument.ID.Value;
            outdoc.InvoiceNumber = this.InDocument.ID.Value;
            outdoc.InvoiceDate = this.InDocument.IssueDate.ToString("yyyy-MM-dd");
            outdoc.PaymentDate = this.InDocument.IssueDate.ToString("yyyy-MM-dd");
            // "0.##" prints at most two decimals in the current culture, and the Replace turns a
            // comma decimal separator into a dot. For example, 12.5 printed as "12,5" becomes
            // "12.5". Both amounts set here are overwritten by the line sums at the end of this
            // method.
            outdoc.InvoiceAmount = this.InDocument.LegalMonetaryTotal.LineExtensionAmount.Value.ToString("0.##").Replace(",", ".");
            outdoc.VATAmount = this.InDocument.LegalMonetaryTotal.TaxExclusiveAmount.Value.ToString("0.##").Replace(",", ".");
            outdoc.InvoiceCurrency = this.InDocument.LegalMonetaryTotal.TaxExclusiveAmount.currencyID;

            outdoc.DeliveryTerm = "EXW";
            outdoc.FreightAmount = "0";
            outdoc.ETD = this.InDocument.IssueDate.ToString("yyyy-MM-dd");
            outdoc.BillTo =  new BillTo()
            {
                Id = "4700000001",
                Name = "Example Toy Shop",
                Address = "Sample Street 1",
                ZipCode = "0001",
                InternationalCode = "NO",
                TaxNumber = "000000001 ",
                ZipPlace = "Sampletown"
            };

            outdoc.Consignor = new Consignor()
            {
                Id = "2",
                Name = "Example Play Supplier",
                Address = "Sample Road 2",
                ZipCode = "1000",
                InternationalCode = "DK",
                TaxNumber = "DK00000002",
                ZipPlace = "Sampleby"
            };
            outdoc.ShipTo = new ShipTo()
            {
                Id = "4700000001",
                Name = "Example Toy Shop",
                Address = "Sample Street 1",
                ZipCode = "0001",
                InternationalCode = "NO",
                TaxNumber = "000000001 ",
                ZipPlace = "Sampletown"
            };
            outdoc.InvoiceLines = new InvoiceLines();
            outdoc.InvoiceLines.InvoiceLine = new List<InvoiceLine>();

            double totalamountexcl = 0;
            double totataamountTax = 0;
            // Lines with item ID 1655 or 1647 produce no invoice line and only set FreightAmount;
            // if several occur, the last one wins. Every other line becomes one product with a
            // single variant.
            foreach (var l in this.InDocument.InvoiceLine)
            {

                var outline = new InvoiceLine();

                outline.InvoiceLineId = outdoc.InvoiceId + "-" + l.ID.Value;
                outline.Colli = "0";
                outline.SharedCost = "N"; //DEFAULT

                // Item 99-991 is still added as a normal product line, but marked as shared cost.
                if (l.Item.SellersItemIdentification.ID.Value == "99-991")
                {
                    outline.SharedCost = "Y";
                }
                if (l.Item.SellersItemIdentification.ID.Value == "1655" || l.Item.SellersItemIdentification.ID.Value == "1647")
                {
                    //freightamount
                    outdoc.FreightAmount = l.Price.PriceAmount.Value.ToString("0.##").Replace(",", ".");

                }
                else
                {
                    outline.Products = new Products();
               
                    var p = new Product();
                
                    outline.Products.Product = p;
                    p.ProductId = l.Item.SellersItemIdentification.ID.Value;
                    p.ProductSKU = p.ProductId;
                    p.ProductName = l.Item.Name;

                    p.ProductNumber = p.ProductId;
                    p.ProductDescription = p.ProductName;
                    p.ProductSalesPrice = l.Price.PriceAmount.Value.ToString("0.##").Replace(",", ".");
                    // A price that prints as "0" falls back to InvoiceLineCost. This includes
                    // values that round to zero at two decimals, such as 0.004.
                    if (p.ProductSalesPrice == "0")
                    {
                        p.ProductSalesPrice = l.InvoiceLineCost.ToString("0.##").Replace(",", ".");
                    } 

                    p.Variants = new Variants();
                    p.Variants.Variant = new List<Variant>();
                    Variant pv = new Variant();
                    pv.VariantId = p.ProductId;
                    pv.VariantSKU = p.ProductId;
                    // The quantity is printed, given a dot as separator and parsed invariantly. A
                    // culture that prints 2.5 as "2,5" therefore still yields 2.5.
                    pv.VariantQty = Convert.ToDouble(l.InvoicedQuantity.Value.ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                    // Weight keys in this source carry the "L" prefix, unlike DoMapping2 and
                    // DoMapping3, which look up the bare item number.
                    pv.VariantGrossMass = GetApportValue("L" + p.ProductId, "ApportWeight");
                    pv.VariantNetMass = GetApportValue("L" + p.ProductId, "ApportWeight");
                    pv.VariantCommodityCode = l.TariffCode == string.Empty ? "" : l.TariffCode;
                    pv.CountryOfOrigin = l.CountryOfOrigin;
                    p.Variants.Variant.Add(pv);

                    // Only lines with a positive quantity and a SKU enter the output and the
                    // totals. Zero or negative quantities are dropped. Each kept line adds
                    // quantity times the already rounded price to the net total and adds its tax
                    // amount to the VAT total. For example, quantity 3 at price "19.5" adds 58.5.
                    if (pv.VariantQty > 0 && !string.IsNullOrEmpty(pv.VariantSKU))
                    {
                        outdoc.InvoiceLines.InvoiceLine.Add(outline);
                        double a1 = Convert.ToDouble(p.ProductSalesPrice.Replace(",", "."), CultureInfo.InvariantCulture);
                        double a2 = Convert.ToDouble(l.TaxTotal.TaxSubtotal.TaxAmount.Value.ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        var lineamount = pv.VariantQty * a1;
                        totalamountexcl += lineamount;
                        totataamountTax += a2;
                    }
                }
            }
            outdoc.TotalGrossWeight = "";
            outdoc.TotalNetWeight = "";
            // Header amounts are replaced by the sums over kept lines, so dropped and freight
            // lines never count toward them.
            outdoc.InvoiceAmount = totalamountexcl.ToString("0.##").Replace(",", ".");
            outdoc.VATAmount = totataamountTax.ToString("0.##").Replace(",", ".");



            return outdoc;
        }
       
        /// <summary>
        /// Maps a BCSalesInvoice. dataset picks the fixed BillTo and ShipTo blocks for "NOK", "ENG"
        /// or "DAT". Any other value leaves both unset on the new Invoice.
        /// </summary>
        public Invoice DoMapping2(string dataset)
        {
            Invoice outdoc = new Invoice();

            outdoc.InvoiceType = "SHIPMENT";
            outdoc.MakeExport = "N";
            outdoc.AutoSendExport = "N";
            outdoc.AutoSendAtd = "N";
            outdoc.InvoiceId = this.InDocument2.number;
            outdoc.InvoiceNumber = this.InDocument2.number;


            var invoiceDate = this.InDocument2.invoiceDate;
            // A missing invoice date falls back to today's local date, which is also used for the
            // payment date and ETD.
            if (string.IsNullOrEmpty(this.InDocument2.invoiceDate))
            {
                invoiceDate = DateTime.Now.ToString("yyyy-MM-dd");
            }
            outdoc.InvoiceDate = invoiceDate;
            
            outdoc.PaymentDate = invoiceDate;
            outdoc.ETD = invoiceDate;

            // These header totals are overwritten by the line sums at the end of the method.
            outdoc.InvoiceAmount = this.InDocument2.totalAmountIncludingTax.ToString("0.##").Replace(",", ".");
            outdoc.VATAmount = this.InDocument2.totalTaxAmount.ToString("0.##").Replace(",", ".");
            outdoc.InvoiceCurrency = this.InDocument2.currencyCode; 

            outdoc.DeliveryTerm = "EXW";
            outdoc.FreightAmount = "0";
            if (dataset == "NOK")
            {
                outdoc.BillTo = new BillTo()
                {
                    Id = "4700000002",
                    Name = "Example Crafts Norway",
                    Address = "Sample Gate 3",
                    ZipCode = "0003",
                    InternationalCode = "NO",
                    TaxNumber = " ",
                    ZipPlace = "Samplevik"
                };
            }
            if (dataset == "ENG")
            {
                outdoc.BillTo = new BillTo()
                {
                    Id = "440000000001",

                    Name = "Example Crafts Britain",
                    Address = "Unit 1 Sample Park",
                    ZipCode = "AB1 2CD",
                    InternationalCode = "GB",
                    TaxNumber = " ",
                    ZipPlace = "Sampleton"
                };
            }
            if (dataset == "DAT")
            {
                outdoc.BillTo = new BillTo()
                {
                    Id = "1",

                    Name = "Example Crafts Denmark",
                    Address = "Sample Vej 5",
                    ZipCode = "2000",
                    InternationalCode = "DK",
                    TaxNumber = "DK00000001",
                    ZipPlace = "Samplestrup"
                };
            }
            outdoc.Consignor = new Consignor()
            {
                Id = "1",
                Name = "Example Crafts Denmark",
                Address = "Sample Vej 5",
                ZipCode = "2000",
                InternationalCode = "DK",
                TaxNumber = "DK00000001",
                ZipPlace = "Samplestrup"
            };
            if (dataset == "NOK")
            {
                outdoc.ShipTo = new ShipTo()
                {
                    Id = "4700000002",
                    Name = "Example Crafts Norway",
                    Address = "Sample Gate 3",
                    ZipCode = "0003",
                    InternationalCode = "NO",
                    TaxNumber = " ",
                    ZipPlace = "Samplevik"
                };
            }
            if (dataset == "ENG")
            {
                outdoc.ShipTo = new ShipTo()
                {
                    Id = "440000000001",

                    Name = "Example Crafts Britain",
                    Address = "Unit 1 Sample Park",
                    ZipCode = "AB1 2CD",
                    InternationalCode = "GB",
                    TaxNumber = " ",
                    ZipPlace = "Sampleton"
                };
            }
            // For "DAT" the ship-to party is copied from the invoice's bill-to fields instead of
            // fixed values, with an empty tax number.
            if (dataset == "DAT")
            {
                outdoc.ShipTo = new ShipTo()
                {
                    Id = this.InDocument2.billToCustomerNumber,
                    Name = this.InDocument2.billToName,
                    Address = this.InDocument2.billToAddressLine1,
                    ZipCode = this.InDocument2.billToPostCode,
                    InternationalCode = this.InDocument2.billToCountry,
                    TaxNumber = "",
                    ZipPlace =this.InDocument2.billToCity

                };
            }
            outdoc.InvoiceLines = new InvoiceLines();
            outdoc.InvoiceLines.InvoiceLine = new List<InvoiceLine>();

            double totalamountexcl = 0;
            double totataamountTax = 0;
            // Bill-of-material parents are replaced by their components before the loop. Every
            // later step, including IDs and totals, therefore sees component lines.
            this.InDocument2.salesInvoiceLines = ExplodeBomItemsonInvoiceLines(this.InDocument2.salesInvoiceLines);
            // Tracks line IDs already issued so that no two output lines share an InvoiceLineId.
            var usedLineIds = new HashSet<string>();
            foreach (var l in this.InDocument2.salesInvoiceLines)
            {
                // Account and comment lines, compared case-insensitively, are skipped completely
                // and use up no line ID.
                if (l.lineType.ToLower() != "account" && l.lineType.ToLower() != "comment")
                {
                    var outline = new InvoiceLine();

                    outline.InvoiceLineId = outdoc.InvoiceId + "-" + l.sequence.ToString();
                    // Exploded component lines get no sequence of their own, so several lines can
                    // produce the same ID. The loop appends -2, -3 and so on until Add succeeds.
                    // For example, invoice 1001 with two lines at sequence 0 gives "1001-0" and
                    // then "1001-0-2".
                    for (var n = 2; !usedLineIds.Add(outline.InvoiceLineId); n++)
                    {
                        outline.InvoiceLineId = outdoc.InvoiceId + "-" + l.sequence.ToString() + "-" + n;
                    }
                    outline.Colli = "0";
                    outline.SharedCost = "N"; //DEFAULT
                    if (l.lineObjectNumber == "25310")//FRAGT 202
                    {
                        outline.SharedCost = "Y";
                    }
                    // The freight item sets FreightAmount from its unit price and adds no product
                    // line. If several occur, the last one wins.
                    if (l.lineObjectNumber == "25310")//FRAGT 202
                    {
                        //freightamount
                        outdoc.FreightAmount = l.unitPrice.ToString("0.##").Replace(",", ".");

                    }
                    else
                    {
                        outline.Products = new Products();

                        var p = new Product();

                        outline.Products.Product = p;
                        p.ProductId = l.lineObjectNumber;
                        p.ProductSKU = p.ProductId;
                        p.ProductName = l.description;

                        p.ProductNumber = p.ProductId;
                        p.ProductDescription = p.ProductName;
                        p.ProductSalesPrice = l.unitPrice.ToString("0.##").Replace(",", ".");

                        p.Variants = new Variants();
                        p.Variants.Variant = new List<Variant>();
                        Variant pv = new Variant();
                        pv.VariantId = p.ProductId;
                        pv.VariantSKU = p.ProductId;
                        pv.VariantQty = Convert.ToDouble(l.quantity.ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                        pv.VariantGrossMass = GetApportValue(p.ProductId, "ApportWeight");
                        pv.VariantNetMass =  GetApportValue(p.ProductId, "ApportWeight");
                        try
                        {
                            // When no PIM item matches, FirstOrDefault yields null and the
                            // exception is swallowed. Tariff and origin stay empty, and the
                            // defaults below then take over.
                            pv.VariantCommodityCode = bcPimItems.value.Where(x => x.itemNo == p.ProductId).FirstOrDefault().tariffNo;
                            pv.CountryOfOrigin = bcPimItems.value.Where(x => x.itemNo == p.ProductId).FirstOrDefault().countryOfOrigin;
                        }
                       catch (Exception ex)
                        {
                        }
                        // A missing tariff number sets both the default commodity code and the
                        // default origin, replacing any origin already found.
                        if (string.IsNullOrEmpty(pv.VariantCommodityCode))
                        {
                            pv.VariantCommodityCode = "95030070";
                            pv.CountryOfOrigin = "CN";
                        }
                        // This covers an empty weight. GetApportValue itself already substitutes
                        // its own fallback before returning.
                        if (string.IsNullOrEmpty(pv.VariantGrossMass))
                        {
                            pv.VariantGrossMass = "0.500";
                            pv.VariantNetMass = "0.500";
                        }
                        p.Variants.Variant.Add(pv);

                        // Same filter and totals as in DoMapping: quantity times rounded unit
                        // price goes to the net sum, and the line's totalTaxAmount goes to the VAT
                        // sum.
                        if (pv.VariantQty > 0 && !string.IsNullOrEmpty(pv.VariantSKU))
                        {
                            outdoc.InvoiceLines.InvoiceLine.Add(outline);
                            double a1 = Convert.ToDouble(p.ProductSalesPrice.Replace(",", "."), CultureInfo.InvariantCulture);
                            double a2 = Convert.ToDouble(l.totalTaxAmount.ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                            var lineamount = pv.VariantQty * a1;
                            totalamountexcl += lineamount;
                            totataamountTax += a2;
                        }
                    }
                }
            }
            outdoc.TotalGrossWeight = "";
            outdoc.TotalNetWeight = "";
            outdoc.InvoiceAmount = totalamountexcl.ToString("0.##").Replace(",", ".");
            outdoc.VATAmount = totataamountTax.ToString("0.##").Replace(",", ".");
          


            return outdoc;
        }

        /// <summary>
        /// Replaces each line whose item is a BOM parent with one line per component and passes
        /// other lines through unchanged. An empty list is returned as it is.
        /// </summary>
        private List<SalesInvoiceLine> ExplodeBomItemsonInvoiceLines(List<SalesInvoiceLine> invoiceLines)
        {
            var cleanedInvoicelines= new List<SalesInvoiceLine>();
            if (invoiceLines.Count == 0)
            {
                return invoiceLines;
            }
            foreach (var line in invoiceLines)
            {
                var invoioceItemnumber = line.lineObjectNumber.ToString();
                // Components are found by exact match of parentItemNo against the line's item
                // number.
                var bomLines = bcBomItems.value.Where(x => x.parentItemNo == invoioceItemnumber).ToList();
         
                if(bomLines.Count==0)
                {
                    cleanedInvoicelines.Add(line);
                    continue;
                }
                if (bomLines.Count > 0)
                {
                    var bomCount = bomLines.Count;
                    foreach (var bomLine in bomLines)
                    {
                        var invLine = new SalesInvoiceLine();
                        invLine.lineObjectNumber = bomLine.no;
                        invLine.description = bomLine.description;
                        // Each component carries an equal share of the parent's line total,
                        // whatever its quantityPer. The unit price is that share divided by the
                        // component quantity, rounded to two decimals. For example, a parent line
                        // of quantity 2 at 30 with three components of quantityPer 1 gives each
                        // component quantity 2 and unit price round((60 / 3) / 2) = 10. Because of
                        // the rounding, the components can sum to a few cents off the parent.
                        invLine.quantity = bomLine.quantityPer * line.quantity;
                        invLine.unitPrice = Math.Round((line.unitPrice * line.quantity / bomCount) / invLine.quantity,2);
                        // The component inherits the parent's line type, so the account and
                        // comment filter in DoMapping2 treats it the same way.
                        invLine.lineType = line.lineType;
                        // Tax is split evenly across components, without rounding.
                        invLine.totalTaxAmount = line.totalTaxAmount / bomCount;
                        cleanedInvoicelines.Add(invLine);
                    }
                }
            }
            return cleanedInvoicelines;
        }
               /// <summary>
               /// Looks up a unit price by item number in the noicc2 table, doubling apostrophes in
               /// the number before it goes into the query text. Returns -1 unless exactly one row
               /// comes back.
               /// </summary>
               private double GetCurrentNOICCprice(string itemnumber)
        {
            string query = $@"SELECT TOP (1) Itemnumber,[unitprice]  FROM [ValsaTor].[dbo].[noicc2] WHERE Itemnumber='{itemnumber?.Replace("'", "''")}'";
            var dt = this.dBFacade.GetDataTable(query);
            if (dt.Rows.Count == 1)
                return Convert.ToDouble(dt.Rows[0]["unitprice"]);
            return -1;

        }
        /// <summary>
        /// Maps rows from invoiceDatatable, where every row is a line and the first row also
        /// supplies the header. Throws when no table was given. An empty table fails at Rows[0].
        /// </summary>
        public Invoice DoMapping3(string dataset)
        {
            if (invoiceDatatable == null)
            {
                throw new Exception("No datatable was initilized");
            }

            var headerRow = this.invoiceDatatable.Rows[0];

            Invoice outdoc = new Invoice();

            outdoc.InvoiceType = "SHIPMENT";
            outdoc.MakeExport = "N";
            outdoc.AutoSendExport = "N";
            outdoc.AutoSendAtd = "N";
            // Header amounts from the first row are overwritten by the line sums at the end of the
            // method.
            outdoc.InvoiceId = Convert.ToString(headerRow["REFERENCENUMBER"]);
            outdoc.InvoiceNumber = Convert.ToString(headerRow["REFERENCENUMBER"]);
            outdoc.InvoiceDate = Convert.ToDateTime(headerRow["DOCUMENTDATE"]).ToString("yyyy-MM-dd");
            outdoc.PaymentDate = Convert.ToDateTime(headerRow["DOCUMENTDATE"]).ToString("yyyy-MM-dd");
            outdoc.InvoiceAmount = Convert.ToDouble(headerRow["INVOICEAMOUNT"]).ToString("0.##").Replace(",", ".");
            outdoc.VATAmount = Convert.ToDouble(headerRow["VATAMOUNT"]).ToString("0.##").Replace(",",".");
            outdoc.InvoiceCurrency = Convert.ToString(headerRow["CURRENCY"]);

            outdoc.DeliveryTerm = "EXW";
            outdoc.FreightAmount = "0";
            outdoc.ETD = outdoc.InvoiceDate;
            // dataset selects the fixed parties only for "NOK" and "ENG". Here they also carry an
            // Eori value, and any other dataset leaves BillTo and ShipTo unset.
            if (dataset == "NOK")
            {
                outdoc.BillTo = new BillTo()
                {
                    Id = "4700000002",
                    Name = "Example Crafts Norway",
                    Address = "Sample Gate 3",
                    ZipCode = "0003",
                    InternationalCode = "NO",
                    TaxNumber = " ",
                    ZipPlace = "Samplevik",
                    Eori = ""
                };
            }
            if (dataset == "ENG")
            {
                outdoc.BillTo = new BillTo()
                {
                    Id = "440000000001",

                    Name = "Example Crafts GB",
                    Address = "4 Sample Court, Sampleton AB1 3EF",
                    ZipCode = "AB1 3EF",
                    InternationalCode = "GB",
                    TaxNumber = " ",
                    ZipPlace = "Sampleton",
                    Eori = "GB000000000000"
                };
            }
            outdoc.Consignor = new Consignor()
            {
                Id = "1",
                Name = "Example Crafts Denmark",
                Address = "Sample Vej 5",
                ZipCode = "2000",
                InternationalCode = "DK",
                TaxNumber = "DK00000001",
                ZipPlace = "Samplestrup"
            };
            if (dataset == "NOK")
            {
                outdoc.ShipTo = new ShipTo()
                {
                    Id = "4700000002",
                    Name = "Example Crafts Norway",
                    Address = "Sample Gate 3",
                    ZipCode = "0003",
                    InternationalCode = "NO",
                    TaxNumber = " ",
                    ZipPlace = "Samplevik",
                    Eori = ""
                };
            }
            if (dataset == "ENG")
            {
                outdoc.ShipTo = new ShipTo()
                {
                    Id = "440000000001",

                    Name = "Example Crafts GB",
                    Address = "4 Sample Court, Sampleton AB1 3EF",
                    ZipCode = "AB1 3EF",
                    InternationalCode = "GB",
                    TaxNumber = " ",
                    ZipPlace = "Sampleton",
                    Eori = "GB000000000000"
                };
            }
            outdoc.InvoiceLines = new InvoiceLines();
            outdoc.InvoiceLines.InvoiceLine = new List<InvoiceLine>();

            double totalamountexcl = 0;
            double totataamountTax = 0;
            // Unlike the other mappings, there is no freight or shared-cost handling. Every row
            // becomes a product line, subject only to the quantity and SKU filter.
            foreach (DataRow l in this.invoiceDatatable.Rows)
            {

                var outline = new InvoiceLine();

                // The line number is converted to an integer, so a value such as "07" gives "-7"
                // in the ID.
                outline.InvoiceLineId = outdoc.InvoiceId + "-" + Convert.ToInt32(l["LINENUMBER"]);
                outline.Colli = "0";
                outline.SharedCost = "N"; //DEFAULT

                outline.Products = new Products();

                var p = new Product();

                outline.Products.Product = p;
                p.ProductId = Convert.ToString(l["ITEMNUMBER"]);
                p.ProductSKU = p.ProductId;
                p.ProductName = Convert.ToString(l["TXT"]);

                p.ProductNumber = p.ProductId;
                p.ProductDescription = p.ProductName;
                // Uses the table's calculated price, rounded to two decimals and printed with a
                // dot, both in the line and in the totals.
                p.ProductSalesPrice = Convert.ToDouble(l["CalculatedPrice"]).ToString("0.##").Replace(",", ".");

                p.Variants = new Variants();
                p.Variants.Variant = new List<Variant>();
                Variant pv = new Variant();
                pv.VariantId = p.ProductId;
                pv.VariantSKU = p.ProductId;
                pv.VariantQty = Convert.ToDouble(l["QTY"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                pv.VariantGrossMass = GetApportValue(p.ProductId,"ApportWeight");
                pv.VariantNetMass = GetApportValue(p.ProductId, "ApportWeight");
                pv.VariantCommodityCode = Convert.ToString(l["TARIFFNUMBER"]);
                pv.CountryOfOrigin = Convert.ToString(l["COUNTRYOFORIGIN"]); ;
                // An empty tariff number also resets both masses to 0.000, unlike DoMapping2,
                // which keeps the looked-up weight.
                if (string.IsNullOrEmpty(pv.VariantCommodityCode))
                {
                    pv.VariantGrossMass = "0.000";
                    pv.VariantNetMass = "0.000";
                    pv.VariantCommodityCode = "95030070";
                    pv.CountryOfOrigin = "CN";
                }
                p.Variants.Variant.Add(pv);

                if (pv.VariantQty > 0 && !string.IsNullOrEmpty(pv.VariantSKU))
                {
                    outdoc.InvoiceLines.InvoiceLine.Add(outline);
                    double a1 = Convert.ToDouble(p.ProductSalesPrice.Replace(",", "."), CultureInfo.InvariantCulture);
                    // The AMOUNT column of each kept row is summed into VATAmount.
                    double a2 = Convert.ToDouble(l["AMOUNT"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                    var lineamount = pv.VariantQty * a1;
                    totalamountexcl += lineamount;
                    totataamountTax += a2;
                }
            }
            outdoc.TotalGrossWeight = "";
            outdoc.TotalNetWeight = "";
            outdoc.InvoiceAmount = totalamountexcl.ToString("0.##").Replace(",", ".");
            outdoc.VATAmount = totataamountTax.ToString("0.##").Replace(",", ".");



            return outdoc;
        }


        /// <summary>
        /// Returns the attribute as a dot-decimal string. If the trimmed item number is not in the
        /// table, the entry under 13185 is used instead. If that is also missing, or the weight is
        /// null, empty or another attribute is asked for, the result is "6.48". For example, an
        /// unknown item whose substitute entry holds "1,2" returns "1.2".
        /// </summary>
        private string GetApportValue(string itemnumber, string attribute)
        {
            string output = "";
            itemnumber = itemnumber.Trim();

            if (!this.ApportDimensions.ContainsKey(itemnumber))
            {
                itemnumber = "13185";
            }
            if (this.ApportDimensions.ContainsKey(itemnumber))
            {

                var item = (ApportItem)this.ApportDimensions[itemnumber];
                try
                {
                    if (attribute == "ApportWeight") { output = item.ApportWeight.Replace(",", "."); }
                }
                catch (Exception ex)
                {
                    // A null ApportWeight throws on Replace and lands here, which leads to the
                    // fallback below.
                    output = "";
                }

            }
            if(string.IsNullOrEmpty(output))
            {
                output = "6.48";
            }
            return output;
        }

        /// <summary>
        /// Turns line breaks into single spaces: first Environment.NewLine, then any CRLF, then any
        /// lone LF. On Windows, "a\r\nb" becomes "a b". A null object throws inside the try and
        /// yields an empty string.
        /// </summary>
        private  string RemoveLineBreaks(object o)
        {
            try
            {
    return o.ToString().Replace(Environment.NewLine, " ").Replace("\r\n", " ").Replace("\n", " ");

            }
            catch (Exception ex)
            {
                return "";
            }

        } 
    }
}
