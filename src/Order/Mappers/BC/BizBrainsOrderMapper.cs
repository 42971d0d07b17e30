/*
 * Reads an inbound XML sales order from a file path given to the constructor and turns it into a
 * BCCustomOrder. The constructor deserializes the file into InDocument and loads a GLN-keyed
 * customer mapping list. After that, one of two public mapping methods is called.
 * DoMappingToExactCustomer resolves the customer from the buyer GLN, falling back to the delivery
 * GLN, and can look up item numbers by buyer reference. DoMappingToManualMatch derives a company
 * code from the buyer or delivery country instead. Both first try to write the order lines to a
 * database table, then use the same contact, name and GLN helpers, which read only InDocument.
 */
using ValsaTor.BC;
using ValsaTor.BC.Models.Requests;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ValsaTor.Helpers;
using ValsaTor.Order.Models.Inbound.BizBrains;
using ValsaTor.Wms.Models.BC;

namespace ValsaTor.Order.Mappers.BC
{
    /// <summary>
    /// special mapping for Biz Brains client 
    /// </summary>
    public class BizBrainsOrderMapper
    {
        /// <summary>
        /// Deserialized inbound order that every helper reads from; the two-argument constructor
        /// sets it, and the parameterless one leaves it null.
        /// </summary>
        public SalesOrderCustomXml InDocument;
        public object OutDocument;
        /// <summary>
        /// Only DoMappingToExactCustomer assigns it, from the mapping row of the buyer GLN.
        /// DoMappingToManualMatch passes its current value to ItemFactory as it stands.
        /// </summary>
        private string ClientState;
        /// <summary>
        /// List named CustomerGlnMapping and keyed by GLN. GetMapping gives the company name, and
        /// GetMappingDetails gives a row with ClientState, AccountNumber and AccountEmail columns.
        /// </summary>
        private MappingList customerMappingList;
        private DBFacade dBFacade;

        /// <summary>
        /// Leaves InDocument, the mapping list and the database facade unset, so an instance built
        /// this way cannot be used for mapping.
        /// </summary>
        public BizBrainsOrderMapper()
        {
        }

        /// <summary>
        /// indoc is a file path, not XML text: StreamReader opens the file and reads it as UTF-8.
        /// </summary>
        public BizBrainsOrderMapper(string indoc, MappingLists customerMapping)
        {
            customerMappingList = customerMapping.GetMappingList("CustomerGlnMapping");
            dBFacade = new DBFacade(false);

            // The using block closes the file as soon as deserialization ends, including when
            // XmlSerializer throws on malformed XML.
            using (StreamReader sr = new StreamReader(indoc, System.Text.Encoding.UTF8))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SalesOrderCustomXml));
                InDocument = (SalesOrderCustomXml)serializer.Deserialize(sr);
            }
        }

        /// <summary>
        /// Inserts one row per order line into InboundOrderLines. Each row copies the buyer and
        /// sender header fields next to the line's id, item, description, quantity and unit. Each
        /// row is its own ExecuteNonQuery call, so a failure part way through leaves the earlier
        /// rows written.
        /// </summary>
        private void CollectAndPersistOrderlineInfo()
        {
            // A missing Lines element, a missing Line list and an empty list all return before any
            // database work.
            if (InDocument.Lines == null || InDocument.Lines.Line == null || InDocument.Lines.Line.Count == 0)
            {
                return;
            }
            foreach (Line line in InDocument.Lines.Line)
            {
                string sql = @"
                      Insert into [ValsaTor].[orderbroker].[InboundOrderLines]
                      (    [BuyerOrderNumber]
                          ,[BuyerGln]
                          ,[BuyerContactId]
                          ,[BuyerContactName]
                          ,[BuyerContactEmail]
                          ,[SenderDoucmentProvider]
                          ,[LineId]
                          ,[Itemnumber]
                          ,[LineDescription]
                          ,[LineQty]
                          ,[LineUnitOfMeasure]            )
	                      values (
	                       @BuyerOrderNumber     
                          ,@BuyerGln             
                          ,@BuyerContactId       
                          ,@BuyerContactName     
                          ,@BuyerContactEmail    
                          ,@SenderDoucmentProvider
                          ,@LineId               
                          ,@Itemnumber           
                          ,@LineDescription      
                          ,@LineQty              
                          ,@LineUnitOfMeasure    
	                      )
                        ";

                // Null text values become empty strings so every parameter carries a value; LineId
                // and Qty are stored as their ToString text. Header.Buyer and Buyer.Contact must
                // be non-null, or building this list throws.
                List<SqlParameter> sqlParams = new List<SqlParameter>
                {
                    new SqlParameter("@BuyerOrderNumber", InDocument.Header.BuyerOrderNumber ?? string.Empty),
                    new SqlParameter("@BuyerGln", InDocument.Header.Buyer.Gln ?? string.Empty),
                    new SqlParameter("@BuyerContactId", InDocument.Header.Buyer.Contact.Id ?? string.Empty),
                    new SqlParameter("@BuyerContactName", InDocument.Header.Buyer.Contact.Name ?? string.Empty),
                    new SqlParameter("@BuyerContactEmail", InDocument.Header.Buyer.Contact.Email ?? string.Empty),
                    new SqlParameter("@SenderDoucmentProvider", InDocument.Header.SenderDocumentProvider ?? string.Empty),
                    new SqlParameter("@LineId", line.LineId.ToString() ?? string.Empty),
                    new SqlParameter("@Itemnumber", line.SupplierItemId ?? string.Empty),
                    new SqlParameter("@LineDescription", line.ItemDescription ?? string.Empty),
                    new SqlParameter("@LineQty", line.Qty.ToString() ?? string.Empty),
                    new SqlParameter("@LineUnitOfMeasure", line.UnitOfMeasure ?? string.Empty)
                };

                dBFacade.ExecuteNonQuery(sql, sqlParams);
            }
        }

        /// <summary>
        /// Builds the order header, sell-to, bill-to, ship-to and line data for a customer found by
        /// GLN. companyName receives the mapped value for the GLN. ContainsItemRefs becomes true
        /// when any line carries a buyer item id. Any failure of the GLN lookup is raised as
        /// CustomerNotFoundException.
        /// </summary>
        public BCCustomOrder DoMappingToExactCustomer(OrderBrokerConfig config, out string companyName, out bool ContainsItemRefs)
        {

            // Line persistence runs before any mapping; an exception from it is caught here and
            // mapping carries on.
            try
            {
                CollectAndPersistOrderlineInfo();

            }
            catch (Exception ex)
            {

            }

            ContainsItemRefs = false;
            string gln = InDocument.Header.Buyer.Gln;
            // Reads ClientState from the detail row of the buyer GLN as sent, before the
            // delivery-GLN fallback below.
            ClientState = customerMappingList.GetMappingDetails(gln).Field<string>("ClientState");
            string country = InDocument.Header.Buyer.Country;

            // A buyer without a GLN falls back to the delivery GLN for the company lookup and the
            // detail row.
            if (string.IsNullOrEmpty(gln))
            {
                gln = InDocument.Header.Delivery.Gln;
            }
            try
            {
                // Any exception from the lookup is rethrown as CustomerNotFoundException, with the
                // GLN in the message.
                companyName = customerMappingList.GetMapping(gln, "");
            }
            catch (Exception ex)
            {
                throw new Exceptions.CustomerNotFoundException("Customer was not found in mapping for BC. GLN: " + gln);
            }
            // Detail row for the resolved GLN; its AccountNumber and AccountEmail columns feed the
            // sell-to block.
            DataRow dataRow = customerMappingList.GetMappingDetails(gln);


            BCCustomOrder outdoc = new BCCustomOrder();
            outdoc.number = "";
            outdoc.externalDocumentNumber = InDocument.Header.BuyerOrderNumber;
            outdoc.orderRemark = InDocument.Header.Comment1;
            outdoc.orderDate = OrderHelper.GetBCdate(InDocument.Header.DocumentDate);
            outdoc.custReqDeliveryDate = OrderHelper.GetBCdate(InDocument.Header.DeliveryDate);
            outdoc.yourReference = GetYourReference();
            // glnNo keeps the buyer GLN as sent, even when the delivery GLN was used for the
            // lookup. GetFormattedGln blanks it when it is missing or longer than 13 characters.
            outdoc.glnNo = GetFormattedGln(InDocument.Header.Buyer.Gln);
            outdoc.vatRegistrationNo = OrderHelper.FormatVATnumber(InDocument.Header.Buyer.VatNumber, companyName, country);
            outdoc.contractDocumentReference = InDocument.Header.ContractNumber.CutToLength(30);
            outdoc.employeeId = GetEmployeeId();
            outdoc.orderBroker = "EDI";

            if (InDocument.Header.Buyer != null)
            {
                //-- SELL TO !!!
                outdoc.customerName1 = InDocument.Header.Buyer.Name.CutToLength(100);
                // Name1 is cut to 100 characters, while Name2 receives the full uncut name.
                outdoc.customerName2 = InDocument.Header.Buyer.Name;
                // The customer number comes from the mapping row, not from the XML. The
                // item-reference lookup below needs it to be non-blank.
                outdoc.customerNumber = dataRow["AccountNumber"].ToString();
                outdoc.sellToAddressLine1 = InDocument.Header.Buyer.Address.CutToLength(100);
                outdoc.sellToAddressLine2 = InDocument.Header.Buyer.AdditionalAddress.CutToLength(50);
                outdoc.sellToCity = InDocument.Header.Buyer.City;
                outdoc.sellToCountry = InDocument.Header.Buyer.Country;
                outdoc.sellToState = "";
                outdoc.sellToPostCode = InDocument.Header.Buyer.ZipCode;
                outdoc.sellToEmail = dataRow["AccountEmail"].ToString();
                // Sell-to contact details prefer the buyer contact and fall back to the delivery
                // contact.
                outdoc.sellToContactName = GetContact("sellto");
                outdoc.sellToEmail = GetContactEmail("sellto");
                outdoc.sellToPhoneNumber = GetContactPhone("sellto");
            }
            if (InDocument.Header.Invoicee != null)
            {
                //bill to name
                outdoc.billToName1 = InDocument.Header.Invoicee.Name.CutToLength(100);
                outdoc.billToName2 = InDocument.Header.Invoicee.Name;
                outdoc.billToAddressLine1 = InDocument.Header.Invoicee.Address.CutToLength(100);
                outdoc.billToAddressLine2 = InDocument.Header.Invoicee.AdditionalAddress.CutToLength(50);
                outdoc.billToCity = InDocument.Header.Invoicee.City;
                outdoc.billToCountry = InDocument.Header.Invoicee.Country;
                outdoc.billToState = "";
                outdoc.billToPostCode = InDocument.Header.Invoicee.ZipCode;
            }
            // shipToContact is set first because GetShiptoName compares the delivery name against
            // it.
            outdoc.shipToContact = GetContact("shipto");
            outdoc.shipToName = GetShiptoName(outdoc.shipToContact);
            outdoc.shipToEmail = GetContactEmail("shipto");
            outdoc.shipToPhoneNo = GetContactPhone("shipto");
            // On this path the delivery address lines are copied without any length cut.
            outdoc.shipToAddressLine1 = InDocument.Header.Delivery.Address;
            outdoc.shipToAddressLine2 = InDocument.Header.Delivery.AdditionalAddress;
            outdoc.shipToCity = InDocument.Header.Delivery.City;
            outdoc.shipToCountry = InDocument.Header.Delivery.Country;
            outdoc.shipToState = "";
            outdoc.shipToPostCode = InDocument.Header.Delivery.ZipCode;
            outdoc.shipToGlnNo = GetFormattedGln(InDocument.Header.Delivery.Gln);


            // Adds the note only when the buyer country is known and differs from the delivery
            // country. For example, SE against NO appends it, and an empty buyer country never
            // does. The comparison is case-sensitive.
            if (!string.IsNullOrEmpty(outdoc.sellToCountry) && outdoc.sellToCountry != outdoc.shipToCountry)
            {
                outdoc.orderRemark += " Note: Invoice country is different from delivery country";
            }
            // The Åland check ignores case, so ax and AX both add the note; a null delivery
            // country skips it.
            if (outdoc.shipToCountry != null && outdoc.shipToCountry.ToUpper() == "AX")
            {
                outdoc.orderRemark += " OBS: Delivery country is Åland";
            }

            outdoc.customSalesOrderLines = new List<Customsalesorderline>();

            // BC Item factory instance
            ItemFactory itemFactory = new ItemFactory(ClientState);
            BCItemReferences customerItemReferences = new BCItemReferences();

            // Item references are fetched only when at least one line lacks a supplier item id and
            // a customer number is known. Otherwise the empty BCItemReferences stays in place, and
            // the lookups below give empty item numbers.
            if (InDocument.Lines.Line.Any(x => string.IsNullOrEmpty(x.SupplierItemId)) && !string.IsNullOrWhiteSpace(outdoc.customerNumber))
            {
                // get item Nr. for item reference from BC
                customerItemReferences = itemFactory.GetCustomerItemReferences(outdoc.customerNumber);
            }

            foreach (Line line in InDocument.Lines.Line)
            {
                Customsalesorderline orderLine = new Customsalesorderline();

                string supplieritemId = line.SupplierItemId;
                if (string.IsNullOrEmpty(supplieritemId))
                {
                    // A missing supplier item id is replaced by the itemNo whose referenceNo
                    // equals the line's buyer item id. For example, buyer id A-1 with a reference
                    // {A-1, 1000} gives 1000. With no match, or no fetched list, it becomes an
                    // empty string.
                    supplieritemId = customerItemReferences.value?.FirstOrDefault(x => x.referenceNo == line.BuyersItemId)?.itemNo ?? "";
                }
                orderLine.lineObjectNumber = OrderHelper.CleanItemnumber(supplieritemId);

                // Any line with a buyer item id sets ContainsItemRefs for the caller.
                if (!string.IsNullOrEmpty(line.BuyersItemId))
                {
                    orderLine.itemReferenceNo = line.BuyersItemId;
                    ContainsItemRefs = true;
                }

                orderLine.quantity = line.Qty;

                // The line is added before its remaining fields are set. The list holds the same
                // object, so the later assignments still appear in the output.
                outdoc.customSalesOrderLines.Add(orderLine);

                orderLine.description = line.ItemDescription.CutToLength(100);
                orderLine.lineNumber = line.LineId;
                orderLine.lineType = "Item";

                // The value that ends up on the line is the cleaned buyer item id, replacing the
                // raw one set above. It is assigned for every line, whether or not a buyer id is
                // present.
                orderLine.itemReferenceNo = OrderHelper.CleanItemnumber(line.BuyersItemId);

                // The incoming LineId serves as both the line number and the customer's order line
                // number.
                orderLine.custOrderLineNo = line.LineId;
            }

            return outdoc;
        }

        /// <summary>
        /// Repeats the buyer order number, the same value sent as externalDocumentNumber.
        /// </summary>
        private string GetYourReference()
        {
            return InDocument.Header.BuyerOrderNumber;
        }

        /// <summary>
        /// Starts from the delivery name with a fixed prefix removed, then applies fallbacks in
        /// order. If the name equals the ship-to contact, ignoring case and surrounding spaces, it
        /// takes the buyer name. If it is empty, it takes the contact. For one specific sender
        /// document provider, it takes the buyer name regardless. The result is cut to 100
        /// characters.
        /// </summary>
        private string GetShiptoName(string shipToContact)
        {
            //überprüpfe ob bei shipto name die filiale drin ist. Wenn nicht, nimm stattdessen den shipto contact name, damit man weiß wo der gelieferte 
            //artikel hin soll
            string name = InDocument.Header.Delivery.Name ?? "";
            // Detection ignores case, and the two Replace calls remove the prefix in its
            // title-case and lower-case spellings.
            if (name.ToLower().StartsWith("københavns kommune,"))
            {
                name = name.Replace("Københavns Kommune,", "");
                name = name.Replace("københavns kommune,", "");
            }

            name = name.Trim();
            shipToContact = shipToContact.Trim();
            // Example: delivery name Store 1 and contact store 1 are equal after trimming and
            // lowercasing, so the buyer name is used.
            if (name.ToLower() == shipToContact.ToLower())
            {
                name = InDocument.Header.Buyer.Name;
            }
            // This runs after the comparison. An empty name with an empty contact therefore first
            // takes the buyer name, and it comes back to the contact only if the buyer name is
            // empty too.
            if (string.IsNullOrEmpty(name))
            {
                name = shipToContact;
            }
            // This provider always gets the buyer name, overriding every choice made above.
            if (InDocument.Header.SenderDocumentProvider == "TrueTrade Katalog")
            {
                name = InDocument.Header.Buyer.Name;
            }

            name = name.CutToLength(100);

            return name;

        }

        /// <summary>
        /// For shipto, prefers the delivery contact name and falls back to the buyer's. For sellto,
        /// the order is reversed. Any other type gives an empty string. The result is cut to 100
        /// characters.
        /// </summary>
        private string GetContact(string type)
        {
            string contact = "";
            if (type == "shipto")
            {
                if (InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Name))
                {
                    contact = InDocument.Header.Delivery.Contact.Name;
                }
                if (string.IsNullOrEmpty(contact) && InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Name))
                {
                    contact = InDocument.Header.Buyer.Contact.Name;
                }
                // For one fixed buyer GLN, the ship-to contact is the buyer contact's name,
                // overriding the delivery contact.
                if (InDocument.Header.Buyer.Gln == "5790000422197")
                {
                    if (InDocument.Header.Buyer != null && InDocument.Header.Buyer.Contact != null)
                    {
                        contact = InDocument.Header.Buyer.Contact.Name;
                    }
                }
            }
            if (type == "sellto")
            {
                if (InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Name))
                {
                    contact = InDocument.Header.Buyer.Contact.Name;
                }
                if (string.IsNullOrEmpty(contact) && InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Name))
                {
                    contact = InDocument.Header.Delivery.Contact.Name;
                }
            }

            contact = contact.CutToLength(100);
            return contact;
        }

        /// <summary>
        /// Takes the delivery contact id, else the buyer contact id, else an empty string, and cuts
        /// it to 20 characters. Unlike the other helpers, it checks Delivery and Buyer for null.
        /// </summary>
        private string GetEmployeeId()
        {
            string id = "";
            if (InDocument.Header.Delivery != null && InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Id))
            {
                id = InDocument.Header.Delivery.Contact.Id;
            }
            if (string.IsNullOrEmpty(id) && InDocument.Header.Buyer != null && InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Id))
            {
                id = InDocument.Header.Buyer.Contact.Id;
            }
            id = id.CutToLength(20);
            return id;
        }

        /// <summary>
        /// Uses the same preference order as GetContact but reads Email, with no GLN special case;
        /// the result is cut to 100 characters.
        /// </summary>
        private string GetContactEmail(string type)
        {
            string email = "";
            if (type == "shipto")
            {
                if (InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Email))
                {
                    email = InDocument.Header.Delivery.Contact.Email;
                }
                if (string.IsNullOrEmpty(email) && InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Email))
                {
                    email = InDocument.Header.Buyer.Contact.Email;
                }
            }
            if (type == "sellto")
            {
                if (InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Email))
                {
                    email = InDocument.Header.Buyer.Contact.Email;
                }
                if (string.IsNullOrEmpty(email) && InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Email))
                {
                    email = InDocument.Header.Delivery.Contact.Email;
                }
            }
            email = email.CutToLength(100);
            return email;
        }

        /// <summary>
        /// Uses the same preference order as GetContactEmail but reads Telephone; the result is cut
        /// to 100 characters.
        /// </summary>
        private string GetContactPhone(string type)
        {
            string phone = "";
            if (type == "shipto")
            {
                if (InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Telephone))
                {
                    phone = InDocument.Header.Delivery.Contact.Telephone;
                }
                if (string.IsNullOrEmpty(phone) && InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Telephone))
                {
                    phone = InDocument.Header.Buyer.Contact.Telephone;
                }
            }
            if (type == "sellto")
            {
                if (InDocument.Header.Buyer.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Buyer.Contact.Telephone))
                {
                    phone = InDocument.Header.Buyer.Contact.Telephone;
                }
                if (string.IsNullOrEmpty(phone) && InDocument.Header.Delivery.Contact != null && !string.IsNullOrEmpty(InDocument.Header.Delivery.Contact.Telephone))
                {
                    phone = InDocument.Header.Delivery.Contact.Telephone;
                }
            }
            phone = phone.CutToLength(100);
            return phone;
        }

        /// <summary>
        /// Checks length only, not content. A GLN of 1 to 13 characters is returned unchanged, so a
        /// 13-digit GLN passes, while a 14-character value, null or empty gives an empty string.
        /// </summary>
        private string GetFormattedGln(string gln)
        {
            if (string.IsNullOrEmpty(gln))
            {
                return "";
            }
            if (gln.Length > 13)
            {
                return "";
            }
            return gln;
        }

        /// <summary>
        /// Maps without a customer lookup: companyName comes from the country, and no customer
        /// number is set. No item references are fetched, so lines keep their supplier item ids as
        /// sent. Name and address fields are cut more tightly than on the exact-customer path.
        /// </summary>
        public BCCustomOrder DoMappingToManualMatch(OrderBrokerConfig config, out string companyName, out bool ContainsItemRefs)
        {

            try
            {
                CollectAndPersistOrderlineInfo();

            }
            catch (Exception ex)
            {

            }

            ContainsItemRefs = false;

            ItemFactory itemFactory = new ItemFactory(ClientState);


            // country stays the raw buyer country for VAT formatting, while calcCountry falls back
            // to the delivery country when the buyer country is empty.
            string country = InDocument.Header.Buyer.Country;

            string calcCountry = InDocument.Header.Buyer.Country;
            if (string.IsNullOrEmpty(calcCountry))
            {
                calcCountry = InDocument.Header.Delivery.Country;
            }

            // GB and UK both give UK, and the other listed codes map to themselves. Anything else,
            // including null or lower-case codes, gives DK. Example: no buyer country and delivery
            // country GB yields UK.
            switch (calcCountry)
            {
                case "NO":
                    companyName = "NO";
                    break;
                case "SE":
                    companyName = "SE";
                    break;
                case "DK":
                    companyName = "DK";
                    break;
                case "FI":
                    companyName = "FI";
                    break;
                case "DE":
                    companyName = "DE";
                    break;
                case "NL":
                    companyName = "NL";
                    break;
                case "GB":
                    companyName = "UK";
                    break;
                case "UK":
                    companyName = "UK";
                    break;
                case "FR":
                    companyName = "FR";
                    break;
                default:
                    companyName = "DK";
                    break;
            }

            BCCustomOrder outdoc = new BCCustomOrder();
            outdoc.number = "";
            outdoc.externalDocumentNumber = InDocument.Header.BuyerOrderNumber;
            outdoc.orderRemark = InDocument.Header.Comment1;
            outdoc.orderDate = OrderHelper.GetBCdate(InDocument.Header.DocumentDate);
            outdoc.custReqDeliveryDate = OrderHelper.GetBCdate(InDocument.Header.DeliveryDate);
            outdoc.yourReference = GetYourReference();
            outdoc.glnNo = GetFormattedGln(InDocument.Header.Buyer.Gln);
            outdoc.vatRegistrationNo = OrderHelper.FormatVATnumber(InDocument.Header.Buyer.VatNumber, companyName, country);
            outdoc.contractDocumentReference = InDocument.Header.ContractNumber.CutToLength(30);
            outdoc.orderBroker = "EDI";

            if (InDocument.Header.Buyer != null)
            {
                // Both name fields receive the same value, cut to 50 characters.
                outdoc.customerName1 = InDocument.Header.Buyer.Name.CutToLength(50);
                outdoc.customerName2 = InDocument.Header.Buyer.Name.CutToLength(50);
                outdoc.sellToAddressLine1 = InDocument.Header.Buyer.Address.CutToLength(100);
                outdoc.sellToAddressLine2 = InDocument.Header.Buyer.AdditionalAddress.CutToLength(50);
                outdoc.sellToCity = InDocument.Header.Buyer.City;
                outdoc.sellToCountry = InDocument.Header.Buyer.Country;
                outdoc.sellToState = "";
                outdoc.sellToPostCode = InDocument.Header.Buyer.ZipCode;
                outdoc.sellToContactName = GetContact("sellto");
                outdoc.sellToEmail = GetContactEmail("sellto");
                outdoc.sellToPhoneNumber = GetContactPhone("sellto");
                // Here employeeId is set only when Buyer is present.
                outdoc.employeeId = GetEmployeeId();
            }
            if (InDocument.Header.Invoicee != null)
            {
                outdoc.billToName1 = InDocument.Header.Invoicee.Name.CutToLength(50);
                outdoc.billToName2 = InDocument.Header.Invoicee.Name.CutToLength(50);
                outdoc.billToAddressLine1 = InDocument.Header.Invoicee.Address.CutToLength(100);
                outdoc.billToAddressLine2 = InDocument.Header.Invoicee.AdditionalAddress.CutToLength(50);
                outdoc.billToCity = InDocument.Header.Invoicee.City;
                outdoc.billToCountry = InDocument.Header.Invoicee.Country;
                outdoc.billToState = "";
                outdoc.billToPostCode = InDocument.Header.Invoicee.ZipCode;
            }
            outdoc.shipToContact = GetContact("shipto");
            outdoc.shipToName = GetShiptoName(outdoc.shipToContact);
            outdoc.shipToEmail = GetContactEmail("shipto");
            outdoc.shipToPhoneNo = GetContactPhone("shipto");
            // On this path the delivery address lines are cut to 100 and 50 characters.
            outdoc.shipToAddressLine1 = InDocument.Header.Delivery.Address.CutToLength(100);
            outdoc.shipToAddressLine2 = InDocument.Header.Delivery.AdditionalAddress.CutToLength(50);
            outdoc.shipToCity = InDocument.Header.Delivery.City;
            outdoc.shipToCountry = InDocument.Header.Delivery.Country;
            outdoc.shipToState = "";
            outdoc.shipToPostCode = InDocument.Header.Delivery.ZipCode;
            outdoc.shipToGlnNo = GetFormattedGln(InDocument.Header.Delivery.Gln);


            if (!string.IsNullOrEmpty(outdoc.sellToCountry) && outdoc.sellToCountry != outdoc.shipToCountry)
            {
                outdoc.orderRemark += " Note: Invoice country is different from delivery country";
            }
            if (outdoc.shipToCountry != null && outdoc.shipToCountry.ToUpper() == "AX")
            {
                outdoc.orderRemark += " OBS: Delivery country is Åland";
            }

            outdoc.customSalesOrderLines = new List<Customsalesorderline>();
            // An empty supplier item id stays empty here; no reference lookup replaces it.
            foreach (Line line in InDocument.Lines.Line)
            {
                Customsalesorderline orderLine = new Customsalesorderline();

                string supplieritem = line.SupplierItemId;
                orderLine.lineObjectNumber = OrderHelper.CleanItemnumber(supplieritem);

                if (!string.IsNullOrEmpty(line.BuyersItemId))
                {
                    orderLine.itemReferenceNo = line.BuyersItemId;
                    ContainsItemRefs = true;
                }

                orderLine.quantity = line.Qty;
                outdoc.customSalesOrderLines.Add(orderLine);

                orderLine.description = line.ItemDescription.CutToLength(100);
                orderLine.lineNumber = line.LineId;
                orderLine.lineType = "Item";

                orderLine.itemReferenceNo = OrderHelper.CleanItemnumber(line.BuyersItemId);

                orderLine.custOrderLineNo = line.LineId;
            }

            return outdoc;
        }
    }
}
