/*
 * Models a PIM notification read with Newtonsoft.Json, listing the entities that changed and the
 * ids of deleted ones.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValsaTor.Masterdata.InRiver.Models
{
    [JsonObject("Root")]
    public class PimNotifyMessage
    {
        public List<Entity> UpdatedEntities { get; set; }

        public List<int> DeletedEntityIds { get; set; }
    }

    /// <summary>
    /// A plain model type, separate from the inRiver remoting Entity.
    /// </summary>
    public class Entity
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public DateTime LastModified { get; set; }
    }

}
