/*
 * XML shape of one Item element with item number, name and quantity, all kept as text.
 */
using System.Xml.Serialization;

namespace ValsaTor.Lasernet.Models
{
    [XmlRoot(ElementName="Item")]
    public class Item {
        [XmlElement(ElementName="Itemnumber")]
        public string Itemnumber { get; set; }
        [XmlElement(ElementName="ItenName")]
        public string ItenName { get; set; }
        [XmlElement(ElementName="Quantity")]
        public string Quantity { get; set; }
    }
}
