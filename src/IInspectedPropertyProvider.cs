using System;

/// <summary>
/// An inspector that draws the members marked with InspectedProperty (the editor hands one in).
/// </summary>
public interface IInspectedPropertyProvider
{
	void SetName(string name);

	void Has();

	object DrawProperty(string name, Type type, object value, ref bool changed, bool mutable);
}
