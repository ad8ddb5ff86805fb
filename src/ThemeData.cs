/*
 * Theme assets referred to by string: background sprite, localization name, music and start sound.
 */
using UnityEngine;

[Factory]
[SkipSchema]
public class ThemeData : DataObject
{
	[InspectedProperty]
	[DataField(Ref = false)]
	public readonly string BackgroundSprite;

    [DataField]
    public string LocalizationName;

    [DataField]
    public string Music;

    [DataField]
    public string StartSound;
}
