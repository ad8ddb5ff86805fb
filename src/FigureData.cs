/*
 * Describes a figure: sprite, silhouette, flags, eye sprites and default clothes.
 */
using System.Xml.Serialization;

[Factory]
[XmlType("figure-data")]
public class FigureData : DataObject
{
	[DataField(Ref = true), InspectedProperty, XmlIgnore]
	public readonly SpriteInfoData Sprite;

	/// <summary>
	/// ClothesData.Figure points back here, so references can form cycles; unlike the others, this
	/// field is not XmlIgnore.
	/// </summary>
	[XmlElement("clothes-data-list"), DataField(Ref = true), InspectedProperty]
	public readonly ClothesData[] DefaultClothes;

	[DataField, InspectedProperty, XmlIgnore]
	public readonly bool IsStudio;

	[DataField, InspectedProperty, XmlIgnore]
	public readonly bool IsMakeUp;

	[DataField(Ref = true), InspectedProperty, XmlIgnore]
	public readonly SpriteData Silhouette;

	[DataField, InspectedProperty, XmlIgnore]
	public EyeInfoData EyeInfoData;
}
