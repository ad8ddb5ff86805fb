/// <summary>
/// Holds the metastyles, icon and flags for one metaslot, with an integer SortIndex.
/// </summary>
[Factory]
public class ClothesMetaslotData : DataObject
{
	[DataField(Ref = true), InspectedProperty]
	public readonly ClothesMetastyleData[] Metastyles;

	[DataField(Ref = true), InspectedProperty]
	public readonly SpriteInfoData Icon;

	[DataField(Ref = false), InspectedProperty]
	public readonly bool IsMain;

	[DataField(Ref = false), InspectedProperty]
	public readonly bool ConnectedWithMain;

	[DataField(Ref = false), InspectedProperty]
	public readonly bool IsColorable;

	[DataField(Ref = false), InspectedProperty]
	public readonly bool IsTexture;

	/// <summary>
	/// No member here reads SortIndex or the flags above; they are stored values only.
	/// </summary>
	[DataField(Ref = false), InspectedProperty]
	public readonly int SortIndex;
}
