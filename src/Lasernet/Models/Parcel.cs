/*
 * XML Parcel element with id and Url attributes and one nested Items element that lists its
 * contents.
 */
using System.Xml.Serialization;

namespace ValsaTor.Lasernet.Models
{
    [XmlRoot(ElementName="Parcel")]
    public class Parcel {
        [XmlElement(ElementName="Items")]
        public Items Items { get; set; }
        [XmlAttribute(AttributeName="id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName="Url")]
        public string Url { get; set; }
    }
}
