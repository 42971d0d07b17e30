using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Order.Models.Inbound.BizBrains;

/// <summary>
/// A sales order as the EDI hub delivers it: one header with buyer, invoicee and delivery party,
/// and the order lines.
/// </summary>
[XmlRoot(ElementName="SalesOrderCustomXml")]
public class SalesOrderCustomXml
{
	[XmlElement(ElementName="Header")]
	public Header Header { get; set; } = null!;
	[XmlElement(ElementName="Lines")]
	public Lines Lines { get; set; } = null!;
}

public class Header
{
	public string BuyerOrderNumber { get; set; } = null!;
	public string Comment1 { get; set; } = null!;
	public DateTime DocumentDate { get; set; }
	public DateTime DeliveryDate { get; set; }
	public string ContractNumber { get; set; } = null!;
	public string SenderDocumentProvider { get; set; } = null!;
	public Party Buyer { get; set; } = null!;
	public Party Invoicee { get; set; } = null!;
	public Party Delivery { get; set; } = null!;
}

/// <summary>
/// Buyer, invoicee or delivery party; the invoicee carries no GLN, VAT number or contact.
/// </summary>
public class Party
{
	public string Gln { get; set; } = null!;
	public string Name { get; set; } = null!;
	public string Address { get; set; } = null!;
	public string AdditionalAddress { get; set; } = null!;
	public string City { get; set; } = null!;
	public string Country { get; set; } = null!;
	public string ZipCode { get; set; } = null!;
	public string VatNumber { get; set; } = null!;
	public Contact Contact { get; set; } = null!;
}

public class Contact
{
	public string Id { get; set; } = null!;
	public string Name { get; set; } = null!;
	public string Email { get; set; } = null!;
	public string Telephone { get; set; } = null!;
}

public class Lines
{
	[XmlElement(ElementName="Line")]
	public List<Line> Line { get; set; } = null!;
}

public class Line
{
	public int LineId { get; set; }
	public string SupplierItemId { get; set; } = null!;
	public string BuyersItemId { get; set; } = null!;
	public string ItemDescription { get; set; } = null!;
	public double Qty { get; set; }
	public string UnitOfMeasure { get; set; } = null!;
}
