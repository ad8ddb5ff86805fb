using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using Services;
using UI.Atelier;
using UI.General.Buttons;
using UI.Room;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Wardrobe.LookEvaluation
{
	[RequireComponent(typeof(Popup))]
	public class LookEvaluationPopup : UIStateComponent, IEventHandlers
	{
		[FromRegistry]
		UnblockCheckService unblockCheckService;

		[FromRegistry]
		LookCreationService lookCreationService;

		[FromRegistry]
		UIService ui;

		[FromRegistry]
		SoundService soundService;

		[FromRegistry]
		WardrobeObserver wardrobeObserver;

		[FromRegistry]
		AnalyticsService analyticsService;

		[FromRegistry]
		LocalStoreService localStoreService;

		[FromRegistry]
		ErrorMessageBoxService errorMessageBoxService;

		[FromRegistry]
		LookEvaluationService lookEvaluationService;

		[FromThis]
		Popup popup;

		[FromThis]
		Animator animator;

		[SerializeField]
		ButtonWithEvent PublishButton;

		[SerializeField]
		RectTransform lookParent;

		[SerializeField]
		UIState albumState;

		private bool isPublshing = false;

		LookEntityView lookView;
		LookEntity Look { get; set; }

		public void AddHandlers()
		{
			// Removing first keeps the handler from being attached twice when OnEnter repeats.
			RemoveHandlers();

			PublishButton.JustClicked += OnPublishClicked;
		}

		public void RemoveHandlers()
		{
			PublishButton.JustClicked -= OnPublishClicked;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			AddHandlers();

			CreateLookView();

			animator.SetTrigger("Flash");
			soundService.PlayPhotoshot();
		}

		public override void OnExit()
		{
			base.OnExit();

			RemoveHandlers();

			// Cleared on exit, so a publish that did not finish does not block publishing the next
			// time the popup opens.
			isPublshing = false;

			ReleseLookView();
		}

		private void CreateLookView()
		{
			ReleseLookView();

			lookView = lookCreationService.CreateLookGameObject(Look);
			lookView.transform.SetParent(lookParent, false);
		}

		private void ReleseLookView()
		{
			if (lookView)
			{
				lookCreationService.Release(lookView);
				lookView = null;
			}
		}

		private void PublishLook()
		{
			// Ignores a second publish while the first request is pending.
			if (isPublshing)
				return;

			isPublshing = true;

			// Only completion closes the popup. Next values are ignored; an error goes to the message
			// box and lets the publish be tried again.
			wardrobeObserver.Entity.PublishLook(Look).Subscribe(look => { }, errorException =>
			{
				errorMessageBoxService.Show(errorException);
				isPublshing = false;
			}, () =>
			{
				popup.Close();
				analyticsService.LookSaved();
				ui.GoToState(albumState);

				isPublshing = false;

				// Counted after a successful publish. Every adLookCount-th saved look makes
				// UnblockCheckService require an unlock.
				localStoreService.UserData.SavedLookCount++;
			});
		}

		void OnPublishClicked()
		{
			if (unblockCheckService.NeedShowPopup == false)
				PublishLook();
			else
			{
				// Publishing runs only when the unlock stream completes. Errors go to the message
				// box.
				unblockCheckService.TryUnblock().Subscribe(_ => { }, error =>
				{
					errorMessageBoxService.Show(error);
				}, PublishLook);
			}
		}

		/// <summary>
		/// Look must be set before popup.Show, because OnEnter builds the view from it. The look is
		/// evaluated from the given items; the mark goes into its info too, so the published copy
		/// carries it, and that many stars appear after those of an earlier opening are put back.
		/// </summary>
		public void Show(LookEntity lookEntity, IEnumerable<ClothesEntity> items)
		{
			Look = lookEntity;
			Look.LookInfo.EvaluationMark = Look.EvaluationMark = lookEvaluationService.Evaluate(lookEntity, items);
			popup.Show();
			var stars = GetComponentsInChildren<StarView>();
			foreach (var star in stars)
				star.Reset();
			foreach (var star in stars.Take(Look.EvaluationMark))
				star.Appear();
		}

		private void OnAdVideoComplete()
		{
			PublishLook();
		}
	}
}
