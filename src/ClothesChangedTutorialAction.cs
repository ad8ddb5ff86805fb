/*
 * Completes a tutorial step the first time the current slot's entity changes, following the slot
 * service so that a newly selected slot is watched instead of the previous one.
 */
using Model;
using UI;
using UnityEngine;

public class ClothesChangedTutorialAction : TutorialAction
{
	[FromRegistry]private CurrentSlotService currentSlotService;

	protected override void OnReset()
	{
		this.currentSlotService.Changed -= OnChanged;
        if (currentSlotService.SlotEntity != null)
        {
            currentSlotService.SlotEntity.Changed -= OnSlotChanged;
        }
	}

	protected override void OnInit()
	{
		Resolver.Resolve(this);

		currentSlotService.Changed += OnChanged;
        if (currentSlotService.SlotEntity != null)
        {
            currentSlotService.SlotEntity.Changed += OnSlotChanged;
        }
	}

	private void OnChanged(SlotEntity prev, SlotEntity newSlot)
	{
		if (prev != null)
		{
			prev.Changed -= OnSlotChanged;
		}
		if (newSlot != null)
		{
			newSlot.Changed += OnSlotChanged;
		}
	}

	private void OnSlotChanged(SlotEntity obj)
	{
		SaveComplete();
		FireCompleted();
		// Reset drops the Completed listeners and unhooks both handlers, so later slot changes
		// complete nothing more.
		Reset();
	}
}
