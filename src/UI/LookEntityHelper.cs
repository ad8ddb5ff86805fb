/*
 * Provides helpers over look entities. One pairs up the filled slots of two looks by position and
 * reports where both hold the same clothes. The other builds a new look entity with one slot per
 * known slot definition and dresses each slot from a given clothes list.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using Protocol;

namespace UI
{
    public static class LookEntityHelper
    {
        public static IEnumerable<SlotData> GetSameClothes(LookEntity first, LookEntity second)
        {
            // Only slots with clothes are kept, in child order, so index i means the i-th filled
            // slot rather than a fixed slot type.
            var firstSlotsEntity = first.Entity().Children.Where(x => x.GetComponent<SlotEntity>() != null && x.GetComponent<SlotEntity>().ClothesId != Id.Empty).Select(x => x.GetComponent<SlotEntity>()).ToArray();
            var secondSlotsEntity = second.Entity().Children.Where(x => x.GetComponent<SlotEntity>() != null && x.GetComponent<SlotEntity>().ClothesId != Id.Empty).Select(x => x.GetComponent<SlotEntity>()).ToArray();
            // The result is sized by the second look. For example, if the first look has 2 filled
            // slots and the second has 3, index 2 has no first slot and stays null.
            var result = new SlotData[secondSlotsEntity.Length];
            for (var i = 0; i < result.Length; i++)
            {
                var secondSlot = secondSlotsEntity.ElementAtOrDefault(i);
                var firstSlot = firstSlotsEntity.ElementAtOrDefault(i);
                if (secondSlot != null && firstSlot != null)
                {
                    var secondClothesEntity = secondSlot.GetClothesEntity();
                    var firstClothesEntity = firstSlot.GetClothesEntity();
                    // The match compares clothes data ids, and the value stored is the second
                    // look's slot data.
                    if (firstClothesEntity != null && secondClothesEntity != null && secondClothesEntity.Data.Id == firstClothesEntity.Data.Id)
                        result[i] = secondSlotsEntity[i].Data;
                    else
                        result[i] = null;
                }
                else
                    result[i] = null;
            }
            return result;
        }

        public static IEntity CreateLook<T, TData>(Part parent, IEnumerable<ClothesData> clothesData) where T : Part where TData : DataObject
        {
            var dataService = Registry.GetService<IDataService>();
            var look = ModelUtility.CreateEntity<T, TData>(parent.GetComponent<IEntity>(), null);
            foreach (var slotData in dataService.GetData<SlotData>())
            {
                var slotEntity = ModelUtility.CreateEntity<SlotEntity, SlotData>(look, slotData);
                // This takes the first clothes entry whose UseSlot is this slot definition; a slot
                // with no match keeps an empty slot entity.
                var clothes = clothesData.Where(o => o.UseSlot == slotData).FirstOrDefault();
                if (clothes != null)
                {
                    ModelUtility.CreateEntity<ClothesEntity, ClothesData>(slotEntity, clothes);
                }
            }

            return look.GetComponent<IEntity>();
        }
    }
}
