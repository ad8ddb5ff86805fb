using System.Linq;
using LanneLin;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The face parts a look's figure is built from: three face variants (the body colours the face
	/// editor cycles through), and three items of each part with their own drawing per variant, on the
	/// placeholder art. A part's DrawOrder is its place among the four parts (eyes on top).
	/// </summary>
	public static ItemManager Faces()
	{
		var sprite = Resources.Load<Sprite>("Atlas");
		var colors = new[] { Color.white, new Color(0.4f, 0.6f, 0.9f, 1), new Color(0.3f, 0.7f, 0.3f, 1) };
		System.Func<int, Rect, ItemDesc> desc = (order, rect) => new ItemDesc
		{
			SpriteInfo = new LanneLin.SpriteInfo { DrawOrder = order, ItemRect = rect, Sprite = Sprite.Create(sprite.texture, rect, Vector2.one / 2) },
			ItemMask = new ItemMask { SpriteInfo = new LanneLin.SpriteInfo { DrawOrder = order + 1, ItemRect = rect, Sprite = sprite }, PossibleColors = colors }
		};
		System.Func<int, Rect, Item> item = (order, rect) => new Item { Items = Enumerable.Range(0, 3).Select(v => desc(order, rect)).ToList() };
		var faces = Prefab.Add<ItemManager>("ItemManager", null);
		for (var i = 0; i < 3; i++)
		{
			faces.Face.Add(new FaceItem { Face = desc(0, new Rect(0, 0, 100, 120)), Figure = desc(0, new Rect(0, 0, 200, 600)) });
			faces.Eyes.Add(item(3, new Rect(20, 40, 60, 20)));
			faces.Nose.Add(item(1, new Rect(40, 60, 20, 20)));
			faces.Lips.Add(item(2, new Rect(35, 85, 30, 12)));
			faces.Eyebrows.Add(item(0, new Rect(20, 30, 60, 8)));
		}
		return faces;
	}

	/// <summary>
	/// The blinking eyes a look's figure carries: an animator switching two frames.
	/// </summary>
	public static FaceView Eyes()
	{
		var eyes = Prefab.Object("FaceView", null);
		eyes.AddComponent<Animator>();
		return Prefab.Add<FaceView>(eyes, "FirstFrame", Prefab.Object("FirstFrame", eyes.transform), "SecondFrame", Prefab.Object("SecondFrame", eyes.transform));
	}
}
