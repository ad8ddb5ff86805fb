/*
 * Takes a screenshot from a button while this UI state is active, first routing the click through
 * the unblock check when the popup is due. A flag makes clicks do nothing while a capture is
 * running. The capture is an observable that disables the button, saves the image into an album
 * under a timestamped name, and plays a flash and a sound. When the save is reported, it raises
 * the saved look count and shows a success message. Handlers are attached on enter and detached on
 * exit.
 */
using System;
using UI.General.Buttons;
using Services;
using UI;
using UnityEngine;
using UniRx;

public class ScreenshotTakerUIStateComponent : UIStateComponent
{
	[SerializeField]
	string _screenshotAlbumName;

	[SerializeField]
	ButtonWithEvent _screenshotButton;

	[SerializeField]
	string _screenshotName;

	[FromRegistry]
	SoundService _soundService;

	[FromRegistry]
	AnalyticsService analytics;

	[FromRegistry]
	ErrorMessageBoxService errorMessageBoxService;

	[FromRegistry]
	LocalizationService _localizationService;

	[FromRegistry]
	LocalStoreService _localStoreService;

	[FromRegistry]
	UnblockCheckService _unblockCheckService;

	[SerializeField]
	Animator animator;

	private bool IsScreenshoting;

	/// <summary>
	/// Unity calls Reset in the editor, so the album name defaults to the product name.
	/// </summary>
	void Reset()
	{
		_screenshotAlbumName = Application.productName;
	}

	public override void OnEnter()
	{
		base.OnEnter();

		AddHandlers();
	}

	public override void OnExit()
	{
		base.OnExit();

		RemoveHandlers();
	}
	void OnScreenshotButtonClicked()
	{
		if (IsScreenshoting)
			return;

		if (!_unblockCheckService.NeedShowPopup)
		{
			IsScreenshoting = true;
			// The flag is cleared only on completion, which the save callback sends.
			TakeScreenshot().Subscribe(_ => { }, _ => { }, () =>
			{
				IsScreenshoting = false;
			});
		}
		else
		{
			// Completion calls this handler again, so the screenshot is taken once the unblock
			// check no longer asks for the popup.
			_unblockCheckService.TryUnblock().Subscribe(success =>
			{
				if (success == UnblockState.Watch || success == UnblockState.Buy)
					errorMessageBoxService.Show(success);
			}, e =>
			{
				errorMessageBoxService.Show(e);
			}, OnScreenshotButtonClicked);
		}
	}

	private void AddHandlers()
	{
		// Removing first keeps repeated entries from subscribing the handler twice.
		RemoveHandlers();
		_screenshotButton.JustClicked += OnScreenshotButtonClicked;
	}

	private void RemoveHandlers()
	{
		_screenshotButton.JustClicked -= OnScreenshotButtonClicked;
	}

	IObservable<Unit> TakeScreenshot()
	{
		return
			Observable.Create<Unit>(observer =>
			{
				_screenshotButton.Interactable = false;

				Action<string> onSaved = path =>
				{
					_localStoreService.UserData.SavedLookCount++;
					_localStoreService.Save();
					analytics.ScreenshotTaken();
					errorMessageBoxService.Show(_localizationService.Success, _localizationService.ScreenShotTaken, true);
					observer.OnCompleted();
				};

				ScreenshotManager.OnScreenshotSaved += onSaved;
				// The file name is the configured name, a hyphen, then local time as
				// day.month.year hour-minute, with hyphens in place of colons.
				ScreenshotManager.SaveScreenshot(
					string.Format("{0}-{1}", _screenshotName, DateTime.Now.ToString("dd.MM.yyyy HH-mm")),
					_screenshotAlbumName);
				animator.SetTrigger("Flash");
				_soundService.PlayPhotoshot();

				// This runs when the subscription ends, including after completion, and restores
				// the button.
				return Disposable.Create(() =>
				{
					ScreenshotManager.OnScreenshotSaved -= onSaved;
					_screenshotButton.Interactable = true;
				});
			});
	}
}
