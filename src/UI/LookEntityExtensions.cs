/*
 * Extension methods that fill info records and edit a look's slots, where each slot holds one
 * clothes id or Id.Empty. Putting clothes on, removing them and copying a look all locate a slot
 * with First, so a missing slot throws rather than being skipped. CanSuitUp and GetDisableSlots
 * together find which worn item blocks a new one by listing the new item's slot among its disabled
 * slots.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Model;
using Protocol;
using UI;

namespace UI
{
public static class LookEntityExtensions
{
	public static void  Init([NotNull] this ClothesInfo clothesInfo, Id id,  ClothesMetaslotInfo[] metaSlots, string dataId)
	{
		DataUtility.SetData(clothesInfo, new DataUtility.Pair[]
		{
			DataUtility.CreatePair(() => clothesInfo.Id, id),
			DataUtility.CreatePair(() => clothesInfo.DataId, dataId),
			DataUtility.CreatePair(() => clothesInfo.Metaslots, metaSlots)
		});
	}

    public static void RemoveClothes(this LookEntity lookEntity, ClothesEntity clothesEntity)
    {
		var itemId = clothesEntity.ClothesInfo.Id;
        // Clears only the first slot holding this clothes id; First throws if no slot holds it.
        var slotEntity = lookEntity.Items.First(x => x.ClothesId == itemId);
        slotEntity.ClothesId = Id.Empty;
    }
    public static bool IsAtelier(this ClothesInfo clothesInfo)
    {
        return clothesInfo.DataId.ToLowerInvariant().Contains("atelier");
    }

	public static void SetClothesEntity(this LookEntity look, ClothesEntity clothesEntity)
	{
		if (look == null || clothesEntity == null)
			return;

		// The slot is chosen by the clothes' UseSlot, and whatever id it held before is replaced.
		var slotEntity = look.Items.First(x => x.Data == clothesEntity.Data.UseSlot);
		slotEntity.ClothesId = clothesEntity.ClothesInfo.Id;
	}

	public static void MakeDefault(this LookEntity look)
	{
		foreach (var s in look.Items)
			s.ClothesId = Id.Empty;
	}

	public static void CopyFromLook(this LookEntity look, LookEntity otherLook)
	{
		// Clearing first leaves empty any slot the other look has no match for, instead of keeping
		// old clothes there.
		look.MakeDefault();

		// Assigns the same array instance, so both look infos share it afterwards.
		look.LookInfo.ClothesIds = otherLook.LookInfo.ClothesIds;
		foreach (var otherSlot in otherLook.Items)
		{
			// Throws if this look has no slot with the same data as one of the other look's slots.
			var slotEntity = look.Items.First(x => x.Data == otherSlot.Data);
			slotEntity.ClothesId = otherSlot.ClothesId;
		}
	}

	public static void Init([NotNull] this LookInfo lookInfo, Id id, Id[] clothesId, string dataId)
	{
		DataUtility.SetData(lookInfo, new DataUtility.Pair[]
		{
			DataUtility.CreatePair(() => lookInfo.Id, id),
			DataUtility.CreatePair(() => lookInfo.ClothesIds, clothesId),
			DataUtility.CreatePair(() => lookInfo.DataId, dataId)
		});
	}

	public static bool CanUnpublish(this LookEntity look)
	{
		if (look == null)
			return false;

		var wardrobeLookInfo = look.LookInfo as WardrobeLookInfo;
		// True only when the look is published and its unpublish time limit, compared in UTC, has
		// already passed.
		return wardrobeLookInfo.Published && wardrobeLookInfo.UnpublishTimeLimit < System.DateTime.UtcNow;
	}

    public static SlotData[] SimilarSlots(this LookEntity lookEntity, LookEntity otherLookEntity)
    {
        var filledSlots = lookEntity.Items.Where(x => x.ClothesId != Id.Empty).ToArray();
        var otherFilledSlots = otherLookEntity.Items.Where(x => x.ClothesId != Id.Empty).ToArray();
        // Intersect keeps distinct entries from this look's filled slots that the comparer matches
        // in the other look's, in this look's order.
        return filledSlots.Intersect(otherFilledSlots, new SlotEntityComparer()).Select(x => x.Data).ToArray();
    }

    public static Id[] GetClothesIds(this LookEntity look)
    {
        var array = new List<Id>();
        foreach (var slotEntity in look.Items)
        {
            // Null slots and empty ids are skipped, so the result lists only worn clothes, in slot
            // order.
            if (slotEntity == null)
                continue;
            if (slotEntity.ClothesId == Id.Empty)
                continue;
            array.Add(slotEntity.ClothesId);
        }
        return array.ToArray();
    }

    public static ClothesEntity CanSuitUp(this LookEntity currentLook, ClothesEntity clothesEntity,
                                          IEnumerable<ClothesEntity> items)
    {
        // Pairs each worn id with the slots its clothes disable and keeps those that disable the
        // new item's UseSlot. It then maps them back to their entities and returns the first such
        // worn item, or null when nothing blocks the new one.
        var enumerable = currentLook.GetClothesIds().Select(clothesId => new
                                                                         {
                                                                             clothesId,
                                                                             disable =
                                                                                 GetDisableSlots(clothesId, items)
                                                                         }
        ).Where(a => a.disable.Any()).Where(a => a.disable.Any(x => x == clothesEntity.Data.UseSlot))
                                     .Select(a => items.FirstOrDefault(o =>
                                                                       o.ClothesInfo != null &&
                                                                       o.ClothesInfo.Id ==
                                                                       a.clothesId));
        return enumerable.FirstOrDefault();
    }

    static SlotData[] GetDisableSlots(Id clothesId, IEnumerable<ClothesEntity> items)
    {
        var clothesEntity = items.FirstOrDefault(o => o.ClothesInfo != null && o.ClothesInfo.Id == clothesId);
        // Ids with no matching entity in items disable nothing, so they never block in CanSuitUp.
        if (clothesEntity == null)
            return new SlotData[0];
        return clothesEntity.Data.DisableSlots;
    }

}
}
