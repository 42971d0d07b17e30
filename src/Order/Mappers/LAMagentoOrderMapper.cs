/*
 * Turns one web-shop order, given as a header DataRow and a DataTable of lines, into a
 * BCCustomOrder request object. The constructor resolves six named mapping lists and the payment
 * configurations once, and DoMapping then fills the sell-to, ship-to, shipping, payment and remark
 * fields from the header. It walks the lines twice: first for item and discount lines, then for
 * gift-wrap texts, which it writes to the database. It then appends extra G/L account lines for
 * gift wrap, redeemed points and free freight. Before the line walk it rewrites discount amounts
 * in the shared lines table, so the caller's table changes too. Shipping codes come from two
 * lookups: the first only steers address formatting, while the second ends up on the order and
 * triggers an error mail when it fails.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.Helpers;
using ValsaTor.Order.Models;
using LanriNia.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValsaTor.Order.Mappers
{
    public class LAMagentoOrderMapper
    {
        /// <summary>
        /// Header row of the order; every header column named in DoMapping must exist in its table,
        /// because indexing a DataRow by an unknown column name throws.
        /// </summary>
        private DataRow OrderHeader
        {
            get;
            set;
        }

        /// <summary>
        /// Order lines as handed in by the caller; CheckOrderForThreeForTwoDiscounts writes
        /// averaged discount amounts back into this same table.
        /// </summary>
        private DataTable OrderLines
        {
            get;
            set;
        }

        /// <summary>
        /// First-pass agent lookup, keyed exactly by country_method or by country; its result only
        /// reaches FormatDeliveryAddress before being replaced.
        /// </summary>
        private MappingList DeliveryMappingList
        {
            get;
            set;
        }

        /// <summary>
        /// First-pass service lookup with the same key scheme as DeliveryMappingList.
        /// </summary>
        private MappingList DeliveryMappingType
        {
            get;
            set;
        }

        /// <summary>
        /// SearchMappingsheet treats the keys of this list as regular-expression patterns, not as
        /// exact keys; the value it yields is the agent code that stays on the order.
        /// </summary>
        private MappingList DeliveryMappingListV2
        {
            get;
            set;
        }
        /// <summary>
        /// Regex-keyed service list; a PARCELSHOP value found here makes DoMapping copy the billing
        /// address into the ship-to block.
        /// </summary>
        private MappingList DeliveryMappingTypeV2
        {
            get;
            set;
        }

        /// <summary>
        /// Looked up with the header payment type to give the first payment method code, which a
        /// matching payment configuration can replace.
        /// </summary>
        private MappingList PaymentMethodCodes
        {
            get;
            set;
        }

        /// <summary>
        /// Maps shop item numbers to the numbers put on the order lines; see MapMagentoVariantCode.
        /// </summary>
        private MappingList LaMagentoVaiantCodes
        {
            get;
            set;
        }

        /// <summary>
        /// Per-store payment overrides; a match on store code and payment type replaces the method,
        /// provider and terms code set earlier in DoMapping.
        /// </summary>
        private List<PaymentConfig> paymentConfigurations { get; set; }

        /// <summary>
        /// Resolves every mapping list by name up front, so each DoMapping call reuses the same
        /// lists and payment configurations.
        /// </summary>
        public LAMagentoOrderMapper(DataRow orderHeader, DataTable orderLines, MappingLists mappinglists)
        {
            OrderLines = orderLines;
            OrderHeader = orderHeader;
            DeliveryMappingList = mappinglists.GetMappingList("BcWebShippingProviders");
            DeliveryMappingType = mappinglists.GetMappingList("BcWebShippingMethods");
            DeliveryMappingListV2 = mappinglists.GetMappingList("BcWebShippingProvidersV2");
            DeliveryMappingTypeV2 = mappinglists.GetMappingList("BcWebShippingMethodsV2");

            PaymentMethodCodes = mappinglists.GetMappingList("PaymentMethodCodes");

            LaMagentoVaiantCodes = mappinglists.GetMappingList("LaItemnumberMapping");

            PaymentConfigFactory factory = new PaymentConfigFactory();
            paymentConfigurations = factory.GetPaymentConfigurations();
        }

        /// <summary>
        /// Builds a new order on each call. Besides the return value it rewrites discount amounts
        /// in OrderLines, inserts gift-wrap texts into the database and may send a mapping-error
        /// mail. When forceRemovePrices is set the order counts as B2B, so item lines without a
        /// campaign code carry no price.
        /// </summary>
        public BCCustomOrder DoMapping(OrderBrokerConfig config, bool forceRemovePrices)
        {
            // Needed because the gift-wrap loop further down writes message texts to the database
            // while the order is being mapped.
            DBFacade db = new DBFacade(false);

            var webcode = OrderHeader["store"].ToString();

            // An empty segment defaults to B2C; the segment feeds the V2 shipping keys, the B2G
            // freight rule and the B2B price rule.
            string customerSegment = Convert.ToString(OrderHeader["customersegment"]);
            if (string.IsNullOrEmpty(customerSegment))
            {
                customerSegment = "B2C";
            }

            // Collects the messages from the header fields that get cut; they are appended to the
            // order remark, so the full original text is kept there.
            string orderRemarks = "";
            string cutMessage;

            BCCustomOrder bcOrder = new BCCustomOrder();


            // The shop order number serves as both the order number and the external document
            // number; the gift-wrap inserts key their rows on it too.
            bcOrder.number = Convert.ToString(OrderHeader["customerOrderNumber"]);
            bcOrder.externalDocumentNumber = Convert.ToString(OrderHeader["customerOrderNumber"]);
            bcOrder.useConfByRelease = "False";
            var billtoname = Convert.ToString(OrderHeader["billtoname"]);
            var billtocompany = Convert.ToString(OrderHeader["billtocompany"]);
            // The name is built as company / person by GetToName and capped at 100 characters;
            // longer text is cut and its original goes into orderRemarks.
            bcOrder.customerName1 = CutToLengthAndOutputMessage(GetToName(billtoname, billtocompany), 100, "customername1", out cutMessage);
            orderRemarks += cutMessage;

            bcOrder.sellToAddressLine1 = OrderHeader["billtoaddress"].ToString();

            bcOrder.sellToAddressLine2 = OrderHeader["billtoaddress2"].ToString();
            bcOrder.sellToPostCode = OrderHeader["billtopostcode"].ToString();
            // Cut to 30 characters; this cut city is reused as the ship-to city for parcel-shop
            // deliveries.
            bcOrder.sellToCity = CutToLengthAndOutputMessage(OrderHeader["billtocity"].ToString(), 30, "sellToCity", out cutMessage);
            orderRemarks += cutMessage;
            bcOrder.sellToCountry = OrderHeader["billtocountry"].ToString();
            bcOrder.sellToPhoneNumber = OrderHeader["billtophone"].ToString();
            bcOrder.vatRegistrationNo = OrderHeader["billtocvr"].ToString();
            bcOrder.sellToEmail = OrderHeader["billtoemail"].ToString();

            bcOrder.glnNo = Convert.ToString(OrderHeader["billtoean"]);


            // Debtor number
            bcOrder.customerNumber = CutToLengthAndOutputMessage(OrderHeader["billtodebitorno"].ToString(), 20, "customerNumber", out cutMessage);
            orderRemarks += cutMessage;

            // FastReference
            bcOrder.employeeId = CutToLengthAndOutputMessage(OrderHeader["fastreference"].ToString(), 20, "employeeId", out cutMessage);
            orderRemarks += cutMessage;

            // ShipTo Contact (Attention)
            var shiptoname = Convert.ToString(OrderHeader["shiptoname"]);
            var shiptocompany = Convert.ToString(OrderHeader["shiptocompany"]);
            var customerreference = Convert.ToString(OrderHeader["customerreference"]);
            var shippingParcelshop = OrderHeader["shippingparcelshop"].ToString();
            var shippingproduct = OrderHeader["shippingproduct"].ToString();

            // Contact falls back from the customer reference to the ship-to name, the ship-to
            // company and the already cut billing name, and is then cut to 30 characters.
            bcOrder.shipToContact = GetCustomerReference(shiptoname, shiptocompany, customerreference, bcOrder.customerName1, shippingParcelshop);

            bcOrder.shipToContact = CutToLengthAndOutputMessage(bcOrder.shipToContact, 30, "shipToContact", out cutMessage);
            orderRemarks += cutMessage;

            // The V2 codes are computed here, ahead of the ship-to block, because the service code
            // decides below whether the ship-to address is copied from billing.
            var shippingAgentCodeV2 = MapShippingAgentCodeV2(Convert.ToString(OrderHeader["shiptocountry"]), Convert.ToString(OrderHeader["shippingproduct"]), webcode, customerSegment);
            var shippingAgentServiceCodeV2 = MapShippingAgentServiceCodeV2(Convert.ToString(OrderHeader["shiptocountry"]), Convert.ToString(OrderHeader["shippingproduct"]), webcode, customerSegment);

            // For parcel-shop deliveries the ship-to block repeats the billing name and address,
            // and the pickup point goes into the parcelshop fields set after this block; email and
            // phone still come from the ship-to columns.
            if (shippingAgentServiceCodeV2 == "PARCELSHOP")
            {
                bcOrder.shipToName = bcOrder.customerName1;
                bcOrder.shipToAddressLine1 = bcOrder.sellToAddressLine1;
                bcOrder.shipToAddressLine2 = bcOrder.sellToAddressLine2;
                bcOrder.shipToPostCode = bcOrder.sellToPostCode;
                bcOrder.shipToCity = bcOrder.sellToCity;
                bcOrder.shipToCountry = bcOrder.sellToCountry;
                bcOrder.shipToState = "";
                bcOrder.shipToCode = "";
                bcOrder.shipToEmail = Convert.ToString(OrderHeader["shiptoemail"]);
                bcOrder.shipToPhoneNo = Convert.ToString(OrderHeader["shiptophone"]);

            }
            else
            {
                // Home delivery: the ship-to name and city get the same caps as the billing ones,
                // while email and phone are taken from the billing columns.
                bcOrder.shipToName = CutToLengthAndOutputMessage(GetToName(shiptoname, shiptocompany), 100, "shipToName", out cutMessage);
                orderRemarks += cutMessage;
                bcOrder.shipToAddressLine1 = Convert.ToString(OrderHeader["shiptoaddress"]);
                bcOrder.shipToAddressLine2 = Convert.ToString(OrderHeader["shiptoaddress2"]);
                bcOrder.shipToPostCode = Convert.ToString(OrderHeader["shiptopostcode"]);
                bcOrder.shipToCity = CutToLengthAndOutputMessage(Convert.ToString(OrderHeader["shiptocity"]), 30, "sellToCity", out cutMessage);
                orderRemarks += cutMessage;

                bcOrder.shipToCountry = Convert.ToString(OrderHeader["shiptocountry"]);
                bcOrder.shipToState = "";
                bcOrder.shipToCode = "";
                bcOrder.shipToEmail = Convert.ToString(OrderHeader["billtoemail"]);
                bcOrder.shipToPhoneNo = Convert.ToString(OrderHeader["billtophone"]);
            }

            // The parcelshop fields are filled for every order, whichever branch ran above, and
            // are empty when the header has no values.
            bcOrder.parcelshopCode = Convert.ToString(OrderHeader["shippingparcelshop"]);
            bcOrder.parcelshopName = Convert.ToString(OrderHeader["shiptoservicepointname"]);
            bcOrder.parcelshopAddress = Convert.ToString(OrderHeader["shiptoservicepointaddress"]);
            bcOrder.parcelshopPostCode = Convert.ToString(OrderHeader["shiptoservicepointpostcode"]);
            bcOrder.parcelshopCity = Convert.ToString(OrderHeader["shiptoservicepointcity"]);
            bcOrder.parcelshopCountry = Convert.ToString(OrderHeader["shiptoservicepointcountry"]);

            // The first-pass codes are written only so FormatDeliveryAddress can read them; both
            // are replaced by the V2 codes right after that call.
            bcOrder.shippingAgentCode = MapShippingAgentCode(Convert.ToString(OrderHeader["shiptocountry"]), Convert.ToString(OrderHeader["shippingproduct"]), webcode);

            bcOrder.shippingAgentServiceCode = MapShippingAgentServiceCode(Convert.ToString(OrderHeader["shiptocountry"]), Convert.ToString(OrderHeader["shippingproduct"]), webcode);

            // An UNKNOWN from either V2 lookup sends a mapping-error mail, but mapping carries on
            // and the order keeps UNKNOWN as its code.
            if (shippingAgentCodeV2 == "UNKNOWN" || shippingAgentServiceCodeV2 == "UNKNOWN")
            {
                SendDeliveryMappingErrorMail(OrderHeader["customerOrderNumber"].ToString(), shippingAgentCodeV2, shippingAgentServiceCodeV2, OrderHeader["shiptocountry"].ToString(), OrderHeader["shippingproduct"].ToString(), webcode);
            }


            // Must run while shippingAgentCode still holds the first-pass value, because the
            // address merge checks that field.
            bcOrder = FormatDeliveryAddress(bcOrder);

            // Hardcoded
            bcOrder.shippingAgentCode = shippingAgentCodeV2;
            bcOrder.shippingAgentServiceCode = shippingAgentServiceCodeV2;
            bcOrder.orderBroker = "Web";
            bcOrder.orderType = "0";

            // The shop comment starts the remark; cut messages and fixed notes are appended to it
            // below, each with a leading space.
            bcOrder.orderRemark = Convert.ToString(OrderHeader["comment"]);

            // B2G orders, except on the one store view IsB2Gorder excludes, take no shipping
            // charge from the header.
            if (!IsB2Gorder(customerSegment, webcode))
            {
                bcOrder.shippingChargeAmount = Convert.ToDouble(OrderHeader["shippingamount"]);
            }

            // Capped at 35 characters, the same reference that GetCustomerReference prefers for
            // the contact.
            bcOrder.yourReference = CutToLengthAndOutputMessage(Convert.ToString(OrderHeader["customerreference"]), 35, "yourReference", out cutMessage);
            orderRemarks += cutMessage;

            bcOrder.customerSegment = customerSegment;

            bcOrder.customSalesOrderLines = new List<Customsalesorderline>();

            // Cut messages are joined on after a space only when there are any, so an order with
            // no cuts keeps its comment as it is.
            if (!string.IsNullOrEmpty(orderRemarks))
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " " + orderRemarks;
            }

            // Retrieve from mappinglist
            bcOrder.paymentMethodCode = PaymentMethodCodes.GetMapping(Convert.ToString(OrderHeader["paymenttype"]), "", true);
            // GetPaymenttype returns a fixed provider only for terminal5 and an empty string
            // otherwise; the method code came from the PaymentMethodCodes list just above.
            bcOrder.paymentProvider = GetPaymenttype(Convert.ToString(OrderHeader["paymenttype"]), bcOrder.shipToCountry);
            bcOrder.paymentTransactionId = Convert.ToString(OrderHeader["paymenttransaction"]);

            // The decimal comma is swapped for a point before an invariant parse, so 123,45 and
            // 123.45 both give 123.45; an empty value makes the parse throw.
            bcOrder.reservedPaymentAmount = Convert.ToDouble(OrderHeader["ordertotal"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

            // Any transaction id sets WEBPAY; the provider check below can set another terms code,
            // and a store configuration match overrides both.
            if (!string.IsNullOrEmpty(Convert.ToString(OrderHeader["paymenttransaction"])))
            {
                bcOrder.paymentTermsCode = "WEBPAY";
            }

            // Compares the lower-cased provider from GetPaymenttype; a matching payment
            // configuration below replaces the terms code in any case.
            if (bcOrder.paymentProvider.ToLower() == "banktransfer")
            {
                bcOrder.paymentTermsCode = "PREPAY";
            }

            // Logs the store and the payment values before and after the configuration override to
            // the console.
            Console.WriteLine("Orderno:" + bcOrder.externalDocumentNumber);
            Console.WriteLine("Orderno:" + webcode);

            Console.WriteLine("Old paymentMethodCode: " + bcOrder.paymentMethodCode);
            Console.WriteLine("Old paymentProvider: " + bcOrder.paymentProvider);
            Console.WriteLine("Old paymentTermsCode: " + bcOrder.paymentTermsCode);

            var magentoPaymenttype = Convert.ToString(OrderHeader["paymenttype"]);
            // Takes the first configuration whose store code and payment type both match exactly;
            // with no match, the values computed above stay.
            var matchFound = paymentConfigurations.Where(x => x.WebsiteCode == webcode && x.MagentoPaymenttype == magentoPaymenttype).FirstOrDefault();
            if (matchFound != null)
            {
                bcOrder.paymentMethodCode = matchFound.PaymentMethod;
                bcOrder.paymentProvider = matchFound.PaymentProvider;
                bcOrder.paymentTermsCode = matchFound.PaymentTermsCode;
                Console.WriteLine("New paymentMethodCode: " + bcOrder.paymentMethodCode);
                Console.WriteLine("New paymentProvider: " + bcOrder.paymentProvider);
                Console.WriteLine("New paymentTermsCode: " + bcOrder.paymentTermsCode);

                // GetInvoiceCommentCode returns the configured invoice code as given; an empty
                // code leaves invoicePaymentComment as it was.
                var invoicePaymentComment = GetInvoiceCommentCode(bcOrder.shipToCountry, matchFound.InvoiceCode);

                if (!string.IsNullOrEmpty(invoicePaymentComment))
                {
                    bcOrder.invoicePaymentComment = invoicePaymentComment;
                }
            }



            // Plain string comparison, case-sensitive; for parcel-shop deliveries the ship-to
            // country was copied from billing, so this note only appears for home deliveries.
            if (bcOrder.sellToCountry != bcOrder.shipToCountry)
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " Note: Invoice country is different from delivery country";
            }

            // Four named store views always get a freight-check note; the same four are the only
            // stores for which MapCurrency passes the line currency through.
            if (webcode == "Teldevel.ie Website - Teldevel.ie Store View" ||
                webcode == "Belratia.com Website - Belratia.com Store View" ||
                webcode == "Belratia.es Website - Belratia.es Store View" ||
                webcode == "Belratia.it Website - Belratia.it Store View")
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " Please check freight";
            }

            // AX is the ISO 3166 code for Åland, matched here regardless of case.
            if (bcOrder.shipToCountry.ToUpper() == "AX")
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " OBS: Delivery country is åland";
            }


            // Running totals over the kept item lines; the reward-point total is booked as one
            // negative line after the loop.
            double sumPostDiscounts = 0.0;

            double sumPostRewardpoints = 0.0;

            // Decides whether item lines carry the shop unit price: when the result is true, only
            // lines with a campaign code get a price.
            var isB2BOrder = ResolveIfOrderIsB2B(customerSegment, bcOrder.customerNumber, forceRemovePrices);

            bool containsPreOrderedItems = false;

            bool containsItemsWithOverSell = false;
            string itemsWithOversell = "";
            string latestPreOrderDate = "";

            // Must run before the loop, because the loop reads linediscountamount from the rows
            // this call rewrites.
            CheckOrderForThreeForTwoDiscounts();

            // Builds one request line per kept row, in row order.
            foreach (DataRow row in OrderLines.Rows)
            {
                Customsalesorderline customsalesorderline = new Customsalesorderline();

                customsalesorderline.lineType = "Item";
                // Rows whose item number maps to an empty string are dropped: nothing in the
                // following block runs for them, so they add no line and no totals.
                customsalesorderline.lineObjectNumber = MapMagentoVariantCode(row["itemnumber"].ToString());



                if (!string.IsNullOrEmpty(customsalesorderline.lineObjectNumber))
                {
                    string campaigncode = CutToLengthAndOutputMessage(row["linediscountcode"].ToString(), 50, "linediscountcode", out orderRemarks);
                    customsalesorderline.campaignCode = campaigncode;

                    string preOrderDate = row["preorderdate"].ToString();
                    string backOrderItem = row["backorderitem"].ToString();
                    bool isPreOrderLine = false;

                    // A line counts as a pre-order only when backorderitem is true and
                    // preorderdate parses; an unparsable date is swallowed by the catch and leaves
                    // the line as a normal back-order line.
                    if (!string.IsNullOrEmpty(backOrderItem))
                    {
                        if (backOrderItem.ToLower() == "true")
                        {
                            if (!string.IsNullOrEmpty(preOrderDate))
                            {
                                try
                                {
                                    // Convert.ToDateTime parses with the current culture, so the
                                    // stored date format must suit the machine's culture for the
                                    // line to count as a pre-order.
                                    DateTime dataPreOrderDate = Convert.ToDateTime(preOrderDate);
                                    containsPreOrderedItems = true;
                                    isPreOrderLine = true;

                                    // The latest pre-order date is kept as yyyy-MM-dd text and
                                    // parsed back for each comparison; after the loop it becomes
                                    // the delivery and shipment date of every item line.
                                    if (string.IsNullOrEmpty(latestPreOrderDate))
                                    {
                                        latestPreOrderDate = dataPreOrderDate.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        DateTime dataLatestPreOrderDate = Convert.ToDateTime(latestPreOrderDate);
                                        if (dataPreOrderDate > dataLatestPreOrderDate)
                                        {
                                            // This is the latest date so it will be the deliverydate for the order
                                            latestPreOrderDate = dataPreOrderDate.ToString("yyyy-MM-dd");
                                        }
                                    }
                                }
                                catch (Exception)
                                {

                                }

                            }
                        }
                    }

                    // A negative price turns the line into a G/L account line with a fixed account
                    // number that keeps the negative price, whatever the customer segment.
                    var unitprice = Convert.ToDouble(row["unitprice"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                    if (unitprice < 0)
                    {
                        customsalesorderline.lineObjectNumber = "96006";
                        customsalesorderline.lineType = "G/L account";
                        customsalesorderline.unitPrice = unitprice;

                    }
                    else
                    {
                        // For B2B orders, a line without a campaign code gets no shop price, so
                        // unitPrice is left as the new line holds it.
                        if (isB2BOrder)
                        {

                            // Is this product item part of a campaign, otherwise set the specialprice on the item
                            if (!string.IsNullOrEmpty(customsalesorderline.campaignCode))
                            {
                                customsalesorderline.unitPrice = unitprice;
                            }

                        }
                        else
                        {
                            customsalesorderline.unitPrice = unitprice;
                        }
                    }

                    // Tests the number as it stands after the negative-price rule, so a negative
                    // GK-DIG line has already become the other account line and is not matched
                    // here. Any other GK-DIG line becomes a G/L line whose price is set even for
                    // B2B orders.
                    if (customsalesorderline.lineObjectNumber.ToUpper().StartsWith("GK-DIG"))
                    {
                        customsalesorderline.lineObjectNumber = "96005";
                        customsalesorderline.lineType = "G/L account";
                        customsalesorderline.unitPrice = unitprice;
                    }


                    // Quantity uses the same comma-to-point invariant parse as the prices.
                    customsalesorderline.quantity = Convert.ToDouble(row["qty"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                    // Oversell is flagged only for back-order lines that are not pre-orders and
                    // whose quantity exceeds a non-null stock value; for example, qty 5 against
                    // stock 2 appends Item:<number> 5/2 to the list.
                    if (row["stock"] != null)
                    {
                        // check if qty is higher than stock
                        if (row["stock"] != DBNull.Value)
                        {
                            double availableItemQty = Convert.ToDouble(row["stock"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                            if (customsalesorderline.quantity > availableItemQty && backOrderItem.ToLower() == "true" && !isPreOrderLine)
                            {
                                itemsWithOversell = itemsWithOversell + $"Item:{customsalesorderline.lineObjectNumber} {customsalesorderline.quantity}/{availableItemQty} ";
                                containsItemsWithOverSell = true;
                            }

                        }
                    }

                    customsalesorderline.description = row["description"].ToString();
                    // The currency is passed through only for four store views and is empty for
                    // the rest; the order currency is overwritten by each line, so the last kept
                    // line decides it.
                    customsalesorderline.currencyCode = MapCurrency(row["currency"].ToString(), webcode);
                    bcOrder.currencyCode = MapCurrency(row["currency"].ToString(), webcode);

                    // All three columns must hold numbers, because an empty value makes the parse
                    // throw; for qdiscount rows the amount is already the averaged one.
                    var linediscountamount = Convert.ToDouble(row["linediscountamount"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var linediscountpercentage = Convert.ToDouble(row["linediscount"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    var lineredeemedpoints = Convert.ToDouble(row["lineredeemedpoints"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                    sumPostDiscounts = sumPostDiscounts + linediscountamount;
                    sumPostRewardpoints = sumPostRewardpoints + lineredeemedpoints;

                    // When both a percentage and an amount are positive, the amount block runs
                    // second and its campaign values win.
                    if (linediscountpercentage > 0)
                    {
                        customsalesorderline.campaignCode = CutToLengthAndOutputMessage(row["linediscountcode"].ToString(), 50, "linediscountcode", out orderRemarks);
                        customsalesorderline.campaignType = "PercentDisc";
                        customsalesorderline.campaignValue = linediscountpercentage;
                        customsalesorderline.lineDiscountCalculation = "%";
                        customsalesorderline.lineDiscountValue = linediscountpercentage;
                    }

                    if (linediscountamount > 0)
                    {
                        customsalesorderline.campaignCode = CutToLengthAndOutputMessage(row["linediscountcode"].ToString(), 50, "linediscountcode", out orderRemarks);
                        customsalesorderline.campaignType = "AmountDisc";
                        customsalesorderline.campaignValue = linediscountamount;
                        customsalesorderline.lineDiscountCalculation = "Amount";
                        customsalesorderline.lineDiscountValue = linediscountamount;
                    }
                    bcOrder.customSalesOrderLines.Add(customsalesorderline);


                }

            }


            // A second pass over every row, including rows dropped above; each row with a paper
            // type stores its gift texts and adds its quantity to one gift-wrap line.
            double sumTextcardpapers = 0;
            double giftwrapPrice = 0;
            foreach (DataRow row in OrderLines.Rows)
            {
                var papertype = Convert.ToString(row["papertype"]);
                if (!string.IsNullOrEmpty(papertype))
                {
                    // The language comes from the store code, not from the row, so every insert
                    // for this order uses the same code.
                    var languageCode = MapStoreToLanguage(webcode);
                    var itemnumber = Convert.ToString(row["itemnumber"]);
                    var qty = Convert.ToDouble(row["qty"]);
                    var packagingtype = Convert.ToString(row["packagingtype"]);
                    var fromtext = Convert.ToString(row["fromtext"]);
                    var totext = Convert.ToString(row["totext"]);
                    var giftwraptext = Convert.ToString(row["giftwraptext"]);
                    // Overwritten for each row, so the gift-wrap line below is priced at the last
                    // matching row's price.
                    giftwrapPrice = Convert.ToDouble(row["giftwrapprice"]);

                    sumTextcardpapers = sumTextcardpapers + qty;

                    string insertQuery = $@"INSERT INTO [ValsaTor].[orderbroker].[MessageText] ([OrderNumber]
                                        , [Itemnumber]
                                        , [GiftWrap]
                                        , [TextFrom]
                                        , [TextTo]
                                        , [Text]
                                        , [LanguageCode])
	                                        VALUES (
                                             '{HelperFunctions.SafeSqlString(bcOrder.number)}'
                                            , '{HelperFunctions.SafeSqlString(itemnumber)}'
                                            , '{HelperFunctions.SafeSqlString(papertype)}'
                                            , '{HelperFunctions.SafeSqlString(fromtext)}'
                                            , '{HelperFunctions.SafeSqlString(totext)}'
                                            , '{HelperFunctions.SafeSqlString(giftwraptext)}'
                                            , '{HelperFunctions.SafeSqlString(languageCode)}')
                                        ";

                    // The insert runs during mapping, before DoMapping returns the order.
                    db.ExecuteNonQuery(insertQuery, null, true);


                }
            }

            // One line covers all wrapped items: rows with qty 2 and 1 give quantity 3 at the last
            // row's wrap price.
            if (sumTextcardpapers > 0)
            {
                Customsalesorderline customsalesorderline = new Customsalesorderline();

                customsalesorderline.lineObjectNumber = "25320";
                customsalesorderline.lineType = "G/L account";
                customsalesorderline.quantity = sumTextcardpapers;
                customsalesorderline.description = "Gifwrap";
                customsalesorderline.unitPrice = giftwrapPrice;
                bcOrder.customSalesOrderLines.Add(customsalesorderline);
            }



            // Only Item lines get the latest pre-order date; the G/L lines added above keep none.
            if (containsPreOrderedItems)
            {
                bcOrder.orderTypeBi = "M2 PREORDER";
                // The order-level dates are set inside the loop, but each pass writes the same
                // value.
                foreach (Customsalesorderline cOrderLine in bcOrder.customSalesOrderLines)
                {
                    if (cOrderLine.lineType == "Item")
                    {
                        cOrderLine.custReqDeliveryDate = latestPreOrderDate;
                        cOrderLine.shipmentDate = latestPreOrderDate;
                        bcOrder.custReqDeliveryDate = latestPreOrderDate;
                        bcOrder.shipmentDate = latestPreOrderDate;
                    }
                }
            }

            // Checked after the pre-order block, so an order with both kinds of line ends with
            // ALLOWOVERSELL as its type.
            if (containsItemsWithOverSell)
            {
                bcOrder.orderTypeBi = "ALLOWOVERSELL";
                bcOrder.orderRemark = bcOrder.orderRemark + itemsWithOversell;
            }

            // The header value decides whether the line is added, while its amount comes from the
            // summed line points: 10.004 and 2.5 give 12.504, rounded to 12.5 and booked as unit
            // price -12.5.
            if (Convert.ToDouble(OrderHeader["rewardpointsused"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture) > 0)
            {
                var roundedRewardPoints = Math.Round(sumPostRewardpoints, 2);

                Customsalesorderline customsalesorderline = new Customsalesorderline();

                customsalesorderline.unitPrice = roundedRewardPoints * -1;
                customsalesorderline.lineObjectNumber = "96008";
                customsalesorderline.lineType = "G/L account";
                customsalesorderline.quantity = 1;
                customsalesorderline.description = "Redeemed points";
                customsalesorderline.currencyCode = bcOrder.currencyCode;
                bcOrder.customSalesOrderLines.Add(customsalesorderline);
            }

            // Non-B2G orders with a zero shipping charge get a zero-priced free-freight G/L line;
            // B2G orders, whose charge was never set above, get none.
            if (bcOrder.shippingChargeAmount == 0)
            {

                var hasFreitght = false;
                if (!IsB2Gorder(customerSegment, webcode))
                {
                    hasFreitght = true;
                }

                if (hasFreitght)
                {
                    Customsalesorderline customsalesorderline = new Customsalesorderline();

                    customsalesorderline.unitPrice = 0;
                    customsalesorderline.lineObjectNumber = "25310";
                    customsalesorderline.lineType = "G/L account";
                    customsalesorderline.quantity = 1;
                    customsalesorderline.description = "Free freight";
                    customsalesorderline.currencyCode = bcOrder.currencyCode;

                    bcOrder.customSalesOrderLines.Add(customsalesorderline);
                }
            }

            return bcOrder;
        }

        /// <summary>
        /// Returns the mapped number when the list yields a non-empty value, and the input number
        /// otherwise.
        /// </summary>
        private string MapMagentoVariantCode(string lineObjectNumber)
        {
            // there is a special mapping for some items.
            var mappedVariantCode = LaMagentoVaiantCodes.GetMapping(lineObjectNumber, lineObjectNumber, true);
            if (!string.IsNullOrEmpty(mappedVariantCode))
            {
                return mappedVariantCode;
            }
            else
            {
                return lineObjectNumber;
            }
        }

        /// <summary>
        /// Empty and default give DK, and leg_com gives EN; anything else has every leg_ removed
        /// and is upper-cased, so leg_se gives SE.
        /// </summary>
        private string MapStoreToLanguage(string storeCode)
        {
            var output = "DK";

            if (string.IsNullOrEmpty(storeCode))
            {
                return output;
            }

            if (storeCode == "default")
            {
                return output;
            }

            if (storeCode == "leg_com")
            {
                output = "EN";
                return output;
            }

            output = storeCode.ToLower().Replace("leg_", "").ToUpper();
            return output;
        }

        /// <summary>
        /// Builds an HTML body listing the two V2 codes, the ship-to country, the shop shipping
        /// product and the store, and sends it to one fixed recipient through MailManager.
        /// </summary>
        private void SendDeliveryMappingErrorMail(string ordernumber, string shippingAgentCodeV2, string shippingAgentServiceCodeV2, string shipToCountry, string shippingproduct, string webcode)
        {

            var toList = new List<string>() { "it@shop.example" };

            string subject = "Mapping Error: M2 > BC - " + ordernumber;

            string body = $@"<html>
                                 <body>
                                     <div>
                                         <div style=""display:inline"">Calculated Shipping Agent:</div>
                                         <div style=""display:inline"">{shippingAgentCodeV2}</div>
                                     </div>
                                     <div>
                                         <div style=""display:inline"">Calculated Shipping Agent Service:</div>
                                         <div style=""display:inline"">{shippingAgentServiceCodeV2}</div>
                                     </div>
                                     <div>
                                         <div style=""display:inline"">ShipTo Country:</div>
                                         <div style=""display:inline"">{shipToCountry}</div>
                                     </div>
                                     <div>
                                         <div style=""display:inline"">Magento Shippingproduct:</div>
                                         <div style=""display:inline"">{shippingproduct}</div>
                                     </div>
                                     <div>
                                         <div style=""display:inline"">Magento Store:</div>
                                         <div style=""display:inline"">{webcode}</div>
                                     </div>
                                 </body>
                                 </html>";

            MailManager.SendMail(toList, subject, body);


        }

        /// <summary>
        /// A B2G segment, compared regardless of case, makes an order B2G, except on one named
        /// store view, which is never B2G.
        /// </summary>
        private bool IsB2Gorder(string segment, string website)
        {

            if (website == "Quataro Website - Quataro Store View")
            {
                return false;
            }
            else
            {
                if (segment.ToUpper() == "B2G")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// The order of checks matters: forceRemovePrices wins over everything, and a missing
        /// debtor number then makes the order non-B2B even with a B2B or B2G segment.
        /// </summary>
        private bool ResolveIfOrderIsB2B(string segment, string debitorno, bool forceRemovePrices)
        {
            if (forceRemovePrices)
            {
                return true;
            }

            if (string.IsNullOrEmpty(debitorno))
            {
                return false;
            }

            if (segment.ToUpper() == "B2B" || segment.ToUpper() == "B2G")
            {
                return true;
            }




            return false;
        }

        /// <summary>
        /// A length of 0 turns the cut off. Longer text is cut to its first length-1 characters,
        /// and the message records the field name and the full original text; for example, a
        /// 40-character reference with length 35 keeps 34 characters.
        /// </summary>
        private string CutToLengthAndOutputMessage(string text, int length, string field, out string message)
        {
            message = "";

            if (length == 0)
            {
                return text;
            }

            if (text.Length > length)
            {
                message = field + " is cut. Original text was: " + text + " ";
                return text.Substring(0, length - 1);
            }

            return text;
        }
        /// <summary>
        /// For the two carrier codes checked, the second address line is joined onto the first with
        /// a space and then cleared. Line one is then trimmed for every agent, so A plus an empty
        /// line two gives A without the added space.
        /// </summary>
        private BCCustomOrder FormatDeliveryAddress(BCCustomOrder bcOrder)
        {

            if (bcOrder.shippingAgentCode == "BRING")
            {
                bcOrder.shipToAddressLine1 = bcOrder.shipToAddressLine1 + " " + bcOrder.shipToAddressLine2;
                bcOrder.shipToAddressLine2 = "";
            }

            if (bcOrder.shippingAgentCode == "DHL")
            {
                bcOrder.shipToAddressLine1 = bcOrder.shipToAddressLine1 + " " + bcOrder.shipToAddressLine2;
                bcOrder.shipToAddressLine2 = "";
            }



            // Cut starting blank and ending blank signs

            bcOrder.shipToAddressLine1 = bcOrder.shipToAddressLine1.Trim();

            return bcOrder;
        }

        /// <summary>
        /// The company is dropped when it equals the name ignoring case and outer spaces, is a
        /// single dot, or is shorter than two characters. The result is company / name when both
        /// remain, the one that remains otherwise, and no name when neither does; for example, name
        /// Ann with company ann gives Ann.
        /// </summary>
        private string GetToName(string name, string company)
        {
            if (name.ToLower().Trim() == company.ToLower().Trim())
            {
                company = "";
            }

            if (company.ToLower().Trim() == "." || company.Length < 2)
            {
                company = "";
            }

            var output = "no name";

            if (!string.IsNullOrEmpty(company))
            {
                if (string.IsNullOrEmpty(name))
                {
                    output = company;
                }
            }

            if (!string.IsNullOrEmpty(name))
            {
                if (string.IsNullOrEmpty(company))
                {
                    output = name;
                }
            }

            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(company))
            {
                output = company + " / " + name;
            }

            return output;
        }

        /// <summary>
        /// The first non-empty value of customer reference, ship-to name, ship-to company and
        /// billing name wins; the result is empty if all are empty.
        /// </summary>
        private string GetCustomerReference(string name, string company, string customerreference, string billtoname, string shippingParcelshop)
        {
            if (!string.IsNullOrEmpty(customerreference))
            {
                return customerreference;
            }


            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            if (!string.IsNullOrEmpty(company))
            {
                return company;
            }

            if (!string.IsNullOrEmpty(billtoname))
            {
                return billtoname;
            }

            return "";
        }

        /// <summary>
        /// Two exact lookups in the first-pass list: country_method, then the country alone. The
        /// country is upper-cased first and replaced by SIN for one named store view. The result is
        /// empty when neither lookup yields a value.
        /// </summary>
        private string MapShippingAgentCode(string deliveryCountry, string deliverymethod, string webcode)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View")
            {
                deliveryCountry = "SIN";
            }

            deliveryCountry = deliveryCountry.ToUpper();

            var value = DeliveryMappingList.GetMapping(deliveryCountry + "_" + deliverymethod, string.Empty, true);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            value = DeliveryMappingList.GetMapping(deliveryCountry, string.Empty, true);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return "";
        }

        /// <summary>
        /// Same two-step lookup as MapShippingAgentCode, run against the first-pass service list.
        /// </summary>
        private string MapShippingAgentServiceCode(string deliveryCountry, string deliverymethod, string webcode)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View")
            {
                deliveryCountry = "SIN";
            }

            deliveryCountry = deliveryCountry.ToUpper();

            var value = DeliveryMappingType.GetMapping(deliveryCountry + "_" + deliverymethod, string.Empty, true);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            value = DeliveryMappingType.GetMapping(deliveryCountry, string.Empty, true);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return "";
        }

        /// <summary>
        /// Tries four ever broader keys in order and stops at the first hit; country DK, segment
        /// B2C and method x give DK_B2C_x, DK_x, x and DK. The country is not upper-cased, as
        /// SearchMappingsheet ignores case. With no hit the result is UNKNOWN, which DoMapping
        /// reports by mail.
        /// </summary>
        private string MapShippingAgentCodeV2(string deliveryCountry, string deliverymethod, string webcode, string customerSegment)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View")
            {
                deliveryCountry = "SIN";
            }

            string searchKey_PreferedMatch = deliveryCountry + "_" + customerSegment + "_" + deliverymethod;
            string searchKey_SecondMatch = deliveryCountry + "_" + deliverymethod;
            string searchKey_ThirdMatch = deliverymethod;
            string searchKey_FourthMatch = deliveryCountry;

            string shippingAgentCode = "";
            shippingAgentCode = SearchMappingsheet(searchKey_PreferedMatch, DeliveryMappingListV2);

            if (string.IsNullOrEmpty(shippingAgentCode))
            {
                shippingAgentCode = SearchMappingsheet(searchKey_SecondMatch, DeliveryMappingListV2);
            }

            if (string.IsNullOrEmpty(shippingAgentCode))
            {
                shippingAgentCode = SearchMappingsheet(searchKey_ThirdMatch, DeliveryMappingListV2);
            }

            if (string.IsNullOrEmpty(shippingAgentCode))
            {
                shippingAgentCode = SearchMappingsheet(searchKey_FourthMatch, DeliveryMappingListV2);
            }

            if (!string.IsNullOrEmpty(shippingAgentCode))
            {
                return shippingAgentCode;
            }

            return "UNKNOWN";
        }

        /// <summary>
        /// Each key is used as a regular-expression pattern and tested against the search key,
        /// ignoring case and unanchored. The first key, in the order Mappings.Keys yields them,
        /// that matches anywhere returns its value, so a pattern DK already matches DK_B2C_x in the
        /// most specific pass. A key that is not a valid pattern makes Regex.Match throw.
        /// </summary>
        private string SearchMappingsheet(string searchKey, MappingList mappinglist)
        {

            foreach (string key in mappinglist.Mappings.Keys)
            {
                string value = mappinglist.Mappings[key].ToString();
                if (Regex.Match(searchKey, key, RegexOptions.IgnoreCase).Success)
                {
                    return value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same four-key fallback as MapShippingAgentCodeV2, run against the V2 service list; a
        /// PARCELSHOP result makes DoMapping use the billing address for delivery.
        /// </summary>
        private string MapShippingAgentServiceCodeV2(string deliveryCountry, string deliverymethod, string webcode, string customerSegment)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View")
            {
                deliveryCountry = "SIN";
            }


            string searchKey_PreferedMatch = deliveryCountry + "_" + customerSegment + "_" + deliverymethod;
            string searchKey_SecondMatch = deliveryCountry + "_" + deliverymethod;
            string searchKey_ThirdMatch = deliverymethod;
            string searchKey_FourthMatch = deliveryCountry;

            string serviceCode = "";
            serviceCode = SearchMappingsheet(searchKey_PreferedMatch, DeliveryMappingTypeV2);

            if (string.IsNullOrEmpty(serviceCode))
            {
                serviceCode = SearchMappingsheet(searchKey_SecondMatch, DeliveryMappingTypeV2);
            }

            if (string.IsNullOrEmpty(serviceCode))
            {
                serviceCode = SearchMappingsheet(searchKey_ThirdMatch, DeliveryMappingTypeV2);
            }

            if (string.IsNullOrEmpty(serviceCode))
            {
                serviceCode = SearchMappingsheet(searchKey_FourthMatch, DeliveryMappingTypeV2);
            }

            if (!string.IsNullOrEmpty(serviceCode))
            {
                return serviceCode;
            }

            return "UNKNOWN";
        }

        /// <summary>
        /// Only four named store views keep the line currency; every other store gets an empty
        /// currency code.
        /// </summary>
        private string MapCurrency(string currency, string store)
        {
            if (store == "Belratia.com Website - Belratia.com Store View" ||
                store == "Teldevel.ie Website - Teldevel.ie Store View" ||
                store == "Belratia.es Website - Belratia.es Store View" ||
                store == "Belratia.it Website - Belratia.it Store View")
            {
                return currency;
            }

            return "";
        }

        /// <summary>
        /// Only terminal5 gives a value. The FI and NL bank-transfer branches set checkmo, which is
        /// then reset to empty, so every other input returns an empty string.
        /// </summary>
        private string GetPaymenttype(string paymenttype, string countryCode)
        {
            var output = "";

            if (countryCode.ToLower() == "fi")
            {
                if (paymenttype == "banktransfer")
                {
                    output = "checkmo";
                }
            }

            if (countryCode.ToLower() == "nl")
            {
                if (paymenttype == "banktransfer")
                {
                    output = "checkmo";
                }
            }

            if (paymenttype == "terminal5")
            {
                return "Swish";
            }

            if (output == "checkmo")
            {
                output = "";
            }




            return output;
        }

        /// <summary>
        /// Returns the invoice code as given.
        /// </summary>
        private string GetInvoiceCommentCode(string deliveryCountry, string invoiceCode)
        {
            return invoiceCode;
        }

        /// <summary>
        /// For example, three qdiscount rows with amounts 9, 0 and 3 total 12, and each row then
        /// gets 4. Read-only flags are cleared on every column, and the rewritten amounts stay in
        /// the caller's table after mapping.
        /// </summary>
        private void CheckOrderForThreeForTwoDiscounts()
        {
            // In Magento there is a campaign (3 for 2) where a general discount on all products is placed in the order lines and the rows are given a linediscountamount
            // This function spreads the total discount of those lines evenly over them.

            if (OrderLines.Rows.Count > 0)
            {
                double totalDiscount = 0;
                List<int> indexesToUpdate = new List<int>();

                for (int i = 0; i < OrderLines.Rows.Count; i++)
                {
                    var row = OrderLines.Rows[i];
                    if (row["linediscountcode"].ToString().ToLower().Contains("qdiscount"))
                    {
                        indexesToUpdate.Add(i);

                        // get original discount amount
                        totalDiscount = totalDiscount + Convert.ToDouble(row["Linediscountamount"]);
                    }
                }

                // With no matching row this is 0 divided by 0, which gives NaN, but the update
                // loop then has no index to write.
                double averageDiscountAmount = totalDiscount / indexesToUpdate.Count;
                averageDiscountAmount = Math.Round(averageDiscountAmount, 5);

                //To update we cant be readonly
                foreach (DataColumn c in OrderLines.Columns)
                {
                    c.ReadOnly = false;
                }

                foreach (int index in indexesToUpdate)
                {
                    // give each linediscountamount the average calculated value, this to avoid extra unwanted discount over the order
                    var amount = Convert.ToDouble(OrderLines.Rows[index]["Linediscountamount"]); 
                    amount = averageDiscountAmount;
                    amount = Math.Round(amount, 5);

                    OrderLines.Rows[index]["Linediscountamount"] = amount;
                }
            }
        }
    }
}
