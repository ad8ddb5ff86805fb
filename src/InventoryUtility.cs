/*
 * Extension that wraps an inventory in a new InventoryProxy on every call.
 */
using Model;
using UI;

public static class InventoryUtility
{
	public static IInventory<T1> Cast<T2, T1>(this IInventory<T2> source) where T2 : Part where T1 : Part
	{
		return new InventoryProxy<T1, T2>(source);
	}
}
