/*
 * Describes one clothing item as data: the slot it occupies and the slots it disables, its figure,
 * preview, metaslots, prices and tags, all tied together through references to other DataObject
 * types.
 */
using System.Xml.Serialization;

[Factory]
[XmlType("clothes-data")]
public class ClothesData : DataObject
{
	/// <summary>
	/// XmlIgnore on each field keeps XmlSerializer from writing them, and the class is named
	/// clothes-data in XML.
	/// </summary>
	[InspectedProperty, DataField(Ref = true), XmlIgnore]
	public readonly SlotData UseSlot;

	[InspectedProperty, DataField, XmlIgnore]
	public int SlotIndex;

	[InspectedProperty, DataField(Ref = true), XmlIgnore]
	public readonly SlotData[] DisableSlots;

	[DataField(Ref = true), XmlIgnore, InspectedProperty]
	public readonly FigureData Figure;

	[DataField(Ref = true), XmlIgnore, SkipSchema, InspectedProperty]
	public readonly SpriteInfoData Preview;

	[InspectedProperty, DataField(Ref = true), XmlIgnore]
	public readonly ClothesMetaslotData[] Metaslots;

	[DataField, InspectedProperty, XmlIgnore]
	public readonly string[] LinkToPurchase;

	[DataField, XmlIgnore]
	public readonly int ScoringRequirement;

	[DataField, XmlIgnore]
	public readonly int CrystalPrice;

	[DataField, XmlIgnore]
	public readonly int ScorePrice;

	[InspectedProperty, DataField, XmlIgnore]
	public readonly string[] Tags;

	[InspectedProperty, DataField, XmlIgnore]
	public string SuitableClothesPrefix;
}
