/// <summary>
/// Tournament settings whose collection, theme and pinned clothes are marked Ref, so visitors
/// receive reference true for them, unlike Available.
/// </summary>
[Factory]
public class TournamentData : DataObject
{
    [InspectedProperty]
    [DataField(Ref = true)]
    public readonly CollectionData Collection;

    [InspectedProperty]
    [DataField(Ref = true)]
    [SkipSchema]
    public readonly ThemeData Theme;
    
    [InspectedProperty]
    [DataField]
    public readonly bool Available;

    [InspectedProperty]
    [DataField(Ref = true)]
    public readonly ClothesData[] PinClothes;
}
