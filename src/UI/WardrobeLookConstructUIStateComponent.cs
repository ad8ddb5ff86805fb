/*
 * UI state for putting together the current wardrobe look. Entering it subscribes handlers,
 * switches the current clothes inventory to the wardrobe's, and rebuilds the look's view under
 * LookParent. Exiting unsubscribes and releases that view. A change to the current look or to its
 * entity rebuilds the view. Approving stores the look and then shows the evaluation popup, and
 * another button swaps the draw order of the upper and bottom clothes.
 */
using Model;
using Protocol;
using Services;
using System;
using System.Linq;
using UI.General.Buttons;
using UI.Room;
using UI.Wardrobe;
using UI.Wardrobe.LookEvaluation;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UI.Atelier;

namespace UI
{
	public class WardrobeLookConstructUIStateComponent : UIStateComponent, IEventHandlers {
		[FromRegistry] private CurrentClothesInventoryService currentClothesInventoryService;
		[FromRegistry] private CurrentLookService currentLookService;
		[FromRegistry] private EnableInputService enableInputService;
		[FromRegistry] private LookCreationService lookCreationService;
		[FromRegistry] private WardrobeObserver wardrobeObserver;
		[SerializeField] private ButtonWithEvent approveButton;
		[SerializeField] private UIState backState;
		[FromRegistry] private CurrentSlotService currentSlotService;
		[SerializeField] private LookEvaluationPopup EvaluationPopup;
		[FromRegistry] private LookEvaluationService _lookEvaluationService;
		public Transform LookParent;
		
		private LookEntityView LookView;
		[FromRegistry] private UIService ui;
		[FromRegistry] private ErrorMessageBoxService errorMessageBoxService;
		[FromThis] private WardrobeClothesUIStateComponent wardrobeClothesUIStateComponent;
		
		/// <summary>
		/// Read from the service on every access, so AddHandlers and RemoveHandlers attach to
		/// whichever look is current at the moment they run.
		/// </summary>
		private LookEntity Look { get { return currentLookService.CurrentWardrobeLook; } }

		[SerializeField] private ButtonWithEvent _atelierButton;
		[SerializeField] private UIState _atelierUI;
		[SerializeField] private ButtonWithEvent _switchClothesOrderButton;
		[SerializeField] private WardrobeClothesView _wardrobeClothesView;

		public override bool Interactable
		{
			get
			{
				return base.Interactable;
			}
			set
			{
				base.Interactable = value;
				// Setting Interactable to true runs OnEnter again, which re-subscribes handlers
				// and rebuilds the look.
				if (value)
					OnEnter();
			}
		}

		public void AddHandlers()
		{
			// Unsubscribing first stops repeated OnEnter calls from stacking duplicate
			// subscriptions.
			RemoveHandlers();
			approveButton.JustClicked += OnApproveButton;
			currentLookService.Changed += OnCurrentLookChanged;
			_atelierButton.JustClicked += Go2Atelier;
			_switchClothesOrderButton.JustClicked += SwitchClothesOrder;
			if(Look != null)
			{
				Look.Entity().Changed += OnLookEntityChanged;
			}
		}

		public void RemoveHandlers()
		{
			currentLookService.Changed -= OnCurrentLookChanged;
			approveButton.JustClicked -= OnApproveButton;
			_atelierButton.JustClicked -= Go2Atelier;
			_switchClothesOrderButton.JustClicked -= SwitchClothesOrder;
			if(Look != null)
			{
				Look.Entity().Changed -= OnLookEntityChanged;
			}
		}

		private void OnCurrentLookChanged(LookEntity obj)
		{
			if (Look != null)
			{
				InitRoom();
			}
		}

		private void OnDisable()
		{
			RemoveHandlers();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			AddHandlers();
			enableInputService.AddBlocker(this);
			currentClothesInventoryService.Current = wardrobeObserver.Entity.ClothesInventory;
			InitRoom();
			enableInputService.RemoveBlocker(this);
			wardrobeClothesUIStateComponent.AddHandlers();
		}

		public override void OnExit()
		{
			base.OnExit();
			RemoveHandlers();
			ReleaseLook();
			wardrobeClothesUIStateComponent.RemoveHandlers();
		}

		/// <summary>
		/// Ignores its arguments: any change recreates the whole look object from Look and parents
		/// it under LookParent, keeping its local transform values.
		/// </summary>
		private void OnLookEntityChanged(IEntity inventory, IEntity child, bool added)
		{
			ReleaseLook();
			LookView = lookCreationService.CreateLookGameObject(Look, null);
			LookView.transform.SetParent(LookParent, false);
		}

		private void ReleaseLook()
		{
			if (LookView)
			{
				lookCreationService.Release(LookView);
				LookView = null;
			}
		}
		
		private void OnApproveButton()
		{
			// Input stays blocked and the approve handler stays detached until StoreLook fails or
			// completes, so a second click can't start another store. Both outcomes reattach the
			// handler and unblock input.
			enableInputService.AddBlocker(this);
			approveButton.JustClicked -= OnApproveButton;
			StoreLook(currentLookService.CurrentWardrobeLook)
				.Subscribe(_ => { },
					error =>
					{
						errorMessageBoxService.Show(error);
						approveButton.JustClicked += OnApproveButton;
						enableInputService.RemoveBlocker(this);
					},
					() =>
					{
						EvaluationPopup.Show(currentLookService.CurrentWardrobeLook, currentClothesInventoryService.Current.Items);
						approveButton.JustClicked += OnApproveButton;
						enableInputService.RemoveBlocker(this);
					});
		}
		
		private IObservable<Unit> StoreLook(LookEntity look)
		{
			return wardrobeObserver.Entity.StoreLook(look)
				.Select(x => Unit.Default);
		}

		protected void UpdateLook()
		{
			InitRoom();
		}

		public void InitRoom()
		{
			// Needs a non-null Look. It rebuilds the view, clears the selected slot, then
			// initialises the clothes component with the wardrobe entity.
			OnLookEntityChanged(Look.Entity(), null, true);
			currentSlotService.SlotEntity = null;
			wardrobeClothesUIStateComponent.Init(wardrobeObserver.Entity);
		}

		private void Go2Atelier()
		{
			ui.GoToState(_atelierUI);
		}

		private void SwitchClothesOrder()
		{
			var lookEntityView = GetComponentInChildren<LookEntityView>();
			var slots = lookEntityView.GetComponentsInChildren<SlotEntityView>();
			var bottomSlot = slots.FirstOrDefault(x => x.Entity.Data.Id == "Slots/Bottom");
			var upperSlot = slots.FirstOrDefault(x => x.Entity.Data.Id == "Slots/Upper");
			// Does nothing unless both the Bottom and the Upper slot exist and both hold clothes.
			if(bottomSlot == null || bottomSlot.ClothesData == null || upperSlot == null || upperSlot.ClothesData == null)
			{
				return;
			}
			var bottomIndex = bottomSlot.ClothesData.SlotIndex;
			var upperIndex = upperSlot.ClothesData.SlotIndex;
			// Puts the upper clothes one step past the bottom's index, on the side opposite the
			// upper's current position. Example: bottom 3 and upper 5 give upper 2; bottom 5 and
			// upper 3 give upper 6.
			upperSlot.ClothesData.SlotIndex = bottomIndex <= upperIndex ? bottomIndex - 1 : bottomIndex + 1;
			var lookSlotOrder = Look.LookInfo.SlotOrderList.FirstOrDefault(x => x.ClothesDataId == upperSlot.ClothesData.Id);
			// The look's own slot order entry for the upper clothes gets the same index, if such
			// an entry exists.
			if (lookSlotOrder != null) {
				lookSlotOrder.Index = upperSlot.ClothesData.SlotIndex;
			}
			bottomSlot.Entity.ClothesId = bottomSlot.Entity.ClothesId;
		}
	}
}
