/*
 * Renders one slot of a look. SlotEntityView follows a SlotEntity, and when the entity reports a
 * change, Init rebuilds the child object from the stored default clothes and rectangle. A filled
 * slot is drawn from the matching clothes entity in the current inventory, and an empty slot from
 * a default clothes entry for that slot. A completed rebuild raises Changed for listeners such as
 * the look view.
 */
using System;
using System.Linq;
using Model;
using UnityEngine;
using Services;
using Utils;

namespace UI
{
    public static class SlotEntityExtensions
    {
        public static GameObject CreateGameObject(this SlotEntity slot, ClothesData[] defaultClothes, Nullable<Rect> parentRect)
        {
            // Adding SlotEntityView while constructing the active object runs its Awake, which
            // resolves the injected services before Init uses them.
            var gameObject = new GameObject("Slot " + slot.GetComponent<IEntity>().Id, typeof(SlotEntityView));
            gameObject.GetOrAddRectTransform();
            var view = gameObject.GetComponent<SlotEntityView>();
            view.Init(defaultClothes, slot, parentRect);
            return gameObject;
        }

        public static Rect Rect(this FigureData figureData)
        {
            var offset = figureData.Sprite.Offset;
            // Offset gives the position and Size gives the width and height. For example, offset
            // (10, 20) with size (100, 50) gives a rect from (10, 20) to (110, 70).
            return new Rect(offset.x, figureData.Sprite.Offset.y, figureData.Sprite.Size.x, figureData.Sprite.Size.y);
        }
    }

    public class SlotEntityView : MonoBehaviour
    {
        [InspectedProperty]
        private SlotEntity slotEntity;

        private Rect? parentRect;
        private ClothesData[] defaultClothes;

        [FromRegistry]
        private CurrentClothesInventoryService currentClothesInventory;

        public SlotEntity Entity 
        {
            get { return slotEntity; }
            private set 
            {
                // Swapping entities moves the Changed subscription from the old entity to the new
                // one; assigning the same entity leaves it as it is.
                if (slotEntity == value)
                    return;

                if (slotEntity != null)
                    RemoveHandlers();

                slotEntity = value;

                if (slotEntity != null)
                    AddHandlers();
            }
        }

        [InspectedProperty]
        public ClothesData ClothesData { get; set; }

        private void OnChanged(SlotEntity obj)
        {
            Init(defaultClothes, slotEntity, parentRect);
        }

        private void OnDestroy()
        {
            RemoveHandlers();
        }

        private void RemoveHandlers()
        {
            var entity = Entity;
            if (entity != null)
                entity.Changed -= OnChanged;
        }

        private void AddHandlers()
        {
            // Removing first keeps a single subscription even if AddHandlers runs twice for the
            // same entity.
            RemoveHandlers();
            var entity = Entity;
            if (entity != null)
                entity.Changed += OnChanged;
        }

        private void Awake()
        {
            Resolver.Resolve(this);
        }

        public void Init(ClothesData[] defaultClothes, SlotEntity slotEntity, Nullable<Rect> parentRect)
        {
            Entity = slotEntity;
            this.parentRect = parentRect;
            var cd = defaultClothes.ToList();
            // A sorted copy is kept for later rebuilds on entity changes; the caller's array
            // itself is not reordered.
            cd.Sort((a,b) => a.SlotIndex.CompareTo(b.SlotIndex));
            this.defaultClothes = cd.ToArray();
            Helper.RemoveChildren(transform);
            var id = slotEntity.ClothesId;
            

            if (id != Protocol.Id.Empty) // If slot is not empty (empty slot - slot that have not any clothes on)
            {
                var inventory = currentClothesInventory.Current;
                if (inventory == null)
                {
                    Debug.LogError("Current Clothes Inventory == null - set service before creating looks");
                    // Both failures return before FireChanged, so listeners hear nothing about a
                    // slot that was not drawn, and ClothesData keeps its previous value.
                    return;
                }
                var clothesEntity = inventory.Items.FirstOrDefault(o => o.ClothesInfo.Id == id);

                if (clothesEntity == null)
                {
                    Debug.LogError("Can't find clothes entity with such id " + id + " - maybe you should change currentClothesInventory.Current to correct data?");
                    return;
                }
                ClothesData = clothesEntity.Data;
                var obj = parentRect == null
                    ? clothesEntity.CreateGameObject(false, false)
                    : clothesEntity.CreateGameObject(parentRect.Value, false, true);
                obj.transform.SetParent(transform, false);
            }
            else
            {
                var slotData = slotEntity.Data;
                // The search runs over the caller's unsorted array, so when several defaults share
                // this slot, the first one passed wins. With none, ClothesData becomes null and
                // nothing is drawn.
                var clothesData = defaultClothes.FirstOrDefault(x => x != null && x.UseSlot == slotData);
                ClothesData = clothesData;
                if (clothesData != null)
                {
                    // Without a parent rect, a zero-size rect at the origin is passed.
                    var obj = clothesData.CreateGameObjectByData(parentRect == null ? Rect.MinMaxRect(0, 0, 0, 0) : parentRect.Value);
                    obj.transform.SetParent(transform, false);
                }
            }

            FireChanged();
        }

        

        public void SetVisible(bool value)
        {
            gameObject.SetActive(value);
        }

        public event Action<SlotEntityView> Changed;

        protected virtual void FireChanged()
        {
            var handler = Changed;
            if (handler != null) handler(this);
        }
    }
}
