using System;
using Model;

namespace UI
{
	/// <summary>
	/// Shares the clothes inventory the current screen works on.
	/// </summary>
	[Service(typeof(CurrentClothesInventoryService))]
	public class CurrentClothesInventoryService : Service
	{
		private IInventory<ClothesEntity> _current;
		public event Action<IInventory<ClothesEntity>> Changed;

		/// <summary>
		/// Changed fires on every assignment, even of the same inventory.
		/// </summary>
		public IInventory<ClothesEntity> Current
		{
			get
			{
				return _current;
			}
			set
			{
				_current = value;
				Changed.Dispatch(value);
			}
		}
	}
}
