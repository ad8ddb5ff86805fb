using Impls;
using Services;
using UI;
using UnityEngine;

/// <summary>
/// The objects the game's scene holds, with the serialized references the scene would set. Each
/// part is built by the start (Program) and by the tests that need it.
/// </summary>
public static class Scene
{
	public static T Service<T>(params object[] fields) where T : Service
	{
		return Prefab.Add<T>(typeof(T).Name, null, fields);
	}

	/// <summary>
	/// The game data, loaded by DataService on its Start.
	/// </summary>
	public static DataService Data()
	{
		return Service<DataService>("DataXml", Resources.Load<TextAsset>("data"));
	}

	/// <summary>
	/// The model, the player's saved data and the wardrobe.
	/// </summary>
	public static void Model()
	{
		Data();
		Service<ModelService>();
		Service<LocalStoreService>();
		Service<AssetService>();
		Service<WardrobeObserver>();
		Service<CurrentClothesInventoryService>();
	}
}
