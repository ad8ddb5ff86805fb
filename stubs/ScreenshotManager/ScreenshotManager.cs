// Stand-in for the device gallery screenshot plug-in (ScreenshotManager): saves a blank placeholder PNG under the persistent data path.
using System;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
	// A 1x1 white PNG.
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

	public static event Action<string> OnScreenshotSaved;

	public static void SaveScreenshot(string fileName, string albumName)
	{
		var folder = Path.Combine(Application.persistentDataPath, albumName);
		Directory.CreateDirectory(folder);
		var path = Path.Combine(folder, fileName + ".png");
		File.WriteAllBytes(path, blankPng);
		OnScreenshotSaved?.Invoke(path);
	}
}
