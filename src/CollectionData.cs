/*
 * Lists the clothes in one collection with flags for start, makeup, atelier, studio and shop; it
 * has no behaviour, only stored values.
 */
using UnityEngine;

[Factory]
public class CollectionData : DataObject
{
	[DataField(Ref = true), InspectedProperty]
	public readonly ClothesData[] Clothes;

	[DataField, InspectedProperty]
	public readonly bool AddOnStart;

	[DataField, InspectedProperty]
	public readonly bool IsMakeUp;

	[DataField, InspectedProperty]
	public readonly bool IsAtelier;

	[DataField, InspectedProperty]
	public readonly bool IsStudio;

	[DataField, InspectedProperty]
	public readonly bool Shop;
}
