/*
 * Converts a marketplace order into a BCCustomOrder using mapping lists keyed by channel id. The
 * customer and bill-to numbers both come from the channel account mapping, while the sell-to
 * fields stay empty, so each channel stands in as the customer. Every order line becomes an Item
 * line, and the shipping amount is appended as a G/L Account line. Prices, commissions and
 * shipping are all divided by a per-channel rate taken from another mapping list.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.Helpers;
using ValsaTor.ShoppingFeed.Models;
using ValsaTor.Wms.Models.BC;
using System;
using System.Data.SqlClient;
using System.Globalization;

namespace ValsaTor.Order.Mappers.BC
{
    public class ShoppingFeedOrderMapper
    {
        private MappingList ChannelAccountNumbers { get; set; }
        private MappingList ChannelNames { get; set; }
        /// <summary>
        /// Numeric text per channel, parsed with the invariant culture and used as a divisor for
        /// every amount; a channel without an entry uses 1.
        /// </summary>
        private MappingList ChannelVatRates { get; set; }

        private DBFacade DBFacade { get; set; }

        public ShoppingFeedOrderMapper(MappingLists mappingLists)
        {
            ChannelAccountNumbers = mappingLists.GetMappingList("ShoppingFeedChannelAccounts");
            ChannelNames = mappingLists.GetMappingList("ShoppingFeedChannelName");
            ChannelVatRates = mappingLists.GetMappingList("ShoppingFeedChannelVatRates");
            DBFacade = new DBFacade(false);
        }

        /// <summary>
        /// bcOrdernumber becomes the order number directly. orderType is fixed at 0 and orderBroker
        /// at Marketplace.
        /// </summary>
        public BCCustomOrder DoMapping(ShoppingFeedOrder order, string bcOrdernumber)
        {
            // The ship-to phone falls back to the mobile number when the phone is null or empty.
            // The free text in ShippingAddress.Other is used as both the remark and your
            // reference.
            BCCustomOrder bcOrder = new()
            {
                // General Info

                number = bcOrdernumber,
                externalDocumentNumber = order.Reference,

                // BillTo & SellTo
                customerName1 = "",

                sellToAddressLine1 = "",
                sellToAddressLine2 = "",
                sellToPostCode = "",
                sellToCity = "",
                sellToCountry = "",
                sellToPhoneNumber = "",
                sellToEmail = "",
                glnNo = "",

                // Ship To
                shipToName = order.ShippingAddress.FirstName + " " + order.ShippingAddress.LastName,
                shipToAddressLine1 = order.ShippingAddress.Street,
                shipToAddressLine2 = order.ShippingAddress.Street2,
                shipToPostCode = order.ShippingAddress.PostalCode,
                shipToCity = order.ShippingAddress.City,
                shipToCountry = order.ShippingAddress.Country,
                shipToContact = order.ShippingAddress.FirstName + " " + order.ShippingAddress.LastName,
                shipToEmail = order.ShippingAddress.Email,
                shipToPhoneNo = string.IsNullOrEmpty(order.ShippingAddress.Phone) ? order.ShippingAddress.MobilePhone : order.ShippingAddress.Phone,
                shipToState = order.ShippingAddress.Province,
                shipToCode = "",
                customerNumber = ChannelAccountNumbers.GetMapping(order.ChannelId.ToString(), ""),
                billToCustomerNumber = ChannelAccountNumbers.GetMapping(order.ChannelId.ToString(), ""),

                orderBroker = "Marketplace",
                orderType = "0",


                orderRemark = order.ShippingAddress.Other,
                paymentProvider = "",
                paymentTransactionId = "",
                yourReference = order.ShippingAddress.Other,
                customSalesOrderLines = new(),
            };


            // Convert

            double currencyConverter = double.Parse(ChannelVatRates.GetMapping(order.ChannelId.ToString(), "1"), CultureInfo.InvariantCulture);

            // Mapping for OrderlinesList
            foreach (var item in order.OrderLines)
            {
                Customsalesorderline soLine = new();

                soLine.lineType = "Item";

                // Here we meed to do a conversion, to avoid different Vat, for DKK and SEK                 
                soLine.unitPrice = item.Price / currencyConverter;

                soLine.quantity = item.Quantity;

                // A null commission counts as 0 and becomes the line discount, divided like the
                // price. With a rate of 1.25, a price of 125 becomes 100 and a commission of 25
                // becomes 20.
                soLine.lineDiscountValue = (item.Commission ?? 0) / currencyConverter;

                soLine.lineObjectNumber = item.Reference;

                // The item name is cut to 99 characters for the line description.
                soLine.description = item.Name.CutToLength(99);

                bcOrder.customSalesOrderLines.Add(soLine);
            }

            // Shipping Costs

            Customsalesorderline soCharge = new();
            // Shipping becomes one G/L Account line with a fixed account number and quantity 1,
            // priced at the shipping amount divided by the same channel rate.
            soCharge.lineObjectNumber = "25310";
            soCharge.lineType = "G/L Account";
            soCharge.quantity = 1;
            soCharge.unitPrice = (order.Payment.ShippingAmount / currencyConverter);
            bcOrder.customSalesOrderLines.Add(soCharge);

            return bcOrder;
        }
    }
}
