/*
 * Places a SpriteData, held by reference, at a pixel offset and size inside a parent area.
 */
using UnityEngine;

[Factory]
[SkipSchema]
public class SpriteInfoData : DataObject
{
    [InspectedProperty]
    [DataField]
    public readonly Vector2 Offset;

    [InspectedProperty]
    [DataField]
    public readonly Vector2 Size;

    [InspectedProperty]
    [DataField(Ref = true)]
    public readonly SpriteData Sprite;
}
