/// <summary>
/// Holds one metastyle's sprite, name and flags, and computes IsMain and IsOnlay from them.
/// </summary>
[Factory]
public class ClothesMetastyleData : DataObject
{
	[DataField(Ref = true), InspectedProperty]
	public readonly SpriteInfoData SpriteInfo;

	[DataField, InspectedProperty]
	public bool IsDefault;

	[DataField, InspectedProperty]
	public readonly string Name;

	[DataField, InspectedProperty]
	public readonly string RefMetastyleName;

	[DataField, InspectedProperty]
	public readonly bool IsTexture;

	/// <summary>
	/// A non-empty RefMetastyleName means IsOnlay and never IsMain; an empty name with IsDefault
	/// false gives neither.
	/// </summary>
	public bool IsMain { get { return string.IsNullOrEmpty(RefMetastyleName) && IsDefault; } }
	public bool IsOnlay { get { return !string.IsNullOrEmpty(RefMetastyleName); } }
}
