/*
 * Shared UBL building blocks for inbound orders: identifiers, customer parties with name, postal
 * address and contact, a delivery with its location and receiving party, and payable totals.
 * XmlSerializer fills them by element name and namespace. Basic values use the
 * CommonBasicComponents namespace and nested structures the CommonAggregateComponents one, so
 * moving a property between the two breaks its binding. An absent element leaves its property null
 * despite the null! initializers, so readers must check each step of a path such as
 * Party.PostalAddress.Country.
 */
using System.Xml.Serialization;

namespace ValsaTor.Order.Models.Inboound.OIO;

/// <summary>
/// An identifier element with its optional scheme, e.g. an endpoint GLN or VAT number.
/// </summary>
public class Identifier
{
	/// <summary>
	/// schemeID comes from the attribute and the value from the element text; with no attribute,
	/// SchemeID stays null.
	/// </summary>
	[XmlAttribute(AttributeName="schemeID")]
	public string SchemeID { get; set; } = null!;
	[XmlText]
	public string Text { get; set; } = null!;
}

/// <summary>
/// Buyer or accounting customer: a wrapper around the party.
/// </summary>
public class CustomerParty
{
	/// <summary>
	/// Because of this wrapper level, a buyer's name is read as
	/// BuyerCustomerParty.Party.PartyName.Name.
	/// </summary>
	[XmlElement(ElementName="Party", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Party Party { get; set; } = null!;
}

public class Party
{
	[XmlElement(ElementName="EndpointID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public Identifier EndpointID { get; set; } = null!;
	[XmlElement(ElementName="PartyName", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public PartyName PartyName { get; set; } = null!;
	[XmlElement(ElementName="PostalAddress", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Address PostalAddress { get; set; } = null!;
	[XmlElement(ElementName="Contact", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Contact Contact { get; set; } = null!;
}

public class PartyName
{
	[XmlElement(ElementName="Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string Name { get; set; } = null!;
}

public class Address
{
	[XmlElement(ElementName="StreetName", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string StreetName { get; set; } = null!;
	[XmlElement(ElementName="CityName", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string CityName { get; set; } = null!;
	[XmlElement(ElementName="PostalZone", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string PostalZone { get; set; } = null!;
	/// <summary>
	/// Country is an aggregate element holding the code, so the code is read at
	/// Country.IdentificationCode, not from the text of Country itself.
	/// </summary>
	[XmlElement(ElementName="Country", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Country Country { get; set; } = null!;
}

public class Country
{
	[XmlElement(ElementName="IdentificationCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string IdentificationCode { get; set; } = null!;
}

public class Contact
{
	[XmlElement(ElementName="Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string Name { get; set; } = null!;
	[XmlElement(ElementName="Telephone", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string Telephone { get; set; } = null!;
	[XmlElement(ElementName="ElectronicMail", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string ElectronicMail { get; set; } = null!;
}

/// <summary>
/// Where the goods go: a location with its address, and the receiving party.
/// </summary>
public class Delivery
{
	/// <summary>
	/// Both the location and the party can carry an address; DeliveryLocation.Address and
	/// DeliveryParty.PostalAddress are read separately.
	/// </summary>
	[XmlElement(ElementName="DeliveryLocation", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Location DeliveryLocation { get; set; } = null!;
	[XmlElement(ElementName="DeliveryParty", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Party DeliveryParty { get; set; } = null!;
}

public class Location
{
	[XmlElement(ElementName="Description", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public string Description { get; set; } = null!;
	[XmlElement(ElementName="Address", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	public Address Address { get; set; } = null!;
}

/// <summary>
/// Only the payable amount of a total is mapped; other total elements in the XML are ignored.
/// </summary>
public class MonetaryTotal
{
	[XmlElement(ElementName="PayableAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
	public Amount PayableAmount { get; set; } = null!;
}

public class Amount
{
	/// <summary>
	/// The text is parsed as a double in invariant form: 1234.50 reads, while 1234,50 makes the
	/// read fail.
	/// </summary>
	[XmlAttribute(AttributeName="currencyID")]
	public string CurrencyID { get; set; } = null!;
	[XmlText]
	public double Text { get; set; }
}
