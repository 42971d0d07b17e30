/*
 * Reads an inbound order XML file into one of three order models, chosen by a country code, and
 * turns it into a BCCustomOrder with header, sell-to, ship-to and item lines. The constructor
 * deserializes the file and fills only the model field for that code: "SE" fills InDocumentSE,
 * "NO" fills InDocumentNO, and any other code fills InDocument. The caller must then call the
 * matching method, DoMappingSE, DoMappingNO or DoMapping, because each one reads only its own
 * field. Each mapping method also stores its result in bcOrder and returns the order number, buyer
 * endpoint ID and buyer country through out parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using ValsaTor.BC.Models.Requests;
using ValsaTor.Helpers;
using ValsaTor.Lasernet.Models;
using ValsaTor.Order.Models.Inboound.BC.TrueCommerceNO;
using ValsaTor.Order.Models.Inbound.TrueCommerce;
using ValsaTor.Order.Models.Inbound.TrueCommerceSE;
using Header = ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader;

namespace ValsaTor.Order.Mappers
{
    public class TrueCommerceOrderMapper
    {


        /// <summary>
        /// Filled by the constructor for any country code other than "SE" or "NO". It is read by
        /// DoMapping and GetCvrAndLanguage.
        /// </summary>
        public Models.Inbound.TrueCommerce.Order InDocument;
        /// <summary>
        /// Filled only for country code "SE" and read only by DoMappingSE.
        /// </summary>
        public Models.Inbound.TrueCommerceSE.Order InDocumentSE;
        /// <summary>
        /// Filled only for country code "NO" and read only by DoMappingNO.
        /// </summary>
        public Order.Models.Inboound.BC.TrueCommerceNO.Order InDocumentNO;
        /// <summary>
        /// Every call to a mapping method replaces this with a new order, so it holds the result of
        /// the latest call.
        /// </summary>
        public BCCustomOrder bcOrder;
        public ShippingEmail shippingEmail;
        public Header ApportTelegram;

        /// <summary>
        /// Leaves all document fields null, so a mapping method needs its matching public field set
        /// before it is called.
        /// </summary>
        public TrueCommerceOrderMapper()
        {

        }

        /// <summary>
        /// The indoc argument is a file path that StreamReader opens as UTF-8, not XML text. The
        /// country code match is exact and case-sensitive, so "se" falls through to the default
        /// model.
        /// </summary>
        public TrueCommerceOrderMapper(string indoc, string countryCode)
        {

            if (countryCode == "SE")
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(indoc, Encoding.UTF8))
                {
                    // Each branch builds a serializer for its own model type, so the file's root
                    // element must fit that model or Deserialize throws.
                    XmlSerializer serializer = new XmlSerializer(typeof(Models.Inbound.TrueCommerceSE.Order));
                    this.InDocumentSE = (Models.Inbound.TrueCommerceSE.Order)serializer.Deserialize(reader);
                }
            }
            else if (countryCode == "NO")
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(indoc, Encoding.UTF8))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Order.Models.Inboound.BC.TrueCommerceNO.Order));
                    this.InDocumentNO = (Order.Models.Inboound.BC.TrueCommerceNO.Order)serializer.Deserialize(reader);
                }
            }
            else
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(indoc, Encoding.UTF8))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Models.Inbound.TrueCommerce.Order));
                    this.InDocument = (Models.Inbound.TrueCommerce.Order)serializer.Deserialize(reader);
                }
            }

        }

        /// <summary>
        /// Returns the buyer endpoint ID from the default model, so it works only after
        /// construction with a code other than "SE" or "NO".
        /// </summary>
        public string GetCvrAndLanguage()
        {
            return InDocument.BuyerCustomerParty.Party.EndpointID.Text;
        }

        /// <summary>
        /// Country is used only as the fallback buyer country. Path.GetFileName keeps only the last
        /// path segment, so "in/DK" gives "DK".
        /// </summary>
        public BCCustomOrder DoMapping(string Country, out string buyerOrderNumber, out string buyerGLN, out string buyerCountry)
        {
            Country = System.IO.Path.GetFileName(Country);
            buyerOrderNumber = InDocument.ID.Text;
            buyerGLN = InDocument.BuyerCustomerParty.Party.EndpointID.Text;
            // Any exception while reading the buyer postal country, such as a missing address or
            // country element, falls back to the Country argument.
            try
            {
                buyerCountry = InDocument.BuyerCustomerParty.Party.PostalAddress.Country.IdentificationCode;
            }
            catch (Exception ex)
            {
                buyerCountry = Country;
            }

            bcOrder = new BCCustomOrder();

            bcOrder.customSalesOrderLines = new List<Customsalesorderline>();
            // Orders from this model are marked B2B, while DoMappingSE and DoMappingNO mark theirs
            // B2G.
            bcOrder.customerSegment = "B2B";

            bcOrder.number = "";
            bcOrder.externalDocumentNumber = InDocument.ID.Text;
            // The buyer's order ID serves as both the external document number and your reference.
            bcOrder.yourReference = bcOrder.externalDocumentNumber;
            bcOrder.orderDate = OrderHelper.GetBCdate(InDocument.IssueDate);

            bcOrder.orderBroker = "Order Portal";

            // The endpoint scheme decides the target field. A scheme such as "DK:VAT" contains
            // "vat" once lowercased and fills vatRegistrationNo; any other scheme fills glnNo.
            // Only one of the two fields is set.
            if (InDocument.BuyerCustomerParty.Party.EndpointID.SchemeID.ToLower().Contains("vat"))
            {
                bcOrder.vatRegistrationNo = InDocument.BuyerCustomerParty.Party.EndpointID.Text;
            }
            else
            {
                bcOrder.glnNo = InDocument.BuyerCustomerParty.Party.EndpointID.Text;
            }


            bcOrder.sellToEmail = InDocument.BuyerCustomerParty.Party.Contact.ElectronicMail;
            bcOrder.sellToContactName = InDocument.BuyerCustomerParty.Party.Contact.Name;
            bcOrder.sellToPhoneNumber = InDocument.BuyerCustomerParty.Party.Contact.Telephone;


            if (InDocument.BuyerCustomerParty != null && InDocument.BuyerCustomerParty.Party != null)
            {
                // If reading the delivery data throws, the ship-to fields set before the failure
                // are kept and shipToName is overwritten with a marker text, so the order is still
                // produced.
                try
                {
                    // Each ?? turns a missing value into an empty string. A missing Delivery,
                    // DeliveryLocation, Address or Country element still throws and lands in the
                    // catch below.
                    bcOrder.shipToName = InDocument.Delivery.DeliveryLocation.Description ?? "";
                    bcOrder.shipToAddressLine1 = InDocument.Delivery.DeliveryLocation.Address.StreetName ?? "";
                    bcOrder.shipToAddressLine2 = "";
                    bcOrder.shipToCity = InDocument.Delivery.DeliveryLocation.Address.CityName ?? "";
                    bcOrder.shipToState = "";
                    bcOrder.shipToPostCode = InDocument.Delivery.DeliveryLocation.Address.PostalZone ?? "";
                    bcOrder.shipToCountry = InDocument.Delivery.DeliveryLocation.Address.Country.IdentificationCode ?? "";

                    // The ship-to contact fields are set only when the delivery party has a
                    // contact; otherwise they keep the values BCCustomOrder starts with.
                    if (InDocument.Delivery.DeliveryParty.Contact != null)
                    {
                        bcOrder.shipToContact = InDocument.Delivery.DeliveryParty.Contact.Name ?? "";
                        bcOrder.shipToEmail = InDocument.Delivery.DeliveryParty.Contact.ElectronicMail ?? "";
                        bcOrder.shipToPhoneNo = InDocument.Delivery.DeliveryParty.Contact.Telephone ?? "";
                    }
                }
                catch (Exception e) 
                { 
                    bcOrder.shipToName = "Ship To Data Missing";
                }

            }
            bcOrder.customerName1 = InDocument.BuyerCustomerParty.Party.PartyName.Name;
            // The ?. operator leaves these sell-to fields null, instead of throwing, when the
            // buyer has no postal address.
            bcOrder.sellToAddressLine1 = InDocument.BuyerCustomerParty.Party.PostalAddress?.StreetName;
            bcOrder.sellToAddressLine2 = "";
            bcOrder.sellToCity = InDocument.BuyerCustomerParty.Party.PostalAddress?.CityName;
            // Takes buyerCountry, so it carries the Country fallback when the buyer address had no
            // country.
            bcOrder.sellToCountry = buyerCountry;
            bcOrder.sellToState = "";
            bcOrder.sellToPostCode = InDocument.BuyerCustomerParty.Party.PostalAddress?.PostalZone;

            // reservedPaymentAmount is set only when the order carries an anticipated total; the
            // payable amount is already numeric in the model.
            if (InDocument.AnticipatedMonetaryTotal != null)
            {
                double val = InDocument.AnticipatedMonetaryTotal.PayableAmount.Text;
                bcOrder.reservedPaymentAmount = val;
            }


            // Each order line becomes one Item line, and the lines keep the document's order.
            foreach (Order.Models.Inbound.TrueCommerce.OrderLine line in InDocument.OrderLine)
            {
                Customsalesorderline row = new Customsalesorderline();


                // A line without a seller item identification aborts the whole mapping with an
                // exception, so no partial order is returned.
                if (line.LineItem.Item.SellersItemIdentification == null)
                {
                    throw new System.Exception("Itemnumber not present");
                }
                else
                {
                    row.lineObjectNumber = OrderHelper.CleanItemnumber(line.LineItem.Item.SellersItemIdentification.ID.Text);
                }

                // Commas become dots before the value is parsed with the invariant culture, so
                // both "2,5" and "2.5" give 2.5.
                row.quantity = Convert.ToDouble(line.LineItem.Quantity.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                // The item name is stripped of n/a markers and then cut to at most 100 characters.
                row.description = HelperFunctions.CutToLength(RemoveCustomerDescriptions(line.LineItem.Item.Name), 100);
                // The line ID text must be a whole number, for example "10" gives 10, or Convert
                // throws.
                row.lineNumber = Convert.ToInt32(line.LineItem.ID.Text);
                row.lineType = "Item";
                bcOrder.customSalesOrderLines.Add(row);
            }

            return bcOrder;

        }

        /// <summary>
        /// Removes the markers "n/a" and "N/A" anywhere in the name and trims both ends, so "Bolt
        /// n/a " becomes "Bolt". A null name makes Replace throw; the exception is swallowed and
        /// null is returned.
        /// </summary>
        private string RemoveCustomerDescriptions(string name)
        {
            try
            {
                name = name.Replace("n/a", "");
                name = name.Replace("N/A", "");
                name = name.Trim();
            }
            catch (System.Exception e) { }
            return name;
        }

        /// <summary>
        /// This method differs from DoMapping in several ways. The endpoint ID comes from the
        /// accounting customer party, and the buyer country comes from the delivery address rather
        /// than the buyer address. No sell-to, contact or payment fields are filled, and the
        /// segment is B2G.
        /// </summary>
        public BCCustomOrder DoMappingSE(string Country, out string buyerOrderNumber, out string buyerGLN, out string buyerCountry)
        {
            Country = System.IO.Path.GetFileName(Country);
            buyerOrderNumber = InDocumentSE.ID.Text;
            // Any exception while reading the accounting party falls back to the buyer party's
            // endpoint ID. A failure there is not caught.
            try {
                buyerGLN = InDocumentSE.AccountingCustomerParty.Party.EndpointID.Text;
            } catch (System.Exception e) { 
                buyerGLN = InDocumentSE.BuyerCustomerParty.Party.EndpointID.Text;
            }
            try {
                // The buyer country is read from the delivery location and falls back to the
                // Country argument on any exception.
                buyerCountry = InDocumentSE.Delivery.DeliveryLocation.Address.Country.IdentificationCode;
            } catch (Exception ex) {
                buyerCountry = Country;
            }


            bcOrder = new BCCustomOrder();

            bcOrder.customSalesOrderLines = new List<Customsalesorderline>();


            bcOrder.number = "";
            bcOrder.externalDocumentNumber = InDocumentSE.ID.Text;
            bcOrder.orderDate = OrderHelper.GetBCdate(InDocumentSE.IssueDate);
            bcOrder.orderBroker = "Order Portal";
            // glnNo takes whichever endpoint ID was found above, whatever its scheme.
            bcOrder.glnNo = buyerGLN;

            bcOrder.customerSegment = "B2G";

            if (InDocumentSE.BuyerCustomerParty != null && InDocumentSE.BuyerCustomerParty.Party != null)
            {
                try
                {
                    bcOrder.shipToName = InDocumentSE.Delivery.DeliveryLocation.Description ?? "";
                    // The location description fills both the ship-to name and the ship-to
                    // contact.
                    bcOrder.shipToContact = InDocumentSE.Delivery.DeliveryLocation.Description ?? "";
                    bcOrder.shipToAddressLine1 = InDocumentSE.Delivery.DeliveryLocation.Address.StreetName ?? "";
                    bcOrder.shipToAddressLine2 = "";
                    bcOrder.shipToCity = InDocumentSE.Delivery.DeliveryLocation.Address.CityName ?? "";
                    bcOrder.shipToState = "";
                    bcOrder.shipToPostCode = InDocumentSE.Delivery.DeliveryLocation.Address.PostalZone ?? "";
                    bcOrder.shipToCountry = InDocumentSE.Delivery.DeliveryLocation.Address.Country.IdentificationCode ?? "";
                }
                catch (Exception e)
                {
                    bcOrder.shipToName = "Ship To Data Missing";
                }

            }


            // Unlike DoMapping, the seller item ID is used as given, without
            // OrderHelper.CleanItemnumber.
            foreach (Order.Models.Inbound.TrueCommerceSE.OrderLine line in InDocumentSE.OrderLine)
            {
                Customsalesorderline row = new Customsalesorderline();

                row.lineObjectNumber = line.LineItem.Item.SellersItemIdentification.ID.Text;
                row.quantity = Convert.ToDouble(line.LineItem.Quantity.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                row.description = HelperFunctions.CutToLength(RemoveCustomerDescriptions(line.LineItem.Item.Name), 100);
                row.lineNumber = Convert.ToInt32(line.LineItem.ID.Text);
                row.lineType = "Item";
                bcOrder.customSalesOrderLines.Add(row);
            }

            return bcOrder;

        }

        /// <summary>
        /// This method follows DoMapping for the buyer and sell-to data, with these differences. It
        /// marks the order B2G and always puts the endpoint ID into glnNo, whatever its scheme. It
        /// fills only the contact email and takes ship-to data from the delivery party rather than
        /// a delivery location.
        /// </summary>
        public BCCustomOrder DoMappingNO(string Country, out string buyerOrderNumber, out string buyerGLN, out string buyerCountry)
        {
            Country = System.IO.Path.GetFileName(Country);
            buyerOrderNumber = InDocumentNO.ID.Text;
            buyerGLN = InDocumentNO.BuyerCustomerParty.Party.EndpointID.Text;
            // Any exception while reading the buyer postal country falls back to the Country
            // argument.
            try
            {
                buyerCountry = InDocumentNO.BuyerCustomerParty.Party.PostalAddress.Country.IdentificationCode;
            }
            catch (Exception ex)
            {
                buyerCountry = Country;
            }


            bcOrder = new BCCustomOrder();

            bcOrder.customSalesOrderLines = new List<Customsalesorderline>();
            bcOrder.customerSegment = "B2G";

            bcOrder.number = "";
            bcOrder.externalDocumentNumber = InDocumentNO.ID.Text;
            bcOrder.yourReference = bcOrder.externalDocumentNumber;
            bcOrder.orderDate = OrderHelper.GetBCdate(InDocumentNO.IssueDate);
            bcOrder.orderBroker = "Order Portal";
            bcOrder.glnNo = InDocumentNO.BuyerCustomerParty.Party.EndpointID.Text;

            bcOrder.sellToEmail = InDocumentNO.BuyerCustomerParty.Party.Contact.ElectronicMail;

            if (InDocumentNO.BuyerCustomerParty != null && InDocumentNO.BuyerCustomerParty.Party != null)
            {
                // On any exception, the ship-to fields set so far are kept and shipToName is
                // replaced with a marker text.
                try
                {
                    bcOrder.shipToName = InDocumentNO.Delivery.DeliveryParty.PartyName.Name ?? "";
                    bcOrder.shipToAddressLine1 = InDocumentNO.Delivery.DeliveryParty.PostalAddress.StreetName ?? "";
                    bcOrder.shipToAddressLine2 = "";
                    bcOrder.shipToCity = InDocumentNO.Delivery.DeliveryParty.PostalAddress.CityName ?? "";
                    bcOrder.shipToState = "";
                    bcOrder.shipToPostCode = InDocumentNO.Delivery.DeliveryParty.PostalAddress.PostalZone ?? "";
                    bcOrder.shipToCountry = InDocumentNO.Delivery.DeliveryParty.PostalAddress.Country.IdentificationCode ?? "";
                }
                catch (Exception e)
                {
                    bcOrder.shipToName = "Ship To Data Missing";
                }

            }

            bcOrder.customerName1 = InDocumentNO.BuyerCustomerParty.Party.PartyName.Name;
            bcOrder.sellToAddressLine1 = InDocumentNO.BuyerCustomerParty.Party.PostalAddress?.StreetName;
            bcOrder.sellToAddressLine2 = "";
            bcOrder.sellToCity = InDocumentNO.BuyerCustomerParty.Party.PostalAddress?.CityName;
            bcOrder.sellToCountry = buyerCountry;
            bcOrder.sellToState = "";
            bcOrder.sellToPostCode = InDocumentNO.BuyerCustomerParty.Party.PostalAddress?.PostalZone;

            foreach (Order.Models.Inboound.BC.TrueCommerceNO.OrderLine line in InDocumentNO.OrderLine)
            {
                Customsalesorderline row = new Customsalesorderline();

                // The item ID is used as given, without OrderHelper.CleanItemnumber.
                row.lineObjectNumber = line.LineItem.Item.SellersItemIdentification.ID.Text;
                // Same comma-to-dot parsing as DoMapping, so "3,0" gives 3.
                row.quantity = Convert.ToDouble(line.LineItem.Quantity.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                row.description = HelperFunctions.CutToLength(RemoveCustomerDescriptions(line.LineItem.Item.Name), 100);
                row.lineNumber = Convert.ToInt32(line.LineItem.ID.Text);
                row.lineType = "Item";
                bcOrder.customSalesOrderLines.Add(row);
            }

            return bcOrder;

        }

    }

}
