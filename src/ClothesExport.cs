/*
 * Serializable asset for one clothing item: the slot it uses and the slots it disables, its
 * figure, preview sprite, price and score requirement. Its metaslots each hold metastyles that
 * carry sprite placement data.
 */
using System;
using UnityEngine;

public class ClothesExport : ScriptableObject
{
	public enum Slot
	{
		/// <summary>
		/// None is declared first, so it has the value 0 and is what an unset Slot field holds.
		/// </summary>
		None,
		HairStyle,
		Pin,
		Upper,
		Bottom,
		Socks,
		Shoes,
		Accessory,
		MakeUpEarrings,
		MakeUpGlasses,
		MakeUpHair,
		MakeUpRibbon,
		MakeUpNeckless,
		MakeUpLipstick,
		MakeUpBlusher,
	}

	public Slot UseSlot;
	public Slot[] DisableSlots;
	public int SlotIndex;
	public FigureExport Figure;
	public SpriteInfo Preview;

	public string SuitableClothesPrefix; // префикс одежды, которая дополняет этот наряд
	public int ScoringRequirement;

	public int CrystalPrice;

	public Metaslot[] Metaslots;

    /// <summary>
    /// Both arrays start empty rather than null in a newly created instance.
    /// </summary>
    public string[] LinkToPurchase = new string[] { };

    public string[] Tags = new string[] { };

	[Serializable]
	public class Metaslot
	{
		public string Name;
		public SpriteInfo Icon;
		public bool ConnectedWithMain;
		public bool IsMain;
		public bool IsColorable;
		public bool IsTexture;
		public int SortIndex;

		public Metastyle[] Metastyles;
	}

	[Serializable]
	public class Metastyle
	{
		public SpriteInfo SpriteInfo;
		public bool IsDefault;

		public string Name;
		public string RefMetastyleName;
	}

	[Serializable]
	public class SpriteInfo
	{
		public Texture Look;
		public Vector2 Offset;
		public Vector2 Size;
		public bool DrawInEditor;
	}
}
