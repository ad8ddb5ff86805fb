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
	}
}
