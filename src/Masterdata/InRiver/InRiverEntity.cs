using System;

namespace ValsaTor.Masterdata.InRiver
{
    /// <summary>
    /// Enum definition for the different entities that can exist within the inRiver Product Information Management (PIM) system. 
    /// This enum helps in identifying the type of entity being processed, such as items, products, links, channels, channel nodes, channel structures, resources, inspirations, and steps. 
    /// Understanding the entity type is crucial for correctly handling data, configuring integrations, and ensuring that the appropriate actions are taken based on the specific characteristics and requirements of each entity type within inRiver.
    /// </summary>
    public enum InRiverEntity
    {
        /// <summary>
        /// Member names keep their spelling, including Insiration. If names are matched as text
        /// against the PIM entity types, correcting the spelling changes what matches. Values are
        /// implicit and order-dependent.
        /// </summary>
        Item,
        Product,
        Link,
        Channel,
        ChannelNode,
        ChannelStructure,
        Resource,
        Insiration,
        Steps
    }
}
