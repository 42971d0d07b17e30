/*
 * Binds a UBL OrderLine element whose LineItem child, in the same aggregate-components namespace,
 * fills LineItem; without that child the property stays null.
 */
using System.Xml.Serialization;

namespace ValsaTor.Order.Models.Inboound.OIO;

[XmlRoot(ElementName="OrderLine", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
public class OrderLine
{
	[XmlElement(ElementName="LineItem", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public LineItem LineItem { get; set; } = null!;
}
