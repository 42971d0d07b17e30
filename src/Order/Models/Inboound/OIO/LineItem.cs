/*
 * UBL line item shapes for XmlSerializer. A LineItem holds the line id, the quantity and an Item,
 * and the Item gives the seller's item number through an identifier that keeps any schemeID. The
 * XmlRoot on LineItem only applies when it is the document root; when it is nested, the XmlElement
 * on the parent's property names it.
 */
using System.Xml.Serialization;

namespace ValsaTor.Order.Models.Inboound.OIO;

/// <summary>
/// The ordered item of a UBL order line: line id, quantity and the item with the seller's item
/// number.
/// </summary>
[XmlRoot(ElementName="LineItem", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
public class LineItem
{
	[XmlElement(ElementName="ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public Identifier ID { get; set; } = null!;
	[XmlElement(ElementName="Quantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public Quantity Quantity { get; set; } = null!;
	[XmlElement(ElementName="Item", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Item Item { get; set; } = null!;
}

public class Item
{
	[XmlElement(ElementName="Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string Name { get; set; } = null!;
	/// <summary>
	/// The seller's item number is read at SellersItemIdentification.ID.Text, and it is null when
	/// the element is absent.
	/// </summary>
	[XmlElement(ElementName="SellersItemIdentification", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public ItemIdentification SellersItemIdentification { get; set; } = null!;
}

public class ItemIdentification
{
	[XmlElement(ElementName="ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public Identifier ID { get; set; } = null!;
}
