/*
 * Atelier state that hosts the garment workshop: entering shows the workshop and an ad, and
 * leaving clears the edited garment and hides the ad. StoreClothes saves the current garment
 * through the wardrobe with input blocked, then dresses the current look in it and returns to the
 * studio.
 */
using UnityEngine;
using UI.General.Buttons;
using Model;
using Protocol;
using Utils;
using UniRx;
using AppodealAds.Unity.Api;

namespace UI.Atelier
{
    public class AtelierUI : UIStateComponent
    {
        public int MaxFreeItemsCount = 10;
        public int AdditionalItemCrystalPrice = 50;

        public ClothesEntity ClothesEntity
        {
            get { return _clothesEntity; }
            set
            {
                _clothesEntity = value;
                // Every assignment, null included, refreshes the workshop view, so OnExit's reset
                // also clears what the workshop shows.
                _workshopView.UpdateToNewClothesEntity();
            }
        }

        [SerializeField] private WorkshopView _workshopView;
        [SerializeField] private TryOnView _tryOnView;

        [FromRegistry] private WardrobeObserver wardrobeObserver;
        [FromRegistry] private EnableInputService enableInputService;
        [FromRegistry] private Services.ErrorMessageBoxService errorMessageBoxService;
        [FromRegistry] private UIService ui;
        [SerializeField] private UIState _studio;
        [FromRegistry] private Services.CurrentLookService currentLookService;
        [FromRegistry] private CurrentClothesInventoryService currentClothesInventoryService;
        [FromRegistry] private Services.LocalStoreService localStoreService;
        [FromThis] private SlotUIStateComponent slotUIStateComponent;

        // The workshop's OK button: its handler there stores, so one click stores once.
        [SerializeField] private ButtonWithEvent _buttonOk;

        private ClothesEntity _clothesEntity;

        public override void OnEnter()
        {
            base.OnEnter();
            _workshopView.Show();

            Appodeal.show(16);
        }

        public override void OnExit()
        {
            base.OnExit();

            // Clearing on exit means the next visit starts without a garment unless one is
            // assigned after entering, as album tiles do.
            ClothesEntity = null;

            Appodeal.hide(60);
        }

        public void OpenSlotClothesList(SlotData slotData)
        {
            // Slot selection is forwarded to the slot component on this same object, injected by
            // FromThis.
            slotUIStateComponent.SetCurrentSlotData(slotData);
        }

        public void StoreClothes()
        {
            enableInputService.AddBlocker(this);

            // The second argument is true when the workshop is not in edit mode.
            wardrobeObserver.Entity.StoreClothes(ClothesEntity, !_workshopView.IsEditMode)
                .Subscribe(_ => { },
                    error =>
                    {
                        // Error and completion both remove the blocker; on error the user stays in
                        // the atelier with the message shown.
                        enableInputService.RemoveBlocker(this);
                        errorMessageBoxService.Show(error);
                    },
                    () =>
                    {
                        enableInputService.RemoveBlocker(this);

                        // After saving, the clothes are put on the current look, and any item
                        // returned by CanSuitUp is taken off before returning to the studio. It is
                        // looked for among all the wardrobe's garments, not the atelier's alone.
                        var look = currentLookService.CurrentWardrobeLook;
                        look.SetClothesEntity(ClothesEntity);

                        var suitUpClothes = look.CanSuitUp(ClothesEntity, wardrobeObserver.Entity.ClothesInventory.Items);
                        if (suitUpClothes != null)
                        {
                            look.RemoveClothes(suitUpClothes);
                        }
                        // The studio state is reached only after a successful save.
                        ui.GoToState(_studio);
                    });
            
        }
    }
}
