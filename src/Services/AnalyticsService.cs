using Unibill.Impl;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Records the player's actions. No analytics server is reached: each event is one line in the log.
	/// </summary>
	[Service(typeof(AnalyticsService))]
	public class AnalyticsService : Service, IUnityAnalytics
	{
		/// <summary>
		/// Every event passes through here, so this one line decides where all of them end up.
		/// </summary>
		void Track(string line)
		{
			Debug.Log("Analytics: " + line);
		}

		public void TrackScreenNavigation(string fromScreen, string toScreen)
		{
			// Both names are logged as given. A null name shows as nothing.
			Track("Screen " + fromScreen + " -> " + toScreen);
		}

		public void TrackButton(string buttonName)
		{
			Track("Button " + buttonName);
		}

		public void TrackSoundState(string state)
		{
			Track("Sound " + state);
		}

		public void TrackTutorial(string key)
		{
			Track("Tutorial " + key);
		}

		public void TrackTalririaClicked(string clothesDataId, string link)
		{
			Track("PurchaseLink " + clothesDataId + " " + link);
		}

		public void LookEvaluated(int mark)
		{
			Track("LookEvaluated " + mark);
		}

		public void LookSaved()
		{
			Track("LookSaved");
		}

		public void UnlockPopupOpened()
		{
			Track("UnlockPopupOpened");
		}

		public void VideoWatchPressed()
		{
			Track("VideoWatchPressed");
		}

		public void VideoWatched()
		{
			Track("VideoWatched");
		}

		public void VideoWatchedFailed()
		{
			Track("VideoWatchedFailed");
		}

		public void ScreenshotTaken()
		{
			Track("ScreenshotTaken");
		}

		public void Transaction(string productId, decimal price, string currency, string receipt, string signature)
		{
			// Only the product, price and currency are logged, and the receipt and signature are
			// dropped. The price uses invariant culture, so 1.5 logs as "1.5" everywhere.
			Track("Transaction " + productId + " " + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency);
		}
	}
}
