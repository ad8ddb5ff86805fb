/*
 * View for one wardrobe look. A click makes the look's entity current in CurrentLookService and
 * raises Chosen. The optional publish and unpublish buttons raise events that carry Look.
 * UpdateLook switches the published and unpublished widgets and shows the likes count.
 */
using Model;
using System;
using System.Globalization;
using Services;
using Protocol;
using UI.General.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Wardrobe
{

	public class WardrobeLookView : BaseLookView
	{
		public event Action<LookEntity> Chosen;
		public event Action<LookEntity> PublishedPressed;
		public event Action<LookEntity> UnPublishedPressed;

		[FromRegistry] private CurrentLookService currentLookService;

		[SerializeField] private Text _likesCountText;
		[SerializeField] private ButtonWithEvent _publishButton;
		[SerializeField] private GameObject _publishedState;
		[SerializeField] private ButtonWithEvent _unpublishButton;
		[SerializeField] private GameObject _unpublishedState;

		protected virtual void FireChosen(LookEntity lookEntity)
		{
			var handler = Chosen;
			if (handler != null) handler(lookEntity);
		}

		protected virtual void FirePublishedPressed()
		{
			var handler = PublishedPressed;
			if (handler != null) handler(Look);
		}

		protected virtual void FireUnPublishedPressed()
		{
			var handler = UnPublishedPressed;
			if (handler != null) handler(Look);
		}

		protected override void OnClick()
		{
			base.OnClick();
			// The same LookEntity component goes to the service and to Chosen subscribers.
			var lookEntity = Look.GetComponent<LookEntity>();
			currentLookService.SetLook(lookEntity);
			FireChosen(lookEntity);
			Debug.Log("To room button click");
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Only Chosen is cleared here; subscribers of PublishedPressed and UnPublishedPressed
			// stay attached.
			Chosen = null;
		}

		protected override void UpdateLook()
		{
			// Only a WardrobeLookInfo carries publish state and likes. For any other info type the
			// widgets are left as they were.
			var info = Look.LookInfo as WardrobeLookInfo;
			if (info != null)
			{
				_publishedState.SetActive(info.Published);
				_unpublishedState.SetActive(!info.Published);
				_likesCountText.text = info.Likes.ToString(CultureInfo.InvariantCulture);
			}
		}

		protected override void OnAwake()
		{
			// Both buttons are optional, and a button that isn't assigned never raises its event.
			if (_publishButton)
				_publishButton.JustClicked += FirePublishedPressed;

			if (_unpublishButton)
				_unpublishButton.JustClicked += FireUnPublishedPressed;
		}
	}
}
