using UnityEngine;

/// <summary>
/// The start: plays the engine's part. It builds the scene, runs the player loop until the studio
/// screen is entered (or a minute of game time has passed) and quits as the engine does
/// (OnApplicationQuit), so the user data is saved.
/// </summary>
public static class Program
{
	public static int Main()
	{
		Scene.Start();
		Scene.RunToStudio();
		EngineLoop.Run(20);
		Debug.Log("Entered: " + Scene.UI.CurrentState);
		foreach (Transform child in Scene.Studio.transform)
			if (child.name == "LookParent")
				Print(child, "");
		EngineLoop.Quit();
		return Scene.UI.CurrentState == Scene.Studio ? 0 : 1;
	}

	/// <summary>
	/// The drawn look: its objects as the hierarchy holds them, in draw order.
	/// </summary>
	static void Print(Transform transform, string indent)
	{
		Debug.Log(indent + transform.name);
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				Print(child, indent + "  ");
	}
}
