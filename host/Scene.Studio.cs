using UI;

public static partial class Scene
{
	/// <summary>
	/// The studio screen's components.
	/// </summary>
	static void StudioScreen(UIState studio)
	{
	}
}
