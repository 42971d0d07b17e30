// Stand-in for the inRiver Remoting client (PIM remoting SDK). Its server can't be had here, so the
// remote manager keeps the PIM model and data in memory, one store per server URL for the life of
// the process: entities with their fields, links between them, link and entity types, and CVL
// lists with their values. Only the members that ValsaTor calls.
using System.Globalization;
using inRiver.Remoting.Extension;
using inRiver.Remoting.Log;
using inRiver.Remoting.Objects;

namespace inRiver.Remoting
{
    public class RemoteManager
    {
        private static readonly Dictionary<string, RemoteManager> Instances = new();

        public RemoteManager(string url)
        {
            DataService = new DataService();
            ModelService = new ModelService();
        }

        /// <summary>The manager of the server at the URL; every call with the same URL shares its store.</summary>
        public static RemoteManager CreateInstance(string url, string apiKey)
        {
            lock (Instances)
            {
                // The API key is ignored and no server is contacted, so any key gets a manager;
                // the real client uses the key to authenticate against the server at the URL.
                if (!Instances.TryGetValue(url ?? "", out RemoteManager manager))
                {
                    manager = new RemoteManager(url);
                    Instances.Add(url ?? "", manager);
                }

                return manager;
            }
        }

        public DataService DataService { get; }

        public ModelService ModelService { get; }
    }

    public class DataService
    {
        private readonly List<Entity> entities = new();
        private readonly List<Link> links = new();
        private int nextEntityId = 1;
        private int nextLinkId = 1;

        public Entity GetEntityByUniqueValue(string fieldTypeId, string value, LoadLevel level)
        {
            lock (entities)
            {
                return entities.FirstOrDefault(e => e.Fields.Any(f => f.FieldTypeId == fieldTypeId && Convert.ToString(f.Data) == value));
            }
        }

        public Entity GetEntity(int id, LoadLevel level)
        {
            lock (entities)
            {
                // The load level is ignored, and the stored entity comes back with all its fields
                // and links. The real service loads only what the level asks for, so a Shallow
                // load there carries no field values.
                return entities.FirstOrDefault(e => e.Id == id);
            }
        }

        public Entity AddEntity(Entity entity)
        {
            lock (entities)
            {
                entity.Id = nextEntityId++;
                entities.Add(entity);
                return entity;
            }
        }

        public bool LinkAlreadyExists(int sourceId, int targetId, int? linkEntityId, string linkTypeId)
        {
            lock (entities)
            {
                return links.Any(l => l.Source.Id == sourceId && l.Target.Id == targetId && l.LinkType.Id == linkTypeId);
            }
        }

        /// <summary>Stores the link and adds it to the links of its source and its target.</summary>
        public Link AddLinkLast(Link link)
        {
            lock (entities)
            {
                link.Id = nextLinkId++;
                links.Add(link);
                link.Source.Links.Add(link);
                if (link.Target != link.Source)
                {
                    link.Target.Links.Add(link);
                }

                return link;
            }
        }

        public void DeleteLink(int linkId)
        {
            lock (entities)
            {
                Link link = links.FirstOrDefault(l => l.Id == linkId);
                if (link == null)
                {
                    return;
                }

                links.Remove(link);
                link.Source.Links.Remove(link);
                link.Target.Links.Remove(link);
            }
        }

        /// <summary>Writes each field's value onto the stored entity that owns it.</summary>
        public void UpdateFieldsForEntity(List<Field> fields)
        {
            lock (entities)
            {
                foreach (Field field in fields)
                {
                    Entity entity = entities.FirstOrDefault(e => e.Id == field.EntityId);
                    if (entity == null)
                    {
                        throw new ArgumentException($"Entity {field.EntityId} does not exist");
                    }

                    entity.GetField(field.FieldTypeId).Data = field.Data;
                }
            }
        }
    }

    public class ModelService
    {
        private readonly Dictionary<string, List<CVLValue>> cvlValues = new();
        private int nextCvlValueId = 1;

        public LinkType GetLinkType(string id)
        {
            // Any id, even one never defined, gives a new type with nothing but that id. The real
            // model service looks the id up in the server's model and returns its stored
            // definition, and GetEntityType and GetCVL below behave the same way here.
            return new LinkType { Id = id };
        }

        public EntityType GetEntityType(string id)
        {
            return new EntityType { Id = id };
        }

        public CVL GetCVL(string id)
        {
            return new CVL { Id = id };
        }

        public CVLValue GetCVLValueByKey(string key, string cvlId)
        {
            lock (cvlValues)
            {
                return Values(cvlId).FirstOrDefault(v => v.Key == key);
            }
        }

        /// <summary>A copy of the CVL's values; adding to it changes nothing on the server.</summary>
        public List<CVLValue> GetCVLValuesForCVL(string cvlId, bool loadLocaleStrings)
        {
            lock (cvlValues)
            {
                return Values(cvlId).ToList();
            }
        }

        public CVLValue AddCVLValue(CVLValue value)
        {
            lock (cvlValues)
            {
                value.Id = nextCvlValueId++;
                Values(value.CVLId).Add(value);
                return value;
            }
        }

        private List<CVLValue> Values(string cvlId)
        {
            if (!cvlValues.TryGetValue(cvlId, out List<CVLValue> values))
            {
                values = new List<CVLValue>();
                cvlValues.Add(cvlId, values);
            }

            return values;
        }
    }
}

namespace inRiver.Remoting.Extension
{
    public class inRiverContext
    {
        public inRiverContext(RemoteManager manager, IExtensionLog log)
        {
            ExtensionManager = manager;
            Log = log;
        }

        public RemoteManager ExtensionManager { get; }

        public IExtensionLog Log { get; }
    }

    public interface IExtensionLog
    {
        void Log(LogLevel level, string message);

        void Log(LogLevel level, string message, Exception ex);
    }
}

namespace inRiver.Remoting.Log
{
    public enum LogLevel
    {
        Verbose,
        Information,
        Warning,
        Error,
    }
}

namespace inRiver.Remoting.Security
{
    public class AuthenticationTicket
    {
    }
}

namespace inRiver.Remoting.Objects
{
    public enum LoadLevel
    {
        Shallow,
        ShallowWithLinks,
        DataOnly,
        FieldValuesOnly,
        DataAndFieldValues,
        DataAndLinks,
    }

    public class Entity
    {
        public int Id { get; set; }

        public EntityType EntityType { get; set; }

        public List<Field> Fields { get; } = new();

        /// <summary>Outbound and inbound links.</summary>
        public List<Link> Links { get; } = new();

        public List<Link> InboundLinks => Links.Where(l => l.Target == this).ToList();

        /// <summary>The entity's first field, its identifying value.</summary>
        public Field DisplayName => Fields.FirstOrDefault() ?? new Field();

        public static Entity CreateEntity(EntityType entityType)
        {
            return new Entity { EntityType = entityType };
        }

        /// <summary>The field of the given type, added empty when the entity has none yet.</summary>
        public Field GetField(string fieldTypeId)
        {
            Field field = Fields.FirstOrDefault(f => f.FieldTypeId == fieldTypeId);
            if (field == null)
            {
                field = new Field { FieldTypeId = fieldTypeId, Owner = this };
                Fields.Add(field);
            }

            return field;
        }
    }

    public class Field
    {
        internal Entity Owner { get; set; }

        public int EntityId => Owner?.Id ?? 0;

        public string FieldTypeId { get; set; }

        public object Data { get; set; }
    }

    public class Link
    {
        public int Id { get; set; }

        public Entity Source { get; set; }

        public Entity Target { get; set; }

        public LinkType LinkType { get; set; }
    }

    public class LinkType
    {
        public string Id { get; set; }
    }

    public class EntityType
    {
        public string Id { get; set; }
    }

    public class CVL
    {
        public string Id { get; set; }
    }

    public class CVLValue
    {
        public int Id { get; set; }

        public string CVLId { get; set; }

        public string Key { get; set; }

        public object Value { get; set; }
    }

    public class LocaleString
    {
        private readonly Dictionary<CultureInfo, string> values = new();

        public List<CultureInfo> Languages { get; } = new();

        public string this[CultureInfo language]
        {
            get => values.TryGetValue(language, out string value) ? value : null;
            set => values[language] = value;
        }
    }
}
