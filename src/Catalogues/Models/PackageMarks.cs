/*
 * Gathers each PackageMarksGroup child of PackageMarks into one list, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    [XmlRoot(ElementName = "PackageMarks")]
    public class PackageMarks
    {
        [XmlElement(ElementName = "PackageMarksGroup")]
        public List<PackageMarksGroup> PackageMarksGroup { get; set; }
    }
}
