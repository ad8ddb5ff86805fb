/*
 * Exposes an entity's children as a live sequence of their T components, skipping children that
 * lack one, and raises Changed whenever OnChildChanged is called, as Entity does for each child
 * added or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UI;
using UnityEngine;

public class Inventory<T> : Part, IInventory<T>, IChildChangedNotifiy where T : Part
{
	public event Action<IInventory<T>> Changed;
	
	[InspectedProperty]
	public IEnumerable<T> Items
	{
		get
		{
			return entity.Children.Cast<Part>().Select(c => c.GetComponent<T>()).Where(item => item != null);
		}
	}

	[FromThis]
	private IEntity entity;
	
	public void OnChildChanged(IEntity child, bool added)
	{
		this.Changed.Dispatch(this);
	}
}
