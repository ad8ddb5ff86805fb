/*
 * Keeps the slot views under a look in drawing order and hides the slots that worn clothes
 * disable. Init takes the look, collects the child SlotEntityView components and listens to their
 * Changed events. Each change reruns InvalidateSlots, which copies slot indexes from the look's
 * order list, reorders siblings and recomputes visibility.
 */
using System.Linq;
using Model;
using UnityEngine;

namespace UI.Room
{
    public class LookEntityView : MonoBehaviour
    {
        [InspectedProperty]
        private SlotEntityView[] slotEntityViews = new SlotEntityView[0];

        [InspectedProperty]
        public LookEntity Look { get; private set; }

        [FromRegistry]
        private CurrentClothesInventoryService currentClothesInventoryService;

        private void Awake()
        {
            Resolver.Resolve(this);
        }

        public void Init(LookEntity lookEntity, ClothesData[] pinClothes)
        {
            // The previous child views are unsubscribed before the array is replaced, so old views
            // stop triggering this view.
            RemoveHandlers();
            Look = lookEntity;
            slotEntityViews = GetComponentsInChildren<SlotEntityView>();
            AddHandlers();
            InvalidateSlots();
        }

        private void AddHandlers()
        {
            RemoveHandlers();
            foreach (var slot in slotEntityViews)
                slot.Changed += OnChanged;
        }

        private void OnChanged(SlotEntityView slot)
        {
            InvalidateSlots();
        }

        private void InvalidateSlots()
        {
            foreach (var slotOrder in Look.LookInfo.SlotOrderList)
            {
                var slot = slotEntityViews.FirstOrDefault(x => x.ClothesData != null && x.ClothesData.Id == slotOrder.ClothesDataId);
                if(slot == null)
                    continue;
                // This writes onto the shared ClothesData object; clothes not named in the order
                // list keep their existing SlotIndex.
                slot.ClothesData.SlotIndex = slotOrder.Index;
            }

            // Views without clothes sort as index 0, and OrderBy keeps ties in their current
            // order.
            slotEntityViews = slotEntityViews.OrderBy(x => x.ClothesData == null ? 0 : x.ClothesData.SlotIndex).ToArray();

            foreach (var slot in slotEntityViews)
            {
                // Moving each view to the end, in sorted order, leaves the sibling order equal to
                // the sorted order.
                slot.transform.SetAsLastSibling();
                slot.SetVisible(true);
            }

            // Hiding runs only after every view has been shown, so a slot disabled by any worn
            // clothes stays hidden whatever order the views come in.
            foreach (var slot in slotEntityViews)
            {
                var disableSlots = GetDisableSlots(slot.Entity.ClothesId);
                foreach (var disableSlot in disableSlots)
                {
                    var otherSlot = slotEntityViews.FirstOrDefault(o=> o.Entity.Data == disableSlot);
                    if (otherSlot != null)
                        otherSlot.SetVisible(false);
                }
            }
        }

        private SlotData[] GetDisableSlots(Protocol.Id clothesId)
        {
            // Clothes not found in the current inventory disable nothing.
            var clothsEntity = currentClothesInventoryService.Current.Items.FirstOrDefault(o => o.ClothesInfo != null && o.ClothesInfo.Id == clothesId);
            if (clothsEntity == null)
                return new SlotData[0];
            return clothsEntity.Data.DisableSlots;
        }

        private void RemoveHandlers()
        {
            foreach (var slot in slotEntityViews)
                slot.Changed -= OnChanged;
        }
    }
}
