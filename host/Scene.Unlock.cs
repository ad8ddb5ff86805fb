using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The unlock services and what they guard: the backgrounds, on placeholder art (the default
	/// studio and a locked one of another aspect).
	/// </summary>
	static void UnlockServices()
	{
		Service<BackgroundImageService>("Backgrounds", new List<BackgroundDescription> { Background("Studio", 1920, 1080, true), Background("Garden", 1080, 1440, false) },
			"Unlocked", new List<BackgroundDescription>());
	}

	static BackgroundDescription Background(string name, int width, int height, bool isDefault)
	{
		System.Func<int, int, Sprite> sprite = (w, h) => Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), Vector2.one / 2);
		return new BackgroundDescription { Preview = sprite(width / 10, height / 10), Background = sprite(width, height), IsDefault = isDefault };
	}
}
