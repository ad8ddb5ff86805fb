using Model;
using UnityEngine;
using System;

namespace UI
{
	/// <summary>
	/// This service is used to share information of current slot through whole application
	/// </summary>
	[Service(typeof(CurrentSlotService))]
	public class CurrentSlotService : Service
	{
		private SlotEntity _slotEntity;
		public event Action<SlotEntity, SlotEntity> Changed;

		[InspectedProperty]
		public SlotEntity SlotEntity
		{
			get
			{
				return _slotEntity;
			}
			set
			{
				// Changed fires on every assignment, even when the same slot is set again, and
				// passes the previous slot first and the new one second.
				var prev = _slotEntity;
				_slotEntity = value;
				FireChanged(prev, value);
			}
		}

		protected virtual void FireChanged(SlotEntity prevSlotEntity, SlotEntity newSlotEntity)
		{
			var handler = Changed;
			if (handler != null)
			{
				handler(prevSlotEntity, newSlotEntity);
			}
		}
	}
}
