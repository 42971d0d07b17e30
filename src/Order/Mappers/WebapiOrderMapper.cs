/*
 * Builds a BCCustomOrder from an order header row and its line table, taking ship-to data straight
 * from the header columns. The shipping agent and service codes come from two named mapping lists.
 * Their key joins the store's client state, or the store value itself when it has none, to the
 * shipping product. A store with a client state also allows a database lookup of a drop-ship
 * customer, whose static comment is appended to the order remark. GetClientStateByDataset supplies
 * the client state for both the mapping key and that lookup.
 */
using System;
using System.Collections.Generic;
using ValsaTor.BC.Models.Requests;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Middleware.Dropshipment;
using System.Data;
using ValsaTor.BC.Models;
using System.Linq;

namespace ValsaTor.Order.Mappers
{
    /// <summary>
    /// Maps a order to the BC webapi request order format. Based on data and mappings from registrations on a customer. 
    /// </summary>
    public class WebapiOrderMapper
    {
        /// <summary>
        /// The header row and line table are kept as given, and DoMapping reads them on every call.
        /// </summary>
        private DataRow OrderHeader { get; set; }
        private DataTable OrderLines { get; set; }

        /// <summary>
        /// Maps the key built in DoMapping to a shipping agent code.
        /// </summary>
        private MappingList DeliveryMappingList { get; set; }
        /// <summary>
        /// Maps the same key to a shipping agent service code.
        /// </summary>
        private MappingList DeliveryMappingType { get; set; }

        /// <summary>
        /// Both mapping lists are fetched by name once here and reused by every later DoMapping
        /// call.
        /// </summary>
        public WebapiOrderMapper(DataRow orderHeader, DataTable orderLines, MappingLists mappinglists)
        {
            OrderLines = orderLines;
            OrderHeader = orderHeader;
            DeliveryMappingList = mappinglists.GetMappingList("BcWebApiShippingAgentCodes");
            DeliveryMappingType = mappinglists.GetMappingList("BcWebApiShippingAgentServiceCodes");
        }


        /// <summary>
        /// Reads the store, shipping, ship-to, bill-to, comment and reference columns from the
        /// header, and the itemnumber, qty and description columns from each line. A missing column
        /// makes the DataRow indexer throw.
        /// </summary>
        public BCCustomOrder DoMapping(OrderBrokerConfig config)
        {
            string store = OrderHeader["store"].ToString();
            // override config with company specific mapping config from data-modeller if any 

            config.GetCompanySpecificMigrationConfigFromLegacyDataset(store);

            string shipmentproduct = Convert.ToString(OrderHeader["shippingproduct"]);



            // A non-empty parcel shop switches the product part of the key, so product "STD"
            // becomes "STD_parcelshop".
            if (!string.IsNullOrEmpty(Convert.ToString(OrderHeader["shippingparcelshop"]))) // if parcel shop is set, we use a different product code
            {
                shipmentproduct += "_parcelshop";
            }

            // Billtocountry is original delivery country 
            // Shiptocountry is current delivery country  - can be change due to custoomb insurancee
            var shiptocountrycode = CountryHelper.MapCountryToIsoCode(Convert.ToString(OrderHeader["shiptocountry"]));

            string datasetnumber = OrderHeader.Field<string>("store");

            string shippingAgentCode = "";
            string shippingAgentServiceCode = "";

            // Only a three-character store is mapped to a client state. A longer store, or an
            // unknown three-character one, goes into the key as it is.
            if (datasetnumber.Length == 3) 
            {
                if (GetClientStateByDataset(datasetnumber, out string clientState))
                {
                    datasetnumber = clientState;

                }
            }
            // The key is the dataset and the product joined by an underscore. For example, store
            // "FRA" with product "STD_parcelshop" gives
            // "ProductionFRSales-frsales_STD_parcelshop". Both lists use the same key.
            shippingAgentCode = DeliveryMappingList.GetMapping(datasetnumber + "_" + shipmentproduct, "",true);
            shippingAgentServiceCode = DeliveryMappingType.GetMapping(datasetnumber + "_" + shipmentproduct, "",true);

            // The sell-to fields are left empty. The bill-to company fills both the customer
            // number and the bill-to customer number, and the bill-to EAN goes into glnNo.
            BCCustomOrder bcOrder = new BCCustomOrder
            {
                number = "",
                externalDocumentNumber = Convert.ToString(OrderHeader["customerOrderNumber"]),
                customerName1 = "",
                sellToAddressLine1 = "",
                sellToAddressLine2 = "",
                sellToPostCode = "",
                sellToCity = "",
                sellToCountry = "",
                sellToPhoneNumber = "",
                sellToEmail = "",
                glnNo = Convert.ToString(OrderHeader["billtoean"]),
                shipToName = Convert.ToString(OrderHeader["shiptoname"]),
                shipToAddressLine1 = Convert.ToString(OrderHeader["shiptoaddress"]),
                shipToAddressLine2 = Convert.ToString(OrderHeader["shiptoaddress2"]),
                shipToPostCode = Convert.ToString(OrderHeader["shiptopostcode"]),
                shipToCity = Convert.ToString(OrderHeader["shiptocity"]),
                shipToCountry = CountryHelper.MapCountryToIsoCode(Convert.ToString(OrderHeader["shiptocountry"])),
                shipToContact = GetShiptoContact(),
                shipToEmail = Convert.ToString(OrderHeader["shiptoemail"]),
                shipToPhoneNo = Convert.ToString(OrderHeader["shiptophone"]),
                shipToState = "",           
                shipToCode = "",            
                parcelshopCode = Convert.ToString(OrderHeader["shippingparcelshop"]),
                customerNumber = Convert.ToString(OrderHeader["billtocompany"]),
                billToCustomerNumber = Convert.ToString(OrderHeader["billtocompany"]),
                orderBroker = "Web API",
                orderType = "0",
                orderRemark = Convert.ToString(OrderHeader["comment"]),
                shippingAgentCode = shippingAgentCode,
                shippingAgentServiceCode = shippingAgentServiceCode,
                paymentProvider = "",
                paymentTransactionId = "",
                yourReference = Convert.ToString(OrderHeader["customerreference"])
            };

            // Deliveries to country code AX, compared regardless of case, get a note appended to
            // the order remark.
            if (bcOrder.shipToCountry.ToUpper() == "AX")
                bcOrder.orderRemark += " OBS: Delivery country is Åland";


            // Get the dropshipmentcustomer if any

            if (TryGetDropshipmentCustomer(out DropshipmentCustomer dropshipmentCustomer))
            {
                // A static comment from the drop-ship customer is appended after a space; an empty
                // one leaves the remark unchanged.
                if (!String.IsNullOrEmpty(dropshipmentCustomer.StaticCommentOnOrder))
                {                    
                    // Concat the static comment on the existing Order remark
                    bcOrder.orderRemark = bcOrder.orderRemark + " " + dropshipmentCustomer.StaticCommentOnOrder;
                }
            }


            // Every line row becomes one Item line, with no line number set.
            bcOrder.customSalesOrderLines = new List<Customsalesorderline>();

            foreach (DataRow line in OrderLines.Rows)
            {
                // Item numbers are cleaned, quantities are parsed after commas become dots (so
                // "1,5" gives 1.5), and descriptions are cut to at most 99 characters.
                Customsalesorderline row = new Customsalesorderline
                {
                    lineType = "Item",
                    lineObjectNumber = OrderHelper.CleanItemnumber(line["itemnumber"].ToString()),
                    quantity = Convert.ToDouble(line["qty"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture),
                    // No prices when sending Order to BC
                    unitPrice = 0,
                    description = HelperFunctions.CutToLength(line["description"].ToString(), 99)
                };

                bcOrder.customSalesOrderLines.Add(row);
            }
            return bcOrder;
              
        }

        /// <summary>
        /// Returns the attention column, or the ship-to name when attention is empty.
        /// Convert.ToString turns a DBNull value into an empty string, so a null attention column
        /// also falls back.
        /// </summary>
        private string GetShiptoContact() 
        {
            // use attention if not empty 
            string attention = Convert.ToString(OrderHeader["shiptoattention"]);

            if (string.IsNullOrEmpty(attention))
                attention = Convert.ToString(OrderHeader["shiptoname"]);
            return attention;
        }
        /// <summary>
        /// Returns true only when the store maps to a known client state and a row matches the
        /// account number. The lookup uses the client state mapped from the store.
        /// Any database error counts as no customer, and only the first matching row is used.
        /// </summary>
        private bool TryGetDropshipmentCustomer(out DropshipmentCustomer dropshipmentCustomer)
        {
            dropshipmentCustomer = null;
            // A store without a client state ends the lookup before any database call is made.
            if (!GetClientStateByDataset(OrderHeader["store"].ToString(), out string clientState))
                return false;

            // Fetch dropshipmentCustomer info to se if it's static or on it is demtermined by the order
            // Define query
            DBFacade db = new DBFacade(false);

            // Both filter values are sent as SQL parameters rather than placed in the query text.
            string query = $"SELECT [ID],[AccountNumber],[ClientState],[Name],[Email],[NotifyEmail],[Logo],[DefaultDeliveryType], [Active], [StaticCommentOnOrder] " +
                                $"FROM [ValsaTor].[shippingbroker].[DropshipCustomer] " +
                                $"WHERE AccountNumber = @accountNumber " +
                                $"AND ClientState = @clientState";

            var parameters = new List<System.Data.SqlClient.SqlParameter>();

            parameters.Add(new System.Data.SqlClient.SqlParameter("@accountNumber", OrderHeader["billtocompany"]));
            parameters.Add(new System.Data.SqlClient.SqlParameter("@clientState", clientState));

                                
            try
            {
                DataTable rs = db.GetDataTable(query, parameters);

                if (rs.Rows.Count > 0)
                {
                    DataRow dr = rs.Rows[0];

                    // The customer is built with an empty address list, since DoMapping uses only
                    // its static comment.
                    List<DropshipmentAddress> dropshipmentAddresses = new List<DropshipmentAddress>(); // Empty obj. - as we do not need them 
                                                                                                       // Create the Dropshipment customer object
                    dropshipmentCustomer = new DropshipmentCustomer(

                        dr["ID"].ToString(),
                        dr["AccountNumber"].ToString(),
                        dr["ClientState"].ToString(),
                        dr["Name"].ToString(),
                        dr["Email"].ToString(),
                        dr["NotifyEmail"].ToString(),
                        dr["Logo"].ToString(),
                        dr["DefaultDeliveryType"].ToString(),
                        Convert.ToBoolean(dr["Active"]),
                        dropshipmentAddresses,
                        dr["StaticCommentOnOrder"].ToString(),
                        ""
                        );
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            
        }
      /// <summary>
      /// Maps eight known three-letter store codes to client state names. Any other value,
      /// including a lowercase code, gives false with an empty client state, because the string
      /// switch is case-sensitive.
      /// </summary>
      private bool GetClientStateByDataset(string dataset, out string clientState)
           
        {
           switch (dataset)
           {
               case "FRA":
                    clientState = "ProductionFRSales-frsales";    
                    return true;
                case "CC2": 
                    clientState = "ProductionSESales-sesales";
                    return true;
            case "TYS":
                    clientState = "ProductionDESales-desales";
                    return true;
            case "NOK":
                clientState = "ProductionNOSales-nosales";
                return true;
             case "HOL":
                    clientState = "ProductionNLSales-nlsales";
                    return true;
            case "FIN":
                    clientState = "ProductionFISales-fisales";
                    return true;
            case "DAT":
                    clientState = "ProductionDKSales-dksales";
                    return true;
             case "ENG":
                    clientState = "ProductionGBSales-gbsales";
                    return true;
            default:
                clientState = ""; // Unknown state - can hapken. 
                return false;
          }
          
        }
    }
}
