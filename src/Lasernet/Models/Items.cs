/*
 * XML Items element that holds its repeated Item children as a list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace ValsaTor.Lasernet.Models
{
    [XmlRoot(ElementName="Items")]
    public class Items {
        [XmlElement(ElementName="Item")]
        public List<Item> Item { get; set; }
    }
}
