/*
 * Serializable data for one background: preview sprite, full sprite, default flag.
 */
using System;
using UnityEngine;

[Serializable]
public class BackgroundDescription
{
  public Sprite Preview;
  public Sprite Background;
  public bool IsDefault;
}
