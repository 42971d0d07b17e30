/*
 * Tests the order mappers and the order factory clean-ups. Each mapper test builds its input in
 * memory and then calls the mapper's mapping method. The input is DataTables from Table, mapping
 * lists from List and Lists, or XML written to a temp file by WriteFile. Each result is checked by
 * comparing tuples of fields of the produced custom sales order. The Magento mapper is built
 * without its constructor and filled through reflection. The factory tests seed orders over HTTP
 * for their own client state, run one clean-up, and read that company's custom sales orders back.
 */
using System.Data;
using System.Net.Http.Json;
using System.Reflection;
using System.Runtime.CompilerServices;
using ValsaTor.BC;
using ValsaTor.Order;
using ValsaTor.Order.Mappers;
using ValsaTor.Order.Mappers.BC;
using ValsaTor.Order.Models;
using ValsaTor.ShoppingFeed.Models;
using Xunit;

namespace ValsaTor.Tests
{
    /// <summary>
    /// The order imports need SQL Server for their configuration, so their mappers are tested on
    /// input built here; the order factory clean-ups run against the stand-in.
    /// </summary>
    public class OrderTests
    {
        /// <summary>
        /// Builds one table from rows of (column, value) pairs. Columns come only from the first
        /// row, so an empty call fails on rows[0]. Later rows are added by position, so their pairs
        /// must follow the first row's column order.
        /// </summary>
        static DataTable Table(params (string Column, object Value)[][] rows)
        {
            var table = new DataTable();
            // The columns are added without a type, so they hold strings.
            foreach (var (column, _) in rows[0]) table.Columns.Add(column);
            // A null value becomes DBNull.Value, so the mapper sees a database null rather than a
            // missing cell. The stock column of the Magento line is stored this way.
            foreach (var row in rows) table.Rows.Add(row.Select(c => c.Value ?? DBNull.Value).ToArray());
            return table;
        }

        /// <summary>
        /// Builds a named mapping list whose source and destination columns are fixed. Called with
        /// no pairs, it gives an empty list of that name, as the Magento test needs for two of its
        /// delivery lists.
        /// </summary>
        static MappingList List(string name, params (string Source, string Destination)[] pairs)
        {
            var table = new DataTable();
            table.Columns.Add("SourceValue");
            table.Columns.Add("DestinationValue");
            foreach (var (source, destination) in pairs) table.Rows.Add(source, destination);
            // The name is set after construction and is the key that Lists uses.
            return new MappingList(table, "SourceValue", "DestinationValue") { MappingListName = name };
        }

        static MappingLists Lists(params MappingList[] lists)
        {
            var all = new MappingLists();
            // Each list is registered under its own MappingListName, so the names given to List
            // must be the ones the mapper looks up.
            foreach (var list in lists) all.Add(list, list.MappingListName);
            return all;
        }

        static string WriteFile(string text)
        {
            // A new GUID in the name keeps concurrent tests from writing over each other's XML
            // file.
            string file = Path.Combine(Path.GetTempPath(), $"valsator-order-{Guid.NewGuid():N}.xml");
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>order magento: a web shop order row and its lines become a "Web" custom sales order.</summary>
        [Fact]
        public void MagentoOrder_MapsCustomerShippingPaymentAndLines()
        {
            // The same store text is used in the header and in the payment configuration's
            // WebsiteCode, and the expected ALTAPAY, altapay and WEBPAY values depend on that
            // match.
            string store = "Belratia.com Website - Belratia.com Store View";
            var header = Table(new (string, object)[]
            {
                ("store", store), ("customersegment", ""), ("customerOrderNumber", "100012345"), ("billtoname", "Anna Berg"),
                ("billtocompany", ""), ("billtoaddress", "Main St 1"), ("billtoaddress2", ""), ("billtopostcode", "1000"),
                ("billtocity", "Copenhagen"), ("billtocountry", "DK"), ("billtophone", "+4511"), ("billtocvr", ""),
                ("billtoemail", "anna@shop.example"), ("billtoean", ""), ("billtodebitorno", ""), ("fastreference", ""),
                ("shiptoname", "Anna Berg"), ("shiptocompany", ""), ("customerreference", ""), ("shiptoaddress", "Storgatan 2"),
                ("shiptoaddress2", ""), ("shippingparcelshop", ""), ("shippingproduct", "home"), ("shiptopostcode", "11122"),
                ("shiptocity", "Stockholm"), ("shiptocountry", "SE"), ("shiptoemail", "anna@shop.example"), ("shiptophone", "+4511"),
                ("shiptoservicepointname", ""), ("shiptoservicepointaddress", ""), ("shiptoservicepointpostcode", ""),
                ("shiptoservicepointcity", ""), ("shiptoservicepointcountry", ""), ("comment", "Ring twice"), ("shippingamount", "0"),
                ("paymenttype", "card"), ("paymenttransaction", "TX1"), ("ordertotal", "399,00"), ("rewardpointsused", "0"),
            });
            // The item number has a leading space and '#', and the expected lineObjectNumber is
            // "1234". Unit price "199.5" uses a dot, while the header's ordertotal "399,00" uses a
            // comma, and both parse to the asserted numbers.
            var lines = Table(new (string, object)[]
            {
                ("itemnumber", " #1234"), ("linediscountcode", ""), ("preorderdate", ""), ("backorderitem", "false"), ("unitprice", "199.5"),
                ("qty", "2"), ("stock", null), ("description", "Chair"), ("currency", "EUR"), ("linediscountamount", "0"),
                ("linediscount", "0"), ("lineredeemedpoints", "0"),
            });
            // GetUninitializedObject creates the mapper without running any constructor, so every
            // property the mapping reads must be set below by hand.
            var mapper = (MagentoOrderMapper)RuntimeHelpers.GetUninitializedObject(typeof(MagentoOrderMapper));
            // Property lookup is by exact name among non-public instance properties. A misspelt
            // name makes GetProperty return null, and SetValue then throws a
            // NullReferenceException.
            void Set(string property, object value) =>
                typeof(MagentoOrderMapper).GetProperty(property, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mapper, value);
            // The mapper keeps this DataRow itself, so the later edit of header.Rows[0] is seen by
            // the second DoMapping call.
            Set("OrderHeader", header.Rows[0]);
            Set("OrderLines", lines);
            Set("DeliveryMappingList", List("BcWebShippingProviders"));
            Set("DeliveryMappingType", List("BcWebShippingMethods"));
            // The V2 lists map "se" to the carrier and service. The expected POSTNORD and MAILBOX
            // codes are paired here with ship-to country "SE" and shipping product "home".
            Set("DeliveryMappingListV2", List("BcWebShippingProvidersV2", ("se", "POSTNORD")));
            Set("DeliveryMappingTypeV2", List("BcWebShippingMethodsV2", ("se", "MAILBOX")));
            Set("PaymentMethodCodes", List("PaymentMethodCodes", ("card", "CARD")));
            Set("paymentConfigurations", new List<PaymentConfig>
            {
                new PaymentConfig { WebsiteCode = store, MagentoPaymenttype = "card", PaymentMethod = "ALTAPAY", PaymentProvider = "altapay", PaymentTermsCode = "WEBPAY", InvoiceCode = "" },
            });

            // The false flag and an empty OrderBrokerConfig are passed in. The expected
            // orderBroker "Web" does not come from any header column.
            var order = mapper.DoMapping(new OrderBrokerConfig(), false);

            Assert.Equal(("100012345", "Web", "Anna Berg"), (order.externalDocumentNumber, order.orderBroker, order.customerName1));
            Assert.Equal(("POSTNORD", "MAILBOX"), (order.shippingAgentCode, order.shippingAgentServiceCode));
            // The reserved amount 399.0 is the header's ordertotal "399,00" read with a comma
            // decimal separator.
            Assert.Equal(("ALTAPAY", "altapay", "WEBPAY", 399.0), (order.paymentMethodCode, order.paymentProvider, order.paymentTermsCode, order.reservedPaymentAmount));
            // The remark is the header comment followed by notes. Here the bill-to country DK
            // differs from the ship-to country SE, and the expected text carries that country note
            // and a freight note.
            Assert.Equal("Ring twice Note: Invoice country is different from delivery country Please check freight", order.orderRemark);
            var item = order.customSalesOrderLines[0];
            Assert.Equal(("1234", 2.0, 199.5, "EUR"), (item.lineObjectNumber, item.quantity, item.unitPrice, item.currencyCode));
            // With shippingamount "0", the expected second line is item 25310 described as free
            // freight.
            Assert.Equal(("25310", "Free freight"), (order.customSalesOrderLines[1].lineObjectNumber, order.customSalesOrderLines[1].description));

            // A cut field's notice stays in the remark when later fields need no cut.
            header.Rows[0]["billtocity"] = "Copenhagen Frederiksberg Municipality";
            // The longer bill-to city makes the mapper report that sellToCity is cut. No later
            // field needs cutting, and the notice must still be present in the remark.
            Assert.Contains("sellToCity is cut", mapper.DoMapping(new OrderBrokerConfig(), false).orderRemark);
        }

        /// <summary>order magentocustomer: a web shop customer row becomes a header-only "New Cust" request.</summary>
        [Fact]
        public void MagentoCustomer_MapsCompanyContactAndAddress()
        {
            // The company name is given in square brackets and the VAT number with surrounding
            // spaces. The asserted values show the brackets removed and the spaces trimmed.
            var customer = Table(new (string, object)[]
            {
                ("website", "dk"), ("usertype", "B2B"), ("firstname", "Bo"), ("lastname", "Holm"), ("companyname", "[Holm ApS]"),
                ("id", "77"), ("address1", "Vej 3"), ("address2", ""), ("postcode", "8000"), ("city", "Aarhus"), ("country", "DK"),
                ("phone", "+4522"), ("cvrnumber", " 12345678 "), ("email", "bo@holm.example"), ("eannumber", "5790000000001"), ("reference", "PO-9"),
            });

            // The customer mapper takes the row in its constructor. The result has no lines, only
            // a header.
            var request = new MagentoCustomerMapper(customer.Rows[0]).DoMapping(new OrderBrokerConfig());

            // externalDocumentNumber comes from the customer id and customerSegment from usertype.
            Assert.Equal(("New Cust", "77", "B2B"), (request.orderBroker, request.externalDocumentNumber, request.customerSegment));
            // customerName1 joins the unbracketed company name to first and last name with " / ".
            // The contact name is first and last name alone.
            Assert.Equal(("Holm ApS / Bo Holm", "Bo Holm", "12345678"), (request.customerName1, request.sellToContactName, request.vatRegistrationNo));
            Assert.Empty(request.customSalesOrderLines);
        }

        /// <summary>order truecommerce: a UBL order file gives the order, its buyer GLN and country, and its lines.</summary>
        [Fact]
        public void TrueCommerceOrder_MapsUblOrderAndReturnsOrderGlnAndCountry()
        {
            // The UBL quantity "2,5" has a comma decimal and should parse to 2.5. The item name
            // ends in " n/a" and the seller's item ID has letters and a trailing '#'. The
            // assertions expect "Paper" and "100" from these.
            string file = WriteFile("""
                <Order xmlns="urn:oasis:names:specification:ubl:schema:xsd:Order-2"
                       xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"
                       xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2">
                  <cbc:ID>PO-4711</cbc:ID>
                  <cbc:IssueDate>2026-11-30</cbc:IssueDate>
                  <cac:BuyerCustomerParty><cac:Party>
                    <cbc:EndpointID schemeID="GLN">5790000000002</cbc:EndpointID>
                    <cac:PartyName><cbc:Name>School A</cbc:Name></cac:PartyName>
                    <cac:PostalAddress><cbc:StreetName>Skolevej 1</cbc:StreetName><cbc:CityName>Odense</cbc:CityName><cbc:PostalZone>5000</cbc:PostalZone><cac:Country><cbc:IdentificationCode>DK</cbc:IdentificationCode></cac:Country></cac:PostalAddress>
                    <cac:Contact><cbc:Name>Eva</cbc:Name><cbc:Telephone>+4533</cbc:Telephone><cbc:ElectronicMail>eva@school.example</cbc:ElectronicMail></cac:Contact>
                  </cac:Party></cac:BuyerCustomerParty>
                  <cac:Delivery><cac:DeliveryLocation><cbc:Description>Library</cbc:Description>
                    <cac:Address><cbc:StreetName>Skolevej 1</cbc:StreetName><cbc:CityName>Odense</cbc:CityName><cbc:PostalZone>5000</cbc:PostalZone><cac:Country><cbc:IdentificationCode>DK</cbc:IdentificationCode></cac:Country></cac:Address>
                  </cac:DeliveryLocation><cac:DeliveryParty /></cac:Delivery>
                  <cac:AnticipatedMonetaryTotal><cbc:PayableAmount currencyID="DKK">1250.50</cbc:PayableAmount></cac:AnticipatedMonetaryTotal>
                  <cac:OrderLine><cac:LineItem><cbc:ID>1</cbc:ID><cbc:Quantity unitCode="EA">2,5</cbc:Quantity>
                    <cac:Item><cbc:Name>Paper n/a</cbc:Name><cac:SellersItemIdentification><cbc:ID>NA100#</cbc:ID></cac:SellersItemIdentification></cac:Item>
                  </cac:LineItem></cac:OrderLine>
                </Order>
                """);

            // The country code is passed both to the constructor and to DoMapping. DoMapping also
            // returns the order ID, the buyer's GLN EndpointID and its country code through out
            // parameters.
            var order = new TrueCommerceOrderMapper(file, "DK").DoMapping("DK", out string orderNumber, out string gln, out string country);

            Assert.Equal(("PO-4711", "5790000000002", "DK"), (orderNumber, gln, country));
            // The order date is the IssueDate text unchanged, and the reserved amount is
            // PayableAmount 1250.50.
            Assert.Equal(("Order Portal", "2026-11-30", "5790000000002", 1250.5), (order.orderBroker, order.orderDate, order.glnNo, order.reservedPaymentAmount));
            // The ship-to name comes from the delivery location's Description and the e-mail from
            // the buyer contact.
            Assert.Equal(("Library", "eva@school.example"), (order.shipToName, order.sellToEmail));
            var line = Assert.Single(order.customSalesOrderLines);
            // The line number 1 is the LineItem ID read as a number.
            Assert.Equal(("100", 2.5, "Paper", 1), (line.lineObjectNumber, line.quantity, line.description, line.lineNumber));
        }

        /// <summary>order bizbrains: an EDI order of a buyer GLN in the customer mapping is mapped to that customer.</summary>
        [Fact]
        public void BizBrainsOrder_MapsTheMappedCustomerAndItsLines()
        {
            // The buyer GLN must equal the GLN in the mapping table below, or the order has no
            // customer. The delivery country SE differs from the invoicee country DK, and that
            // drives the remark note asserted later.
            string file = WriteFile("""
                <SalesOrderCustomXml>
                  <Header>
                    <BuyerOrderNumber>B-900</BuyerOrderNumber><Comment1>Deliver at gate</Comment1>
                    <DocumentDate>2026-12-01T00:00:00</DocumentDate><DeliveryDate>2026-12-05T00:00:00</DeliveryDate>
                    <ContractNumber>CONTRACT-0123456789-0123456789-XYZ</ContractNumber><SenderDocumentProvider>Hub</SenderDocumentProvider>
                    <Buyer><Gln>5790000000003</Gln><Name>Kommune X</Name><Address>Torvet 1</Address><AdditionalAddress /><City>Vejle</City><Country>DK</Country><ZipCode>7100</ZipCode><VatNumber>29189900</VatNumber>
                      <Contact><Id>E17</Id><Name>Kim</Name><Email>kim@kommune.example</Email><Telephone>+4544</Telephone></Contact></Buyer>
                    <Invoicee><Name>Kommune X Finance</Name><Address>Torvet 1</Address><City>Vejle</City><Country>DK</Country><ZipCode>7100</ZipCode></Invoicee>
                    <Delivery><Gln>5790000000004</Gln><Name>Kim</Name><Address>Skolegade 9</Address><City>Vejle</City><Country>SE</Country><ZipCode>7100</ZipCode></Delivery>
                  </Header>
                  <Lines><Line><LineId>10</LineId><SupplierItemId>200300</SupplierItemId><BuyersItemId>K-1</BuyersItemId><ItemDescription>Desk</ItemDescription><Qty>3</Qty><UnitOfMeasure>EA</UnitOfMeasure></Line></Lines>
                </SalesOrderCustomXml>
                """);
            // Apart from the GLN and CompanyName pair, the row also holds ClientState,
            // AccountNumber and AccountEmail. The expected customer number C4000 comes from
            // AccountNumber, so the mapper reads columns beyond the mapping pair.
            var glnTable = Table(new (string, object)[]
            {
                ("GLN", "5790000000003"), ("CompanyName", "DK"), ("ClientState", "ProductionDKSales-dksales"), ("AccountNumber", "C4000"), ("AccountEmail", "ap@kommune.example"),
            });
            var glnMapping = new MappingList(glnTable, "GLN", "CompanyName") { MappingListName = "CustomerGlnMapping" };

            // DoMappingToExactCustomer returns the mapped company (the CompanyName value "DK") and
            // an item-reference flag through out parameters. The flag is expected true for this
            // file.
            var order = new BizBrainsOrderMapper(file, Lists(glnMapping)).DoMappingToExactCustomer(new OrderBrokerConfig(), out string company, out bool itemRefs);

            Assert.Equal(("DK", true), (company, itemRefs));
            // custReqDeliveryDate is the DeliveryDate reduced to its date part. DocumentDate is
            // not used for it.
            Assert.Equal(("B-900", "EDI", "C4000", "2026-12-05"), (order.externalDocumentNumber, order.orderBroker, order.customerNumber, order.custReqDeliveryDate));
            // The VAT number 29189900 gets the buyer country prefixed, giving "DK29189900".
            // employeeId is the contact's Id.
            Assert.Equal(("DK29189900", "E17"), (order.vatRegistrationNo, order.employeeId));
            Assert.Equal(("Kommune X", "kim@kommune.example", "5790000000004"), (order.shipToName, order.sellToEmail, order.shipToGlnNo));
            Assert.Equal("Deliver at gate Note: Invoice country is different from delivery country", order.orderRemark);
            var line = Assert.Single(order.customSalesOrderLines);
            // The line's LineId 10 becomes both the line number and the customer order line
            // number. BuyersItemId becomes the item reference.
            Assert.Equal(("200300", "K-1", 3.0, 10, 10), (line.lineObjectNumber, line.itemReferenceNo, line.quantity, line.lineNumber, line.custOrderLineNo));
        }

        /// <summary>order hubbroker: the hub's customer list turns the buyer GLN into a dataset, and the dataset picks the company.</summary>
        [Fact]
        public void HubBrokerOrder_GlnPicksTheCompanyOfItsDataset()
        {
            // The hub's customer list maps GLN to a legacy dataset code.
            var hubCustomers = new MappingList(Table(new (string, object)[] { ("GLN", "5790000000005"), ("Dataset", "NOK") }), "GLN", "Dataset");
            var config = new OrderBrokerConfig
            {
                ConfigName = "HubBroker",
                migrationConfigs = new List<MigrationConfig>
                {
                    new MigrationConfig { C5Dataset = "DAT", ProdClientState = "ProductionDKSales-dksales" },
                    new MigrationConfig { C5Dataset = "NOK", ProdClientState = "ProductionNOSales-nosales", InsertOrderInBcProd = true },
                },
            };

            // The dataset "NOK" from the GLN lookup selects the MigrationConfig whose C5Dataset
            // matches. That config's ProdClientState is the expected company.
            var company = config.GetCompanySpecificMigrationConfigFromLegacyDataset(hubCustomers.GetMapping("5790000000005"));

            Assert.Equal("ProductionNOSales-nosales", company.ProdClientState);
            // Assert.Throws requires exactly System.Exception, so an unknown GLN must raise that
            // base type and not a subclass.
            Assert.Throws<Exception>(() => hubCustomers.GetMapping("5790000000999"));
        }

        /// <summary>order webapi: a web API order row is mapped with the shipping codes of its dataset's company.</summary>
        [Fact]
        public void WebapiOrder_MapsShipToAndShippingCodesOfTheStoreCompany()
        {
            var header = Table(new (string, object)[]
            {
                ("store", "DAT"), ("shippingproduct", "home"), ("shippingparcelshop", ""), ("shiptocountry", "Denmark"), ("billtoean", ""),
                ("customerOrderNumber", "W-55"), ("shiptoname", "Lab 4"), ("shiptoaddress", "Vej 5"), ("shiptoaddress2", ""),
                ("shiptopostcode", "2100"), ("shiptocity", "Kbh"), ("shiptoemail", "lab@uni.example"), ("shiptophone", "+4555"),
                ("billtocompany", "C100"), ("comment", "Fragile"), ("customerreference", "REF-1"), ("shiptoattention", "Dr. Lund"),
            });
            // The item number's '#' prefix is expected to be removed and qty "1,5" to read as 1.5.
            // With no price column, the unit price is expected to be 0.
            var lines = Table(new (string, object)[] { ("itemnumber", "#300400"), ("qty", "1,5"), ("description", "Microscope") });
            // Both lists are keyed by a client state and the shipping product joined with '_'. The
            // expected GLS and BUSINESS codes show that store "DAT" leads to the key
            // "ProductionDKSales-dksales_home".
            var lists = Lists(List("BcWebApiShippingAgentCodes", ("ProductionDKSales-dksales_home", "GLS")),
                              List("BcWebApiShippingAgentServiceCodes", ("ProductionDKSales-dksales_home", "BUSINESS")));
            // The only MigrationConfig has C5Dataset "DAT", matching the header's store column.
            var config = new OrderBrokerConfig { migrationConfigs = new List<MigrationConfig> { new MigrationConfig { C5Dataset = "DAT" } } };

            var order = new WebapiOrderMapper(header.Rows[0], lines, lists).DoMapping(config);

            // billtocompany fills both customerNumber and billToCustomerNumber.
            Assert.Equal(("Web API", "W-55", "C100", "C100"), (order.orderBroker, order.externalDocumentNumber, order.customerNumber, order.billToCustomerNumber));
            // The ship-to country "Denmark" is expected as the code "DK", and shiptoattention
            // becomes the contact.
            Assert.Equal(("DK", "Dr. Lund", "GLS", "BUSINESS"), (order.shipToCountry, order.shipToContact, order.shippingAgentCode, order.shippingAgentServiceCode));
            var line = Assert.Single(order.customSalesOrderLines);
            Assert.Equal(("300400", 1.5, 0.0), (line.lineObjectNumber, line.quantity, line.unitPrice));
        }

        /// <summary>order shoppingfeed: a marketplace order is priced through its channel's factor and gets a shipping line.</summary>
        [Fact]
        public void ShoppingFeedOrder_ConvertsPricesByChannelAndAddsShipping()
        {
            // All three lists are keyed by channel id "12": the customer account, the channel name
            // and a VAT factor of 1.25.
            var lists = Lists(List("ShoppingFeedChannelAccounts", ("12", "C500")), List("ShoppingFeedChannelName", ("12", "Zalando")),
                              List("ShoppingFeedChannelVatRates", ("12", "1.25")));
            // Phone is empty and MobilePhone is set, and the expected shipToPhoneNo is the mobile
            // number.
            var order = new ShoppingFeedOrder
            {
                ChannelId = 12,
                Reference = "MP-1",
                ShippingAddress = new ShoppingFeedOrderShippingaddress { FirstName = "Jo", LastName = "Ek", Street = "Gata 1", Country = "SE", Phone = "", MobilePhone = "+4670", Other = "note" },
                Payment = new ShoppingFeedOrderPayment { ShippingAmount = 50 },
                OrderLines = new[] { new ShoppingFeedOrderLine { Reference = "500600", Quantity = 2, Price = 125, Commission = 25, Name = "Lamp" } },
            };

            // The second argument is the order number to use, and it is returned unchanged as
            // bcOrder.number.
            var bcOrder = new ShoppingFeedOrderMapper(lists).DoMapping(order, "M1250000042");

            Assert.Equal(("M1250000042", "MP-1", "C500", "Marketplace", "+4670"), (bcOrder.number, bcOrder.externalDocumentNumber, bcOrder.customerNumber, bcOrder.orderBroker, bcOrder.shipToPhoneNo));
            // Prices are divided by the channel's 1.25 factor. Price 125 gives a unit price of
            // 100, and commission 25 gives a line discount of 20.
            Assert.Equal(("500600", 100.0, 20.0, 2.0), (bcOrder.customSalesOrderLines[0].lineObjectNumber, bcOrder.customSalesOrderLines[0].unitPrice, bcOrder.customSalesOrderLines[0].lineDiscountValue, bcOrder.customSalesOrderLines[0].quantity));
            // The shipping amount 50 divided by 1.25 gives 40 on a line with item number 25310.
            Assert.Equal(("25310", 40.0), (bcOrder.customSalesOrderLines[1].lineObjectNumber, bcOrder.customSalesOrderLines[1].unitPrice));
        }

        /// <summary>
        /// Posts each order to the company's customSalesOrders endpoint. The number is reused as
        /// externalDocumentNumber, and the same e_mail is given so DoCleanup2 has a value to
        /// replace.
        /// </summary>
        static void Seed(string clientState, params (string Number, string Broker)[] orders)
        {
            foreach (var (number, broker) in orders)
            {
                // .Result blocks until the post completes. EnsureSuccessStatusCode throws on a
                // non-success status, so a failed seed stops the test before the clean-up runs.
                TestEnvironment.StandIn.PostAsJsonAsync(TestEnvironment.ErpPath(clientState, "sales", "customSalesOrders"), new { number, externalDocumentNumber = number, orderBroker = broker, e_mail = "x@shop.example" })
                    .Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>orderfactory DoCleanup: every custom sales order of the company is deleted.</summary>
        [Fact]
        public void DoCleanup_DeletesEveryCustomSalesOrderOfTheCompany()
        {
            string clientState = "ProductionNOSales-nosales";
            // Orders of two brokers are seeded to show that DoCleanup deletes regardless of
            // broker.
            Seed(clientState, ("NO-1", "Web"), ("NO-2", "EDI"));

            // DoCleanup returns the HTTP response of the delete.
            var response = new OrderFactory(clientState).DoCleanup();

            Assert.True(response.IsSuccessStatusCode);
            Assert.Empty(TestEnvironment.Records(TestEnvironment.ErpPath(clientState, "sales", "customSalesOrders")));
        }

        /// <summary>
        /// orderfactory DoCleanupAndReinsert: the company's web orders are deleted and re-imported
        /// one by one; the re-import needs the database.
        /// </summary>
        [Fact]
        public void DoCleanupAndReinsert_DeletesTheWebOrderThenStopsAtTheOrderDatabase()
        {
            string clientState = "ProductionSESales-sesales";
            Seed(clientState, ("SE-1", "Web"), ("SE-2", "EDI"));

            // ThrowsAny accepts any exception type, since the re-import fails on the order
            // database and that failure's type is not fixed here.
            Assert.ThrowsAny<Exception>(() => new OrderFactory(clientState).DoCleanupAndReinsert());

            // Only the EDI order remains. This shows the Web order was deleted before the
            // re-import step failed, and that other brokers' orders are left alone.
            Assert.Equal(new[] { "SE-2" }, TestEnvironment.Records(TestEnvironment.ErpPath(clientState, "sales", "customSalesOrders")).Select(r => (string)r["number"]));
        }

        /// <summary>orderfactory DoCleanup2: every custom sales order of the company gets the test e-mail address.</summary>
        [Fact]
        public void DoCleanup2_SetsTheTestEmailOnEveryCustomSalesOrder()
        {
            string clientState = "ProductionFISales-fisales";
            // A Web and a Marketplace order are seeded, so the check covers more than one broker.
            Seed(clientState, ("FI-1", "Web"), ("FI-2", "Marketplace"));

            new OrderFactory(clientState).DoCleanup2();

            var records = TestEnvironment.Records(TestEnvironment.ErpPath(clientState, "sales", "customSalesOrders"));
            // DoCleanup2 deletes nothing; both seeded records must still exist.
            Assert.Equal(2, records.Count);
            // Every record, whatever its broker, must now carry the test e-mail in place of the
            // seeded one.
            Assert.All(records, r => Assert.Equal("perftest@shop.example", (string)r["e_mail"]));
        }
    }
}
