/*
 * Reads a BC sales order from an XML file and maps it to an Apport type 4 "Ordrestamdata" header
 * with one detail per sales order line. Order, customer, address and contact fields come from the
 * BC order. Nearly every other header field is set explicitly to an empty string or a fixed flag
 * value. Construct with the file path before calling DoMapping, since the parameterless
 * constructor leaves InDocument null.
 */
using ValsaTor.Wms.Models.ApportMasterdata;
using ValsaTor.Wms.Models.ApportSalesOrder;
using ValsaTor.Wms.Models.BC;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    public class ApportSalesOrderMapper
    {
        public SalesOrder InDocument { get; set; }

        public ApportSalesOrderMapper()
        {
            
        }
        /// <summary>
        /// indoc is a file path; StreamReader opens the file and XmlSerializer deserializes it into
        /// SalesOrder.
        /// </summary>
        public ApportSalesOrderMapper(string indoc)
        {
            using (StreamReader streamReader = new StreamReader(indoc))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SalesOrder));
                InDocument = (SalesOrder)xmlSerializer.Deserialize(streamReader);
            }
        }

        public Models.ApportSalesOrder.Header DoMapping()
        {
            var header = new Models.ApportSalesOrder.Header();
            var headerInformation = new Models.ApportSalesOrder.Headerinformation();
            // The object is attached before it is filled, so the later assignments to
            // headerInformation show up on the header through the shared reference.
            header.Headerinformation = headerInformation;
            
            // These fields are set to empty strings rather than left null. With XmlSerializer's
            // defaults, a null string is left out of the output, while an empty one is written as
            // an empty element.
            headerInformation.Deliveryinfo = "";
            headerInformation.DeliveryNoteText1 = "";
            headerInformation.DeliveryNoteText2 = "";
            headerInformation.DeliveryNoteText3 = "";
            header.Detail = new List<Models.ApportSalesOrder.Detail>();

            header.Type = "4";
            WmsMetricsLogger.LogMapping("4", "ApportSalesOrderMapper", "TO");
            header.Typename = "Ordrestamdata";
            header.Created = Helpers.HelperFunctions.GetApportTimestamp();

            header.Picknote = "";
            header.Deliveryroute = "";
            header.Deliverynumber = "";
            header.Driver = "";
            // Flag fields use "0" instead of an empty string.
            header.Materialsubst = "0";
            header.Cod = "0";
            header.Printpackingnote = "0";
            header.Faxno = "";
            header.Packagingtype = "A";
            header.Priority = "";
            header.Deliverytype = "";
            header.Logotype = "";
            header.Boxtype = "";
            header.Klientalias = "";
            header.SortingCode = "";
            header.AutoStoreService = "";
            header.MSMQReturnQueue = "";
            header.MaxWeight = "";
            header.ERPCreateDate = "";
            header.Ordertype = "";
            header.Order = InDocument.number;

            // The BC external document number fills three fields: customer order, order
            // responsible and customer reference.
            header.Customer_order = InDocument.externalDocumentNumber;
            header.Orderresp = InDocument.externalDocumentNumber;
            header.Customerref = InDocument.externalDocumentNumber;
            // The customer number is used both as the customer and as the delivery customer.
            header.Customer = InDocument.customerNumber;
            header.Customer_delivery = InDocument.customerNumber;
            header.Customername = InDocument.shipToName;
            // GetApportDateFromBC converts the BC requested delivery date into the Apport date
            // format.
            header.Deliverydate = Helpers.HelperFunctions.GetApportDateFromBC(InDocument.requestedDeliveryDate);

            header.Address1 = InDocument.shipToAddressLine1;
            header.Address2 = InDocument.shipToAddressLine2;
            header.Address3 = "";
            // Street repeats shipToAddressLine2, so it matches Address2.
            header.Street = InDocument.shipToAddressLine2;

            // The postcode comes from the sell-to address, while city and country come from the
            // ship-to address.
            header.Zipcode = InDocument.sellToPostCode;
            header.City = InDocument.shipToCity;
            header.Country = InDocument.shipToCountry;
            // The ISO code is derived from the ship-to country name, so it depends on how BC
            // spells that name.
            header.Countrycode = Helpers.HelperFunctions.GetIsoCodeFromCountryname(InDocument.shipToCountry);

            header.ShipToNumber = "";
            header.Contact = InDocument.shipToContact;

            header.Email = InDocument.email;
            header.Phoneno = InDocument.phoneNumber;
            header.Flexlevering = "";

            header.Sendername = "";
            header.Senderaddress1 = "";
            header.Senderaddress2 = "";
            header.Senderzipcode = "";
            header.Sendercity = "";
            header.Senderphone = "";
            header.Sendercountry = "";
            header.Returnname = "";
            header.Returnaddress1 = "";
            header.Returnaddress2 = "";
            header.Returnzipcode = "";
            header.Returncity = "";
            header.Returnphone = "";
            header.Returncountry = "";
            // The one phone number fills both Phoneno and Cellphone.
            header.Cellphone = InDocument.phoneNumber;
            header.Envelope = "";
            header.DropPointName = "";
            header.DropPointAddress1 = "";
            header.DropPointAddress2 = "";
            header.DropPointPostNo = "";
            header.DropPointCity = "";
            header.DropPointCountry = "";
            header.DropPointNo = "";
            header.DocsOutside = "";
            header.Info = "";
            header.Autoreduce = "";
            header.Batchpick = "";


            foreach (SalesOrderLine ol in InDocument.salesOrderLines)
            {
                var detail = new Models.ApportSalesOrder.Detail();

                // The BC line sequence becomes the Apport order item number. The quantity below is
                // converted to text with the thread's current culture.
                detail.Orderitem = ol.sequence.ToString();
                detail.Recid = "";
                detail.Material = ol.lineObjectNumber;
                detail.Batch = "";
                detail.Serial = "";
                detail.Desc = ol.description;
                detail.Qtyreq = ol.quantity.ToString();
                detail.Info = "";
                detail.Returned = "0";
                header.Detail.Add(detail);

            }

            return header;
        }

    }
}
