/*
 * Settings asset holding the folder path for each exported asset kind, the input and output data
 * locations, a purchase prefix, figure-to-collection bindings and texture import defaults.
 */
using System;
using UnityEngine;

public class ExportSettings : ScriptableObject
{
	public string ClothesPath;
	public string CollectionsPath;
	public string FiguresPath;
	public string BackgroundPath;
	public string SlotPath;
	public string SlotOrderPath;
	public string SpriteAtlasesPath;
	public string ThemesPath;
	public string TournamentPath;
    public string PricePath;
    public string ProductsPath;
    public string ErrorMappingPath;

	public string InputDataPath;
	public string OutputDataFile;

	public string PurchasePrefix;

	/// <summary>
	/// Each binding pairs one figure with a list of collection names.
	/// </summary>
	public FigureBinding[] FigureBindings;

	[Serializable]
	public class TextureImportSettings
	{
		/// <summary>
		/// New settings default to a maximum size of 1024 with ForceSquad on.
		/// </summary>
		public int MaxSize = 1024;
		public bool ForceSquad = true;
	}

	[Serializable]
	public class FigureBinding
	{
		public FigureExport Figure;
		public string[] CollectionNames;
	}

	public TextureImportSettings TextureSettings;
}
