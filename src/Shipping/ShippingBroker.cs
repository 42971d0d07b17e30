/*
 * Produces shipping paperwork and track-and-trace mail data from order, warehouse and carrier
 * records. RunCycle maps a subtask string to one call of CreateCustomsReport, choosing the company
 * code, the source kind and the output format. The mail flow starts in CheckForReadyOutDocuments.
 * GetApportT4 first stores recent warehouse telegrams as JSON on LasernetShippingDocument rows,
 * and then every row of the ready view goes to CreateOutDocuments. That method adds parcel data,
 * collapses BOM lines, fills translated texts, groups the items by parcel and writes the
 * ShippingEmail XML. All database work goes through one shared DBFacade with SQL strings built
 * around SafeSqlString.
 */
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using ValsaTor.Lasernet.Models;
using ValsaTor.Models;
using ValsaTor.Shipping.Customs;
using ValsaTor.Wms;
using ValsaTor.Wms.FromApport.T4;
using ValsaTor.Wms.Models.MW;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ValsaTor.Shipping
{
    /// <summary>
    /// Has no state except the database facade, so a new instance can be made for each task; each
    /// method builds its own SQL and reads or writes the shipping tables directly.
    /// </summary>
    public class ShippingBroker
    {
        /// <summary>
        /// Used by every query and update in the class; the constructor creates it, so it is never
        /// null after construction.
        /// </summary>
        private ValsaTor.Helpers.DBFacade dbFacade; 
        
        public ShippingBroker()
        {
            this.dbFacade = new DBFacade(false);
        }

        /// <summary>
        /// The if blocks are independent, but the subtask strings are all distinct, so at most one
        /// helper runs; an unknown subtask does nothing and raises no error. For the "-waybill"
        /// subtasks, parameter carries a waybill; for the "-orders" subtasks, it carries the
        /// orders. Only the ccno, ccuk and ccdk orders subtasks pass invoiceoption and colli on.
        /// </summary>
        public void RunCycle(string subtask, string parameter, string transporter, string invoiceoption, string colli)
        {
            if (subtask == "la-lts-waybill")
            {
                CreateLtsCustomsReportForLA(parameter, transporter);
            }
            
            // The transporter argument is not forwarded here; the helper passes an empty
            // transporter to the report.
            if (subtask == "ccno-lts-waybill")
            {
                CreateLtsCustomsReportForCCNO(parameter);

            }

           if (subtask == "ccuk-lts-waybill")
            {
                CreateLtsCustomsReportForCCUK(parameter, transporter);
            }

             if (subtask == "ccuk-excel-waybill")
            {
                CreateExcelCustomsReportForCCUK(parameter, transporter);
            }

            if (subtask == "ccno-excel-waybill")
            {                
                CreateExcelCustomsReportForCCNO(parameter, transporter);
            }

            if (subtask == "la-excel-waybill")
            {                
                CreateExcelCustomsReportForLA(parameter,transporter);
            }
            
            // This branch does not take invoiceoption or colli; the helper fixes the invoice
            // option to "ic" and the colli to empty.
            if (subtask == "la-lts-orders")
            {
                CreateLtsCustomsReportForLAFromOrders(parameter, transporter);
            }


            if (subtask == "ccno-lts-orders")
            {
                CreateLtsCustomsReportForCCNOFromOrders(parameter,transporter , invoiceoption,colli);
            }


            if (subtask == "ccuk-lts-orders")
            {
                CreateLtsCustomsReportForCCUKFromOrders(parameter,transporter,invoiceoption,colli);
            }


            if (subtask == "ccdk-lts-orders")
            {
                CreateLtsCustomsReportForCCDKFromOrders(parameter,transporter,invoiceoption,colli);
            }
        }

        /// <summary>
        /// Each helper makes a fresh CreateCustomsReport and calls CreateLtsReportFromWaybill. The
        /// third argument is true in every waybill helper and false in every orders helper. "ic" is
        /// the invoice option for the LTS waybill variants. The last argument is "excel" for the
        /// Excel variants and empty otherwise.
        /// </summary>
        private void CreateLtsCustomsReportForLA(string waybill, string transporter)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(waybill, CompanyCode.SelbeVel, true, transporter,"ic","","");
        }

        private void CreateLtsCustomsReportForCCNO(string waybill)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(waybill, CompanyCode.PritelinNO,true, "", "ic", "", "");
        }


        private void CreateLtsCustomsReportForCCUK(string waybill, string transporter)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(waybill, CompanyCode.PritelinUK,true, transporter, "ic","","");
        }


        /// <summary>
        /// Differs from the LTS call for the same company only in the empty invoice option and
        /// "excel" as the output argument.
        /// </summary>
        private void CreateExcelCustomsReportForCCUK(string waybill, string transporter)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(waybill, CompanyCode.PritelinUK,true, transporter, "","","excel");
        }

        private void CreateExcelCustomsReportForCCNO(string waybill, string transporter)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(waybill, CompanyCode.PritelinNO, true, transporter, "", "", "excel");
        }

        private void CreateExcelCustomsReportForLA(string waybill, string transporter)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(waybill, CompanyCode.SelbeVel, true, transporter, "", "", "excel");
        }

        
        /// <summary>
        /// Passes false as the third argument so that the report method treats the first argument
        /// as orders rather than a waybill.
        /// </summary>
        private void CreateLtsCustomsReportForLAFromOrders(string orders,  string transporter)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(orders, CompanyCode.SelbeVel,false, transporter, "ic", "", "");
        }

         private void CreateLtsCustomsReportForCCNOFromOrders(string orders,  string transporter, string invoiceoption, string colli)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(orders, CompanyCode.PritelinNO,false, transporter, invoiceoption, colli,"");
        }

        private void CreateLtsCustomsReportForCCUKFromOrders(string orders,  string transporter, string invoiceoption, string colli)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(orders, CompanyCode.PritelinUK,false, transporter, invoiceoption,colli,"");
        }

       /// <summary>
       /// Same call as the CCUK orders helper, except that "excel" is passed as the output
       /// argument.
       /// </summary>
       private void CreateExcelCustomsReportForCCUKFromOrders(string orders,  string transporter, string invoiceoption, string colli)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(orders, CompanyCode.PritelinUK,false, transporter, invoiceoption,colli,"excel");
        }

        private void CreateLtsCustomsReportForCCDKFromOrders(string orders,  string transporter, string invoiceoption, string colli)
        {
            CreateCustomsReport createCustomsReport = new CreateCustomsReport();
            createCustomsReport.CreateLtsReportFromWaybill(orders, CompanyCode.PritelinDK,false, transporter, invoiceoption,colli,"");
        }

        /// <summary>
        /// Gets the shipping records for the order and company through ShippingFactory.
        /// </summary>
        public List<string> GetParcelNumbers(string OrderNumber, string CompanyCode)
        {
            ShippingFactory sf = new ShippingFactory();
            var shippingInfoList = sf.GetShippingInfo(OrderNumber, CompanyCode);

            List<string> parcelnumbers = new List<string>();
            foreach (ShippingInfo info in shippingInfoList)
            {

            }



            return parcelnumbers;
        }

        /// <summary>
        /// Copies the parcel number, tracking URL and carrier name from the track-and-trace view
        /// onto the telegram's detail lines, matching each row's item number to a line's Material.
        /// It returns null when the order has no rows with a parcel number yet. CreateOutDocuments
        /// treats that null as "not ready" and leaves the row unmarked, so a later cycle tries
        /// again.
        /// </summary>
        private ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader GetShippingInfo(ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader apportTelegram, string ordernumber)
        {
            if (apportTelegram == null)
            {
                return apportTelegram;
            }

            // An empty order number falls back to the order carried inside the telegram.
            if (string.IsNullOrEmpty(ordernumber))
            {
                ordernumber = apportTelegram.Order;
            }

            //get parcelnumber and url
            string query = @"SELECT  [Orderno]
                          ,[Itemnumber]
                          ,[Height]
                          ,[Width]
                          ,[Length]
                          ,[PackagingWeight]
                          ,[ParcelNumber]
                          ,[Pro_name]
                          ,[Sub_name]
                          ,[URL]
                      FROM [DatahubMaster].[dbo].[vTabellaeTrackAndTrace]
                      WHERE Orderno='" + ValsaTor.Helpers.HelperFunctions.SafeSqlString(ordernumber) + "'  AND ParcelNumber IS NOT null";

            DataTable dt = this.dbFacade.GetDataTable(query, null);

            // No tracked parcel has been registered for this order yet.
            if (dt.Rows.Count == 0)
            {
                return null;
            }

            // Rows whose item is missing from the telegram are ignored. Only the first detail line
            // with a matching Material is updated. If two rows share an item, the later row
            // overwrites the earlier one: rows A/P1 then A/P2 leave line A with P2. Lines with no
            // row keep their old values, and CreateOutDocuments later gives them the parcel number
            // of the line before.
            foreach (DataRow row in dt.Rows)
            {
                string itemnumber = Convert.ToString(row["Itemnumber"]);
                var item = apportTelegram.Detail.Where(xx => xx.Material == itemnumber).FirstOrDefault();

                if (item != null)
                {
                    item.ParcelNumber = Convert.ToString(row["ParcelNumber"]);
                    item.TTUrl = Convert.ToString(row["URL"]);
                    item.Carrier = Convert.ToString(row["Sub_name"]);
                }

            }

            return apportTelegram;
        }

        //lasernet

        public void CheckForReadyOutDocuments()
        {
            // Must run before the view is read, because the ApportT4 JSON that each view row is
            // decoded from is written by this step.
            GetApportT4();

            // Which orders count as ready is decided by the view, not by this code.
            string query = " SELECT * FROM [ValsaTor].[shippingbroker].[vLasernetShippingDocument]";
            DataTable dt = this.dbFacade.GetDataTable(query, null);
            foreach (DataRow row in dt.Rows)
            {
                // Reverses the JSON serialization done in GetApportT4 or AddT4ToLasernetDocument.
                ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader apportTelegram = JsonConvert.DeserializeObject<ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader>
                    (Convert.ToString(row["ApportT4"]));
                string salesEntityOrderNo = Convert.ToString(row["SalesEntityOrderNo"]);
                string clientState = Convert.ToString(row["clientState"]);
                // Rows whose document has already been created are skipped inside
                // CreateOutDocuments, so a row that stays in the view does not produce a second
                // file.
                CreateOutDocuments(salesEntityOrderNo, apportTelegram, clientState);
            }
        }
    
        /// <summary>
        /// Selects telegrams of type 4 whose processor message is 'OK' and whose processing time
        /// falls within the last 0.1 day, which is about 2.4 hours, newest first. The window can
        /// overlap between cycles, so the same telegram may be stored again; the update simply
        /// overwrites the JSON and the received time for that order.
        /// </summary>
        private void GetApportT4()
        {
            string query = @"SELECT [Content]
                      ,[ApportProcessorStatusCode]
                      ,[ApportProcessorTimestamp]
                      ,[ApportProcessorMessage]
                      ,[ApportProcessorReQueue]
                  FROM [LanriNex].[dbo].[Telegrams]
                  where ApportProcessorTimestamp>getdate()-0.1
                  and type=4
                  and [ApportProcessorMessage]='OK'
                  order by CreatedAtDateTime desc";


            DataTable dt = this.dbFacade.GetDataTable(query, null);
            foreach (DataRow row in dt.Rows)
            {

                string content = row["Content"].ToString();


                // Content holds base64 of ISO-8859-1 bytes. It is decoded to a .NET string first,
                // so XmlReader parses characters and does not depend on the encoding named in the
                // XML declaration.
                string xmlData = Encoding.GetEncoding("iso-8859-1").GetString(Convert.FromBase64String(content));


                var xx = DeserializeXml(xmlData,
                   typeof(SalesOrderInformationHeader));

                ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader apportTelegram = xx as ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader;
                string apportTelegramJson = JsonConvert.SerializeObject(apportTelegram);
                string orderNumber = apportTelegram.Order;
 
                // Matches on SalesEntityOrderNo equal to the telegram's Order and updates every
                // such row; if no row has been inserted yet, nothing changes.
                string queryUpd = $"update [ValsaTor].[shippingbroker].[LasernetShippingDocument] set ApportT4='{ValsaTor.Helpers.HelperFunctions.SafeSqlString(apportTelegramJson)}', ApportT4Received=getdate() where SalesEntityOrderNo='{ValsaTor.Helpers.HelperFunctions.SafeSqlString(orderNumber)}'";
                dbFacade.ExecuteNonQuery(queryUpd, null, true);
                // Writes each stored order number to the console as a trace of the cycle.
                Console.WriteLine(orderNumber);
            }
        }

        /// <summary>
        /// Generic XML-to-object helper: it rejects blank input and a null type with argument
        /// exceptions, then deserializes with a new XmlSerializer for the requested type.
        /// XmlSerializer throws InvalidOperationException when the XML does not fit the type. The
        /// caller must cast the returned object.
        /// </summary>
        public object DeserializeXml(string xml, Type targetType)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw new ArgumentException("XML input must not be null or empty.", nameof(xml));
            }

            if (targetType == null)
            {
                throw new ArgumentNullException(nameof(targetType));
            }

            // With Prohibit, any DOCTYPE in the input raises an XmlException instead of being
            // processed; comments and whitespace-only nodes are skipped before the serializer sees
            // them.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                IgnoreComments = true,
                IgnoreWhitespace = true
            };

            using (StringReader stringReader = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
            {
                XmlSerializer serializer = new XmlSerializer(targetType);
                return serializer.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// Attaches a telegram to an order's document row. Unlike GetApportT4, it also sets
        /// DATordernumber to the same escaped order number. The JSON is escaped with SafeSqlString
        /// because it is placed inside a quoted SQL literal.
        /// </summary>
        public void AddT4ToLasernetDocument(string orderNumber, ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader apportTelegram)
        {
            string apportTelegramJson = JsonConvert.SerializeObject(apportTelegram);
            apportTelegramJson = ValsaTor.Helpers.HelperFunctions.SafeSqlString(apportTelegramJson);
            string safeOrderNumber = ValsaTor.Helpers.HelperFunctions.SafeSqlString(orderNumber);
            dbFacade.ExecuteNonQuery($"update [ValsaTor].[shippingbroker].[LasernetShippingDocument] set [DATordernumber]='{safeOrderNumber}', [ApportT4Received]=getdate(), [ApportT4]='" + apportTelegramJson + "'   where SalesEntityOrderNo = '" + safeOrderNumber + "'",
                null, true);
        }

        /// <summary>
        /// Builds and writes the track-and-trace mail XML for one order and marks the row as
        /// created. Several cases return without doing anything: no row, an already created
        /// document, and a non-pickup order with no tracked parcels yet. Errors during the file
        /// writes are logged and rethrown to the caller.
        /// </summary>
        public void CreateOutDocuments(string orderNumber, ValsaTor.Wms.FromApport.T4.SalesOrderInformationHeader apportTelegram, string currentClientState)
        {
            // Loaded first; any detail line whose item is on this list is left out of the mail.
            List<BoxMarketingItem> boxMarketingItemsRemoveList = BoxmarketingHandler.GetBoxmarketingItemsRemoveList();
            // tatc1 is the agent's configuration for the customer's country and tatc2 is the
            // agent's fallback configuration; COALESCE takes the country value when it exists. For
            // example, an agent with rows for DK and a fallback gives a customer in SE the
            // fallback links. The BC customer join only supplies the dropshipping flag.
            string query = @"SELECT TOP (1) l.ID
                          ,[SalesEntityOrderNo]
                          ,l.[ClientState]
                          ,[CustomerName]
                          ,[CustomerEmail]
                          ,[CustomerAddress1]
                          ,[CustomerAddress2]
                          ,[CustomerCity]
                          ,[CustomerCountry]
                          ,l.[LanguageCode]
                          ,[Delivery] as [DeliveryMethod]
                          ,[Timestamp]
                          ,LasernetDocCreated
                        ,ExterndalDocumentNo
                        ,CustomerSegment
                        ,FromSystem
                        ,ShipToEmail
                        ,DeliveryType
                        ,CASE WHEN bc.b2bDelivery='40' THEN 'Dropshipping' ELSE ''  END AS CooperationDelivery
						,COALESCE( tatc1.TTLinkPickup,tatc2.TTLinkPickup) AS TTLinkPickup
						,COALESCE( tatc1.TTLinkLastmile	,tatc2.TTLinkLastmile) AS TTLinkLastmile
                        ,COALESCE( tatc1.LastMileAddDays	,tatc2.LastMileAddDays) AS LastMileAddDays
                      FROM [ValsaTor].[shippingbroker].[LasernetShippingDocument] l
					  LEFT JOIN DatahubMaster.masterdb.BcCustomers bc ON L.SalesEntityCustNo=bc.number AND L.ClientState=bc.clientState
					  LEFT JOIN ValsaTor.shippingbroker.TrackAndTraceConfiguration tatc1 ON l.Delivery=tatc1.ShippingAgent AND l.CustomerCountry=tatc1.CountryCode
					  LEFT JOIN ValsaTor.shippingbroker.TrackAndTraceConfiguration tatc2 ON l.Delivery=tatc2.ShippingAgent AND tatc2.IsFallback=1
                      where SalesEntityOrderNo = '" + ValsaTor.Helpers.HelperFunctions.SafeSqlString(orderNumber) + "'";


            DataTable dt = this.dbFacade.GetDataTable(query, null);
            if (dt.Rows.Count == 0)
            {
                return;
            }

            // With TOP (1), the count here is 0 or 1, so this check covers every order that
            // reaches this point; it makes repeated cycles produce at most one document per order
            // row.
            if (dt.Rows.Count == 1)
            {
                if (Convert.ToBoolean(dt.Rows[0]["LasernetDocCreated"]))
                {
                    return;
                }
            }

            DataRow dr = dt.Rows[0];
            string customerCountry = dr["CustomerCountry"].ToString();
            string DeliveryMethod = dr["DeliveryMethod"].ToString();
            string DeliveryType = dr["DeliveryType"].ToString();
            string cooperationDelivery = dr["CooperationDelivery"].ToString();
            // The last-mile link takes priority, and the pickup link is used only when the
            // last-mile link is empty. For example, pickup "A" with last-mile "B" gives base "B",
            // while pickup "A" with an empty last-mile gives "A".
            string trackAndTraceBaseUrl1 = dr["TTLinkPickup"].ToString();
            string trackAndTraceBaseUrl2 = dr["TTLinkLastmile"].ToString();
            if (!string.IsNullOrEmpty(trackAndTraceBaseUrl2))
            {
                trackAndTraceBaseUrl1 = trackAndTraceBaseUrl2;
            }
             
            // Convert.ToString turns a database null into an empty string; this value later
            // replaces the "xx" placeholder in HeaderElement24.
            string lastmileAddDays = Convert.ToString(dr["LastMileAddDays"]);

            Logging.GetInstance().LogInformation("carrier: " + DeliveryMethod, null);

            // This checks the Delivery column, aliased as DeliveryMethod, whereas the parcel keys
            // below check DeliveryType. Pickup deliveries keep the telegram without tracked parcel
            // data.
            if (DeliveryMethod != "PICKUP")
            {
                apportTelegram = GetShippingInfo(apportTelegram, orderNumber);

                if (apportTelegram == null)
                {
                    return;
                }
            }
            
            // Client states that begin with "production", in any letter case, write to the PROD
            // subfolder, and all others write to TEST. The file name is built before the external
            // document number is appended below, so it holds only the bare order number.
            string folder = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["TrackAndTraceFolder"], "PROD");
            if (!currentClientState.ToLower().StartsWith("production"))
            {
                folder = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["TrackAndTraceFolder"], "TEST");
            }
            string strPathAndFileNameCombined = System.IO.Path.Combine(folder, "Laser-mailTandT-" + currentClientState + "-" + orderNumber + ".xml");

           
            string externDalDocumentNo = dr["ExterndalDocumentNo"].ToString();
            if (!string.IsNullOrEmpty(externDalDocumentNo))
            {
                // Order "SO100" with external number "EXT7" becomes "SO100 / EXT7", which then
                // serves as both Ordernumber and MailSubject.
                orderNumber = orderNumber + " / " + externDalDocumentNo;
            }
            

            // Phone and zip are left empty, and the attention line repeats the customer name; the
            // language code is derived from the customer's country.
            ShippingEmail shippingEmail = new ShippingEmail()
            {
                Ordernumber = orderNumber,
                ContactEmail = dr["CustomerEmail"].ToString(),
                ContactPhone = "",
                DeliveryName = dr["CustomerName"].ToString(),
                DeliveryAddress1 = dr["CustomerAddress1"].ToString(),
                DeliveryAddress2 = dr["CustomerAddress2"].ToString(),
                DeliveryAttension = dr["CustomerName"].ToString(),
                DeliveryCity = dr["CustomerCity"].ToString(),
                DeliveryZip = "",
                DeliveryMethod = DeliveryMethod,
                DeliveryType = DeliveryType,

                LaguageCode = MapCountryCodeToLanguageCode(customerCountry),

                Segment = dr["CustomerSegment"].ToString(),
                MailSubject = orderNumber,
                CompanyInformation = currentClientState,
                ShipToEmail = dr["ShipToEmail"].ToString(),
                CreatedBy = dr["FromSystem"].ToString(),
                CooperationDelivery = cooperationDelivery

            };

            // There is a default text set, and two specific client states switch to their own
            // document codes; the language comes from the same country mapping as LaguageCode.
            List<KeyValuePair<string, string>> translatedValues = GetTranslatedValuesForDocument("LasernetTrackAndTrace", MapCountryCodeToLanguageCode(customerCountry));

            if (currentClientState == "ProductionFRSales-cvsales")
            {
                translatedValues = GetTranslatedValuesForDocument("LasernetTrackAndTrace-quataro", MapCountryCodeToLanguageCode(customerCountry));
            }

            if (currentClientState == "ProductionFIRetail-shopsales")
            {
                translatedValues = GetTranslatedValuesForDocument("LasernetTrackAndTrace-galvodex", MapCountryCodeToLanguageCode(customerCountry));
            }

            // FirstOrDefault on a list of KeyValuePair structs returns a default pair when a key
            // is missing, so a missing translation leaves the field null instead of throwing.
            // HeaderElement18 is not copied to a field; it is read below as the parcel prefix.
            shippingEmail.FromEmail = translatedValues.Where(x => x.Key == "FromEmail").FirstOrDefault().Value;
            shippingEmail.WebsiteUrl = translatedValues.Where(x => x.Key == "WebsiteUrl").FirstOrDefault().Value;
            shippingEmail.Type = translatedValues.Where(x => x.Key == "EmailType").FirstOrDefault().Value;
            shippingEmail.HeaderElement1 = translatedValues.Where(x => x.Key == "HeaderElement1").FirstOrDefault().Value;
            shippingEmail.HeaderElement2 = translatedValues.Where(x => x.Key == "HeaderElement2").FirstOrDefault().Value;
            shippingEmail.HeaderElement3 = translatedValues.Where(x => x.Key == "HeaderElement3").FirstOrDefault().Value;
            shippingEmail.HeaderElement4 = translatedValues.Where(x => x.Key == "HeaderElement4").FirstOrDefault().Value;
            shippingEmail.HeaderElement5 = translatedValues.Where(x => x.Key == "HeaderElement5").FirstOrDefault().Value;
            shippingEmail.HeaderElement6 = translatedValues.Where(x => x.Key == "HeaderElement6").FirstOrDefault().Value;
            shippingEmail.HeaderElement7 = translatedValues.Where(x => x.Key == "HeaderElement7").FirstOrDefault().Value;
            shippingEmail.HeaderElement8 = translatedValues.Where(x => x.Key == "HeaderElement8").FirstOrDefault().Value;
            shippingEmail.HeaderElement9 = translatedValues.Where(x => x.Key == "HeaderElement9").FirstOrDefault().Value;
            shippingEmail.HeaderElement10 = translatedValues.Where(x => x.Key == "HeaderElement10").FirstOrDefault().Value;
            shippingEmail.HeaderElement11 = translatedValues.Where(x => x.Key == "HeaderElement11").FirstOrDefault().Value;
            shippingEmail.HeaderElement12 = translatedValues.Where(x => x.Key == "HeaderElement12").FirstOrDefault().Value;
            shippingEmail.HeaderElement13 = translatedValues.Where(x => x.Key == "HeaderElement13").FirstOrDefault().Value;
            shippingEmail.HeaderElement14 = translatedValues.Where(x => x.Key == "HeaderElement14").FirstOrDefault().Value;
            shippingEmail.HeaderElement15 = translatedValues.Where(x => x.Key == "HeaderElement15").FirstOrDefault().Value;
            shippingEmail.HeaderElement16 = translatedValues.Where(x => x.Key == "HeaderElement16").FirstOrDefault().Value;
            shippingEmail.HeaderElement17 = translatedValues.Where(x => x.Key == "HeaderElement17").FirstOrDefault().Value;
            shippingEmail.HeaderElement19 = translatedValues.Where(x => x.Key == "HeaderElement19").FirstOrDefault().Value;
            shippingEmail.HeaderElement20 = translatedValues.Where(x => x.Key == "HeaderElement20").FirstOrDefault().Value;
            shippingEmail.HeaderElement21 = translatedValues.Where(x => x.Key == "HeaderElement21").FirstOrDefault().Value;
            shippingEmail.HeaderElement22 = translatedValues.Where(x => x.Key == "HeaderElement22").FirstOrDefault().Value;
            shippingEmail.HeaderElement23 = translatedValues.Where(x => x.Key == "HeaderElement23").FirstOrDefault().Value;
            shippingEmail.HeaderElement24 = translatedValues.Where(x => x.Key == "HeaderElement24").FirstOrDefault().Value;

            shippingEmail.LinkActivationDelay = lastmileAddDays;

            // Example: the text "active in xx days" with LastMileAddDays 2 becomes "active in 2
            // days"; an empty delay removes the placeholder.
            if (!string.IsNullOrEmpty(shippingEmail.HeaderElement24))
            {
                shippingEmail.HeaderElement24 = shippingEmail.HeaderElement24.Replace("xx", shippingEmail.LinkActivationDelay);
            }

            // The ": " separator is added only when a prefix exists. For example, "Parcel" and
            // parcel 123 give the key "Parcel: 123", while a missing prefix gives "123".
            string parcelPrefix = translatedValues.Where(x => x.Key == "HeaderElement18").FirstOrDefault().Value;
            if (!string.IsNullOrEmpty(parcelPrefix))
            {
                parcelPrefix = parcelPrefix + ": ";
            }

            // shippingParcels is the same list that hangs off shippingEmail, so parcels added in
            // the loop end up in the serialized XML.
            Parcels parcels = new Parcels();
            shippingEmail.Parcels = parcels;
            List<Parcel> shippingParcels = new List<Parcel>();
            parcels.Parcel = shippingParcels;

            string tempParcelNo = "";
            // BOM children are collapsed into parent lines before grouping, so the mail lists sold
            // items rather than components.
            apportTelegram.Detail = ImplodeBomLinesForTrackAndTraceMail(apportTelegram.Detail, apportTelegram.Order);
            foreach (ValsaTor.Wms.FromApport.T4.SalesOrderInformationDetail detail in apportTelegram.Detail)
            {
                // A line without a parcel number takes the last non-empty one seen. For lines with
                // parcels P1, empty and P2, the second line joins P1. Lines before the first
                // parcel number get an empty one.
                string parcelnumber = detail.ParcelNumber;
                if (!string.IsNullOrEmpty(parcelnumber))
                {
                    tempParcelNo = detail.ParcelNumber;
                }

                if (string.IsNullOrEmpty(parcelnumber))
                {
                    parcelnumber = tempParcelNo;
                }

                string itemnumber = detail.Material;
                

                //check om varen skal filtreres fra
                if (boxMarketingItemsRemoveList.Where(x => x.Itemnumber == itemnumber).FirstOrDefault() != null)
                {
                    continue;
                }
                string imageurl = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["ProductImageFolder"], itemnumber + "_1.jpg");
                if (System.IO.File.Exists(imageurl))
                {
                    // Read the file and convert it to a Base64 string
                    Byte[] bytes = System.IO.File.ReadAllBytes(imageurl);
                    string base64 = Convert.ToBase64String(bytes);
                }

                
                // Parcel keys decide the grouping. PICKUP puts every item under the single text
                // HeaderElement22. PICKUPSHOP and GALVODEXSHO put HeaderElement23 and a space
                // before the prefixed number, for example "Shop Parcel: 123". All other types use
                // the prefixed number alone.
                string parcelkey = parcelPrefix + parcelnumber;

                if ( DeliveryType == "PICKUP")
                {
                    parcelkey = shippingEmail.HeaderElement22;
                }

                if ( DeliveryType == "PICKUPSHOP")
                {
                    parcelkey = shippingEmail.HeaderElement23 + " " + parcelPrefix + parcelnumber;
                }

                if (DeliveryType == "GALVODEXSHO")
                {
                    parcelkey = shippingEmail.HeaderElement23 + " " + parcelPrefix + parcelnumber;
                }
                

                // Items with the same key are added to the existing parcel. A new key creates a
                // parcel whose URL is the base link followed by that line's parcel number: base
                // "B" and parcel 123 give "B123". For PICKUP, the first item's number supplies the
                // URL.
                if (shippingParcels.Any(x => x.Id == parcelkey))
                {
                    shippingParcels.Find(x => x.Id == parcelkey).Items.Item.Add(new ValsaTor.Lasernet.Models.Item
                    {
                        Itemnumber = detail.Material,
                        ItenName = detail.Desc,
                        Quantity = detail.Qtyconf.ToString(),
                    });
                }
                else
                {
                    ValsaTor.Lasernet.Models.Parcel parcel = new ValsaTor.Lasernet.Models.Parcel();
                    parcel.Url = trackAndTraceBaseUrl1 + parcelnumber;
                    parcel.Id = parcelkey;

                    parcel.Items = new Items();
                    parcel.Items.Item = new List<ValsaTor.Lasernet.Models.Item>();
                    parcel.Items.Item.Add(new ValsaTor.Lasernet.Models.Item
                    {
                        Itemnumber = detail.Material,
                        ItenName = detail.Desc,
                        Quantity = detail.Qtyconf.ToString(),
                    });

                    shippingParcels.Add(parcel);
                }

            }

            // The existing file is deleted because FileMode.CreateNew throws an IOException when
            // the file exists. The row is marked as created only after the first file is written.
            try
            {
                if (File.Exists(strPathAndFileNameCombined))
                    File.Delete(strPathAndFileNameCombined);

                using (FileStream fs = new FileStream(strPathAndFileNameCombined,
                    FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ShippingEmail));

                    // Write the XML data Here
                    serializer.Serialize(sw, shippingEmail);
                    sw.Flush();
                }

                Logging.GetInstance().LogInformation("File written:  " + strPathAndFileNameCombined + " ", "");

                //update

                dbFacade.ExecuteNonQuery(@"update [ValsaTor].[shippingbroker].[LasernetShippingDocument] set [LasernetDocCreated]=1, [LasernetDocTimestamp]=getdate() where [ID] = " + dr["ID"].ToString(),
                    null, true);

                // Writes a second copy with the same file name directly in TrackAndTraceFolder.
                // CreateNew throws if that file exists; by then the row is already marked, so the
                // error is logged and rethrown, and later cycles skip this order.
                using (FileStream fs = new FileStream(Path.Combine(System.Configuration.ConfigurationManager.AppSettings["TrackAndTraceFolder"], Path.GetFileName(strPathAndFileNameCombined)),
                   FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ShippingEmail));

                    // Write the XML data Here
                    serializer.Serialize(sw, shippingEmail);
                    sw.Flush();
                }
            }
            catch (Exception ee)
            {
                // The rethrow ends the loop in CheckForReadyOutDocuments, so the remaining ready
                // rows wait for the next cycle.
                Logging.GetInstance().LogError(ee.Message, "");
                throw ee;
            }

            return;
        }

        /// <summary>
        /// Takes the newest stored BC warehouse shipment mapped to the order. If none exists, or if
        /// no line's material differs from its parent item, the telegram lines are returned
        /// unchanged. Otherwise it returns one line per distinct parent item from the shipment, and
        /// telegram lines without a shipment line are dropped.
        /// </summary>
        private List<SalesOrderInformationDetail> ImplodeBomLinesForTrackAndTraceMail(List<SalesOrderInformationDetail> ApportTelegramLines, string ApportOrderNumber)
        {
            List<SalesOrderInformationDetail> items = new List<SalesOrderInformationDetail>();

            //from BC WarehouseShipmentLines get Parent and Child items

            string query = @"SELECT TOP (1)
                         bms.Json
                      FROM [ValsaTor].[msgbroker].[OrderNumberMapping] onm
                      JOIN ValsaTor.msgbroker.BcMessageStorage bms on onm.WarehouseShipmentNumber=bms.whsdoc
                      WHERE ApportOrderNumber='" + ValsaTor.Helpers.HelperFunctions.SafeSqlString(ApportOrderNumber) + @"'
                      ORDER by bms.Timestamp desc";

            DataTable dt = this.dbFacade.GetDataTable(query, null);
            if (dt == null || dt.Rows.Count == 0)
            {
                return ApportTelegramLines;
            }

            string bcWarehouseShipmentJson = dt.Rows[0]["Json"].ToString();
            BCWarehouseShipment shipment = JsonConvert.DeserializeObject<BCWarehouseShipment>(bcWarehouseShipmentJson);

            bool bomItemExists = false;
            // A line whose material differs from its parent item is a BOM component; one such line
            // is enough to switch to parent-level lines.
            foreach(WarehouseShipmentLine line in shipment.warehouseShipmentLines)
            {
                if (line.material != line.parentItemNo)
                {
                    bomItemExists = true;
                }
            }

            //return apport telegram lines if bc shipment dont contains bomItems

            if (!bomItemExists)
            {
                return ApportTelegramLines;
            }
            
            // The first shipment line seen for each parent sets the quantity from parentItemQtyReq
            // and takes the parcel number of the telegram line with the same material. For
            // example, parent K with children A in P1 and B in P2 gives one line K in P1. Plain
            // items, whose parent is themselves, carry over as their own line.
            foreach (WarehouseShipmentLine line in shipment.warehouseShipmentLines)
            {
                string parentItemno = line.parentItemNo;
                if (!items.Where(x => x.Material == parentItemno).Any())
                {
                    decimal qty = Convert.ToDecimal(line.parentItemQtyReq);
                    string parcelnumber = ApportTelegramLines.Where(x => x.Material == line.material).FirstOrDefault()?.ParcelNumber;
                    ValsaTor.Wms.FromApport.T4.SalesOrderInformationDetail item = new ValsaTor.Wms.FromApport.T4.SalesOrderInformationDetail()
                    {                        
                        Material = parentItemno,
                        Qtyconf = qty,
                        Desc = line.parentItemDesc,
                        ParcelNumber = parcelnumber
                    };

                    items.Add(item);
                }
            }


            return items;
            
        }
        
        /// <summary>
        /// Returns every Element and Value pair for the document code and language, or an empty
        /// list when there are none, in which case every text field above ends up null. When an
        /// element appears twice, the first row read wins in the callers' lookups.
        /// </summary>
        private List<KeyValuePair<string, string>> GetTranslatedValuesForDocument(string documentcode, string languageCode)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

            string query = $@"SELECT [DocumentCode]      ,[Element]      ,[Language]      ,[Value]        FROM [AlleVik].[dbo].[MiddlewareTranslation] WHERE DocumentCode='{ValsaTor.Helpers.HelperFunctions.SafeSqlString(documentcode)}' AND Language='{ValsaTor.Helpers.HelperFunctions.SafeSqlString(languageCode)}'";

            DataTable dt = this.dbFacade.GetDataTable(query, null);
            foreach (DataRow row in dt.Rows)
            {
                list.Add(new KeyValuePair<string, string>(row["Element"].ToString(), row["Value"].ToString()));
            }

            return list;
        }
        
        /// <summary>
        /// Returns a carrier-specific tracking link ending in the parcel number. One client state
        /// has its own link for one carrier, checked before the general switch. Pickup, ZONE5 and
        /// unknown carriers get an empty string.
        /// </summary>
        private string CreateTTUrl(string parcelNumber, string carrier, string clientState)
        {
            if (clientState == "ProductionGBSales-gbsales")
            {
                if (carrier == "GLS")
                {
                    return @"https://gls-group.com/DK/en/parcel-tracking?match=" + parcelNumber;
                }
            }


            switch (carrier)
            {

                case "PICKUP":
                    return "";
                case "ZONE5":
                    return "";
                case "GLS":
                    return @"https://gls-group.eu/DK/da/find-pakke?match=" + parcelNumber;
                case "CRONOPOST":
                    return @"https://tracking.postnord.com/dk/?id=" + parcelNumber;
                case "DHL":
                    return @"https://tracking.bring.com/tracking/" + parcelNumber;
                case "POSTNORD":
                    return @"https://tracking.postnord.com/dk/?id=" + parcelNumber;
                case "DPD":
                    return @"https://tracking.postnord.com/dk/?id=" + parcelNumber;
                case "BRING":
                    return @"https://tracking.bring.com/tracking/" + parcelNumber;
                default:
                    return "";

            }
        }

        /// <summary>
        /// Codes are compared exactly, so lowercase or null values fall through to "en-DK". AT
        /// shares German and UK shares GB. The result is also the Language key for translations, so
        /// texts must exist under these codes.
        /// </summary>
        private string MapCountryCodeToLanguageCode(string countryCode)
        {
            switch (countryCode)
            {
                case "DK":
                    return "da-DK";
                case "DE":
                    return "de-DE";
                case "AT":
                    return "de-DE";
                case "FR":
                    return "fr-FR";
                case "FI":
                    return "fi-FI";
                case "SE":
                    return "sv-SE";
                case "NL":
                    return "nl-NL";
                case "UK":
                    return "en-GB";
                case "GB":
                    return "en-GB";
                case "NO":
                    return "no-NO";
                case "IT":
                    return "it-IT";
                default:
                    return "en-DK";
            }
        }

        /// <summary>
        /// Creates the document row that GetApportT4, AddT4ToLasernetDocument and
        /// CreateOutDocuments later fill and read. The telegram and created-flag columns are not
        /// part of this insert. Calling it twice for one order adds two rows, and
        /// CreateOutDocuments reads only one row per order.
        /// </summary>
        public void InsertShippingEmailInformation(string orderno, string clientstate, string name, string email, string address1, string address2,
           string city, string country, string delivery, string externdalDocumentNo, string segment, string shipToEmail, string fromSystem, string deliveryType, string salesEntitytCustno)
        {
            string query = $@"insert into [ValsaTor].[shippingbroker].[LasernetShippingDocument]
                          ([SalesEntityOrderNo]
                              ,[ClientState]
                              ,[CustomerName]
                              ,[CustomerEmail]
                              ,[CustomerAddress1]
                              ,[CustomerAddress2]
                              ,[CustomerCity]
                              ,[CustomerCountry]
                                ,[Delivery]
                               ,[ExterndalDocumentNo]
                                ,[CustomerSegment] 
                                ,[ShipToEmail]
                                ,[FromSystem]
                                ,[DeliveryType]
                                ,[SalesEntityCustNo]
                                )
	                          values ('{ValsaTor.Helpers.HelperFunctions.SafeSqlString(orderno)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(clientstate)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(name)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(email)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(address1)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(address2)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(city)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(country)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(delivery)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(externdalDocumentNo)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(segment)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(shipToEmail)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(fromSystem)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(deliveryType)}'
                                        ,'{ValsaTor.Helpers.HelperFunctions.SafeSqlString(salesEntitytCustno)}')";

            dbFacade.ExecuteNonQuery(query, null, true);
        }

    }//ShippingBroker

}//ValsaTor.Shipping
