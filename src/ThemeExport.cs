/*
 * Asset for a theme: a background texture, music and start-sound clips, and a name.
 */
using UnityEngine;

public class ThemeExport : ScriptableObject
{
	public Texture2D BackgroundSprite;
	public AudioClip Music;
	public AudioClip StartSound;
	public string Name;
}
