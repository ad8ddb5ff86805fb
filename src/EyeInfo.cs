/*
 * Serializable pair of sprite infos for fully and half-closed eyes.
 */
using Protocol;
using System;

[Serializable]
public class EyeInfo
{
    public ClothesExport.SpriteInfo FullClosed;
    public ClothesExport.SpriteInfo HalfClosed;
}
