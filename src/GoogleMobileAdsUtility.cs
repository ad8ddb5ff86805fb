using UnityEngine;

// This class can be used to find out height of a smart banner in Google Mobile Ads
// as it's sometimes not straightforward.
public static class GoogleMobileAdsUtility {
	/// <summary>
	/// This works only on Android, because it calls the Java ad SDK through JNI. The value is in
	/// device pixels.
	/// </summary>
	public static float GetSmartBannerHeight() {
		using AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		using AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		using AndroidJavaClass adSizeClass = new AndroidJavaClass("com.google.android.gms.ads.AdSize");
		using AndroidJavaObject adSizeObject = adSizeClass.GetStatic<AndroidJavaObject>("SMART_BANNER");
		int heightInPixels = adSizeObject.Call<int>("getHeightInPixels", activity);
		return heightInPixels;
	}
}
