/*
 * XML shape of the PRICAT catalogue for XmlSerializer: the root Document with its version, header
 * and body, plus types for URLs, attribute pairs and a three-level category tree. Element and
 * attribute names here must match the XML exactly. An element whose name differs is skipped, and
 * its property stays null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Catalogues.Models;

/// <summary>
/// The PRICAT catalogue document: a header and a body.
/// </summary>
[XmlRoot(ElementName = "Document")]
public class Document
{
    [XmlAttribute(AttributeName = "version")]
    public string Version { get; set; }
    [XmlElement(ElementName = "Header")]
    public Header Header { get; set; }
    [XmlElement(ElementName = "Body")]
    public Body Body { get; set; }
}

[XmlRoot(ElementName = "URL")]
public class URL
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }
    [XmlAttribute(AttributeName = "format")]
    public string Format { get; set; }
    [XmlAttribute(AttributeName = "name")]
    public string Name { get; set; }
    /// <summary>
    /// XmlText takes the element's inner text, while type, format and name come from its
    /// attributes.
    /// </summary>
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "ProductAttributeValuePairs")]
public class ProductAttributeValuePairs
{
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }
    [XmlText]
    public string Text { get; set; }
}

[XmlRoot(ElementName = "ProductCategoryHierarchy")]
public class ProductCategoryHierarchy
{
    /// <summary>
    /// XmlElement on a list means the repeated ProductCategoryLevel1 elements sit directly inside
    /// the hierarchy element, with no wrapping element; the two lower levels work the same way.
    /// </summary>
    [XmlElement(ElementName = "ProductCategoryLevel1")]
    public List<ProductCategoryLevel1> ProductCategoryLevel1 { get; set; }
}

[XmlRoot(ElementName = "ProductCategoryLevel1")]
public class ProductCategoryLevel1
{
    /// <summary>
    /// An Id that is not an integer makes the whole read fail.
    /// </summary>
    [XmlElement(ElementName = "Id")]
    public int Id { get; set; }
    [XmlElement(ElementName = "Name")]
    public string Name { get; set; }
    [XmlElement(ElementName = "ProductCategoryLevel2")]
    public List<ProductCategoryLevel2> ProductCategoryLevel2 { get; set; }
}

[XmlRoot(ElementName = "ProductCategoryLevel2")]
public class ProductCategoryLevel2
{
    [XmlElement(ElementName = "Id")]
    public int Id { get; set; }
    [XmlElement(ElementName = "Name")]
    public string Name { get; set; }
    [XmlElement(ElementName = "ProductCategoryLevel3")]
    public List<ProductCategoryLevel3> ProductCategoryLevel3 { get; set; }
}

[XmlRoot(ElementName = "ProductCategoryLevel3")]
public class ProductCategoryLevel3
{
    [XmlElement(ElementName = "Id")]
    public int Id { get; set; }
    [XmlElement(ElementName = "Name")]
    public string Name { get; set; }
}
