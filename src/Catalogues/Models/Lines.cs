/*
 * Collects every Line child element directly into one list, with no extra wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    [XmlRoot(ElementName = "Lines")]
    public class Lines
    {
        [XmlElement(ElementName = "Line")]
        public List<Line> Line { get; set; }
    }
}
