/*
 * Names a texture atlas and the sprite's rectangle within it.
 */
using UnityEngine;

[Factory]
[SkipSchema]
public class SpriteData : DataObject
{
    [InspectedProperty]
    [DataField]
    public readonly string Atlas;

    [InspectedProperty]
    [DataField]
    public readonly Rect Rect;
}
