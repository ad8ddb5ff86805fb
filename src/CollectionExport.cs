/*
 * Asset grouping clothing items into a collection, with usage flags and a figure reference set in
 * the editor.
 */
using UnityEngine;

public class CollectionExport : ScriptableObject
{
	public ClothesExport[] Clothes;
	public bool AddOnStart;

	public bool IsMakeUp;
    public bool IsAtelier;
    public bool IsStudio;
    public bool Shop;

	public FigureExport setFigureInEditor;
}
