/*
 * Describes the Swedish UBL Order-2 profile for XmlSerializer, using the same namespaces as the
 * general order. It adds the accounting customer party and drops the anticipated monetary total.
 * Its own OrderLine class, declared in this namespace, keeps the two order models apart for the
 * serializer even though both wrap a LineItem.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ValsaTor.Order.Models.Inboound.OIO;

namespace ValsaTor.Order.Models.Inbound.TrueCommerceSE;

/// <summary>
/// A UBL order in the Swedish profile, where the GLN sits on the accounting customer.
/// </summary>
[XmlRoot(ElementName="Order", Namespace="urn:oasis:names:specification:ubl:schema:xsd:Order-2")]
public class Order
{
	[XmlElement(ElementName="ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public Identifier ID { get; set; } = null!;
	[XmlElement(ElementName="IssueDate", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2", DataType="date")]
	public DateTime IssueDate { get; set; }
	[XmlElement(ElementName="BuyerCustomerParty", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public CustomerParty BuyerCustomerParty { get; set; } = null!;
	/// <summary>
	/// Read from the AccountingCustomerParty element; when the document has none, this stays null.
	/// </summary>
	[XmlElement(ElementName="AccountingCustomerParty", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public CustomerParty AccountingCustomerParty { get; set; } = null!;
	[XmlElement(ElementName="Delivery", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Delivery Delivery { get; set; } = null!;
	[XmlElement(ElementName="OrderLine", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public List<OrderLine> OrderLine { get; set; } = null!;
}

/// <summary>
/// Wraps the line's LineItem element, which is matched by name and namespace.
/// </summary>
public class OrderLine
{
	[XmlElement(ElementName="LineItem", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public LineItem LineItem { get; set; } = null!;
}
