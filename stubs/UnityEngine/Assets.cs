// Stand-in for the Unity engine's assets (UnityEngine.Resources, TextAsset, Texture, Texture2D, Sprite, AudioClip,
// AnimationClip): Resources.Load reads the Resources folder (GAME_RESOURCES_PATH or beside the program); text files
// give a TextAsset, image files a blank placeholder texture of the size in the PNG header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type type)
		{
			if (loaded.TryGetValue((path, type), out var asset) && asset != null)
				return asset;
			var root = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
			var folder = string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
			var parts = path.Split('/', '\\');
			for (int i = 0; i < parts.Length - 1 && folder != null; i++)
				folder = Directory.Exists(folder) ? Directory.GetDirectories(folder).FirstOrDefault(d => Same(Path.GetFileName(d), parts[i])) : null;
			if (folder == null || !Directory.Exists(folder))
				return null;
			foreach (var file in Directory.GetFiles(folder).Where(f => Same(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1])).OrderBy(f => f))
			{
				var name = Path.GetFileNameWithoutExtension(file);
				var extension = Path.GetExtension(file).ToLowerInvariant();
				if (extension == ".meta")
					continue;
				if (imageExtensions.Contains(extension))
				{
					if (type == typeof(Sprite))
						asset = ToSprite(LoadTexture(file, name));
					else if (type.IsAssignableFrom(typeof(Texture2D)))
						asset = LoadTexture(file, name);
				}
				else if (type.IsAssignableFrom(typeof(TextAsset)))
					asset = new TextAsset(File.ReadAllText(file)) { name = name };
				if (asset != null)
					return loaded[(path, type)] = asset;
			}
			return null;
		}

		static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

		static Texture2D LoadTexture(string file, string name)
		{
			var header = new byte[24];
			using (var stream = File.OpenRead(file))
				stream.ReadAtLeast(header, header.Length, false);
			bool png = header[0] == 0x89 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G';
			// A JPEG, or any image without a PNG header, gives a 0 by 0 texture here, unlike
			// Unity, which decodes the image and has its real size.
			return new Texture2D(png ? BigEndian(header, 16) : 0, png ? BigEndian(header, 20) : 0) { name = name };
		}

		static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

		static Sprite ToSprite(Texture2D texture)
		{
			var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
			sprite.name = texture.name;
			return sprite;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in loaded.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToList())
				loaded.Remove(key);
		}

		/// <summary>
		/// Nothing is unloaded here, unlike Unity, which frees assets that are no longer
		/// referenced; the operation returned is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class TextAsset : Object
	{
		readonly string m_Text;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Text = text;
		}

		public string text => m_Text;
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public int width => m_Width;
		public int height => m_Height;
	}

	// A blank placeholder: only the size is kept.
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public sealed class Sprite : Object
	{
		Sprite()
		{
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;

		/// <summary>
		/// The pivot and pixelsPerUnit are ignored here, unlike Unity's Sprite.Create, whose sprite
		/// keeps both.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
		}
	}

	// The public constructor is stand-in-only (Unity creates clips from audio files), for tests.
	public sealed class AudioClip : Object
	{
	}

	public sealed class AnimationClip : Object
	{
		// The setter is stand-in-only, for tests (Unity reads the length from the clip's curves).
		public float length { get; set; }
	}
}
