/*
 * Stores RGBA as four floats and turns them into a Unity Color on request.
 */
using UnityEngine;

[Factory]
public class ColorData : DataObject
{
	[DataField(Ref = false), InspectedProperty]
	public readonly float R;

	[DataField(Ref = false), InspectedProperty]
	public readonly float G;

	[DataField(Ref = false), InspectedProperty]
	public readonly float B;

	[DataField(Ref = false), InspectedProperty]
	public readonly float A;

	/// <summary>
	/// Each call builds a new Color from the fields.
	/// </summary>
	public Color ToColor()
	{
		return new Color(R, G, B, A);
	}
}
