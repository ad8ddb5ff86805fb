/*
 * Shows a popup offering an unlock, either by buying the full version or by watching a rewarded
 * video, and reports the outcome as UnblockState. Each button counts only its first click while
 * the popup is shown. A purchase maps to Buy or Fail, and a video to Watch, or to Fail followed by
 * an error. Closing the popup with no result yields Close.
 */
using System;
using AppodealAds.Unity.Api;
using UI;
using UI.General.Buttons;
using UI.Login;
using Model;
using Protocol;
using Services;
using UnityEngine.UI;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(Popup))]
public class UnblockPopup : UIStateComponent
{
	[FromRegistry]
	LocalizationService _localizationService;

	[FromRegistry]
	InAppService inAppService;

	[FromThis]
	Popup popup;

	[SerializeField]
	Button adButton;

	[SerializeField]
	Button buyButton;

	[FromRegistry]
	AppodealService appodealService;

	[FromRegistry]
	AnalyticsService analyticsService;

	public IObservable<UnblockState> Show()
	{
		popup.Show();

		// Emits whichever comes: purchase, video or the popup closing. Any result except Close
		// also closes the popup; the stream completes once the popup is closed and the result is in.
		return Observable.Merge(
			ClickAndBuyInApp(),
			ClickAndShowVideo(),
			popup.IsShown.Where(state => !state).Select(_ => UnblockState.Close).First())
			.Do(state =>
			{
				// Close comes from the popup already closing, so only other results close it here.
				if (state != UnblockState.Close)
					popup.Close();
			});
	}

	IObservable<UnblockState> ClickAndBuyInApp()
	{
		// The result selector passes the purchase outcome through and drops the click value.
		var buyObservable = FirstClick(buyButton).SelectMany(click => BuyFullVersion(), (click, buyFullVersion) => buyFullVersion);
		return buyObservable;
	}

	IObservable<UnblockState> ClickAndShowVideo()
	{
		var watchAdObservable = FirstClick(adButton).SelectMany(click => ShowVideo(), (click, showVideo) => showVideo);


		return watchAdObservable;
	}

	// The first click while the popup is shown; without one, the stream ends when the popup closes.
	IObservable<bool> FirstClick(Button button)
	{
		// A click gives true and a close gives false; First takes whichever comes first, and Where
		// drops false, so a close ends the stream empty.
		return Observable.Merge(button.OnClickAsObservable().Select(_ => true), popup.IsShown.Where(state => !state)).First().Where(click => click);
	}

	IObservable<UnblockState> ShowVideo()
	{
		// Offline, no ad is requested: Fail is sent, then an error with the localized
		// no-connection text.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return Observable.Create<UnblockState>(observer =>
			{
				observer.OnNext(UnblockState.Fail);
				observer.OnError(new Exception(_localizationService.ErrorThereIsNoConnection));
				return Disposable.Empty;
			});
		}

		return AppodealVideo();
	}

	IObservable<UnblockState> AppodealVideo()
	{
		return Observable.Create<UnblockState>(observerable =>
		{
			Action onVideoFailed = () =>
			{
				// Fail is sent before the error, so subscribers see a value and then the failure.
				observerable.OnNext(UnblockState.Fail);
				analyticsService.VideoWatchedFailed();
				observerable.OnError(new RequestErrorException(RequestError.ErrorExternalServices));
			};

			Action onFinished = () =>
			{
				observerable.OnNext(UnblockState.Watch);
				analyticsService.VideoWatched();
				observerable.OnCompleted();
			};

			// Handlers are attached before the show call, so a callback raised during it is still
			// caught.
			appodealService.VideoFinished += onFinished;
			appodealService.VideoFailed += onVideoFailed;
			analyticsService.VideoWatchPressed();
			// The returned flag says whether a video could be shown; false goes straight to the
			// failure path.
			var isAvailable = Appodeal.show(2);
			if (!isAvailable)
				onVideoFailed();

			// Disposing the subscription detaches both ad callbacks.
			return Disposable.Create(() =>
			{
				appodealService.VideoFinished -= onFinished;
				appodealService.VideoFailed -= onVideoFailed;
			});
		});
	}

	IObservable<UnblockState> BuyFullVersion()
	{
		// A false purchase result maps to Fail and true to Buy.
		return inAppService.Buy().Select(state => state == false ? UnblockState.Fail : UnblockState.Buy);
	}
}
