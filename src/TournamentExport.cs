/*
 * Asset tying a tournament to a collection and theme, with an availability flag and pinned
 * clothes.
 */
using UnityEngine;

public class TournamentExport : ScriptableObject
{
	public CollectionExport Collection;
	public ThemeExport Theme;

	public bool Available;

	public ClothesExport[] PinClothes;
}
