/*
 * A button that removes a published look after confirmation. On click it checks that the look can
 * be unpublished and asks a localized question. If accepted, it closes the popup and deletes the
 * look by id. When deletion completes, the assigned tile object is destroyed. A flag blocks new
 * attempts during a deletion and is cleared on completion or error.
 */
using Protocol;
using Services;
using UnityEngine;
using UI.Album;
using UI.General.Buttons;
using Utils;
using Model;
using UniRx;

namespace UI.Wardrobe
{
	public class UnpublishWardrobeLookButton : ButtonWithEvent
	{
		private bool isUnpublishing;

		[FromRegistry]
		WardrobeObserver wardrobeObserver;

		[FromRegistry]
		ConfirmationPopupService confirmationPopupService;

		[FromRegistry]
		LocalizationService localizationService;

		public LookEntity Look;
		public GameObject LookGameObject;

		void OnClicked()
		{
			if (isUnpublishing)
				return;

			if (Look != null && Look.CanUnpublish())
			{
				confirmationPopupService.Init(
					title: localizationService.RemoveFromAlbumTitle,
					message: localizationService.RemoveFromAlbumMessage).Subscribe(accepted =>
					{
						if (accepted == true)
						{
							isUnpublishing = true;

							// The id is read before the popup closes and before the async deletion
							// starts.
							var lookId = Look.LookInfo.Id;
							confirmationPopupService.Close();
							wardrobeObserver.Entity.DeleteLook(lookId)
								.Subscribe(_ => { }, e =>
							 {
								 isUnpublishing = false;
							 }, () =>
							 {
								 if (LookGameObject != null)
									 Destroy(LookGameObject);
								 isUnpublishing = false;
							 });
						}
					});
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// The handler is attached once in Awake and stays for the object's lifetime.
			JustClicked += OnClicked;
		}
	}
}
