using System.Xml.Serialization;

/// <summary>
/// Base type supplying Id, which XmlSerializer writes as attribute id.
/// </summary>
[Factory]
public class DataObject
{
	[DataField, XmlAttribute("id"), InspectedProperty(Name = true)]
	public readonly string Id;
}
