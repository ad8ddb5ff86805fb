/*
 * Presents another inventory's items as their T1 components, dropping items without one, and
 * re-raises the source's Changed.
 */
using System;
using System.Collections.Generic;
using Model;
using UI;

public class InventoryProxy<T1, T2> : IInventory<T1> where T2 : Part where T1 : Part
{
	public event Action<IInventory<T1>> Changed;

	public InventoryProxy(IInventory<T2> source)
	{
		this.source = source;
		// From here on every change of the source is forwarded, with the proxy rather than the
		// source as sender.
		source.Changed += OnChanged;
	}

	[InspectedProperty]
	private IInventory<T2> source;

	public System.Collections.Generic.IEnumerable<T1> Items
	{
		get
		{
			foreach (T2 item in source.Items)
			{
				T1 l = item.GetComponent<T1>();
				if(l != null)
					yield return l;
			}
		}
	}

	private void OnChanged(IInventory<T2> obj)
	{
		this.Changed.Dispatch(this);
	}
}
