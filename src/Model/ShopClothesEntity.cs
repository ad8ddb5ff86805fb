/*
 * Shop-side clothes holder that exposes the sibling ClothesEntity info as ShopClothesInfo, or null
 * otherwise.
 */
using System.Common;
using Protocol;

namespace Model {
  [FactoryAttribute]
  [Aggregate(typeof(ClothesEntity))]
  public class ShopClothesEntity : DataHolder<ClothesData> {
    [FromThis]
    private ClothesEntity clothesEntity; 

    [InspectedProperty]
    public ShopClothesInfo ShopClothesInfo {
      get { return clothesEntity.ClothesInfo as ShopClothesInfo; } 
    }
  }
}
