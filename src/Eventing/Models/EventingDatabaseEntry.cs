/*
 * Holds one row of the transaction table as EventingBroker reads it. ID names the row to delete
 * after publishing, Exchange and RoutingKey form the outbound route, and System, EntityKey and
 * EntityType become the published payload. The constructor parameters follow the query's column
 * order.
 */
using System;

namespace ValsaTor.Eventing.Models
{
    public class EventingDatabaseEntry
    {
        public EventingDatabaseEntry(int id, string system, string entityKey, string entityType, string exchange, string routingKey, DateTime timestamp)
        {
            ID = id;
            System = system;
            EntityKey = entityKey;
            EntityType = entityType;
            Exchange = exchange;
            RoutingKey = routingKey;
            Timestamp = timestamp;
        }

        public int ID { get; set; }
        public string System { get; set; }
        public string EntityKey { get; set; }
        public string EntityType { get; set; }
        public string Exchange { get; set; }
        public string RoutingKey { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
