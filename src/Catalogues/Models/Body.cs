/*
 * Maps the Body element of a catalogue XML document for XmlSerializer. It holds header values such
 * as document number, dates, currency, season and catalogue name, plus nested References, Parties,
 * Lines and ProductCategoryHierarchy objects, each null when its element is absent.
 */
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models
{
    [XmlRoot(ElementName = "Body")]
    public class Body
    {
        [XmlElement(ElementName = "DocumentType")]
        public string DocumentType { get; set; }
        [XmlElement(ElementName = "DocumentNo")]
        public int DocumentNo { get; set; }
        [XmlElement(ElementName = "ReferencedCatalogueNo")]
        public int ReferencedCatalogueNo { get; set; }
        /// <summary>
        /// Dates are kept as raw text, so any format passes through unparsed and callers must
        /// convert them.
        /// </summary>
        [XmlElement(ElementName = "DocumentDate")]
        public string DocumentDate { get; set; }
        [XmlElement(ElementName = "StartDateCatalogue")]
        public string StartDateCatalogue { get; set; }
        [XmlElement(ElementName = "EndDateCatalogue")]
        public string EndDateCatalogue { get; set; }
        [XmlElement(ElementName = "CurrencyCode")]
        public string CurrencyCode { get; set; }
        [XmlElement(ElementName = "SeasonText")]
        public string SeasonText { get; set; }
        [XmlElement(ElementName = "CatalogueName")]
        public string CatalogueName { get; set; }
        [XmlElement(ElementName = "CatalogueFunctionCode")]
        public int CatalogueFunctionCode { get; set; }
        [XmlElement(ElementName = "References")]
        public References References { get; set; }
        [XmlElement(ElementName = "Parties")]
        public Parties Parties { get; set; }
        [XmlElement(ElementName = "Lines")]
        public Lines Lines { get; set; }
        [XmlElement(ElementName = "ProductCategoryHierarchy")]
        public ProductCategoryHierarchy ProductCategoryHierarchy { get; set; }
    }
}
