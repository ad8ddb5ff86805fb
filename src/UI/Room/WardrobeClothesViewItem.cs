/*
 * Drives one tile in the wardrobe clothes list. It builds a scaled preview of the assigned clothes
 * entity under itemParent and shows the shop, atelier and edit buttons according to the entity's
 * data. Assigning ClothesEntity moves the entity's Changed subscription and rebuilds the preview,
 * or only re-evaluates the lock when the new entity IsSame as the old one. A click is dropped when
 * there is no entity or the current look blocks the item, and items with a sell price raise
 * NeedOpenPopup instead of the normal click. Locked tiles route the background button to an
 * unblock popup, and success there unlocks the tile in place.
 */
using System;
using System.Linq;
using UI.Atelier;
using UI.General.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Services;
using Protocol;
using Model;
using UniRx;
using UniRx.Triggers;

namespace UI.Room
{
    public class WardrobeClothesViewItem : ClickableButton<WardrobeClothesViewItem>
    {
        public event Action<WardrobeClothesViewItem> EditClicked;
        public event Action<WardrobeClothesViewItem> NeedOpenPopup;

        [FromRegistry] private CurrentLookService currentLookService;
        [SerializeField] private ButtonWithEvent EditButton;
        [SerializeField] private Image _buttonBgRenderer;
        [SerializeField] private Image _checkImage;
        private bool _chosen;
        /// <summary>
        /// Reference size for preview scaling in UpdateClothesEntity. A preview whose larger side
        /// is below this value is shrunk in proportion, and one at or above it stays at scale 1.
        /// </summary>
        public float RelativeSizeInPixel = 1000;
        [InspectedProperty]
        private ClothesEntity _clothesEntity;
        [FromRegistry] private AnalyticsService _analyticsService;
        [FromRegistry] private ErrorMessageBoxService errorMessageBoxService;
        /// <summary>
        /// The preview instance currently parented under itemParent. It is destroyed and replaced
        /// on each rebuild.
        /// </summary>
        private GameObject _clothesView;
        [SerializeField] private GameObject _suitUpButton;
        [SerializeField] private Transform itemParent;
        [SerializeField] private ButtonWithEvent shopButton;
        [SerializeField] private ButtonWithEvent atelierButton;
        [SerializeField] private ItemBlockView itemBlockView;
        [SerializeField] private GameObject unblockLabel;

        [FromRegistry] private UIService ui;
        [FromRegistry] private WardrobeObserver wardrobeObserver;
        [FromRegistry] private Services.LocalStoreService localStoreService;
        [FromRegistry] private UnblockCheckService unblockCheckService;

        /// <summary>
        /// Setting the entity renames this GameObject to the entity's DataId when info is present,
        /// then either rebuilds the preview or only refreshes the lock state.
        /// </summary>
        public ClothesEntity ClothesEntity
        {
            get
            {
                return _clothesEntity;
            }
            set
            {
                var oldEntity = _clothesEntity;
                _clothesEntity = value;
                if (_clothesEntity != null && _clothesEntity.ClothesInfo != null)
                {
                    name = _clothesEntity.ClothesInfo.DataId;
                }
                // The subscription moves only when the reference changes, so assigning the same
                // object again does not attach OnChanged a second time, and later edits to the
                // entity rebuild the preview.
                if (oldEntity != _clothesEntity)
                {
                    if (oldEntity != null)
                    {
                        oldEntity.Changed -= OnChanged;
                    }
                    _clothesEntity.Changed += OnChanged;
                }
                if(oldEntity != null)
                {
                    // A different object that IsSame reports equal keeps the old preview without
                    // rebuilding it; its lock and parent block are worked out for the current look.
                    if (oldEntity.IsSame(_clothesEntity))
                    {
                        UpdateLockState();
                        return;
                    }
                }

                UpdateClothesEntity();
            }
        }

        private void OnChanged(ClothesEntity obj)
        {
            UpdateClothesEntity();
        }

        /// <summary>
        /// WardrobeClothesView.OnClicked fills this with the slot's clothes just before this tile's
        /// clothes are equipped.
        /// </summary>
        public ClothesEntity PreviousClothesEntity { get; set; }

        public bool Chosen
        {
            get
            {
                return _chosen;
            }
            set
            {
                _chosen = value;
                // Unity object truthiness applies here: a missing or destroyed Image counts as
                // false, so the value is still stored and only a warning is logged.
                if (_checkImage)
                {
                    _checkImage.gameObject.SetActive(value);
                }
                else
                {
                    Debug.LogWarning("CheckImage do not set");
                }
            }
        }

        /// <summary>
        /// Looks up the shop inventory entry with the same data id as the assigned entity, or null
        /// when this clothes is not in the shop inventory. The search runs again on every access.
        /// </summary>
        private ShopClothesEntity ShopClothesEntity
        {
            get
            {
                return wardrobeObserver.Entity.ShopClothesInventory.Items.FirstOrDefault(x => x.Data.Id == ClothesEntity.Data.Id);
            }
        }

        /// <summary>
        /// The checks run in order: no entity, then blocked by the current look, then shop price.
        /// Only a shop entry with a positive crystal or score sell price diverts to NeedOpenPopup;
        /// with both prices at 0 the click falls through to FireClicked.
        /// </summary>
        protected override void OnClick()
        {
            if (ClothesEntity == null)
            {
                return;
            }

            if (IsBlockedByParent)
            {
                return;
            }

            if (ShopClothesEntity != null)
            {
                if (ShopClothesEntity.ShopClothesInfo.SellCrystalPrice > 0 || ShopClothesEntity.ShopClothesInfo.SellScorePrice > 0)
                {
                    NeedOpenPopup.Dispatch(this);
                    return;
                }
            }

            FireClicked();
        }

        public void OnAtelierClick()
        {
            // The atelier state is found by matching the AtelierUI type name inside each state's
            // ToString text, and the entity is handed over after the state switch.
            var atelierState = ui.States.FirstOrDefault(x => x.ToString().Contains(typeof(Atelier.AtelierUI).Name));
            if (atelierState != null)
            {
                ui.GoToState(atelierState);
                atelierState.GetComponent<Atelier.AtelierUI>().ClothesEntity = this.ClothesEntity;
            }
            else
            {
                Debug.Log("Atelier state is not found");
            }
            // FireClicked runs whether or not the atelier state was found.
            FireClicked();
        }

        public void OnPurchaseClick()
        {
            if (_clothesEntity != null)
            {
                var wce = _clothesEntity.GetComponent<ClothesEntity>();
                if (wce != null)
                {
                    // Every link is handled in turn: it is escaped with Escape, tracked with
                    // analytics under the entity id and the unescaped link, then opened with
                    // Application.OpenURL.
                    foreach (var to in wce.Data.LinkToPurchase)
                    {
                        string url = to.Escape();
                        Debug.Log("Try Purchase '" + url + "'");
                        _analyticsService.TrackTalririaClicked(wce.Data.Id, to);
                        Application.OpenURL(url);
                    }

                }
                else
                {
                    Debug.LogWarning("wce == null");
                }
            }
            else
            {
                Debug.LogWarning("_clothesEntity == null");
            }
        }

        private void OnEditButtonClicked()
        {
            EditClicked.Dispatch(this);
        }

        private void UpdateClothesEntity()
        {
            Debug.Log("Create " + name);
            // Any earlier preview is destroyed before the new one is created, so the tile holds at
            // most one.
            if (_clothesView)
            {
                Destroy(_clothesView.gameObject);
            }

            _buttonBgRenderer.enabled = true;
            if (_clothesEntity != null)
            {
                var clothesEntity = _clothesEntity.GetComponent<ClothesEntity>();
                Rect refRect;
                // CreateGameObject also reports the preview's reference rect, which sets the scale
                // below.
                _clothesView = clothesEntity.CreateGameObject(true, out refRect, true);
                _clothesView.transform.SetParent(itemParent, false);
                // As the first sibling, the preview is drawn beneath the tile's other children
                // under itemParent.
                _clothesView.transform.SetAsFirstSibling();
                // For example, a 500 by 300 rect with RelativeSizeInPixel 1000 gives min(1,
                // 500/1000) = 0.5. A 2000 px side gives min(1, 2) = 1, so previews are never
                // enlarged.
                var scaleFactor = Mathf.Min(1, Mathf.Max(refRect.width, refRect.height) / RelativeSizeInPixel);
                _clothesView.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                if (shopButton)
                {
                    shopButton.gameObject.SetActive(clothesEntity.Data.LinkToPurchase.Length > 0);
                    // Removing before adding keeps a single handler when the tile is rebuilt for
                    // another entity.
                    shopButton.JustClicked -= OnPurchaseClick;
                    shopButton.JustClicked += OnPurchaseClick;
                }
                if (atelierButton)
                {
                    atelierButton.gameObject.SetActive(clothesEntity.IsAtelier());
                    atelierButton.JustClicked -= OnAtelierClick;
                    atelierButton.JustClicked += OnAtelierClick;
                }

                if (EditButton)
                {
                    EditButton.gameObject.SetActive(ModelUtility.IsClothesMutable(clothesEntity.ClothesInfo));
                    EditButton.JustClicked -= OnEditButtonClicked;
                    EditButton.JustClicked += OnEditButtonClicked;
                    EditButton.gameObject.SetActive(false);
                }
                UpdateLockState();
            }
        }

        /// <summary>
        /// A tile is locked only when its data id is in the stored ShopDataIdList and the unblock
        /// service reports not unlocked. A locked tile shows the unblock label, hides the suit-up
        /// button and is not interactable. The final interactable state also requires that the
        /// current look does not block the item.
        /// </summary>
        private void UpdateLockState()
        {
            Interactable = true;
            var isItemBeenShop = localStoreService.Settings.ShopDataIdList.Contains(_clothesEntity.Data.Id);
            var locked = isItemBeenShop && !unblockCheckService.IsUnlocked;
            unblockLabel.SetActive(locked);
            _suitUpButton.SetActive(!locked);
            Interactable = !locked;

            // The background button is off by default and enabled only for locked tiles, where a
            // click opens the unblock popup.
            _buttonBgRenderer.GetComponent<ButtonWithEvent>().Interactable = false;
            if (locked)
            {
                _buttonBgRenderer.GetComponent<ButtonWithEvent>().Interactable = true;
                // Removing before adding keeps one ShowUnblockPopup handler across repeated lock
                // updates.
                _buttonBgRenderer.GetComponent<ButtonWithEvent>().JustClicked -= ShowUnblockPopup;
                _buttonBgRenderer.GetComponent<ButtonWithEvent>().JustClicked += ShowUnblockPopup;
            }

            Interactable = !IsBlockedByParent && Interactable;
        }

        /// <summary>
        /// Asks the item block view whether the current wardrobe look blocks this entity. OnClick
        /// uses it to drop clicks, and UpdateLockState uses it to turn off interaction.
        /// </summary>
        public bool IsBlockedByParent
        {
            get
            {
                return itemBlockView.CheckBlock(currentLookService.CurrentWardrobeLook, _clothesEntity);
            }
        }

        private void ShowUnblockPopup()
        {
            // TryUnblock(true) returns an observable. Results other than Buy or Watch leave the
            // tile locked, and an error is shown through the message box service.
            unblockCheckService.TryUnblock(true).Subscribe(success =>
            {
                // A purchase or a watched video unlocks the tile in place, without a rebuild.
                if (success == UnblockState.Buy || success == UnblockState.Watch)
                {
                    _buttonBgRenderer.GetComponent<ButtonWithEvent>().Interactable = false;
                    unblockLabel.SetActive(false);
                    _suitUpButton.SetActive(true);
                    Interactable = true;
                    errorMessageBoxService.Show(success);
                }
            }, error =>
            {
                errorMessageBoxService.Show(error);
            });
        }
    }
}
