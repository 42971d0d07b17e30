/*
 * Turns one web-shop order, given as a header DataRow plus a DataTable of line rows, into a
 * BCCustomOrder with sales lines. The constructor loads five named mapping lists and the payment
 * configurations. DoMapping then fills bill-to and ship-to data, resolves shipping agent and
 * service codes, and sets payment fields. It then walks the line rows to add item and G/L account
 * lines, followed by optional redeemed-points and free-freight lines. Before that walk,
 * CheckOrderForThreeForTwoDiscounts rewrites discount amounts inside the line table itself, so
 * mapping changes the caller's table. Over-long values are cut, and their notices plus several
 * fixed notes are appended to the order remark.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ValsaTor.Order.Models;
using ValsaTor.BC.Models.Requests;

namespace ValsaTor.Order.Mappers
{
    public class MagentoOrderMapper
    {
        private System.Data.DataRow OrderHeader { get; set; }
        private System.Data.DataTable OrderLines { get; set; }
        /// <summary>
        /// First-generation shipping lists are looked up by exact country keys; their agent code
        /// only steers FormatDeliveryAddress before the V2 codes replace it.
        /// </summary>
        private MappingList DeliveryMappingList {  get; set; }
        private MappingList DeliveryMappingType { get; set; }
        /// <summary>
        /// Second-generation lists have keys that SearchMappingsheet treats as regular expressions;
        /// they give the agent and service codes the order finally carries.
        /// </summary>
        private MappingList DeliveryMappingListV2 { get; set; }
        private MappingList DeliveryMappingTypeV2 { get; set; }
        /// <summary>
        /// Maps the raw payment type to a default payment method code, which a matching
        /// PaymentConfig can later override.
        /// </summary>
        private MappingList PaymentMethodCodes { get; set; }
        /// <summary>
        /// Per-store overrides of payment method, provider, terms and invoice code; the first entry
        /// matching both store and payment type is used.
        /// </summary>
        private List<PaymentConfig> paymentConfigurations { get; set; }

        /// <summary>
        /// Lists and payment configurations are fetched once here and shared by every DoMapping
        /// call on this instance. The header row and line table are kept by reference, and the line
        /// table is edited in place during mapping.
        /// </summary>
        public MagentoOrderMapper(System.Data.DataRow orderHeader, System.Data.DataTable orderLines, MappingLists mappinglists)
        {
            OrderLines = orderLines;
            OrderHeader = orderHeader;
            DeliveryMappingList = mappinglists.GetMappingList("BcWebShippingProviders");
            DeliveryMappingType = mappinglists.GetMappingList("BcWebShippingMethods");
            DeliveryMappingListV2 = mappinglists.GetMappingList("BcWebShippingProvidersV2");
            DeliveryMappingTypeV2 = mappinglists.GetMappingList("BcWebShippingMethodsV2");
            PaymentMethodCodes =  mappinglists.GetMappingList("PaymentMethodCodes");
            PaymentConfigFactory pConfigFact = new PaymentConfigFactory();
            paymentConfigurations = pConfigFact.GetPaymentConfigurations();

        }

        /// <summary>
        /// The order is built in stages: header, shipping, remarks, payment, then lines. Later
        /// stages append to or overwrite fields set earlier. forceRemovePrices makes the order
        /// count as B2B for pricing, so item lines without a discount code get no unit price
        /// assigned.
        /// </summary>
        public BCCustomOrder DoMapping(OrderBrokerConfig config, bool forceRemovePrices)
        {
            //formatting orderheader - customer data
            string webcode = OrderHeader["store"].ToString();
            string custSegment = Convert.ToString(OrderHeader["customersegment"]);
            // The segment feeds the V2 shipping keys and the B2G and B2B checks, so an empty value
            // is treated as B2C everywhere.
            if (String.IsNullOrEmpty(custSegment)) custSegment = "B2C";

            BCCustomOrder bcOrder = new BCCustomOrder();
            string message = "";
            string orderRemarks = "";
            // Order number and external document number are both taken from the same header
            // column.
            bcOrder.number = Convert.ToString(OrderHeader["customerOrderNumber"]);

            bcOrder.externalDocumentNumber = Convert.ToString(OrderHeader["customerOrderNumber"]);
            bcOrder.useConfByRelease = "False"; 

            //Map head + shipto (billto)
            string name = Convert.ToString(OrderHeader["billtoname"]);
            string company = Convert.ToString(OrderHeader["billtocompany"]);
            // Bill-to person and company are combined by GetToName, e.g. company "Shop" and name
            // "A B" give "Shop / A B", and the result is cut to 100.
            bcOrder.customerName1 = CutToLengthAndOutputMessage(GetToName(name, company), 100, "customername1", out message);
            orderRemarks += message;
            bcOrder.sellToAddressLine1 = OrderHeader["billtoaddress"].ToString();
            bcOrder.sellToAddressLine2 = OrderHeader["billtoaddress2"].ToString();
            bcOrder.sellToPostCode = OrderHeader["billtopostcode"].ToString();
            bcOrder.sellToCity = CutToLengthAndOutputMessage(OrderHeader["billtocity"].ToString(), 30, "sellToCity", out message);
            orderRemarks += message;
            bcOrder.sellToCountry = OrderHeader["billtocountry"].ToString();
            bcOrder.sellToPhoneNumber = OrderHeader["billtophone"].ToString();
            bcOrder.vatRegistrationNo = OrderHeader["billtocvr"].ToString();
            bcOrder.sellToEmail = OrderHeader["billtoemail"].ToString();
            bcOrder.glnNo = Convert.ToString(OrderHeader["billtoean"]);
            // Cut to 20 characters; whether the value is empty later decides, in
            // ResolveIfOrderIsB2B, if prices are withheld.
            bcOrder.customerNumber = CutToLengthAndOutputMessage(OrderHeader["billtodebitorno"].ToString(), 20, "customerNumber", out message);
            orderRemarks += message;
            bcOrder.employeeId = CutToLengthAndOutputMessage(OrderHeader["fastreference"].ToString(), 20, "employeeId",out message);
            orderRemarks += message;

            string shiptoname = Convert.ToString(OrderHeader["shiptoname"]);
            string shiptocompany = Convert.ToString(OrderHeader["shiptocompany"]);
            string customerreference = Convert.ToString(OrderHeader["customerreference"]);
            bcOrder.shipToName = CutToLengthAndOutputMessage(GetToName(shiptoname, shiptocompany), 100, "shipToName", out message);
            orderRemarks += message;
            bcOrder.shipToAddressLine1 = Convert.ToString(OrderHeader["shiptoaddress"]);
            bcOrder.shipToAddressLine2 = Convert.ToString(OrderHeader["shiptoaddress2"]); ;

            string shippingParcelshop = OrderHeader["shippingparcelshop"].ToString();
            string shippingProvider = OrderHeader["shippingproduct"].ToString();
            

            // The contact is the first non-empty value among customer reference, ship-to name,
            // ship-to company and the bill-to name already cut above. It is then cut to 30.
            bcOrder.shipToContact = GetCustomerReference(shiptoname, shiptocompany, customerreference, bcOrder.customerName1, shippingParcelshop);
            bcOrder.shipToContact = CutToLengthAndOutputMessage(bcOrder.shipToContact, 30, "shipToContact", out message);
            orderRemarks += message;
            bcOrder.shipToPostCode = Convert.ToString(OrderHeader["shiptopostcode"]);
            bcOrder.shipToCity = CutToLengthAndOutputMessage(Convert.ToString(OrderHeader["shiptocity"]), 30, "shipToCity", out message);
            orderRemarks += message;
            bcOrder.shipToCountry = Convert.ToString(OrderHeader["shiptocountry"]);
            bcOrder.shipToState = "";
            bcOrder.shipToCode = "";
            bcOrder.shipToEmail = Convert.ToString(OrderHeader["shiptoemail"]);
            bcOrder.shipToPhoneNo = Convert.ToString(OrderHeader["shiptophone"]);

            bcOrder.parcelshopCode = Convert.ToString(OrderHeader["shippingparcelshop"]);
            bcOrder.parcelshopName = Convert.ToString(OrderHeader["shiptoservicepointname"]);
            bcOrder.parcelshopAddress = Convert.ToString(OrderHeader["shiptoservicepointaddress"]);
            bcOrder.parcelshopPostCode = Convert.ToString(OrderHeader["shiptoservicepointpostcode"]);
            bcOrder.parcelshopCity = Convert.ToString(OrderHeader["shiptoservicepointcity"]);
            bcOrder.parcelshopCountry = Convert.ToString(OrderHeader["shiptoservicepointcountry"]);

            // The first-generation codes are stored only so FormatDeliveryAddress can test them;
            // both are overwritten by the V2 codes a few steps later.
            bcOrder.shippingAgentCode = MapShippingAgentCode(Convert.ToString(OrderHeader["shiptocountry"]),
                                                               Convert.ToString(OrderHeader["shippingproduct"]),webcode);

            bcOrder.shippingAgentServiceCode = MapShippingAgentServiceCode(Convert.ToString(OrderHeader["shiptocountry"]),
                                                              Convert.ToString(OrderHeader["shippingproduct"]),webcode);

            // V2 lookups also use the customer segment, and they return "UNKNOWN" rather than an
            // empty string when nothing matches.
            string shippingAgentCodeV2 = MapShippingAgentCodeV2(Convert.ToString(OrderHeader["shiptocountry"]),
                                                               Convert.ToString(OrderHeader["shippingproduct"]), webcode, custSegment);

            string shippingAgentServiceCodeV2 = MapShippingAgentServiceCodeV2(Convert.ToString(OrderHeader["shiptocountry"]),
                                                              Convert.ToString(OrderHeader["shippingproduct"]), webcode, custSegment);

            // An unmatched code only triggers a notification mail; mapping continues, and the
            // order carries "UNKNOWN" as its agent or service code.
            if (shippingAgentCodeV2 == "UNKNOWN" || shippingAgentServiceCodeV2 == "UNKNOWN")
            {
                SendDeliveryMappingErrorMail(OrderHeader["customerOrderNumber"].ToString(), shippingAgentCodeV2, shippingAgentServiceCodeV2, OrderHeader["shiptocountry"].ToString(), OrderHeader["shippingproduct"].ToString(), webcode);
            }

            // Must run before the V2 assignment below, because it uses the first-generation
            // shippingAgentCode to decide whether to merge the address lines.
            bcOrder = FormatDeliveryAddress(bcOrder);

            bcOrder.shippingAgentCode = shippingAgentCodeV2;
            bcOrder.shippingAgentServiceCode = shippingAgentServiceCodeV2;

            bcOrder.orderBroker = "Web";
            bcOrder.orderType = "0";

            bcOrder.orderRemark = Convert.ToString(OrderHeader["comment"]);

            // B2G orders leave the shipping charge at its default, so they get no charge from the
            // header. The Quataro store is never treated as B2G.
            if(!IsB2Gorder(custSegment, webcode)) bcOrder.shippingChargeAmount = Convert.ToDouble(OrderHeader["shippingamount"]);
            // Cut to 35 characters, and its notice joins the others collected in orderRemarks.
            bcOrder.yourReference = CutToLengthAndOutputMessage(Convert.ToString(OrderHeader["customerreference"]), 35, "yourReference", out message);
            orderRemarks += message;

            bcOrder.customerSegment = custSegment;
            bcOrder.customSalesOrderLines = new List<Customsalesorderline>();

            // orderRemarks holds the notices of every cut call above.
            if (!string.IsNullOrEmpty(orderRemarks)) // bigger than normal length, append to remark
            {
                // Cut notices follow the customer comment after one space, e.g. comment "Ring
                // bell" plus a city notice gives "Ring bell sellToCity is cut. Original text was:
                // ...".
                bcOrder.orderRemark = bcOrder.orderRemark + " " + orderRemarks;
            }
            string magentoPaymenttype = Convert.ToString(OrderHeader["paymenttype"]);
            // The default method code comes from the PaymentMethodCodes list, keyed by the raw
            // payment type.
            bcOrder.paymentMethodCode = PaymentMethodCodes.GetMapping(Convert.ToString(OrderHeader["paymenttype"]), "", true);
            // GetPaymenttype returns an empty provider for every type except "terminal5", so this
            // is usually empty until a PaymentConfig match sets a value.
            bcOrder.paymentProvider = GetPaymenttype(Convert.ToString(OrderHeader["paymenttype"]), bcOrder.shipToCountry);
            bcOrder.paymentTransactionId = Convert.ToString(OrderHeader["paymenttransaction"]);
            // Commas become dots before an invariant-culture parse, so "1234,50" and "1234.50"
            // both give 1234.5.
            bcOrder.reservedPaymentAmount = Convert.ToDouble(OrderHeader["ordertotal"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

            // A non-empty transaction id sets the terms to WEBPAY; a matching PaymentConfig below
            // replaces the terms again.
            if (!string.IsNullOrEmpty(Convert.ToString(OrderHeader["paymenttransaction"])))
            {
                bcOrder.paymentTermsCode = "WEBPAY";
            }
            if (bcOrder.paymentProvider.ToLower() == "banktransfer")
            {
                bcOrder.paymentTermsCode = "PREPAY";
            }

            // Console output records the payment fields before and after the PaymentConfig
            // override.
            Console.WriteLine("Orderno:" + bcOrder.externalDocumentNumber);
            Console.WriteLine("Orderno:" + webcode);
            Console.WriteLine("Old paymentMethodCode: " + bcOrder.paymentMethodCode);
            Console.WriteLine("Old paymentProvider: " + bcOrder.paymentProvider);
            Console.WriteLine("Old paymentTermsCode: " + bcOrder.paymentTermsCode);

            // A match needs exact, case-sensitive equality of store and raw payment type; without
            // one, the values set above stay.
            var paym = paymentConfigurations.Where(x => x.WebsiteCode == webcode && x.MagentoPaymenttype == magentoPaymenttype).FirstOrDefault();
            if (paym != null)
            {
                bcOrder.paymentMethodCode = paym.PaymentMethod;
                bcOrder.paymentProvider = paym.PaymentProvider;
                bcOrder.paymentTermsCode = paym.PaymentTermsCode;

                Console.WriteLine("New paymentMethodCode: " + bcOrder.paymentMethodCode);
                Console.WriteLine("New paymentProvider: " + bcOrder.paymentProvider);
                Console.WriteLine("New paymentTermsCode: " + bcOrder.paymentTermsCode);


                // The invoice payment comment is set only when the configured code is non-empty.
                string invCode = GetInvoiceCommentCode(bcOrder.shipToCountry, paym.InvoiceCode);
                if (!string.IsNullOrEmpty(invCode))
                {
                    bcOrder.invoicePaymentComment = invCode;
                }
            }

            // Notes are appended in a fixed order: country mismatch, freight check,
            // delivery-country notice, and oversell details after the line loop.
            if (bcOrder.sellToCountry != bcOrder.shipToCountry)
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " Note: Invoice country is different from delivery country";
            }

            // These four stores get a freight-check note; they are also the only stores for which
            // MapCurrency passes a currency through.
            if (webcode == "Teldevel.ie Website - Teldevel.ie Store View"
                || webcode == "Belratia.com Website - Belratia.com Store View"
                || webcode == "Belratia.es Website - Belratia.es Store View"
                || webcode == "Belratia.it Website - Belratia.it Store View")
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " Please check freight";
            }


            // ToUpper makes the country comparison case-insensitive, so "ax" also gets the note.
            if (bcOrder.shipToCountry.ToUpper() == "AX")
            {
                bcOrder.orderRemark = bcOrder.orderRemark + " OBS: Delivery country is åland";
            }


            //add item lines
            double redeemsum = 0;
            double redeemRewardPoints = 0;
            // Decided once for the whole order; besides B2B, it also covers B2G segments and
            // forced price removal, provided a customer number exists or prices are forced off.
            bool b2bOrder = ResolveIfOrderIsB2B(custSegment, bcOrder.customerNumber, forceRemovePrices);

            bool hasPreOrderLines = false;
            bool needOverSell = false;
            string oversellString = "";
            string possibleShipDate = "";
            
            // Must run before the loop, because it rewrites the linediscountamount values the loop
            // reads.
            CheckOrderForThreeForTwoDiscounts();

            // Each row yields at most one line, in table order; header-level results such as
            // currency and pre-order date are gathered along the way.
            foreach (System.Data.DataRow row in OrderLines.Rows)
            {
                var line = new Customsalesorderline();

                line.lineType = "Item";

                line.lineObjectNumber = OrderHelper.CleanItemnumber( row["itemnumber"].ToString());

                // Rows whose cleaned item number is empty are skipped entirely, so their stock,
                // discount and points are not counted.
                if (String.IsNullOrEmpty(line.lineObjectNumber)) continue;
                string message2 = "";
                line.campaignCode = CutToLengthAndOutputMessage(row["linediscountcode"].ToString(), 50, "linediscountcode", out message2);
                string preorderdate = row["preorderdate"].ToString();
                string backorderitem = row["backorderitem"].ToString();
                bool isPreOrderLine = false;

                // A line counts as pre-order only when backorderitem is "true" in any casing and a
                // pre-order date is present and parses.
                if (!string.IsNullOrEmpty(backorderitem) 
                    && backorderitem.ToLower() == "true" 
                    && !string.IsNullOrEmpty(preorderdate))
                {
                    // A date that fails to parse throws before any flag is set, and the catch lets
                    // the row continue as an ordinary line.
                    try
                    {
                        DateTime dtTime = Convert.ToDateTime(preorderdate);
                        hasPreOrderLines = true;    
                        isPreOrderLine = true;
                        // Keeps the earliest pre-order date across all lines; it is stored as
                        // yyyy-MM-dd and re-parsed for each later comparison.
                        if (string.IsNullOrEmpty(possibleShipDate))
                        {
                            possibleShipDate = dtTime.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            DateTime dtCurPosDate = Convert.ToDateTime(possibleShipDate);
                            if (dtTime < dtCurPosDate)
                            {
                                possibleShipDate = dtTime.ToString("yyyy-MM-dd");
                            }
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                }

                double unitprice = Convert.ToDouble(row["unitprice"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                // A negative price turns the line into G/L account 96006 carrying that price, even
                // on B2B orders.
                if (unitprice < 0)
                {
                    line.lineObjectNumber = "96006";
                    line.lineType = "G/L account";
                    line.unitPrice = unitprice;
                }
                else if (b2bOrder)
                {
                    // On B2B orders, only lines with a discount code get a price; the others keep
                    // the line object's default unitPrice.
                    if (!string.IsNullOrEmpty(line.campaignCode))
                    {
                        line.unitPrice = unitprice;
                    }
                }
                else
                {
                    line.unitPrice = unitprice;
                }

                // Item 100199 becomes G/L account 96005 with its price whatever the order type. A
                // negative-priced 100199 was already renamed to 96006, so it does not match here.
                if (line.lineObjectNumber == "100199")
                {
                    line.lineObjectNumber = "96005";
                    line.lineType = "G/L account";
                    line.unitPrice = unitprice;
                }
                line.quantity = Convert.ToDouble(row["qty"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                // An empty stock value skips the oversell check.
                if (row["stock"] != DBNull.Value)
                {
                    double stock = Convert.ToDouble(row["stock"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    // Oversell is recorded only for back-order lines that are not pre-order lines,
                    // e.g. quantity 5 against stock 2 adds "Item:<number> 5/2 ".
                    if (line.quantity > stock && backorderitem.ToLower() == "true" && !isPreOrderLine)
                    {
                        oversellString += $"Item:{line.lineObjectNumber} {line.quantity}/{stock} ";
                        needOverSell = true;

                    }
                }
                
                line.description = row["description"].ToString();
                line.currencyCode = MapCurrency(row["currency"].ToString(), webcode);
                // The order currency is rewritten for every line, so the last mapped line decides
                // it; stores outside MapCurrency's list give an empty code.
                bcOrder.currencyCode = MapCurrency(row["currency"].ToString(), webcode);

                double linediscountamount = Convert.ToDouble(row["linediscountamount"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                double linediscount = Convert.ToDouble(row["linediscount"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                // Points are summed across lines and feed the redeemed-points line added after the
                // loop.
                double linepointsused = Convert.ToDouble(row["lineredeemedpoints"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                redeemsum = redeemsum + linediscountamount;
                redeemRewardPoints = redeemRewardPoints + linepointsused;

                // When both a percentage and an amount are above zero, the amount block runs
                // second and its values replace the percentage ones.
                if (linediscount > 0)
                {
                    line.campaignCode = CutToLengthAndOutputMessage(row["linediscountcode"].ToString(), 50, "linediscountcode", out message2);
                    line.campaignType = "PercentDisc";
                    line.campaignValue = linediscount;
                    line.lineDiscountCalculation = "%";
                    line.lineDiscountValue = linediscount;
                }
                if (linediscountamount > 0)
                {
                    line.campaignCode = CutToLengthAndOutputMessage(row["linediscountcode"].ToString(), 50, "linediscountcode", out message2);
                    line.campaignType = "AmountDisc";
                    line.campaignValue = linediscountamount;
                    line.lineDiscountCalculation = "Amount";
                    line.lineDiscountValue = linediscountamount;
                }

                bcOrder.customSalesOrderLines.Add(line);

            }
            // The earliest pre-order date goes on every Item line, including lines that were not
            // pre-order; G/L account lines get no dates.
            if (hasPreOrderLines)
            {
                bcOrder.orderTypeBi = "M2 PREORDER";
                foreach (Customsalesorderline line in bcOrder.customSalesOrderLines)
                {
                    if (line.lineType == "Item")
                    {
                        line.custReqDeliveryDate = possibleShipDate;
                        line.shipmentDate = possibleShipDate;
                        bcOrder.custReqDeliveryDate = possibleShipDate;
                        bcOrder.shipmentDate = possibleShipDate;
                    }
                }
            }

            // Checked after the pre-order block, so an order with both conditions ends with
            // ALLOWOVERSELL as its orderTypeBi.
            if (needOverSell)
            {
                bcOrder.orderTypeBi = "ALLOWOVERSELL";
                bcOrder.orderRemark = bcOrder.orderRemark + oversellString ;
            }

            // The header points total only decides whether the line is added. The amount is the
            // summed line points, e.g. 120.456 and 30 give a unit price of -150.46.
            if (Convert.ToDouble(OrderHeader["rewardpointsused"].ToString().Replace(",", "."), CultureInfo.InvariantCulture) > 0)
            {
                double redeemsumr = Math.Round(redeemRewardPoints, 2);
                Customsalesorderline line = new Customsalesorderline();
                line.unitPrice = redeemsumr * -1;
                line.lineObjectNumber = "96008";
                line.lineType = "G/L account";
                line.quantity = 1.0;
                line.description = "Redeemed points";
                line.currencyCode = bcOrder.currencyCode;
                bcOrder.customSalesOrderLines.Add(line);
            }

            // A zero shipping charge on a non-B2G order adds a zero-price free-freight line. B2G
            // orders never had the charge assigned and get no such line.
            if (bcOrder.shippingChargeAmount == 0 && !IsB2Gorder(custSegment, webcode))
            {
                Customsalesorderline line = new Customsalesorderline();
                line.unitPrice = 0.00;
                line.lineObjectNumber = "25310";
                line.lineType = "G/L account";
                line.quantity = 1.0;
                line.description = "Free freight";
                line.currencyCode = bcOrder.currencyCode;
                bcOrder.customSalesOrderLines.Add(line);
            }
            return bcOrder;
        }

        /// <summary>
        /// Builds an HTML summary of the computed codes, ship-to country, shipping product and
        /// store, and sends it through MailManager to a fixed recipient list.
        /// </summary>
        private void SendDeliveryMappingErrorMail(string ordernumber, string shippingAgentCodeV2, string shippingAgentServiceCodeV2, string shipToCountry, string shippingproduct, string webcode)
        {
            string subject = "Mapping Error: M2 > BC - " + ordernumber;
            string body = @$"<html>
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

            CCUtilities.Helpers.MailManager.SendMail(new List<string> { "it@company.example" }, subject, body);
        }

        /// <summary>
        /// The fixed store check runs first, so a B2G segment on that store still returns false.
        /// Otherwise the segment is compared case-insensitively with "B2G".
        /// </summary>
        private bool IsB2Gorder(string segment ,string website)
        {
            // The store check comes first, so Quataro orders always get shipping charged and a
            // free-freight line when the charge is zero.
            if (website == "Quataro Website - Quataro Store View") 
            {
                return false; // quataro b2g is never free shippping
            }
            else
            {
                if (segment.ToUpper() == "B2G") return true;
                return false;   
            }
        }

        /// <summary>
        /// forceRemovePrices wins outright. Otherwise a customer number is required, so a B2B
        /// segment without a customer number returns false and its lines keep their prices.
        /// </summary>
        private bool ResolveIfOrderIsB2B(string segment,string debitorno, bool forceRemovePrices)
        {
            if (forceRemovePrices) return true;
            if (String.IsNullOrEmpty(debitorno)) return false;
            
            if (segment.ToUpper() == "B2B") return true;
            if (segment.ToUpper() == "B2G") return true;
            return false;
        }

        /// <summary>
        /// Same cut rule as elsewhere: over-long text keeps length - 1 characters, e.g. 21
        /// characters with limit 20 keep 19, and the notice names the field and the full original.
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

        /// <summary>
        /// Mutates and returns the same order object; merging applies only when the agent code is
        /// exactly "BRING" or "DHL".
        /// </summary>
        private BCCustomOrder FormatDeliveryAddress(BCCustomOrder bcOrder)
        {
            //Address lines must be max 30 chars long for bring - merge into line1
            if (bcOrder.shippingAgentCode == "BRING")
            {
                bcOrder.shipToAddressLine1 = bcOrder.shipToAddressLine1 + " " + bcOrder.shipToAddressLine2;
                bcOrder.shipToAddressLine2 = "";
            }

            //Address lines must be max 30 chars long for dhl - merge into line1
            if (bcOrder.shippingAgentCode == "DHL")
            {
                bcOrder.shipToAddressLine1 = bcOrder.shipToAddressLine1 + " " + bcOrder.shipToAddressLine2;
                bcOrder.shipToAddressLine2 = "";
            }

            bcOrder.shipToAddressLine1 = bcOrder.shipToAddressLine1.Trim();

            return bcOrder;
        }

        /// <summary>
        /// Person and company are combined with the company first; a company equal to the name,
        /// ".", or shorter than two characters is ignored, and both empty give "no name".
        /// </summary>
        private string GetToName(string name, string company)
        {
            if (name.ToLower().Trim() == company.ToLower().Trim()) company = "";
            if (company.ToLower().Trim() == "." || company.Length < 2) company = "";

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

        /// <summary>
        /// Returns the first non-empty value in the order reference, name, company, bill-to name,
        /// or "" when all are empty.
        /// </summary>
        private string GetCustomerReference(string name, string company, string customerreference, string billtoname, string shippingParcelshop)
        {
            if (!string.IsNullOrEmpty(customerreference)) return customerreference;
            if (!string.IsNullOrEmpty(name)) return name;
            if (!string.IsNullOrEmpty(company)) return company;
            if (!string.IsNullOrEmpty(billtoname)) return billtoname;
            return "";
        }

        /// <summary>
        /// Tries the exact key "COUNTRY_method" first, then the country alone, and returns "" when
        /// neither gives a value. Only the country is upper-cased, so the method part must match as
        /// stored.
        /// </summary>
        private string MapShippingAgentCode(string deliveryCountry, string deliverymethod,string webcode)
        {
            // One fixed store is looked up under the country key "SIN", whatever the real delivery
            // country.
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View") deliveryCountry = "SIN";

            deliveryCountry = deliveryCountry.ToUpper();
            string AgentCode = DeliveryMappingList.GetMapping(deliveryCountry + "_" + deliverymethod, string.Empty, true);
            if (!string.IsNullOrEmpty(AgentCode)) return AgentCode;

            AgentCode = DeliveryMappingList.GetMapping(deliveryCountry , string.Empty, true);
            if (!string.IsNullOrEmpty(AgentCode)) return AgentCode;

            return "";
        }

        private string MapShippingAgentServiceCode(string deliveryCountry, string deliverymethod, string webcode)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View") deliveryCountry = "SIN";

            deliveryCountry = deliveryCountry.ToUpper();
            string service = DeliveryMappingType.GetMapping(deliveryCountry + "_" + deliverymethod, string.Empty, true);
            if (!string.IsNullOrEmpty(service)) return service;

            service = DeliveryMappingType.GetMapping(deliveryCountry , string.Empty, true);
            if (!string.IsNullOrEmpty(service)) return service;

            return "";
        }

        /// <summary>
        /// Searches from most to least specific: country_segment_method, country_method, method
        /// alone, then country alone. For example "DK", "B2C" and "home" try "DK_B2C_home",
        /// "DK_home", "home", then "DK".
        /// </summary>
        private string MapShippingAgentCodeV2(string deliveryCountry, string deliverymethod, string webcode, string customerSegment)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View") deliveryCountry = "SIN";

            string agentKeyWithSegment = deliveryCountry + "_" + customerSegment + "_" + deliverymethod;
            string agentKeyNoSegment = deliveryCountry + "_" + deliverymethod;
            string keyCountry = deliveryCountry;
            string keyMethod = deliverymethod;

            string agentCode = "";

            agentCode = SearchMappingsheet(agentKeyWithSegment, DeliveryMappingListV2);
            if(string.IsNullOrEmpty(agentCode)) agentCode = SearchMappingsheet(agentKeyNoSegment, DeliveryMappingListV2);
            // The method-only key is tried before the country-only key, so a pattern matching the
            // method takes precedence over a country fallback.
            if (string.IsNullOrEmpty(agentCode)) agentCode = SearchMappingsheet(keyMethod, DeliveryMappingListV2);
            if (string.IsNullOrEmpty(agentCode)) agentCode = SearchMappingsheet(keyCountry, DeliveryMappingListV2);

            //end of search

            if (!string.IsNullOrEmpty(agentCode)) return agentCode;
            
           return "UNKNOWN";
            
        }

        /// <summary>
        /// Each mapping key is used as a case-insensitive regular expression against the search
        /// key, and the first key in the Mappings enumeration order that matches returns its value.
        /// </summary>
        private string SearchMappingsheet(string searchKey, MappingList mappinglist)
        {
           
            foreach(string key in mappinglist.Mappings.Keys)
            {
                string value = mappinglist.Mappings[key].ToString();

                // Regex.Match finds the pattern anywhere in the search key unless it is anchored.
                // A pattern "DK" therefore already answers the segment-specific search for
                // "DK_B2C_home", and an invalid pattern makes Regex throw ArgumentException.
                if (Regex.Match(searchKey, key, RegexOptions.IgnoreCase).Success)
                {
                    return value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same key order and regex search as MapShippingAgentCodeV2, but against the
        /// service list.
        /// </summary>
        private string MapShippingAgentServiceCodeV2(string deliveryCountry, string deliverymethod, string webcode, string customerSegment)
        {
            if (webcode == "Galvodex.fi Website - Galvodex.fi Store View") deliveryCountry = "SIN";

            string serviceKeyWithSegment = deliveryCountry + "_" + customerSegment + "_" + deliverymethod;
            string serviceKeyNoSegment = deliveryCountry + "_" + deliverymethod;
            string keyCountry = deliveryCountry;
            string keyMethod = deliverymethod;

            string serviceCode = "";

            serviceCode = SearchMappingsheet(serviceKeyWithSegment, DeliveryMappingTypeV2);
            if (string.IsNullOrEmpty(serviceCode)) serviceCode = SearchMappingsheet(serviceKeyNoSegment, DeliveryMappingTypeV2);
            if (string.IsNullOrEmpty(serviceCode)) serviceCode = SearchMappingsheet(keyMethod, DeliveryMappingTypeV2);
            if (string.IsNullOrEmpty(serviceCode)) serviceCode = SearchMappingsheet(keyCountry, DeliveryMappingTypeV2);




            if (!string.IsNullOrEmpty(serviceCode)) return serviceCode;

            return "UNKNOWN";
        }

        /// <summary>
        /// Passes the line currency through only for four named stores; any other store gets an
        /// empty currency code.
        /// </summary>
        private string MapCurrency(string currency,string store)
        {
            switch(store)
            {
                case "Belratia.com Website - Belratia.com Store View": 
                    return currency;
                case "Teldevel.ie Website - Teldevel.ie Store View":
                    return currency;
                case "Belratia.es Website - Belratia.es Store View":
                    return currency;
                case "Belratia.it Website - Belratia.it Store View":
                    return currency;
                default:
                    return "";
            }
        }


        /// <summary>
        /// Every path except "terminal5" ends with an empty string.
        /// </summary>
        private string GetPaymenttype(string paymenttype, string countryCode)
        {
            string type = "";
            if (countryCode.ToLower() == "fi" && paymenttype == "banktransfer")
            {
                type = "checkmo";
            }

            if (countryCode.ToLower() == "nl" && paymenttype == "banktransfer")
            {
                type = "checkmo";
            }

            if (paymenttype == "terminal5") return "Swish";

            // A Finnish or Dutch bank transfer first gets "checkmo", which this line clears again.
            if (type == "checkmo") type = "";

            return type;
        }


        /// <summary>
        /// Returns the configured invoice code unchanged; the delivery country does not affect the
        /// result.
        /// </summary>
        private string GetInvoiceCommentCode(string deliveryCountry, string invoiceCode)
        {
            return invoiceCode;
        }

        /// <summary>
        /// Spreads the total discount amount of all lines whose discount code contains "qdiscount"
        /// evenly across those lines. For example, amounts 6, 0 and 0 become 2 each. The rows are
        /// edited in place, so a second call leaves the values unchanged.
        /// </summary>
        private void CheckOrderForThreeForTwoDiscounts()
        {
            // An empty table returns here; a table without matching lines computes 0/0 below, but
            // the write loop then has no rows.
            if (OrderLines.Rows.Count == 0) return;

            double orderDiscount = 0;

            List<int> head_qlines = new List<int>();
            foreach (int idx in Enumerable.Range(0, OrderLines.Rows.Count))
            {
                System.Data.DataRow row = OrderLines.Rows[idx];

                // The code test is case-insensitive and matches "qdiscount" anywhere in the code.
                if (row["linediscountcode"].ToString().ToLower().Contains("qdiscount"))
                {
                    head_qlines.Add(idx);
                    orderDiscount += Convert.ToDouble(row["Linediscountamount"].ToString().Replace(",", "."), CultureInfo.InvariantCulture);
                }
            }

            // The share is rounded to five decimals, e.g. 10 over 3 lines gives 3.33333 on each
            // line.
            double DiscountPerPiece = orderDiscount / head_qlines.Count;
            DiscountPerPiece = Math.Round(DiscountPerPiece, 5);

            // Every column is made writable so the assignment below does not fail on a read-only
            // column; the change stays on the table afterwards.
            foreach (System.Data.DataColumn column in OrderLines.Columns)
            {
                column.ReadOnly = false;
            }

            foreach (int idx in head_qlines)
            {
                double linediscount = Convert.ToDouble(OrderLines.Rows[idx]["Linediscountamount"]);
                linediscount = DiscountPerPiece;
                linediscount = Math.Round(linediscount, 5);
                OrderLines.Rows[idx]["Linediscountamount"] = linediscount;
            }
        }
    }
}
