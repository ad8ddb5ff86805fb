/*
 * Lists in-app products, each pairing a platform and product ID with the crystal amount it grants.
 */
using UnityEngine;
using System;

public class ProductsExport : ScriptableObject
{
    public InApp[] InApps;

    [Serializable]
    public class InApp
    {
        public string Platform;
        public string ProductId;
        public int CrystalAmount;
    }
}
