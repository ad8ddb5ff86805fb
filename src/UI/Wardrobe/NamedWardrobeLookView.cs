/*
 * An album tile for the player's own look. Init stores the look and wires the unpublish button to
 * it and to this object. It shows that button only when the look can be unpublished, and picks the
 * studio or make-up background and anchors. Clicking the tile makes the look current and returns
 * to the previous UI state.
 */
using Model;
using UI.Album;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Services;

namespace UI.Wardrobe
{
	public class NamedWardrobeLookView : BaseLookView
	{
		public UnpublishWardrobeLookButton UnpublishWardrobeLookButton;

		[SerializeField]
		Sprite _bgStudio;

		[SerializeField]
		Sprite _bgMakeUp;

		[SerializeField]
		Image _bg;

		[FromRegistry]
		CurrentLookService currentLookService;

		[FromRegistry]
		BackButtonService backButtonService;

		public Vector2 makeUpAnchorMin;
		public Vector2 makeUpAnchorMax;
		public Vector2 studioAnchorMin;
		public Vector2 studioAnchorMax;

		public bool IsPlayerLook
		{
			// This always reports true.
			get { return true; }
		}

		[FromRegistry]
		LocalizationService localizationService;

		protected override void OnClick()
		{
			base.OnClick();

			ClickOnItem();
		}

		void ClickOnItem()
		{
			currentLookService.SetLook(Look);
			backButtonService.GoToPreviousState();
		}

		/// <summary>
		/// The empty override makes the base refresh do nothing for this tile.
		/// </summary>
		protected override void UpdateLook()
		{ }

		public void Init(UserLookPair pair)
		{
			Look = pair.Look;
			// The button destroys this object once deletion completes.
			UnpublishWardrobeLookButton.LookGameObject = gameObject;
			UnpublishWardrobeLookButton.gameObject.SetActive(Look.CanUnpublish());
			UnpublishWardrobeLookButton.Look = Look;
			// A look that is not make-up gets the studio sprite and anchors, and a make-up look
			// gets the make-up ones.
			_bg.sprite = !Look.Data.IsMakeUp ? _bgStudio : _bgMakeUp;
			(_lookRoot.transform as RectTransform).anchorMin = !Look.Data.IsMakeUp ? studioAnchorMin : makeUpAnchorMin;
			(_lookRoot.transform as RectTransform).anchorMax = !Look.Data.IsMakeUp ? studioAnchorMax : makeUpAnchorMax;
		}
	}
}
