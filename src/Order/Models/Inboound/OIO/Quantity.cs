/*
 * Binds a UBL Quantity element, keeping its unitCode attribute and its text as unparsed strings
 * for callers to convert.
 */
using System.Xml.Serialization;

namespace ValsaTor.Order.Models.Inboound.OIO;

[XmlRoot(ElementName="Quantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
public class Quantity
{
	[XmlAttribute(AttributeName="unitCode")]
	public string UnitCode { get; set; } = null!;
	[XmlText]
	public string Text { get; set; } = null!;
}
