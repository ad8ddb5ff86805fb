/*
 * Combines several inventories into one view whose Items concatenates theirs in the order they
 * were added.
 */
using System;
using System.Collections.Generic;
using System.Common;
using System.Linq;
using Model;
using UI;

namespace Model
{

	public class MultipleInventory<T> : IInventory<T> where T : Part
	{
		public event Action<IInventory<T>> Changed;

		public IEnumerable<T> Items { get { return inventories.SelectMany(x => x.Items); } }

		[InspectedProperty]
		private List<IInventory<T>> inventories = new List<IInventory<T>>();

		/// <summary>
		/// Passes the given inventory on as the sender, not this aggregate; nothing happens without
		/// subscribers.
		/// </summary>
		protected virtual void OnChanged(IInventory<T> obj)
		{
			Action<IInventory<T>> handler = this.Changed;
			if (handler != null) handler(obj);
		}

		public void Add(IInventory<T> clothesInventory)
		{
			// Adding the same inventory twice is ignored, so its items are not listed twice.
			if (inventories.Contains(clothesInventory)) return;
			inventories.Add(clothesInventory);
		}

		public void Clear()
		{
			inventories.Clear();
		}
	}
}
