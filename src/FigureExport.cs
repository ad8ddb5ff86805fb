/*
 * Asset for a figure: its body sprite, default outfit, eye animation data, silhouette texture and
 * studio and make-up flags.
 */
using UnityEngine;

public class FigureExport : ScriptableObject
{
	public ClothesExport.SpriteInfo BodyInfo;
	public ClothesExport[] DefaultClothes;
	public bool IsStudio;

	public bool IsMakeUp;

	public EyeInfo EyeAnimationInfo;

	public Texture2D Silhouette;
}
