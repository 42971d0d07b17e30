/*
 * Reads customer rows from the customer_v2 table in PostgreSQL, maps each to a BC request and
 * sends it to the prod and/or preprod client state chosen by the customer's website. Each row is
 * handled on its own. A mapping or lookup failure is logged and the row skipped, and a row is
 * marked IN_BC once at least one send succeeded. Rows that are not marked come back on the next
 * run without a parameter.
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
    /// Sends the web shop's new customers to BC as header-only "New Cust" requests and marks each
    /// customer sent as IN_BC.
    /// </summary>
    public class MagentoCustomerHandler : OrderHandler
    {
        private string Provider { get; set; }
        private string Environment { get; set; }

        public OrderBrokerConfig Config { get; set; }
        private DBFacade dbFacade { get; set; }

        public MagentoCustomerHandler(OrderBrokerConfig config)
        {
            dbFacade = new DBFacade();

            Provider = config.ConfigName;
            Environment = config.Environment;
            Config = config;

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + Provider, "");
        }

        /// <summary>
        /// Without a parameter every customer not yet in BC is sent; with one, only the customer
        /// with that id, forced past the duplicate check.
        /// </summary>
        public void GetOrders(string parameter)
        {
            // COALESCE turns a null status into an empty string, so customers never sent are
            // selected too; only IN_BC rows are left out.
            string query = "SELECT * FROM customer_v2 WHERE COALESCE(status, '') <> 'IN_BC'";
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            if (!string.IsNullOrEmpty(parameter))
            {
                // Comparing the id as text lets the string parameter match without a conversion.
                // Status is not checked, so a customer already in BC can be sent again.
                query = "SELECT * FROM customer_v2 WHERE CAST(id AS text) = @id";
                parameters.Add(new NpgsqlParameter("@id", parameter));
            }

            DataTable customers = dbFacade.GetDataTableNpgSql(query, parameters);
            foreach (DataRow customer in customers.Rows)
            {
                string customerId = Convert.ToString(customer["id"]);
                string email = Convert.ToString(customer["email"]);
                // The whole row as JSON is what the message log stores as the inbound data.
                string customerData = ConvertDatatableToJson(customer);

                BCCustomOrder bcOrder = null;
                MigrationConfig migrationConfig = null;
                try
                {
                    bcOrder = new MagentoCustomerMapper(customer).DoMapping(Config);
                    // The website column picks the migration config, which decides whether prod,
                    // preprod or both receive the customer.
                    migrationConfig = Config.GetCompanySpecificMigrationConfigFromMagentoID(Convert.ToString(customer["website"]));
                }
                catch (Exception ex)
                {
                    Logging.GetInstance().LogError(ex.Message, customerId);
                    dbFacade.InsertOrderBrokerMessage("Magento-inbound-customer", "Magento", "OrderBroker-mapping engine", "OrderBroker", customerData, "", "Mapping errors", "ERROR", customerId, email, -1, ex.Message);
                    continue;
                }

                // Starts false and is ORed, so one accepted send is enough to mark the customer
                // IN_BC even if the other client state rejected it.
                bool sent = false;
                if (migrationConfig.InsertOrderInBcProd)
                {
                    // Force is true only when a single customer was asked for by id.
                    sent |= SendToClientState(bcOrder, migrationConfig.ProdClientState, customerId, email, customerData, !string.IsNullOrEmpty(parameter));
                }
                if (migrationConfig.InsertOrderInBcPreProd)
                {
                    sent |= SendToClientState(bcOrder, migrationConfig.PreprodClientState, customerId, email, customerData, !string.IsNullOrEmpty(parameter));
                }

                if (sent)
                {
                    List<NpgsqlParameter> statusParameters = new List<NpgsqlParameter>();
                    statusParameters.Add(new NpgsqlParameter("@id", customer["id"]));
                    // Only this row's id is updated; rows that failed every send keep their
                    // status.
                    dbFacade.ExecuteNonQueryNpgSql("UPDATE customer_v2 SET status = 'IN_BC' WHERE id = @id", statusParameters);
                }
            }
        }

        /// <summary>
        /// Sends the request without the order line check, since a new-customer request has no
        /// lines; only 201 Created counts as sent.
        /// </summary>
        private bool SendToClientState(BCCustomOrder bcOrder, string clientState, string customerId, string email, string customerData, bool force)
        {
            RestfulResponse response = new RestfulResponse();
            try
            {
                // For destination A, client state B, customer 7 and email e, the key is A_B_7_e.
                var orderprefixkey = Config.OrderDestination + "_" + clientState + "_" + customerId + "_" + email;

                response = SendOrderToERP(bcOrder, Config.OrderDestination, clientState, orderprefixkey, force, false, false);
                if (response.HttpStatusCode != HttpStatusCode.Created)
                {
                    throw new Exception(response.Content);
                }

                dbFacade.InsertOrderBrokerMessage("Magento-inbound-customer", "Magento", "BC", clientState, customerData, "", "Read and forwarded", "OK", customerId, email, (int)response.HttpStatusCode, "");
                return true;
            }
            catch (Exception ex)
            {
                dbFacade.InsertOrderBrokerMessage("Magento-inbound-customer", "Magento", "BC", clientState, customerData, "", "Read and not forwarded", "ERROR", customerId, email, (int)response.HttpStatusCode, response.Content);
                return false;
            }
        }
    }
}
