/*
 * Wardrobe-side clothes holder over the sibling ClothesEntity. It exposes that entity's info as
 * WardrobeClothesInfo, or null for other kinds, and its custom flag.
 */
using System.Common;
using UnityEngine;
using Protocol;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(ClothesEntity))]
  public class WardrobeClothesEntity : DataHolder<ClothesData> {
    [FromThis] private ClothesEntity clothesEntity;

    [InspectedProperty]
    public WardrobeClothesInfo WardrobeClothesInfo {
      get { return clothesEntity.ClothesInfo as WardrobeClothesInfo; } 
    }

    public bool IsCustom {
      get { return clothesEntity.IsCustom; }
    }
  }
}
