/*
 * Asset binding a clothing slot to a tag string, a button texture and a colorable flag.
 */
using UnityEngine;

public class SlotExport : ScriptableObject
{
	public ClothesExport.Slot Slot;
	public string Tag;
	public Texture2D ButtonTexture;
	public bool IsColorable;
}
