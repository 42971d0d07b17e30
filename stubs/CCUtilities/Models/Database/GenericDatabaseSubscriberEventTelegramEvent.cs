// Stand-in for CCUtilities.Models.Database.GenericDatabaseSubscriberEventTelegramEvent (company
// helper library): the event data telling subscribers that an entity of a system changed in the
// database.
namespace CCUtilities.Models.Database
{
    public class GenericDatabaseSubscriberEventTelegramEvent
    {
        public GenericDatabaseSubscriberEventTelegramEvent(int id, string system, string entityKey, string entityType)
        {
            ID = id;
            System = system;
            EntityKey = entityKey;
            EntityType = entityType;
        }

        public int ID { get; set; }

        public string System { get; set; }

        public string EntityKey { get; set; }

        public string EntityType { get; set; }
    }
}
