/*
 * Gathers every URL child element of MediaData into one list, without a wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    [XmlRoot(ElementName = "MediaData")]
    public class MediaData
    {
        [XmlElement(ElementName = "URL")]
        public List<URL> URL { get; set; }
    }
}
