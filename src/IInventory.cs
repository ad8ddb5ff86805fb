using System;
using System.Collections.Generic;

public interface IInventory<T> where T : Part
{
	event Action<IInventory<T>> Changed;

	IEnumerable<T> Items { get; }
}
