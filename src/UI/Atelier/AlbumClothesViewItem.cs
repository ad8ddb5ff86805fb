/*
 * One tile of the atelier album: with a garment it shows that garment's view and a delete button,
 * and with null it shows only an add-more button. Both add-more and clicking a garment tile switch
 * to the atelier state found at Init. Delete asks for confirmation, blocks input while the
 * wardrobe deletes, then has the album rebuild its list.
 */
using System.Linq;
using Model;
using UI.General.Buttons;
using UnityEngine;
using UniRx;

namespace UI.Atelier
{
    public class AlbumClothesViewItem : ButtonWithEvent
    {
        public ClothesEntity ClothesEntity { get; private set; }

        [SerializeField] private RectTransform _clothesContainer;
        [SerializeField] private ButtonWithEvent _buttonRemoveClothes;
        [SerializeField] private ButtonWithEvent _buttonAddMore;

        [FromRegistry] private UIService ui;
        [FromRegistry] protected Services.ConfirmationPopupService confirmationPopupService;

        [FromRegistry] private Services.LocalizationService localizationService;
        [FromRegistry] private WardrobeObserver wardrobeObserver;
        [FromRegistry] private EnableInputService enableInputService;
        [FromRegistry] private CurrentClothesService _currentClothesService;
        [FromRegistry] private Services.ErrorMessageBoxService errorMessageBoxService;

        private AtelierAlbumUI _album;
        private UIState _atelierUIState;

        private void OnEnable()
        {
            _buttonRemoveClothes.JustClicked += OnButtonRemoveClothesClick;
            _buttonAddMore.JustClicked += OnButtonAddMoreClick;
            JustClicked += ShowItemDetails;
        }

        private void OnDisable()
        {
            _buttonRemoveClothes.JustClicked -= OnButtonRemoveClothesClick;
            _buttonAddMore.JustClicked -= OnButtonAddMoreClick;
            JustClicked -= ShowItemDetails;
        }

        public void Init(AtelierAlbumUI album, ClothesEntity clothesEntity)
        {
            ClothesEntity = clothesEntity;
            _album = album;
            // The atelier state is the first UI state whose ToString contains the AtelierUI type
            // name, or null if none matches.
            _atelierUIState = ui.States.FirstOrDefault(x => x.ToString().Contains(typeof (AtelierUI).Name));

            // Exactly one of the two buttons is active: add-more for a null entity, remove for a
            // real one.
            _buttonAddMore.gameObject.SetActive(clothesEntity == null);
            _buttonRemoveClothes.gameObject.SetActive(clothesEntity != null);
            if (clothesEntity == null)
            {
                return;
            }
            clothesEntity.CreateGameObject().transform.SetParent(_clothesContainer, false);
        }

        public void OnButtonRemoveClothesClick()
        {
            confirmationPopupService.Init(localizationService.DeleteAtelierClothesTitle,
                localizationService.DeleteAtelierClothesMessage, null, null)
                .Subscribe(state =>
                {
                    // A false answer does nothing here; only a confirmed answer closes the popup
                    // and deletes.
                    if (state)
                    {
                        confirmationPopupService.Close();
                        DeleteClothes();
                    }
                });
        }

        public void OnButtonAddMoreClick()
        {
            ui.GoToState(_atelierUIState);
        }

        private void DeleteClothes()
        {
            // The blocker is removed on both the error and the completion path; if either path
            // skipped it, input would stay blocked after that outcome.
            enableInputService.AddBlocker(this);
            wardrobeObserver.Entity.DeleteClothes(ClothesEntity.ClothesInfo.Id)
                .Subscribe(_ => { },
                    e =>
                    {
                        enableInputService.RemoveBlocker(this);
                        errorMessageBoxService.Show(e);
                    },
                    () =>
                    {
                        enableInputService.RemoveBlocker(this);
                        // The album clears and recreates every tile, this one included.
                        _album.RefreshList();
                    });
        }

        /// <summary>
        /// The garment opens in the atelier, to be edited there (as a studio tile's atelier button does).
        /// </summary>
        private void ShowItemDetails()
        {
            ui.GoToState(_atelierUIState);
            // The assignment goes through AtelierUI's setter, which also refreshes its workshop
            // view to this garment.
            _atelierUIState.GetComponent<AtelierUI>().ClothesEntity = ClothesEntity;
        }
    }
}
