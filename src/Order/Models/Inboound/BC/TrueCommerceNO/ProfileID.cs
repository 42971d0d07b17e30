/*
 * Binds a UBL ProfileID element with XmlSerializer, keeping its schemeAgencyID and schemeID
 * attributes and its text as separate strings; any that are absent stay null.
 */
using System.Xml.Serialization;

namespace ValsaTor.Order.Models.Inboound.BC.TrueCommerceNO;

[XmlRoot(ElementName="ProfileID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
public class ProfileID
{
	[XmlAttribute(AttributeName="schemeAgencyID")]
	public string SchemeAgencyID { get; set; } = null!;
	[XmlAttribute(AttributeName="schemeID")]
	public string SchemeID { get; set; } = null!;
	[XmlText]
	public string Text { get; set; } = null!;
}
