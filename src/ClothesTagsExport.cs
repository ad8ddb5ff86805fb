/*
 * Keeps per-texture tag records with crystal and score values. It offers lookups by texture name,
 * texture object or asset path, and an Add that merges tags into an existing record. Lookups
 * return a new empty Tag instead of null when nothing matches.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class ClothesTagsExport : ScriptableObject
{
	public List<Tag> Tags = new List<Tag>();

	public string Link = "https://docs.google.com/spreadsheet/ccc?key=YOUR_SPREADSHEET_KEY&usp=sharing&output=csv";
    public string Folder = "Assets/ArtSource/Collections";

	/// <summary>
	/// Returns the first record whose ClothesTextureName equals name exactly. On a miss it logs a
	/// warning and returns a fresh Tag with no name, zero Crystal and Score, and an empty Tags
	/// array.
	/// </summary>
	public Tag GetByName(string name)
	{
		var tag = Tags.FirstOrDefault(x => x.ClothesTextureName == name);

		if(tag != null) return tag;

		Debug.LogWarningFormat("Can't find tags for {0}", name);
		return new Tag();
	}

	/// <summary>
	/// Records are keyed by ClothesTextureName. On a match only the Tags arrays are merged; the
	/// incoming Crystal, Score and Texture are dropped.
	/// </summary>
	public void Add(Tag tag)
	{
		var currentTag = Tags.FirstOrDefault(x => x.ClothesTextureName == tag.ClothesTextureName);

		if(currentTag != null)
		{
			// Incoming tags come first and Distinct keeps first occurrences, so existing [a, b]
			// plus incoming [b, c] gives [b, c, a].
			currentTag.Tags = tag.Tags.Concat(currentTag.Tags).Distinct().ToArray();
		}
		else
		{
			Tags.Add(tag);
		}
	}

	/// <summary>
	/// Returns the first record whose Texture equals the given one, with the same warning and
	/// empty-Tag fallback as GetByName.
	/// </summary>
	public Tag GetByTexture(Texture texture)
	{
		var tag = Tags.FirstOrDefault(x => x.Texture == texture);

		if(tag != null) return tag;

        Debug.LogWarningFormat("Can't find tags for texture {0}", texture.name);
		return new Tag();
	}

	/// <summary>
	/// Suffix match in list order: for Assets/A/Dress01.asset a record named Dress01 matches, but
	/// so does one named s01, and the earlier record wins. Unlike the other lookups, a miss is not
	/// logged.
	/// </summary>
	public Tag GetByPath(string path)
	{
		var tag = Tags.FirstOrDefault(x => path.EndsWith(x.ClothesTextureName + ".asset"));

		if(tag != null) return tag;

		return new Tag();
	}

	[Serializable]
	public class Tag
	{
		public string ClothesTextureName;
		public Texture2D Texture;
		public int Crystal;
		public int Score;
		public string[] Tags = new string[] {};
	}
}
