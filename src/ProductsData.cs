/// <summary>
/// Wraps the list of in-app entries under one Id.
/// </summary>
[Factory]
public class ProductsData : DataObject
{
	[DataField, InspectedProperty]
	public readonly InAppData[] InApps;
}
