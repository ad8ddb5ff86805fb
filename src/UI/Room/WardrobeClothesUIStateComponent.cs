/*
 * Connects the wardrobe clothes view to the rest of the UI. Init resolves dependencies, attaches
 * handlers and fills the view from the wardrobe's inventory. Editing an item makes it the current
 * clothes and switches to the atelier state. Clicking a slot shows the view for that slot with the
 * current wardrobe look.
 */
using Model;
using Protocol;
using Services;
using UI.Atelier;
using UI.Wardrobe;
using UnityEngine;

namespace UI.Room
{
	using Services;

	public class WardrobeClothesUIStateComponent : MonoBehaviour, IEventHandlers
	{
		[FromRegistry]
		ConfirmationPopupService confirmationPopupService;

		[FromRegistry]
		CurrentSlotService currentSlotService;

		[FromRegistry]
		EnableInputService enableInputService;

		[FromRegistry]
		ErrorMessageBoxService errorMessageBoxService;

		[FromThis]
		SlotUIStateComponent slotUIState;

		[SerializeField]
		WardrobeClothesView view;

		[SerializeField]
		UIState AtelierState;

		[FromRegistry]
		WardrobeObserver wardrobeObserver;

		[FromRegistry]
		UIService ui;

		[FromRegistry]
		CurrentClothesService currentClothesService;

		[FromRegistry]
		AnalyticsService analyticsService;

		[FromRegistry]
        CurrentLookService currentLookService;

		[FromRegistry]
		LocalizationService localizationService;

		private void Awake()
		{
			Resolver.Resolve(this);
		}

		#region Actions

		void OnEditClicked(WardrobeClothesView wardrobeClothesView, WardrobeClothesViewItem wardrobeClothesViewItem)
		{
			// The item is made current before the state switch, so it is already set when the
			// atelier state is entered.
			currentClothesService.Current = wardrobeClothesViewItem.ClothesEntity;
			ui.GoToState(AtelierState);
		}

		void OnSlotButtonClicked(SlotData slotData)
		{
            view.Show(true, slotData, currentLookService.CurrentWardrobeLook);
		}

		#endregion

		public void Init(WardrobeEntity wardrobeEntity)
		{
			// Resolving here as well as in Awake lets Init work whichever runs first.
			Resolver.Resolve(this);

			AddHandlers();

			// A null wardrobe still attaches handlers and leaves the view's inventory untouched.
			if (wardrobeEntity != null)
				view.SetInventory(wardrobeEntity.ClothesInventory);
		}

		public void AddHandlers()
		{
			RemoveHandlers();
			view.EditClicked += OnEditClicked;
			slotUIState.SlotButtonClicked += OnSlotButtonClicked;
		}

		public void RemoveHandlers()
		{
			// The view's own handlers are cleared as well, not just the two added here.
			view.RemoveHandlers();
			view.EditClicked -= OnEditClicked;
			slotUIState.SlotButtonClicked -= OnSlotButtonClicked;
		}
	}
}
