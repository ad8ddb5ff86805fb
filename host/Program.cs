using System;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part. It builds the scene, runs the player loop and quits as the
/// engine does (OnApplicationQuit), so the user data is saved.
/// </summary>
public static class Program
{
	public static int Main()
	{
		Scene.Model();
		EngineLoop.Run(2);
		var data = Registry.GetService<IDataService>();
		Debug.Log("Data loaded: " + System.Linq.Enumerable.Count(data.Data) + " records");
		EngineLoop.Quit();
		return 0;
	}
}
