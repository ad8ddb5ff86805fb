// Stand-in for the Appodeal ads plug-in (AppodealAds.Unity.Api.Appodeal): no ad is ever available.
namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public static bool show(int adTypes)
		{
			return false;
		}

		public static void hide(int adTypes)
		{
		}
	}
}
