/// <summary>
/// Holds four SlotData arrays, each marked Ref, so the data-field visitors receive reference set to
/// true for all of them.
/// </summary>
[Factory]
[SkipSchema]
public class SlotOrderData : DataObject
{
    [InspectedProperty]
    [DataField(Ref = true)]
    public SlotData[] DrawOrder;
 
    [InspectedProperty]
    [DataField(Ref = true)]
    public SlotData[] StudioButtonOrder;

    [InspectedProperty]
    [DataField(Ref = true)]
    public SlotData[] MakeUpButtonOrder;

    [InspectedProperty]
    [DataField(Ref = true)]
    public SlotData[] BlockedInTrial;
}
