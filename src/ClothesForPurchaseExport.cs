/*
 * Asset listing purchasable clothes, each with a name, texture and link, under one folder and a
 * shared purchase link.
 */
using UnityEngine;

public class ClothesForPurchaseExport : ScriptableObject
{
	public string ClothesFolder;
	public string LinkToPurchase;
	public Clothes[] ClothesLinks;

    [System.Serializable]
    public class Clothes
    {
        public string Name;
        public Texture2D ClothesTexture;
        public string Link;
    }
}
