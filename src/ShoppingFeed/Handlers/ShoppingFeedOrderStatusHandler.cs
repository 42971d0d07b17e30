using ValsaTor.Helpers;
using ValsaTor.Order;
using ValsaTor.ShoppingFeed;
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using System.Net.Mail;
using System.Data.SqlClient;

namespace ValsaTor.ShoppingFeed.Handlers
{
    /// <summary>
    /// Runs two independent passes over the StatusTracker rows that still await shipment advice:
    /// one sends tracking details, the other reads the marketplace status. Both skip orders that
    /// have a blocking ErrorLog entry.
    /// </summary>
    public class ShoppingFeedOrderStatusHandler
    {
        // Mapping list
        private MappingList TrackingUrls { get; set; }
        // Wrapper
        private ShoppingFeedRequestWrapper RequestWrapper { get; set; }
        private DBFacade dbFacade { get; set; }
        private MailSender MailSender { get; set; }
        private string FromAddress { get; set; }
        private string[] Receipients { get; set; }

        public ShoppingFeedOrderStatusHandler()
        {
            // The tracking URL mapping is keyed by the marketplace channel id. Its value is used
            // as a prefix to which the parcel id is appended.
            var mappings = ValueMappingFactory.GetInstance().GetMappingLists();
            this.TrackingUrls = mappings.GetMappingList("ShoppingFeedChannelTrackingUrl");
            this.RequestWrapper = new ShoppingFeedRequestWrapper();
            this.dbFacade = new DBFacade(false);
            this.MailSender = new MailSender();
            this.FromAddress = "noreply.shoppingfeed@webshop.example"; //NOTE: This needs to be from a domain configured with dkim and spf or emails will get flagged as fishy by recieving receiver, and not reaching inbox
            this.Receipients = new string[] { "it@webshop.example", "ecom-user@webshop.example" };
        }

        /// <summary>
        /// Goes through all unadvised orders in the database and looks up whether they have been shipped.
        /// If an order is shipped, the shipment is advised through the Shoppingfeed API and the database is updated to reflect it.
        /// </summary>
        public void AdviseShipments()
        {
            // Only rows that are not yet advised and not deleted are selected. Once
            // ShipmentAdvised is set to 1, later runs no longer see the row.
            var selectQuery = "SELECT [OrderID], [ChannelId], [InternalOrdernumber] FROM [ValsaTor].[shoppingfeed].[StatusTracker] WHERE ShipmentAdvised = 0 AND IsDeleted = 0";
            var unadvisedOrders = dbFacade.GetDataTable(selectQuery);

            foreach (System.Data.DataRow unadvisedOrder in unadvisedOrders.Rows)
            {
                // OrderID is the marketplace's order id. It is used both for the API call and as
                // the key in StatusTracker and ErrorLog.
                var orderId = Convert.ToInt64(unadvisedOrder["OrderID"]);

                //Check if order is blocked in ErrorLog
                if (CheckIfOrderBlocked(orderId))
                {
                    Logging.GetInstance().LogError($"Shipment could not be advised, order is blocked, Ordernumber: {unadvisedOrder["InternalOrdernumber"]} OrderID: {orderId}");
                    continue;
                }

                Logging.GetInstance().LogInformation($"Handling order: {unadvisedOrder["InternalOrdernumber"]} / ID: {orderId}");

                //Get tracking code from Postgres DB by InternalOrdernumber
                //Find tracking number in postgres
                var postgresQuery = @"SELECT ol.parcelid, ol.magentoorderline FROM orderheader_v2 oh 
                                JOIN orderline_v2 ol ON ol.orderheader_id = oh.id WHERE oh.ccordernumber LIKE @ordernumber AND status = 'SHIPPED' LIMIT 1";

                // The trailing % makes this a prefix match, so "1234" also matches "1234-2". Any
                // order number that starts with the internal number counts.
                var postgresParams = new List<NpgsqlParameter>
                {
                    new NpgsqlParameter("@ordernumber", $"{unadvisedOrder["InternalOrdernumber"]}%")
                };

                // LIMIT 1 means only the first shipped order line is used. Its parcel id stands
                // for the whole order.
                var results = dbFacade.GetDataTableNpgSql(postgresQuery, postgresParams);

                if (results.Rows.Count > 0)
                {
                    // The tracking link is the channel's URL prefix followed by this id, e.g.
                    // prefix ".../track?no=" and parcel "998877" give ".../track?no=998877". The
                    // carrier name is always sent as "Chronopost".
                    var parcelId = results.Rows[0]["parcelid"].ToString();

                    //advise shipment
                    try
                    {
                        //Advise the carrier
                        RequestWrapper.ShipOrder(Convert.ToInt64(unadvisedOrder["OrderID"]), "Chronopost", TrackingUrls.GetMapping(unadvisedOrder["ChannelId"].ToString(), "", false) + parcelId, parcelId);

                        //update tracking database, if successfull
                        var dbUpdQuery = "UPDATE [ValsaTor].[shoppingfeed].[StatusTracker] SET [ShipmentAdvised] = 1, [ShipmentAdvisedTimestamp] = GETDATE() WHERE [OrderID] = @orderId";
                        // This update only runs after ShipOrder has returned without throwing, so
                        // a failed API call leaves ShipmentAdvised at 0 and the order is tried
                        // again on the next run.
                        var dbUpdParams = new List<SqlParameter>
                        {
                            new SqlParameter("@orderId", orderId)
                        };
                        dbFacade.ExecuteNonQuery(dbUpdQuery, dbUpdParams);
                    }
                    catch (Exception exc)
                    {
                        //Handle the fact that a shipping order cannot be updated
                        Logging.GetInstance().LogInformation($"Shipment could not be advised, ordernumber: {unadvisedOrder["InternalOrdernumber"]} error: {exc.Message}");

                        // The subject and body are built once and reused for every recipient.
                        var subject = "ShoppingFeed - Could not advise shipment - Unknown error";
                        var body = $"<html><body><p>This order ( {unadvisedOrder["InternalOrdernumber"]} ) did not get its shipment advised, due to an unknown error.</p>" +
                                   $"<p>Order is now blocked, investigation is required.<p><p>Error:</p><p>{exc.Message}</p></body></html>";

                        // One separate message goes to each recipient. An exception thrown while
                        // sending is not caught here and ends the whole run.
                        foreach (string email in Receipients)
                        {
                            MailMessage msg = new MailMessage(FromAddress, email, subject, body);
                            MailSender.SendMail(msg);
                        }
                    }
                }
                else
                {
                    Logging.GetInstance().LogInformation("Order not shipped yet, skipping");
                }

                //update timestamp for query
                Logging.GetInstance().LogInformation("Updating LastCheckTimestamp on order");
                // This runs whether the order was advised, not shipped yet, or failed. Blocked
                // orders leave the loop earlier and never reach it.
                UpdateLastCheckTimestamp(orderId);

                Logging.GetInstance().LogInformation("===================================");
            }

            Logging.GetInstance().LogInformation("No more orders to advise shipments for, task done");
        }

        /// <summary>
        /// Goes through all unadvised orders in the database and checks their current status through the Shoppingfeed API.
        /// Refunded and canceled orders are logged.
        /// </summary>
        public void CheckForCanceledOrders()
        {
            // This uses the same selection as AdviseShipments, so only orders not yet advised and
            // not deleted are checked.
            var selectQuery = "SELECT [OrderID], [ChannelId], [InternalOrdernumber] FROM [ValsaTor].[shoppingfeed].[StatusTracker] WHERE ShipmentAdvised = 0 AND IsDeleted = 0";
            var unadvisedOrders = dbFacade.GetDataTable(selectQuery);

            foreach (System.Data.DataRow unadvisedOrder in unadvisedOrders.Rows)
            {
                var orderId = Convert.ToInt64(unadvisedOrder["OrderID"]);
                var internalOrderNumber = unadvisedOrder["InternalOrdernumber"].ToString();

                Logging.GetInstance().LogInformation($"Handling order: {internalOrderNumber} / ID: {orderId}");

                //Handling for blocked orders
                if (CheckIfOrderBlocked(orderId))
                {
                    Logging.GetInstance().LogError($"Status check could not be done, order is blocked, Ordernumber: {internalOrderNumber} OrderID: {orderId}");
                    continue;
                }

                // Check status of the order
                var shoppingFeedOrder = RequestWrapper.GetSpecificOrder(orderId);
                // The match is exact and case-sensitive. Any other status, including null, falls
                // to the default branch.
                switch (shoppingFeedOrder.Status)
                {
                    case "refunded":
                        // Only a log line is written here. Neither StatusTracker nor ErrorLog is
                        // changed in this branch.
                        Logging.GetInstance().LogInformation($"Order has been refunded, marking order as deleted");
                        break;

                    case "canceled":
                        Logging.GetInstance().LogInformation($"Order has been canceled, marking order as deleted");
                        break;

                    default:
                        Logging.GetInstance().LogInformation("Order still active, skipping");
                        break;
                }

                Logging.GetInstance().LogInformation("===================================");
            }

            Logging.GetInstance().LogInformation("No more orders to check, task done");
        }

        /// <summary>
        /// Checks if order is blocked in ErrorLog
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        private Boolean CheckIfOrderBlocked(Int64 orderId)
        {
            // Only ErrorLog rows with IsBlocking = 1 count. Non-blocking entries for the same
            // order are ignored.
            var checkQry = "SELECT TOP(1) [OrderID] FROM [ValsaTor].[shoppingfeed].[ErrorLog] WHERE [OrderId] = @orderId AND IsBlocking = 1";
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@orderId", orderId)
            };

            //check if the orderid exists in the blocking
            if (dbFacade.GetDataTable(checkQry, parameters).Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts the input in the ErorrLog
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="reference"></param>
        /// <param name="internalOrderNumber"></param>
        /// <param name="errorMessage"></param>
        private void LogToErrorLog(Int64 orderId, String reference, String internalOrderNumber, String errorMessage)
        {
            // ErrorSource is always written as 'Shipment'. IsBlocking is not set by this insert.
            var insertQry = @"INSERT INTO [ValsaTor].[shoppingfeed].[ErrorLog]
                           ([OrderID]
                           ,[Reference]
                           ,[InternalOrdernumber]
                           ,[ErrorSource]
                           ,[ErrorMessage])
                           VALUES
                           (@orderId
                           ,@reference
                           ,@internalOrdernumber
                           ,'Shipment'
                           ,@errorMessage )";

            // The internal order number and message are passed as parameters, so their text never
            // becomes part of the SQL.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@orderId", orderId),
                new SqlParameter("@reference", reference),
                new SqlParameter("@internalOrdernumber", internalOrderNumber),
                new SqlParameter("@errorMessage", errorMessage)
            };

            dbFacade.ExecuteNonQuery(insertQry, parameters);
        }

        /// <summary>
        /// Updates the LastCheckTimestamp in the StatusTracker, based on the OrderId
        /// </summary>
        /// <param name="orderId"></param>
        private void UpdateLastCheckTimestamp(Int64 orderId)
        {
            // GETDATE() uses the database server's local clock, not the clock of the machine
            // running this job.
            var updateQry = "UPDATE [ValsaTor].[shoppingfeed].[StatusTracker] SET [LastCheckTimestamp] = GETDATE() WHERE [OrderID] = @orderId";
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@orderId", orderId)
            };

            dbFacade.ExecuteNonQuery(updateQry, parameters);
        }
    }
}
