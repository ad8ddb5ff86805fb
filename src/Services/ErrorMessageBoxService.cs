/*
 * Shows messages in shared popups. Request errors and exceptions become localized text in one
 * message box opened through the popup manager, while awards and advice use their own boxes.
 * Exceptions carrying a RequestError go through the request-error path, so relogin handling
 * applies to them too. A log hook is attached in Start and detached in OnDestroy.
 */
using Protocol;
using System;
using UI;
using UI.Login;
using UI.Messages;
using UnityEngine;

namespace Services
{
	[Service(typeof(ErrorMessageBoxService))]
	public class ErrorMessageBoxService : Service
	{
		[SerializeField]
		MessageBox messageBox;
		[FromRegistry]
		PopupManager popupManager;

		[FromRegistry]
		LocalizationService localizationService;

		[SerializeField]
		AwardMessageBox awardMessageBox;

		[SerializeField]
		AdviceMessageBox adviceMessageBox;

		[SerializeField]
		string captionTag;
		[FromRegistry]
		UIService ui;
		[SerializeField]
		UIState loginState;


		/// <summary>
		/// The Popup is fetched from messageBox on each access.
		/// </summary>
		Popup Popup {
			get {
				return messageBox.GetComponent<Popup>();
			}
		}

		public void Start()
		{
			Application.logMessageReceived += OnLogMessageReceived;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Application.logMessageReceived -= OnLogMessageReceived;
		}

		void OnLogMessageReceived(string condition, string stacktrace, LogType type)
		{
		}

		public void Show(Protocol.RequestError error)
		{
			string title = localizationService.ErrorTitle;
			Debug.LogWarningFormat("Error:{0}", error);
			string message = localizationService.GetError(error);
			messageBox.Init(title, message);
			// These two errors need a fresh login. The relogin handler is attached at most once and
			// removes itself as soon as it runs, so one accept logs in again once.
			if (error == Protocol.RequestError.NotAuthorized||
			   error == Protocol.RequestError.ErrorExternalServices)
			{
				// Removing before adding keeps a single subscription when the error is shown
				// repeatedly.
				messageBox.Accepted -= OnNeedRelogin;
				messageBox.Accepted += OnNeedRelogin;
			}
			popupManager.Show(Popup);
		}

		void OnNeedRelogin()
		{
			messageBox.Accepted -= OnNeedRelogin;
			// If no login state is assigned in the inspector, the UI's first state is used.
			if (!loginState)
			{
				loginState = ui.firstState;
			}
			ui.GoToState(loginState);
		}

		public void Show(string title, string message, bool center = true)
		{
			// The pivot is centred at (0.5, 0.5), or top-centre at (0.5, 1) when center is false.
			Vector2 pivot = Vector2.one / 2;
			if (!center)
			{
				pivot = new Vector2(0.5f, 1f);
			}
			messageBox.Init(title, message, pivot);
			popupManager.Show(Popup);
		}

		public void Show(int award)
		{
			awardMessageBox.ShowWithCrystals(award, String.Empty);
		}

		public void ShowReward(string title, string message, int amount)
		{
			// Invariant culture prints 1500 as "1500", without culture-specific digits or
			// separators.
			awardMessageBox.Show(title, amount.ToString(System.Globalization.CultureInfo.InvariantCulture), true, message);
		}

		public void ShowAdvice()
		{
			adviceMessageBox.Show();
		}

		public void Show(Exception error)
		{
			Debug.LogWarningFormat("Error exception:{0}", error);
			var result = (error as RequestErrorException);
			if (result != null)
			{
				Show(result.RequestError);
			}
			else
			{
				Show(localizationService.ErrorTitle, error.Message, true);
			}
		}

		public void Show(UnblockState success)
		{
			// Other UnblockState values show nothing.
			switch (success)
			{
				case UnblockState.Buy:
					Show(localizationService.Success, localizationService.SuccessFullBuy);
					break;
				case UnblockState.Watch:
					Show(localizationService.Success, localizationService.SuccessWatch);
					break;
			}
		}
	}
}
