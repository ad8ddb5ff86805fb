/// <summary>
/// Holds three int arrays of look prices for wardrobe, tournament and showroom.
/// </summary>
[Factory]
public class PriceData : DataObject
{
	[DataField, InspectedProperty]
	public readonly int[] WardrobeLookPrice;

	[DataField, InspectedProperty]
	public readonly int[] TournamentLookPrice;

	[DataField, InspectedProperty]
	public readonly int[] ShowroomLookPrice;
}
