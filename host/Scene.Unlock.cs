public static partial class Scene
{
	/// <summary>
	/// The unlock services and what they guard (backgrounds).
	/// </summary>
	static void UnlockServices()
	{
	}
}
