using System;

namespace Services
{
	/// <summary>
	/// Hands on the ad SDK's rewarded-video results as events.
	/// </summary>
	[Service(typeof(AppodealService))]
	public class AppodealService : Service
	{
		public event Action VideoFinished;
		public event Action VideoFailed;

		// Called back by the ad SDK when a rewarded video has been watched to the end.
		public void OnVideoFinished()
		{
			VideoFinished.Dispatch();
		}

		// Called back by the ad SDK when a rewarded video could not be shown.
		public void OnVideoFailed()
		{
			VideoFailed.Dispatch();
		}
	}
}
