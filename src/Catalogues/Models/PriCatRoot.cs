/*
 * XmlSerializer model classes for parts of a catalogue document: a header with endpoints and
 * flags, references, parties, package dimensions, quantities, tax categories, classification and
 * package marks. Each class maps child elements, attributes or its own text through the attributes
 * shown. The property types decide how the XML text is parsed and written, for example numbers for
 * the sender endpoint and quantities.
 */
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models;

/// <summary>
/// The endpoint text is typed as double, so it must parse as a number, while ReceiverEndpointID
/// keeps its text as a string.
/// </summary>
[XmlRoot(ElementName = "SenderEndpointID")]
public class SenderEndpointID
{
    [XmlAttribute(AttributeName = "qualifier")]
    public string Qualifier { get; set; }
    [XmlText]
    public double Text { get; set; }
}

[XmlRoot(ElementName = "ReceiverEndpointID")]
public class ReceiverEndpointID
{
    [XmlAttribute(AttributeName = "qualifier")]
    public string Qualifier { get; set; }
    [XmlText]
    public string Text { get; set; }
}

/// <summary>
/// Dates and times are held as strings and pass through without formatting. EDIRefNo, Test and
/// MailBounce are typed, so their text must parse as an integer or an XML boolean.
/// </summary>
[XmlRoot(ElementName = "Header")]
public class Header
{
    [XmlElement(ElementName = "SenderEndpointID")]
    public SenderEndpointID SenderEndpointID { get; set; }
    [XmlElement(ElementName = "ReceiverEndpointID")]
    public ReceiverEndpointID ReceiverEndpointID { get; set; }
    [XmlElement(ElementName = "CreatedDate")]
    public string CreatedDate { get; set; }
    [XmlElement(ElementName = "CreatedTime")]
    public string CreatedTime { get; set; }
    [XmlElement(ElementName = "EDIRefNo")]
    public int EDIRefNo { get; set; }
    [XmlElement(ElementName = "Test")]
    public bool Test { get; set; }
    [XmlElement(ElementName = "AcknowledgementRequest")]
    public string AcknowledgementRequest { get; set; }
    [XmlElement(ElementName = "MailBounce")]
    public bool MailBounce { get; set; }
}

[XmlRoot(ElementName = "Ref")]
public class Ref
{
    [XmlElement(ElementName = "Reference")]
    public string Reference { get; set; }
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }
}

/// <summary>
/// A List marked with XmlElement serializes each Ref directly under References, with no extra
/// wrapper element.
/// </summary>
[XmlRoot(ElementName = "References")]
public class References
{
    [XmlElement(ElementName = "Ref")]
    public List<Ref> Ref { get; set; }
}

/// <summary>
/// Maps child elements, a type attribute and the element's own text on the same class.
/// </summary>
[XmlRoot(ElementName = "Party")]
public class Party
{
    [XmlElement(ElementName = "No")]
    public string No { get; set; }
    [XmlElement(ElementName = "Name")]
    public string Name { get; set; }
    [XmlElement(ElementName = "VATRegNo")]
    public string VATRegNo { get; set; }
    [XmlElement(ElementName = "EndpointId")]
    public string EndpointId { get; set; }
    [XmlAttribute(AttributeName = "type")] public string Type { get; set; }
    [XmlText()] public string Text { get; set; }
}

[XmlRoot(ElementName = "Parties")]
public class Parties
{
    /// <summary>
    /// Repeated Party elements sit directly under Parties.
    /// </summary>
    [XmlElement(ElementName = "Party")] public List<Party> Party { get; set; }
}

/// <summary>
/// Width, Height and Depth share one shape: a unitofmeasure attribute and the measure kept as
/// unparsed string text.
/// </summary>
[XmlRoot(ElementName = "Width")]
public class Width
{
    [XmlAttribute(AttributeName = "unitofmeasure")]
    public string Unitofmeasure { get; set; }
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "Height")]
public class Height
{
    [XmlAttribute(AttributeName = "unitofmeasure")]
    public string Unitofmeasure { get; set; }
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "Depth")]
public class Depth
{
    [XmlAttribute(AttributeName = "unitofmeasure")]
    public string Unitofmeasure { get; set; }
    [XmlText]
    public string Text { get; set; }
}

/// <summary>
/// Unlike the dimensions, the net content text is an int, so decimal text such as 0.5 fails to
/// deserialize.
/// </summary>
[XmlRoot(ElementName = "NetContent")]
public class NetContent
{
    [XmlAttribute(AttributeName = "unitofmeasure")]
    public string Unitofmeasure { get; set; }
    [XmlText]
    public int Text { get; set; }
}

[XmlRoot(ElementName = "QuantityGroup")]
public class QuantityGroup
{
    /// <summary>
    /// Quantity is parsed as a double, and the unit is kept as text.
    /// </summary>
    [XmlElement(ElementName = "Quantity")]
    public double Quantity { get; set; }
    [XmlElement(ElementName = "UnitOfMeasure")]
    public string UnitOfMeasure { get; set; }
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }
    [XmlText]
    public string Text { get; set; }
}

/// <summary>
/// Holds a single QuantityGroup rather than a list.
/// </summary>
[XmlRoot(ElementName = "Quantities")]
public class Quantities
{
    [XmlElement(ElementName = "QuantityGroup")]
    public QuantityGroup QuantityGroup { get; set; }
}

[XmlRoot(ElementName = "TaxScheme")]
public class TaxScheme
{
    [XmlElement(ElementName = "ID")]
    public string ID { get; set; }
}

/// <summary>
/// Nests ID, Percent and a TaxScheme as child elements; TaxSubtotal and TaxSubtotals each wrap one
/// instance, not a list.
/// </summary>
[XmlRoot(ElementName = "TaxCategory")]
public class TaxCategory
{
    [XmlElement(ElementName = "ID")]
    public string ID { get; set; }
    [XmlElement(ElementName = "Percent")]
    public double Percent { get; set; }
    [XmlElement(ElementName = "TaxScheme")]
    public TaxScheme TaxScheme { get; set; }
}

[XmlRoot(ElementName = "TaxSubtotal")]
public class TaxSubtotal
{
    [XmlElement(ElementName = "TaxCategory")]
    public TaxCategory TaxCategory { get; set; }
}

[XmlRoot(ElementName = "TaxSubtotals")]
public class TaxSubtotals
{
    [XmlElement(ElementName = "TaxSubtotal")]
    public TaxSubtotal TaxSubtotal { get; set; }
}

[XmlRoot(ElementName = "Classification")]
public class Classification
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }
    [XmlText]
    public string Text { get; set; }
}

/// <summary>
/// Shares its name with System.Environment. CatalogueBroker.cs imports this namespace and adds an
/// alias, so Environment there means System.Environment.
/// </summary>
[XmlRoot(ElementName = "Environment")]
public class Environment
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "PackageMarksGroup")]
public class PackageMarksGroup
{
    [XmlElement(ElementName = "Environment")]
    public Environment Environment { get; set; }
}
