using UnityEngine;

/// <summary>
/// Loads the game's art by its resource path.
/// </summary>
[Service(typeof(AssetService))]
public class AssetService : Service
{
	public T ResolveAsset<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}
}
