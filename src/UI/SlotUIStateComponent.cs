/*
 * Builds the row of slot buttons for the slots that the current clothes inventory uses, and turns
 * clicks into slot selection. While the state is active, it follows the inventory's Changed event
 * and rebuilds the buttons, sorted by the studio button order, plus an optional custom button with
 * no slot data. A click points CurrentSlotService at the matching slot of the current look and
 * raises SlotButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using Protocol;
using Services;
using UI.Room;
using UnityEngine;
using Utils;

namespace UI
{
    public class SlotUIStateComponent : UIStateComponent
    {
        public enum SlotType
        {
            None, Studio, MakeUp, Atelier
        };

        [FromRegistry]
        private CurrentLookService lookService;

        [FromRegistry]
        private CurrentSlotService slotService;

        [FromRegistry]
        private IDataService dataService;

        [SerializeField]
        private GameObject slotPrefab;
        
        [SerializeField]
        private SlotButton blockedSlotPrefab;

        [SerializeField]
        private bool _hasBlockedSlots = true;

        [SerializeField]
        private Transform slotsParent;

        [SerializeField]
        private Sprite customSlotSprite;

        private SlotOrderData slotOrderData;

        private List<SlotButton> _slotsButtons = new List<SlotButton>();
        
        [FromRegistry]
        private CurrentClothesInventoryService currentClothesInventoryService;

        public Action OnChanged;

        public event Action<SlotData> SlotButtonClicked;

        protected virtual void FireSlotButtonClicked(SlotData slotData)
        {
            var handler = SlotButtonClicked;
            if (handler != null) handler(slotData);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The direct call builds buttons for the inventory already set on entry; later
            // replacements arrive through the event.
            currentClothesInventoryService.Changed += OnClothesInventoryChanged;
            OnClothesInventoryChanged(currentClothesInventoryService.Current);
            Show();
        }

        private void OnClothesInventoryChanged(IInventory<ClothesEntity> clothesInventory)
        {
            // A missing inventory leaves the existing buttons untouched.
            if (clothesInventory == null)
                return;
            OnClothesInventoryChanged(clothesInventory.Items);
        }

        private void OnClothesInventoryChanged(IEnumerable<ClothesEntity> clothesEntityItems)
        {
            clothesEntityItems = clothesEntityItems.ToList();
            ChangeSlots(clothesEntityItems.GetUsedSlots());
        }

        public override bool Interactable
        {
            get { return base.Interactable; }
            set
            {
                base.Interactable = value;
                // Enabling interaction rebuilds all buttons from the current inventory; disabling
                // leaves them as they are.
                if (value)
                    OnClothesInventoryChanged(currentClothesInventoryService.Current);
            }
        }
        
        public override void OnExit()
        {
            base.OnExit();
            currentClothesInventoryService.Changed -= OnClothesInventoryChanged;
        }

        public void SetCurrentSlotData(SlotData slotData)
        {
            // Selects a slot as if its button had been clicked. Passing null matches the custom
            // button, whose slot data is null, and so clears the current slot. Slot data with no
            // button does nothing.
            var slotButton = _slotsButtons.FirstOrDefault(x => x.SlotData == slotData);
            if (slotButton == null)
                return;
            OnSlotButtonClicked(slotButton);
        }

        #region SlotButton methods

        private void OnSlotButtonClicked(SlotButton slotButton)
        {
            // The custom button has no slot data, so a click on it clears the selected slot entity
            // and reports null.
            if (slotButton.SlotData == null)
            {
                slotService.SlotEntity = null;
                FireSlotButtonClicked(null);
                return;
            }

            var look = lookService.CurrentWardrobeLook;
            // Without a current look the click is still reported, but the selected slot entity
            // stays unchanged.
            if (look == null)
            {
                FireSlotButtonClicked(slotButton.SlotData);
                return;
            }

            var lookEntity = look.GetComponent<IEntity>();

            // Each child's SlotEntity data is matched by reference; if none matches, a warning is
            // logged and no click event is raised.
            var entity = lookEntity.Children.FirstOrDefault(x => x.GetComponent<SlotEntity>().Data == slotButton.SlotData);
            if (entity == null)
            {
                Debug.LogWarning("There is no slot with such tag on current look.");
                return;
            }
            slotService.SlotEntity = entity.GetComponent<SlotEntity>();
            FireSlotButtonClicked(slotButton.SlotData);
        }

        #endregion

        public void ChangeSlots(IEnumerable<SlotData> usedSlots)
        {
            usedSlots = usedSlots.ToArray();

            // Old buttons are destroyed and forgotten before the empty check, so an empty set leaves
            // no buttons shown or held.
            Helper.RemoveChildren(slotsParent);
            _slotsButtons.Clear();

            if(usedSlots == null || !usedSlots.Any())
            {
                Debug.LogWarning("There are no any slotData");
                return;
            }

            // Only the first SlotOrderData entry is used, and only its studio order.
            slotOrderData = dataService.GetData<SlotOrderData>().First();

            var orderData = slotOrderData.StudioButtonOrder;
            foreach (var slotData in SlotDataUtility.SortByOrder(usedSlots, orderData))
            {
                AddSlot(slotData);
            }

            if (customSlotSprite != null)
            {
                // The custom button is added after the sorted buttons, so it always comes last.
                AddCustomSlot();
            }
            // OnChanged is dispatched only after a non-empty rebuild; the empty case returns
            // earlier without it.
            DispatchUtility.Dispatch(OnChanged);
        }

        private void AddCustomSlot()
        {
            AddSlot(null, customSlotSprite);
        }

        public void AddSlot(SlotData slotData, Sprite customSprite = null)
        {            
            var genericSlot = Instantiate(slotPrefab);
            genericSlot.transform.SetParent(slotsParent, false);
            var slotButton = genericSlot.GetComponent<SlotButton>();

            slotButton.Clicked += OnSlotButtonClicked;
            // The setter fills in the icon or the label; a custom sprite, if given, then replaces
            // the image and hides the label.
            slotButton.SlotData = slotData;
            if (customSprite != null)
            {
                slotButton.SetCustomSlotData(customSprite);
            }

            _slotsButtons.Add(slotButton);
        }

        public void AddBlockedSlot(SlotData slotData)
        {
            // Blocked buttons come from their own prefab and send clicks to OnBlockedClicked
            // instead of slot selection.
            var slotButton = Instantiate(blockedSlotPrefab);
            slotButton.transform.SetParent(slotsParent, false);
            slotButton.SlotData = slotData;
            slotButton.Clicked += OnBlockedClicked;
            _slotsButtons.Add(slotButton);
        }

        private void OnBlockedClicked(SlotButton slotButton)
        {
        }

        /// <summary>
        /// These toggle only the button container, not this component or its event subscriptions.
        /// </summary>
        public void Hide()
        {
            slotsParent.gameObject.SetActive(false);
        }

        public void Show()
        {
            slotsParent.gameObject.SetActive(true);
        }

        public void SetActive(bool isActive)
        {
            slotsParent.gameObject.SetActive(isActive);
        }

        public void RemoveSlotButton(SlotButton slotButton)
        {
            // The button is removed from the list as well as destroyed, so later lookups such as
            // SetCurrentSlotData no longer find it.
            _slotsButtons.Remove(slotButton);
            Destroy(slotButton.gameObject);
        }

        public void ShineSlots(SlotData[] unusedSlots)
        {
            // Slot data is compared by reference; a null entry in the array would also match the
            // custom button.
            var buttons = _slotsButtons.Where(x => unusedSlots.Any(y => y == x.SlotData));
            foreach (var slotButton in buttons)
            {
                slotButton.Shine();
            }
        }
    }
}
