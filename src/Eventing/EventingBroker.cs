/*
 * Publishes events to RabbitMQ over one connection that is opened when the broker is constructed.
 * TriggerDatabaseEvents drains a per-environment transaction table: it reads every row, publishes
 * each row as a telegram on that row's exchange and routing key, and then deletes the row.
 * TriggerEvent publishes a single payload supplied by the caller and reports the outcome as a bool
 * instead of throwing. The environment string is the shared state: it selects the SQL schema and,
 * when it is "Development", adds a prefix to exchange names.
 */
using ValsaTor.Eventing.Models;
using CCUtilities.Eventing;
using CCUtilities.Helpers;
using CCUtilities.Models.Database;
using CCUtilities.Models.Eventing;
using RabbitMQ.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using VaultConnector;

namespace ValsaTor.Eventing
{
    public class EventingBroker
    {
        /// <summary>
        /// Serves as the SQL schema name of the transaction table and, when it equals
        /// "Development", as the exchange prefix.
        /// </summary>
        private string _environment;
        private EventPublisher _eventPublisher;
        public EventingBroker(string environment)
        {
            _environment = environment;
            // Constructing the broker already contacts RabbitMQ, so the constructor throws if the
            // connection cannot be made.
            _eventPublisher = CreateEventPublisher();
        }

        private EventPublisher CreateEventPublisher()
        {
            // Credentials come from SecretsConnector, and int.Parse throws FormatException if the
            // stored port is not an integer. ClientProvidedName labels the connection with the
            // plain assembly name.
            IConnection rmqConnection = new ConnectionFactory
            {
                HostName = SecretsConnector.GetSecretValue("RMQ-HQ-HostName"),
                UserName = SecretsConnector.GetSecretValue("RMQ-HQ-Username"),
                Password = SecretsConnector.GetSecretValue("RMQ-HQ-Password"),
                Port = int.Parse(SecretsConnector.GetSecretValue("RMQ-HQ-Port")),
                VirtualHost = SecretsConnector.GetSecretValue("RMQ-HQ-VirtualHost"),
                ClientProvidedName = Assembly.GetExecutingAssembly().GetName().Name
            }.CreateConnectionAsync().GetAwaiter().GetResult();

            return new EventPublisher(rmqConnection);
        }

        public void TriggerDatabaseEvents()
        {
            var databaseEvents = this.GetDatabaseEvents();
            if (databaseEvents.Count > 0)
            {
                this.HandleDatabaseEvents(databaseEvents);
            }
        }

        /// <summary>
        /// The route is built outside the try, so only a publish failure becomes false. The caught
        /// exception is dropped, so callers learn only that publishing failed, not why.
        /// </summary>
        public bool TriggerEvent<T>(T eventData, string exchange, string routingKey)
        {
            TopicRoute outboundRoute = GetOutboundRoute(exchange, routingKey);
            TopicTelegramEvent<T> telegram = new TopicTelegramEvent<T>
            {
                OutboundRoute = outboundRoute,
                ContentType = WolverineRabbitMqEventingBroker.ContentType,
                Data = eventData
            };
            try
            {
                this._eventPublisher.PublishAsync<TopicTelegramEvent<T>, T>(telegram).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        private List<EventingDatabaseEntry> GetDatabaseEvents()
        {
            // Doubling every ] keeps the environment name inside one bracketed identifier: an
            // environment of Dev]X becomes [Dev]]X].
            string schema = (_environment ?? string.Empty).Replace("]", "]]");
            // The query has no ORDER BY, so rows are published in whatever order SQL Server
            // returns them.
            DataTable databaseEvents = SqlHelper.GetDataTableMsSql(@$"SELECT [ID]
                                  ,[System]
                                  ,[EntityKey]
                                  ,[EntityType]
                                  ,[Exchange]
                                  ,[RoutingKey]
                                  ,[Timestamp]
                            FROM [DatahubSubscriber].[{schema}].[TransactionTable]",
                                                                 ConnectionManager.GetDatahubConnection());
            if (databaseEvents.Rows.Count > 0)
            {
                List<EventingDatabaseEntry> entries = new List<EventingDatabaseEntry>();
                foreach (DataRow row in databaseEvents.Rows)
                {
                    // Field<int> and Field<DateTime> throw if ID or Timestamp is NULL, which
                    // aborts the whole read before anything is published.
                    EventingDatabaseEntry entry = new EventingDatabaseEntry(
                        row.Field<int>("ID"),
                        row.Field<string>("System"),
                        row.Field<string>("EntityKey"),
                        row.Field<string>("EntityType"),
                        row.Field<string>("Exchange"),
                        row.Field<string>("RoutingKey"),
                        row.Field<DateTime>("Timestamp"));
                    entries.Add(entry);
                }
                return entries;
            }
            return new List<EventingDatabaseEntry>();
        }

        private void HandleDatabaseEvents(List<EventingDatabaseEntry> entries)
        {
            // Entries are handled one at a time: publish first, then delete the row. If publishing
            // throws, the row stays and the loop stops, so that entry and all later ones are read
            // again on the next call. If the delete then finds no row, an exception stops the loop
            // even though the event has already gone out.
            foreach (EventingDatabaseEntry entry in entries)
            {
                // Only ID, System, EntityKey and EntityType travel in the payload; Exchange and
                // RoutingKey only decide the route.
                GenericDatabaseSubscriberEventTelegramEvent eventTelegram = new GenericDatabaseSubscriberEventTelegramEvent(entry.ID, entry.System, entry.EntityKey, entry.EntityType);
                TopicRoute outboundRoute = GetOutboundRoute(entry.Exchange, entry.RoutingKey);
                TopicTelegramEvent<GenericDatabaseSubscriberEventTelegramEvent> telegram = new TopicTelegramEvent<GenericDatabaseSubscriberEventTelegramEvent>
                {
                    OutboundRoute = outboundRoute,
                    ContentType = WolverineRabbitMqEventingBroker.ContentType,
                    Data = eventTelegram
                };
                _eventPublisher.PublishAsync<TopicTelegramEvent<GenericDatabaseSubscriberEventTelegramEvent>, GenericDatabaseSubscriberEventTelegramEvent>(telegram).GetAwaiter().GetResult();
                this.DeleteDatabaseEvent(entry.ID);
            }
        }

        /// <summary>
        /// Builds a durable outbound route. Only the exact value "Development" adds a prefix:
        /// "Development" with exchange "orders" gives "development_orders". Values such as
        /// "development" or "Production" leave the name unchanged.
        /// </summary>
        private TopicRoute GetOutboundRoute(string exchange, string routingKey)
        {
            string extendedName = "";
            if (_environment == "Development")
            {
                extendedName = _environment.ToLower() + "_";
            }
            return new TopicRoute
            {
                Exchange = extendedName + exchange,
                RoutingKey = routingKey,
                Direction = RouteDirection.Outbound,
                Durable = true
            };
        }

        private void DeleteDatabaseEvent(int id)
        {
            string schema = (_environment ?? string.Empty).Replace("]", "]]");
            string deleteString = $@"DELETE FROM [DatahubSubscriber].[{schema}].[TransactionTable]
                            WHERE ID = @id";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@id", id));
            // The ID is bound as a parameter, so only the published row is targeted. Zero affected
            // rows means no row with that ID remained, and this is raised as a fatal error.
            int affectedRows = SqlHelper.ExecuteNonQueryMsSql(deleteString, ConnectionManager.GetDatahubConnection(), parameters);
            if (affectedRows == 0)
            {
                throw new Exception("Event could not be deleted, but was spawned, fatal error.");
            }
        }
    }
}
