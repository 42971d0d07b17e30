/*
 * Maps a line's ProductDataResources element, a container whose repeated ProductDataResource
 * children each describe one resource. A resource is described by name, entity description and
 * type, public URL, MIME type and resource type, scoped by country, store code and language. All
 * resource values are strings kept as written, so nothing is checked or converted.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    [XmlRoot(ElementName = "ProductDataResources")]
    public class ProductDataResources
    {
        /// <summary>
        /// The property name differs from the element name: each ProductDataResource child, matched
        /// by that element name, becomes one entry in this list.
        /// </summary>
        [XmlElement(ElementName = "ProductDataResource")]
        public List<ProductDataResource> ProductDataResourceList { get; set; }
    }

    [XmlRoot(ElementName = "ProductDataResource")]
    public class ProductDataResource
    {
        [XmlElement(ElementName = "ResourceName")]
        public string ResourceName { get; set; }
        [XmlElement(ElementName = "EntityDescription")]
        public string EntityDescription { get; set; }
        [XmlElement(ElementName = "EntityType")]
        public string EntityType { get; set; }
        [XmlElement(ElementName = "PublicURL")]
        public string PublicURL { get; set; }
        [XmlElement(ElementName = "ResourceMimeType")]
        public string ResourceMimeType { get; set; }
        [XmlElement(ElementName = "ResourceType")]
        public string ResourceType { get; set; }
        [XmlElement(ElementName = "Country")]
        public string Country { get; set; }
        [XmlElement(ElementName = "StoreCode")]
        public string StoreCode { get; set; }
        [XmlElement(ElementName = "Language")]
        public string Language { get; set; }
        [XmlElement(ElementName = "DisplayName")]
        public string DisplayName { get; set; }
    }
}
