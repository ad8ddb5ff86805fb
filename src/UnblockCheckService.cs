/*
 * Decides whether saving must pass the unblock popup, and runs that popup. The popup is due when
 * the full version is not bought, no ad was watched within the set minutes, and the saved look
 * count is a nonzero multiple of adLookCount. TryUnblock logs the opening and restarts the ad
 * timer when a video is reported watched and commonTimer is set.
 */
using System;
using Services;
using UniRx;
using UnityEngine;

[Service(typeof(UnblockCheckService))]
public class UnblockCheckService : Service
{
	[HideInInspector]
	public  DateTime lastTimeAdWatched;

	[FromRegistry]
	InAppService inAppService;

	[SerializeField]
	UnblockPopup unblockPopup;

	[SerializeField]
	int adLookCount = 4;

	[SerializeField]
	float MinutesBetweenAds = 15;

	[FromRegistry]
	LocalStoreService localStoreService;

	[FromRegistry]
	AnalyticsService analyticsService;

	public bool NeedShowPopup
	{
		get
		{
			if (IsUnlocked)
				return false;

			// With adLookCount 4, counts 4 and 8 need the popup, while 0 and 5 do not.
			return localStoreService.UserData.SavedLookCount != 0 && localStoreService.UserData.SavedLookCount % adLookCount == 0;
		}
	}

	void Start()
	{
	}

	public bool InAppBought
	{
		get { return inAppService.FullVersionBought.Value; }
	}

	public bool IsUnlocked
	{
		get { return InAppBought || AdWatched; }
	}

	public bool AdWatched
	{
		// Abs means a time up to MinutesBetweenAds ahead of now also counts as watched.
		get { return Math.Abs((DateTime.Now - lastTimeAdWatched).TotalMinutes) < MinutesBetweenAds; }
	}

	/// <summary>
	/// Попытаться разблокировать предмет: предмет разблокирован, если
	/// - куплена внутренняя покупка
	/// - посмотрена реклама
	/// </summary>
	/// <returns>Возвращает UnblockState в OnNext</returns>
	public IObservable<UnblockState> TryUnblock(bool commonTimer = true)
	{
		analyticsService.UnlockPopupOpened();
		return unblockPopup.Show().Do(state =>
		{
			// A purchase leaves the timer alone, and passing commonTimer false stops a watched
			// video from setting it.
			if (state == UnblockState.Watch && commonTimer)
				lastTimeAdWatched = DateTime.Now;
		});
	}
}
