/*
 * Item filters that decide whether an entity is listed: DefaultFilter accepts everything,
 * RandomFilter accepts about half at random on each call, and SlotFilter matches clothes to a slot
 * by tag.
 */
using System.Linq;
using Model;
using Utils;

namespace UI
{
    using UnityEngine;

    public interface IFilter
    {
        bool Check(IEntity itemEntity);
    }

    public class DefaultFilter : IFilter
    {
        public bool Check(IEntity itemEntity)
        {
            return true;
        }
    }

    public class RandomFilter : IFilter
    {
        public bool Check(IEntity itemEntity)
        {
            return Random.value > 0.5f;
        }
    }

    public class SlotFilter : IFilter
    {
        public SlotData SlotData { get; set; }

        public bool Check(IEntity itemEntity)
        {
            // Needs SlotData set, whereas the two-argument overload treats a null SlotData as
            // matching every slot.
            return this.SlotData.Tag == itemEntity.GetComponent<ClothesEntity>().Data.UseSlot.Tag;
        }

	    public bool Check(IEntity itemEntity, bool isAtelier)
	    {
		    var clothesEntity = itemEntity.GetComponent<ClothesEntity>();
		    var clothesEntityData = itemEntity.GetComponent<Model.ClothesEntity>().Data;
		    var isRightSlot = SlotData == null || SlotData.Tag == clothesEntityData.UseSlot.Tag;

			// In atelier mode only custom atelier clothes pass; otherwise atelier clothes are
			// excluded.
			if (isAtelier)
			{
				isRightSlot = isRightSlot && clothesEntity.IsAtelier() && clothesEntity.IsCustom;
			}
			else
			{
				isRightSlot = isRightSlot && !clothesEntity.IsAtelier();
			}
			return isRightSlot;
	    }

        /// <summary>
        /// Returns isUsableMakeUp
        /// Makeup only usable, if exist premade clothes in lookEntity slots
        /// </summary>
        public bool CheckMakeUp(ClothesEntity clothesEntity, LookEntity lookEntity)
        {
            // A tag mismatch rejects the makeup before its prefix is examined.
            var isRightSlot = this.SlotData.Tag == clothesEntity.Data.UseSlot.Tag;
            if (!isRightSlot)
            {
                return false;
            }

            var makeUpData = clothesEntity.Data;

            //if no premade makeup - its ok
            if (string.IsNullOrEmpty(makeUpData.SuitableClothesPrefix))
            {
                return true;
            }
            
            // Otherwise the makeup passes only if some slot of the look holds clothes whose Id
            // starts with SuitableClothesPrefix; empty slots are skipped, so prefix A with look
            // items A1 and B2 passes.
            return  lookEntity.GetComponent<IEntity>().Children
                    .Select(x => x.GetComponent<SlotEntity>())
                    .Select(slot => slot.GetClothesEntity())
                    .Where(lookClothes => lookClothes != null)
                    .Any(lookClothes => lookClothes.Data.Id.StartsWith(makeUpData.SuitableClothesPrefix));
        }
    }
}
