/*
 * Settings asset for sprite atlases: input and output paths, trimming and padding options, source
 * textures and ignored entries. It also holds the resulting atlases, each a texture with named
 * sprite rectangles.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;

public class SpriteAtlasExport : ScriptableObject
{
	[Serializable]
	public class Sprite
	{
		public string Name = String.Empty;
		/// <summary>
		/// Defaults to the rectangle at the origin with width and height 1.
		/// </summary>
		public Rect Coord = new Rect(0, 0, 1, 1);
	}

	[Serializable]
	public class AtlasInfo
	{
		public Texture2D Texture;
		public Sprite[] Sprites = new Sprite[] {};
	}

	public string InputPath;
	public string OutputPath;

	public bool Trimming = false;
	public int Padding = 0;

    public Texture2D[] Textures = new Texture2D[] { };

    public string[] Ignored = new string[] { };

    public AtlasInfo[] Atlases = new AtlasInfo[] { };

	[Utilities.ExecuteMethod(EditMode = true)]
	public void UpdateAtlas()
	{
	}
}
