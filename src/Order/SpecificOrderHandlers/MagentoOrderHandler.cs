/*
 * Reads web shop order headers from orderheader_v2 in PostgreSQL, loads each header's lines from
 * orderline_v2 and sends the order to the prod and/or preprod client state chosen by the header's
 * store. Unlike the other handlers, mapping runs inside SendToClientState, once per client state,
 * because the client state decides which mapper builds the BC order. A failed line or config
 * lookup is logged and the order skipped. An order is marked IN_BC once at least one client state
 * accepted it, and every send is logged to the message log and the order tracker.
 */
using ValsaTor.BC.Models.Requests;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Order.Mappers;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;

namespace ValsaTor.Order.SpecificOrderHandlers
{
    /// <summary>
    /// Imports the web shop orders from the WebAPI order tables into BC, one order at a time,
    /// and marks each order sent as IN_BC. Orders for the LA company go through the LA mapper.
    /// </summary>
    public class MagentoOrderHandler : OrderHandler
    {
        private string Provider { get; set; }
        private string Environment { get; set; }

        public OrderBrokerConfig Config { get; set; }
        public MappingLists mappingLists { get; set; }
        private DBFacade dbFacade { get; set; }

        public MagentoOrderHandler(OrderBrokerConfig config)
        {
            dbFacade = new DBFacade();

            Provider = config.ConfigName;
            Environment = config.Environment;
            Config = config;

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + Provider, "");

            ValueMappingFactory valueMappingFactory = ValueMappingFactory.GetInstance();
            mappingLists = valueMappingFactory.GetMappingLists();
        }

        /// <summary>
        /// Without a parameter every web shop order not yet in BC is sent; with one, only the order
        /// with that order number, and the send is forced past the duplicate check so an order
        /// deleted in BC can be sent again.
        /// </summary>
        public void GetOrders(string parameter)
        {
            // Only Magento orders with no ccordernumber (null or empty) and a status other than
            // IN_BC or DELETED are read; a null status counts as empty and is included.
            string query = "SELECT * FROM orderheader_v2 WHERE ordertype = 'Magento' AND COALESCE(ccordernumber, '') = '' AND COALESCE(status, '') NOT IN ('IN_BC', 'DELETED')";
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            if (!string.IsNullOrEmpty(parameter))
            {
                // The single-order query skips the status and ccordernumber filters, so an order
                // already marked IN_BC or DELETED can be sent again.
                query = "SELECT * FROM orderheader_v2 WHERE ordertype = 'Magento' AND customerordernumber = @customerordernumber";
                parameters.Add(new NpgsqlParameter("@customerordernumber", parameter));
            }

            DataTable orderHeaders = dbFacade.GetDataTableNpgSql(query, parameters);
            foreach (DataRow orderHeader in orderHeaders.Rows)
            {
                string orderNo = Convert.ToString(orderHeader["customerordernumber"]);
                string store = Convert.ToString(orderHeader["store"]);
                string orderData = ConvertDatatableToJson(orderHeader);

                DataTable orderLines = null;
                MigrationConfig migrationConfig = null;
                try
                {
                    List<NpgsqlParameter> lineParameters = new List<NpgsqlParameter>();
                    lineParameters.Add(new NpgsqlParameter("@orderheader_id", orderHeader["id"]));
                    // Lines are linked to their header by the header's id column.
                    orderLines = dbFacade.GetDataTableNpgSql("SELECT * FROM orderline_v2 WHERE orderheader_id = @orderheader_id", lineParameters);

                    // The store column picks the migration config; a failure here or in the line
                    // query skips the order without touching its status.
                    migrationConfig = Config.GetCompanySpecificMigrationConfigFromMagentoID(store);
                }
                catch (Exception ex)
                {
                    Logging.GetInstance().LogError(ex.Message, orderNo);
                    dbFacade.InsertOrderBrokerMessage("Magento-inbound-order", "Magento", "OrderBroker-mapping engine", "OrderBroker", orderData, "", "Mapping errors", "ERROR", orderNo, store, -1, ex.Message);
                    continue;
                }

                // Starts false and is ORed, so one accepted client state is enough for IN_BC.
                bool sent = false;
                if (migrationConfig.InsertOrderInBcProd)
                {
                    // The same header and lines are passed to each call, and each call maps them
                    // afresh.
                    sent |= SendToClientState(orderHeader, orderLines, migrationConfig.ProdClientState, migrationConfig.CompanyName, orderNo, store, orderData, !string.IsNullOrEmpty(parameter));
                }
                if (migrationConfig.InsertOrderInBcPreProd)
                {
                    sent |= SendToClientState(orderHeader, orderLines, migrationConfig.PreprodClientState, migrationConfig.CompanyName, orderNo, store, orderData, !string.IsNullOrEmpty(parameter));
                }

                if (sent)
                {
                    List<NpgsqlParameter> statusParameters = new List<NpgsqlParameter>();
                    statusParameters.Add(new NpgsqlParameter("@id", orderHeader["id"]));
                    dbFacade.ExecuteNonQueryNpgSql("UPDATE orderheader_v2 SET status = 'IN_BC' WHERE id = @id", statusParameters);
                }
            }
        }

        /// <summary>
        /// Maps the order for one client state, sends it and logs the outcome; only 201 Created
        /// counts as sent.
        /// </summary>
        private bool SendToClientState(DataRow orderHeader, DataTable orderLines, string clientState, string companyName, string orderNo, string store, string orderData, bool force)
        {
            // Segment and debtor number are read before the try so both the success and the error
            // log rows carry them.
            string segment = Convert.ToString(orderHeader["customersegment"]);
            string debtorNo = Convert.ToString(orderHeader["billtodebitorno"]);
            RestfulResponse response = new RestfulResponse();
            try
            {
                BCCustomOrder bcOrder;
                // Both the current LA client state and its _test variant use the LA mapper; every
                // other client state uses the general web shop mapper.
                if (clientState == StaticVariables.CurrentLASalesClientState || clientState == StaticVariables.CurrentLASalesClientState_test)
                {
                    bcOrder = new LAMagentoOrderMapper(orderHeader, orderLines, mappingLists).DoMapping(Config, false);
                }
                else
                {
                    bcOrder = new MagentoOrderMapper(orderHeader, orderLines, mappingLists).DoMapping(Config, false);
                }

                // Key built as destination_clientstate_ordernumber_store, the key the message log
                // stores.
                var orderprefixkey = Config.OrderDestination + "_" + clientState + "_" + orderNo + "_" + store;

                response = SendOrderToERP(bcOrder, Config.OrderDestination, clientState, orderprefixkey, force);
                if (response.HttpStatusCode != HttpStatusCode.Created)
                {
                    // Any status other than 201 becomes an exception whose message is the response
                    // content, which the catch logs as ex.Message.
                    throw new Exception(response.Content);
                }

                dbFacade.InsertOrderBrokerMessage("Magento-inbound-order", "Magento", "BC", clientState, orderData, "", "Read and forwarded", "OK", orderNo, store, (int)response.HttpStatusCode, "", companyName, "", "", segment, debtorNo, bcOrder.orderRemark);
                LogToOrderTracker(orderNo, clientState, "OK", bcOrder.externalDocumentNumber, bcOrder.customerNumber);
                return true;
            }
            catch (Exception ex)
            {
                // Mapping errors also land here, so they are logged as Read and not forwarded with
                // the exception message, not as mapping errors.
                dbFacade.InsertOrderBrokerMessage("Magento-inbound-order", "Magento", "BC", clientState, orderData, "", "Read and not forwarded", "ERROR", orderNo, store, (int)response.HttpStatusCode, ex.Message, companyName, "", "", segment, debtorNo);
                // The order number and debtor number are used in place of the BC order's fields,
                // since bcOrder is out of scope here and may never have been built.
                LogToOrderTracker(orderNo, clientState, "ERROR", orderNo, debtorNo);
                return false;
            }
        }
    }
}
