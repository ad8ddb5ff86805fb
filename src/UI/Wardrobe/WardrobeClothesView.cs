/*
 * Shows the clothes list for one slot of a target look and equips the clothes the user picks.
 * Show(true, slot, look) filters the inventory for that slot, with makeup looks using their own
 * check. It sorts ids not in the stored shop list first and then by id, collapses entries that
 * share a DataId, and spawns factory tiles one every 0.03 seconds. Show(false, ...) saves the
 * scroll position per slot tag and clears the selected slot. Inventory changes rebuild the list
 * while the view is active, a tile click equips its clothes and closes the view, and edit, popup
 * and second-click events are raised again to this view's listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UI.General.Buttons;
using UI.Room;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UI.Wardrobe
{
    public class WardrobeClothesView : MonoBehaviour, Atelier.IEventHandlers
    {
        public event Action<WardrobeClothesView, WardrobeClothesViewItem> EditClicked;
        [SerializeField] private ButtonWithEvent[] CloseButtons;
        public event Action<WardrobeClothesView, WardrobeClothesViewItem> NeedOpenPopup;
        public event Action<WardrobeClothesViewItem> SecondClick;

        [SerializeField] private ClothesFactory _clothesFactory;
        [SerializeField] private Transform _itemRoot;
        [SerializeField] private GameObject[] hideOnShow;
        /// <summary>
        /// The inventory being listed, whose Changed event triggers UpdateView. It is set through
        /// SetInventory, which moves the handler.
        /// </summary>
        private IInventory<ClothesEntity> inventory;
        [SerializeField] private ButtonWithEvent atelierDefaultViewItemPrefab;
        [SerializeField] private UIState atelierUI;

        [FromRegistry] private Services.LocalStoreService localStoreService;
        [FromRegistry] private PopupManager popupManager;
        [FromRegistry] private UIService ui;
        [FromRegistry] private CurrentSlotService slotService;
        /// <summary>
        /// Saved _itemRoot positions keyed by slot tag, with the empty string used when no slot is
        /// set. Entries are written when the slot changes or the view hides, and
        /// RestoreScrollPosition reads them.
        /// </summary>
        private Dictionary<string, Vector2> ScrollPositions = new Dictionary<string,Vector2>();
        /// <summary>
        /// Holds the current slot. Its SlotData decides which items pass the filter and which
        /// scroll key is used.
        /// </summary>
        private SlotFilter _filter = new SlotFilter();
        private GameObject _atelierDefaultViewItem;

        /// <summary>
        /// Holds the staggered spawn and scroll-restore subscriptions. UpdateView clears it so a
        /// new rebuild stops the previous one.
        /// </summary>
        private CompositeDisposable itemCreation = new CompositeDisposable();
        private LookEntity _targetLook;
        /// <summary>
        /// Amount subtracted from _itemRoot's local position on each frame of a scroll restore.
        /// </summary>
        [SerializeField] private Vector3 scrollSpeed = new Vector3(10, 0);
        /// <summary>
        /// Tiles taken from the factory for the current list. HideAllItems releases them and
        /// empties the list.
        /// </summary>
        private List<WardrobeClothesViewItem> Clothes = new List<WardrobeClothesViewItem>();

        /// <summary>
        /// RemoveHandlers runs first, so repeated calls from OnEnable and SetInventory do not stack
        /// handlers.
        /// </summary>
        public void AddHandlers()
        {
            RemoveHandlers();
            if (inventory != null)
            {
                inventory.Changed += OnInventoryChanged;
            }
            foreach (var button in CloseButtons)
            {
                button.JustClicked += OnCloseClicked;
            }
        }

        public void RemoveHandlers()
        {
            if(inventory != null)
            {
                inventory.Changed -= OnInventoryChanged;
            }
            foreach (var button in CloseButtons)
            {
                button.JustClicked -= OnCloseClicked;
            }
        }

        protected virtual void FireEditClicked(WardrobeClothesViewItem item)
        {
            var handler = EditClicked;
            if (handler != null)
            {
                handler(this, item);
            }
        }
        protected virtual void FireNeedOpenPopup(WardrobeClothesViewItem item)
        {
            var handler = NeedOpenPopup;
            if (handler != null)
            {
                handler(this, item);
            }
        }
        protected virtual void FireSecondClick(WardrobeClothesViewItem itemView)
        {
            var handler = SecondClick;
            if (handler != null)
            {
                handler(itemView);
            }
        }

        /// <summary>
        /// Drops SecondClick subscribers and detaches from the inventory and the close buttons.
        /// </summary>
        private void OnDestroy()
        {
            SecondClick = null;
            RemoveHandlers();
        }

        private void OnInventoryChanged(IInventory<ClothesEntity> sender)
        {
            UpdateView();
        }

        /// <summary>
        /// Ignored when no target look is set. Otherwise it finds the child slot of the target look
        /// whose data equals the clothes' UseSlot, makes it the selected slot and puts the clothes
        /// into it. The view then closes, and SecondClick fires only when the selected slot now
        /// holds this clothes' id.
        /// </summary>
        private void OnClicked(WardrobeClothesViewItem viewItem)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogFormat("Chosen: {0}", viewItem.ClothesEntity.Data.Id);
            }
            if (_targetLook == null)
            {
                return;
            }

            // 현재 선택한 슬롯
            var slotToEquip = slotService.SlotEntity;
            // 이전에 선택한 옷이력 저장
            viewItem.PreviousClothesEntity = slotToEquip.GetClothesEntity();
            // 선택한 옷 착용
            slotService.SlotEntity = _targetLook.GetComponent<IEntity>()
                .Children.FirstOrDefault(x => x.GetComponent<SlotEntity>().Data == viewItem.ClothesEntity.Data.UseSlot)
                    .GetComponent<SlotEntity>();
            slotService.SlotEntity.ChangeItem(viewItem.ClothesEntity);
            viewItem.Chosen = CheckChosen(viewItem.ClothesEntity);
            popupManager.Close();
            Show(false, null, null);
            if(viewItem.Chosen)
            {
                FireSecondClick(viewItem);
            }
        }

        private void OnNeedOpenPopup(WardrobeClothesViewItem item)
        {
            FireNeedOpenPopup(item);
        }

        private void OnEnable()
        {
            AddHandlers();
            popupManager.Show(null);
        }

        /// <summary>
        /// Disabling also runs Show(false, ...), which saves the scroll position and clears the
        /// selected slot.
        /// </summary>
        private void OnDisable()
        {
            RemoveHandlers();
            Show(false, null, null);
        }

        /// <summary>
        /// Close buttons and the Escape key both end here: the popup manager closes and the view
        /// hides.
        /// </summary>
        private void OnCloseClicked()
        {
            popupManager.Close();
            Show(false, null, null);
        }

        private void OnEditClicked(WardrobeClothesViewItem wardrobeClothesViewItem)
        {
            FireEditClicked(wardrobeClothesViewItem);
        }

        private void Awake()
        {
            Resolver.Resolve(this);
        }

        /// <summary>
        /// Detaches from the previous inventory before switching. A null inventory leaves no
        /// handlers attached, close buttons included, and UpdateView then does nothing.
        /// </summary>
        public void SetInventory(IInventory<ClothesEntity> current)
        {
            RemoveHandlers();
            inventory = current;
            if (inventory == null)
                return;
            AddHandlers();
        }

        /// <summary>
        /// Nothing happens while the view is inactive. Otherwise pending spawn and scroll
        /// subscriptions are cancelled before the filtered, sorted list is shown.
        /// </summary>
        private void UpdateView()
        {
            if(inventory == null)
            {
                return;
            }

            if(!gameObject.activeSelf)
            {
                return;
            }

            var clothesEntities = FilterAndSort();
            itemCreation.Clear();
            ShowItems(clothesEntities.ToList());
        }

        /// <summary>
        /// Makeup looks filter with CheckMakeUp against the target look, and other looks use the
        /// slot filter with the entity and its atelier flag. _targetLook must be set before this
        /// runs.
        /// </summary>
        private IEnumerable<ClothesEntity> FilterAndSort()
        {
            var all = inventory.Items.ToArray();
            ClothesEntity[] filtered;
            if (_targetLook.Data.IsMakeUp)
            {
                filtered = all.Where(x => _filter.CheckMakeUp(x, _targetLook)).ToArray();
            }
            else
            {
                filtered = all.Where(itemEntity => _filter != null && _filter.Check(itemEntity.Entity(),itemEntity.IsAtelier())).ToArray();
            }



            return SortItems(filtered);
        }

        /// <summary>
        /// With no items, only the default atelier tile is added, with isThereCustomClothes false.
        /// Otherwise duplicates are removed and the scroll restore starts. Zip with a 0.03 s
        /// interval then releases one entity per tick, so 20 tiles take about 0.6 s. On completion,
        /// the default atelier tile is appended if the first item is an atelier one.
        /// </summary>
        private void ShowItems(List<ClothesEntity> filteredItems)
        {
            if (filteredItems.Count < 1)
            {
                AddAtelierDefaultChild(false);
                return;
            }
            var resultToShow = RemoveDuplicates(filteredItems);
            RestoreScrollPosition();

            var toObservable = resultToShow.ToObservable();
            Observable.Zip(Observable.Interval(TimeSpan.FromSeconds(0.03f)), toObservable, (l, r) => r)
                .Subscribe(ShowOrCreate, (e) =>
                    {
                    },
                    () =>
                    {
                        if (filteredItems[0].IsAtelier())
                        {
                            AddAtelierDefaultChild(true);
                        }
                    })
                .AddTo(itemCreation);
        }

        /// <summary>
        /// Each spawned tile is tracked in Clothes so that HideAllItems can release it later.
        /// </summary>
        private void ShowOrCreate(ClothesEntity clothesEntity)
        {
            var clothesItem = _clothesFactory.Get(clothesEntity);
            Clothes.Add(clothesItem);
            ShowItem(clothesItem, true);
        }

        /// <summary>
        /// Groups entries by DataId, and a group of one passes through unchanged. In a larger
        /// group, every entry whose info is not ShopClothesInfo is kept and the shop entries are
        /// dropped; if all entries are shop entries, only the first is kept. For example, one shop
        /// copy and one non-shop copy of a DataId yield only the non-shop copy. Groups keep their
        /// order of first appearance, so the sort order survives.
        /// </summary>
        private List<ClothesEntity> RemoveDuplicates(IEnumerable<ClothesEntity> filteredItems)
        {
            List<ClothesEntity> result = new List<ClothesEntity>();
            var grouped = filteredItems.GroupBy(x => x.ClothesInfo.DataId);
            foreach (var g in grouped)
            {
                if (g.Count() > 1)
                {
                    var shop = g.Where(x => x.ClothesInfo is Protocol.ShopClothesInfo).ToArray();
                    var except = g.Except(shop).ToArray();
                    if (except.Any())
                    {
                        result.AddRange(except);
                    }
                    else if (shop.Any())
                    {
                        result.Add(shop.FirstOrDefault());
                    }
                    else
                    {
                        Debug.LogFormat("No new shop item. But {0}", except.FirstOrDefault());
                    }
                }
                else
                {
                    result.AddRange(g);
                }
            }
            return result;
        }

        /// <summary>
        /// OrderBy on a bool puts false first, so ids missing from ShopDataIdList come before
        /// listed ones, and ties are ordered by Data.Id.
        /// </summary>
        private IEnumerable<ClothesEntity> SortItems(IEnumerable<ClothesEntity> clothesEntites)
        {
            var filteredByBeenShopItem = clothesEntites.OrderBy(x => localStoreService.Settings.ShopDataIdList.Contains(x.Data.Id));
            return filteredByBeenShopItem.ThenBy(x => x.Data.Id).ToArray();
        }

        /// <summary>
        /// If a position was saved for the current slot tag, _itemRoot moves by scrollSpeed each
        /// frame while its x is greater than the saved x, and stops early on a mouse press. For
        /// example, going from x 0 to a saved x of -95 at speed 10 takes 10 frames and ends at
        /// -100.
        /// </summary>
        private void RestoreScrollPosition()
        {
            var key = _filter.SlotData == null ? string.Empty : _filter.SlotData.Tag;
            if (ScrollPositions.ContainsKey(key))
            {
                var target = ScrollPositions[key];
                this.UpdateAsObservable()
                    .TakeWhile(_ => _itemRoot.localPosition.x > target.x && !Input.GetMouseButtonDown(0)
                    )
                    .Subscribe(_ =>
                              {
                                  _itemRoot.localPosition -= scrollSpeed;
                              },
                              _ =>
                              {

                              },
                              () =>
                              {
                              })
                    .AddTo(itemCreation);
            }
        }

        /// <summary>
        /// Does nothing for a null tile or one already in the requested active state, which
        /// prevents attaching or detaching its handlers twice. Showing parents the tile under
        /// _itemRoot, wires its events and places it at index or last. Hiding unwires it,
        /// deactivates it and hands it back through Release.
        /// </summary>
        private void ShowItem(WardrobeClothesViewItem item, bool state, int index = -1)
        {
            if (item == null)
            {
                return;
            }

            if (item.gameObject.activeSelf == state)
            {
                return;
            }

            if (state)
            {
                item.gameObject.SetActive(true);
                item.transform.SetParent(_itemRoot, false);
                item.Clicked += OnClicked;
                item.NeedOpenPopup += OnNeedOpenPopup;
                item.EditClicked += OnEditClicked;
                if (index != -1)
                {
                    item.transform.SetSiblingIndex(index);
                }
                else
                {
                    item.transform.SetAsLastSibling();
                }
            }
            else
            {
                item.Clicked -= OnClicked;
                item.NeedOpenPopup -= OnNeedOpenPopup;
                item.EditClicked -= OnEditClicked;
                item.gameObject.SetActive(false);
                _clothesFactory.Release(item);
            }
        }

        /// <summary>
        /// When the slot changes, the current scroll position is saved under the old slot's tag
        /// before the filter switches.
        /// </summary>
        private void FilterSlot(SlotData targetSlotData)
        {
            if (_filter.SlotData != targetSlotData)
            {
                ScrollPositions[_filter.SlotData == null ? string.Empty : _filter.SlotData.Tag] = _itemRoot.localPosition;
            }
            _filter.SlotData = targetSlotData;
            UpdateView();
        }

        public void Show(bool state, SlotData slotData, LookEntity targetLook)
        {
            // This is read before SetActive so the check below can tell an already open view from
            // one being opened.
            var isActived = gameObject.activeSelf;
            gameObject.SetActive(state);
            _targetLook = targetLook;

            // Objects in hideOnShow always take the opposite state of this view.
            foreach (var o in hideOnShow)
            {
                o.SetActive(!state);
            }

            if (state)
            {
                // 켜질 때 or Slot이 바뀔 때만 Update
                if (slotData == _filter.SlotData)
                {
                    if (isActived)
                    {
                        return;
                    }
                }

                // Releasing the old tiles before filtering means the rebuild starts from an empty
                // list.
                HideAllItems();
                FilterSlot(slotData);
            }
            else
            {
                // Hiding saves the scroll position for the current slot tag and clears the
                // selected slot.
                ScrollPositions[_filter.SlotData == null ? string.Empty : _filter.SlotData.Tag] = _itemRoot.localPosition;
                slotService.SlotEntity = null;
            }
        }

        /// <summary>
        /// True only when a slot is selected, its clothes id is not empty, and that id equals the
        /// clothes' own non-empty info id.
        /// </summary>
        private bool CheckChosen(ClothesEntity clothesEntity)
        {
            if (slotService)
            {
                if (slotService.SlotEntity == null)
                {
                    return false;
                }
                if (slotService.SlotEntity.ClothesId == Protocol.Id.Empty)
                {
                    return false;
                }

                if (slotService == null || clothesEntity.ClothesInfo == null ||
                    clothesEntity.ClothesInfo.Id == Protocol.Id.Empty)
                {
                    return false;
                }

                return slotService.SlotEntity.ClothesId == clothesEntity.ClothesInfo.Id;
            }

            return false;
        }

        /// <summary>
        /// The default atelier tile is created once and reused. Its click handler is attached only
        /// at creation and opens the atelier state with the slot current at click time. The tile is
        /// always moved to last place, and its text depends on whether custom clothes were listed.
        /// </summary>
        private void AddAtelierDefaultChild(bool isThereCustomClothes)
        {
            if (_atelierDefaultViewItem != null)
            {
                _atelierDefaultViewItem.gameObject.SetActive(true);
            }
            else
            {
                _atelierDefaultViewItem = Instantiate(atelierDefaultViewItemPrefab.gameObject);
                _atelierDefaultViewItem.transform.SetParent(_itemRoot, false);
                _atelierDefaultViewItem.transform.localScale = Vector3.one;
                var button = _atelierDefaultViewItem.GetComponent<ButtonWithEvent>();
                button.JustClicked += () =>
                {
                    ui.GoToState(atelierUI);
                    atelierUI.GetComponent<UI.Atelier.AtelierUI>().OpenSlotClothesList(_filter.SlotData);
                };
            }

            _atelierDefaultViewItem.transform.SetAsLastSibling();
            _atelierDefaultViewItem.GetComponent<AtelierDefaultItem>().ShowText(isThereCustomClothes);
        }

        /// <summary>
        /// Releases every tracked tile, hides the default atelier tile and then empties the list.
        /// </summary>
        private void HideAllItems()
        {
            foreach (var clothes in Clothes)
            {
                ShowItem(clothes, false);
            }

            if (_atelierDefaultViewItem)
            {
                _atelierDefaultViewItem.gameObject.SetActive(false);
            }
            Clothes.Clear();
        }

        private void Update()
        {
            // Escape closes the view only while the popup manager reports at least one popup.
            if (Input.GetKeyDown(KeyCode.Escape) && popupManager.Count > 0)
            {
                OnCloseClicked();
            }
        }
    }
}
