/*
 * Reads web API order headers from orderheader_v2 in PostgreSQL and loads each header's lines from
 * orderline_v2. It maps the order once to a BC order and sends that same order to the prod and/or
 * preprod client state chosen by the header's store through the legacy dataset lookup. A failure
 * in loading, mapping or lookup is logged and the order skipped with its status untouched. An
 * order is marked IN_BC once at least one client state accepted it, and each send's outcome goes
 * to the message log and the order tracker.
 */
using ValsaTor.BC.Models.Requests;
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
    /// Imports the orders placed through the web API from the WebAPI order tables into BC, one
    /// order at a time, and marks each order sent as IN_BC.
    /// </summary>
    public class WebapiHandler : OrderHandler
    {
        private string Provider { get; set; }
        private string Environment { get; set; }

        public OrderBrokerConfig Config { get; set; }
        public MappingLists mappingLists { get; set; }
        private DBFacade dbFacade { get; set; }

        public WebapiHandler(OrderBrokerConfig config)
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
        /// Without a parameter every web API order not yet in BC is sent; with one, only the order
        /// with that customer order number, and the send is forced past the duplicate check.
        /// </summary>
        public void GetOrders(string parameter)
        {
            // Only WebAPI orders with no ccordernumber and a status other than IN_BC or DELETED
            // are read; null values count as empty strings.
            string query = "SELECT * FROM orderheader_v2 WHERE ordertype = 'WebAPI' AND COALESCE(ccordernumber, '') = '' AND COALESCE(status, '') NOT IN ('IN_BC', 'DELETED')";
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            if (!string.IsNullOrEmpty(parameter))
            {
                // With a parameter, the status and ccordernumber filters are dropped, so an order
                // already in BC or marked DELETED can be resent.
                query = "SELECT * FROM orderheader_v2 WHERE ordertype = 'WebAPI' AND customerordernumber = @customerordernumber";
                parameters.Add(new NpgsqlParameter("@customerordernumber", parameter));
            }

            DataTable orderHeaders = dbFacade.GetDataTableNpgSql(query, parameters);
            foreach (DataRow orderHeader in orderHeaders.Rows)
            {
                string orderNo = Convert.ToString(orderHeader["customerordernumber"]);
                // The billtocompany column serves as the customer number in the send key and in
                // both message log rows.
                string customerNo = Convert.ToString(orderHeader["billtocompany"]);
                string orderData = ConvertDatatableToJson(orderHeader);

                BCCustomOrder bcOrder = null;
                MigrationConfig migrationConfig = null;
                try
                {
                    List<NpgsqlParameter> lineParameters = new List<NpgsqlParameter>();
                    lineParameters.Add(new NpgsqlParameter("@orderheader_id", orderHeader["id"]));
                    // The lines are only needed by the mapper, so they stay local to this block.
                    DataTable orderLines = dbFacade.GetDataTableNpgSql("SELECT * FROM orderline_v2 WHERE orderheader_id = @orderheader_id", lineParameters);

                    bcOrder = new WebapiOrderMapper(orderHeader, orderLines, mappingLists).DoMapping(Config);
                    // The store column is resolved through the legacy dataset, not through the web
                    // shop ID lookup that the web shop handlers use.
                    migrationConfig = Config.GetCompanySpecificMigrationConfigFromLegacyDataset(Convert.ToString(orderHeader["store"]));
                }
                catch (Exception ex)
                {
                    Logging.GetInstance().LogError(ex.Message, orderNo);
                    dbFacade.InsertOrderBrokerMessage("Webapi-inbound-order", "WebApi", "OrderBroker-mapping engine", "OrderBroker", orderData, "", "Mapping errors", "ERROR", orderNo, customerNo, -1, ex.Message);
                    continue;
                }

                // Starts false and is ORed, so an order accepted by either client state is marked
                // IN_BC.
                bool sent = false;
                if (migrationConfig.InsertOrderInBcProd)
                {
                    // Force is true only for a single order asked for by number.
                    sent |= SendToClientState(bcOrder, migrationConfig.ProdClientState, orderNo, customerNo, orderData, !string.IsNullOrEmpty(parameter));
                }
                if (migrationConfig.InsertOrderInBcPreProd)
                {
                    sent |= SendToClientState(bcOrder, migrationConfig.PreprodClientState, orderNo, customerNo, orderData, !string.IsNullOrEmpty(parameter));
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
        /// Sends the order to one client state and logs the outcome; only 201 Created counts as
        /// sent.
        /// </summary>
        private bool SendToClientState(BCCustomOrder bcOrder, string clientState, string orderNo, string customerNo, string orderData, bool force)
        {
            RestfulResponse response = new RestfulResponse();
            try
            {
                // Key built as destination_clientstate_ordernumber_customernumber, the key the
                // message log stores.
                var orderprefixkey = Config.OrderDestination + "_" + clientState + "_" + orderNo + "_" + customerNo;

                response = SendOrderToERP(bcOrder, Config.OrderDestination, clientState, orderprefixkey, force);
                if (response.HttpStatusCode != HttpStatusCode.Created)
                {
                    // Any status other than 201 is thrown so the catch below logs it as not
                    // forwarded, with the response content.
                    throw new Exception(response.Content);
                }

                dbFacade.InsertOrderBrokerMessage("Webapi-inbound-order", "WebApi", "BC", clientState, orderData, "", "Read and forwarded", "OK", orderNo, customerNo, (int)response.HttpStatusCode, "");
                LogToOrderTracker(orderNo, clientState, "OK", bcOrder.externalDocumentNumber, bcOrder.customerNumber);
                return true;
            }
            catch (Exception ex)
            {
                // If the send itself threw, the logged status and content come from the empty
                // response created above.
                dbFacade.InsertOrderBrokerMessage("Webapi-inbound-order", "WebApi", "BC", clientState, orderData, "", "Read and not forwarded", "ERROR", orderNo, customerNo, (int)response.HttpStatusCode, response.Content);
                // bcOrder is always set here, since mapping finished before any send was tried.
                LogToOrderTracker(orderNo, clientState, "ERROR", bcOrder.externalDocumentNumber, bcOrder.customerNumber);
                return false;
            }
        }
    }
}
