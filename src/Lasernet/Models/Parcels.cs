/*
 * XML Parcels root that keeps each repeated Parcel child element in a list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace ValsaTor.Lasernet.Models
{
    [XmlRoot(ElementName="Parcels")]
    public class Parcels {
        [XmlElement(ElementName="Parcel")]
        public List<Parcel> Parcel { get; set; }
    }
}
