/*
 * XmlSerializer models for an Items document holding one Item. The Item is described by its
 * Itemnumber attribute, its text content and an Attributes child, and each Attribute gives a name,
 * a value and a source table as child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Models.Middleware
{
    [XmlRoot(ElementName = "Attribute")]
    public class Attribute
    {
        [XmlElement(ElementName = "AttributeName")]
        public string AttributeName { get; set; }
        [XmlElement(ElementName = "Attributevalue")]
        public string Attributevalue { get; set; }
        [XmlElement(ElementName = "SourceTable")]
        public string SourceTable { get; set; }
    }

    [XmlRoot(ElementName = "Attributes")]
    public class Attributes
    {
        /// <summary>
        /// There is no wrapper per entry: every Attribute element sits directly inside Attributes
        /// and is added to this list.
        /// </summary>
        [XmlElement(ElementName = "Attribute")]
        public List<Attribute> Attribute { get; set; }
    }

    [XmlRoot(ElementName = "Item")]
    public class Item
    {
        [XmlElement(ElementName = "Attributes")]
        public Attributes Attributes { get; set; }
        [XmlAttribute(AttributeName = "Itemnumber")]
        public string Itemnumber { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "Items")]
    public class Items
    {
        [XmlElement(ElementName = "Item")]
        public Item Item { get; set; }
    }
}
