/// <summary>
/// Pairs half-closed and fully closed sprite data for a figure's eyes.
/// </summary>
[Factory]
public class EyeInfoData : DataObject
{
	[DataField, InspectedProperty, SkipSchema]
	public SpriteInfoData HalfClosed;

	[DataField, InspectedProperty, SkipSchema]
	public SpriteInfoData FullClosed;
}
