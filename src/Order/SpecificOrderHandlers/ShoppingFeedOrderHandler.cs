/*
 * Pulls the marketplace order list, turns each ready order into an ERP sales order and records it
 * in several stores. GetOrders drives the loop. It skips orders blocked in the SQL Server error
 * log or not in the import status, reserves a sequence number, builds the internal order number,
 * maps the order and checks the PostgreSQL order-copy table for a duplicate. A new order is then
 * sent to the ERP, copied into that PostgreSQL table, logged to two trackers and acknowledged, in
 * that order. An exception on one order mails the recipients and writes the error log, and the
 * loop moves on to the next order.
 */
using ValsaTor.BC.Models;
using ValsaTor.BC.Models.Requests;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.ShoppingFeed;
using ValsaTor.ShoppingFeed.Models;
using Microsoft.Extensions.Primitives;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using static System.Net.Mime.MediaTypeNames;
using ValsaTor.Order.Mappers.BC;

namespace ValsaTor.Order.SpecificOrderHandlers
{
    /// <summary>
    /// Each instance loads its channel mapping lists once in the constructor and reuses them for
    /// every order in a GetOrders run.
    /// </summary>
    class ShoppingFeedOrderHandler : OrderHandler
    {
        private string Provider { get; set; }
        private string Environment { get; set; }

        public OrderBrokerConfig Config { get; set; }
        public MappingLists mappingLists { get; set; }
        /// <summary>
        /// Keyed by channel id as a string; the account value becomes the last segment of the ERP
        /// prefix key.
        /// </summary>
        private MappingList ChannelAccountNumbers { get; set; }
        private MappingList ChannelNames { get; set; }
        /// <summary>
        /// Maps a channel id to the client state, which both selects the entity number in the order
        /// number and is passed to the ERP send.
        /// </summary>
        private MappingList ChannelClientStates { get; set; }
        private MappingList ChannelVateRates { get; set; }
        private string OrderListEndpoint { get; set; }
        private DBFacade dbfacade { get; set; }
        private ShoppingFeedRequestWrapper RequestWrapper { get; set; }
        private MailSender MailSender { get; set; }
        private string FromAddress { get; set; }
        private string[] Receipients { get; set; }
        private string[] IgnorableOrderStatuses { get; set; }
        /// <summary>
        /// Only orders whose status equals this value and that have a shipping first name are
        /// imported; others are skipped, or acknowledged if CLOSED.
        /// </summary>
        private string ImportOrderStatus { get; set; }

        public ShoppingFeedOrderHandler(OrderBrokerConfig config)
        {
            Provider = config.ConfigName;
            Environment = config.Environment;
            Config = config;

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + Provider, "");

            ValueMappingFactory valueMappingFactory = ValueMappingFactory.GetInstance();
            mappingLists = valueMappingFactory.GetMappingLists();

            // Get externally defined mappings
            ChannelAccountNumbers = mappingLists.GetMappingList("ShoppingFeedChannelAccounts");
            // Channel names become the store column of the PostgreSQL header and line rows written
            // by SendCopyToWebAPI.
            ChannelNames = mappingLists.GetMappingList("ShoppingFeedChannelName");
            ChannelClientStates = mappingLists.GetMappingList("ShoppingFeedChannelClientStates");
            ChannelVateRates = mappingLists.GetMappingList("ShoppingFeedChannelVatRates");

            dbfacade = new DBFacade();
            RequestWrapper = new ShoppingFeedRequestWrapper();
            MailSender = new MailSender();
            FromAddress = "noreply.shoppingfeed@mail.example";
            Receipients = ["it@mail.example", "ecom-user@mail.example"];
            IgnorableOrderStatuses = ["STAGING", "WAITING_STORE_ACCEPTANCE", "WAITING_DEBIT_PAYMENT", "WAITING_ACCEPTANCE", "CLOSED"];
            ImportOrderStatus = "SHIPPING";
        }


        /// <summary>
        /// Exceptions raised while handling one order are caught per order, so a failing order does
        /// not stop the rest; errors before the loop, such as from fetching the list, are not
        /// caught here.
        /// </summary>
        public void GetOrders()
        {
            // Get a list of orders from ShoppingFeed
            ShoppingFeedOrderList orderList = RequestWrapper.GetOrdersList();
            // One mapper instance serves all orders of this run.
            var mapper = new ShoppingFeedOrderMapper(mappingLists);

            // Iterate the list of orders, to create the orders in BC
            foreach (ShoppingFeedOrder order in orderList.Response.Orders)
            {
                try
                {
                    Logging.GetInstance().LogInformation($"Handling order: {order.Reference} / ID: {order.Id}");

                    // First check if the order is blocked
                    if (this.CheckIfOrderBlocked(order.Id))
                    {
                        // Blocked orders are skipped without mail and without acknowledgement.
                        Logging.GetInstance().LogError($"Order could not be handled, order is blocked, OrderID: {order.Id}");
                        continue;
                    }

                    // Both conditions must hold to continue: status equal to ImportOrderStatus and
                    // a non-blank shipping first name; otherwise nothing is reserved or sent.
                    if (order.AdditionalFields.OrderStatus != ImportOrderStatus || string.IsNullOrWhiteSpace(order.ShippingAddress.FirstName))
                    {
                        if (order.AdditionalFields.OrderStatus == "CLOSED")
                        {
                            Logging.GetInstance().LogInformation("Order is closed, cannot import, order acknowleged.");
                            // No internal number exists for a closed order, so the acknowledgement
                            // carries an empty one.
                            RequestWrapper.AcknowledgeOrder(order.Id, "");
                        }
                        else
                        {
                            Logging.GetInstance().LogInformation("Order is not yet ready for import, skipping.");
                        }
                        continue;
                    }

                    // Calculated mappings
                    string clientstate = ChannelClientStates.GetMapping(order.ChannelId.ToString());
                    // The number is reserved before the duplicate check, so every order reaching
                    // this point consumes one sequence value even if it is skipped later.
                    int internalOrderNumberSeq = ReserveOrderIdFromNumberSeries();
                    string internalOrderNumberSuffix = internalOrderNumberSeq.ToString(CultureInfo.InvariantCulture);
                    // Pads to six digits: 42 becomes 000042; values of seven or more digits are
                    // kept whole.
                    internalOrderNumberSuffix = internalOrderNumberSuffix.PadLeft(6, '0');
                    string internalOrdernumber = "";
                    // The year digit switches in May: from May on it is the current year's last
                    // digit, and before May it is the previous year's, with (0 + 9) % 10 = 9
                    // wrapping a year ending in 0 back to 9. For a year ending in 5, entity number
                    // E and sequence 42, a June order gets "M" + E + "5" + "000042" and a March
                    // order gets "M" + E + "4" + "000042".
                    int orderYear = DateTime.Now.Year % 10;
                    if (DateTime.Now.Month >= 5)
                    {
                        // The client state from the channel mapping must be a key of
                        // StaticVariables.Clientstates for its entity number to be read.
                        internalOrdernumber = "M" + ValsaTor.Common.StaticVariables.Clientstates[clientstate].EntityNumber + orderYear + internalOrderNumberSuffix;
                    }
                    else
                    {
                        internalOrdernumber = "M" + ValsaTor.Common.StaticVariables.Clientstates[clientstate].EntityNumber + ((orderYear + 9) % 10) + internalOrderNumberSuffix;
                    }

                    // Run the mapping process and generate the BC order
                    Logging.GetInstance().LogInformation("Mapping into BC order object");
                    // The mapper receives the internal number ready-made; the order number,
                    // external document number and customer numbers used below come from its
                    // result.
                    BCCustomOrder bcOrder = mapper.DoMapping(order, internalOrdernumber);

                    // Joins destination, client state, external document number and the channel's
                    // account number with underscores, e.g. D_S_R_A.
                    var orderprefixKey = this.Config.OrderDestination + "_" + clientstate + "_" + bcOrder.externalDocumentNumber + "_" + ChannelAccountNumbers.GetMapping(order.ChannelId.ToString());

                    // Check if the order was already imported
                    if (this.CheckIfAlreadySentToWebAPI(bcOrder))
                    {
                        // A duplicate is found through the PostgreSQL copy that SendCopyToWebAPI
                        // wrote on an earlier success; the order is mailed about and written to
                        // the error log but not acknowledged.
                        Logging.GetInstance().LogError("Order already imported - skipping");
                        string subject = "ShoppingFeed - Order could not be created - Already exists";
                        string content = "<html><body><p>This order ( " + bcOrder.externalDocumentNumber + " ) was already being tracked as imported into BC, so it was skipped and will be blocked from now on.</p><p>If this is an error (eg. the order is not in BC and should be), investigation is required.<p></body></html>";

                        // Each recipient gets a separate message with the same subject and body.
                        foreach (string receipient in Receipients)
                        {
                            MailMessage message = new MailMessage(FromAddress, receipient, subject, content);
                            MailSender.SendMail(message);
                        }
                        
                        this.LogToErrorLog(order.Id, order.Reference, "Order was tracked as already imported");
                        continue;
                    }

                    // Push it to the ERP system
                    Logging.GetInstance().LogInformation($"Inserting order into BC API Sales Buffer via clientstate: {clientstate} with ordernumber: {bcOrder.number} and customer: {bcOrder.customerNumber}");
                    // The client state chosen above selects where the order is sent.
                    RestfulResponse result = SendOrderToERP(bcOrder, "BC", clientstate, orderprefixKey, false, false, true);

                    if (!result.IsSuccessStatusCode)
                    {
                        // A non-success response becomes an exception, so the catch below mails it
                        // and writes the error log, and no later step runs for this order.
                        throw new Exception(result.Content);
                    }

                    // Log the order 
                    Logging.GetInstance().LogInformation("Inserting copy into WebAPI");
                    // The copy is written only after the ERP accepted the order, and it is what
                    // CheckIfAlreadySentToWebAPI finds on later passes.
                    this.SendCopyToWebAPI(bcOrder, order.ChannelId);

                    Logging.GetInstance().LogInformation("Inserting order into the general purpose OrderTracker");
                    LogToOrderTracker(internalOrdernumber, clientstate, "OK", bcOrder.externalDocumentNumber, bcOrder.customerNumber);

                    Logging.GetInstance().LogInformation("Inserting order into the specific ShoppingFeed OrderTracker");
                    this.LogToShoppingFeedStatusTracker(order, bcOrder, clientstate);

                    // Acknowledge it
                    Logging.GetInstance().LogInformation("Acknowledging order");
                    // Acknowledgement is the last step, so an order that failed at any earlier
                    // step is not acknowledged; the acknowledgement carries the internal order
                    // number.
                    RequestWrapper.AcknowledgeOrder(order.Id, internalOrdernumber);
                    Logging.GetInstance().LogInformation("Order acknowledged, processing next");

                    Logging.GetInstance().LogInformation("===================================");
                }
                catch (Exception ex)
                {
                    // Catches failures from every step above, including reservation, mapping, the
                    // ERP send, the copy and the trackers.
                    Logging.GetInstance().LogError("Unknown error occured, error: " + ex.Message);

                    string subject = "ShoppingFeed - Order could not be created - Unknown error";
                    string content = $"<html><body><p>This order ( {order.Reference} ) could not be imported, due to an unknown error.</p><p>Order is now blocked, investigation is required.<p><p>Error:</p><p>{ex.Message}</p></body></html>";

                    foreach (string receipient in Receipients)
                    {
                        MailMessage message = new MailMessage(FromAddress, receipient, subject, content);
                        MailSender.SendMail(message);
                    }

                    // The error goes to the same ErrorLog table that CheckIfOrderBlocked queries
                    // at the start of each order.
                    this.LogToErrorLog(order.Id, order.Reference, ex.Message);
                }
            }
            Logging.GetInstance().LogInformation("No more orders to process, task done");
        }

        /// <summary>
        /// Increments the counter and reads the new value in one UPDATE with OUTPUT, so another
        /// caller cannot get between the increment and the read; UPDLOCK and ROWLOCK hold the row
        /// lock for the statement. A result of 0 or below, including a null scalar that
        /// Convert.ToInt32 turns into 0, throws instead of yielding an order number.
        /// </summary>
        private int ReserveOrderIdFromNumberSeries()
        {
            string query = """
                UPDATE [DatahubConfig].[Config].[ShoppingFeedNumberSeries] WITH (UPDLOCK, ROWLOCK)
                SET [LastUsedId] = [LastUsedId] + 1
                OUTPUT INSERTED.[LastUsedId];
                """;

            int reservedOrderId = Convert.ToInt32(dbfacade.ExecuteScalar(query), CultureInfo.InvariantCulture);
            if (reservedOrderId <= 0)
            {
                throw new InvalidOperationException("Could not reserve the next ShoppingFeed marketplace order number.");
            }

            return reservedOrderId;
        }

        /// <summary>
        /// Records the link between the marketplace order id and reference, its channel and the
        /// internal ERP number. Parameters are bound by name, so the order they are added in need
        /// not match the column list.
        /// </summary>
        private void LogToShoppingFeedStatusTracker(ShoppingFeedOrder order, BCCustomOrder bcOrder, string clientstate)
        {
            string query = @"INSERT INTO [ValsaTor].[shoppingfeed].[StatusTracker]
                                       ([OrderId]
                                       ,[Reference]
                                       ,[ChannelID]
                                       ,[InternalOrdernumber])
                                 VALUES
                                       (@marketplaceOrderId 
                                       ,@marketplaceOrdernumber
                                       ,@channelId
                                       ,@internalOrdernumber )";

            List<SqlParameter> parameters = new();

            parameters.Add(new SqlParameter("@marketplaceOrdernumber", bcOrder.externalDocumentNumber));
            parameters.Add(new SqlParameter("@marketplaceOrderId", order.Id));
            parameters.Add(new SqlParameter("@channelId", order.ChannelId));
            parameters.Add(new SqlParameter("@internalOrdernumber", bcOrder.number));

            dbfacade.ExecuteNonQuery(query, parameters);
        }

        /// <summary>
        /// Returns true when a copy with the same external document number and bill-to customer
        /// exists; rows with status DELETED do not count, so a deleted copy lets the order be
        /// imported again.
        /// </summary>
        private bool CheckIfAlreadySentToWebAPI(BCCustomOrder order)
        {
            string query = "SELECT id FROM orderheader_v2 WHERE customerordernumber = @customerordernumber AND billtocompany = @customernumber AND status != 'DELETED' LIMIT 1";

            List<NpgsqlParameter> parameters = new();
            parameters.Add(new NpgsqlParameter("@customerordernumber", order.externalDocumentNumber));
            parameters.Add(new NpgsqlParameter("@customernumber", order.billToCustomerNumber));

            var result = dbfacade.GetDataTableNpgSql(query, parameters);
            if (result.Rows.Count > 0)
            {
                // Order already exists
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the header first and reads back its generated id, then inserts one line row per
        /// sales line pointing to that id. Any failure is rethrown as a plain Exception carrying
        /// only the original message, which GetOrders then reports.
        /// </summary>
        private void SendCopyToWebAPI(BCCustomOrder order, int channelId)
        {
            try
            {
                string query = @"INSERT INTO orderheader_v2
                                (store,
                                 timestamp,
                                 customerordernumber,
                                 comment,
                                 shiptoname,
                                 shiptoaddress,
                                 shiptoaddress2,
                                 shiptopostcode,
                                 shiptocity,
                                 shiptocountry,
                                 shiptophone,
                                 shiptoemail,
                                 ordertype,
                                 billtocompany,
                                 status,
                                 ccordernumber )             
                                 VALUES
                                 (@marketplace,
                                 now(),
                                 @customerordernumber,
                                 @comment,
                                 @shiptoname,
                                 @shiptoaddress,
                                 @shiptoaddress2,
                                 @shiptozipcode,
                                 @shiptocity,
                                 @shiptocountry,
                                 @shiptomobile,
                                 @shiptoemail,
                                 @ordertype,
                                 @customernumber,
                                 @status,
                                 @ccordernumber ) returning id";

                List<NpgsqlParameter> parameters = new();
                parameters.Add(new NpgsqlParameter("@marketplace", ChannelNames.GetMapping(channelId.ToString())));
                parameters.Add(new NpgsqlParameter("@customerordernumber", order.externalDocumentNumber));
                parameters.Add(new NpgsqlParameter("@comment", order.orderRemark));
                parameters.Add(new NpgsqlParameter("@shiptoname", order.shipToName));
                parameters.Add(new NpgsqlParameter("@shiptoaddress", order.shipToAddressLine1));
                parameters.Add(new NpgsqlParameter("@shiptoaddress2", order.shipToAddressLine2));
                parameters.Add(new NpgsqlParameter("@shiptozipcode", order.shipToPostCode));
                parameters.Add(new NpgsqlParameter("@shiptocity", order.shipToCity));
                parameters.Add(new NpgsqlParameter("@shiptocountry", order.shipToCountry));
                parameters.Add(new NpgsqlParameter("@shiptomobile", order.shipToPhoneNo));
                parameters.Add(new NpgsqlParameter("@shiptoemail", order.shipToEmail));
                parameters.Add(new NpgsqlParameter("@ordertype", "Marketplace"));
                parameters.Add(new NpgsqlParameter("@customernumber", order.billToCustomerNumber));
                parameters.Add(new NpgsqlParameter("@status", "IN_BC"));
                // The order number with "-01" appended, e.g. X123 becomes X123-01.
                parameters.Add(new NpgsqlParameter("@ccordernumber", (order.number + "-01")));

                // The cast requires the returned id to be a 32-bit integer; any other type throws
                // and is rewrapped below.
                int returnedId = (int)dbfacade.ExecuteScalarNpgSql(query, parameters); ;

                query = @"INSERT INTO orderline_v2
                               (store,
                               customerordernumber,
                               itemnumber,
                               qty,
                               description,
                               orderheader_id ) 
                               VALUES 
                               ( @marketplace,
                               @customerordernumber,
                               @itemnumber,
                               @quantity,
                               @description,
                               @orderid )";

                foreach (Customsalesorderline orderline in order.customSalesOrderLines)
                {
                    parameters = new();
                    parameters.Add(new NpgsqlParameter("@marketplace", ChannelNames.GetMapping(channelId.ToString())));
                    parameters.Add(new NpgsqlParameter("@customerordernumber", order.externalDocumentNumber));
                    parameters.Add(new NpgsqlParameter("@itemnumber", orderline.lineObjectNumber));
                    parameters.Add(new NpgsqlParameter("@quantity", orderline.quantity));
                    // A null description is stored as an empty string.
                    parameters.Add(new NpgsqlParameter("@description", orderline.description ?? ""));
                    parameters.Add(new NpgsqlParameter("@orderid", returnedId));

                    dbfacade.ExecuteNonQueryNpgSql(query, parameters);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error during copying order to WebAPI: " + ex.Message);
            }
        }

        /// <summary>
        /// Only rows with IsBlocking = 1 block an order; TOP(1) returns at most one row, so several
        /// such rows give the same result as one.
        /// </summary>
        private bool CheckIfOrderBlocked(long orderId)
        {
            // check if orderId has any blocking logentry in DB
            string query = "SELECT TOP(1) [OrderID] FROM [ValsaTor].[shoppingfeed].[ErrorLog] WHERE [OrderId] = @orderId AND IsBlocking = 1";

            List<SqlParameter> parameters = new();
            parameters.Add(new SqlParameter("@orderId", orderId));

            var result = dbfacade.GetDataTable(query, parameters);
            if (result.Rows.Count > 0)
            {
                //order is blocked
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts one row per failure with ErrorSource fixed to Order and an empty internal order
        /// number, because the failing order may not have one yet.
        /// </summary>
        private void LogToErrorLog(long orderId, string reference, string errorMessage)
        {
            string query = @"INSERT INTO [ValsaTor].[shoppingfeed].[ErrorLog]
                           ([OrderID]
                           ,[Reference]
                           ,[InternalOrdernumber]
                           ,[ErrorSource]
                           ,[ErrorMessage])
                           VALUES
                           (@orderId
                           ,@reference
                           ,@internalOrdernumber
                           ,'Order'
                           ,@errorMessage )";

            List<SqlParameter> parameters = new();

            parameters.Add(new SqlParameter("@orderId", orderId));
            parameters.Add(new SqlParameter("@reference", reference));
            parameters.Add(new SqlParameter("@internalOrdernumber", ""));
            parameters.Add(new SqlParameter("@errorMessage", errorMessage));

            dbfacade.ExecuteNonQuery(query, parameters);
        }
    }
}
