/*
 * Defines slot data and an extension ordering slots by their position in another sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Factory]
public class SlotData : DataObject
{
	[DataField, SkipSchema, InspectedProperty]
	public readonly string Tag;

	[DataField, InspectedProperty, SkipSchema]
	public readonly bool IsColorable;

	[DataField(Ref = true), InspectedProperty, SkipSchema]
	public readonly SpriteData ButtonIcon;
}

public static class SlotDataUtility
{
	public static IEnumerable<SlotData> SortByOrder(this IEnumerable<SlotData> source, IEnumerable<SlotData> order)
	{
		// Source is read at once; List.Sort is unstable, so slots at equal positions may reorder.
		var list = source.ToList();

		list.Sort((a, b) =>
			EnumerableUtility.IndexOf(order, a).CompareTo(EnumerableUtility.IndexOf(order, b)));

		return list;
	}
}
