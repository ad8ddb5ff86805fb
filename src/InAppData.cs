/// <summary>
/// Holds platform, product id and crystal amount; it does not inherit Id.
/// </summary>
[Factory]
public class InAppData
{
	[DataField, InspectedProperty]
	public string Platform;

	[DataField, InspectedProperty]
	public string ProductId;

	[DataField, InspectedProperty]
	public int CrystalAmount;
}
